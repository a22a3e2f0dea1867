/*
 * Downloads the messages of one HTTPMail account through HotmailClient and stores them under group
 * 1000 plus the server id. UpdateFromServer takes the newest stored id from getLastIndex as an
 * anchor, falls back to the newest server message that IsMessageLoaded finds, then adds only the
 * messages after the anchor, or all of them if there is none. Items are queued with AsyncAdd and
 * flushed with EndAdd, and _isUpdating blocks a second update while one runs.
 */
using System;
using System.Text;
using MyOE.Data.Servers;
using System.Collections;
using Hotmail;
using MyOE.Utils;
using MyOE.UI.Controls;

namespace MyOE.Data.Messages
{
	/// <summary>
	/// Message repository of an HTTPMail (Hotmail) account
	/// </summary>
	public class HTTPMailMessageRepository : MailMessageRepository
	{
		// Our internal representation of the server...
		private ServerItem _server;
		/// <summary>
		/// Only a Disabled server reports no synchronization; any other ServerBehaviour allows it.
		/// </summary>
		public override bool SupportSynchronization()
		{
			return ( _server.ServerBehaviour != ServerBehaviour.Disabled );
		}

        /// <summary>
        /// Set for the whole of UpdateFromServer and cleared in its finally block, so a call made
        /// meanwhile returns at once.
        /// </summary>
        private bool _isUpdating;

        /// <summary>
        /// Create an instance of HTTPMailMessageRepository
        /// </summary>
        /// <param name="param">The database-id of the server</param>
        public HTTPMailMessageRepository(string param)
            : base(param)
        {
            if (param.Length == 0)
            {
                this.Group = -1;
                return;
            }
            _server = ServerRepository.FromID(param);
            // Server id "3" gives group 1003; a non-numeric id makes int.Parse throw.
            this.Group = 1000 + int.Parse(param);
        }

        public string getLastIndex()
        {
            // Newest row of this group (highest id) with a non-blank header_messageid and
            // messagetype below 2; "-1" means no such row and "" a failed query, and
            // UpdateFromServer treats both as no anchor.
            string queryString_1 = "SELECT TOP 1 header_messageid FROM Message WHERE ItemGroup=" + Group.ToString() +
              " AND header_messageid<> '' AND header_messageid<> ' '  and messagetype<2 order by id desc";
            try
            {
                IItem tmpItem = CreateItemFromQuery(queryString_1);
                if (tmpItem == null)
                {
                    return "-1";
                }
                else
                {
                    return tmpItem.LinkID;
                }
            }
            catch
            {
                return "";
            }
        }
        public bool IsMessageLoaded(String messageID)
        {

            try
            {
                // Single quotes are doubled to stay inside the SQL literal; the count spans every
                // group, and any failure reads as not loaded.
                string safeMessageID = (messageID ?? "").Replace("'", "''");
                Int32 res = MyOE.Data.DatabaseHelper.ExecuteScalarQuery("select count(*) from message where header_messageid='" + safeMessageID + "'");
                return (res > 0);
            }
            catch
            {
                return false;
            }
        }
        public override string ToString()
        {
            return _server.Caption;
        }
        public override void UpdateFromServer(UpdateType updatetype, IProgressNotification notification)
        {
            if (_isUpdating)
                return;

            _isUpdating = true;


            notification.TaskName = _server.Caption;
            try
            {
                notification.StatusText = "Connecting to server...";

                HotmailClient client = new HotmailClient();
                client.Connect(_server.UserName, _server.Password);

                notification.StatusText = "Logged in...";

                HotmailMailbox mailbox = client.RetrieveMailboxes()[0];
                notification.StatusText = "Getting inbox...";

                bool sync = true;

                string messageId = getLastIndex();
                ArrayList Mess = new ArrayList();
                HotmailMessageItem[] messages = mailbox.RetrieveMessages();

                // Clearing sync here means the stored anchor is still on the server, so only later
                // messages need fetching.
                for (int i = 0; i < messages.Length; i++)
                {
                    Mess.Add(messages[i]);
                    if (messages[i].ID == messageId)
                    {
                        sync = false; 
                    }
                }
                // Scanning backwards picks the last server message already in the database, e.g.
                // with five messages of which the first three are stored, index 2 becomes the
                // anchor.
                if (sync)
                {
                    for (int i = Mess.Count - 1; i >= 0; i--)
                    {
                        HotmailMessageItem message = (HotmailMessageItem)Mess[i];
                        if (IsMessageLoaded(message.ID))
                        {
                            messageId = message.ID;
                            sync = false;
                            break;
                        
                        }
                    }

                }
                notification.StatusText = "Getting messages informations...";

                // With no anchor everything is downloaded, so the whole count is added to the
                // progress maximum.
                if (messageId == "" || messageId == null || messageId == "-1")
                {
                    sync = true;
                    notification.Maximum += Mess.Count;
                    notification.StatusText = "Loading mails...";
                }

                for (int i = 0; i < Mess.Count; i++)
                {
                    HotmailMessageItem message = (HotmailMessageItem)Mess[i];

                    if (sync)
                    {
                        string msgString = Util.StringFromByteZExtend(Encoding.Default.GetBytes(message.RetrieveMessage()));
                        message.Read = true;

                        MessageItem item = this.CreateFromString(msgString);
                        item.MessageID = message.ID;
                        item.Group = Group;

                        AsyncAdd(item);
                        notification.CurrentValue += 1;
                        notification.StatusText = "Loading mails (" + i + "/" + Mess.Count + ")";

                    }
                    else
                    {
                        // Messages up to and including the anchor are skipped, e.g. an anchor at
                        // index 2 of 5 sets Maximum to 4 and fetches indices 3 and 4.
                        if (message.ID == messageId)
                        {
                            notification.Maximum = Mess.Count - i + 1;
                            sync = true;
                            if (i == Mess.Count - 1)
                                notification.CurrentValue += 1;
                        }
                    }
                }

                // The finally block calls EndAdd again, so queued items are also flushed after an
                // error.
                EndAdd();

                notification.StatusText = "Terminating...";
                notification.StatusText = "";
                Invalidate();
            }
            catch (Exception ex)
            {
                notification.StatusText = ex.Message;
                notification.ReportError(ex.Message, null);
            }
            finally
            {
                // Runs on success and failure alike, ending the task and releasing _isUpdating for
                // the next update.
                notification.StatusText = "Done";
                notification.TaskTerminated();

                _isUpdating = false;
                EndAdd();
            }
        }
    }
    }
