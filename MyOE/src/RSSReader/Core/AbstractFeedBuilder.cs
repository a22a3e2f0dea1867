/*
 * Rebuilds a Feed from the XML that Feed.ToXmlDocument writes: a myoerss:rss root holding a
 * channel in the feed namespace. RSSFeedBuilder.Build checks the document, binds the rss prefix to
 * that namespace, creates the Feed from the channel title, link and description, passes each
 * channel child to GetFeedProperty, then calls GetFeedItems, which reads items with a shared
 * RSS2ItemBuilder. SetNewItemProperties does nothing, so added items get no new ReceiveTime or
 * Unread values.
 */
using System.Xml;
using RSSReader.Core.Filters;
using RSSReader.Core.Modules;
using MyOE.Utils;

namespace RSSReader.Core
{
	public class AbstractFeedBuilder : RSSFeedBuilder
	{
		public static bool IsCorrectFeed(XmlDocument doc)
		{
			XmlElement root = doc.DocumentElement;

			// Compares the qualified name, so the root must use exactly the myoerss prefix; the
			// same namespace under another prefix is rejected.
			if (root.Name != "myoerss:rss")
			{
				return false;
			}

			// Searches the whole document at any depth, so a channel anywhere in the namespace
			// passes, while GetChannel takes only a direct child of the root.
			XmlNodeList nl = doc.GetElementsByTagName("channel", GetFeedNamespaceUri());

			if (nl.Count > 0)
			{
				return true;
			}

			return false;
		}



		public static string GetFeedNamespaceUri()
		{
			return "http://www.solrovik.org/rss";
		}

		protected override string GetRSSNamespaceUri()
		{
			return GetFeedNamespaceUri();
		}

		protected override void CheckFeed(XmlDocument doc)
		{
			if (!IsCorrectFeed(doc))
			{
				throw new RSSException("This is not a abstract RSS feed.");
			}
		}

		protected override XmlNode GetChannel(XmlDocument doc, XmlNamespaceManager xnm)
		{
			// Get the channel.
			XmlNode channel = doc.DocumentElement.SelectSingleNode("rss:channel", xnm);
			return channel;
		}

		protected override Feed CreateFeed(XmlDocument doc, XmlNode channel, XmlNamespaceManager xnm)
		{
			string title = null, link = null, description = null;

			XmlNode titleNode = channel.SelectSingleNode("rss:title", xnm);
			if (titleNode != null)
			{
				title = titleNode.InnerText;
			}
			XmlNode linkNode = channel.SelectSingleNode("rss:link", xnm);
			if (linkNode != null)
			{
				link = linkNode.InnerText;
			}

			XmlNode descNode = channel.SelectSingleNode("rss:description", xnm);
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
				case "language":
				case "copyright":
				case "managingEditor":
				case "webMaster":
				case "pubDate":
				case "lastBuildDate":
				case "category":
				case "generator":
				case "docs":
				case "ttl":
					// Only these names are copied as text under their local name; other channel
					// children return false and are dropped.
					feed.Properties[node.LocalName] = node.InnerText;
					ret = true;
					break;

				case "image":
					XmlNode urlNode = node.SelectSingleNode("rss:url", xnm);
					XmlNode titleNode = node.SelectSingleNode("rss:title", xnm);
					XmlNode linkNode = node.SelectSingleNode("rss:link", xnm);
					XmlNode widthNode = node.SelectSingleNode("rss:width", xnm);
					XmlNode heightNode = node.SelectSingleNode("rss:height", xnm);
					XmlNode descNode = node.SelectSingleNode("rss:description", xnm);

					// An image needs url, title and link; without any of them the case returns
					// false and feed.Image is left as it was.
					if (urlNode != null && titleNode != null && linkNode != null)
					{
						int width = 88;
						int height = 31;
						string description = null;

						// If width fails to parse, the rest of the block is skipped, so height and
						// description keep their defaults too; e.g. width "abc" gives 88 by 31
						// with no description.
						try
						{
							if (widthNode != null)
							{
								width = int.Parse(widthNode.InnerText);
							}
							if (heightNode != null)
							{
								height = int.Parse(heightNode.InnerText);
							}
							if (descNode != null)
							{
								description = descNode.InnerText;
							}
						}
						catch
						{
						}

						ChannelImage image = new ChannelImage(urlNode.InnerText, titleNode.InnerText, linkNode.InnerText,
							width, height, description);
						feed.Image = image;
						ret = true;
					}
					break;

				case "rating":
				case "cloud":
				case "textInput":
				case "skipHours":
				case "skipDays":
				default:
					break;
			}
			return ret;
		}

		protected override void GetFeedItems(XmlDocument doc, XmlElement root, XmlNamespaceManager xnm, ref Feed feed)
		{
			// Items are expected under channel/items/item in the feed namespace; each one that
			// throws while building or adding is skipped, and AddFeedItem drops items whose link
			// is already present.
			XmlNodeList nl = root.SelectNodes("rss:channel/rss:items/rss:item", xnm);

			foreach (XmlNode itemNode in nl)
			{
				try
				{
					IRSSItemBuilder itemBuilder = GetRSSItemBuilder();
					RSSItem item = itemBuilder.Build(itemNode);
					this.AddFeedItem(ref feed, item);
				}
				catch
				{
				}
			}
		}


		/// <summary>
		/// Keeps the stored properties of the item unchanged.
		/// </summary>
		/// <param name="item"></param>
		protected override void SetNewItemProperties(ref RSSItem item)
		{
			// Do nothing.
		}

		protected override IRSSModule[] GetRSSModules()
		{
			return modules;
		}

		public override IRSSItemBuilder GetRSSItemBuilder()
		{
			return itemBuilder;
		}

		/// <summary>
		/// Empty, so the base GetModulesProperty returns false for every node and each channel
		/// child reaches GetFeedProperty.
		/// </summary>
		private static IRSSModule[] modules = new IRSSModule[0];

		private static IRSSItemBuilder itemBuilder = new RSS2ItemBuilder();
	}
}
