using System;
using System.Collections;
using RSSReader.Core.Filters;

namespace RSSReader.Core.Filters
{
	/// <summary>
	/// RSS item and expression filter.
	/// </summary>
	public class AndExpressionFilter : IRSSItemFilter
	{
		/// <summary>
		/// Constructs and expression filter with specified filters.
		/// </summary>
		/// <param name="filters"></param>
		public AndExpressionFilter(IRSSItemFilter[] filters)
		{
			// Throws ArgumentNullException for both null and empty arrays.
			if (filters == null || filters.Length == 0)
			{
				throw new ArgumentNullException("filters", "filters can't be null or empty.");
			}

			this.filters = filters;
		}

		#region IRSSItemFilter Members

		public bool Accept(IRSSItem item)
		{
			// Stops at the first rejection. An element of the array that is null throws when
			// reached.
			foreach (IRSSItemFilter filter in filters)
			{
				if (!filter.Accept(item))
				{
					return false;
				}
			}
			return true;
		}

		#endregion

		private IRSSItemFilter[] filters;
	}


	/// <summary>
	/// RSS item description filter.
	/// </summary>
	public class DescriptionFilter : IRSSItemFilter
	{
		/// <summary>
		/// Constructs instance  of DescriptionFilter with specified description as pattern.
		/// </summary>
		/// <param name="description">The description to be filtered.</param>
		public DescriptionFilter(string description)
		{
			if (description == null || description == string.Empty)
			{
				throw new ArgumentNullException("description");
			}

			this.description = description;
		}

		#region IRSSItemFilter Members

		/// <summary>
		/// Tests if a item should be accepted.
		/// </summary>
		/// <param name="item">the IRSSItem to be tested</param>
		/// <returns>
		/// <list type="">
		/// <item>true if the item description contain speciifed pattern.</item>
		/// <item>false if the item description doesn't contain speciifed pattern.</item>
		/// </list>
		/// </returns>
		public bool Accept(IRSSItem item)
		{
			// Ignorecase
			return (item.Description.ToLower().IndexOf(description.ToLower()) >= 0);
		}

		#endregion

		private string description;
	}

	/// <summary>
	/// RSS item link filter.
	/// </summary>
	public class LinkFilter : IRSSItemFilter
	{
		/// <summary>
		/// Constructs instance  of LinkFilter with specified link as pattern.
		/// </summary>
		/// <param name="link">The link to be filtered.</param>
		public LinkFilter(string link)
		{
			// Empty links are rejected, so AddFeedItem cannot check an item without a link and
			// drops it.
			if (link == null || link == string.Empty)
			{
				throw new ArgumentNullException("link");
			}

			this.link = link;
		}

		#region IRSSItemFilter Members

		/// <summary>
		/// Tests if a item should be accepted.
		/// </summary>
		/// <param name="item">the IRSSItem to be tested</param>
		/// <returns>
		/// <list type="">
		/// <item>true if the item link equals the specified link, ignoring case.</item>
		/// <item>false otherwise.</item>
		/// </list>
		/// </returns>
		public bool Accept(IRSSItem item)
		{
			// Ignorecase
			return (CaseInsensitiveComparer.Default.Compare(item.Link, link) == 0);
		}

		#endregion

		private string link;
	}

	/// <summary>
	/// RSS item not expression filter.
	/// </summary>
	public class NotExpressionFilter : IRSSItemFilter
	{
		public NotExpressionFilter(IRSSItemFilter filter)
		{
			if (filter == null)
			{
				throw new ArgumentNullException("filter");
			}

			this.filter = filter;
		}

		#region IRSSItemFilter Members

		public bool Accept(IRSSItem item)
		{
			return !filter.Accept(item);
		}

		#endregion

		private IRSSItemFilter filter;
	}

	/// <summary>
	/// RSS item or expression filter.
	/// </summary>
	public class OrExpressionFilter : IRSSItemFilter
	{
		/// <summary>
		/// Constructs or expression filter with specified filters.
		/// </summary>
		/// <param name="filters"></param>
		public OrExpressionFilter(IRSSItemFilter[] filters)
		{
			if (filters == null || filters.Length == 0)
			{
				throw new ArgumentNullException("filters", "filters can't be null or empty.");
			}

			this.filters = filters;
		}

		#region IRSSItemFilter Members

		public bool Accept(IRSSItem item)
		{
			// Stops at the first filter that accepts.
			foreach (IRSSItemFilter filter in filters)
			{
				if (filter.Accept(item))
				{
					return true;
				}
			}
			return false;
		}

		#endregion

		private IRSSItemFilter[] filters;
	}

	/// <summary>
	/// RSS item publish date filter.
	/// </summary>
	public class PublishDateFilter : IRSSItemFilter
	{
		/// <summary>
		/// Constructs a instance of PublishDateFilter with specified date.
		/// <para>This filter accept any items whose publish date equals this date.</para>
		/// </summary>
		/// <param name="date"></param>
		public PublishDateFilter(DateTime date)
			: this(date, date)
		{
		}

		/// <summary>
		/// Constructs a instance of PublishDateFilter with specified dates.
		/// <para>This filter accept any items whose publish date between from and to.</para>
		/// </summary>
		/// <param name="from"></param>
		/// <param name="to"></param>
		public PublishDateFilter(DateTime from, DateTime to)
		{
			// from equal to to is allowed.
			if (from > to)
			{
				throw new ArgumentException("The from must smaller than to.");
			}

			this.from = from;
			this.to = to;
		}

		#region IRSSItemFilter Members

		/// <summary>
		/// Tests if a item should be accepted.
		/// </summary>
		/// <param name="item">item the IRSSItem to be tested</param>
		/// <returns>
		/// <list type="">
		/// <item>true if the item publish date is between from and to.</item>
		/// <item>false otherwise.</item>
		/// </list>
		/// </returns>
		public bool Accept(IRSSItem item)
		{
			// Both ends are included. An unparseable publish date reads as the current time.
			return item.PublishDate >= from && item.PublishDate <= to;
		}

		#endregion

		private DateTime from;
		private DateTime to;
	}

	/// <summary>
	/// RSS item read status filter.
	/// </summary>
	public class ReadStatusFilter : IRSSItemFilter
	{
		/// <summary>
		/// Constructs a instance of ReadStatusFilter with specified status.
		/// </summary>
		/// <param name="haveRead">The read status to filter.</param>
		public ReadStatusFilter(bool haveRead)
		{
			this.haveRead = haveRead;
		}

		#region IRSSItemFilter Members

		/// <summary>
		/// Tests if a item should be accepted.
		/// </summary>
		/// <param name="item">the IRSSItem to be tested</param>
		/// <returns>
		/// <list type="">
		/// <item>true if the item read status is the same as this filter.</item>
		/// <item>false if the item read status is different with this filter.</item>
		/// </list>
		/// </returns>
		public bool Accept(IRSSItem item)
		{
			// haveRead true accepts read items; false accepts unread ones.
			return item.Unread != haveRead;
		}

		#endregion

		private bool haveRead;
	}

	/// <summary>
	/// RSS item title filter.
	/// </summary>
	public class TitleFilter : IRSSItemFilter
	{
		/// <summary>
		/// Constructs instance  of TitleFilter with specified title as pattern.
		/// </summary>
		/// <param name="title">The title to be filtered.</param>
		public TitleFilter(string title)
		{
			if (title == null || title == string.Empty)
			{
				throw new ArgumentNullException("title");
			}

			this.title = title;
		}

		#region IRSSItemFilter Members

		/// <summary>
		/// Tests if a item should be accepted.
		/// </summary>
		/// <param name="item">the IRSSItem to be tested</param>
		/// <returns>
		/// <list type="">
		/// <item>true if the item title contain speciifed pattern.</item>
		/// <item>false if the item title doesn't contain speciifed pattern.</item>
		/// </list>
		/// </returns>
		public bool Accept(IRSSItem item)
		{
			// Ignorecase
			return item.Title.ToLower().IndexOf(title.ToLower()) >= 0;
		}

		#endregion

		private string title;
	}
}
