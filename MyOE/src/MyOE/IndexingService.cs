/*
 * Maintains a Lucene full-text index of stored mail messages and RSS items in a folder under the
 * user's Documents. The single shared instance owns one IndexWriter, opened on demand and counted
 * through AcquireWriter and ReleaseWriter; the last release closes it. A full rebuild waits until
 * nobody holds the writer, opens one that replaces the index, and feeds every RSS row and message
 * row through IndexItem. Init subscribes to application events, so a synchronization holds the
 * writer from its begin to its end and new items are indexed as they arrive. Init also probes the
 * index with a search and offers a rebuild when that fails.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MyOE.UI.Controls;
using MyOE.Data.Messages;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Analysis.Standard;
using System.IO;
using MyOE.Utils;
using System.Windows.Forms;
using System.Drawing;
using MyOE.Data.RSS;

namespace MyOE
{
    /// <summary>
    /// Single shared instance. The writer field is shared by the full rebuild, single-item indexing
    /// and synchronization, and each of them holds it through a shared use count.
    /// </summary>
    public class IndexingService
    {
        #region Fields



        /// <summary>
        /// Open only while writerUsers is above zero; null otherwise.
        /// </summary>
        private IndexWriter writer;
        /// <summary>
        /// Guards writer and writerUsers, and is the monitor a rebuild waits on.
        /// </summary>
        private readonly object writerLock = new object();
        /// <summary>
        /// Number of AcquireWriter calls not yet matched by a ReleaseWriter.
        /// </summary>
        private int writerUsers;
        /// <summary>
        /// Synchronization begins that acquired the writer and have not yet ended, so the end
        /// handler releases only what a begin took.
        /// </summary>
        private int syncUsers;

        /// <summary>
        /// Gets the index folder path for defauls settings
        /// </summary>
        /// <remarks>
        /// The path is in Documents\Mail Indexing files\
        /// </remarks>
        public static string IndexFolderPath
        {
            get
            {
                // A separator is added when missing before the folder name is appended.
                string basePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal).ToString();
                if (!basePath.EndsWith("\\"))
                    basePath += "\\";

                return basePath + "Mail Indexing files";
            }
        }

        #endregion

        #region Public methods


        /// <summary>
        /// Gets the index service instance
        /// </summary>
        public static IndexingService Instance
        {
            get
            {
                return _instance;
            }
        }


        /// <summary>
        /// Indexes of of your mails
        /// </summary>
        public void IndexEverything()
        {
            IProgressNotification notification = MyOE.UI.Progress.ProgressManager.CreateNewTask("(Re)Indexing everything",true);
            bool acquired = false;
            try
            {
                // create = true waits until every other holder has released, then opens a writer
                // that replaces the existing index.
                AcquireWriter(true);
                acquired = true;
                MyOE.Data.EnumerateItemsHandler callback = new MyOE.Data.EnumerateItemsHandler(this.IndexItem);
                MyOE.Data.Messages.MessageRepository mr = new MessageRepository();

                // Message rows plus RSS rows, so IndexItem's percentage covers both enumerations.
                notification.Maximum = (long)MyOE.Data.DatabaseHelper.ExecuteScalarQuery("select count(*) from message");
                notification.Maximum += MyOE.Data.DatabaseHelper.ExecuteScalarQuery("select count(*) from rss");

                RSSRepository rss = new RSSRepository();
                // Both enumerations pass each row to IndexItem through the same callback; RSS
                // items go first.
                rss.EnumerateAllItems("select * from rss",callback,notification);



                mr.EnumerateAllItems("select * from message", callback,notification);
            }
            catch (Exception ex)
            {
                // Any failure ends the rebuild at that point and is reported, while finally still
                // closes the progress task.
                MessageBox.Show("There was a problem indexing you mail: " + ex.Message + ".\r\nPlease close MyOE and retry!");
            }
            finally
            {
                notification.TaskTerminated();
                notification.Remove();
                // Only a successful acquire is released, because AcquireWriter can throw while
                // opening the index, and an unmatched release would close a writer someone else
                // holds.
                if (acquired)
                    ReleaseWriter();
            }
        }

        /// <summary>
        /// Returns IndexItem's result, which is always true.
        /// </summary>
        public bool IndexSingleItem(IItem item)
        {
            using (System.Data.IDbConnection conn = MyOE.Data.DatabaseHelper.CreateDBConnection())
            {
                // Acquired inside the using and released in finally, so the use count stays
                // balanced even when indexing throws. The release closes the writer when no
                // synchronization or rebuild holds it.
                AcquireWriter(false);
                try
                {
                    return IndexItem(conn, item, null);
                }
                finally
                {
                    ReleaseWriter();
                }
            }
        }

        /// <summary>
        /// Index data
        /// </summary>
        /// <param name="con">Connected Sqlite connection</param>
        /// <param name="item">Item to index</param>
        /// <returns>True if we should keep on indexing</returns>
        public bool IndexItem(System.Data.IDbConnection con, IItem item, IProgressNotification notification)
        {
            // Builds one Lucene document from the fields that match the item's types and adds it
            // to the writer, which must already be open. Any exception is appended to
            // myoe-indexing.log in the application folder.
            try
            {
                
                if (notification != null)
                {
                    notification.CurrentValue += 1;
                    // For example, 50 of 200 gives "25%".
                    notification.StatusText = (((int)(((double)notification.CurrentValue / (double)notification.Maximum) * 100)).ToString() + "%");
                }

                // make a new, empty document
                Document doc = new Document();

                if (item is MyOE.Data.Messages.IPreviewItem)
                {
                    IPreviewItem preview = item as IPreviewItem;

                    // Text fields are tokenized for word search, while Keyword fields such as
                    // attach, date and id are indexed whole for exact matches.
                    doc.Add(Field.Text("subject", preview.Subject));
                    // the attachment flag
                    doc.Add(Field.Keyword("attach", ((preview.AttachmentSize > 0) ? "1" : "0")));
                    // add the text
                    doc.Add(Field.Keyword("date", preview.HeaderDate));
                    StringBuilder text = new StringBuilder();
                    text.Append(preview.GetMessageText(false));

                    // The TextFilter library is used to parse various formats
                    if (preview.AttachmentSize > 0)
                    {
                        // Text that TextFilter extracts from each attachment is appended to the
                        // content, so searches also find words inside attachments.
                        foreach (MyOE.Utils.Message.IAttachment data in preview.Attachments)
                        {
                            string filename = data.LocalFileName;

                            if (string.IsNullOrEmpty(data.FileName))
                                continue;

                            try
                            {
                                // Make sure file exist
                                if (!File.Exists(filename))
                                {
                                    // The file is written from the attachment bytes only when
                                    // LocalFileName is not already on disk.
                                    using (FileStream file = new FileStream(filename, FileMode.Create))
                                    {
                                        byte[] attach = data.Attachment;
                                        file.Write(attach, 0, attach.Length);
                                    }
                                }

                                // Unsupported types add nothing. The catch below ignores any error
                                // for this one attachment, so the remaining attachments are still
                                // tried.
                                if (TextFilter.Parser.IsParseable(filename))
                                {
                                    string content = TextFilter.Parser.Parse(filename);
                                    if (content != null)
                                    {
                                        text.Append(" ");
                                        text.Append(content);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                            finally
                            {
                                // Temporary files are deleted whether or not parsing worked; a
                                // failed delete is logged instead of thrown.
                                if (data.IsTemporary)
                                {
                                    // Delete it
                                    try { System.IO.File.Delete(filename); }
                                    catch
                                    {
                                        using (StreamWriter log = new StreamWriter(Global.ApplicationFolder + "myoe-indexing.log", true))
                                        {
                                            log.WriteLine("can't delete: " + filename);
                                        }
                                    }
                                }
                            }
                        } // foreach Attachment

                    } // if has attachment

                    doc.Add(Field.Text("content", text.ToString()));
                }

                if (item is MessageItem)
                {
                    // Message ids are stored as they are, while RSS ids get an "rss" prefix below,
                    // which keeps the two kinds apart in the shared id field.
                    doc.Add(Field.Keyword("id", item.ID));
                    MessageItem msg = item as MessageItem;

                    // Address and display name together, so either one finds the sender.
                    doc.Add(Field.Text("from", msg.From.Mail + " " + msg.From.Name));

                    // To and CC recipients are combined into one "to" field.
                    List<MailAddress> recipents = new List<MailAddress>();
                    recipents.AddRange(msg.To);
                    recipents.AddRange(msg.CC);

                    StringBuilder to = new StringBuilder();
                    foreach (MailAddress ma in recipents)
                    {
                        to.Append(ma.Mail);
                        to.Append(" ");
                        to.Append(ma.Name);
                        to.Append(" ");
                    }

                    doc.Add(Field.Text("to", to.ToString()));
                }

                if (item is MyOE.Data.RSS.RSSItem)
                {
                    doc.Add(Field.Keyword("id", "rss" + item.ID));
                }

                writer.AddDocument(doc);
                return true;
            }
            
            catch (Exception ex)
            {
                using (StreamWriter log = new StreamWriter(Global.ApplicationFolder + "myoe-indexing.log", true))
                {
                    log.WriteLine(ex.ToString());
                    log.WriteLine();
                }
                // True even after a failure, so an enumeration carries on past a bad item.
                return true;
            }

        }
        #endregion

        #region Public interface



        /// <summary>
        /// Creates a searcher to search your mails
        /// </summary>
        /// <returns></returns>
        public Lucene.Net.Search.IndexSearcher CreateSearcher()
        {
            // The caller must close the searcher, as Init does.
            return new Lucene.Net.Search.IndexSearcher(IndexFolderPath);
        }

        public MyOE.Data.Folders.FolderItem SearchItem(string expression)
        {
            // Builds a folder item for a search-result folder. ClassName selects the result folder
            // type, Data carries the query expression, and the caption is the quoted expression.
            // Any exception yields null.
            try
            {
                MyOE.Data.Folders.FolderItem fi = new MyOE.Data.Folders.FolderItem(new System.Collections.Hashtable(), GlobalRepositories.Folders);
                fi.ClassName = typeof(MyOE.Data.Messages.ResultMailMessageFolder).FullName;
                fi.Caption = "\"" + expression + "\"";
                fi.DisplaySpam = false;
                fi.Data = expression;
                fi.Icon = "";
                fi.ItemsDisplayMode = MyOE.Data.DisplayMode.Detail;
                fi.ItemsGroupingType = MyOE.Data.GroupingType.None;
                fi.ItemsSortOrder = SortOrder.Ascending;

                return fi;
            }
            catch { return null; }
        }

        /// <summary>
        /// Hooks the application events to this service's handlers, then checks that the index can
        /// be searched.
        /// </summary>
        internal static void Init()
        {
            Lucene.Net.Search.Searcher searcher = null;

            try
            {
                Global.EventHost.AddNewMessageItemEvent += new MyOE.Plugins.MessageItemEventHandler(OnAddNewMessageEvent);
                Global.EventHost.AddNewRssItemEvent += new MyOE.Plugins.ItemEventHandler(OnAddNewRssItemEvent);
                Global.EventHost.BeginSynchronizationEvent += new MethodInvoker(EventHost_BeginSynchronizationEvent);
                Global.EventHost.EndSynchronizationEvent += new MyOE.Plugins.SynchronizationEvent(EventHost_EndSynchronizationEvent);

                // do a fake search to ensure the index is not corrupted
                searcher = Instance.CreateSearcher();
                // Searching an arbitrary term only checks that the index opens and can be queried;
                // the hits are ignored. Any exception, including a missing index folder, goes to
                // the catch.
                searcher.Search(Lucene.Net.QueryParsers.QueryParser.Parse("035168516168", 
                    "content", new Lucene.Net.Analysis.Standard.StandardAnalyzer()));
            }
            catch
            {
                // With an empty inbox the rebuild starts at once without asking; otherwise a
                // balloon offers the choice, and only its indexnow link does anything.
                if (GlobalRepositories.Folders.GetInbox().ItemCount == 0)
                {
                    OnLinkClicked(null, "indexnow", Rectangle.Empty);
                }
                else
                {
                    MyOE.UI.Progress.ProgressManager.ShowMessageBalloon("<b>Message indexing</b><br/>Either you don't have an index yet or myoe index is corrupted. An index allows fast search across your mails<br/><br/> - <a href='indexnow'>Recreate index now</a><br/> - <a href='discard'>Remind me later</a>", new MyOE.Utils.LinkClickedHandler(OnLinkClicked));
                }
            }
            finally
            {
                // searcher is still null when CreateSearcher threw.
                if (searcher != null)
                    searcher.Close();
            }
        }

        /// <summary>
        /// Adds to whatever writer is currently open, such as the one held during a
        /// synchronization; it takes no use count of its own.
        /// </summary>
        private static bool OnAddNewRssItemEvent(IItem message)
        {
            Instance.IndexItem(null, message, null);
            return false;
        }

        private static bool EventHost_EndSynchronizationEvent(int nMailMessage, int nPostMessage, int nSpamMessage)
        {
            // Releasing the writer closes it once no other user holds it, which makes the items
            // added during synchronization visible to new searchers. A begin that opened no writer
            // has nothing to release.
            if (Instance.syncUsers > 0)
            {
                Instance.syncUsers--;
                Instance.ReleaseWriter();
            }
            return true;
        }
        #endregion

        #region Static methods
        #region Helpers

        /// <summary>
        /// Created with the class and never replaced, so Instance always returns this object.
        /// </summary>
        private static IndexingService _instance = new IndexingService();

        private void AcquireWriter(bool create)
        {
            lock (writerLock)
            {
                // Monitor.Wait releases writerLock while it waits, which lets holders call
                // ReleaseWriter; the loop rechecks the count after each PulseAll.
                if (create)
                    while (writerUsers > 0)
                        System.Threading.Monitor.Wait(writerLock);
                // After waiting for zero users the writer is null, because the last release
                // cleared it, so a rebuild always gets a freshly created writer. Other callers
                // share an open writer or open the existing index.
                if (writer == null)
                    writer = CreateIndexWriter(create);
                writerUsers++;
            }
        }

        private void ReleaseWriter()
        {
            lock (writerLock)
            {
                // The zero check stops extra releases from making the count negative. Only the
                // last holder closes the writer, which flushes the added documents so new
                // searchers see them.
                if (writerUsers > 0 && --writerUsers == 0)
                {
                    try { writer.Close(); }
                    finally
                    {
                        // Cleared and waiters woken even when Close throws, so a waiting rebuild
                        // is not left blocked.
                        writer = null;
                        System.Threading.Monitor.PulseAll(writerLock);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new instance of INdexWriter
        /// </summary>
        /// <param name="create">Set to true to clear any other previous data or false to add to the existing index</param>
        /// <returns></returns>
        public static IndexWriter CreateIndexWriter(bool create)
        {
            // Documents are analyzed with Lucene's French analyzer; create = true starts a new
            // index in place of any existing one.
            Lucene.Net.Analysis.Analyzer sa = new Lucene.Net.Analysis.Fr.FrenchAnalyzer();
            IndexWriter writer = new IndexWriter(IndexFolderPath, sa, create);
            return writer;
        }

        #endregion

        /// <summary>
        /// Opens the index writer when a synchronization begins
        /// </summary>
        private static void EventHost_BeginSynchronizationEvent()
        {
            // Acquire comes before counting: if opening the writer throws, syncUsers is unchanged
            // and the end handler releases nothing.
            Instance.AcquireWriter(false);
            Instance.syncUsers++;
        }


        /// <summary>
        /// Like the RSS handler, this uses the currently open writer without taking a use count.
        /// </summary>
        private static bool OnAddNewMessageEvent(IMessageItem message)
        {
            Instance.IndexItem(null, message, null);
            return false;
        }

        /// <summary>
        /// "indexnow" runs the full rebuild on a thread-pool thread through the delegate's
        /// BeginInvoke, so the link handler returns at once; "discard" and any other url do
        /// nothing.
        /// </summary>
        private static void OnLinkClicked(Control owner, string url, Rectangle bounds)
        {
            if (url == "indexnow")
            {
                MethodInvoker x = delegate { Instance.IndexEverything(); };
                x.BeginInvoke(null, null);
            }
        }

        internal void IndexSingleItem(System.Data.IDbConnection con, MessageItem msg, object p)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
    }
}
