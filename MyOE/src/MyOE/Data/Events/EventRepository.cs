using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using MyOE.UI.Controls;
using MyOE.Data.Importer;

namespace MyOE.Data.Events
{
	/// <summary>
	/// The events of the "events" table that meet [BeginDate, EndDate]; a recurring event is listed
	/// once per occurrence in the range (a copy of its row with the occurrence's dates), unless
	/// DoNotGenerateInstance.
	/// </summary>
	public class EventRepository : Repository, IEventRepository
	{
		DateTime _beginDate = DateTime.MinValue;
		DateTime _endDate = DateTime.MaxValue;
		bool _doNotGenerateInstance = false;

		public EventRepository()
		{
			TableName = "events";
		}

		public DateTime BeginDate
		{
			get { return _beginDate; }
			set { _beginDate = value; }
		}

		public DateTime EndDate
		{
			get { return _endDate; }
			set { _endDate = value; }
		}

		public bool DoNotGenerateInstance
		{
			get { return _doNotGenerateInstance; }
			set { _doNotGenerateInstance = value; }
		}

		public override Item CreateItemFromReader(IDataReader reader)
		{
			return new EventItem(DatabaseHelper.CreateHashFromReader(reader), this);
		}

		/// <summary>
		/// The stored event with this guid, or null.
		/// </summary>
		public IItem FromGuid(string guid)
		{
			return CreateItemFromField("eventguid", guid);
		}

		public override void SortList(ItemList list)
		{
			ItemList events = new ItemList();
			foreach (EventItem item in list)
			{
				if (item.IsRecurring && !DoNotGenerateInstance)
				{
					foreach (EventItem.Recurrence r in item.GetRecurrence())
					{
						EventItem instance = new EventItem((Hashtable)item.Properties.Clone(), this);
						instance.Properties["begindate"] = r.BeginDate;
						instance.Properties["enddate"] = r.EndDate;
						events.Add(instance);
					}
				}
				else if (item.BeginDate <= EndDate && item.EndDate >= BeginDate)
					events.Add(item);
			}
			events.Sort(new EventItemComparer());
			base.SortList(events);
		}

		static string Escape(string s)
		{
			return (s ?? "").Replace(",", "\\,").Replace("\r\n", "\\n").Replace("\n", "\\n");
		}

		static string Date(string name, DateTime d, bool wholeDay)
		{
			return name + (wholeDay ? ";VALUE=DATE:" + d.ToString("yyyyMMdd") : ":" + d.ToString("yyyyMMdd'T'HHmmss")) + "\r\n";
		}

		/// <summary>
		/// The events as vCalendar (iCalendar 2.0) text.
		/// </summary>
		public static string ToVCalendar(ItemList list)
		{
			StringBuilder sb = new StringBuilder("BEGIN:VCALENDAR\r\nVERSION:2.0\r\nPRODID:-//MyOE//EN\r\n");
			foreach (EventItem e in list)
			{
				sb.Append("BEGIN:VEVENT\r\nUID:" + e.Guid + "\r\n");
				sb.Append(Date("DTSTART", e.BeginDate, e.WholeDayEvent));
				sb.Append(Date("DTEND", e.EndDate, e.WholeDayEvent));
				sb.Append("SUMMARY:" + Escape(e.Title) + "\r\n");
				sb.Append("DESCRIPTION:" + Escape(e.Description) + "\r\n");
				sb.Append("LOCATION:" + Escape(e.Location) + "\r\n");
				if (e.IsRecurring)
					sb.Append("RRULE:" + e.RecurrencePattern + "\r\n");
				sb.Append("END:VEVENT\r\n");
			}
			return sb.Append("END:VCALENDAR\r\n").ToString();
		}

		/// <summary>
		/// The VEVENTs of the text as new events of er, not stored; the UID becomes the guid and
		/// the remote id.
		/// </summary>
		public static List<EventItem> ImportVCalendar(Stream stream, Encoding encoding, EventRepository er)
		{
			VCalendar cal = new VCalendar();
			cal.FromString(new StreamReader(stream, encoding).ReadToEnd());
			List<EventItem> events = new List<EventItem>();
			foreach (VEvent v in cal.VEventList)
			{
				EventItem item = new EventItem(er);
				item.BeginDate = v.BeginDate;
				item.EndDate = v.EndDate;
				item.Title = v.Title;
				item.Description = v.Description;
				item.Location = v.Location;
				item.RecurrencePattern = v.Recurrence;
				item.WholeDayEvent = v.Properties["WHOLEDAY"] != null;
				if (v.Guid != null)
					item.Guid = item.RemoteID = v.Guid;
				events.Add(item);
			}
			return events;
		}

		/// <summary>
		/// The events of a vCalendar file, owned by a new repository.
		/// </summary>
		public static List<EventItem> ImportVCalendar(string path)
		{
			using (Stream stream = File.OpenRead(path))
				return ImportVCalendar(stream, Encoding.UTF8, new EventRepository());
		}
	}

	/// <summary>
	/// A calendar of a Google account: its feed address and title.
	/// </summary>
	public class GoogleCalendarFeed
	{
		string _url;
		string _title;

		public string Url
		{
			get { return _url; }
			set { _url = value; }
		}

		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}
	}
}
