/*
 * Drives the POP, IMAP and SMTP connection classes against a scripted LoopbackServer on the
 * loopback address, checking both the commands each client sends and how it parses the replies.
 * Each test builds a script, points a Server parameter object at the loopback port, runs one
 * session from Connect to Disconnect, and ends with srv.Verify so the whole exchange is checked.
 * The last two tests send POP through an HTTP CONNECT proxy: once with the greeting in its own
 * reply, and once packed into the same reply as the proxy's headers.
 */
using System.Net;
using MyOE.Data.Servers;
using MyOE.Net.IMAP;
using MyOE.Net.POP;
using MyOE.Net.SMTP;
using Xunit;

namespace MyOE.Tests
{
    public class NetworkTests
    {
        /// <summary>
        /// Minimal IServerParameter whose defaults point at the loopback address with fixed
        /// credentials; tests override Port, and the proxy tests nest a second instance as
        /// ProxyServer with ServerType "http".
        /// </summary>
        class Server : IServerParameter
        {
            public string ServerDNS { get; set; } = "127.0.0.1";
            public int Port { get; set; }
            public string UserName { get; set; } = "bob";
            public string Password { get; set; } = "secret";
            public string ServerType { get; set; }
            public bool Ssl { get; set; }
            public IServerParameter ProxyServer { get; set; }
        }

        [Fact]
        public void PopSessionListsRetrievesAndDeletes()
        {
            // Entries that begin with "> " are the lines the client must send, and the others are
            // the server's replies in order. The RETR reply carries a dot-stuffed line and a lone
            // "." terminator.
            var srv = new LoopbackServer("+OK POP3 ready",
                "> USER bob", "+OK", "> PASS secret", "+OK logged in",
                "> STAT", "+OK 2 320",
                "> UIDL", "+OK\r\n1 uid-a\r\n2 uid-b\r\n.",
                "> RETR 2", "+OK 40 octets\r\nSubject: hi\r\n\r\n..dot line\r\nbody\r\n.",
                "> DELE 2", "+OK deleted",
                "> QUIT", "+OK bye");
            var pop = new POPConnection();
            pop.FromServerParameter(new Server { Port = srv.Port });
            pop.Connect();
            Assert.Equal(new[] { "uid-a", "uid-b" }, pop.RetrieveAllMessageID());
            // The ".." line comes back as "." and the final "." line is dropped, leaving the
            // message text with its trailing CRLF.
            Assert.Equal("Subject: hi\r\n\r\n.dot line\r\nbody\r\n", pop.RetrieveMessage(2, null));
            // Deleting by the UID "uid-b" must map, through the UIDL list fetched earlier, to
            // message number 2, so DELE 2 is sent.
            pop.RemoveMessageFromServer("uid-b");
            pop.Disconnect();
            srv.Verify();
        }

        [Fact]
        public void ImapSessionListsSelectsAndFetches()
        {
            // Tags run A1, A2 and on in order, so any extra command breaks the script. The quotes
            // in the password are backslash-escaped inside the quoted LOGIN argument, and LIST
            // names one folder in IMAP's modified UTF-7.
            var srv = new LoopbackServer("* OK IMAP ready",
                "> A1 CAPABILITY", "* CAPABILITY IMAP4rev1 AUTH=PLAIN\r\nA1 OK done",
                "> A2 LOGIN \"bob\" \"my \\\"secret\\\"\"", "* CAPABILITY IMAP4rev1 IDLE\r\nA2 OK logged in",
                "> A3 LIST \"\" \"*\"", "* LIST (\\HasNoChildren) \"/\" \"INBOX\"\r\n* LIST (\\Noselect) \"/\" \"Old\"\r\n* LIST () \"/\" \"Envoy&AOk-s\"\r\nA3 OK done",
                "> A4 SELECT \"Envoy&AOk-s\"", "* 2 EXISTS\r\n* 1 RECENT\r\n* OK [UNSEEN 2]\r\n* OK [UIDVALIDITY 7]\r\nA4 OK [READ-WRITE] done",
                "> A5 UID FETCH 1:* (FLAGS RFC822.SIZE)", "* 1 FETCH (UID 11 FLAGS (\\Seen) RFC822.SIZE 300)\r\n* 2 FETCH (UID 12 FLAGS () RFC822.SIZE 450)\r\nA5 OK done",
                "> A6 UID FETCH 12 BODY[HEADER]", "* 2 FETCH (UID 12 BODY[HEADER] {15}\r\nSubject: x\r\n\r\n)\r\nA6 OK done",
                "> A7 LOGOUT", "* BYE");
            var imap = new IMAPConnection();
            imap.FromServerParameter(new Server { Port = srv.Port, Password = "my \"secret\"" });
            imap.Connect();
            // Old is left out because it is \Noselect, and the encoded folder name comes back
            // decoded.
            Assert.Equal(new[] { "INBOX", "Envoyés" }, imap.GetFolders());
            // Selecting the folder sends SELECT with the name encoded again, and the EXISTS and
            // RECENT counts feed the two properties checked below.
            imap.SelectedFolder = "Envoyés";
            Assert.Equal(2, imap.SelectedFolderCount);
            Assert.Equal(1, imap.SelectedFolderRecentCount);
            // UID FETCH 1:* yields one info per message; \Seen sets Seen, and FullUid joins the
            // UID and the folder with "@", so 12 in Envoyés gives "12@Envoyés".
            var infos = imap.RetrieveAllMessageInfo();
            Assert.True(infos[0].Seen);
            Assert.Equal(300, infos[0].Size);
            Assert.False(infos[1].Seen);
            Assert.Equal("12@Envoyés", infos[1].FullUid);
            // The header arrives as a {n} literal inside the FETCH response and is returned
            // without the surrounding response text.
            Assert.Equal("Subject: x\r\n\r\n", imap.RetrieveMessageHeader(infos[1]));
            imap.Disconnect();
            srv.Verify();
        }

        [Fact]
        public void SmtpPostsEnvelopeAndDotStuffedCrlfBody()
        {
            // EHLO must carry the local host name, and AUTH PLAIN is picked from the advertised
            // mechanisms with the default credentials. A 251 reply to the second RCPT must still
            // count as accepted.
            var srv = new LoopbackServer("220 smtp ready",
                "> EHLO " + Dns.GetHostName(), "250-smtp.example\r\n250-AUTH LOGIN PLAIN\r\n250 8BITMIME",
                "> AUTH PLAIN AGJvYgBzZWNyZXQ=", "235 ok",
                "> MAIL FROM:<bob@example.org>", "250 ok",
                "> RCPT TO:<ann@example.org>", "250 ok",
                "> RCPT TO:<joe@example.org>", "251 forwarded",
                "> DATA", "354 go on",
                "> .", "250 queued",
                "> QUIT", "221 bye");
            var smtp = new SMTPConnection();
            smtp.FromServerParameter(new Server { Port = srv.Port });
            smtp.Connect();
            // The body uses bare LF line ends; posting must turn them into CRLF, double the
            // leading dot and end with the "." line.
            smtp.PostMessage("bob@example.org", new[] { "ann@example.org", "joe@example.org" },
                "Subject: dots\n\n.leading dot\nbody\n", null, true);
            smtp.Disconnect();
            srv.Verify();
            // srv.Data holds what the client sent after DATA, terminator included, so the expected
            // text shows both the CRLF conversion and the dot-stuffing.
            Assert.Equal("Subject: dots\r\n\r\n..leading dot\r\nbody\r\n.\r\n", srv.Data.ToString());
        }

        [Fact]
        public void ConnectionGoesThroughHttpConnectProxy()
        {
            // The client first sends CONNECT for the real host and port, a Basic
            // Proxy-Authorization header built from the proxy's credentials, and a blank line;
            // only after the 200 reply does the POP session start on the same socket.
            var srv = new LoopbackServer(
                "> CONNECT pop.example.org:110 HTTP/1.1", "> Proxy-Authorization: BASIC dTpw", "> ",
                "HTTP/1.0 200 Connection established\r\n",
                "+OK POP3 ready",
                "> USER bob", "+OK", "> PASS secret", "+OK",
                "> QUIT", "+OK bye");
            var pop = new POPConnection();
            pop.FromServerParameter(new Server { ServerDNS = "pop.example.org", Port = 110,
                ProxyServer = new Server { ServerType = "http", Port = srv.Port, UserName = "u", Password = "p" } });
            pop.Connect();
            pop.Disconnect();
            srv.Verify();
        }

        [Fact]
        public void GreetingSentWithTheProxyReplyIsKept()
        {
            // Here the proxy status, the blank line ending its headers and the POP greeting arrive
            // in one reply, so the client must keep the bytes after the headers as the greeting
            // rather than wait for another.
            var srv = new LoopbackServer(
                "> CONNECT pop.example.org:110 HTTP/1.1", "> Proxy-Authorization: BASIC dTpw", "> ",
                "HTTP/1.0 200 Connection established\r\n\r\n+OK POP3 ready",
                "> USER bob", "+OK", "> PASS secret", "+OK",
                "> QUIT", "+OK bye");
            // A bounded timeout makes a client that discarded the greeting fail instead of waiting
            // on a reply that never comes.
            var pop = new POPConnection { DefaultTimeOut = 5000 };
            pop.FromServerParameter(new Server { ServerDNS = "pop.example.org", Port = 110,
                ProxyServer = new Server { ServerType = "http", Port = srv.Port, UserName = "u", Password = "p" } });
            pop.Connect();
            pop.Disconnect();
            srv.Verify();
        }
    }
}
