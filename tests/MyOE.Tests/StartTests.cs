using System;
using System.Windows.Forms;
using MyOE.Data;
using MyOE.Data.Folders;
using MyOE.Data.Messages;
using MyOE.Plugins;
using MyOE.UI;
using MyOE.UI.Controls;
using Xunit;

namespace MyOE.Tests
{
	[Collection("Database")]
	public class StartTests
	{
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
				ListCtrl folders = ListShowing(window, r => r == GlobalRepositories.Folders);
				foreach (string caption in new string[] { "Inbox", "Outbox", "Junk", "Trash", "Contacts", "RSS" })
					Assert.Contains(folders.CurrentDataSource.GetFlatList(), f => ((FolderItem)f).Caption == caption);

				window.SelectFolderItem(inboxFolder);
				ListCtrl items = ListShowing(window, r => r is MailMessageInboxFolder);
				MessageItem listed = (MessageItem)((Repository)items.CurrentDataSource)[msg.ID];
				Assert.Equal("hi", listed.Subject);

				IMessageItem told = null;
				MessageItemPropertyChange handler = delegate(IMessageItem m) { told = m; };
				Global.EventHost.MessageItemMarkedAsReadChange += handler;
				listed.MessageState = ItemMessageState.Read;
				Global.EventHost.MessageItemMarkedAsReadChange -= handler;
				Assert.Same(listed, told);
			}
		}
	}
}
