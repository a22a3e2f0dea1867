using System.Xml;
using RSSReader.Core.Modules;

namespace RSSReader.Core
{
	public class AtomFeedBuilder : RSSFeedBuilder
	{
		/// <summary>
		/// Test whethe the specified xml document is correct.
		/// </summary>
		/// <param name="doc">The document </param>
		/// <returns>true, if document is valid.</returns>
		public static bool IsCorrectFeed(XmlDocument doc)
		{
			XmlElement root = doc.DocumentElement;

			// Accepts both the older Atom namespace and the 2005 one. Child lookups, however, use
			// only the 2005 namespace.
			if (root.LocalName != "feed" ||
				(root.NamespaceURI != "http://purl.org/atom/ns#" &&
				root.NamespaceURI != "http://www.w3.org/2005/Atom"))
			{
				return false;
			}

			// Matches any element named "feed", so after the root check this is always true.
			XmlNodeList nl = doc.GetElementsByTagName("feed");

			if (nl.Count > 0)
			{
				return true;
			}

			return false;
		}


		/// <summary>
		/// Test whethe the specified xml document is correct.
		/// </summary>
		/// <param name="doc">The document </param>
		/// <exception cref="RSSException">The document is not an Atom feed.</exception>
		protected override void CheckFeed(XmlDocument doc)
		{
			if (!IsCorrectFeed(doc))
			{
				throw new RSSException("This is not an Atom feed.");
			}
		}

		public static string GetFeedNamespaceUri()
		{
			return "http://www.w3.org/2005/Atom";
		}

		protected override string GetRSSNamespaceUri()
		{
			return GetFeedNamespaceUri();
		}

		/// <summary>
		/// Get channel node.
		/// </summary>
		/// <param name="doc"></param>
		/// <returns></returns>
		protected override XmlNode GetChannel(XmlDocument doc, XmlNamespaceManager xnm)
		{
			// The channel is the feed element itself, so entries appear among its children.
			XmlNodeList nl = doc.GetElementsByTagName("feed");
			if (nl.Count > 0)
			{
				return nl[0];
			}
			return null;
		}

		/// <summary>
		/// Create a feed based on given document.
		/// </summary>
		/// <param name="doc"></param>
		/// <returns></returns>
		protected override Feed CreateFeed(XmlDocument doc, XmlNode channel, XmlNamespaceManager xnm)
		{
			string title = null, link = null, description = null;

			XmlNode titleNode = channel.SelectSingleNode("rss:title", xnm);
			if (titleNode != null)
			{
				title = titleNode.InnerText;
			}
			// Only the link with rel="alternate" gives the feed link; other links are ignored.
			XmlNode linkNode = channel.SelectSingleNode("rss:link[@rel='alternate']", xnm);
			if (linkNode != null)
			{
				XmlAttribute attr = linkNode.Attributes["href"];
				if (attr != null)
				{
					link = attr.Value;
				}
			}

			// subtitle is the 2005 Atom element; tagline is the older Atom element.
			XmlNode descNode = channel.SelectSingleNode("rss:subtitle | rss:tagline", xnm);
			if (descNode != null)
			{
				description = descNode.InnerText;
			}

			return new Feed(title, link, description);
		}

		protected override bool GetFeedProperty(XmlDocument doc, XmlNode node, XmlNamespaceManager xnm, ref Feed feed)
		{
			bool ret = false;

			switch (node.LocalName)
			{
				case "author":
					XmlNode attrNode = node.SelectSingleNode("rss:name", xnm);
					if (attrNode != null)
					{
						feed.Properties["author"] = attrNode.InnerText;
					}
					attrNode = node.SelectSingleNode("rss:url", xnm);
					if (attrNode != null)
					{
						feed.Properties["authorUrl"] = attrNode.InnerText;
					}
					attrNode = node.SelectSingleNode("rss:email", xnm);
					if (attrNode != null)
					{
						feed.Properties["authorEmail"] = attrNode.InnerText;
					}
					ret = true;
					break;

				// Entries become items while the channel children are read, which is why
				// GetFeedItems is empty here.
				case "entry":
					// One broken entry is skipped without aborting the feed.
					try
					{
						IRSSItemBuilder itemBuilder = GetRSSItemBuilder();
						RSSItem item = itemBuilder.Build(node);
						this.AddFeedItem(ref feed, item);
						ret = true;
					}
					catch
					{
					}
					break;
			}
			return ret;
		}

		protected override void GetFeedItems(XmlDocument doc, XmlElement root, XmlNamespaceManager xnm, ref Feed feed)
		{
		}


		protected override IRSSModule[] GetRSSModules()
		{
			return modules;
		}

		public override IRSSItemBuilder GetRSSItemBuilder()
		{
			return itemBuilder;
		}


		private static IRSSModule[] modules = new IRSSModule[]
		{
			new DCModule(),
			new SYModule(),
		};

		private static IRSSItemBuilder itemBuilder = new AtomItemBuilder();
	}
}
