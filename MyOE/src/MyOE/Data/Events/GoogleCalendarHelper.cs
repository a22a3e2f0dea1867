/*
 * Static helpers around the Google Data Calendar client. They build an authenticated
 * CalendarService, fetch one event entry by its id URI, and list a user's calendar feeds. Calendar
 * synchronization creates the service first and then uses it for FindEvent, Insert, Update and
 * Delete.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Google.GData.Calendar;
using Google.GData.Client;
using Google.GData.Extensions;
using MyOE.Net.Proxy;

namespace MyOE.Data.Events
{
    public class GoogleCalendarHelper
    {
        public static CalendarService CreateService(string username, string password)
        {
            CalendarService ret = new CalendarService("MyOE.NET www.projects.example/myoe");

            ret.Credentials = new GDataCredentials(username, password);
            // The cast expects the default GAuth request factory; retries are set to 5.
            GDataGAuthRequestFactory gauthRequest = ret.RequestFactory as GDataGAuthRequestFactory;
            gauthRequest.NumberOfRetries = 5;
            // A stand-in service (e.g. on 127.0.0.1) is signed in to at this address and reached over plain http.
            string clientLogin = GlobalRepositories.Parameter["google.clientlogin"];
            // An empty or missing parameter leaves the library's default handler and SSL setting.
            if (!string.IsNullOrEmpty(clientLogin))
            {
                gauthRequest.Handler = clientLogin;
                gauthRequest.UseSSL = false;
            }
            string proxyDetail = AutoProxy.GetProxyForUrl("http://www.google.com/calendar/feeds/");
            if (!string.IsNullOrEmpty(proxyDetail))
            {
                System.Net.WebProxy myProxy = new WebProxy(new Uri("http://" + proxyDetail));
                myProxy.UseDefaultCredentials = true;
                gauthRequest.Proxy = myProxy;
            }


            return ret;
        }

        /// <summary>
        /// The url is the entry's id URI, which synchronization stores as RemoteID. The result is
        /// null when the feed is empty; otherwise it is the first entry.
        /// </summary>
        public static EventEntry FindEvent(CalendarService s, string url)
        {
            EventQuery query = new EventQuery();
            query.Uri = new Uri(url);
            EventFeed calFeed = s.Query(query);

            if (calFeed.Entries.Count == 0)
            {
                return null;
            }

            return calFeed.Entries[0] as EventEntry;
        }

        public static List<GoogleCalendarFeed> ListFeedUrl(CalendarService s, string user)
        {
            FeedQuery query = new FeedQuery();
            // Lists the user's calendars; each result takes the first link and the title of an
            // entry.
            query.Uri = new Uri("http://www.google.com/calendar/feeds/" + user);
            AtomFeed calFeed = s.Query(query);

            List<GoogleCalendarFeed> ret = new List<GoogleCalendarFeed>();

            foreach (AtomEntry entry in calFeed.Entries)
            {
                GoogleCalendarFeed feed = new GoogleCalendarFeed();
                feed.Url = entry.Links[0].AbsoluteUri;
                feed.Title = entry.Title.Text;
                ret.Add(feed);
            }

            return ret;
        }
    }
}
