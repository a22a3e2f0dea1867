/*
 * Drives whole mail jobs against a fresh database: an IMAP sync that stores headers first and
 * fetches the body later, a composed message sent through the outbox to SMTP, replies, deletion,
 * archiving to files, the crash log and the category menu. Each network peer is a LoopbackServer
 * whose port Peer writes into the stored ServerItem before the client code runs; Verify then waits
 * for the script to end and checks each line the client sent. Private steps of the compose dialog
 * are run through reflection, so their exceptions arrive wrapped in TargetInvocationException.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using MyOE.Data;
using MyOE.Data.Archiving;
using MyOE.Data.Folders;
using MyOE.Data.Folders.Dialog;
using MyOE.Data.Identities;
using MyOE.Data.Messages;
using MyOE.Data.Messages.Dialog;
using MyOE.Data.Servers;
using MyOE.UI.Progress;
using MyOE.Utils;
using MyOE.Utils.BugTracker;
using MyOE.Utils.Message;
using Xunit;

namespace MyOE.Tests
{
	[Collection("Database")]
	public class MailJobsTests
	{
		static ServerItem NewServer(string type)
		{
			ServerRepository servers = GlobalRepositories.Servers;
			// Port 1 holds only until Peer sets the real port. The user name is "bob" only for
			// IMAP, matching the LOGIN line in Imap along with "secret".
			ServerItem server = new ServerItem("127.0.0.1", 1, type == "imap" ? "bob" : "", "secret", type, type, servers);
			servers.Add(server);
			servers.AddChild(server);
			return server;
		}

		static LoopbackServer Peer(ServerItem server, params string[] script)
		{
			// The listener starts in the constructor, so it is accepting before the client
			// connects; the port is committed so the client code finds it in the stored server.
			LoopbackServer srv = new LoopbackServer(script);
			server.Port = srv.Port;
			server.Commit();
			return srv;
		}

		/// <summary>A new database with the identity bob@example.org sending through its SMTP server.</summary>
		static ServerItem NewIdentity()
		{
			DatabaseTests.NewDatabase();
			ServerItem smtp = NewServer("smtp");
			// Mail is the address the SMTP script expects in MAIL FROM, and SMTPServer ties the
			// identity to the server the outbox sends through.
			PosterIdentityItem me = new PosterIdentityItem(new Hashtable(), GlobalRepositories.Identities) { Name = "Bob", Mail = "bob@example.org", SMTPServer = smtp };
			GlobalRepositories.Identities.Add(me);
			GlobalRepositories.Identities.AddChild(me);
			return smtp;
		}

		/// <summary>A received message in the inbox, as a sync stores it.</summary>
		static MessageItem Received()
		{
			MailMessageInboxFolder inbox = new MailMessageInboxFolder("0");
			MessageItem msg = inbox.CreateFromString("From: Ann <ann@example.org>\r\nTo: bob@example.org\r\nSubject: hello\r\n\r\nfirst line\r\n");
			msg.IsSpam = false;
			inbox.Add(msg);
			// The stored copy is read again, so callers see database values, including the
			// assigned ID.
			return Stored(msg.ID);
		}

		static MessageItem Stored(string id)
		{
			// The row is read back by ID through an inbox folder object.
			return (MessageItem)new MailMessageInboxFolder("0").CreateItemFromQuery("select * from message where id=" + id);
		}

		/// <summary>Runs a private step of the compose window, as its button does.</summary>
		static void Compose(ComposeMessageDialog dlg, string step)
		{
			typeof(ComposeMessageDialog).GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dlg, null);
		}

		static LoopbackServer Imap(ServerItem server, params string[] script)
		{
			// Every IMAP session opens with the greeting, CAPABILITY and LOGIN, tagged A1 and A2,
			// so each script passed in continues at A3.
			return Peer(server, new[] { "* OK ready", "> A1 CAPABILITY", "* CAPABILITY IMAP4rev1 AUTH=PLAIN", "A1 OK", "> A2 LOGIN \"bob\" \"secret\"", "A2 OK" }.Concat(script).ToArray());
		}

		[Fact]
		public void ImapSyncStoresHeadersThenFetchesTheBody()
		{
			DatabaseTests.NewDatabase();
			ServerItem server = NewServer("imap");
			LoopbackServer srv = Imap(server, "> A3 LIST \"\" \"*\"", "* LIST (\\HasNoChildren) \"/\" \"INBOX\"", "A3 OK",
				"> A4 SELECT \"INBOX\"", "* 1 EXISTS", "A4 OK", "> A5 UID FETCH 1:* (FLAGS RFC822.SIZE)", "* 1 FETCH (UID 7 FLAGS () RFC822.SIZE 60)", "A5 OK",
				"> A6 UID FETCH 7 BODY[HEADER]", "* 1 FETCH (UID 7 BODY[HEADER] {30}\r\nSubject: hello\r\n\r\n)", "A6 OK", "> A7 LOGOUT", "* BYE");
			// The first sync lists folders, selects INBOX, reads UID, flags and size, then fetches
			// only the header, so the message is stored as PARTIAL.
			new IMAPMailMessageRepository(server.ID).UpdateFromServer(Repository.UpdateType.Full, new ProgressLine());
			srv.Verify();
			FolderItem folder = GlobalRepositories.Folders.GetImapFolder(GlobalRepositories.Folders.GetImapRootFolder(server.ID), server.ID + ".INBOX");
			MessageRepository inbox = (MessageRepository)folder.CreateRepository();
			Assert.Equal(1, inbox.Count);
			// The server's UID 7 is stored together with the folder name as '7@INBOX'.
			MessageItem msg = (MessageItem)inbox.CreateItemFromQuery("select * from message where uid='7@INBOX'");
			Assert.Equal(ItemMessageType.PARTIAL, msg.MessageType);

			// A second session fetches the whole body for the same UID, after which the stored
			// message is FULL and its content holds the body text.
			srv = Imap(server, "> A3 SELECT \"INBOX\"", "* 1 EXISTS", "A3 OK", "> A4 UID FETCH 7 BODY[]",
				"* 1 FETCH (UID 7 BODY[] {40}\r\nSubject: hello\r\n\r\nthe body\r\n)", "A4 OK", "> A5 LOGOUT", "* BYE");
			new IMAPMailMessageRepository(server.ID).RetrieveFullMessage(msg, new ProgressLine());
			srv.Verify();
			msg = (MessageItem)inbox.CreateItemFromQuery("select * from message where uid='7@INBOX'");
			Assert.Equal(ItemMessageType.FULL, msg.MessageType);
			Assert.Contains("the body", msg.Content);
		}

		[Fact]
		public void ComposedMessageGoesOutThroughTheOutboxWithItsAttachment()
		{
			ServerItem smtp = NewIdentity();
			string file = Path.Combine(Path.GetTempPath(), "notes.txt");
			File.WriteAllText(file, "attached words");

			// As MessageAdapter.ComposeNewMail makes it, then Send.
			MessageItem item = new MessageItem(new Hashtable(), new POPMailMessageRepository(""));
			item.MessageContentType = ItemMessageContentType.HTML;
			item.MessageType = ItemMessageType.Draft;
			item.ID = "-1";
			item.To = new MailAddress[] { new MailAddress("ann@example.org") };
			ComposeMessageDialog dlg = new ComposeMessageDialog(item);
			dlg.AddAttachment(MimeEntry.FromFile(file));
			// Stores the message and its attachment in the outbox; nothing goes out until the
			// outbox is updated.
			Compose(dlg, "AddMessageToOutbox");

			// The client greets with EHLO and the machine's host name; the "> ." entry collects
			// the DATA text up to the closing dot line.
			LoopbackServer srv = Peer(smtp, "220 hi", "> EHLO " + Dns.GetHostName(), "250 ok", "> MAIL FROM:<bob@example.org>", "250 ok",
				"> RCPT TO:<ann@example.org>", "250 ok", "> DATA", "354 go", "> .", "250 queued", "> QUIT", "221 bye");
			new OutboxRepository("").UpdateFromServer(Repository.UpdateType.Full, new ProgressLine());
			srv.Verify();
			string data = srv.Data.ToString();
			Assert.Contains("notes.txt", data);
			// Both the file name and the file's content in base64 appear in the sent text.
			Assert.Contains(Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("attached words")), data);
			// After sending, the stored message's state is Read.
			Assert.Equal(ItemMessageState.Read, Stored(item.ID).MessageState);
		}

		[Fact]
		public void SendWithoutAnIdentityKeepsTheWindowAndAutosaveTracesTheError()
		{
			// This database has no identity, so the outbox step throws and the dialog stays open.
			DatabaseTests.NewDatabase();
			MessageItem item = new MessageItem(new Hashtable(), new POPMailMessageRepository(""));
			item.ID = "-1";
			item.To = new MailAddress[] { new MailAddress("ann@example.org") };
			ComposeMessageDialog dlg = new ComposeMessageDialog(item);
			dlg.Show();
			Assert.Throws<TargetInvocationException>(() => Compose(dlg, "AddMessageToOutbox"));
			Assert.True(dlg.Visible);

			// An edit, then the application goes idle: the autosave's error is in the trace by the time it returns.
			((quavitra.HtmlControlEditor)typeof(ComposeMessageDialog).GetField("Content", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dlg)).Dirty = true;
			// The editor marked dirty makes the idle handler attempt an autosave; a trace listener
			// captures what it writes.
			StringWriter trace = new StringWriter();
			System.Diagnostics.TextWriterTraceListener listener = new System.Diagnostics.TextWriterTraceListener(trace);
			System.Diagnostics.Trace.Listeners.Add(listener);
			try
			{
				typeof(ComposeMessageDialog).GetMethod("OnApplicationIdle", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dlg, new object[] { null, EventArgs.Empty });
			}
			finally
			{
				// Removing the listener in finally keeps later tests from writing into this
				// writer.
				System.Diagnostics.Trace.Listeners.Remove(listener);
			}
			Assert.Contains("Exception while saving the draft", trace.ToString());
			dlg.DialogResult = DialogResult.OK;
			dlg.Close();
		}

		[Fact]
		public void ReplyQuotesTheOriginalAndMarksItReplied()
		{
			NewIdentity();
			MessageItem original = Received();
			ComposeMessageDialog dlg = MyOE.Adapter.MessageAdapter.ComposeNewReply(original, false);
			Compose(dlg, "AddMessageToOutbox");
			MessageItem reply = (MessageItem)original.Replies[0];
			// The reply takes the subject with a "RE: " prefix and the original sender as its
			// recipient.
			Assert.Equal("RE: hello", reply.Subject);
			Assert.Equal("ann@example.org", reply.To[0].Mail);
			// The stored HTML quotes each line of the original behind an escaped ">".
			Assert.Contains(" : <br>&gt; first line<br></div>", Stored(reply.ID).GetMessageText(true));
			// The link from the original to its reply is stored, not only held in memory.
			Assert.Equal(reply.ID, Stored(original.ID).Replies[0].ID);
		}

		[Fact]
		public void DeleteMovesToTrashThenRemoves()
		{
			DatabaseTests.NewDatabase();
			MessageItem msg = Received();
			// The first delete moves the message from the inbox to the trash; the second, on the
			// copy read back from the database, removes the row.
			MyOE.Adapter.MessageAdapter.DeleteMessage(msg);
			Assert.Equal(0, new MailMessageInboxFolder("0").Count);
			Assert.Equal(1, new MailMessageTrashFolder("4000").Count);
			MyOE.Adapter.MessageAdapter.DeleteMessage(Stored(msg.ID));
			Assert.Equal(0, DatabaseHelper.ExecuteScalarQuery("select count(*) from message"));
		}

		[Fact]
		public void ArchiveExportsOldReadMessages()
		{
			DatabaseTests.NewDatabase();
			MailMessageInboxFolder inbox = new MailMessageInboxFolder("0");
			MessageItem msg = inbox.CreateFromString("From: ann@example.org\r\nSubject: old\r\n\r\nkept\r\n");
			// An old received date and the Read state let the message qualify under the 30-day
			// archiving setting.
			msg.Properties["receiveddate"] = new DateTime(2020, 1, 1);
			msg.MessageState = ItemMessageState.Read;
			msg.IsSpam = false;
			inbox.Add(msg);
			FolderItem folder = GlobalRepositories.Folders.GetInbox();
			using (FolderPropertyDlg dlg = new FolderPropertyDlg())
			{
				dlg.CurrentFolder = folder;
				dlg.Show();
				// Options are set as a user would, through the first combo box and number box of
				// the archiving tab; accepting the dialog saves them on the folder.
				dlg.tabArchiving.Controls.OfType<ComboBox>().First().SelectedIndex = (int)ArchivingAction.Archive;
				dlg.tabArchiving.Controls.OfType<NumericUpDown>().First().Text = "30"; // as typed
				((Button)dlg.AcceptButton).PerformClick();
			}
			IArchivable ar = folder.Archivable;
			string home = Environment.GetEnvironmentVariable("HOME");
			// On Unix, SpecialFolder.Personal resolves to HOME, so pointing HOME at a new
			// temporary folder puts the archive there; the old value is restored in finally.
			Environment.SetEnvironmentVariable("HOME", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
			try
			{
				ar.ArchiveNow(new ArchivingInformation(new ProgressLine()));
				string eml = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Mail Archives", folder.Caption, msg.ID + ".eml");
				Assert.Contains("Subject: old", File.ReadAllText(eml));
				// Archiving writes each message to an .eml file under the folder's caption and
				// then removes it from the database.
				Assert.Equal(0, DatabaseHelper.ExecuteScalarQuery("select count(*) from message"));
			}
			finally
			{
				Environment.SetEnvironmentVariable("HOME", home);
			}
		}

		[Fact]
		public void CrashHandlerWritesItsLog()
		{
			DatabaseTests.NewDatabase();
			string log = Global.ApplicationFolder + "myoe-exit.log";
			// The old log is deleted, so the assertion sees only this run's text.
			File.Delete(log);
			using (Timer t = new Timer())
			{
				t.Interval = 100;
				// The Windows Forms timer ticks on the UI message loop every 100 ms and closes
				// each open form, so a window opened by the handler does not hold the test; the
				// forms are copied first because closing one changes Application.OpenForms.
				t.Tick += delegate { foreach (Form f in new ArrayList(Application.OpenForms)) f.Close(); };
				t.Start();
				BugTracker.DbgExceptionHandler(null, new UnhandledExceptionEventArgs(new InvalidOperationException("boom"), false));
			}
			Assert.Contains("Unhandled exception in MyOE: boom", File.ReadAllText(log));
		}

		[Fact]
		public void ASecondReplyIsANewMessageAndBothStayLinkedToTheOriginal()
		{
			NewIdentity();
			MessageItem original = Received();
			Compose(MyOE.Adapter.MessageAdapter.ComposeNewReply(original, false), "AddMessageToOutbox");
			// A reply generated after one has been sent is a new item: it has no replies, its own
			// MessageID and the Reply type.
			MessageItem second = (MessageItem)original.GenerateReply(ItemMessageContentType.HTML, ItemMessageType.Reply, null);
			Assert.Equal(0, second.RepliesCount);
			Assert.NotEqual(original.MessageID, second.MessageID);
			Assert.Equal(ItemMessageType.Reply, second.MessageType);
			Compose(MyOE.Adapter.MessageAdapter.ComposeNewReply(original, false), "AddMessageToOutbox");
			// The second reply sent through the dialog is stored beside the first.
			Assert.Equal(2, Stored(original.ID).Replies.Count);
		}

		[Fact]
		public void CategoryMenuOpensWithNothingSelected()
		{
			DatabaseTests.NewDatabase();
			MailMessageInboxFolder inbox = new MailMessageInboxFolder("0");
			// The inbox needs a list control before it can build the category menu.
			inbox.CurrentListCtrl = new MyOE.UI.Controls.ListCtrl();
			MyOE.UI.Controls.MenuItemEx menu = inbox.GetCategoryMessageMenu();
			using (ContextMenuStrip strip = new ContextMenuStrip())
			{
				strip.Items.Add(menu);
				// The strip is shown and the menu dropped down with no message selected; the test
				// passes when neither call throws.
				strip.Show(new System.Drawing.Point(0, 0));
				menu.ShowDropDown();
			}
		}
	}
}
