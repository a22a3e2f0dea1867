/*
 * Upgrades the stored database step by step to the current schema version, which is kept in the
 * "database_version" parameter (missing or empty reads as 0). Each block in UpdateDB tests the
 * version, applies its changes and writes the next number, and because the property is read again
 * each time, later blocks run in the same call: a version 0 database passes through every step. If
 * a step stops before writing its number, the next call starts again from that step. Two steps
 * rewrite every stored message through EnumerateAllMessages, which pages through the message table
 * 100 rows at a time and calls RecreateMessageFromSource on each row. The other steps add tables
 * and columns, rename stored folder classes or create folders.
 */
using System;
using System.Collections;
using System.Data;
using MyOE.Data;
using MyOE.Data.Messages;
using MyOE.Data.RSS;
using MyOE.Data.Folders;
using System.Windows.Forms;
using System.Diagnostics;
using MyOE.Data.Messages.Categories;
using MyOE.Data.Contacts;
using MyOE.Data.Events;

namespace MyOE.Utils
{
	
	public class BDUpdater
	{
		public static void UpdateDB()
		{
			// This connection is used only to commit rewritten messages; the schema statements go
			// through DatabaseHelper.
			using (IDbConnection connection = DatabaseHelper.CreateDBConnection())
			{
				if (CurrentDBVersion == 0)
				{
					ExecuteNonQuery("ALTER TABLE Parameter ALTER paramvalue MEMO");
					CurrentDBVersion = 1;
				}
				if (CurrentDBVersion == 1)
				{
					ExecuteNonQuery("ALTER TABLE message ADD header_bcc MEMO");
					CurrentDBVersion = 2;
				}
				// Version 2 goes straight to 6 after the full rewrite, so the 3 to 5 block below,
				// which does the same rewrite, is not run again.
				if (CurrentDBVersion == 2)
				{
					MessageBox.Show("MyOE.NET need to update your current DatabaseHelper, it may take up to 20 minutes dependings of your system and the number of message you've got, so please be patient!", "DatabaseHelper update...", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);

					DateTime dstart = DateTime.Now;
					EnumerateAllMessages(connection, new MessageOperation(RecreateMessageFromSource));
					DateTime dfin = DateTime.Now;
					Trace.WriteLine((dfin-dstart).ToString());

					CurrentDBVersion = 6;
				}
				// Versions 3, 4 and 5 get the same full message rewrite.
				if (CurrentDBVersion > 2 && CurrentDBVersion < 6)
				{
					MessageBox.Show("Due to a bug in development build, some QEncoded message weren't parsed correctly, to fix this, MyOE need to update your databse now, it may takes up to 20 minutes so please be patient.", "DatabaseHelper update...", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);

					DateTime dstart = DateTime.Now;
					EnumerateAllMessages(connection, new MessageOperation(RecreateMessageFromSource));
					DateTime dfin = DateTime.Now;
					Trace.WriteLine((dfin-dstart).ToString());

					CurrentDBVersion = 6;
				}

				// From here on the tests use <=, so versions 6, 7 and 8 all enter this block.
				// Stored folder class names are changed from the old names to the current full
				// type names, then every filter row whose type isn't the plugin filter is deleted.
				if (CurrentDBVersion <= 8)
				{
					MessageBox.Show("MyOE.NET will now update your database to fit with the new plugins architecture. Your filters will be lost, you'll have to recreate them.", "DatabaseHelper update...", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);

					UpdateFolderClass("MyOE.Data.DynamicFolder", typeof(DynamicMessageRepository).FullName);
					UpdateFolderClass("MyOE.Data.CategorizedMessageRepository", typeof(CategorizedMessageRepository).FullName);
					UpdateFolderClass("MyOE.Data.CategoryRepository", typeof(CategoryRepository).FullName);
					UpdateFolderClass("MyOE.Data.ReplyRepository", typeof(ReplyRepository).FullName);
					UpdateFolderClass("MyOE.Data.MailMessageTrashFolder", typeof(MailMessageTrashFolder).FullName);
					UpdateFolderClass("MyOE.Data.MailMessageSpamFolder", typeof(MailMessageSpamFolder).FullName);
					UpdateFolderClass("MyOE.Data.Contact.ContactRepository", typeof(ContactRepository).FullName);
					UpdateFolderClass("MyOE.Data.MailMessageInboxFolder", typeof(MailMessageInboxFolder).FullName);
					UpdateFolderClass("MyOE.Data.OutboxRepository", typeof(OutboxRepository).FullName);
					UpdateFolderClass("MyOE.Data.MailMessageFolder", typeof(MailMessageFolder).FullName);

					DatabaseHelper.ExecuteNonQuery("delete * from filters where filtertype<>'MyOE.Data.Filters.PluginMessageFilter'");
					CurrentDBVersion = 9;
				}

				if (CurrentDBVersion <= 9)
				{
					// Add GUID for events
					try
					{
						// If this statement throws, the error is ignored and the version still
						// moves on to 10.
						ExecuteNonQuery("ALTER TABLE events ADD eventguid CHAR(255)");
					}
					catch{}

					CurrentDBVersion = 10;
				}

				if (CurrentDBVersion <= 10)
				{
					// Create table for notes
					try
					{
						ExecuteNonQuery(@"CREATE TABLE notes(id  AutoIncrement , noteguid TEXT(255), title TEXT (255), content MEMO, param MEMO, PRIMARY KEY(ID), UNIQUE(ID))");
					}
					catch{}
					CurrentDBVersion = 11;
				}

				if (CurrentDBVersion <= 11)
				{
					// Update old unread repository on database
					try
					{
						// Only folders with the old dynamic class and a param of exactly
						// 'info_read=0' are moved to the unread repository class.
						string query = String.Format("update folder set class='{0}' where class='{1}' and param='info_read=0'", typeof(MyOE.Data.Messages.UnreadMessageRepository).FullName, "MyOE.Data.Messages.DynamicMessageRepository");
						ExecuteNonQuery(query);
					}
					catch{}
					CurrentDBVersion = 12;
				}

				if (CurrentDBVersion <= 12)
				{
					try
					{
						ExecuteNonQuery("ALTER TABLE events ADD recurrence OLEOBJECT");
						ExecuteNonQuery("ALTER TABLE events ADD remote_guid char(255)");
						ExecuteNonQuery("ALTER TABLE events ADD recurrence_class char(255)");
						// The version is written only after all three statements succeed; if one
						// throws, the version stays 12 and the next call runs all three again.
						CurrentDBVersion = 13;
					}
					catch{}
				}

				// Versions 13 and 14 both land here; the Draft folder is created as a child of the
				// inbox.
				if (CurrentDBVersion <= 14)
				{
					// Add draft repository
					try
					{
						GlobalRepositories.Folders.GetInbox().CreateNewChildFolderItem(typeof(DraftRepository).FullName, "Draft", "");
						CurrentDBVersion = 15;
					}
					catch{}
				}

				if (CurrentDBVersion <= 16)
				{
					// Add provider URL
					try
					{
						ExecuteNonQuery("ALTER TABLE events ADD url MEMO");
						ExecuteNonQuery(@"CREATE TABLE eventssources(id  AutoIncrement , url MEMO, title TEXT (255), param MEMO, PRIMARY KEY(ID), UNIQUE(ID))");
					}
					catch{}
					CurrentDBVersion = 17;
				}

				if (CurrentDBVersion <= 17)
				{
					// Add new Contact table model
					try
					{
						ExecuteNonQuery(@"CREATE TABLE contactcategory(id  AutoIncrement , name TEXT(255), invisible integer, color integer, PRIMARY KEY(ID), UNIQUE(ID))");
						// Only contact rows with an empty mail value are copied across.
						ExecuteNonQuery("insert into contactcategory select id, name from contact where mail='';"); // Copy only groups
					}
					catch{}
					CurrentDBVersion = 18;
				}

				if (CurrentDBVersion <= 18)
				{
					try
					{
						// Adds a category with id 0 named 'None', invisible 0 and color -1.
						ExecuteNonQuery("insert into contactcategory values(0, 'None', 0, -1)");
						CurrentDBVersion = 19;
					}
					catch{}
				}

				if (CurrentDBVersion <= 19)
				{
					try
					{
						ExecuteNonQuery("ALTER TABLE contact ADD picture OLEOBJECT");
						CurrentDBVersion = 20;
					}

					catch{}
				}

				if (CurrentDBVersion <= 20)
				{
					try
					{
						ExecuteNonQuery("ALTER TABLE contact DROP threadid");
						ExecuteNonQuery("ALTER TABLE contact DROP icon");
						ExecuteNonQuery("ALTER TABLE contact DROP collapsed");
						ExecuteNonQuery("ALTER TABLE contact DROP itemgroup");
						CurrentDBVersion = 21;
					}
					catch{}
				}

				if (CurrentDBVersion <= 21)
				{
					try
					{
						ExecuteNonQuery("ALTER TABLE contact ADD firstname CHAR(255)");
						CurrentDBVersion = 22;
					}
					catch{}
				}

				if (CurrentDBVersion <= 22)
				{
					try
					{
						ExecuteNonQuery("ALTER TABLE posteridentity ADD signature MEMO");
						CurrentDBVersion = 23;
					}
					catch{}
				}

				if (CurrentDBVersion <= 23)
				{
					try
					{
						ExecuteNonQuery("ALTER TABLE message ADD importance INTEGER");
						CurrentDBVersion = 24;
					}
					catch{}
				}

				if (CurrentDBVersion <= 24)
				{
					try
					{
						ExecuteNonQuery("ALTER TABLE message ADD uid CHAR(255)");
						// Existing messages get their message-id header as their initial uid.
						ExecuteNonQuery("UPDATE message SET uid=header_messageid");
						CurrentDBVersion = 25;
					}
					catch{}
				}

				if (CurrentDBVersion <= 25)
				{
					try
					{
						ExecuteNonQuery("ALTER TABLE contact ADD comment MEMO");
						CurrentDBVersion = 26;
					}
					catch{}
				}

				if (CurrentDBVersion <= 26)
				{
					try
					{
						ExecuteNonQuery(@"CREATE TABLE contactgroup(id  AutoIncrement , label TEXT(255), category INTEGER, contacts MEMO, PRIMARY KEY(ID), UNIQUE(ID))");
						CurrentDBVersion = 27;
					}
					catch{}
				}

				if (CurrentDBVersion <= 27)
				{
					try
					{
						GlobalRepositories.Folders.GetInbox().CreateNewChildFolderItem(typeof(TodayMessageRepository).FullName, "Today", "");
						CurrentDBVersion = 28;
					}
					catch{}
				}

				if (CurrentDBVersion <= 28)
				{
					try
					{
						// On failure a message box is shown and the version still moves on.
						ExecuteNonQuery(@"CREATE TABLE rss(id  AutoIncrement, title MEMO, feed MEMO, content MEMO, rssguid MEMO, link MEMO, feedtitle MEMO, headerdate DATE, receiveddate DATE, readstatus integer ,PRIMARY KEY(ID), UNIQUE(ID))");
					}
					catch{ MessageBox.Show("fail"); }
					CurrentDBVersion = 29;
				}

				if (CurrentDBVersion <= 29)
				{
					try
					{
						ExecuteNonQuery("ALTER TABLE rss ADD enclosureurl MEMO");
						ExecuteNonQuery("ALTER TABLE rss ADD enclosuresize INTEGER");
						ExecuteNonQuery("ALTER TABLE rss ADD enclosuremimetype CHAR(255)");
						ExecuteNonQuery("ALTER TABLE rss ADD enclosurename CHAR(255)");
						ExecuteNonQuery("ALTER TABLE rss ADD enclosure OLEOBJECT");
					}
					catch{ MessageBox.Show("fail"); }
					CurrentDBVersion = 30;
				}

				if (CurrentDBVersion <= 30)
				{
					// This block has no try, so an exception here leaves UpdateDB with the version
					// still at 30. Commit is needed so that the changed Order is stored.
					FolderItem fi = GlobalRepositories.Folders.CreateNewChildFolderItem(null, typeof(MyOE.Data.RSS.UnreadRSSRepository).FullName, "Unread", "") as FolderItem;
					fi.Order = -10;
					fi.Commit();

					fi = GlobalRepositories.Folders.CreateNewChildFolderItem(null, typeof(MyOE.Data.RSS.TodayRSSRepository).FullName, "Today", "") as FolderItem;
					fi.Order = -10;
					fi.Commit();

					ExecuteNonQuery("ALTER TABLE rss ADD category INTEGER");

					CurrentDBVersion = 31;
				}

				if (CurrentDBVersion <= 31)
				{
					// Add default calendar on create
					EventsSourceItem provider = new EventsSourceItem(new Hashtable(), new EventsSourceRepository());
					provider.Order = 0;
					provider.Url = "";
					provider.Title = "Local calendar";

					provider.Owner.Add(provider);

					CurrentDBVersion = 32;
				}

				if (CurrentDBVersion <= 32)
				{
					ExecuteNonQuery("ALTER TABLE events ADD recurrence_pattern MEMO");
					CurrentDBVersion = 33;
				}

			} // using (IDbConnection
		}

		private static void UpdateFolderClass(string oldclass, string newclass)
		{
			// The statement is built by string formatting; both values come from the folder class
			// names passed in above.
			string query = String.Format("update folder set class='{0}' where class='{1}'", newclass, oldclass);
			DatabaseHelper.ExecuteNonQuery(query);
		}

		/// <summary>
		/// Parses the message again from its stored full source. If the reparsed date falls on a
		/// different day and that day is today, the old date is kept: a message stored for day D
		/// that now parses as today keeps day D, while one that parses as D+1 (not today) takes
		/// D+1. Messages in the normal state become unread, and the method returns true in every
		/// case.
		/// </summary>
		private static bool RecreateMessageFromSource(MyOE.Data.RepositoryItem item)
		{
			MessageItem mailmsg = item as MessageItem;

			DateTime dt = mailmsg.HeaderDate;
			mailmsg.RecreateMailMessageFromSource(mailmsg.FullMessage);

			if (dt.Date != mailmsg.HeaderDate.Date)
			{
				if (mailmsg.HeaderDate.Date == DateTime.Now.Date)
					mailmsg.HeaderDate = dt;
			}

			if (mailmsg.MessageState == ItemMessageState.MailNormal)
				mailmsg.MessageState = ItemMessageState.MailUnread;

			return true;
		}

		#region Message handling

		public delegate bool MessageOperation(RepositoryItem item);
		/// <summary>
		/// Pages through messages by id: each batch takes the 100 lowest ids above the last one
		/// handled. With ids 1 to 250 the batches end at ids 100, 200 and 250, and the fourth batch
		/// is empty, which ends the loop. The total is counted once and passed to each batch.
		/// </summary>
		public static void EnumerateAllMessages(IDbConnection connection, MessageOperation applymethod)
		{
			MailMessageRepository message = new MailMessageRepository("");

			int total = DatabaseHelper.ExecuteScalarQuery("select count(*) from message where folder>=0");
			int fromid = 0;
			int current = 0;

			while (true)
			{
				int tmpFromid = EnumerateAllMessages(connection, fromid, 100, ref current, total, applymethod);
				if (tmpFromid == -1)
					return;

				fromid = tmpFromid;
			}
		}

		private static int EnumerateAllMessages(IDbConnection connection, int fromid, int count, ref int current, int total, MessageOperation applymethod)
		{
			MailMessageRepository message = new MailMessageRepository("");
			// Only rows with folder >= 0 are read, in ascending id order, so the last item in a
			// batch has its highest id.
			string query = "select TOP " + count + " * from message where id > " + fromid + " AND folder>=0 ORDER BY id ASC";
			MyOE.UI.Controls.ItemList list = message.CreateItemsFromQuery(query);

			if (list.Count == 0)
				return -1;

			int tmpfromid = 0;
			foreach (MessageItem item in list)
			{

				applymethod(item);
				// The item ID must parse as an int; the last ID parsed becomes the start of the
				// next batch.
				tmpfromid = int.Parse(item.ID);
				current++;
		      
			}
			// Only items marked dirty by the operation are written back, using the batch's own
			// query and item list.
			if (message.DirtyItemList.Count > 0)
				message.CommitAllItems(connection, query, list);

			return tmpfromid;

		}

		private static int ExecuteNonQuery(string query)
		{
			return DatabaseHelper.ExecuteNonQuery(query);
		}

		#endregion

		#region Parameter handling
		private static int CurrentDBVersion
		{
			get
			{
				string v = GlobalRepositories.Parameter["database_version"];
				if (v == null || v.Length == 0)
					v = "0";
				// A value that isn't a number makes int.Parse throw a FormatException.
				return int.Parse(v);
      
			}
			set
			{
				// The new number is written back to the parameter at once, so the next version
				// test reads it.
				GlobalRepositories.Parameter["database_version"] = value.ToString();
			}
		}
		#endregion
	}
}
