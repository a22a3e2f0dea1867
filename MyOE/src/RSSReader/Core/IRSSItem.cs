using System;

namespace RSSReader.Core
{
	/// <summary>
	/// Describes item from RSS feed.
	/// </summary>
	public interface IRSSItem : IPropertyContainer
	{
		/// <summary>
		/// Get the title of the rss item.
		/// </summary>
		string Title
		{
			get;
		}
		/// <summary>
		/// Get the link of the rss item.
		/// </summary> 
		string Link
		{
			get;
		}
		/// <summary>
		/// Get the description of the rss item.
		/// </summary>
		string Description
		{
			get;
		}
		/// <summary>
		/// Get the publish date of the rss item.
		/// </summary>
		DateTime PublishDate
		{
			get;
		}

		/// <summary>
		/// Get the date the item is received.
		/// </summary>
		DateTime ReceiveTime
		{
			get;
		}

		/// <summary>
		/// RSSItem reports true only when its "Unread" property holds exactly "1".
		/// </summary>
		bool Unread
		{
			get;
		}
	}
}
