/*
 * Runs the mail repositories against a freshly created database. A message parsed from raw text is
 * added to the inbox, listed, counted as unread, marked read, moved to trash by changing its
 * folder string, and finally deleted. A second test checks that the unread-messages folder counts
 * only unread items. Each test calls DatabaseTests.NewDatabase first, so the counts start from an
 * empty store.
 */
using MyOE.Data;
using MyOE.Data.Folders;
using MyOE.Data.Messages;
using Xunit;

namespace MyOE.Tests
{
	/// <summary>
	/// Tests in the "Database" collection run one after another, which matters because each one
	/// resets the shared database and the static GlobalRepositories.
	/// </summary>
	[Collection("Database")]
	public class RepositoryTests
	{
		[Fact]
		public void InboxMessageIsListedReadTrashedAndDeleted()
		{
			DatabaseTests.NewDatabase();
			FolderItem inboxFolder = GlobalRepositories.Folders.GetInbox();
			MailMessageFolder inbox = (MailMessageFolder)inboxFolder.CreateRepository();
			MessageItem msg = inbox.CreateFromString("From: a@b.org\r\nTo: c@d.org\r\nSubject: hi\r\n\r\nbody\r\n");
			msg.IsSpam = false; // as FilterManager does on new mail
			msg.Category = GlobalRepositories.Categories.DefaultCategory;
			inbox.Add(msg);

			inbox.CreateListFromDB();
			Assert.Contains(inbox.GetFlatList(), i => i.ID == msg.ID);
			// The folder's counts are read only after UpdateDisplayName, and it is called again
			// after each commit before the counts are checked.
			inboxFolder.UpdateDisplayName();
			Assert.Equal(1, inboxFolder.UnreadItemCount);

			MessageItem listed = (MessageItem)inbox[msg.ID];
			listed.MessageState = ItemMessageState.Read;
			listed.Commit();
			inboxFolder.UpdateDisplayName();
			Assert.Equal(0, inboxFolder.UnreadItemCount);
			Assert.Equal(1, inboxFolder.ItemCount);

			// Moving to trash is done by assigning the folder string and committing. Afterwards
			// the inbox count drops to 0 and the trash repository holds the one item.
			listed.FolderString = MailMessageTrashFolder.TrashFolder;
			listed.Commit();
			MailMessageTrashFolder trash = (MailMessageTrashFolder)GlobalRepositories.Folders.GetMailFolder("4000")[0].CreateRepository();
			Assert.Equal(1, trash.Count);
			Assert.Equal(0, inbox.Count);

			Assert.True(trash.DeleteItemFromDB(listed));
			Assert.Equal(0, trash.Count);
		}

		[Fact]
		public void UnreadFolderCountsOnlyUnreadMessages()
		{
			DatabaseTests.NewDatabase();
			MailMessageFolder inbox = (MailMessageFolder)GlobalRepositories.Folders.GetInbox().CreateRepository();
			foreach (string subject in new string[] { "new", "seen" })
			{
				MessageItem msg = inbox.CreateFromString("From: a@b.org\r\nSubject: " + subject + "\r\n\r\nbody\r\n");
				msg.IsSpam = false;
				msg.Category = GlobalRepositories.Categories.DefaultCategory;
				if (subject == "seen")
					msg.MessageState = ItemMessageState.Read;
				inbox.Add(msg);
			}
			// The unread folder is found by its "class" value, the full type name of
			// UnreadMessageRepository. Of the two messages added, only "new" stays unread, so
			// ItemCount must be 1.
			FolderItem unread = (FolderItem)GlobalRepositories.Folders.FindFirstChildMatchingValue("class", typeof(UnreadMessageRepository).FullName);
			unread.UpdateDisplayName();
			Assert.Equal(1, unread.ItemCount);
		}
	}
}
