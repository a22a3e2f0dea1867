/*
 * Starts the main window and the registry setup against a new database. ListShowing searches a
 * window's control tree for the list bound to a given data source, which lets the tests check both
 * the folder list and the inbox list. Other tests start the event server, hand it a mailto
 * argument and check the compose dialog it opens. The last test checks the registry keys written
 * by InitRegistry.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using MyOE.Data;
using MyOE.Data.Folders;
using MyOE.Data.Messages;
using MyOE.Data.Messages.Dialog;
using MyOE.Plugins;
using MyOE.UI;
using MyOE.UI.Controls;
using Xunit;

namespace MyOE.Tests
{
	[Collection("Database")]
	public class StartTests
	{
		/// <summary>
		/// Searches depth first: each child is tested before its own children, so the first
		/// matching ListCtrl in control order is returned. Returns null when none matches.
		/// </summary>
		static ListCtrl ListShowing(Control parent, Predicate<RootItem> shows)
		{
			foreach (Control c in parent.Controls)
			{
				ListCtrl list = c as ListCtrl;
				if (list != null && shows(list.CurrentDataSource))
					return list;
				list = ListShowing(c, shows);
				if (list != null)
					return list;
			}
			return null;
		}

		[Fact]
		public void MainWindowListsTheFoldersAndTheInboxAndTellsThePlugins()
		{
			DatabaseTests.NewDatabase();
			FolderItem inboxFolder = GlobalRepositories.Folders.GetInbox();
			MailMessageFolder inbox = (MailMessageFolder)inboxFolder.CreateRepository();
			MessageItem msg = inbox.CreateFromString("From: a@b.org\r\nTo: c@d.org\r\nSubject: hi\r\n\r\nbody\r\n");
			msg.IsSpam = false;
			msg.Category = GlobalRepositories.Categories.DefaultCategory;
			inbox.Add(msg);

			using (MainWindow window = new MainWindow())
			{
				// The folder list is the ListCtrl whose data source is GlobalRepositories.Folders,
				// and it must contain the six built-in captions.
				ListCtrl folders = ListShowing(window, r => r == GlobalRepositories.Folders);
				foreach (string caption in new string[] { "Inbox", "Outbox", "Junk", "Trash", "Contacts", "RSS" })
					Assert.Contains(folders.CurrentDataSource.GetFlatList(), f => ((FolderItem)f).Caption == caption);

				window.SelectFolderItem(inboxFolder);
				ListCtrl items = ListShowing(window, r => r is MailMessageInboxFolder);
				MessageItem listed = (MessageItem)((Repository)items.CurrentDataSource)[msg.ID];
				Assert.Equal("hi", listed.Subject);

				// Setting MessageState on the listed item must raise MessageItemMarkedAsReadChange
				// with that same instance. The handler is removed straight after the change.
				IMessageItem told = null;
				MessageItemPropertyChange handler = delegate(IMessageItem m) { told = m; };
				Global.EventHost.MessageItemMarkedAsReadChange += handler;
				listed.MessageState = ItemMessageState.Read;
				Global.EventHost.MessageItemMarkedAsReadChange -= handler;
				Assert.Same(listed, told);
			}
		}

		[Fact]
		public void MailtoHandedToTheEventServerOpensComposeWithTheAddress()
		{
			DatabaseTests.NewDatabase();
			using (MainWindow window = new MainWindow())
			{
				// Reading Handle creates the window handle before the event server runs.
				IntPtr handle = window.Handle;
				// As Global.Main starts it; a second launch then hands its argument on through SendEvent.
				MethodInvoker worker = Global.EventServer;
				worker.BeginInvoke(null, null);
				// Polls for up to 10 seconds until port 60000 accepts a connection, and fails the
				// test once the deadline passes.
				for (DateTime end = DateTime.Now.AddSeconds(10); ; )
					try { new TcpClient("127.0.0.1", 60000).Close(); break; }
					catch (SocketException) { Assert.True(DateTime.Now < end); }
				Global.SendEvent("mailto:ann@example.org");

				ComposeMessageDialog compose = null;
				// Application.DoEvents pumps messages on each turn so the compose dialog can open.
				// The loop stops when a dialog is found or after 10 seconds.
				for (DateTime end = DateTime.Now.AddSeconds(10); compose == null && DateTime.Now < end; Application.DoEvents())
					compose = Application.OpenForms.OfType<ComposeMessageDialog>().FirstOrDefault();
				Assert.NotNull(compose);
				// toField is private and read by reflection. The dialog is disposed before the
				// check, and the field must hold exactly one address, the one from the mailto
				// argument.
				MyOE.Utils.MailAddress[] to = ((MyOE.UI.Controls.Field.ContactField)typeof(ComposeMessageDialog).GetField("toField", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(compose)).SelectedContact;
				compose.Dispose();
				Assert.Equal("ann@example.org", Assert.Single(to).Mail);
			}
		}

		[Fact]
		public void RegistersAsTheMailClientAndMailtoHandler()
		{
			// The key is deleted first, with no error if it is absent, so the values read below
			// come from this InitRegistry call.
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\Clients\Mail\MyOE.NET", false);
			Global.InitRegistry();
			using (RegistryKey app = Registry.CurrentUser.OpenSubKey(@"Software\Clients\Mail\MyOE.NET"))
			{
				Assert.Equal("MyOE.NET", app.GetValue(""));
				Assert.Equal("URL:MailTo Protocol", app.OpenSubKey(@"Protocols\mailto").GetValue(""));
				Assert.Equal(Global.ApplicationName + " %1", app.OpenSubKey(@"Protocols\mailto\shell\open\command").GetValue(""));
			}
		}
	}
}
