using MyOE.UI.Controls;
using MyOE.Utils;

namespace MyOE.Data.Folders
{
	/// <summary>
	/// A folder of the folder tree: the repository class it opens (ClassName) and that
	/// repository's parameter (Data).
	/// </summary>
	public interface IFolderItem : IItem
	{
		string Caption { get; }
		string ClassName { get; }
		string Data { get; }
		XMLParam Param { get; }
		Repository CreateRepository();
	}

	public interface IFolderRepository
	{
		ItemList GetFlatList();
	}
}
