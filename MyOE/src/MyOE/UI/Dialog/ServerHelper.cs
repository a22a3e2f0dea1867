/*
 * Probes mail and FTP servers to guess account settings from an email address, and builds sender
 * identities. The guess methods derive candidate user IDs and host names from the address, then
 * launch each port, user and host combination asynchronously against a Try method. Each Try method
 * builds a ServerItem, attempts a connection and reports on its own progress subtask. Successful
 * attempts store their ServerItem in the shared static _lastSuccessfull fields, which callers read
 * afterwards because the guess methods themselves return null. GuessPosterIdentity reads POP
 * messages to find the display name for an address and hands it to AddIdentity.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MyOE.Data.Servers;
using MyOE.Net.POP;
using MyOE.Net.SMTP;
using MyOE.Utils.Message;
using MyOE.Utils;
using System.Collections;
using MyOE.Data.Identities;
using MyOE.Net.IMAP;
using System.Windows.Forms;
using MyOE.Net.FTP;
using MyOE.Net.Proxy;
using MyOE.Net;

namespace MyOE.UI.Dialog
{
    public static class ServerHelper
    {
        /// <summary>
        /// Looks for a display name for mailaddress by reading every message on the POP server and
        /// checking its To list. The first matching address that carries a non-empty name becomes
        /// the identity. If nothing matches, or any step throws (connecting, retrieving, parsing),
        /// the catch lets execution fall through to an identity built from the bare address.
        /// </summary>
        public static PosterIdentityItem GuessPosterIdentity(ServerItem popServerItem, ServerItem smtpServerItem, string  mailaddress)
        {
            try
            {
                POPConnection connection = new POPConnection();
                ServerItem connInfo = popServerItem;
                connection.FromServerParameter(connInfo);
                connection.Connect();

                // POP message numbers start at 1, so the loop runs from 1 to MessageCount
                // inclusive. The count is read once, before the first retrieval.
                for (int i = 1, count = connection.MessageCount; i <= count; i++)
                {
                    string message = connection.RetrieveMessage(i, null);
                    MessageParser parser = new MessageParser(message);

                    foreach (MailAddress address in parser.To)
                    {
                        // The comparison ignores case on both sides. A match without a name is
                        // skipped, and the search continues for a later message that names the
                        // same address.
                        if (address.Mail.ToLower() == mailaddress.ToLower())
                        {
                            if (!String.IsNullOrEmpty(address.Name))
                            {
                                MailAddress ma = new MailAddress(address.Name, mailaddress);
                                PosterIdentityItem item = AddIdentity(ma, smtpServerItem);
                                return item;
                            }
                        }
                    }
                }



            }
            catch {}

            MailAddress ma2 = new MailAddress(mailaddress);
            return AddIdentity(ma2, smtpServerItem);
        }

        public static PosterIdentityItem AddIdentity(MailAddress ma, MyOE.Data.Servers.ServerItem smtpServerItem)
        {
            PosterIdentityItem item = new PosterIdentityItem(
                    new Hashtable(),
                    GlobalRepositories.Identities);
                    item.Caption = "Default (" + ma.Mail + ")";
                    item.Name = ma.Name;
                    item.Mail = ma.Mail;
                    item.Signature = "-- <br/>" + ma.Name;
                    // When no SMTP server is given, SMTPServer is left at whatever value the new
                    // item starts with.
                    if (smtpServerItem != null)
                        item.SMTPServer = smtpServerItem;

            return item;
        }

        /// <summary>
        /// Candidate host prefixes and ports tried by the guess methods. Each prefix is joined
        /// directly to the domain, so "pop." with "example.org" gives "pop.example.org". The Try
        /// methods treat the first port of each list as plain and any other port as SSL.
        /// </summary>
        public static string[] serverprefixes ={ "pop.", "pop3.", "mail.", "pop.mail." };
        public static int[] serverports ={ 110, 995 };
        public static string[] smtp_serverprefixes ={ "smtp.", "mail.", "relay."  };
        public static int[] smtp_serverports ={ 25, 465, 587 };
        public static string[] imap_serverprefixes ={ "imap." };
        public static int[] imap_serverports ={ 143, 993 };

        public static List<string> GuessUserID(string mailaddress)
        {
            List<string> userids = new List<string>();

            string userpart = mailaddress.Substring(0, mailaddress.IndexOf('@'));
            userids.Add(userpart);

            if (userpart.Contains("."))
            {
                string[] parts = userpart.Split('.');
                if (parts.Length == 2)
                {
                    // A char plus a string concatenates, so this gives the first initial followed
                    // by the second part. The shortened form is built only when the local part has
                    // exactly one dot.
                    string shorter = parts[0][0] + parts[1];
                    userids.Add(shorter);
                    if (shorter.Length > 8)
                    userids.Add(shorter.Substring(0, 8));
                }
            }

            userids.Add(mailaddress);
            return userids;
        }

        /// <summary>
        /// Set by TryPOP on every successful connection. Concurrent attempts share it, so it holds
        /// whichever successful attempt finished last.
        /// </summary>
        public static ServerItem _lastSuccessfullPop = null;

        /// <summary>
        /// Starts one asynchronous POP probe per port, user ID and prefix: 2 ports × up to 4 IDs ×
        /// 4 prefixes, which is up to 32 attempts. It returns null at once without waiting;
        /// progress arrives through the subtasks and the result through _lastSuccessfullPop.
        /// </summary>
        public static ServerItem GuessIncomingMail(IProgressNotification notification, string mailaddress, string password, MyOE.Data.Servers.ServerItem proxy)
        {
            notification.StatusText = "Starting";
            List<string> userids = GuessUserID(mailaddress);

            string domain = mailaddress.Substring(mailaddress.IndexOf('@') + 1);


            foreach (int port in serverports)
            {
                foreach (string userid in userids)
                {
                    foreach (string prefix in serverprefixes)
                    {

                        IProgressNotification not = notification.CreateSubTask(prefix + domain + ":" + port + "/" + userid);

                        TryServerInvoker tryServer = new TryServerInvoker(TryPOP);
                        // BeginInvoke runs TryPOP on a pool thread with no callback. Each attempt
                        // reports only through its own subtask notification.
                        tryServer.BeginInvoke(not, userid, password, prefix + domain, port, proxy, null, null);
                    }
                }
            }
            return null;
        }

        private delegate bool TryServerInvoker(IProgressNotification notification, string userid, string password, string server, int port, MyOE.Data.Servers.ServerItem proxy);

        /// <summary>
        /// Builds a POP ServerItem that leaves messages on the server and forces the given proxy.
        /// Any port other than 110 switches SSL on, so 995 is tried over SSL.
        /// </summary>
        public static bool TryPOP(IProgressNotification notification, string userid, string password, string server, int port, MyOE.Data.Servers.ServerItem proxy)
        {
            ServerItem item = new ServerItem(new Hashtable(),
                GlobalRepositories.Servers);
            item.ServerDNS = server;
            item.Caption = item.ServerDNS;
            item.ServerType = "pop";
            item.ServerBehaviour = ServerBehaviour.LeaveMessageOnServer;
            item.UserName = userid;
            item.Password = password;
            item.Port = port;
            item.SetForcedProxy(proxy);
            
            if (port != 110)
            {
                item.Ssl = true;
            }

            return TryPOP(notification, item);

        }

        /// <summary>
        /// Counts a successful Connect as success; no login result beyond Connect is checked here.
        /// Maximum is set to 1 and CurrentValue to 1 in finally, so the progress bar completes and
        /// the task terminates on both success and failure. A null notification is allowed.
        /// </summary>
        public static bool TryPOP(IProgressNotification notification, ServerItem server)
        {
            if (notification!= null)  notification.Maximum = 1;
            POPConnection connection = new POPConnection();
            connection.FromServerParameter(server);

            try
            {
                connection.Connect();
                if (notification != null) notification.StatusText = "Success";
                _lastSuccessfullPop = server;
                return true;
            }
            catch
            {
                if (notification != null) notification.StatusText = "Failed";
                return false;
            }
            finally
            {
                if (notification != null)
                {
                    notification.CurrentValue = 1;
                    notification.TaskTerminated();
                }
            }

           
        }

        #region IMAP

        /// <summary>
        /// Set by TryIMAP on each successful connection, with the same last-finisher-wins sharing
        /// as the POP field.
        /// </summary>
        public static ServerItem _lastSuccessfullImap = null;

        /// <summary>
        /// Builds an SMTP ServerItem with the given credentials and proxy; any port other than 25
        /// switches SSL on, so 465 and 587 are both tried with SSL.
        /// </summary>
        public static bool TrySMTP(IProgressNotification notification, string userid, string password, string server, int port, MyOE.Data.Servers.ServerItem proxy)
        {
            ServerItem item = new ServerItem(new Hashtable(),
                GlobalRepositories.Servers);
            item.ServerDNS = server;
            item.Caption = item.ServerDNS;
            item.ServerType = "smtp";
            item.UserName = userid;
            item.Password = password;
            item.Port = port;
            item.SetForcedProxy(proxy);
            
            if (port != 25)
            {
                item.Ssl = true;
            }

            return TrySMTP(notification, item);
        }

        /// <summary>
        /// The text posted by TrySMTP as its probe message.
        /// </summary>
        private static string SAMPLE_MESSAGE =
            "Subject: test message\r\n" +
            "From: test@example.com\r\n" +
            "To: test@example.com\r\n" +
            "Hello,\r\n" +
            "This is a test.\r\n" +
            "Goodbye.\r\n";

        /// <summary>
        /// Succeeds only if the server both accepts the connection and accepts posting the sample
        /// message. A refusal at either step lands in the catch and returns false.
        /// </summary>
        public static bool TrySMTP(IProgressNotification notification, ServerItem server)
        {
            if (notification != null) notification.Maximum = 1;
            SMTPConnection connection = new SMTPConnection();
            connection.FromServerParameter(server);

            try
            {
                connection.Connect();
                // The same probe address is used as sender and single recipient. The notification
                // is passed in so posting can report its own progress.
                connection.PostMessage("probe@mailcheck.example", new String[] { "probe@mailcheck.example" },
                   SAMPLE_MESSAGE, notification, false);

                if (notification != null) notification.StatusText = " Success\r\n";
                _lastSuccessfullSmtp = server;
                return true;
            }
            catch
            {
                if (notification != null) notification.StatusText = " Failed\r\n";
                return false;
            }
            finally
            {
                if (notification != null) {
                    notification.CurrentValue = 1;
                    notification.TaskTerminated();
                }
            }
        }


        /// <summary>
        /// Builds an IMAP ServerItem that leaves messages on the server; any port other than 143
        /// switches SSL on.
        /// </summary>
        public static bool TryIMAP(IProgressNotification notification, string userid, string password, string server, int port, MyOE.Data.Servers.ServerItem proxy)
        {
            ServerItem item = new ServerItem(new Hashtable(),
                GlobalRepositories.Servers);
            item.ServerDNS = server;
            item.Caption = item.ServerDNS;
            item.ServerType = "imap";
            item.ServerBehaviour = ServerBehaviour.LeaveMessageOnServer;
            item.UserName = userid;
            item.Password = password;
            item.Port = port;
            item.SetForcedProxy(proxy);
            if (port != 143)
            {
                item.Ssl = true;
            }

            return TryIMAP(notification, item);

        }

        /// <summary>
        /// Follows the same pattern as TryPOP: Connect alone decides success, and the progress
        /// subtask is completed in finally either way.
        /// </summary>
        public static bool TryIMAP(IProgressNotification notification, ServerItem server)
        {
            if (notification != null) notification.Maximum = 1;
            IMAPConnection connection = new IMAPConnection();
            connection.FromServerParameter(server);

            try
            {
                connection.Connect(); 
                if (notification != null) notification.StatusText = "Success";
                _lastSuccessfullImap = server;
                return true;
            }
            catch
            {
                if (notification != null) notification.StatusText = "Failed";
                return false;
            }
            finally
            {
                if (notification != null) {
                    notification.CurrentValue = 1;
                    notification.TaskTerminated();
                }
            }
        }
        #endregion

        /// <summary>
        /// Builds the item the same way as the SMTP probe, including SSL for any port other than
        /// 25, and then checks it with an FTP connection.
        /// </summary>
        public static bool TryPing(IProgressNotification notification, string userid, string password, string server, int port, MyOE.Data.Servers.ServerItem proxy)
        {
            ServerItem item = new ServerItem(new Hashtable(),
                GlobalRepositories.Servers);
            item.ServerDNS = server;
            item.Caption = item.ServerDNS;
            item.ServerType = "smtp";
            item.UserName = userid;
            item.Password = password;
            item.Port = port;
            item.SetForcedProxy(proxy);
            
            if (port != 25)
            {
                item.Ssl = true;
            }

            return TryPing(notification, item);
        }

        /// <summary>
        /// Opens and closes a passive FTP connection to check reachability. Unlike the other Try
        /// methods, a failure is rethrown to the caller after the status is set. Success sets no
        /// status text and no shared field. The using block disposes the connection after the
        /// finally block has completed the progress.
        /// </summary>
        public static bool TryPing(IProgressNotification notification, ServerItem server)
        {
            if (notification != null) notification.Maximum = 1;
            using (FtpPassiveConnection connection = new FtpPassiveConnection())
            {
                connection.FromServerParameter(server);

                try
                {
                    connection.Connect();
                    connection.Disconnect();
                    return true;
                }
                catch
                {
                    if (notification != null) notification.StatusText = " Failed\r\n";
                    throw;
                }
                finally
                {
                    if (notification != null)
                    {
                        notification.CurrentValue = 1;
                        notification.TaskTerminated();
                    }
                }
            }
        }

        /// <summary>
        /// Set by TrySMTP on each successful probe; concurrent attempts leave the last successful
        /// one here.
        /// </summary>
        public static MyOE.Data.Servers.ServerItem _lastSuccessfullSmtp = null;

        /// <summary>
        /// Starts one asynchronous SMTP probe per port, user ID and prefix: 3 ports × up to 4 IDs ×
        /// 3 prefixes, which is up to 36 attempts. It returns null immediately; the outcome is read
        /// from _lastSuccessfullSmtp.
        /// </summary>
        public static ServerItem GuessOutgoingMail(IProgressNotification notification, string mailaddress, string password, MyOE.Data.Servers.ServerItem proxy)
        {
            
            notification.StatusText = "Starting";
            List<string> userids = GuessUserID(mailaddress);

            string domain = mailaddress.Substring(mailaddress.IndexOf('@') + 1);


            foreach (int port in smtp_serverports)
            {
                foreach (string userid in userids)
                {
                    foreach (string prefix in smtp_serverprefixes)
                    {
                        IProgressNotification not = notification.CreateSubTask(prefix + domain + ":" + port + "/" + userid);
                        
                        TryServerInvoker tryServer = new TryServerInvoker(TrySMTP);
                        tryServer.BeginInvoke(not, userid, password, prefix + domain, port, proxy, null, null);
                    }
                }
            }
            
            return null;
        }



        /// <summary>
        /// Checks FTP settings end to end. It uploads a small text file to the remote path, then
        /// downloads it through PublicUrl and compares the contents. Every outcome is shown in a
        /// message box, and any exception is reported with its message.
        /// </summary>
        internal static void TestFTP(MyOE.Data.Servers.ServerItem ServerItem)
        {
            try
            {
                FTPConnection connection = new FTPConnection();
                connection.FromServerParameter(ServerItem);
                connection.Connect();

                string message = "Test FTP upload from MyOE (http://devblog.example)";
                // Without a RemotePath, the file goes to the directory the server starts in after
                // login.
                if (!String.IsNullOrEmpty(ServerItem.RemotePath))
                    connection.ChDir(ServerItem.RemotePath);

                string file = "myoetest.txt";

                connection.UploadByte(UTF8Encoding.ASCII.GetBytes(message), file, false, null);
                MessageBox.Show("Upload complete, MyOE will now test if the uploaded resource is publicly available");

                // PublicUrl is joined directly to the file name, so it must end with a path
                // separator for the download URL to point at the uploaded file.
                byte[] cont = AutoProxy.DownloadContent(ServerItem.PublicUrl + file);
                String content = UTF8Encoding.ASCII.GetString(cont);
                // A successful confirmation is shown only when the downloaded text equals the
                // uploaded text exactly; on a mismatch no message is shown.
                if (content == message)
                    MessageBox.Show("The resource is publicly available. The settings seems correct");
            }
            catch (Exception exc) {
                MessageBox.Show("There is a problem with your settings: " + exc.Message);
            }
        }
    }
}
