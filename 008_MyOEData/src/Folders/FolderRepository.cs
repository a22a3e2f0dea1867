using System;
using System.Collections;
using MyOE.UI.Controls;

namespace MyOE.Data.Folders
{
	/// <summary>
	/// The folder tree (table folder, children by idparent).
	/// </summary>
	public class FolderRepository : Repository, IFolderRepository
	{
		public FolderRepository(string param)
		{
			TableName = "folder";
		}

		public FolderItem GetInbox() { return null; }
		public FolderItem GetOutbox() { return null; }
		public FolderItem GetContactFolder() { return null; }
		public IFolderItem[] GetMailFolder(string data) { return null; }
		public FolderItem GetImapRootFolder(string serverId) { return null; }
		public FolderItem GetImapFolder(FolderItem root, string key) { return null; }
		public FolderItem CreateNewImapFolder(string caption, string data) { return null; }
		public IFolderItem CreateNewChildFolderItem(IFolderItem parent, string classname, string caption, string data) { return null; }
		public void AddSearchFolder(FolderItem folder) { }
		public void AddItemToFolderCount(IItem item, bool read) { }
		public void RemoveItemFromFolderCount(IItem item, bool read) { }
		public void UpdateDisplayName() { }
	}
}
