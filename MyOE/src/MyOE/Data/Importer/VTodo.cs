/*
 * An internal VTodo type with no fields and an empty constructor.
 */
namespace MyOE.Data.Importer
{
	class VTodo
	{
		public VTodo()
		{}
	}
}
