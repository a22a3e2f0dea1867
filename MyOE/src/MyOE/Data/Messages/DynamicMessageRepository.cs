/*
 * Builds virtual message folders from a criteria string that is used twice: as SQL in QueryString
 * and, parsed in memory, by Contains for single messages. The Unread and Today folders fix their
 * criteria and check message state directly before falling back to the parsing. Folder counts
 * combine the loaded items with a SQL count of unread rows.
 */
using System;
using System.Data;
using System.Drawing;
using MyOE.Data.Folders;
using MyOE.UI.Controls;
using MyOE.Data;
using MyOE.Utils;

namespace MyOE.Data.Messages
{
    public class DynamicMessageRepository : MailMessageRepository
    {
        private string _criteria;
        public String Criteria
        {
            get { return _criteria; }
            set { _criteria = value; }
        }
        /// <summary>
        /// </summary>
        /// <param name="param"> a = b AND c = d AND e &lt; 6 </param>
        public DynamicMessageRepository(string param)
            : base("")
        {
            Criteria = param;
            ItemsDisplayMode = DisplayMode.LoadOption2;
        }
        /// <summary>
        /// Evaluates one clause by splitting it on =, &lt; or &gt;; a clause that does not give
        /// exactly two parts fails. "info_read = 0" gives A "info_read" and B "0", and A's property
        /// text is compared with B.
        /// </summary>
        bool Contains(string critera, IItem item)
        {
            if (item is MessageItem)
            {
                MessageItem i = item as MessageItem;
                string[] AB = critera.Split(new char[] { '=', '<', '>' } ,StringSplitOptions.RemoveEmptyEntries);
                if (AB.Length == 2)
                {
                    string A = AB[0].Trim();
                    string B = AB[1].Trim();
                    if (i.Properties[A] == null)
                        return base.Contains(item);
                    if (critera.IndexOf("=") > 0)
                    {
                        if (i.Properties[A].ToString() == B)
                            return true;
                        // A clause setting info_read to the MailPresent value matches even when
                        // the property text differs.
                        if (A == "info_read")
                        {
                            if (B == ((int)ItemMessageState.MailPresent).ToString())
                                return true;
                        }
                    }
                    else if (critera.IndexOf("<") > 0)
                    {
                        // Both sides are parsed as integers, so non-numeric text throws
                        // FormatException.
                        if (int.Parse(i.Properties[A].ToString()) < int.Parse(B))
                            return true;
                    }
                    else if (critera.IndexOf(">") > 0)
                        if (int.Parse(i.Properties[A].ToString()) > int.Parse( B))
                            return true;
                }
                return false;
            }
            return false;
        }
        public override bool Contains(IItem item)
        {
            if (item is MessageItem)
            {
                // Splits on the exact uppercase text AND, and every clause must pass; an empty
                // Criteria yields no clauses and so matches every message.
                string[] s = Criteria.Split(new string[] { "AND" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string critera in s)
                {
                    if (!Contains(critera, item))
                        return false;
                }
                return true;
            }
            return base.Contains(item);
        }
        public override void ModifyItemFolder(FolderItem folder, IDbConnection connection)
        {
            folder.ItemCount = Count;
            // For Criteria "folder=2" this runs "SELECT count(*) from", then the table name, then
            // " where isspam=0 and (folder=2) AND info_read=0". It shares the caller's connection
            // and takes a semaphore slot.
            string query = "SELECT count(*) from " + TableName + " " + QueryString + " AND info_read=0";
            folder.UnreadItemCount = DatabaseHelper.ExecuteScalarQuery(connection, query);

            
            folder.HightLighted = (folder.UnreadItemCount > 0);
        }
        public override bool SupportFolderCount
        {
            get { return true; }
        }

        public override string QueryString
        {
            get {   
                // Spam rows are excluded unless the associated folder displays spam; the
                // parentheses keep an OR inside Criteria from escaping the spam test.
                if (AssociatedFolderItem != null && AssociatedFolderItem.DisplaySpam)
                    return " where (" + Criteria + ")";
                return " where isspam=0 and (" + Criteria + ")";
            }
        }
        public override Bitmap  GetFolderIcon(FolderItem item)
        {
            return MyOEData.Properties.Resources.dynamicfolder;
        }
    }

    public class UnreadMessageRepository : DynamicMessageRepository
    {
        /// <summary>
        /// The argument is ignored: the folder lists the unread messages.
        /// </summary>
        public UnreadMessageRepository(string param)
            : base("info_read=0")
        {
            ItemsDisplayMode = DisplayMode.LoadOption2;
        }
        public override bool Contains(IItem item)
        {
            // Unread or MailPresent state is accepted before the criteria are parsed.
            if (item is MessageItem)
            {
                MessageItem i = item as MessageItem;
                if ( 
                        i.MessageState == ItemMessageState.Unread ||
                        i.MessageState == ItemMessageState.MailPresent
                    )
                        return true;
            }
            return base.Contains(item);
        }

    }
    public class TodayMessageRepository : DynamicMessageRepository
    {
        public TodayMessageRepository(string param)
            : base("")
        {
            ItemsDisplayMode = DisplayMode.LoadOption2;
            // Set after base construction. The SQL uses Access DateValue and Now, which Contains
            // mirrors in memory with the local date.
            Criteria = "messagetype=1 AND DateValue(message.receiveddate)  = DateValue(Now())";
        }
        public override bool Contains(IItem item)
        {
            if (item is MessageItem)
            {
                MessageItem i = item as MessageItem;
                // Only new messages, with or without attachment, that were received on today's
                // local date pass here; all others go through the criteria parsing.
                if ( 
                    (
                        i.MessageType==ItemMessageType.NEW||
                        i.MessageType==ItemMessageType.NEW_AND_ATTACHMENT
                    )
                    && 
                    i.ReceivedDate.Date == DateTime.Now.Date
                    
                    )
                        return true;
            }
            return base.Contains(item);
        }
        public override bool SupportFolderCount
        {
            get { return true; }
        }

    }
}
