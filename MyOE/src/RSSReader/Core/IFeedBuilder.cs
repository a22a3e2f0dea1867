using System.Xml;

namespace RSSReader.Core
{
	/// <summary>
	/// Describes a builder for creating Feed from Xml document.
	/// </summary>
	public interface IFeedBuilder
	{
		/// <summary>
		/// Build a XML document into a feed.
		/// </summary>
		/// <param name="doc">The XML document.</param>
		/// <returns>The feed got from the document.</returns>
		Feed Build(XmlDocument doc);
		/// <summary>
		/// Build a XML document into a feed.
		/// </summary>
		/// <param name="doc">The XML document.</param>
		/// <returns>The feed got from the document.</returns>
		Feed Build(XmlDocument doc, Feed oldFeed);
		/// <summary>
		/// Get the current item builder.
		/// </summary>
		IRSSItemBuilder GetRSSItemBuilder();
	}
}
