using System;
using System.Collections;

namespace RSSReader.Core.Comparers
{
	public abstract class RSSItemComparerBase : IComparer
	{
		private IComparer innerComparer;

		protected RSSItemComparerBase(IComparer innerComparer)
		{
			this.innerComparer = innerComparer;
		}

		#region IComparer Members

		public int Compare(object x, object y)
		{
			IRSSItem item1 = x as IRSSItem;
			IRSSItem item2 = y as IRSSItem;

			// Two nulls, or the same instance, compare equal.
			if (item1 == item2)
			{
				return 0;
			}

			if (item1 == null)
			{
				// x is null ==> smaller.
				return -1;
			}

			if (item2 == null)
			{
				// y is null ==> bigger.
				return 1;
			}

			// The inner comparer breaks ties only, so chains sort by this key first, then the
			// next.
			int ret = InternalCompare(item1, item2);

			if (ret == 0 && innerComparer != null)
			{
				return innerComparer.Compare(item1, item2);
			}

			return ret;
		}

		protected abstract int InternalCompare(IRSSItem item1, IRSSItem item2);

		#endregion
	}

	/// <summary>
	/// Compares the specified RSS items according to publish date.
	/// </summary>
	public class PublishDateComparer : RSSItemComparerBase
	{
		public PublishDateComparer()
			: this(null)
		{
		}

		public PublishDateComparer(IComparer innerComparer)
			: base(innerComparer)
		{
		}

		protected override int InternalCompare(IRSSItem item1, IRSSItem item2)
		{
			// PublishDate falls back to the current time when it cannot be parsed, so such items
			// sort as the newest and move between calls.
			return item1.PublishDate.CompareTo(item2.PublishDate);
		}
	}


	/// <summary>
	/// Compares the specified RSS items according to read status.
	/// </summary>
	public class ReadStatusComparer : RSSItemComparerBase
	{
		public ReadStatusComparer()
			: this(null)
		{
		}

		public ReadStatusComparer(IComparer innerComparer)
			: base(innerComparer)
		{
		}

		protected override int InternalCompare(IRSSItem item1, IRSSItem item2)
		{
			if (item1.Unread == item2.Unread)
			{
				return 0;
			}

			// Unread items sort first in ascending order.
			if (item1.Unread)
			{
				// unread ==> smaller.
				return -1;
			}

			return 1;
		}
	}


	/// <summary>
	/// Compares the specified RSS items according to receive time.
	/// </summary>
	public class ReceiveTimeComparer : RSSItemComparerBase
	{
		public ReceiveTimeComparer()
			: this(null)
		{
		}

		public ReceiveTimeComparer(IComparer innerComparer)
			: base(innerComparer)
		{
		}

		protected override int InternalCompare(IRSSItem item1, IRSSItem item2)
		{
			return item1.ReceiveTime.CompareTo(item2.ReceiveTime);
		}
	}

	/// <summary>
	/// Compares the specified RSS items according to title.
	/// </summary>
	public class TitleComparer : RSSItemComparerBase
	{
		public TitleComparer()
			: this(null)
		{
		}

		public TitleComparer(IComparer innerComparer)
			: base(innerComparer)
		{
		}

		protected override int InternalCompare(IRSSItem item1, IRSSItem item2)
		{
			// Case-insensitive, so "abc" and "ABC" tie and fall through to the inner comparer.
			return CaseInsensitiveComparer.Default.Compare(item1.Title, item2.Title);
		}
	}

	/// <summary>
	/// Reverse the comparion results. This class is adapter class.
	/// </summary>
	public class ReverseComparer : IComparer
	{
		private IComparer comparer;

		/// <summary>
		/// Constructs the ReverseComparer instance with specified comparers.
		/// </summary>
		/// <param name="comparer">The comparer should not be null.</param>
		public ReverseComparer(IComparer comparer)
		{
			if (comparer == null)
			{
				throw new ArgumentNullException("comparer");
			}

			this.comparer = comparer;
		}

		/// <summary>
		/// Reversing with unary minus is exact for -1, 0 and 1; an inner comparer returning
		/// int.MinValue would stay negative.
		/// </summary>
		public int Compare(object x, object y)
		{
			int ret;

			ret = comparer.Compare(x, y);

			return -ret;
		}
	}
}
