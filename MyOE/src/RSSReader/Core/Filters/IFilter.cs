namespace RSSReader.Core.Filters
{
	/// <summary>
	/// Marker of the filters.
	/// </summary>
	public interface IFilter
	{
	}
}
