/*
 * Builds the per-test database and checks the storage layer on it. NewDatabase copies the embedded
 * template to a temporary file and points DatabaseHelper at it. It then drops the repositories
 * cached in GlobalRepositories, loads the parameters again and runs BDUpdater; the other test
 * classes call it before each test. The tests check the upgraded schema, a full add, read, change
 * and delete of a server row, and queries written in Access SQL forms. They also check that a
 * scalar query still finishes while four of DatabaseHelper's mutex slots are held.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using MyOE.Data;
using MyOE.Data.Messages;
using MyOE.Data.Servers;
using MyOE.Utils;
using Xunit;

namespace MyOE.Tests
{
	/// <summary>
	/// The database is one per process (DatabaseHelper, GlobalRepositories): tests that use it run one at a time,
	/// with the plug-ins loaded first.
	/// </summary>
	[CollectionDefinition("Database", DisableParallelization = true)]
	public class DatabaseCollection : ICollectionFixture<PluginsLoaded> { }

	[Collection("Database")]
	public class DatabaseTests
	{
		/// <summary>
		/// A database of its own, made as the program's first start makes it: the template, then BDUpdater.
		/// </summary>
		internal static void NewDatabase()
		{
			// Each call gets a new temporary file, so no state from an earlier test's database
			// carries over.
			string path = Path.GetTempFileName();
			using (Stream s = typeof(GlobalRepositories).Assembly.GetManifestResourceStream("MyOE.Properties.account.sql"))
			using (FileStream f = File.Create(path))
				s.CopyTo(f);
			DatabaseHelper.SetParameter(path, "", "", null);
			// Every non-public static field of GlobalRepositories whose type is a Repository is
			// set to null. This drops repositories loaded from the previous database.
			foreach (FieldInfo fi in typeof(GlobalRepositories).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
				if (typeof(Repository).IsAssignableFrom(fi.FieldType))
					fi.SetValue(null, null);
			// The previous database's Parameter is replaced by one loaded from the new file.
			GlobalRepositories.Parameter = new Parameter();
			GlobalRepositories.Parameter.LoadParams();
			// BDUpdater's notices are modal message boxes: each is closed as soon as it shows.
			using (Timer t = new Timer())
			{
				t.Interval = 100;
				// The open forms are copied into an ArrayList before closing them. Closing a form
				// changes Application.OpenForms, which would break an enumeration over it.
				t.Tick += delegate { foreach (Form f in new ArrayList(Application.OpenForms)) f.Close(); };
				t.Start();
				BDUpdater.UpdateDB();
			}
		}

		[Fact]
		public void TemplateIsUpdatedToTheLastVersion()
		{
			NewDatabase();
			// Version 33 is where the upgrade must end. Each count query only has to run, and the
			// table name is the assertion message.
			Assert.Equal("33", GlobalRepositories.Parameter["database_version"]);
			foreach (string table in new string[] { "parameter", "folder", "message", "newsgroup", "servers", "PosterIdentity", "Filters", "contact", "contactcategory", "contactgroup", "category", "events", "eventssources", "notes", "rss" })
				Assert.True(DatabaseHelper.ExecuteScalarQuery("select count(*) from " + table) >= 0, table);
			Assert.Equal(typeof(MailMessageInboxFolder).FullName, GlobalRepositories.Folders.GetInbox().ClassName);
		}

		[Fact]
		public void ItemIsAddedReadChangedAndDeleted()
		{
			NewDatabase();
			ServerRepository servers = GlobalRepositories.Servers;
			ServerItem server = new ServerItem(new Hashtable(), servers);
			server.Caption = "mail";
			server.ServerDNS = "127.0.0.1";
			server.Port = 110;
			// Add returns the new row's id, which must also be set as the item's string ID.
			int id = servers.Add(server);
			Assert.Equal(id.ToString(), server.ID);

			ServerItem read = (ServerItem)servers.CreateItemFromField("id", server.ID);
			Assert.Equal("127.0.0.1", read.ServerDNS);
			// Properties keeps the stored column serverport, and it reads back as the string
			// "110".
			Assert.Equal("110", read.Properties["serverport"]);
			read.ServerDNS = "localhost";
			read.Commit();
			Assert.Equal("localhost", ((ServerItem)servers.CreateItemFromField("id", server.ID)).ServerDNS);

			Assert.True(servers.DeleteItemFromDB(read));
			// After the delete, looking the row up by id must give null.
			Assert.Null(servers.CreateItemFromField("id", server.ID));
		}

		[Fact]
		public void AccessFormsRun()
		{
			NewDatabase();
			MailMessageInboxFolder inbox = new MailMessageInboxFolder("0");
			MessageItem msg = inbox.CreateFromString("From: a@b.org\r\nTo: c@d.org\r\nSubject: hi\r\n\r\nbody\r\n");
			msg.IsSpam = false; // as FilterManager does on new mail
			msg.Category = GlobalRepositories.Categories.DefaultCategory;
			inbox.Add(msg);                                                   // SELECT TOP 1, @@IDENTITY
			// receiveddate must come back from the database as a DateTime.
			Assert.IsType<DateTime>(((MessageItem)inbox.CreateItemFromField("id", msg.ID)).Properties["receiveddate"]);
			Assert.Equal(1, new TodayMessageRepository("").Count);           // DateValue(Now())
			DatabaseHelper.ExecuteNonQuery("update message set isspam=1");
			// With every message marked as spam, a cutoff two days ahead must remove exactly the
			// one just added.
			Assert.Equal(1, new MailMessageSpamFolder("").RemoveAllItemsOlderThan(DateTime.Now.AddDays(2))); // delete *, #MM/dd/yyyy#
		}

		[Fact]
		public void ScalarQueryNeedsOnlyOneFreeSlot()
		{
			NewDatabase();
			// Four mutex slots are taken before the query. The query runs on another thread and
			// must finish within 10 s, so it needs only one free slot.
			for (int i = 0; i < 4; i++)
				DatabaseHelper.WaitMutex();
			try
			{
				System.Threading.Tasks.Task<int> count = System.Threading.Tasks.Task.Run(() => DatabaseHelper.ExecuteScalarQuery("select count(*) from folder"));
				Assert.True(count.Wait(10000));
			}
			finally
			{
				// The same four slots are released even when the assertion fails, so later tests
				// do not block.
				for (int i = 0; i < 4; i++)
					DatabaseHelper.ReleaseMutex();
			}
		}
	}
}
