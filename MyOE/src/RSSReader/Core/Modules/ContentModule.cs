using System.Xml;

namespace RSSReader.Core.Modules
{
	/// <summary>
	/// The content module provides a single element containing the entity-encoded HTML for the content of an item.
	/// </summary>
	public class ContentModule : ModuleBase
	{
		/// <summary>
		/// Constructor of the ModuleBase.
		/// </summary>
		public ContentModule()
		{
		}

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
		public override bool GetItemProperty(XmlNode node, ref IPropertyContainer item)
		{
			bool p = false;

			if (node.Prefix == this.GetNamespace() && node.NamespaceURI == this.GetNamespaceUri())
			{
			}
			
			return p;
		}

		/// <summary>
		/// Get the namespace of the current module.
		/// </summary>
		/// <returns>Namespace of the module.</returns>
		/// <remarks>
		/// <para>This method should be overridden by the module.</para>
		/// </remarks>
		protected override string GetNamespace()
		{
			// GetItemProperty compares node.Prefix with this string literally, so a feed must use
			// this exact prefix as well as the URI below.
			return "content";
		}
		/// <summary>
		/// Get the namespace URI of the current module.
		/// </summary>
		/// <returns>Namespace URI of the module.</returns>
		/// <remarks>
		/// <para>This method should be overridden by the module.</para>
		/// </remarks>
		protected override string GetNamespaceUri()
		{
			// Compared by exact string equality with the node's NamespaceURI; any difference in
			// spelling or trailing slash leaves the node unmatched.
			return "http://purl.org/rss/1.0/modules/content/";
		}
	}
}
