namespace RSSReader.Core.Filters
{
	/// <summary>
	/// Describes a RSSItem filter.
	/// </summary>
	public interface IRSSItemFilter : IFilter
	{
		/// <summary>
		/// Determine whether the RSSItem is accepted by the filter.
		/// </summary>
		/// <param name="item">The item to be test.</param>
		/// <returns>If accepted return <code>true</code>; otherwise return <code>false</code>.</returns>
		bool Accept(IRSSItem item);
	}
}
