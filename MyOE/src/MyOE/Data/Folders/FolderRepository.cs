using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MyOE.UI.Controls;
using MyOE.Data.Contacts;
using MyOE.Data.Messages;
using MyOE.Data.Messages.Imap;

namespace MyOE.Data.Folders
{
	/// <summary>
	/// The folder tree: rows of the folder table under their idparent, in ordering order.
	/// </summary>
	public class FolderRepository : Repository, IFolderRepository
	{
		public FolderRepository(string param)
		{
			TableName = "folder";
		}

		public override Item CreateItemFromReader(IDataReader reader)
		{
			return new FolderItem(DatabaseHelper.CreateHashFromReader(reader), this);
		}

		public override void SortList(ItemList list)
		{
			List<FolderItem> folders = new List<FolderItem>();
			foreach (FolderItem f in list)
				folders.Add(f);
			Items = new ItemList();
			foreach (FolderItem f in folders.OrderBy(x => x.Order))
			{
				Item parent = f.ParentID == "-1" ? null : list.Find(delegate(IItem i) { return i.ID == f.ParentID; }) as Item;
				(parent ?? this).AddChild(f);
			}
		}

		FolderItem FindByClass(Type t)
		{
			foreach (FolderItem f in GetFlatList())
				if (f.ClassName == t.FullName)
					return f;
			return null;
		}

		public FolderItem GetInbox() { return FindByClass(typeof(MailMessageInboxFolder)); }
		public FolderItem GetOutbox() { return FindByClass(typeof(OutboxRepository)); }
		public FolderItem GetContactFolder() { return FindByClass(typeof(ContactRepository)); }

		/// <summary>
		/// The folders whose data is the message folder value (an IMAP folder's after its '#').
		/// </summary>
		public IFolderItem[] GetMailFolder(string data)
		{
			List<IFolderItem> res = new List<IFolderItem>();
			foreach (FolderItem f in GetFlatList())
				if (f.Data == data || (f.Data != null && f.Data.EndsWith("#" + data)))
					res.Add(f);
			return res.ToArray();
		}

		public FolderItem GetImapRootFolder(string serverId)
		{
			foreach (FolderItem f in GetFlatList())
				if (f.ClassName == typeof(ImapMailMessageFolder).FullName && f.Data.StartsWith(serverId + "#"))
					return f;
			return null;
		}

		public FolderItem GetImapFolder(FolderItem root, string key)
		{
			foreach (FolderItem f in root.GetFlatList())
				if (f.Data.StartsWith(key + "#"))
					return f;
			return null;
		}

		/// <summary>
		/// A server's root ("serverid") at the top, a server folder ("serverid.name") under its
		/// root; the data gets '#' and the new folder's id, the group of its messages.
		/// </summary>
		public FolderItem CreateNewImapFolder(string caption, string data)
		{
			FolderItem parent = data.IndexOf('.') < 0 ? null : GetImapRootFolder(data.Substring(0, data.IndexOf('.')));
			FolderItem f = (FolderItem)CreateNewChildFolderItem(parent, typeof(ImapMailMessageFolder).FullName, caption, data);
			f.Data = data + "#" + f.ID;
			f.Commit();
			return f;
		}

		public IFolderItem CreateNewChildFolderItem(IFolderItem parent, string classname, string caption, string data)
		{
			FolderItem f = new FolderItem(new Hashtable(), this);
			f.ClassName = classname;
			f.Caption = caption;
			f.Data = data;
			f.ParentID = parent == null ? "-1" : parent.ID;
			Add(f);
			((Item)parent ?? this).AddChild(f);
			Invalidate();
			return f;
		}

		/// <summary>
		/// Shows a folder that is not stored (search results, messages of a contact) at the top.
		/// </summary>
		public void AddSearchFolder(FolderItem folder)
		{
			AddChild(folder);
			Invalidate();
		}

		public void AddItemToFolderCount(IItem item, bool read)
		{
			ChangeFolderCount(item, read, 1);
		}

		public void RemoveItemFromFolderCount(IItem item, bool read)
		{
			ChangeFolderCount(item, read, -1);
		}

		/// <summary>
		/// Every folder whose repository contains the item counts it (as unread unless read).
		/// </summary>
		void ChangeFolderCount(IItem item, bool read, int n)
		{
			if (Items == null)
				return;
			foreach (FolderItem f in GetFlatList())
			{
				Repository r = f.CreateTestRepository();
				if (r == null || !r.SupportFolderCount || !r.Contains(item))
					continue;
				f.ItemCount += n;
				if (!read)
					f.UnreadItemCount += n;
				f.HightLighted = f.UnreadItemCount > 0;
			}
			Invalidate();
		}

		/// <summary>
		/// The tree: each folder's caption, sub-folders indented.
		/// </summary>
		public override List<Column> GetColumns(ListCtrl ctrl)
		{
			Column column = new FullColumn("caption", "Folders", "", 100);
			column.Indent = 1;
			return new List<Column>(new Column[] { column });
		}

		public void UpdateDisplayName()
		{
			foreach (FolderItem f in GetFlatList())
				f.UpdateDisplayName();
		}
	}
}
