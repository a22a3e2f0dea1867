/*
 * Binds one IMAP folder of one server to a local message folder and filters the shared Message
 * table for it. The constructor splits its parameter into server id, IMAP folder name and local
 * group number. QueryString, Contains and GetFolderIcon then all work from that group and folder
 * name.
 */
using System;
using MyOE.Data;
using MyOE.Data.Servers;
using MyOE.Net.IMAP;
using MyOE.UI.Controls;
using System.Drawing;
using System.ComponentModel;
using MyOE.Utils;
using MyOEData.Properties;
using MyOE.Data.Folders;

namespace MyOE.Data.Messages.Imap
{
    /// <summary>
    /// Represents a gateway for a specific folder of an IMAP server.
    /// </summary>
    public class ImapMailMessageFolder : MailMessageRepository
    {
        private string _serverID;
        private string _imapFolder;
        static Bitmap _imapIcon;

        /// <summary>
        /// Folder will be retrieved on the server
        /// </summary>
        /// <param name="param">serverID.serverfolderName#parentfolder</param>
        public ImapMailMessageFolder(string param)
            : base("10000")
        {

            //param=serverid.foldername#parentfolder
            String[] tab = param.Split(new char[] { '#' });

            //the group id is the last part
            if(param.IndexOf(".")>=0)
                _serverID = param.Substring(0, param.IndexOf("."));
            else
                _serverID = param.Substring(0, param.IndexOf("#"));

            // Skips the server id and its dot, so "3.INBOX#42" leaves "INBOX#42" and then "INBOX".
            // With no dot, as in "3#42", the rest holds no "#" and the folder name becomes empty,
            // which marks the server root.
            _imapFolder = param.Substring(_serverID.Length + 1);
            if (_imapFolder.IndexOf("#") >= 0)
                _imapFolder = _imapFolder.Substring(0, _imapFolder.IndexOf("#"));
            else
                _imapFolder = "";
            Param = param;
             // Replaces the group the base constructor computed from "10000". The text after the
             // last "#" must parse as an integer, or Int32.Parse throws.
             Group = Int32.Parse(tab[tab.Length - 1]);
        }
        static ImapMailMessageFolder()
        {
            _imapIcon = Resources.imap;
        }

		#region IQueryableRepository Members
        [Browsable(false)]
        public override string QueryString
        {
            get
            {
                // Spam rows are filtered out unless the linked folder asks to display spam.
                if (AssociatedFolderItem != null && AssociatedFolderItem.DisplaySpam)
                    return " where folder=" + Group + " and messagetype<2";//not deleted/garbage
                return " where isspam=0 and folder=" + Group + " and messagetype<2";//not deleted/garbage
            }
        }
		#endregion

        public override bool Contains(MyOE.UI.Controls.IItem item)
        {
            if (item is MessageItem)
            {
                MessageItem msg = item as MessageItem;
                // Messages up to the DELETED type whose folder string equals this group are
                // claimed here; anything else falls back to the base check.
                if (msg.MessageType <= ItemMessageType.DELETED)
                {
                    if (msg.FolderString == Group.ToString())
                        return true;
                }
            }
            return base.Contains(item);
        }

        #region IRepository Members
        public override Bitmap GetFolderIcon(MyOE.Data.Folders.FolderItem item)
        {
            // The server root entry, with an empty folder name, uses the shared IMAP icon; named
            // folders keep the base icon.
            if (String.IsNullOrEmpty(_imapFolder))
                return _imapIcon;
            return base.GetFolderIcon(item);
        }
        #endregion
    }

}
