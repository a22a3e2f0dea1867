using System;
using System.Collections;
using System.Text;

using RSSReader.Core.Comparers;
using RSSReader.Core.Filters;

namespace RSSReader.Core
{
	/// <summary>
	///		Represents a collection of <see cref="RSSItem"/> objects of a feed.
	/// </summary>
	public sealed class RSSItems : CollectionBase, ICloneable
	{
		/// <summary>
		///		The <see cref="RSSItem"/> at the given index of the collection.
		/// </summary>
		public RSSItem this[int index]
		{
			get { return (RSSItem)InnerList[index]; }
		}

		/// <summary>
		///		Adds an item to the end of the collection.
		/// </summary>
		public int Add(RSSItem value)
		{
			return List.Add(value);
		}

		/// <summary>
		///		Sorts the items by publish date.
		/// </summary>
		public void Sort()
		{
			Sort(new PublishDateComparer());
		}

		/// <summary>
		///		Sorts the items using the specified comparer.
		/// </summary>
		public void Sort(IComparer comparer)
		{
			InnerList.Sort(comparer);
		}

		/// <summary>
		///		Returns the first item accepted by the filter, or null.
		/// </summary>
		public RSSItem FindFirst(IRSSItemFilter filter)
		{
			foreach (RSSItem item in InnerList)
			{
				if (filter.Accept(item))
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		///		Tells whether any item is unread.
		/// </summary>
		public bool HaveUnread()
		{
			foreach (RSSItem item in InnerList)
			{
				if (item.Unread)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		///		Writes the items as item elements, inside an items element when root is true.
		/// </summary>
		public string ToString(bool root)
		{
			StringBuilder sb = new StringBuilder();
			foreach (RSSItem item in InnerList)
			{
				sb.Append(item.ToString());
			}
			return root ? "<items>" + sb + "</items>" : sb.ToString();
		}

		/// <summary>
		///		Creates a copy of the collection holding copies of the items.
		/// </summary>
		public object Clone()
		{
			RSSItems items = new RSSItems();
			foreach (RSSItem item in InnerList)
			{
				items.Add((RSSItem)item.Clone());
			}
			return items;
		}
	}
}
