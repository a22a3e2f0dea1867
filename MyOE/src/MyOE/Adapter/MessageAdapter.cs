/*
 * Static entry points for message actions: composing new mail, replies, forwards and reworked
 * copies, viewing, printing, deleting, saving attachments, importing raw message source, and
 * running filters over a repository. Methods that return or show a dialog first check
 * InvokeRequired on the main window and re-run themselves on its UI thread. Composition builds an
 * in-memory MessageItem, often with ID "-1", and hands it to ComposeMessageDialog. Filtering runs
 * through a progress task, with FilterMessage as the per-item callback of the repository's
 * enumeration, and can be started on a thread-pool thread.
 */
using System;
using System.Collections.Generic;

using MyOE.Data.Messages;
using MyOE.Data;
using MyOE.Utils;
using MyOE.UI.Progress;
using MyOE.Utils.Message;
using MyOE;
using System.Windows.Forms;
using System.Collections;
using MyOE.UI.Controls;

using MyOE.UI.Controls.HTML;
using MyOE.Data.Messages.Dialog;

namespace MyOE.Adapter
{
    public static class MessageAdapter
    {
        /// <summary>
        /// Signature used to marshal ComposeNewMail onto the UI thread through Control.Invoke.
        /// </summary>
        delegate ComposeMessageDialog ComposeNewMailInvoker(MailAddress[] address);

        public static ComposeMessageDialog ComposeNewMail(MailAddress[] address)
        {
            // Invoke blocks until the UI thread has built and shown the dialog, so the caller
            // still gets the dialog back.
            if (MyOE.UI.MainWindow.Instance.InvokeRequired)
                return (ComposeMessageDialog) MyOE.UI.MainWindow.Instance.Invoke(new ComposeNewMailInvoker(ComposeNewMail), new object[] { address });

            // The draft lives in a POP repository created with an empty argument. Its ID of "-1"
            // marks it as not yet stored.
            Repository rep = new POPMailMessageRepository("");
            MessageItem item = new MessageItem(new Hashtable(), rep);
            item.MessageContentType = ItemMessageContentType.HTML;
            item.MessageType = ItemMessageType.Draft;
            item.ID = "-1";
            if (address != null &&  address.Length > 0)
                item.To = address;

            ComposeMessageDialog composeui = new ComposeMessageDialog(item);
            composeui.Show();
            return composeui;
        }

        delegate ComposeMessageDialog ComposeNewPostInvoker(string newsgroup);

        delegate ComposeMessageDialog ComposeRecomposeMessageInvoker(MessageItem msg, bool makeCopy);

        /// <summary>
        /// Returns the fully retrieved message, or null if the server no longer has it or if
        /// retrieval throws. In the exception case the error is shown in a balloon.
        /// </summary>
        public static MessageItem DownloadPartialMessage(MessageItem msg)
        {
            IProgressNotification notification = null;
            IPartialMessageRetriever partialretriever = null;
            try
            {
                partialretriever = null;
                if (!msg.IsImapMessage)
                {
                    // The repository is chosen by IsImapMessage and built from Group minus 1000 as
                    // a string; for example, a Group of 1003 gives "3".
                    partialretriever = new POPMailMessageRepository((msg.Group - 1000).ToString());
                }
                else
                {
                    partialretriever = new IMAPMailMessageRepository((msg.Group - 1000).ToString());
                }
                
                notification = ProgressManager.CreateNewTask("Retrieving Full Message", false);
                msg = partialretriever.RetrieveFullMessage(msg, notification);
                if (msg == null)
                {
                    ProgressManager.ShowMessageBalloon("The message doesn't seem to exist on the server anymore, MyOE can't download it");
                }

                IndexingService.Instance.IndexSingleItem(msg);

                return msg;
            }
            catch (Exception e)
            {
                ProgressManager.ShowMessageBalloon("Error while download the message: " + e.Message);
                return null;
            }
            finally
            {
                // Runs on every exit path, so the progress task never outlives the download.
                if (notification != null)
                    notification.Remove();
            }
        }

        /// <summary>
        /// HTML from GetMessageText(true) is used when present. Otherwise the text from
        /// GetMessageText(false) is formatted by HtmlQuoter. Inline images go to the cid helper so
        /// the HTML can be rewritten around them, and other named attachments are listed in a
        /// header.
        /// </summary>
        public static void PrintMessage(MessageItem msg, bool preview, bool showui)
        {
            string txt = msg.Parser.GetMessageText(true);
            if (txt == null)
            {
                MyOE.Data.Quoter.HtmlQuoter quoter = new MyOE.Data.Quoter.HtmlQuoter();
                quoter.QuotedText = msg.Parser.GetMessageText(false);
                txt = quoter.FormattedText;
            }
            
            MyOEHtmlCidHelper cid = new MyOEHtmlCidHelper();
            string attachmentstring = null;
            if (msg.AttachmentSize > 0)
            {
                foreach (MimeEntry entry in msg.Attachments)
                {
                    if (entry.IsInlineImage())
                    {
                        cid.AddImage(entry.ContentID, entry.Attachment);
                    }
                    else if (entry.FileName != null)
                    {
                        // Sizes are rounded up to whole kilobytes; for example, 1500 bytes gives
                        // 1500 / 1024 = 1.46, printed as "2Kb".
                        int size = (int) Math.Ceiling((double)entry.Attachment.Length / 1024);
                        string att = entry.FileName + " ("+size+"Kb)";
                        if (attachmentstring != null)
                            attachmentstring = attachmentstring + ", " + att;
                        else
                            attachmentstring = att;
                    }
                }
                // The HTML is passed through the cid helper only when the message has attachments.
                txt = cid.CleanHtml(txt);
            }
            HtmlMailPrinter printer = new HtmlMailPrinter(txt, MyOE.UI.MainWindow.Instance);
            printer.AddHeader("From:", msg.From.DisplayID);
            printer.Title = msg.Subject;
            if (msg.To.Length > 0)
                printer.AddHeader("To:", msg.To);
            if (msg.CC.Length > 0)
                printer.AddHeader("CC:", msg.CC);
            if (msg.BCC.Length > 0)
                printer.AddHeader("BCC:", msg.BCC);
            if (attachmentstring != null)
                printer.AddHeader("Attachment:", attachmentstring);
            if (msg.Importance == MessageImportance.High)
                printer.AddHeader("Importance", "High");
            else if (msg.Importance == MessageImportance.Low)
                printer.AddHeader("Importance", "Low");
            printer.AddHeader("Date:", msg.HeaderDate.ToString());
            
            // The layout comes from template.htm in the application folder.
            printer.Print(Global.ApplicationFolder + "\\template.htm", preview, showui);
        }

        /// <summary>
        /// Without makeCopy the dialog edits msg itself. With it, the full item is loaded and its
        /// property table is copied into a new MessageItem with the same owner and ID "-1".
        /// Hashtable.Clone is shallow, so the property values themselves are shared with the
        /// original.
        /// </summary>
        public static ComposeMessageDialog ComposeRecomposeMessage(MessageItem msg, bool makeCopy)
        {
            if (MyOE.UI.MainWindow.Instance.InvokeRequired)
                return (ComposeMessageDialog)MyOE.UI.MainWindow.Instance.Invoke(new ComposeRecomposeMessageInvoker(ComposeRecomposeMessage), new object[] { msg, makeCopy });

            if (makeCopy)
            {
                msg = msg.GetFullItem() as MessageItem;
                msg = new MessageItem((Hashtable)msg.Properties.Clone(), msg.Owner);
                msg.ID = "-1";
            }

            ComposeMessageDialog composeui = new ComposeMessageDialog(msg);
            composeui.Show();
            return composeui;
        }

        /// <summary>
        /// Replies go to the Reply-To header when it is present, non-empty and parses to at least
        /// one address; otherwise they go to the sender.
        /// </summary>
        public static ComposeMessageDialog ComposeNewReply(IMessageItem item, bool bVisible)
        {
            MailAddress[] to = new MailAddress[] { item.From };
            if (item.Parser["reply-to"] != null && item.Parser["reply-to"] != "")
            {
                to = MailAddress.FromString(item.Parser["reply-to"]);
                if (to.Length == 0)
                    to = new MailAddress[] { item.From };
            }

            return ComposeNewReply(item, to, bVisible);
        }

        public static ComposeMessageDialog ComposeNewReply(IMessageItem item, MailAddress[] to, bool bVisible)
        {
            return ComposeNewReply(item, to, bVisible, null);
        }

        public static ComposeMessageDialog ComposeNewReply(IMessageItem item, MailAddress[] to, bool bVisible, string text)
        {
            // Loads the full original first, so that GenerateReply has the whole content to quote.
            item.GetFullItem();
            IMessageItem newitem = item.GenerateReply(item.MessageContentType, ItemMessageType.Reply, text);
            newitem.To = to;
            // CC and BCC are always cleared, so a reply goes only to the given addresses.
            newitem.CC = new MailAddress[0];
            newitem.BCC = new MailAddress[0];
            
            // The reply switches to HTML when the first recipient's address has an "@" after its
            // first character. For example, "a@b" has it at index 1 and switches, while "@b" has
            // it at index 0 and keeps the original type.
            if (newitem.To.Length > 0)
                if (newitem.To[0].Mail.IndexOf("@") > 0)
                    newitem.MessageContentType = ItemMessageContentType.HTML;
            
            ComposeMessageDialog composeui = new ComposeMessageDialog(newitem as MessageItem);
            // With bVisible false the dialog is built but left hidden for the caller to use.
            if (bVisible)
                composeui.Show();
            return composeui;
        }

        /// <summary>
        /// A forward is always HTML and carries every attachment of the original, copied into the
        /// compose dialog one entry at a time.
        /// </summary>
        public static ComposeMessageDialog ComposeNewForward(MessageItem item, bool bShow, string forwaredtext)
        {
            item.GetFullItem();
            IMessageItem newitem = item.GenerateReply(ItemMessageContentType.HTML, ItemMessageType.Forward, forwaredtext);
            ComposeMessageDialog composeui = new ComposeMessageDialog(newitem as MessageItem);

            if (item.Attachments != null)
                foreach (MimeEntry entry in item.Attachments)
                    composeui.AddAttachment(entry);

            if (bShow)
                composeui.Show();

            return composeui;
        }

        delegate void ShowViewMessageDialogInvoker(MessageItem msg);

        public static void ShowViewMessageDialog(MessageItem msg)
        {
            if (msg == null)
                return;

            // BeginInvoke does not wait, which works here because nothing is returned; the call on
            // the UI thread repeats the null and content checks.
            if (MyOE.UI.MainWindow.Instance.InvokeRequired)
            {
                MyOE.UI.MainWindow.Instance.BeginInvoke(new ShowViewMessageDialogInvoker(ShowViewMessageDialog), new object[] { msg });
                return;
            }

            // A message without loaded content is replaced by its full item before being shown.
            if (msg.Content == null)
                msg = msg.GetFullItem() as MessageItem;
            // Messages in the Outbox or Draft state open in the compose dialog so they can still
            // be edited. All others open in the viewer, which needs its accelerator map set up
            // before showing.
            if (msg.MessageState == ItemMessageState.Outbox || msg.MessageState == ItemMessageState.Draft)
            {
                ComposeMessageDialog dlg = new ComposeMessageDialog(msg);
                MyOE.UI.MainWindow.Instance.AddOwnedForm(dlg);
                dlg.Show();
            }
            else
            {
                MyOE.Data.Messages.Dialog.ViewMessageDialog dlg = new Data.Messages.Dialog.ViewMessageDialog(msg);
                dlg.InitAcceleratorMap();
                MyOE.UI.MainWindow.Instance.AddOwnedForm(dlg);
                dlg.Show();
            }
        }

        /// <summary>
        /// Deletion takes two steps. A message outside folder "4000" is moved there, committed and
        /// dropped from its current list. A message already in "4000" is removed from the database.
        /// </summary>
        public static void DeleteMessage(MessageItem messageItem)
        {
            if (messageItem.FolderString != "4000")
            {
                messageItem.FolderString = "4000";
                messageItem.Commit();
                messageItem.Owner.RemoveItem(messageItem);
            }
            else
            {
                messageItem.Owner.DeleteItemFromDB(messageItem);
            }
        }

        /// <summary>
        /// Returns before any dialog when there is nothing attached.
        /// </summary>
        internal static void SaveAllAttachment(MessageItem messageItem)
        {
            if (messageItem.AttachmentSize == 0)
                return;

            FolderBrowserDialog fbrowser = new FolderBrowserDialog();
            fbrowser.Description = "Choose the folder where you want to save your attachments";
            fbrowser.RootFolder = Environment.SpecialFolder.Personal;

            if (fbrowser.ShowDialog() == DialogResult.OK)
            {
                foreach (MimeEntry entry in messageItem.Attachments)
                {
                    // GetFileName keeps only the last segment of the stored name, so each file
                    // lands directly in the chosen folder. Names that come out empty, ".", or ".."
                    // are skipped.
                    string name = entry.FileName != null ? System.IO.Path.GetFileName(entry.FileName) : null;
                    if (string.IsNullOrEmpty(name) || name == "." || name == "..")
                        continue;

                    string filename = fbrowser.SelectedPath + "\\" + name;
                    // Existing files are never overwritten; that attachment is skipped without
                    // notice.
                    if (System.IO.File.Exists(filename))
                        continue;

                    using (System.IO.FileStream stream = new System.IO.FileStream(filename, System.IO.FileMode.Create))
                    {
                        byte[] buffer = entry.Attachment;
                        stream.Write(buffer, 0, buffer.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Per-item callback for EnumerateAllItems. Items that are not messages are passed over
        /// without moving the progress. A message is committed on the given connection only when a
        /// filter reports a change. The method always returns true.
        /// </summary>
        public static bool FilterMessage(System.Data.IDbConnection con, IItem item, IProgressNotification notification)
        {
            MessageItem msg = item as MessageItem;
            if (msg != null)
            {
                notification.CurrentValue += 1;
                if (MyOE.Data.Filters.FilterManager.ApplyMessageFilter(msg.Owner, msg))
                    msg.Commit(con);
            }
            return true;
        }

        internal static void FilterRepository(MessageRepository rep)
        {
            IProgressNotification notification = ProgressManager.CreateNewTask("Apply filter...", false);
            try
            {
                // The maximum is the repository count, while only message items advance the
                // progress, so the bar may stop short of full.
                notification.Maximum = rep.Count;
                rep.EnumerateAllItems(FilterMessage, notification);
            }
            finally
            {
                // The task is ended and removed even if enumeration throws.
                notification.TaskTerminated();
                notification.Remove();
            }
        }

        /// <summary>
        /// Delegate BeginInvoke runs the filtering on a thread-pool thread and returns at once,
        /// with no completion callback.
        /// </summary>
        internal static void FilterRepositoryAsync(MessageRepository mr)
        {
            MethodInvoker asyn = delegate
            {
                FilterRepository(mr);
            };
            asyn.BeginInvoke(null, null);
        }

        /// <summary>
        /// Each entry of messageList is cast to MessageItem. A null list gives the wizard an empty
        /// array. A filter is stored only if the wizard returns OK with both a match and an action.
        /// </summary>
        internal static void CreateNewFilterGui(MyOE.UI.Controls.ItemList messageList, IItem target)
        {
            List<IMessageItem> list = new List<IMessageItem>();

            if (messageList != null)
                foreach (MessageItem msg in messageList)
                    list.Add(msg);
            
            MyOE.Data.Filters.Wizard.FilterGenerationWizard filterWiz = new MyOE.Data.Filters.Wizard.FilterGenerationWizard(list.ToArray(), target);
            if (filterWiz.ShowDialog(MyOE.UI.MainWindow.Instance) == DialogResult.OK)
            {
                MyOE.Data.Filters.PluginMessageFilter newfilter = new MyOE.Data.Filters.PluginMessageFilter();
                newfilter.Match = filterWiz.CurrentMatch;
                newfilter.Action = filterWiz.CurrentAction;
                if (newfilter.Match != null && newfilter.Action != null)
                {
                    // Titles of 255 characters or more are cut to 250 characters plus "...", 253
                    // in all.
                    if (filterWiz.CurrentMatch.Title.Length >= 255)
                        newfilter.FilterName = filterWiz.CurrentMatch.Title.Substring(0, 250) + "...";
                    else
                        newfilter.FilterName = filterWiz.CurrentMatch.Title;
                    // The new filter takes the next order number after the last existing one, then
                    // the filter list is reloaded from the database.
                    newfilter.Order = GlobalRepositories.Filters.GetLastOrdering() + 1;
                    GlobalRepositories.Filters.Add(newfilter);
                    GlobalRepositories.Filters.CreateListFromDB();
                }
            }
        }

        /// <summary>
        /// The whole file is read as text and rebuilt as a message in a fresh MessageRepository.
        /// The spam filter is applied before the message is added, so the stored copy already
        /// carries its result.
        /// </summary>
        internal static void ImportMessage(string filename)
        {
            string strSource;
            using (System.IO.StreamReader reader = new System.IO.StreamReader(filename))
            {
                strSource = reader.ReadToEnd();
            }

            MessageRepository rep = new MessageRepository();
            MessageItem message = new MessageItem(new Hashtable(), rep);
            message.RecreateMailMessageFromSource(strSource);
            MyOE.Data.Filters.FilterManager.ApplySpamFilter(rep, message);
            rep.Add(message);
        }
    }
}
