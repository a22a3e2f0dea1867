/*
 * Contracts for a contact item and for a repository that finds contacts by ID or lists them all.
 */
using MyOE.UI.Controls;

namespace MyOE.Data.Contacts
{
	public interface IContactItem : IItem
	{
		string Name { get; set; }
		string Firstname { get; set; }
		string[] Email { get; set; }
		string DisplayName { get; }
		void UpdateDB();
	}

	public interface IContactRepository
	{
		IContactItem FromID(string id);
		ItemList GetFlatList();
	}
}
