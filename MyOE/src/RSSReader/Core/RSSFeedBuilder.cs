using System;
using System.Xml;
using MyOE.Utils;
using RSSReader.Core.Filters;
using RSSReader.Core.Modules;

namespace RSSReader.Core
{
	/// <summary>
	/// Generic RSS feed builder.
	/// </summary>
	public abstract class RSSFeedBuilder : IFeedBuilder
	{
		/// <summary>
		/// Parses a fresh document into a new feed; the two-argument overload can merge into an
		/// existing one.
		/// </summary>
		public virtual Feed Build(XmlDocument doc)
		{
			return Build(doc, null);
		}

		/// <summary>
		/// Fills oldFeed when given, so items already in it are kept and duplicates by link are
		/// skipped in AddFeedItem. With null, a new feed is created from the channel's title, link
		/// and description.
		/// </summary>
		public virtual Feed Build(XmlDocument doc, Feed oldFeed)
		{
			CheckFeed(doc);

			XmlNamespaceManager xnm = GetXmlNamespaceManager(doc);

			XmlElement root = doc.DocumentElement;

			XmlNode channel = GetChannel(doc, xnm);
			if (oldFeed == null)
			{
				oldFeed = CreateFeed(doc, channel, xnm);
			}

			bool ret;
			// Each channel child goes to the modules first; the format's own property reader sees
			// it only when no module claimed it.
			foreach (XmlNode node in channel.ChildNodes)
			{
				ret = GetModulesProperty(node, ref oldFeed);
				if (!ret)
				{
					GetFeedProperty(doc, node, xnm, ref oldFeed);
				}
			}

			// Items are gathered after the channel properties. Builders that add items while
			// reading the channel children, such as Atom entries, can leave this step empty.
			GetFeedItems(doc, root, xnm, ref oldFeed);
			// Sort items.
			oldFeed.Items.Sort();

			return oldFeed;
		}

		/// <summary>
		/// Get the Items element builder.
		/// </summary>
		/// <returns></returns>
		public abstract IRSSItemBuilder GetRSSItemBuilder();

		/// <summary>
		/// Test whethe the specified xml document is correct.
		/// </summary>
		/// <param name="doc"></param>
		protected abstract void CheckFeed(XmlDocument doc);

		protected abstract string GetRSSNamespaceUri();

		/// <summary>
		/// Maps the "rss" prefix to the format's namespace, so XPath queries like "rss:title" match
		/// elements in the default namespace of the document.
		/// </summary>
		protected virtual XmlNamespaceManager GetXmlNamespaceManager(XmlDocument doc)
		{
			XmlNamespaceManager xnm = new XmlNamespaceManager(doc.NameTable);
			xnm.AddNamespace("rss", GetRSSNamespaceUri());
			return xnm;
		}

		/// <summary>
		/// Get channel node.
		/// </summary>
		/// <param name="doc"></param>
		/// <returns></returns>
		protected abstract XmlNode GetChannel(XmlDocument doc, XmlNamespaceManager xnm);


		/// <summary>
		/// Create a feed based on given document.
		/// </summary>
		/// <param name="doc"></param>
		/// <returns></returns>
		protected abstract Feed CreateFeed(XmlDocument doc, XmlNode channel, XmlNamespaceManager xnm);

		/// <summary>
		/// Get the specified feed property.
		/// </summary>
		/// <param name="node"></param>
		/// <param name="feed"></param>
		/// <returns></returns>
		protected abstract bool GetFeedProperty(XmlDocument doc, XmlNode node, XmlNamespaceManager xnm, ref Feed feed);

		/// <summary>
		/// Get the feed items from the specified xml document.
		/// </summary>
		/// <param name="doc"></param>
		/// <returns></returns>
		protected abstract void GetFeedItems(XmlDocument doc, XmlElement root, XmlNamespaceManager xnm, ref Feed feed);

		/// <summary>
		/// Add a new item to feed.
		/// <remarks>
		/// <para>By default, check the existence of the specified item is existed.</para>
		/// <para>Set the item's properties:</para>
		/// <list type="bullet">
		/// <item>ReceiveTime, set to current time.</item>
		/// <item>Unread, set to 1.</item>
		/// </list>
		/// </remarks>
		/// </summary>
		/// <param name="feed"></param>
		/// <param name="item"></param>
		protected virtual void AddFeedItem(ref Feed feed, RSSItem item)
		{
			// A failing item, for example one whose Link is null or empty so LinkFilter throws, is
			// dropped without stopping the rest of the feed.
			try
			{
				// An item is skipped when an existing item has the same link, ignoring case, so
				// rebuilding into an old feed keeps its read state.
				if (feed.Items.FindFirst(new LinkFilter(item.Link)) == null)
				{
					SetNewItemProperties(ref item);
					feed.Items.Add(item);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Set the default values for the new item.
		/// </summary>
		/// <param name="item"></param>
		protected virtual void SetNewItemProperties(ref RSSItem item)
		{
			// ReceiveTime is stored as a culture-formatted string and read back with
			// DateTime.Parse, so both must run under the same culture.
			item.Properties["ReceiveTime"] = DateTime.Now.ToString();
			item.Properties["Unread"] = "1";
		}

		/// <summary>
		/// Get the module property for the given node.
		/// <remarks>
		/// <para>Return false if the node is not a module node.</para>
		/// </remarks>
		/// </summary>
		/// <param name="node"></param>
		/// <param name="feed"></param>
		/// <returns></returns>
		protected virtual bool GetModulesProperty(XmlNode node, ref Feed feed)
		{
			// The first module that returns true claims the node and later modules never see it. A
			// null module list means no node is a module node.
			IRSSModule[] modules = GetRSSModules();

			if (modules == null)
			{
				return false;
			}

			bool ret = false;
			IPropertyContainer propContainer;
			foreach (IRSSModule m in modules)
			{
				// Reset every pass because the ref call may replace the container.
				propContainer = feed;
				ret = m.GetItemProperty(node, ref propContainer);
				if (ret)
				{
					break;
				}
			}

			return ret;
		}

		/// <summary>
		/// Keeps a channel element the format has no field for (rating, cloud, textInput,
		/// skipHours, skipDays) as its XML, under its local name.
		/// </summary>
		protected virtual bool SetFeedProperty(XmlDocument doc, XmlNode node, ref Feed feed)
		{
			feed.Properties[node.LocalName] = node.OuterXml;
			return true;
		}

		protected abstract IRSSModule[] GetRSSModules();
	}
}
