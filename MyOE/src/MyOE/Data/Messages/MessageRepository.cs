/*
 * Loads rows of the Message table as MessageItem objects, supplies list-view columns and a
 * category and spam context menu, writes edited fields back, and runs archiving for one folder.
 * Queries are built as strings: SelectQueryString joins a cached column list to the group filter
 * in QueryString, and lookups by field go through CreateItemFromQuery or CreateItemsFromQuery.
 * Archiving settings are kept in the associated folder's Param dictionary, and ArchiveNow reads
 * them to run a pass for read messages and then one for unread messages. The menu handlers act on
 * the selection of CurrentListCtrl.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Data;
using MyOE.UI.Controls;
using System.IO;
using MyOE.Data.Folders;
using MyOE.Data.Identities;
using System.Drawing;
using MyOE.Data.Messages.Categories;
using MyOE.Utils.Message;
using MyOE.Data.Archiving;


namespace MyOE.Data.Messages
{
	// Summary:
	//   repository of messages
	// Parameters:
	// 	AllowedAgeForUnreadItems
	//	AllowedAgeForReadItems
	//	ActionForReadItems
	//	ActionForUnreadItems

	public class MessageRepository : Repository, IArchivable
	{
		/// <summary>
		/// Column list shared by every instance; SelectQueryString builds it on first use and never
		/// rebuilds it.
		/// </summary>
		static String selectquery = null;
		
		public String _User = null;
		public String _Password = null;

		public override bool Contains(IItem item)
		{
			return base.Contains (item);
		}

		public MessageRepository()
		{
			TableName="Message";	
		}

		/// <summary>
		/// For the field "id" the value goes into the SQL unquoted, as a number; any other field
		/// has its value escaped with SQLize and put in quotes, and a null value becomes an empty
		/// string.
		/// </summary>
		public override IItem CreateItemFromField(string field, string value)
		{
			if(field=="id")
			{
				string mquery = "select id, idnewsserver, itemgroup, header_from, header_newsgroup, header_subject, header_messageid, header_cc, header_bcc, header_references, header_to, category, idparent, info_read, info_reply, header_mime, header_size, attachment_size, messageindex, folder, textcolor, backgroundcolor, messagetype, headerdate, receiveddate, isspam, param " 
					+ " from " + TableName + " where " + field + "=" + value;
				return CreateItemFromQuery(mquery);
			}
			else
			{
				string mquery = "select id, idnewsserver, itemgroup, header_from, header_newsgroup, header_subject, header_messageid, header_cc, header_bcc, header_references, header_to, category, idparent, info_read, info_reply, header_mime, header_size, attachment_size, messageindex, folder, textcolor, backgroundcolor, messagetype, headerdate, receiveddate, isspam, param" 
					+ " from " + TableName + " where " + field + "='" + DatabaseHelper.SQLize(value ?? "") + "'";
				return CreateItemFromQuery(mquery);
			}
		}

		/// <summary>
		/// Builds a single "in" list, e.g. field "id" with {"3","7"} gives "where id in (3, 7)",
		/// and any other field with {"a"} gives "in ('a')". A null or empty array returns an empty
		/// ItemList without querying, so no "in ()" clause is ever built.
		/// </summary>
		public virtual ItemList CreateItemFromField(string field, string[] value)
		{
			if(value==null || value.Length==0)
			{
				return new ItemList();
			}

			StringBuilder qvalue = new StringBuilder();

			qvalue.Append("(");

			if(field=="id")
			{
				qvalue.Append(value[0]);
				for(int i=1; i<value.Length;i++)
				{
					qvalue.Append(", " + value[i]);
				}
			}
			else
			{
				qvalue.Append("'" + DatabaseHelper.SQLize(value[0] ?? "") + "'");
				for(int i=1; i<value.Length;i++)
				{
					qvalue.Append(", '" + DatabaseHelper.SQLize(value[i] ?? "") + "'");
				}
			}
			qvalue.Append(")");

			string mquery = "select id, idnewsserver, itemgroup, header_from, header_newsgroup, header_subject, header_messageid, header_cc, header_bcc, header_references, header_to, category, idparent, info_read, info_reply, header_mime, header_size, attachment_size, messageindex, folder, textcolor, backgroundcolor, messagetype, headerdate, receiveddate, isspam, param " 
				+ " from " + TableName + " where " + field + " in " + qvalue.ToString();
			return CreateItemsFromQuery(mquery);
		}
		
		public override void ResortList()
		{
			// Keeps only MessageItem instances from the flat list before sorting, then redraws.
			ItemList tr = PurifyItems(GetFlatList(), typeof(MessageItem));
			SortList(tr);
			Invalidate();
		}

		public override Item CreateItemFromReader(IDataReader reader)
		{
			return new MessageItem(DatabaseHelper.CreateHashFromReader(reader), this);
		}

		/// <summary>
		/// The base getter always returns null and the setter discards the value; being virtual, it
		/// can be overridden.
		/// </summary>
		virtual public PosterIdentityItem DefaultPostingIdentity
		{
			get
			{
				return null;
			}
			set
			{

			}
		}

		/// <summary>
		/// In Multiple display mode a single FullColumn is shown; otherwise six fixed columns, with
		/// the From column at index 2 indented.
		/// </summary>
		public override List<Column> GetColumns(ListCtrl ctrl)
		{
			List<Column> columns = new List<Column>();
			if(ItemsDisplayMode!=DisplayMode.Multiple)
			{
				columns.Add(new Column("info_read", "!", "ceci est un test", 25));
				columns.Add(new Column("header_subject", "Subject", "ceci est un test", 200));
				columns.Add(new Column("header_from", "From", "ceci est un test", 100));
				columns.Add(new Column("header_to", "To", "ceci est un test", 100));
				columns.Add(new Column("headerdate", "Date", "ceci est un test", 100));
				columns.Add(new Column("receiveddate", "Received on", "ceci est un test", 100));
				columns[2].Indent = 1;
			}
			else
			{
				columns.Add(new FullColumn("smartdisplay", "No item in this folder...", "ceci est un test", 200));
				columns[0].Indent = 1;
			}
			return columns;
		}

		/// <summary>
		/// Loads the body lazily: only when Content or Header is null is the row read again with
		/// "select *", and its Content, Header and param are copied into the item passed in, which
		/// is then returned. It returns null if the row no longer exists; items that are not a
		/// MessageItem come back unchanged.
		/// </summary>
		public override Item GetFullItem(Item item)
		{
			if(item is MessageItem)
			{
				if(((MessageItem)item).Content == null || ((MessageItem)item).Header == null)
				{
					MessageItem src = (MessageItem)item;
					MessageItem msg = (MessageItem)CreateItemFromQuery("select * from message where id="+item.ID);

					if(msg!=null)
					{
						src.Content = msg.Content;
						src.Header = msg.Header;
						src.Properties["param"] = msg.Properties["param"];
					}
					else
					{
						return null;
					}
				}
			}

			return item;
		}

		public override void ModifyItemFolder(FolderItem folder, IDbConnection connection)
		{
			// The unread count comes from a fresh query on the given connection, while ItemCount
			// uses the in-memory Count; the folder is highlighted exactly when the unread count is
			// above zero.
			string query = "SELECT count(*) from " + TableName + " WHERE ItemGroup=" + Group + " AND info_read=0";
			int cnt = DatabaseHelper.ExecuteScalarQuery(connection, query);
			folder.UnreadItemCount = cnt;
			folder.ItemCount = Count;
			if(folder.UnreadItemCount>0)
			{
				folder.HightLighted = true;
			}
			else
			{
				folder.HightLighted = false;
			}
		}

		public override string QueryString
		{
			get
			{
				// Shared filter, reused by SelectQueryString and by every archiving query in
				// ArchiveNow.
				return " WHERE ItemGroup="+ Group + " and messagetype<2";
			}
		}


		protected override string SelectQueryString
		{
			get 
			{
				if (selectquery == null)
				{
					selectquery = "select id, idnewsserver, itemgroup, header_from, header_newsgroup, header_subject, header_messageid, header_cc, header_bcc, header_references, header_to, category, idparent, info_read, info_reply, header_mime, header_size, attachment_size, messageindex, folder, textcolor, backgroundcolor, messagetype, headerdate, receiveddate, isspam, param, uid from message ";
				}
				
				// Newest ID first.
				return selectquery + " " + QueryString + " ORDER BY ID DESC";
			}
		}

		protected override string GetUpdateQueryString(RepositoryItem item)
		{
			return base.GetUpdateQueryString(item);
		}

		/// <summary>
		/// The base version removes nothing and returns 0.
		/// </summary>
		virtual public int RemoveAllItemsOlderThan(DateTime date)
		{
			return 0;
		}

		/// <summary>
		/// FireViewMessage takes an ItemList, so the single message is wrapped in one; a null
		/// message is ignored.
		/// </summary>
		public void OpenMessage(MessageItem msg)
		{
			if(msg!=null)
			{
				ItemList il = new ItemList();
				il.Add(msg);
				GuiInterface.FireViewMessage(il);
			}
		}

		/// <summary>
		/// Menu order is the Spam toggle, a separator, one entry per category, a separator, then
		/// the edit entry. Each category entry carries its CategoryItem as Tag, which OnCategory
		/// and OnCategoryUpdate read to know which category was chosen.
		/// </summary>
		public MenuItemEx GetCategoryMessageMenu()
		{
			MenuItemEx cat = new MenuItemEx("Category");
			MenuItemEx spam = new MenuItemEx("Spam", new EventHandler(spammenu_Click), new EventHandler(spammenu_Update));
			cat.Add(spam);
			cat.Add(new ToolStripSeparator());
			foreach(CategoryItem item in GlobalRepositories.Categories.Items)
			{
				Image bmp = ((IImageComboBoxItem)item).Image;
				
				MenuItemEx cmenu = new MenuItemEx(item.Name, new EventHandler(OnCategory), new EventHandler(OnCategoryUpdate), item, bmp, Color.Black);
				cat.Add(cmenu);
			}

			cat.Add(new ToolStripSeparator());
			MenuItemEx mi = new MenuItemEx("Edit categories...", new EventHandler(OnCategoryEdit));
			cat.Add(mi);

			return cat;
		}
		void spammenu_Click(object sender, EventArgs e)
		{
			// Each selected message is toggled on its own, so in a mixed selection spam messages
			// are unmarked and the others marked.
			for(int i=0; i<CurrentListCtrl.Selection.Count; i++)
			{
				MessageItem item = CurrentListCtrl.Selection[i] as MessageItem;
				if(item!=null)
				{
					item.ToggleSpamStatus();
				}
			}
		}

		/// <summary>
		/// The check mark reflects only the first selected message; an empty selection or any other
		/// exception is swallowed and leaves the mark unchanged.
		/// </summary>
		void OnCategoryUpdate(object sender, EventArgs e)
		{
			try
			{
				MenuItemEx menu = sender as MenuItemEx;
				CategoryItem cat = menu.Tag as CategoryItem;
				MessageItem item = CurrentListCtrl.Selection[0] as MessageItem;

				if(item!=null)
				{
					menu.Checked = (item.Category!=null) && (item.Category.ID==cat.ID);
				}
			}
			catch(Exception)
			{
				
			}
		}

		void spammenu_Update(object sender, EventArgs e)
		{
			MenuItemEx menu = sender as MenuItemEx;
			// Testing Count first means an empty selection leaves the check mark as it was.
			MessageItem item = CurrentListCtrl.Selection.Count > 0 ? CurrentListCtrl.Selection[0] as MessageItem : null;
			if(item!=null)
			{
				menu.Checked = item.IsSpam;
			}
		}

		/// <summary>
		/// Assigns the chosen category and saves each selected message with its own UpdateDB call;
		/// items that are not messages are skipped.
		/// </summary>
		void OnCategory(object sender, EventArgs e)
		{
			MenuItemEx menu = sender as MenuItemEx;
			CategoryItem cat = menu.Tag as CategoryItem;

			foreach(Item item in CurrentListCtrl.Selection)
			{
				if(item is MessageItem)
				{
					MessageItem msg = item as MessageItem;
					msg.Category = cat;
					msg.UpdateDB();
				}
			}
			Invalidate();
		}

		void OnCategoryEdit(object sender, EventArgs e)
		{
			GuiInterface.FireCategoryListEdit(new ItemList());
		}

		/// <summary>
		/// Opens its own connection and disposes it afterwards. Both FullCommit overloads call
		/// base.Commit, not the override below, which writes only a few columns.
		/// </summary>
		public void FullCommit(MessageItem item)
		{
			using(IDbConnection con = DatabaseHelper.CreateDBConnection())
			{
				base.Commit(con, item);
			}
		}

		public void FullCommit(IDbConnection con, MessageItem item)
		{
			base.Commit(con, item);
		}

		/// <summary>
		/// Writes only category, info_read, info_reply, folder, isspam and param; items that are
		/// not a MessageItem are ignored. SaveParam runs first so the param property holds the
		/// item's current state before it is written.
		/// </summary>
		public override void Commit(IDbConnection con, RepositoryItem item)
		{
			if(!(item is MessageItem))
			{
				return;
			}
			((MessageItem)item).SaveParam();
			string query = "UPDATE Message SET " + 
					" category=" + item.Properties["category"] +
					", info_read=" + item.Properties["info_read"] +
					", info_reply='" + DatabaseHelper.SQLize(Convert.ToString(item.Properties["info_reply"])) + "'" + 
					", folder="  + item.Properties["folder"] +
					", isspam=" + item.Properties["isspam"] +
					", param='" + DatabaseHelper.SQLize(item.Properties["param"].ToString()) + "'" + 
					" where ID=" + item.ID;
			
			IDbCommand command = null;

			try
			{
				// The database mutex is held while the command runs and released in finally; any
				// exception is swallowed, so a failed update returns normally.
				DatabaseHelper.WaitMutex();
				command = con.CreateCommand();
				command.CommandText = query;
				command.ExecuteNonQuery();
			}
			catch(Exception)
			{
			}
			finally
			{
                DatabaseHelper.ReleaseMutex();
				command.Dispose();
			}
		}

		/// <summary>
		/// An empty or unparsable value, or any exception while reading the folder's Param, yields
		/// -1; ArchiveNow treats any age of zero or less as "do nothing".
		/// </summary>
		public int AllowedAgeForUnreadItems
		{
			get
			{
				try
				{
					if(AssociatedFolderItem.Param["AllowedAgeForUnreadItems"]=="")
					{
						return -1;
					}
					else
					{
						int i = int.Parse(AssociatedFolderItem.Param["AllowedAgeForUnreadItems"]);
						return i;
					}
				}
				catch
				{
					return -1;
				}
			}
			set
			{
				AssociatedFolderItem.Param["AllowedAgeForUnreadItems"] = value.ToString();
			}
		}

		/// <summary>
		/// Same rules as AllowedAgeForUnreadItems, under the read-items key.
		/// </summary>
		public int AllowedAgeForReadItems
		{
			get
			{
				try
				{
					if(AssociatedFolderItem.Param["AllowedAgeForReadItems"]=="")
					{
						return -1;
					}
					else
					{
						int i = int.Parse(AssociatedFolderItem.Param["AllowedAgeForReadItems"]);
						return i;
					}
				}
				catch
				{
					return -1;
				}
				
			}
			set
			{
				AssociatedFolderItem.Param["AllowedAgeForReadItems"] = value.ToString();
			}
		}

		/// <summary>
		/// Cutoff example: with today's date 10 March and age 30, AddDays gives 8 February and the
		/// subtraction one more day back gives 7 February, so messages received on or before 7
		/// February match. bRead chooses rows with info_read nonzero or zero. Progress is reset at
		/// the start and TaskTerminated is called at the end even when age is zero or less.
		/// </summary>
		private void ArchiveNow(ArchivingInformation informations, ArchivingAction action, int age, bool bRead)
		{
			informations.ProgressNotification.CurrentValue = 0;

			if(age>0)
			{
				DateTime now = DateTime.Now.Date;
				DateTime dt = now.AddDays(-age);
				dt = dt.Date.Subtract(new TimeSpan(1, 0, 0, 0));
				String branch = QueryString + " AND receiveddate <= " + dt.ToString("#MM/dd/yyyy#");
				if(bRead)
				{
					branch += " AND info_read<>0";
				}
				else
				{
					branch += " AND info_read=0";
				}

				// delete action
				if(action==ArchivingAction.Delete)
				{
					informations.DeletedMessage = DatabaseHelper.ExecuteNonQuery("delete * from message " + branch);
				}

				// Sent to Trash
				if(action == ArchivingAction.ToTrash)
				{
					// Matching rows are moved by setting folder to 4000 rather than deleted.
					informations.TrashedMessage = DatabaseHelper.ExecuteNonQuery("update message set folder=4000 " + branch);
				}
				
				// Archiver action
				if(action==ArchivingAction.Archive)
				{
					// Maximum is taken from a count before the enumeration; the handler adds one
					// to CurrentValue per message, so ArchivedMessage equals the number of files
					// written. The rows are deleted only after every file is written.
					informations.ProgressNotification.Maximum = DatabaseHelper.ExecuteScalarQuery("select count(*) from message " + branch);
					EnumerateAllItems("select * from message " + branch,new EnumerateItemsHandler(OnArchiveMessage), informations.ProgressNotification);
					informations.ArchivedMessage = (int)informations.ProgressNotification.CurrentValue;
					DatabaseHelper.ExecuteNonQuery("delete * from message " + branch);
				}

				// remvove attachment
				if(action==ArchivingAction.RemoveAttachment)
				{
					// Counted the same way, but rows are rewritten in place and not deleted.
					informations.ProgressNotification.Maximum = DatabaseHelper.ExecuteScalarQuery("select count(*) from message " + branch);
					EnumerateAllItems("select * from message " + branch,new EnumerateItemsHandler(OnArchiveMessageRemoveAttachment), informations.ProgressNotification);
					informations.ArchivedMessage = (int)informations.ProgressNotification.CurrentValue;
				}
			}

			informations.ProgressNotification.TaskTerminated();
		}

		/// <summary>
		/// The read pass runs first, then the unread pass, both writing into the same informations
		/// object; each count field is assigned, not added to, so when both passes use the same
		/// action the second pass's count replaces the first.
		/// </summary>
		public void ArchiveNow(ArchivingInformation informations)
		{
			ArchiveNow(informations, ActionForReadItems, AllowedAgeForReadItems, true);
			ArchiveNow(informations, ActionForUnreadItems, AllowedAgeForUnreadItems, false);
		}

		/// <summary>
		/// Rebuilds the message as its header, a blank line and one body part: the HTML text when
		/// there is any, else the plain text. When MimeBoundary is empty or shorter than 3
		/// characters the plain text is appended as is; otherwise the part is formatted with the
		/// boundary minus its first two characters. Only messages with AttachmentSize of zero or
		/// more are rewritten and saved through FullCommit on the enumeration's connection; every
		/// message counts toward progress.
		/// </summary>
		bool OnArchiveMessageRemoveAttachment(IDbConnection con, IItem iitem, MyOE.Utils.IProgressNotification notification)
		{
			MessageItem item = iitem as MessageItem;

			if(item.AttachmentSize>=0)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(item.Header);
				sb.AppendLine();
				sb.AppendLine();
				
				string html = item.GetMessageText(true);
				if(!string.IsNullOrEmpty(html))
				{
					MimeEntry entry = MimeEntry.HtmlPart(html);
					if (string.IsNullOrEmpty(item.Parser.MimeBoundary) || item.Parser.MimeBoundary.Length<3 )
						sb.Append(item.GetMessageText(false));
					else
						sb.Append(entry.GetMimeEntryText(item.Parser.MimeBoundary.Substring(2)));
				}
				else
				{
					MimeEntry entry = MimeEntry.TextPart(item.GetMessageText(false));					
					if (string.IsNullOrEmpty(item.Parser.MimeBoundary) || item.Parser.MimeBoundary.Length<3 )
						sb.Append(item.GetMessageText(false));
					else
						sb.Append(entry.GetMimeEntryText(item.Parser.MimeBoundary.Substring(2)));
				}

				sb.AppendLine(item.Parser.MimeBoundary);
				item.RecreateMailMessageFromSource(sb.ToString());
				(item.Owner as MessageRepository).FullCommit(con, item);
			}
			notification.CurrentValue += 1;

			return false;
		}

		/// <summary>
		/// Writes the message as an .eml file under "Mail Archives" in the Personal folder, inside
		/// a subfolder named after the folder caption or, with no folder, after the first
		/// recipient's name made path-safe; spam goes one level deeper into "Marked as spam". Each
		/// directory is created when missing.
		/// </summary>
		bool OnArchiveMessage(IDbConnection con, IItem iitem, MyOE.Utils.IProgressNotification notification)
		{
			MessageItem item = iitem as MessageItem;
			string fname = item.ID + ".eml";
			string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Mail Archives";

			if(!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}

			if(item.Folder!=null)
			{
				path = path + "\\" + item.Folder.Caption;
			}
			else
			{
				path = path + "\\" + ToPathSegment(item.To[0].Name);
			}

			if(!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}

			if(item.IsSpam)
			{
				path += "\\" + "Marked as spam";

				if(!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
			}

			// Name collisions get a counter: if 42.eml exists the file becomes 42(1).eml, then
			// 42(2).eml, and so on.
			fname = path + "\\" + item.ID.ToString();

			int cnt = 0;

			string bname = fname;
			while(File.Exists(fname + ".eml"))
			{
				cnt++;
				fname = bname + "(" + cnt.ToString() + ")";
			}


			StreamWriter sw = new StreamWriter(fname + ".eml");
			sw.Write(item.FullMessage);
			sw.Close();
			
			notification.CurrentValue += 1;
			return false;
		}

		/// <summary>
		/// Replaces every character in Path.GetInvalidFileNameChars with '_', then trims whitespace
		/// and trailing dots and spaces; e.g. "a/b. " becomes "a_b". A null name, or one that ends
		/// up empty, gives "_".
		/// </summary>
		private static string ToPathSegment(string name)
		{
			StringBuilder sb = new StringBuilder(name ?? "");
			foreach(char c in Path.GetInvalidFileNameChars())
			{
				sb.Replace(c, '_');
			}
			string segment = sb.ToString().Trim().TrimEnd('.', ' ');
			return segment.Length == 0 ? "_" : segment;
		}

		/// <summary>
		/// Stored as the enum's integer under a lowercase key; an empty, unparsable or unreadable
		/// value gives None. The cast does not check that the integer is a defined ArchivingAction.
		/// </summary>
		public ArchivingAction ActionForReadItems
		{
			get 
			{
				try
				{
					if(AssociatedFolderItem.Param["actionforreaditems"]=="")
					{
						return ArchivingAction.None;
					}
					else
					{
						int i = int.Parse(AssociatedFolderItem.Param["actionforreaditems"]);
						return (ArchivingAction)i;
					}
				}
				catch
				{
					return ArchivingAction.None;
				}
			}
			set 
			{
				AssociatedFolderItem.Param["actionforreaditems"] = ((int)value).ToString();
			}
		}

		/// <summary>
		/// Same rules as ActionForReadItems, under the unread-items key.
		/// </summary>
		public ArchivingAction ActionForUnreadItems
		{
			get 
			{
				try
				{
					if(AssociatedFolderItem.Param["actionforunreaditems"]=="")
					{
						return ArchivingAction.None;
					}
					else
					{						
						int i = int.Parse(AssociatedFolderItem.Param["actionforunreaditems"]);
						return (ArchivingAction)i;
					}
				}
				catch
				{
					return ArchivingAction.None;
				}
			}
			set 
			{
				AssociatedFolderItem.Param["actionforunreaditems"] = ((int)value).ToString();
			}
		}

		virtual public bool SupportArchiving()
		{
			return true;
		}

		/// <summary>
		/// The folder is committed first, since the archiving settings live in its Param, then the
		/// repository itself.
		/// </summary>
		void IArchivable.Commit()
		{
			if(AssociatedFolderItem!=null)
			{
				AssociatedFolderItem.Commit();
			}
			Commit();
		}

		public bool UseDefaultArchvingSettings
		{
			get 
			{
				// Only the exact string "0" means false; any other stored value, including empty,
				// means true.
				return ! (AssociatedFolderItem.Param["usedefaultarchivingsettings"] == "0" );
			}
			set 
			{
				if(value)
				{
					AssociatedFolderItem.Param["usedefaultarchivingsettings"] = "1";
				}
				else
				{
					AssociatedFolderItem.Param["usedefaultarchivingsettings"] = "0";
				}
			}
		}
	}
}
