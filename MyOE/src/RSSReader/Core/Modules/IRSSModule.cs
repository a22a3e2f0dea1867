using System.Xml;

namespace RSSReader.Core.Modules
{
	/// <summary>
	/// Describes a rss 2.0 module.
	/// </summary>
	public interface IRSSModule
	{
		/// <summary>
		/// Get the property for an item.
		/// </summary>
		/// <param name="node">An XML item node.</param>
		/// <param name="item">An item to apply the property.</param>
		/// <returns>
		/// Return <code>true</code> if the node is supported, and <code>false</code> in other cases.
		/// </returns>
		/// <remarks>
		/// Note: The <code>item</code> param is a <b>REF</b> param, so the application should catch any expcetion, 
		/// than return <code>false</code>.
		/// </remarks>
		bool GetItemProperty(XmlNode node, ref IPropertyContainer item);
	}
}
