/*
 * Two checks on a new database. First, an RSS item marked read and committed must still be read
 * when the feed is loaded again. Second, a mail imported from an .eml file with a text/calendar
 * attachment must be flagged as an event. Only loads a repository from the database and requires
 * exactly one item of the asked type, so a duplicate row also fails.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using MyOE.Data;
using MyOE.Data.Messages;
using MyOE.Data.RSS;
using Xunit;

namespace MyOE.Tests
{
	[Collection("Database")]
	public class CalendarRssHandRunTests
	{
		static T Only<T>(Repository r)
		{
			r.CreateListFromDB();
			return r.GetFlatList().OfType<T>().Single();
		}

		[Fact]
		public void FetchedFeedItemMarkedReadStaysRead()
		{
			DatabaseTests.NewDatabase();
			RSSRepository feed = new RSSRepository("http://127.0.0.1/feed");
			RSSItem item = new RSSItem(new Hashtable(), feed);
			item.Title = "t";
			item.Link = "http://127.0.0.1/1";
			item.FeedUrl = feed.FeedUrl;
			item.HeaderDate = item.ReceivedDate = DateTime.Now;
			item.Read = false;
			feed.Add(item);

			// A new repository for the same feed URL reads the item back from the database. The
			// object added above is not reused.
			RSSItem stored = Only<RSSItem>(new RSSRepository(feed.FeedUrl));
			stored.Read = true;
			stored.Commit();
			Assert.True(Only<RSSItem>(new RSSRepository(feed.FeedUrl)).Read);
		}

		[Fact]
		public void ImportedInvitationOffersItsEvent()
		{
			DatabaseTests.NewDatabase();
			string eml = Path.GetTempFileName();
			// The message is multipart. It has a plain text part and an attached i.ics with one
			// VEVENT.
			File.WriteAllText(eml, "From: a@example.org\r\nTo: b@example.org\r\nSubject: Invitation\r\nMIME-Version: 1.0\r\nContent-Type: multipart/mixed; boundary=\"B\"\r\n\r\n--B\r\n"
				+ "Content-Type: text/plain\r\n\r\nCome.\r\n--B\r\nContent-Type: text/calendar; name=\"i.ics\"\r\nContent-Disposition: attachment; filename=\"i.ics\"\r\n\r\n"
				+ "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nBEGIN:VEVENT\r\nUID:inv@test\r\nDTSTART:20261216T130000Z\r\nDTEND:20261216T140000Z\r\nSUMMARY:Planning\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n--B--\r\n");
			// ImportMessage is non-public and static, so it is called by reflection with the path
			// of the .eml file.
			typeof(Global).Assembly.GetType("MyOE.Adapter.MessageAdapter").GetMethod("ImportMessage", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, new object[] { eml });

			// The imported message must be the only one in the inbox.
			MessageItem message = Only<MessageItem>(GlobalRepositories.Folders.GetInbox().CreateRepository());
			Assert.True(message.IsEvent);
		}
	}
}
