using System.Drawing;
using MyOE.UI.Controls;

namespace MyOE.Data.Messages.Categories
{
	/// <summary>
	/// A category of messages or of contacts.
	/// </summary>
	public interface ICategoryItem : IItem
	{
		string Name { get; }
		Color Color { get; }
		bool ColorVisible { get; }
		bool Invisible { get; }
	}

	public interface ICategoryRepository
	{
		ICategoryItem this[string id] { get; }
		ItemList GetFlatList();
		Item FindFirstChildMatchingValue(string field, string value);
	}
}
