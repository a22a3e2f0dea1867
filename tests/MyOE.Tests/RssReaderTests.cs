/*
 * Parses RSS 2.0 and Atom documents through RSSReader with a FileRSSCatcher, writing each sample
 * to a temporary file first. The tests check feed and item fields, enclosure attributes, dates
 * converted to UTC, item order by date and Atom author properties. They also cover an RSS feed
 * with a comment before its channel and an enclosure with no length.
 */
using System;
using System.IO;
using RSSReader.Core;
using Xunit;

namespace MyOE.Tests
{
    public class RssReaderTests
    {
        /// <summary>
        /// Writes the XML to a temporary file for the file-based catcher and deletes it in finally,
        /// even if reading throws.
        /// </summary>
        static Feed Read(string xml)
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, xml);
                return new RSSReader.Core.RSSReader(new FileRSSCatcher(path)).ReadFeed();
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void Rss2FeedGivesItemsWithEnclosureSortedByDate()
        {
            // The newer item comes first in the XML, yet Items[0] is "One", so the reader sorts
            // items by date with the oldest first.
            Feed feed = Read(@"<rss version=""2.0""><channel><title>Pod</title><link>http://h/</link><description>d</description>
<item><title>Two</title><link>http://h/2</link><pubDate>Wed, 11 Jun 2003 04:00:00 GMT</pubDate>
<enclosure url=""http://h/2.mp3"" length=""1234"" type=""audio/mpeg""/></item>
<item><title>One</title><link>http://h/1</link><pubDate>Tue, 10 Jun 2003 04:00:00 GMT</pubDate></item>
</channel></rss>");
            Assert.Equal("Pod", feed.Title);
            Assert.True(feed.Unread);
            Assert.Equal(2, feed.Items.Count);
            Assert.Equal("One", feed.Items[0].Title);
            RSSItem item = feed.Items[1];
            Assert.Equal("http://h/2", item.Link);
            // The GMT pubDate is compared after ToUniversalTime, so the check holds in any local
            // time zone.
            Assert.Equal(new DateTime(2003, 6, 11, 4, 0, 0), item.PublishDate.ToUniversalTime());
            Assert.Equal("http://h/2.mp3", item.EnclosureUrl);
            // The length attribute is parsed as a number.
            Assert.Equal(1234, item.EnclosureSize);
            Assert.Equal("audio/mpeg", item.EnclosureMimetype);
        }

        [Fact]
        public void AtomFeedGivesEntries()
        {
            // The elements are in the Atom namespace; the alternate link becomes the feed link,
            // summary the description and updated the publish date.
            Feed feed = Read(@"<feed xmlns=""http://www.w3.org/2005/Atom""><title>Blog</title><link rel=""alternate"" href=""http://b/""/>
<entry><title>Post</title><author><name>Ann</name><email>ann@b.org</email></author><link href=""http://b/p""/><updated>2003-12-13T18:30:02Z</updated><summary>s</summary></entry>
</feed>");
            Assert.Equal("Blog", feed.Title);
            Assert.Equal("http://b/", feed.Link);
            Assert.Equal(1, feed.Items.Count);
            RSSItem item = feed.Items[0];
            Assert.Equal("Post", item.Title);
            Assert.Equal("http://b/p", item.Link);
            Assert.Equal("s", item.Description);
            // The author's name and email land in the item's Properties under these keys rather
            // than in fixed fields.
            Assert.Equal("Ann", item.Properties["author"]);
            Assert.Equal("ann@b.org", item.Properties["authorEmail"]);
            Assert.Equal(new DateTime(2003, 12, 13, 18, 30, 2), item.PublishDate.ToUniversalTime());
        }

        [Fact]
        public void Rss2FeedWithACommentBeforeItsChannelKeepsAnItemWhoseEnclosureHasNoLength()
        {
            // The comment is a node before channel that the reader must skip, and an enclosure
            // with no length attribute must not cause the item to be dropped.
            Feed feed = Read(@"<rss version=""2.0""><!-- generator: x --><channel><title>Pod</title><link>http://h/</link>
<item><title>One</title><link>http://h/1</link><enclosure url=""http://h/1.mp3"" type=""audio/mpeg""/></item>
</channel></rss>");
            Assert.Equal("Pod", feed.Title);
            Assert.Equal(1, feed.Items.Count);
            Assert.Equal("http://h/1.mp3", feed.Items[0].EnclosureUrl);
        }
    }
}
