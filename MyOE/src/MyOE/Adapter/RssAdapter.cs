/*
 * Manages RSS subscriptions as folders in the global folder repository. An OPML file is walked
 * recursively, with container outlines becoming RSS folders and rss outlines becoming feed
 * folders. A single subscription is checked against existing feed URLs, created, and kept only if
 * its property dialog is not cancelled. Deleting a feed folder clears its items before the folder
 * record.
 */
using System;

using MyOE.Data.RSS;
using MyOE.Data.Rss.Opml;
using MyOE.Data.Folders;

namespace MyOE.Adapter
{
    internal static class RssAdapter
    {
        /// <summary>
        /// Top-level outlines start with a null parent folder. The returned count is the sum over
        /// the whole tree.
        /// </summary>
        public static int ImportOpml(string filename)
        {
            Opml opml = Opml.Parse(filename);
            int feedcount = 0;
            foreach (OpmlOutline o in opml.Outlines)
            {
                feedcount += ImportOpmlOutline(null, o);
            }
            return feedcount;
        }

        /// <summary>
        /// One outline can both add a feed and hold children. Children of an outline that has text
        /// go into a new folder named after that text; children of an untitled outline stay in the
        /// current folder. The count rises for each rss outline visited; for example, a titled
        /// outline with two rss children returns 2.
        /// </summary>
        private static int ImportOpmlOutline(IFolderItem folder, OpmlOutline o)
        {
            int fc = 0;
            if (o.Type == "rss")
            {
                AddRssFeed(folder, o.XmlUrl.ToString());
                fc++;
            }
            if (o.Outlines != null && o.Outlines.Count > 0)
            {
                if (!string.IsNullOrEmpty(o.Text))
                {
                    folder = CreateRssFeedFolder(folder, o.Text);
                }
                foreach (OpmlOutline co in o.Outlines)
                {
                    fc += ImportOpmlOutline(folder, co);
                }
            }
            return fc;
        }

        /// <summary>
        /// The folder is typed by the full name of RSSFolderRepository and carries empty data.
        /// </summary>
        public static IFolderItem CreateRssFeedFolder(IFolderItem parent, string label)
        {
            return global::GlobalRepositories.Folders.CreateNewChildFolderItem(parent, typeof(RSSFolderRepository).ToString(), label, "");
        }

        /// <summary>
        /// Refuses, with a message, while the folder has subfolders. Otherwise the feed's stored
        /// items are deleted first, then the folder record.
        /// </summary>
        public static void DeleteRssFeed(FolderItem folder)
        {
            if (folder.SubItem != null && folder.SubItem.Count > 0)
            {
                System.Windows.Forms.MessageBox.Show("You must remove subfolder before removing this folder");
                return;
            }
            folder.CreateRepository().DeleteAllItemsFromDB();
            global::GlobalRepositories.Folders.DeleteItemFromDB(folder);
        }

        public static IFolderItem AddRssFeedGui(IFolderItem parent, string url)
        {
            try
            {
                if (string.IsNullOrEmpty(url))
                    return null;

                // A folder counts as the same subscription when its test repository is an
                // RSSRepository and its Data equals the URL exactly.
                foreach (FolderItem item in GlobalRepositories.Folders.GetFlatList())
                {
                    if (item.CreateTestRepository() is RSSRepository && item.Data == url)
                    {
                        System.Windows.Forms.MessageBox.Show("You are already subscribed to this feed!");
                        return null;
                    }
                }
                
                MyOE.Data.Folders.Dialog.FolderPropertyDlg dlg = new MyOE.Data.Folders.Dialog.FolderPropertyDlg();
                // The feed folder is created before the dialog opens, so cancelling has to delete
                // it again.
                FolderItem folder = AddRssFeed(parent, url) as FolderItem;
                if (folder == null) return null;
                dlg.CurrentFolder = folder;
                dlg.SetCurrentPage(dlg.tabRss);
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                {
                    DeleteRssFeed(dlg.CurrentFolder);
                    return null;
                }

                return dlg.CurrentFolder;
            }
            catch (Exception e)
            {
                // Any exception while subscribing ends here and returns null after the error box.
                System.Windows.Forms.MessageBox.Show("There is a problem with the RSS feed at : "+url+".\r\nPlease check that the url is valid.\r\n\r\nError: "+e.Message, "Add RSS Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return null;
            }
        }

        /// <summary>
        /// The feed must return at least one item, or a message box is shown and null returned. The
        /// folder title comes from the first item's feed title and falls back to the URL.
        /// </summary>
        public static IFolderItem AddRssFeed(IFolderItem parent, string url)
        {
            RSSRepository rep = new RSSRepository();
            RSSReader.Core.Feed feed;

            MyOE.UI.Controls.ItemList list = rep.GetRSSFeed(url, out feed);
            if (list != null && list.Count > 0)
            {
                RSSItem item0 = list[0] as RSSItem;
                string feedtitle = item0.FeedTitle;
                if (string.IsNullOrEmpty(feedtitle)) feedtitle = url;

                // Walks up from the given parent to the nearest RSS folder, or to the root when
                // there is none. For example, starting at a feed folder inside an RSS folder
                // "Tech" places the new feed in "Tech".
                while (parent != null && !((parent as FolderItem).CreateTestRepository() is RSSFolderRepository))
                    parent = parent.parentItem as IFolderItem;

                // The URL is stored as the folder's Data, which is what the duplicate check
                // compares. The feed's title and image URL go into Param before the commit.
                IFolderItem folder = GlobalRepositories.Folders.CreateNewChildFolderItem(parent, typeof(RSSRepository).ToString(), feedtitle, url);
                folder.Param["feedtitle"] = feed.Title;
                if (feed.Image != null) folder.Param["feedimage"] = feed.Image.Url;
                folder.Commit();
                return folder;
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Error while subscribing to :"+url);
                return null;
            }
        }
    }
}
