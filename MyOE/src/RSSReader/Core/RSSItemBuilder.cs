using System.Xml;
using RSSReader.Core.Modules;

namespace RSSReader.Core
{
	/// <summary>
	/// Item parsing in the same order as the feed: modules first, then the format's own elements.
	/// </summary>
	public abstract class RSSItemBuilder : IRSSItemBuilder
	{
		public virtual RSSItem Build(XmlNode itemNode)
		{
			RSSItem item = new RSSItem();

			bool ret;
			foreach (XmlNode node in itemNode.ChildNodes)
			{
				ret = GetModulesProperty(node, ref item);
				if (!ret)
				{
					GetItemProperty(node, ref item);
				}
			}

			return item;
		}


		protected virtual bool GetItemProperty(XmlNode node, ref RSSItem item)
		{
			bool ret = false;
			switch (node.LocalName)
			{
				case "title":
				case "link":
				case "description":
					item.Properties[node.LocalName] = node.InnerText;
					ret = true;
					break;

				case "enclosure":
					// Stores null if url, type or length is missing, and returns
					// false even when the element is read.
					item.Properties["enclosure.url"] = node.Attributes["url"]?.Value;
					item.Properties["enclosure.mime"] = node.Attributes["type"]?.Value;
					item.Properties["enclosure.length"] = node.Attributes["length"]?.Value;
					break;
			}

			return ret;
		}

		/// <summary>
		/// Get the module property for the given node.
		/// </summary>
		/// <param name="node"></param>
		/// <param name="item"></param>
		/// <returns></returns>
		protected virtual bool GetModulesProperty(XmlNode node, ref RSSItem item)
		{
			// Modules are tried in array order; the first one to claim a node wins.
			IRSSModule[] modules = GetRSSModules();

			if (modules == null)
			{
				return false;
			}

			
			bool ret = false;
			IPropertyContainer propContainer;
			foreach (IRSSModule m in modules)
			{
				
				propContainer = item;
				ret = m.GetItemProperty(node, ref propContainer);
				if (ret)
				{
					break;
				}
			}

			return ret;
		}

		protected abstract IRSSModule[] GetRSSModules();
	}
}
