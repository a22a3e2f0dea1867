using System.Xml;

namespace RSSReader.Core.Modules
{
	/// <summary>
	/// The syndication module provides a vocabulary to describe how often a channel is updated. 
	/// It can be used by aggregators to schedule how often they check for updates to a channel and by 
	/// them and harvesters to determine workload for their processes.
	/// </summary>
	public class SYModule : ModuleBase
	{
		/// <summary>
		/// Constructor of the ModuleBase.
		/// </summary>
		public SYModule()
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
			// Prefix and URI must both match exactly, as in the other modules; anything else
			// returns false.
			if (node.Prefix == this.GetNamespace() && node.NamespaceURI == this.GetNamespaceUri())
			{
				// Only these three elements are handled; any other element in the sy namespace
				// also returns false.
				switch (node.LocalName)
				{
					case "updatePeriod":
					case "updateFrequency":
					case "updateBase":
						// This module keeps the base GetName, so the keys are the element names
						// unchanged; empty values are dropped by SetValue.
						this.SetValue(this.GetName(node.LocalName), node.InnerText, ref item);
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
			return "sy";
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
			return "http://purl.org/rss/1.0/modules/syndication/";
		}
	}
}
