using System;
using System.Collections;

using RSSReader.Core.Comparers;

namespace RSSReader.Core
{
	/// <summary>
	///		Represents a collection of <see cref="Feed"/> objects that can be individually 
	///		accessed by index.
	/// </summary>
	public sealed class Feeds : System.Collections.CollectionBase, ICloneable
	{
		/// <summary>
		///		Initializes a new empty instance of the <see cref="Feeds"/> collection.
		/// </summary>
		public Feeds()
		{
		}

		/// <summary>
		///		Copy constructor.
		/// </summary>
		public Feeds( Feeds c )
		{
			AddRange( c );
		}

		/// <summary>
		///		The <see cref="Feed"/> item at the given index of the collection.
		/// </summary>
		public Feed this[int index]
		{
			get { return (Feed)InnerList[index]; }
			// Writes InnerList directly, so no CollectionBase hooks run and nothing checks the
			// value.
			set { InnerList[index] = value; }
		}

		/// <summary>
		///		Adds a <see cref="Feed"/> object to the end of the collection.
		/// </summary>
		/// <param name="value">The <see cref="Feed"/> object to be added to the end of 
		///		the collection.</param>
		/// <returns>The position into which the new element was inserted.</returns>
		public int Add( Feed value )
		{
			// Goes through List so the CollectionBase hooks run. Returns the new index, e.g. 3
			// when three feeds are already held.
			return List.Add( value );
		}
		/// <summary>
		///		Adds the contents of another <see cref="Feeds"/> collection to the end of 
		///		the collection.
		/// </summary>
		/// <param name="c">A <see cref="Feeds"/> collection that contains the objects 
		///		to be added to the end of the collection.</param>
		public void AddRange( Feeds c )
		{
			// Goes straight to InnerList, so no CollectionBase hooks run, unlike Add. A null c
			// throws ArgumentNullException.
			InnerList.AddRange( c );
		}
		/// <summary>
		///		Sorts the elements in the entire collection by title.
		/// </summary>
		public void Sort()
		{
			Sort( new TitleComparer() );
		}
		/// <summary>
		///		Sorts the elements in the entire collection using the specified comparer.
		/// </summary>
		/// <param name="comparer">The <see cref="IComparer"/> implementation to use when 
		///		comparing elements, or <b>null</b> to use the default comparer.</param>
		public void Sort( IComparer comparer )
		{
			Sort( 0, Count, comparer );
		}
		/// <summary>
		///		Sorts the elements in a range of elements in the collection using the 
		///		specified comparer.
		/// </summary>
		/// <param name="index">The zero-based starting index of the range to sort.</param>
		/// <param name="count">The number of elements in the range to sort.</param>
		/// <param name="comparer">The <see cref="IComparer"/> implementation to use when 
		///		comparing elements, or <b>null</b> to use the default comparer.</param>
		public void Sort( int index, int count, IComparer comparer )
		{
			// ArrayList.Sort is not stable, so feeds that compare equal may swap places. Throws if
			// index or count is negative or the range runs past Count.
			InnerList.Sort( index, count, comparer );
		}
		/// <summary>
		///		Reverses order the of the entire collection.
		/// </summary>
		public void Reverse()
		{
			// On an empty collection this reverses a zero-length range and changes nothing.
			Reverse( 0, Count );
		}
		/// <summary>
		///		Reverses order of the items of a range of elements in the collection.
		/// </summary>
		/// <param name="index">The zero-based starting index of the range to reverse.</param>
		/// <param name="count">The number of elements in the range to reverse.</param>
		public void Reverse( int index, int count )
		{
			InnerList.Reverse( index, count );
		}
		/// <summary>
		///		Creates a shallow copy of the collection.
		/// </summary>
		/// <returns>A new <see cref="Feeds"/> collection that is a copy of the collection.</returns>
		public object Clone()
		{
			// Shallow copy: both collections share the same Feed objects.
			return new Feeds( this );
		}		
	}
}
