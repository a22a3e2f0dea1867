/*
 * Drives RSS feeds, OPML import, full-text search and the preferences dialog end to end against a
 * new database. Feeds come from a local FeedServer whose Pages dictionary the tests fill and
 * rewrite between refreshes. The RssAdapter is reached by reflection through Adapter. Search
 * results are read through Shown, which builds the list the main window would draw and keeps only
 * visible items. Each search test therefore first recreates the index with CreateIndexWriter(true)
 * and indexes its items before searching.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MyOE.Data;
using MyOE.Data.Folders;
using MyOE.Data.Messages;
using MyOE.Data.RSS;
using MyOE.UI.Dialog;
using MyOE.UI.Progress;
using Xunit;

namespace MyOE.Tests
{
	[Collection("Database")]
	public class RssSearchPrefsTests
	{
		/// <summary>Serves Pages[path] over HTTP on 127.0.0.1 until disposed.</summary>
		sealed class FeedServer : IDisposable
		{
			readonly HttpListener _listener = new HttpListener();
			public readonly System.Collections.Generic.Dictionary<string, string> Pages = new System.Collections.Generic.Dictionary<string, string>();
			public readonly string Url;

			public FeedServer()
			{
				// Binding a TcpListener to port 0 lets the system choose a free port. That
				// listener is stopped so HttpListener can take the same port under the Url prefix.
				TcpListener l = new TcpListener(IPAddress.Loopback, 0);
				l.Start();
				Url = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/";
				l.Stop();
				_listener.Prefixes.Add(Url);
				_listener.Start();
				new Thread(() =>
				{
					try
					{
						while (true)
						{
							HttpListenerContext c = _listener.GetContext();
							byte[] b = Encoding.UTF8.GetBytes(Pages[c.Request.Url.AbsolutePath.TrimStart('/')]);
							c.Response.ContentType = "text/xml";
							c.Response.OutputStream.Write(b, 0, b.Length);
							c.Response.Close();
						}
					}
					catch { }
				}) { IsBackground = true }.Start();
			}

			public void Dispose() { _listener.Close(); }
		}

		/// <summary>
		/// Wraps the given item elements in an RSS 2.0 channel titled "Loop news", which is the
		/// caption the first test expects for the created folder.
		/// </summary>
		static string Rss(params string[] items)
		{
			return "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>Loop news</title><link>http://example.org/</link><description>d</description>"
				+ string.Concat(items) + "</channel></rss>";
		}

		/// <summary>
		/// Builds one item whose title, link suffix and guid all equal guid, and whose description
		/// is "about " plus guid; the search test matches that with the word "about". Extra is
		/// inserted just before the closing item tag, for example an enclosure element.
		/// </summary>
		static string RssEntry(string guid, string extra)
		{
			return "<item><title>" + guid + "</title><link>http://example.org/" + guid + "</link><guid>" + guid + "</guid><description>about " + guid
				+ "</description><pubDate>Mon, 07 Dec 2026 10:00:00 GMT</pubDate>" + extra + "</item>";
		}

		/// <summary>
		/// Looks up a public static method of MyOE.Adapter.RssAdapter by name in the assembly that
		/// holds Global, and invokes it with args.
		/// </summary>
		static object Adapter(string method, params object[] args)
		{
			return typeof(Global).Assembly.GetType("MyOE.Adapter.RssAdapter").GetMethod(method).Invoke(null, args);
		}

		[Fact]
		public void FeedIsStoredWithItsEnclosureAndRefreshAddsOnlyTheNewItem()
		{
			DatabaseTests.NewDatabase();
			using (FeedServer srv = new FeedServer())
			{
				srv.Pages["song.mp3"] = "ID3-song";
				string enclosure = "<enclosure url=\"" + srv.Url + "song.mp3\" length=\"8\" type=\"audio/mpeg\"/>";
				srv.Pages["feed"] = Rss(RssEntry("one", enclosure), RssEntry("two", ""));

				// AddRssFeed is called with null and the feed URL. It returns the new folder,
				// captioned from the channel title.
				FolderItem folder = (FolderItem)Adapter("AddRssFeed", null, srv.Url + "feed");
				Assert.Equal("Loop news", folder.Caption);
				RSSRepository feed = (RSSRepository)folder.CreateRepository();
				// With InDatabase enclosure download, the refresh fetches song.mp3 from the same
				// server and stores its bytes, and GetFullItem later returns them.
				feed.EnclosureDownload = EnclosureDownloadType.InDatabase;
				feed.UpdateFromServer(Repository.UpdateType.Full, new ProgressLine());
				Assert.False(folder.ShowWarning, folder.WarningMessage);
				Assert.Equal(2, feed.Count);
				RSSItem one = feed.GetFlatList().OfType<RSSItem>().Single(i => i.Guid == "one");
				// FeedContent is cleared on the listed item before GetFullItem, whose result must
				// still carry the stored "ID3-song" bytes.
				one.FeedContent = null;
				Assert.Equal("ID3-song", Encoding.UTF8.GetString(((RSSItem)feed.GetFullItem(one)).Enclosure));

				// The second page puts a new item "three" ahead of the two known ones. After a
				// refresh through a new repository, the sorted guids must be exactly one, three,
				// two, so no known item is stored twice.
				srv.Pages["feed"] = Rss(RssEntry("three", ""), RssEntry("one", enclosure), RssEntry("two", ""));
				feed = (RSSRepository)folder.CreateRepository();
				feed.UpdateFromServer(Repository.UpdateType.Full, new ProgressLine());
				Assert.Equal(new[] { "one", "three", "two" }, feed.GetFlatList().OfType<RSSItem>().Select(i => i.Guid).OrderBy(g => g));
			}
		}

		[Fact]
		public void OpmlImportMakesOneFeedFolderPerOutline()
		{
			DatabaseTests.NewDatabase();
			using (FeedServer srv = new FeedServer())
			{
				srv.Pages["a"] = Rss(RssEntry("a1", ""));
				srv.Pages["b"] = Rss(RssEntry("b1", ""));
				// The OPML file has one group outline "News" holding two rss outlines. ImportOpml
				// receives its path and must return 2, one for each feed outline.
				string opml = Path.GetTempFileName();
				File.WriteAllText(opml, "<opml version=\"1.0\"><head/><body><outline text=\"News\">"
					+ "<outline text=\"A\" type=\"rss\" xmlUrl=\"" + srv.Url + "a\"/><outline text=\"B\" type=\"rss\" xmlUrl=\"" + srv.Url + "b\"/>"
					+ "</outline></body></opml>");

				Assert.Equal(2, Adapter("ImportOpml", opml));
				FolderItem[] folders = GlobalRepositories.Folders.GetFlatList().Cast<FolderItem>().ToArray();
				FolderItem group = folders.Single(f => f.Caption == "News");
				Assert.Equal(typeof(RSSFolderRepository).FullName, group.ClassName);
				// Each feed folder's Data holds its xmlUrl, and its ParentID is the group folder,
				// whose class is RSSFolderRepository.
				Assert.Equal(new[] { srv.Url + "a", srv.Url + "b" },
					folders.Where(f => f.ClassName == typeof(RSSRepository).FullName && f.ParentID == group.ID).Select(f => f.Data).OrderBy(d => d));
			}
		}

		/// <summary>
		/// The index folder is under HOME (Mono reads it once, at start: run the tests with a temporary HOME).
		/// </summary>
		[Fact]
		public void IndexedMessageAndFeedItemAreFoundByAWordOfTheirText()
		{
			DatabaseTests.NewDatabase();
			MailMessageFolder inbox = (MailMessageFolder)GlobalRepositories.Folders.GetInbox().CreateRepository();
			MessageItem msg = inbox.CreateFromString("From: a@b.org\r\nTo: c@d.org\r\nSubject: hi\r\n\r\nthe zeppelin lands tonight\r\n");
			msg.IsSpam = false;
			msg.Category = GlobalRepositories.Categories.DefaultCategory;
			inbox.Add(msg);

			// The index writer is created with true and closed at once before indexing. The
			// searches below expect to find only this test's message and feed item.
			IndexingService.CreateIndexWriter(true).Close();
			Assert.True(IndexingService.Instance.IndexSingleItem(msg));
			using (FeedServer srv = new FeedServer())
			{
				srv.Pages["feed"] = Rss(RssEntry("zeppelin", ""));
				RSSRepository feed = (RSSRepository)((FolderItem)Adapter("AddRssFeed", null, srv.Url + "feed")).CreateRepository();
				// As a sync does (ProgressManager, IndexingService.OnAddNewRssItemEvent): each new feed item is indexed.
				feed.AddItemEvent += delegate(MyOE.UI.Controls.IItem item, Repository source) { IndexingService.Instance.IndexSingleItem(item); };
				feed.UpdateFromServer(Repository.UpdateType.Full, new ProgressLine());
			}

			// "zeppelin" matches the message body and the feed item, whose subjects are "hi" and
			// the guid. "about" matches only the feed description, and "submarine" matches
			// nothing.
			Assert.Equal(new[] { "hi", "zeppelin" }, Shown("zeppelin").Select(i => ((IPreviewItem)i).Subject).OrderBy(s => s));
			IPreviewItem previewed = (IPreviewItem)Shown("about").Cast<RepositoryItem>().Single().GetFullItem();
			Assert.Contains("about zeppelin", previewed.GetMessageText(false));
			Assert.Empty(Shown("submarine"));
		}

		/// <summary>The items the main window draws for a search (MainWindow.SelectFolderItem).</summary>
		static MyOE.UI.Controls.Item[] Shown(string expression)
		{
			// SearchItem yields a folder item whose repository holds the hits. A ListCtrl is
			// attached as the current view before listing, because only items with Visible set are
			// returned.
			Repository found = IndexingService.Instance.SearchItem(expression).CreateRepository();
			found.CurrentListCtrl = new MyOE.UI.Controls.ListCtrl();
			found.AddView(found.CurrentListCtrl);
			return found.GetFlatList().Cast<MyOE.UI.Controls.Item>().Where(i => i.Visible).ToArray();
		}

		[Fact]
		public void PreferenceSavedByTheDialogReadsBackAfterLoading()
		{
			DatabaseTests.NewDatabase();
			// The plugin helper is initialised with a MyOEHost instance created by reflection
			// before any dialog is built.
			MyOE.Plugins.PluginHelper.Init((MyOE.Plugins.IMyOEHost)Activator.CreateInstance(typeof(Global).Assembly.GetType("MyOEHost")));
			// chkDetectSpam and btnOk_Click are private, so both are reached by reflection. The
			// box starts unchecked, and pressing OK with it checked saves the preference.
			FieldInfo box = typeof(ConfigurationDialog).GetField("chkDetectSpam", BindingFlags.Instance | BindingFlags.NonPublic);
			using (ConfigurationDialog dlg = new ConfigurationDialog())
			{
				Assert.False(((CheckBox)box.GetValue(dlg)).Checked);
				((CheckBox)box.GetValue(dlg)).Checked = true;
				typeof(ConfigurationDialog).GetMethod("btnOk_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dlg, new object[] { null, EventArgs.Empty });
			}
			// A fresh Parameter loaded from storage must read "detectspam" as "1", and a second
			// dialog must show the box checked.
			MyOE.Utils.Parameter loaded = new MyOE.Utils.Parameter();
			loaded.LoadParams();
			Assert.Equal("1", loaded["detectspam"]);
			using (ConfigurationDialog dlg = new ConfigurationDialog())
				Assert.True(((CheckBox)box.GetValue(dlg)).Checked);
		}

		[Fact]
		public void MessageIndexedDuringASynchronizationKeepsTheSynchronizationIndexing()
		{
			DatabaseTests.NewDatabase();
			MailMessageFolder inbox = (MailMessageFolder)GlobalRepositories.Folders.GetInbox().CreateRepository();
			MessageItem opened = inbox.CreateFromString("From: a@b.org\r\nTo: c@d.org\r\nSubject: opened\r\n\r\nthe airship lands\r\n");
			MessageItem received = inbox.CreateFromString("From: a@b.org\r\nTo: c@d.org\r\nSubject: received\r\n\r\nthe airship leaves\r\n");
			foreach (MessageItem m in new[] { opened, received })
			{
				m.IsSpam = false;
				m.Category = GlobalRepositories.Categories.DefaultCategory;
				inbox.Add(m);
			}

			IndexingService.CreateIndexWriter(true).Close();
			// As ProgressManager does: a sync begins, a full message is downloaded and indexed (MessageAdapter), a new message arrives, the sync ends.
			Type service = typeof(IndexingService);
			// The private handlers run in the order of a sync: begin, index the opened message
			// directly, report the received one as new, then end with arguments 1, 0, 0. Both
			// messages must then be found by "airship".
			service.GetMethod("EventHost_BeginSynchronizationEvent", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
			Assert.True(IndexingService.Instance.IndexSingleItem(opened));
			service.GetMethod("OnAddNewMessageEvent", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { received });
			service.GetMethod("EventHost_EndSynchronizationEvent", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { 1, 0, 0 });

			Assert.Equal(new[] { "opened", "received" }, Shown("airship").Select(i => ((IPreviewItem)i).Subject).OrderBy(s => s));
		}

		[Fact]
		public void DeletingAFeedItemLeavesAFileOfItsEnclosureNameInTheCurrentFolder()
		{
			DatabaseTests.NewDatabase();
			using (FeedServer srv = new FeedServer())
			{
				srv.Pages["song.mp3"] = "ID3-song";
				srv.Pages["feed"] = Rss(RssEntry("one", "<enclosure url=\"" + srv.Url + "song.mp3\" length=\"8\" type=\"audio/mpeg\"/>"));
				RSSRepository feed = (RSSRepository)((FolderItem)Adapter("AddRssFeed", null, srv.Url + "feed")).CreateRepository();
				feed.EnclosureDownload = EnclosureDownloadType.InDatabase;
				feed.UpdateFromServer(Repository.UpdateType.Full, new ProgressLine());
				RSSItem one = feed.GetFlatList().OfType<RSSItem>().Single();
				// A file named like the enclosure is written with other content. After the item is
				// deleted from the database, that file must still exist, and the finally block
				// removes it whether or not the asserts pass.
				File.WriteAllText(one.EnclosureFileName, "mine");
				try
				{
					Assert.True(feed.DeleteItemFromDB(one));
					Assert.True(File.Exists(one.EnclosureFileName));
				}
				finally { File.Delete(one.EnclosureFileName); }
			}
		}
	}
}
