/*
 * Sends queued mail. Rows in pending state outside the trash folder 4000 are loaded, each message
 * is sent with progress reporting, and its state and warning are committed one at a time. A
 * failure is recorded on the message and on the outbox folder's warning flag instead of stopping
 * the run.
 */
using System;
using System.Drawing;
using MyOE.Data.Folders;
using MyOE.UI.Controls;
using MyOE.Data;
using MyOE.Utils;

namespace MyOE.Data.Messages
{
    public class OutboxRepository : MailMessageRepository
    {
        public OutboxRepository(string param)
            : base("") {
            Group = 3000;
        }
        /// <summary>
        /// Pending messages outside folder 4000 belong here; all others go to the base test.
        /// </summary>
        public override bool Contains(IItem item)
        {
            if (item is MessageItem)
            {
                MessageItem i = item as MessageItem;
                if (i.FolderString != "4000" && i.MessageState == ItemMessageState.Pending)
                    return true;
            }
            return base.Contains(item);
        }
        public override bool SupportSynchronization()
        {
            return true;
        }
        public override void  Commit()
        {
            base.Commit();
        }
        public override Bitmap GetFolderIcon(FolderItem item)
        {
            return MyOEData.Properties.Resources.folderoutbox;
        }

        public override string QueryString
        {
            get
            {
                return " WHERE info_read=4 and folder <> 4000";
            }
        }

        /// <summary>
        /// The warning flag is cleared first and set again at the end only if something failed.
        /// Items are loaded from the database when none are present.
        /// </summary>
        public override void UpdateFromServer(Repository.UpdateType updatetype, Utils.IProgressNotification notification)
		{
            global::GlobalRepositories.Folders.GetOutbox().ShowWarning = false;
            bool iswarning = false;
            try
            {

                if (Items == null || Items.Count == 0)
                    CreateListFromDB();
                notification.Maximum = Items.Count;
                //before starting we update the maximum
                foreach (IItem i in GetFlatList())
                {
                    MessageItem item = i as MessageItem;
                    if (item != null)
                    {
                        item.GetFullItem();
                        notification.Maximum += item.FullMessage.Length;
                    }
                }
                int nummes = 0;
                foreach (IItem i in GetFlatList())
                {
                    MessageItem mailmsg = i as MessageItem;
                    if (mailmsg != null)
                    {
                        try
                        {
                            nummes++;
                            mailmsg.Send(notification);

                            // A successful send marks the message read and clears any earlier
                            // warning.
                            mailmsg.MessageState = ItemMessageState.Read;
                            mailmsg.Warning = MessageItemWarning.None;
                            mailmsg.WarningMessage = "";

                            notification.StatusText = "Sending mails: " + nummes + "/" + Items.Count;
                        }
                        catch (Exception e)
                        {
                            // The error text includes the inner exception's message when there is
                            // one; the message's state is left unchanged.
                            mailmsg.Warning = MessageItemWarning.Error;
                            if (e.InnerException != null)
                                mailmsg.WarningMessage = "This message has NOT been send due to the following error: " + e.Message + " ("+ e.InnerException.Message +")";
                            else
                                mailmsg.WarningMessage = "This message has NOT been send due to the following error: " + e.Message ;
                            global::GlobalRepositories.Folders.GetOutbox().ShowWarning = true;
                            notification.ReportError(mailmsg.WarningMessage, null);
                            iswarning = true;
                        }
                        finally
                        {
                            // Each message is committed and progress moves on by one whether or
                            // not the send succeeded.
                            mailmsg.Commit();
                            notification.CurrentValue += 1;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors outside a single send, such as loading the items, are reported and also
                // set the warning.
                iswarning = true;
                notification.ReportError(ex.Message, null);
            }
            finally
            { 
                // The repository is committed and TaskTerminated is called on every path,
                // including after an error.
                Commit();
                if (iswarning){
                    global::GlobalRepositories.Folders.GetOutbox().ShowWarning = true;
                }else
                    global::GlobalRepositories.Folders.GetOutbox().ShowWarning = false;
                notification.TaskTerminated();
            }
			
		}
	

    }
}
