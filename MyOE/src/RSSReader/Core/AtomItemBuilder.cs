/*
 * Maps the children of an Atom entry onto RSS-style item keys: the alternate link href, author
 * name, url and email, pubDate and description. RSSItemBuilder.Build offers each child to the DC
 * and SY modules first; names not handled here fall to the base, which reads title.
 */
using System.Xml;
using MyOE.Utils;
using RSSReader.Core.Modules;

namespace RSSReader.Core
{
	public class AtomItemBuilder : RSSItemBuilder
	{
		protected override bool GetItemProperty(XmlNode node, ref RSSItem item)
		{
			bool ret = false;
			switch (node.LocalName)
			{
				case "link":
					// Links with another rel still return true, so the base never stores the empty
					// text of a link element over the href.
					XmlAttribute attr = node.Attributes["rel"];
					if (attr == null || attr.Value == "alternate")
					{
						attr = node.Attributes["href"];
						if (attr != null)
						{
							item.Properties["link"] = attr.Value;
						}
					}
					ret = true;
					break;

				case "author":
					// Children are matched by local name, so Atom's namespaced ones are found.
					XmlNode attrNode = node.SelectSingleNode("*[local-name()='name']");
					if (attrNode != null)
					{
						item.Properties["author"] = attrNode.InnerText;
					}
					attrNode = node.SelectSingleNode("*[local-name()='url']");
					if (attrNode != null)
					{
						item.Properties["authorUrl"] = attrNode.InnerText;
					}
					attrNode = node.SelectSingleNode("*[local-name()='email']");
					if (attrNode != null)
					{
						item.Properties["authorEmail"] = attrNode.InnerText;
					}
					ret = true;
					break;


				// All three write pubDate, so the one last in the entry wins; content and summary
				// likewise share description.
				case "published":
				case "issued":
				case "updated":
					item.Properties["pubDate"] = Util.ParseDate(node.InnerText);
					ret = true;
					break;

				case "content":
					item.Properties["description"] = node.InnerText;
					ret = true;
					break;

				case "summary":
					item.Properties["description"] = node.InnerText;
					ret = true;
					break;
			}

			if (!ret)
			{
				ret = base.GetItemProperty(node, ref item);
			}

			return ret;
			
		}

		protected override IRSSModule[] GetRSSModules()
		{
			return modules;
		}


		private static IRSSModule[] modules = new IRSSModule[]
		{
			new DCModule(),
			new SYModule(),
		};
	}
}
