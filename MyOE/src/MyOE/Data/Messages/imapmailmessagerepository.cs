/*
 * Mirrors the message headers of every folder on one IMAP server into the local Message table, and
 * downloads full bodies on demand. UpdateFromServer opens a single connection, lists the server
 * folders and hands each one to UpdateImapFolder. That method creates missing local folders,
 * compares server UIDs with those already stored, and queues a header-only item for each new one;
 * EndAdd in the finally block ends that queued adding. RetrieveFullMessage later opens its own
 * connection to replace such a partial item with the complete source.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MyOE.Data.Servers;
using MyOE.Utils;
using MyOE.Net.IMAP;
using MyOE.Net;
using MyOE.Data.Folders;
using MyOEData.Properties;


namespace MyOE.Data.Messages
{
	public class IMAPMailMessageRepository:MailMessageRepository ,IPartialMessageRetriever
	{
	   private ServerItem _server;
        /// <summary>
        /// Guards UpdateFromServer against being re-entered while a sync is running; it is reset in
        /// that method's finally block.
        /// </summary>
        bool _isUpdating=false;
        /// <summary>
        /// Reads _server, so this needs a repository built with a non-empty server id.
        /// </summary>
        public override bool SupportSynchronization()
        {
            return _server.ServerBehaviour!= ServerBehaviour.Disabled;
        }
		

		#region Constructor
		/// <summary>
		/// Create a repository of MessageItem with IMAP support
		/// </summary>
		/// <param name="param">serverid</param>
		public IMAPMailMessageRepository(String param):base(param)
		{
           // An empty id gives Group -1 and leaves _server null, so ToString reports no caption.
           if (param.Length == 0)
            {
                Group = -1;
                return;
            }
            _server = ServerRepository.FromID(param);
            // Uses the same numbering as the base constructor, so server id "3" gives group 1003.
            Group = 1000 + Int32.Parse(param);
		}
		#endregion
        /// <summary>
        /// Returns the Uid of the newest (highest id) row of this server that has a non-blank uid.
        /// It returns "-1" when there is no such row and "" if the query fails.
        /// </summary>
        public String getLastIndex()
        {
            using (System.Data.IDbConnection cnx = DatabaseHelper.CreateDBConnection())
            {
                cnx.Open();
                try
                {
                    String cmdtext = "SELECT TOP 1 header_messageid FROM Message WHERE ItemGroup=" + Group + " AND uid<> '' AND uid<> ' '  and messagetype<2 order by id desc";
                    MessageItem testmsg = CreateItemFromQuery(cmdtext) as MessageItem;
                    if (testmsg == null)
                        return "-1";
                    return testmsg.Uid;

                }
                catch
                {
                    return "";
                }
            }//using
                     
        }
        public override string ToString()
        {
            if (_server == null)
                return "<no server caption>";
            return _server.Caption;
        }

		#region IModifyRepository Members

		public override void UpdateFromServer(UpdateType updatetype,IProgressNotification notification)
		{
            // A second call made while an update is running returns at once and reports nothing.
            if (_isUpdating)
                return;
            _isUpdating = true;
            notification.TaskName = _server.Caption;
            try
            {

                notification.StatusText = "Connecting to server...";
                using (IMAPConnection imap = new IMAPConnection())
                {
                    imap.FromServerParameter(_server);
                    imap.Connect();
                    notification.StatusText = "Getting server information...";

                    String[] folders = imap.GetFolders();


                    foreach (String s in folders)
                    {
                        UpdateImapFolder(imap, s, notification);
                    }
                    imap.Disconnect();
                }
                // Runs only after every folder was processed and the connection closed; an
                // exception skips it.
                Invalidate();
            }
            catch (ConnectionException ce)
            {
                notification.StatusText=ce.HtmlMessage;
                notification.ReportError(ce.HtmlMessage, null);
            }
            catch (Exception e)
            {
                notification.StatusText = e.Message;
                notification.ReportError(e.Message, null);
            }
            finally
            {
                // These steps run on success and on failure alike: queued adds end, the
                // notification is closed, server changes are committed and the guard is cleared.
                EndAdd();
                notification.StatusText = "Done";
                notification.TaskTerminated();
                _server.Commit();
                _isUpdating = false;
                EndAdd();

            }
		}

        public void UpdateImapFolder(IMAPConnection imap, String str, IProgressNotification notification)
        {
            // Local IMAP folders are keyed as serverid.foldername, the format
            // ImapMailMessageFolder parses, for example "3.INBOX".
            String ifName = _server.ID + "." + str;

            // The per-server root folder is created on first use. The folder for this IMAP folder
            // is then looked up under it and created if missing.
            FolderItem root = GlobalRepositories.Folders.GetImapRootFolder(_server.ID);
            if (root == null)
            {

                root = GlobalRepositories.Folders.CreateNewImapFolder(_server.Caption, _server.ID);

            }
            FolderItem rootfolder = GlobalRepositories.Folders.GetImapFolder(root, ifName);
            if (rootfolder == null)
            {
                rootfolder = GlobalRepositories.Folders.CreateNewImapFolder(str, ifName);
                   
            }
            imap.SelectedFolder = str;

            List<IMAPConnection.ImapMessageInfo> infos = imap.RetrieveAllMessageInfo();
            // Progress grows by three units per message, while the loop below advances it by one
            // per message.
            notification.Maximum += infos.Count*3;
            
            // Gets the UIDs already stored for this server in the local folder's group. Each
            // server FullUid is checked against them by exact string match.
            String[] uids = getLastMessageUids(((MyOE.UI.Controls.Item)rootfolder.CreateTestRepository()).Group);
            int unread = 0;
            
            foreach (IMAPConnection.ImapMessageInfo msginfo in infos)
            {
                if (!msginfo.Seen)
                {
                    unread++;
                }


                if (System.Array.IndexOf(uids, msginfo.FullUid) == -1)
                {
                    // A new message gets only its header, saved as PARTIAL and marked read when
                    // the server flags it seen; RetrieveFullMessage fills in the body later.
                    String s = imap.RetrieveMessageHeader(msginfo);
                    MessageItem msg = CreateFromString(s);
                    msg.Uid = msginfo.FullUid;
                    msg.MessageType = ItemMessageType.PARTIAL;
                    if (msginfo.Seen)
                        msg.MessageState = ItemMessageState.READ;
                    // FolderString ties the item to the local folder; it is the value
                    // ImapMailMessageFolder.Contains compares with its Group.
                    msg.FolderString = ((MyOE.UI.Controls.Item)rootfolder.CreateTestRepository()).Group.ToString();
                    msg.Group = Group;

                    msg.IsImapMessage = true;
                    msg.IsSpam = false;
                    // The item is queued instead of written at once; EndAdd in UpdateFromServer
                    // ends the batch.
                    AsyncAdd(msg);
                }
                notification.CurrentValue += 1;
            }
          
        }
    
        

		#endregion
        #region IPartialMessageRetriever Members

        /// <summary>
        /// Opens a fresh connection, downloads the full source by the item's Uid, rebuilds the same
        /// item in place and stores it as FULL through FullCommit. Errors reach the caller, but the
        /// notification is terminated either way.
        /// </summary>
        public MessageItem RetrieveFullMessage(MessageItem msg, IProgressNotification notification)
        {
            try
            {
                using (IMAPConnection imap = new IMAPConnection())
                {
                    imap.FromServerParameter(_server);
                    imap.Connect();
                    String s = imap.RetrieveFullMessage(msg.Uid, notification);
                    msg.RecreateMailMessageFromSource(s);
                    msg.MessageType = ItemMessageType.FULL;
                    FullCommit(msg);
                    imap.Disconnect();
                }
            }finally {
                notification.TaskTerminated();
            }
            return msg;

        }
        #endregion
        /// <summary>
        /// Collects the trimmed header_messageid of every non-deleted row of this server, newest
        /// first. A database error is swallowed and the values read so far are returned.
        /// </summary>
        private String[] getLastMessageIds(int cnt)
        {

            List<String> id=new List<string>();
            using (System.Data.IDbConnection cnx = DatabaseHelper.CreateDBConnection())
            {
                cnx.Open();
                try
                {
                    String cmdtext = "SELECT header_messageid FROM Message WHERE ItemGroup=" + Group + " AND header_messageid<> '' AND header_messageid<> ' '  and messagetype<2 order by id desc";
                    using (System.Data.IDbCommand cmd = cnx.CreateCommand())
                    {
                        cmd.CommandText = cmdtext;
                        IDataReader reader=cmd.ExecuteReader();

                        while (reader.Read())
                        {
                            id.Add((reader["header_messageid"] as String).Trim());
                        }
                    }

                }
                catch (System.Exception)
                {
                }

            }//using
            return id.ToArray();

        }
        /// <summary>
        /// Lists the trimmed uids of this server's non-deleted rows in the given local folder,
        /// newest first. Trimming matters because UpdateImapFolder compares them by exact match. A
        /// database error is swallowed and whatever was read so far is returned, possibly nothing.
        /// </summary>
        private String[] getLastMessageUids(int folderid)
        {

            List<String> id = new List<string>();
            using (System.Data.IDbConnection cnx = DatabaseHelper.CreateDBConnection())
            {
                cnx.Open();
                try
                {
                    String cmdtext = "SELECT uid FROM Message WHERE ItemGroup=" + Group + " AND folder=" + folderid + " AND uid<> '' AND uid<> ' '  and messagetype<2 order by id desc";

                    System.Data.IDbCommand cmd = cnx.CreateCommand();
                    try
                    {
                        cmd.CommandText = cmdtext;
                        IDataReader reader = cmd.ExecuteReader();

                        while (reader.Read())
                        {
                            id.Add((reader["uid"] as String).Trim());
                        }
                    }
                    finally {
                        if (cmd != null)
                            cmd.Dispose();
                    }

                }
                catch (System.Exception)
                {
                }

            }//using
            return id.ToArray();

        }
	}
}
