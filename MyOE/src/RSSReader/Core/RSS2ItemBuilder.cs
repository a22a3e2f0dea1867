using System;
using System.Xml;

using RSSReader.Core.Modules;
using MyOE.Utils;

namespace RSSReader.Core
{
	/// <summary>
	/// Item builder for RSS 2.0.
	/// </summary>
	public sealed class RSS2ItemBuilder : RSSItemBuilder
	{
		private static IRSSModule[] modules = { new DCModule(), new SYModule() };

		/// <summary>
		/// Constructor of RSS2ItemBuilder.
		/// </summary>
		public RSS2ItemBuilder()
		{
		}

		/// <summary>
		/// Get item property
		/// </summary>
		/// <param name="node">Item node.</param>
		/// <param name="item">RSS2 item.</param>
		/// <returns>When the property is found return true.</returns>
		protected override bool GetItemProperty(XmlNode node, ref RSSItem item)
		{
			// Base handling runs first; only nodes it reports as unhandled reach the RSS 2.0 names
			// below.
			bool p = base.GetItemProperty(node, ref item);
			if (p == false)
			{
				switch (node.LocalName)
				{
					case "author":
					case "category":
					case "comments":
					case "enclosure":
					case "guid":
					case "source":
						// Stores the raw text under the element's name; a repeated element such as
						// several category entries keeps only the last value.
						item.Properties[node.LocalName] = node.InnerText;
						p = true;
						break;

					case "pubDate":
						item.Properties["pubDate"] = Util.ParseDate(node.InnerText);
						p = true;
						break;

					case "ReceiveTime":
						item.Properties["ReceiveTime"] = Util.ParseDate(node.InnerText);
						p = true;
						break;
				}
			}
			return p;
		}

		/// <summary>
		/// Get RSS modules
		/// </summary>
		/// <returns>Array of RSS module.</returns>
		protected override IRSSModule[] GetRSSModules()
		{
			return RSS2ItemBuilder.modules;
		}

	}
}
