using System.Xml;

namespace RSSReader.Core
{
	/// <summary>
	/// Describe a item builder for building RSS item.
	/// </summary>
	public interface IRSSItemBuilder
	{
		/// <summary>
		/// Build a RSS item from a Xml node.
		/// </summary>
		/// <param name="itemNode">The Xml node for the item.</param>
		/// <returns>The RSSItem create from the Xml node.</returns>
		RSSItem Build(XmlNode itemNode);
	}
}
