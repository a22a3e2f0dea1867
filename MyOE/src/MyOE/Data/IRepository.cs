/*
 * Declares the contracts the repositories keep: IRepository for a table of items that can be
 * looked up by field or query, enumerated, deleted and recounted for a folder, and
 * IListCtrlRepository for writing items and answering mouse clicks in a ListCtrl.
 */
using System.Collections;
using System.Data;
using System.Drawing;
using MyOE.UI.Controls;
using MyOE.Data.Folders;
using MyOE.Utils;

namespace MyOE.Data
{
	/// <summary>
	/// A table of items and the folder that shows it.
	/// </summary>
	public interface IRepository : IEnumerable
	{
		string TableName { get; set; }
		string Param { set; }
		string WarningMessage { get; }
		/// <summary>
		/// FolderItem.CreateRepository sets this to the folder that built the repository.
		/// </summary>
		FolderItem AssociatedFolderItem { get; set; }
		int Group { get; set; }
		bool RemoveItem(Item item);
		/// <summary>
		/// FolderRepository changes a folder's counts for an item only when the folder's test
		/// repository answers true here.
		/// </summary>
		bool Contains(IItem item);
		void DeleteAllItemsFromDB();
		Item GetFullItem(Item item);
		bool DeleteItemFromDB(IItem item);
		void UpdateFromServer(Repository.UpdateType updatetype, IProgressNotification notification);
		bool SupportSynchronization();
		ItemList CreateItemsFromQuery(string query);
		void EnumerateAllItems(EnumerateItemsHandler handler, IProgressNotification notification);
		void EnumerateAllItems(string query, EnumerateItemsHandler handler, IProgressNotification notification);
		/// <summary>
		/// FolderItem.UpdateDisplayName calls this with a connection it has already opened, then
		/// redraws the folder.
		/// </summary>
		void ModifyItemFolder(FolderItem folder, IDbConnection connection);
		IItem CreateItemFromField(string field, string value);
		ItemList CreateItemsFromField(string field, string value);
		Item GetItemFromField(string field, string value);
		IItem CreateItemFromQuery(string query);
		/// <summary>
		/// Each repository wraps the row's hash in its own item type.
		/// </summary>
		Item CreateItemFromReader(IDataReader reader);
		void UpdateFolderItem();
		IItem CreateNewEmptyItem();
	}

	/// <summary>
	/// A repository shown by a ListCtrl: it writes its items and answers the clicks on them.
	/// </summary>
	public interface IListCtrlRepository
	{
		void Commit(IDbConnection con, RepositoryItem item);
		Bitmap GetFolderIcon(FolderItem item);
		void LeftClick(ListCtrl listCtrl, ListCtrlEventArgs listCtrlEventArgs);
		void RightClick(ListCtrl listCtrl, ListCtrlEventArgs listCtrlEventArgs);
		void MiddleClick(ListCtrl listCtrl, ListCtrlEventArgs listCtrlEventArgs);
		void RightClickUp(ListCtrl listCtrl, ListCtrlEventArgs listCtrlEventArgs);
		void DoubleClick(ListCtrl listCtrl, ListCtrlEventArgs listCtrlEventArgs);
	}
}
