/*
 * Runs POP3 sync against a LoopbackServer on a new database. NewServer adds a POP account for bob.
 * Pop starts a peer that logs bob in and answers STAT and UIDL with two messages, uid-a and uid-b,
 * then plays the test's own lines; it also points the account at the peer's port. Sync runs a full
 * update, and Verify then requires the client to have sent exactly the scripted commands. Stored
 * reloads a message by its uid.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MyOE.Data;
using MyOE.Data.Messages;
using MyOE.Data.Servers;
using MyOE.UI;
using MyOE.UI.Progress;
using Xunit;

namespace MyOE.Tests
{
	[Collection("Database")]
	public class PopSyncTests
	{
		static ServerItem NewServer()
		{
			DatabaseTests.NewDatabase();
			ServerRepository servers = GlobalRepositories.Servers;
			ServerItem server = new ServerItem("127.0.0.1", 110, "bob", "secret", "pop", "pop", servers);
			servers.Add(server);
			servers.AddChild(server);
			return server;
		}

		/// <summary>A POP3 peer holding uid-a and uid-b, pointed at by the server item.</summary>
		static LoopbackServer Pop(ServerItem server, params string[] dialogue)
		{
			// Multi-line replies are one entry each, ending in a lone "." line, so every reply
			// goes out in one write.
			LoopbackServer srv = new LoopbackServer(new[] { "+OK POP3 ready", "> USER bob", "+OK", "> PASS secret", "+OK",
				"> STAT", "+OK 2 80", "> UIDL", "+OK\r\n1 uid-a\r\n2 uid-b\r\n." }.Concat(dialogue).ToArray());
			// Each peer listens on a new port. The account is changed and committed before the
			// repository for it is made.
			server.Port = srv.Port;
			server.Commit();
			return srv;
		}

		static void Sync(ServerItem server, params string[] dialogue)
		{
			LoopbackServer srv = Pop(server, dialogue);
			new POPMailMessageRepository(server.ID).UpdateFromServer(Repository.UpdateType.Full, new ProgressLine());
			srv.Verify();
		}

		static MessageItem Stored(string uid)
		{
			// Reads the message with that POP uid through inbox folder "0".
			return (MessageItem)new MailMessageInboxFolder("0").CreateItemFromQuery("select * from message where uid='" + uid + "'");
		}

		[Fact]
		public void SyncStoresNewMailOnceAndRemovesItWhenAsked()
		{
			ServerItem server = NewServer();
			Sync(server, "> RETR 1", "+OK\r\nSubject: one\r\n\r\nfirst\r\n.", "> RETR 2", "+OK\r\nSubject: two\r\n\r\nsecond\r\n.",
				"> QUIT", "+OK bye");
			// The first sync must fetch and store both messages.
			Assert.Equal(2, new MailMessageInboxFolder("0").Count);
			Assert.Equal("two", Stored("uid-b").Subject);

			server.ServerBehaviour = ServerBehaviour.RemoveFromServer;
			// The messages are already stored, so the script has no RETR. With RemoveFromServer
			// the client must send DELE for both, and the inbox must still hold two.
			Sync(server, "> DELE 1", "+OK", "> DELE 2", "+OK", "> QUIT", "+OK bye");
			Assert.Equal(2, new MailMessageInboxFolder("0").Count);
		}

		[Fact]
		public void HeaderOnlySyncStoresHeadersAndFetchesTheBodyOnDemand()
		{
			ServerItem server = NewServer();
			server.HeaderOnly = true;
			// "TOP n 1" asks for the headers and one body line. The message stored from it must be
			// PARTIAL.
			Sync(server, "> TOP 1 1", "+OK\r\nSubject: one\r\n\r\nfirst\r\n.", "> TOP 2 1", "+OK\r\nSubject: two\r\n\r\nsecond\r\n.",
				"> QUIT", "+OK bye");
			MessageItem msg = Stored("uid-b");
			Assert.Equal(ItemMessageType.PARTIAL, msg.MessageType);

			LoopbackServer srv = Pop(server, "> RETR 2", "+OK\r\nSubject: two\r\n\r\nsecond\r\n.", "> QUIT", "+OK bye");
			// The download connects again, and RETR 2 must fetch uid-b, the second entry in the
			// UIDL list.
			new POPMailMessageRepository(server.ID).RetrieveFullMessage(msg, new ProgressLine());
			srv.Verify();
			msg = Stored("uid-b");
			Assert.Equal(ItemMessageType.FULL, msg.MessageType);
			Assert.Contains("second", msg.Content);
		}

		[Fact]
		public void AutomaticCheckFetchesFromAnAccountWhoseIntervalHasPassed()
		{
			ServerItem server = NewServer();
			// An interval of one second, with syncmail on, lets the timer handler consider the
			// account due.
			server.CheckServerEveryNthSeconds = 1;
			LoopbackServer srv = Pop(server, "> RETR 1", "+OK\r\nSubject: one\r\n\r\nfirst\r\n.", "> RETR 2", "+OK\r\nSubject: two\r\n\r\nsecond\r\n.",
				"> QUIT", "+OK bye");
			GlobalRepositories.Parameter["syncmail"] = "1";
			MethodInfo tick = typeof(Global).GetMethod("OnAutomaticAccountCheckingTimer", BindingFlags.Static | BindingFlags.NonPublic);
			using (MainWindow window = new MainWindow())
			{
				// Reading Handle creates the main window's handle before the timer handler runs.
				IntPtr handle = window.Handle;
				tick.Invoke(null, new object[] { null, EventArgs.Empty });
				// The first tick must not fetch anything yet. Only the later tick is expected to
				// fetch.
				Assert.Equal(0, new MailMessageInboxFolder("0").Count);
				tick.Invoke(null, new object[] { null, EventArgs.Empty });
				// Pumps messages with DoEvents until both mails are stored or ten seconds pass,
				// then checks the dialogue.
				for (DateTime end = DateTime.Now.AddSeconds(10); new MailMessageInboxFolder("0").Count < 2 && DateTime.Now < end; Application.DoEvents()) ;
				srv.Verify();
				Assert.Equal("two", Stored("uid-b").Subject);
			}
		}
	}
}
