using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

using MyOE.Utils;
using MyOE.UI.Controls;
using MyOE.Plugins;
using MyOE.Data.RSS;
using MyOE.Data.Messages;
using MyOE.Data.Archiving;
using MyOE.Data.Messages.Categories;

using MyOE.Data.Importer;

namespace MyOE.Data.Events
{
	class WebDavEventHelper
	{

		public static void PublishToWebDav(string content, string url, string login, string password)
		{
			// Only addresses beginning with ftp are uploaded; webdav ones get a message box, and
			// any other scheme is ignored with no notice.
			if (url.StartsWith("ftp"))
			{
				FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create(url);
				ftpRequest.Method = "STOR";
				ftpRequest.Credentials = new NetworkCredential(login, password);

				// The content is written and the request stream closed before GetResponse, which
				// completes the STOR upload.
				Stream stm = ftpRequest.GetRequestStream();

				StreamWriter sw = new StreamWriter(stm);
				sw.Write(content);
				sw.Flush();
				sw.Close();
				stm.Close();

				FtpWebResponse ftpresponse = (FtpWebResponse)ftpRequest.GetResponse();

				ftpresponse.Close();
			}
			else if (url.StartsWith("webdav"))
			{
				MessageBox.Show("not yet support, mail support@mailhost.example if you want it!");
			}
		}

		/// <summary>
		/// Reads events from a GData calendar feed from 28 days before now to six months ahead,
		/// following NextChunk links page by page until none is left.
		/// </summary>
		public static SynchronizationResult ImportGoogleCalendar(string url, string user, string pass)
		{
			ItemList remote_eventlist = new ItemList();
			Google.GData.Calendar.CalendarService service = GoogleCalendarHelper.CreateService(user, pass);

			//Query an official Google Calendar (can also be a private Google Calendar)
			Google.GData.Calendar.EventQuery myQuery = new Google.GData.Calendar.EventQuery();
			myQuery.Uri =new Uri(url);
			myQuery.StartTime = DateTime.Now.AddDays(-28);
			myQuery.EndTime = DateTime.Now.AddMonths(6);
			Google.GData.Calendar.EventFeed calFeed = service.Query(myQuery);

			using (EventRepository er = new EventRepository())
      {
        // fetch all results
        while (calFeed != null && calFeed.Entries.Count > 0)
        {
          // Iterate through all of the events returned
          foreach (Google.GData.Calendar.EventEntry entry in calFeed.Entries)
          {
            EventItem item = new EventItem(er);
            // Entries without any time are skipped entirely.
            if (entry.Times.Count > 0)
            {
              // Recurring entries take their dates and pattern from the parsed recurrence text;
              // single entries use the first time slot, converting timed ones to local time and
              // leaving all-day dates unchanged.
              if (entry.Recurrence != null)
              {
                VEvent vevent = VEvent.FromString(entry.Recurrence.Value);
                item.BeginDate = vevent.BeginDate;
                item.EndDate = vevent.EndDate;
                item.RecurrencePattern = vevent.Recurrence;
              }
              else
              {
                if (entry.Times[0].AllDay)
                {
                  item.BeginDate = entry.Times[0].StartTime;
                  item.EndDate = entry.Times[0].EndTime;
                }
                else
                {
                  item.BeginDate = entry.Times[0].StartTime.ToLocalTime();
                  item.EndDate = entry.Times[0].EndTime.ToLocalTime();
                }
              }

              item.WholeDayEvent = entry.Times[0].AllDay;
              item.Transparency = (entry.EventTransparency.Value == "http://schemas.google.com/g/2005#event.transparent") ? EventItem.EventTransparency.TRANSPARENT : EventItem.EventTransparency.OPAQUE;
              item.Title = entry.Title.Text;
              item.Description = entry.Content.Content;
              item.Guid = entry.Id.Uri.Content;
              // Keeps the last 255 characters, so a 300-character id drops its first 45; the id
              // also becomes RemoteID, the key SynchronizeEvent matches on.
              if (item.Guid.Length > 255)
              {
                item.Guid = item.Guid.Substring(item.Guid.Length - 255);
              }
              item.RemoteID = item.Guid;
              item.Location = entry.Locations[0].ValueString;
              // Tagging with the feed address lets the sync limit its local comparison to events
              // from this feed.
              item.Url = url;

              remote_eventlist.Add(item);
            }
          }

          if (calFeed.NextChunk != null)
          {
            myQuery.Uri =new Uri( calFeed.NextChunk);
            calFeed = service.Query(myQuery);
          }
          else
            calFeed = null;

        }
      }
			MyOESynchronization sh = new MyOESynchronization();
			return sh.SynchronizeEvent(remote_eventlist, DateTime.MinValue, DateTime.MaxValue, url);
		}

		public static SynchronizationResult ImportWebDav(string url, string user, string pass)
		{
			string original_url = url;

			if (url.StartsWith("webdav://"))
			{
				url = url.Replace("webdav://", "http://");			
			}
			if (url.StartsWith("webcal://"))
			{
				url = url.Replace("webcal://", "http://");
			}
			// Google calendars are read through the GData API
			if (url.Contains("www.google.com"))
			{
				return ImportGoogleCalendar(url, user, pass);
			}

			// Request the webdav resources
			using (WebClient client = new WebClient())
      {
        client.Encoding = System.Text.Encoding.ASCII;
        // Credentials are attached only when a user name is given.
        if (user != null && user != "")
          client.Credentials = new NetworkCredential(user, pass);

        using (EventRepository er = new EventRepository())
        {
          using (Stream stream = client.OpenRead(url))
          {
            client.Encoding = System.Text.Encoding.UTF8;
            List<EventItem> events = EventRepository.ImportVCalendar(stream, client.Encoding, er);

            ItemList remote_eventlist = new ItemList();
            foreach (EventItem i in events)
            {
              i.Url = original_url;
              remote_eventlist.Add(i);
            }
            MyOESynchronization sh = new MyOESynchronization();
            return sh.SynchronizeEvent(remote_eventlist, DateTime.MinValue, DateTime.MaxValue, original_url);
          }
        }
      }
		}
	}
}
