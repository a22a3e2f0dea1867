using System.Xml;

namespace RSSReader.Core.Modules
{
	/// <summary>
	/// A base class of the modules.
	/// </summary>
	public abstract class ModuleBase : IRSSModule
	{
		#region IRSSModule Members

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
		public abstract bool GetItemProperty(XmlNode node, ref IPropertyContainer item);
		#endregion

		/// <summary>
		/// Get the namespace of the current module.
		/// </summary>
		/// <returns>Namespace of the module.</returns>
		/// <remarks>
		/// <para>This method should be overridden by the module.</para>
		/// </remarks>
		protected abstract string GetNamespace();
		/// <summary>
		/// Get the namespace URI of the current module.
		/// </summary>
		/// <returns>Namespace URI of the module.</returns>
		/// <remarks>
		/// <para>This method should be overridden by the module.</para>
		/// </remarks>
		protected abstract string GetNamespaceUri();

		/// <summary>
		/// Constructor of the ModuleBase.
		/// </summary>
		protected ModuleBase()
		{
		}

		/// <summary>
		/// Get the full name of the item.
		/// </summary>
		/// <param name="name">Name of the item.</param>
		/// <returns>Full name of the item.</returns>
		protected virtual string GetName(string name)
		{
			// Null becomes an empty key, so SetValue never indexes the dictionary with null.
			if (name == null)
				return string.Empty;
			return name;
		}

		/// <summary>
		/// Set value of the current item.
		/// </summary>
		/// <param name="name">Name of the item name.</param>
		/// <param name="value">Value to be setted ot the item.</param>
		/// <param name="item">Destination item to set the value</param>
		protected virtual void SetValue(string name, string value, ref IPropertyContainer item)
		{
			// Null or empty values are skipped, so an empty element never overwrites a value set
			// earlier; among non-empty values for one key, the last one wins.
			if (value != null && value != string.Empty)
			{
				// Indexer assignment replaces an entry already under this name instead of throwing
				// on a duplicate key.
				item.Properties[name] = value;
			}
		}
	}
}
