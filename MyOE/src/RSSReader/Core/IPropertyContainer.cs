using System.Collections;

namespace RSSReader.Core
{
	/// <summary>
	/// Describes a container having more properties.
	/// </summary>
	public interface IPropertyContainer
	{
		/// <summary>
		/// Get the properties of the container.
		/// </summary>
		IDictionary Properties
		{
			// Modules write parsed values into this dictionary by string key, through the ref item
			// parameter.
			get;
		}
	}
}
