using System;

namespace RSSReader.Core
{
	/// <summary>
	/// A group contains some sub group and some feeds.
	/// </summary>
	public class Group : IComparable
	{
		/// <summary>
		/// A title of the group.
		/// </summary>
		private string title = string.Empty;
		/// <summary>
		/// A description of the group.
		/// </summary>
		private string description = string.Empty;
		/// <summary>
		/// A collection of sub groups.
		/// </summary>
		private Groups groups = new Groups();
		/// <summary>
		/// A collection of feeds.
		/// </summary>
		private Feeds feeds = new Feeds();

		/// <summary>
		/// Constructor of the Group.
		/// </summary>
		/// <param name="title">A title of the group.</param>
		/// <exception cref="System.ArgumentNullException">
		/// If title is <code>null</code> or an empty string.
		/// </exception>
		public Group(string title)
		{
			// Only null and "" are rejected, and both raise ArgumentNullException; a title of
			// spaces alone is accepted.
			if (title == null || title == string.Empty)
				throw new ArgumentNullException("title", "Title can't be null or empty.");
			this.title = title;
		}

		/// <summary>
		/// Constructor of the group.
		/// </summary>
		/// <param name="title">A title of the group.</param>
		/// <param name="description">A description of the group.</param>
		/// <exception cref="System.ArgumentNullException">
		/// If title is <code>null</code> or an empty string.
		/// </exception>
		public Group(string title, string description)
			: this(title)
		{
			// The description is stored as given, so passing null here replaces the empty-string
			// default with null.
			this.description = description;
		}

		#region public properties  
		/// <summary>
		/// Get the title of the group.
		/// </summary>
		public string Title
		{
			get { return this.title; }
		}

		/// <summary>
		/// Get the description of the group.
		/// </summary>
		public string Description
		{
			get
			{
				return this.description;
			}
		}

		/// <summary>
		/// Get the collection of sub groups..
		/// </summary>
		public Groups Groups
		{
			get
			{
				return this.groups;
			}
		}

		/// <summary>
		/// Get the collection of feeds.
		/// </summary>
		public Feeds Feeds
		{
			get
			{
				return this.feeds;
			}
		}
		#endregion public properties
		#region IComparable Members

		public int CompareTo(object obj)
		{
			// A null argument counts as smaller, so null sorts before every group.
			if (obj == null)
				return 1;
			if (!(obj is Group))
				throw new ArgumentException("obj is not a Group.");
			// Groups order by title alone, ignoring case with the current culture, so "News" and
			// "news" compare equal.
			return System.Collections.CaseInsensitiveComparer.Default.Compare(this.Title, ((Group)obj).Title);
		}

		#endregion
	}
}
