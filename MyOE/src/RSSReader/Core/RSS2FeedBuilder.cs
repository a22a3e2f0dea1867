using System;
using System.Xml;

using RSSReader.Core.Modules;

namespace RSSReader.Core
{
	/// <summary>
	/// Feed builder for RSS 2.0.
	/// </summary>
	public class RSS2FeedBuilder : RSSFeedBuilder
	{
		private static IRSSModule[] modules = { new DCModule(), new SYModule() };
		private static IRSSItemBuilder itemBuilder = new RSS2ItemBuilder();

		/// <summary>
		/// Constructor of the RSS2FeedBuilder.
		/// </summary>
		public RSS2FeedBuilder()
		{
		}

		/// <summary>
		/// Determine a XML document to see if it is a correct RSS2.0 feed.
		/// </summary>
		/// <param name="doc">An XmlDocument to check if it is a correct RSS 2.0 feed.</param>
		/// <returns>If it is a correct RSS2.0 document return <code>true</code>. otherwise return <code>false</code>.</returns>
		public static bool IsCorrectFeed(XmlDocument doc)
		{
			// 根元素必须是 <rss> 节点
			XmlElement root = doc.DocumentElement;

			if (root.LocalName != "rss")
			{
				return false;
			}

			// 文档中必须含有一个没有名字空间的 <channel> 节点
			// 注，这里故意不检查其他的，如果这个节点缺失，那肯定不是一份正确的RSS2.0文档
			XmlNodeList channelNodes = doc.GetElementsByTagName("channel", RSS2FeedBuilder.GetFeedNamespaceUri());
			if (channelNodes.Count > 0)
				return true;
			return false;
		}
		/// <summary>
		/// Get the namespace URI of the current feed.
		/// </summary>
		/// <returns>Namespace URI of the feed RSS2.0.</returns>
		public static string GetFeedNamespaceUri()
		{
			return string.Empty;
		}
		/// <summary>
		/// Get the RSS namespaces of the feeds.
		/// </summary>
		/// <returns>Array of RSS namespaces of the feed RSS2.0.</returns>
		protected override string GetRSSNamespaceUri()
		{
			return RSS2FeedBuilder.GetFeedNamespaceUri();
		}
		/// <summary>
		/// Check a document to see if it is a correct feed.
		/// </summary>
		/// <param name="doc">The document to be checked.</param>
		/// <exception cref="RSSException">
		/// If the document is not a RSS2.0 feed.
		/// </exception>
		protected override void CheckFeed(XmlDocument doc)
		{
			if (!IsCorrectFeed(doc))
				throw new RSSException("This is not a RSS 2.0 feed.");
		}

		/// <summary>
		/// Get the channel items of the feed.
		/// </summary>
		/// <param name="doc">XML document.</param>
		/// <param name="xnm">Namespace manager.</param>
		/// <returns>Node item of the item.</returns>
		protected override XmlNode GetChannel(XmlDocument doc, XmlNamespaceManager xnm)
		{
			XmlNode channel = doc.DocumentElement.FirstChild;
			while (channel != null && !(channel.NodeType == XmlNodeType.Element && channel.LocalName == "channel"
				&& channel.NamespaceURI == RSS2FeedBuilder.GetFeedNamespaceUri()))
			{
				channel = channel.NextSibling;
			}
			return channel ?? doc.DocumentElement.FirstChild;
		}

		/// <summary>
		/// Create a new orignal feed instance and fill the title, link and description.
		/// </summary>
		/// <param name="doc">XML document.</param>
		/// <param name="channel">Channel node.</param>
		/// <param name="xnm">Namespace manager.</param>
		/// <returns>New feed created.</returns>
		protected override Feed CreateFeed(XmlDocument doc, XmlNode channel, XmlNamespaceManager xnm)
		{
			string title = null;
			string url = null;
			string description = null;

			XmlNode feedNode = null;
			feedNode = channel.SelectSingleNode("rss:title", xnm);
			if (feedNode != null)
			{
				title = feedNode.InnerText;
			}
			feedNode = channel.SelectSingleNode("rss:link", xnm);
			if (feedNode != null)
			{
				url = feedNode.InnerText;
			}
			feedNode = channel.SelectSingleNode("rss:description", xnm);
			if (feedNode != null)
			{
				description = feedNode.InnerText;
			}

			Feed f = new Feed(title, url, description);
			return f;
		}

		/// <summary>
		/// Get the properties from the channel element, and add to the feed, and alse return the setted value.
		/// </summary>
		/// <param name="doc">XML document.</param>
		/// <param name="node">A node to apply the rule.</param>
		/// <param name="xnm">Namespace manager.</param>
		/// <param name="feed">An element for storing the data.</param>
		/// <returns>If the node apply the rule return <code>true</code>, otherwise return <code>false</code>.</returns>
		protected override bool GetFeedProperty(XmlDocument doc, XmlNode node, XmlNamespaceManager xnm, ref Feed feed)
		{
			bool p = false;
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
					feed.Properties[node.LocalName] = node.InnerText;
					p = true;
					break;

				case "image":
					XmlNode urlNode = node.SelectSingleNode("rss:url", xnm);
					XmlNode titleNode = node.SelectSingleNode("rss:title", xnm);
					XmlNode linkNode = node.SelectSingleNode("rss:link", xnm);
					XmlNode widthNode = node.SelectSingleNode("rss:width", xnm);
					XmlNode heightNode = node.SelectSingleNode("rss:height", xnm);
					XmlNode descriptionNode = node.SelectSingleNode("rss:description", xnm);
					if (urlNode != null && titleNode != null && linkNode != null)
					{
						int width = 88;
						int height = 31;
						string description = null;
						try
						{
							//width and height may be empty
							if (widthNode != null)
							{
								width = Int32.Parse(widthNode.InnerText);
							}
							if (heightNode != null)
							{
								height = Int32.Parse(heightNode.InnerText);
							}
							if (descriptionNode != null)
							{
								description = descriptionNode.InnerText;
							}
						}
						catch
						{
						}
						ChannelImage logo = new ChannelImage(urlNode.InnerText, titleNode.InnerText, linkNode.InnerText,
							width, height, description);
						feed.Image = logo;
						p = true;
					}
					break;

				case "rating":
				case "cloud":
				case "textInput":
				case "skipHours":
				case "skipDays":
					p = this.SetFeedProperty(doc, node, ref feed);
					break;

				case "item":
					try
					{
						IRSSItemBuilder builder = this.GetRSSItemBuilder();
						RSSItem item = builder.Build(node);
						
						this.AddFeedItem(ref feed, item);
						p = true;
					}
					catch
					{
					}
					break;
			}
			return p;
		}

		/// <summary>
		/// Get the feeds items.
		/// </summary>
		/// <param name="doc">XML document.</param>
		/// <param name="xnm">Namespace manager.</param>
		/// <param name="root">Root element.</param>
		/// <param name="feed">A feed to store the items.</param>
		protected override void GetFeedItems(XmlDocument doc, XmlElement root, XmlNamespaceManager xnm, ref Feed feed)
		{
			return;
		}

		/// <summary>
		/// Get RSS modules
		/// </summary>
		/// <returns>Array of RSS module.</returns>
		protected override IRSSModule[] GetRSSModules()
		{
			return RSS2FeedBuilder.modules;
		}

		/// <summary>
		/// Get RSS Item Builder.
		/// </summary>
		/// <returns>RSS Item Builder.</returns>
		public override IRSSItemBuilder GetRSSItemBuilder()
		{
			return RSS2FeedBuilder.itemBuilder;
		}
	}
}
