using System;
using System.Xml;

namespace RSSReader.Core.Modules
{
	/// <summary>
	/// Dublin Core Metadata is predominantly used by Web resources.
	/// </summary>
	public class DCModule : ModuleBase
	{
		/// <summary>
		/// Constructor of the ModuleBase.
		/// </summary>
		public DCModule()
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

			// Both prefix and URI must match exactly; a Dublin Core element bound to another
			// prefix returns false.
			if (node.Prefix == this.GetNamespace() && node.NamespaceURI == this.GetNamespaceUri())
			{
                switch (node.LocalName)
				{
					case "title":
					case "creator":
					case "subject":
					case "description":
					case "publisher":
					case "contributor":
					case "type":
					case "format":
                    case "identifier":
                    case "source":
					case "language":
                    case "relation":
                    case "coverage":
					case "rights":
						// GetName turns "creator" into "author", so both end up under one key;
						// empty text stores nothing but the node still counts as handled.
						this.SetValue(this.GetName(node.LocalName), node.InnerText, ref item);
						p = true;
						break;
					case "date":
						try
						{
							// The date is parsed and written back as text in the current culture's
							// format under "pubDate"; if parsing fails nothing is stored, yet true
							// is still returned.
							this.SetValue(this.GetName(node.LocalName), DateTime.Parse(node.InnerText).ToString(), ref item);
						}

						catch
						{
						}
						p = true;
						break;
				}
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
			return "dc";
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
			return "http://purl.org/dc/elements/1.1/";
		}
		
		/// <summary>
		/// Get the full name of the item.
		/// </summary>
		/// <param name="name">Name of the item.</param>
		/// <returns>Full name of the item.</returns>
		protected override string GetName(string name)
		{
			if (name == null)
				return string.Empty;
			string n = name;
            // Only these two names change; every other local name is used unchanged as the
            // property key.
            switch (name)
			{
				case "creator":
					n = "author";
					break;
				case "date":
					n = "pubDate";
					break;
			}
			return n;
		}
	}
}
