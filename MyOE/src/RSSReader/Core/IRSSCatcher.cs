using System.Xml;

namespace RSSReader.Core
{
	/// <summary>
	/// Describes a RSS catcher to get the RSS doc from some where (url or local disk).
	/// </summary>
	public interface IRSSCatcher
	{
		/// <summary>
		/// Get the RSS doc.
		/// </summary>
		/// <returns>The catched RSS doc.</returns>
		XmlDocument Catch();
	}
}
