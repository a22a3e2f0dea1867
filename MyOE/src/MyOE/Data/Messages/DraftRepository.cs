/*
 * Presents draft messages as a folder. The SQL clause selects draft rows outside the trash folder
 * 4000, and Contains applies the same rule in memory. Folder counts come from the loaded items,
 * with no unread count.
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
    public class DraftRepository : MailMessageRepository
    {
        public DraftRepository(string param)
            : base("") {
            Group = 3000;
        }
        public override string QueryString
        {
            get
            {
                return " WHERE info_read=5 AND folder <> 4000";
            }
        }
        /// <summary>
        /// The connection is not used; unread is fixed at zero and the item count is the number of
        /// loaded items.
        /// </summary>
        public override void ModifyItemFolder(FolderItem folder, IDbConnection connection)
        {
            folder.UnreadItemCount = 0;
            folder.ItemCount = Count;
            folder.HightLighted = false;

        }

        public override bool Contains(IItem item)
        {   //the item is a message and is not in trash
            if (item is MessageItem)
            {
                MessageItem i = item as MessageItem;
                // Messages in folder 4000 are rejected before the draft check, so a trashed draft
                // is never included.
                if (i.FolderString == "4000")
                    return false;
                if (i.MessageState == ItemMessageState.Draft)
                    return true;
                
            }
            return base.Contains(item);
        }
        public override Bitmap GetFolderIcon(FolderItem item)
        {
            return MyOEData.Properties.Resources.folderdraft;
        }

    }
}
