using System;
using System.Xml;

namespace RSSReader.Core
{
	/// <summary>
	/// The parser of the RSS feed.
	/// </summary>
	public class RSSReader
	{
		/// <summary>
		/// RSSCatcher used to get the RSS document.
		/// </summary>
		IRSSCatcher rssCatcher = null;

		#region constructor
		/// <summary>
		/// Constructor of the RSSReader.
		/// </summary>
		public RSSReader()
		{
		}

		/// <summary>
		/// Constructor of the RSSReader.
		/// </summary>
		/// <param name="rssCatcher">RSSCatcher used to get the RSS document.</param>
		public RSSReader(IRSSCatcher rssCatcher)
			: this()
		{
			// Goes through the property setter, so a null catcher throws ArgumentNullException
			// here as well.
			this.RSSCatcher = rssCatcher;
		}
		#endregion
		/// <summary>
		/// Read the RSS feed.
		/// </summary>
		/// <returns>The feed read online.</returns>
		public Feed ReadFeed()
		{
			// With the parameterless constructor the catcher is still null, and the overload below
			// throws ArgumentNullException.
			return ReadFeed(RSSCatcher);
		}

		public Feed ReadFeed(Feed oldFeed)
		{
			return ReadFeed(RSSCatcher, oldFeed);
		}

		/// <summary>
		/// Read the RSS feed.
		/// </summary>
		/// <returns>The feed read online.</returns>
		/// <exception cref="System.ArgumentNullException">
		///		If <code>RSSCatcher</code> is <code>null</code>.
		/// </exception>
		public Feed ReadFeed(IRSSCatcher rssCatcher)
		{
			if (rssCatcher == null)
				throw new ArgumentNullException("rssCatcher", "The RSSCatcher can't be null.");
			Feed feed = null;
			try
			{
				XmlDocument doc = rssCatcher.Catch();
				// A null builder means no builder matched this document, which is reported as an
				// unsupported format.
				IFeedBuilder feedBuilder = FeedBuilderFactory.CreateBuilder(doc);
				if (feedBuilder != null)
				{
					feed = feedBuilder.Build(doc);
				}
				else
				{
					throw new RSSException("Unsupported format.");
				}
			}
			catch (Exception)
			{
				// A bare throw keeps the original stack trace; every exception reaches the caller
				// unchanged.
				throw;
			}

			return feed;
		}

		public Feed ReadFeed(IRSSCatcher rssCatcher, Feed oldFeed)
		{
			if (rssCatcher == null)
				throw new ArgumentNullException("rssCatcher", "The RSSCatcher can't be null.");
			Feed feed = null;
			try
			{
				XmlDocument doc = rssCatcher.Catch();
				IFeedBuilder feedBuilder = FeedBuilderFactory.CreateBuilder(doc);
				if (feedBuilder != null)
				{
					// Fetching and format detection are the same as in the overload above; only
					// the build call also receives oldFeed.
					feed = feedBuilder.Build(doc, oldFeed);
				}
				else
				{
					throw new RSSException("Unsupported format.");
				}
			}
			catch (Exception)
			{
				throw;
			}

			return feed;
		}

		/// <summary>
		/// Get or set the RSSCatcher used to get the RSS document.
		/// </summary>
		public IRSSCatcher RSSCatcher
		{
			get
			{
				return this.rssCatcher;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("rssCatcher", "The RSSCatcher can't be null.");
				this.rssCatcher = value;
			}
		}
	}
}
