/*
 * Picks a builder by testing the document against each format in turn; later matches replace
 * earlier ones, so the last passing test wins, and null is returned when none passes.
 */
using System.Xml;

namespace RSSReader.Core
{
	public sealed class FeedBuilderFactory
	{
		private FeedBuilderFactory()
		{
		}

		public static IFeedBuilder CreateBuilder(XmlDocument doc)
		{
			IFeedBuilder builder = null;
			if (RSS2FeedBuilder.IsCorrectFeed(doc))
			{
				builder = new RSS2FeedBuilder();
			}

			if (RSS1FeedBuilder.IsCorrectFeed(doc))
			{
				builder = new RSS1FeedBuilder();
			}

			if (AtomFeedBuilder.IsCorrectFeed(doc))
			{
				builder = new AtomFeedBuilder();
			}

			if (AbstractFeedBuilder.IsCorrectFeed(doc))
			{
				builder = new AbstractFeedBuilder();
			}

			return builder;
		}
	}
}
