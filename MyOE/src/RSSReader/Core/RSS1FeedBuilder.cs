using System;
using System.Xml;

using RSSReader.Core.Modules;

namespace RSSReader.Core
{
	/// <summary>
	/// Feed builder for RSS 1.0.
	/// </summary>
	public class RSS1FeedBuilder : RSSFeedBuilder
	{
		/// <summary>
		/// Static, so every builder instance shares these module objects; none of them keeps
		/// per-feed state.
		/// </summary>
		private static IRSSModule[] modules = {new DCModule(), new SYModule()};
		/// <summary>
		/// One item builder shared by all instances; GetRSSItemBuilder returns this same object
		/// each time.
		/// </summary>
		private static IRSSItemBuilder itemBuilder = new RSS1ItemBuilder();

		/// <summary>
		/// Constructor of the RSS1FeedBuilder.
		/// </summary>
		public RSS1FeedBuilder()
		{
		}

		/// <summary>
		/// Determine a XML document to see if it is a correct RSS1.0 feed.
		/// </summary>
		/// <param name="doc">An XmlDocument to check if it is a correct RSS 1.0 feed.</param>
		/// <returns>If it is a correct RSS1.0 document return <code>true</code>. otherwise return <code>false</code>.</returns>
		public static bool IsCorrectFeed(XmlDocument doc)
		{
			// 根元素必须是 <rdf:RDF> 节点, 且名字空间 URI 为: http://www.w3.org/1999/02/22-rdf-syntax-ns#
			XmlElement root = doc.DocumentElement;
		
			// The check uses the qualified name, so the root must use the literal "rdf" prefix. A
			// document with no root element throws here instead of returning false.
			if (root.Name != "rdf:RDF" || root.NamespaceURI != "http://www.w3.org/1999/02/22-rdf-syntax-ns#")
			{
				return false;
			}

			// 文档中必须含有一个名字空间为http://purl.org/rss/1.0/ 的 <channel> 节点
			// 注，这里故意不检查其他的，如果这个节点缺失，那肯定不是一份正确的RSS1.0文档
			XmlNodeList channelNodes = doc.GetElementsByTagName("channel", RSS1FeedBuilder.GetFeedNamespaceUri());
			// One channel element in the RSS 1.0 namespace anywhere in the document is enough;
			// nothing else is checked.
			if (channelNodes.Count > 0)
				return true;
			return false;
		}

		/// <summary>
		/// Check a document to see if it is a correct feed.
		/// </summary>
		/// <param name="doc">The document to be checked.</param>
		/// <exception cref="RSSException">
		/// If the document is not a RSS1.0 feed.
		/// </exception>
		protected override void CheckFeed(XmlDocument doc)
		{
			// Turns a false check into an RSSException.
			if (!IsCorrectFeed(doc))
				throw new RSSException("This is not a RSS 1.0 feed.");
		}

		/// <summary>
		/// Get the namespace URI of the current feed.
		/// </summary>
		/// <returns>Namespace URI of the feed RSS1.0.</returns>
		public static string GetFeedNamespaceUri()
		{
			return "http://purl.org/rss/1.0/";
		}
		
		/// <summary>
		/// Get the RSS namespaces of the feeds.
		/// </summary>
		/// <returns>Array of RSS namespaces of the feed RSS1.0.</returns>
		protected override string GetRSSNamespaceUri()
		{
			return RSS1FeedBuilder.GetFeedNamespaceUri();
		}

		/// <summary>
		/// Get the channel items of the feed.
		/// </summary>
		/// <param name="doc">XML document.</param>
		/// <param name="xnm">Namespace manager.</param>
		/// <returns>Node item of the item.</returns>
		protected override XmlNode GetChannel(XmlDocument doc, XmlNamespaceManager xnm)
		{
			// Only a channel directly under the root is found; xnm must map the "rss" prefix, or
			// the XPath query throws.
			XmlNode channel = doc.DocumentElement.SelectSingleNode("rss:channel", xnm);
			return channel;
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
			// A missing title, link or description stays null, and the Feed is built with those
			// nulls.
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
				case "image":
				case "items":
				case "textinput":
					break;
			}
			return p;
		}

		/// <summary>
		/// Get the feeds items.
		/// </summary>
		/// <param name="doc">XML document.</param>
		/// <param name="root">Root element.</param>
		/// <param name="xnm">Namespace manager.</param>
		/// <param name="feed">A feed to store the items.</param>
		protected override void GetFeedItems(XmlDocument doc, XmlElement root, XmlNamespaceManager xnm, ref Feed feed)
		{
			//resolve images
			XmlNode imageNode = root.SelectSingleNode("rss:image", xnm);

			if (imageNode != null)
			{
				// The attribute is looked up by qualified name, so it must be written "rdf:about".
				// The image is used only when it has that attribute and url, title and link
				// children.
				XmlAttribute aboutAttrib = imageNode.Attributes["rdf:about"];
				if (aboutAttrib != null)
				{
					XmlNode urlNode = imageNode.SelectSingleNode("rss:url", xnm);
					XmlNode titleNode = imageNode.SelectSingleNode("rss:title", xnm);
					XmlNode linkNode = imageNode.SelectSingleNode("rss:link", xnm);
					XmlNode widthNode = imageNode.SelectSingleNode("rss:width", xnm);
					XmlNode heightNode = imageNode.SelectSingleNode("rss:height", xnm);
					XmlNode descriptionNode = imageNode.SelectSingleNode("rss:description", xnm);
					if (urlNode != null && titleNode != null && linkNode != null)
					{
						// Width 88 and height 31 are used when the element is missing.
						int width = 88;
						int height = 31;
						string description = null;
						// One catch covers all three reads. If width fails to parse, height and
						// description are never read and keep their defaults, and the image is
						// still created. Example: width "abc" with height "60" gives 88 by 31.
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
					}
				}
			}

			//resolve items
			XmlNodeList itemNodes = root.SelectNodes("rss:item", xnm);
			// Each item is built inside its own try, so an item that throws is dropped and the
			// rest are still added.
			foreach (XmlNode itemNode in itemNodes)
			{
				try
				{
					// Going through the virtual GetRSSItemBuilder means a subclass override
					// changes how every item is built.
					IRSSItemBuilder itemBuilder = this.GetRSSItemBuilder();
					RSSItem item = itemBuilder.Build(itemNode);
					this.AddFeedItem(ref feed, item);
				}
				catch
				{
				}
			}
		}


		/// <summary>
		/// Get RSS modules
		/// </summary>
		/// <returns>Array of RSS module.</returns>
		protected override IRSSModule[] GetRSSModules()
		{
			// Returns the shared static array itself, so writing into it changes the modules for
			// every instance.
			return RSS1FeedBuilder.modules;
		}

		/// <summary>
		/// Get RSS Item Builder.
		/// </summary>
		/// <returns>RSS Item Builder.</returns>
		public override IRSSItemBuilder GetRSSItemBuilder()
		{
			return RSS1FeedBuilder.itemBuilder;
		}
	}
}
