/*
 * Wraps one calendar event whose fields live in a property hashtable owned by a repository. Dates,
 * title, description, url and ids are direct hashtable entries. Location, whole-day, transparency,
 * deleted, updated and the two people lists live in an XMLParam that is parsed lazily from the
 * "param" entry and written back by SaveParam, which UpdateRow and the EventParam setter call. The
 * event finds its calendar by matching its Url against each EventsSourceItem's Url. It serves the
 * calendar control through Calendar.IAppointment, exports itself as iCalendar text, and expands
 * RRULE recurrences over the owning repository's date window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using MyOE.Data.Identities;
using MyOE.UI.Controls;
using MyOE.Utils;
using DDay.iCal;
using DDay.iCal.Components;
using DDay.iCal.DataTypes;

namespace MyOE.Data.Events
{
    #region EventItem
    public class EventItem : RepositoryItem, IEventItem, Calendar.IAppointment
    {
        /// <summary>
        /// Loaded once for all instances by the static constructor.
        /// </summary>
        private static Bitmap _arrowup;
        private static Bitmap _arrowright;
        private static Bitmap _arrowdown;

        /// <summary>
        /// Returns the calendar title followed by the event title
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            // Source is resolved by a scan of the calendar list on every call, so this costs one
            // lookup per call.
            return Source.Title + " - " + Title;
        }

        public virtual Color EventColor
        {
            get
            {
                return Color.Beige;
            }
        }

        /// <summary>
        /// Holds the Mail of every poster identity present when the type is first initialized;
        /// identities added later are not picked up, because the static constructor runs only once.
        /// </summary>
        private static ArrayList _ownIdentity;

        /// <summary>
        /// Runs before the first use of the type, so GlobalRepositories.Identities must be loadable
        /// at that point.
        /// </summary>
        static EventItem()
        {
            _ownIdentity = new ArrayList();
            _arrowup = MyOEData.Properties.Resources.arrowup;
            _arrowright = MyOEData.Properties.Resources.arrowright;
            _arrowdown = MyOEData.Properties.Resources.arrowdown;
            foreach (PosterIdentityItem posterIdentityItem in GlobalRepositories.Identities.Items)
            {
                _ownIdentity.Add(posterIdentityItem.Mail);
            }
        }

        /// <summary>
        /// Persisted in EventParam under "Relatedpeoples" and "sharedwithpeople"; the key spelling
        /// used by SaveParam and the loaders must stay identical or the lists come back empty.
        /// </summary>
        public ArrayList RelatedPeoples = new ArrayList();
        private ArrayList SharedWithPeoples = new ArrayList();

        /// <summary>
        /// Creates a new event: empty property table and a fresh guid.
        /// </summary>
        public EventItem(Repository parent)
            : base(new Hashtable(), parent)
        {
            RecreateGuid();
            // Reading EventParam runs its lazy loader, which parses the empty "param" entry and
            // initializes both people lists.
            if (EventParam["test"] != "")
            {
            }
        }

        /// <summary>
        /// Builds an event from a stored row; an empty hashtable is handled like a new event and
        /// gets a fresh guid.
        /// </summary>
        public EventItem(Hashtable prop, Repository parent)
            : base(prop, parent)
        {
            if (prop.Count > 0)
            {
                // Reading EventParam here has already run the lazy loader, which fills both lists;
                // a missing or non-ArrayList value becomes an empty list.
                SharedWithPeoples = EventParam.GetObject("sharedwithpeople") as ArrayList;
                if (SharedWithPeoples == null)
                {
                    SharedWithPeoples = new ArrayList();
                }
                RelatedPeoples = EventParam.GetObject("Relatedpeoples") as ArrayList;
                if (RelatedPeoples == null)
                {
                    RelatedPeoples = new ArrayList();
                }
                // Only an empty string triggers a new guid; a missing "eventguid" key reads as
                // null and is left as is.
                if (Guid == "")
                {
                    RecreateGuid();
                }
            }
            else
            {
                RecreateGuid();
                if (EventParam["test"] != "")
                {
                }
            }
        }

        public void RecreateGuid()
        {
            // The "N" format gives 32 hex digits with no hyphens.
            Guid = System.Guid.NewGuid().ToString("N");
        }

        public string ToVCalendar()
        {
            // Wraps this event in a one-item list so the repository-wide exporter can produce the
            // text.
            ItemList itemlist = new ItemList();
            itemlist.Add(this);
            return EventRepository.ToVCalendar(itemlist);
        }

        public string HtmlMailDescription
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Every value except the guid goes through XMLize before it is placed into the
                // HTML.
                sb.Append("Begin date: " + QuickHtml.HTMLParser.XMLize(BeginDate.ToString()) + "<br/>");
                sb.Append("End date: " + QuickHtml.HTMLParser.XMLize(EndDate.ToString()) + "<br/>");

                // The length line is emitted only when the end lies after the begin. Example:
                // 10:00 to 11:30 adds "Length: 01:30:00"; equal or reversed dates add nothing.
                if (Span.TotalMilliseconds > 0)
                {
                    sb.Append("Length: " + QuickHtml.HTMLParser.XMLize(Span.ToString()) + "<br/>");
                }

                sb.Append("Title: " + QuickHtml.HTMLParser.XMLize(Title) + "\r\n");

                sb.Append("Description: " + QuickHtml.HTMLParser.XMLize(Description) + "<br/>");

                sb.Append("Calendar: " + QuickHtml.HTMLParser.XMLize(Source.Title) + "<br/>");
                sb.Append("GUID: " + Guid);

                return sb.ToString();
            }
        }

        public string MailDescription
        {
            get
            {
                // Same fields as the HTML variant, unescaped and separated by CRLF; the GUID line
                // has no trailing newline.
                StringBuilder sb = new StringBuilder();
                sb.Append("Begin date: " + BeginDate.ToString() + "\r\n");
                sb.Append("End date: " + EndDate.ToString() + "\r\n");

                if (Span.TotalMilliseconds > 0)
                {
                    sb.Append("Length: " + Span.ToString() + "\r\n");
                }

                sb.Append("Title: " + Title + "\r\n");

                sb.Append("Description: " + Description + "\r\n");

                sb.Append("Calendar: " + Source.Title + "\r\n");
                sb.Append("GUID: " + Guid);

                return sb.ToString();
            }
        }

        public string Guid
        {
            get
            {
                return Properties["eventguid"] as String;
            }
            set
            {
                // Any exception from the hashtable write is swallowed, leaving the previous guid
                // in place.
                try
                {
                    Properties["eventguid"] = value;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Only two numeric values exist: OPAQUE and None alias Opaque (0), TRANSPARENT and
        /// Tentative alias Available (1). The value is stored as its integer text in EventParam.
        /// </summary>
        public enum EventTransparency
        {
            Opaque = 0,
            Available = 1,
            OPAQUE = Opaque, None = Opaque, TRANSPARENT = Available, Tentative = Available,
        }

        public EventItem.EventTransparency Transparency
        {
            get
            {
                try
                {
                    // A missing, empty or non-numeric value fails int.Parse; the catch then writes
                    // "0" back and returns Opaque, so reading can change the stored param. A
                    // number such as 5 parses and is cast without error.
                    return (EventItem.EventTransparency)(int.Parse(EventParam["transparency"]));
                }
                catch
                {
                    EventParam["transparency"] = ((int)0).ToString();
                    return EventTransparency.Opaque;
                }
            }
            set
            {
                EventParam["transparency"] = ((int)value).ToString();
            }
        }

        /// <summary>
        /// Used by Source to find the owning calendar, so changing it moves the event to another
        /// calendar.
        /// </summary>
        public String Url
        {
            get
            {
                return (String)Properties["url"];
            }
            set
            {
                Properties["url"] = value;
            }
        }

        #region EventParam
        /// <summary>
        /// Location
        /// </summary>
        public String Location
        {
            get
            {
                return EventParam["location"];
            }
            set
            {
                EventParam["location"] = value;
            }
        }

        /// <summary>
        /// Whole Day event
        /// </summary>
        public Boolean WholeDayEvent
        {
            get
            {
                // Only "1" reads as true; a missing or empty value reads as false.
                return EventParam["wholedayevent"] == "1";
            }
            set
            {
                if (value == true)
                {
                    EventParam["wholedayevent"] = "1";
                }
                else
                {
                    EventParam["wholedayevent"] = "0";
                }
            }
        }

        /// <summary>
        /// Source
        /// </summary>
        public EventsSourceItem Source
        {
            get
            {
                // The first calendar whose Url equals this event's Url wins; with no match the
                // first calendar in the list is returned.
                foreach (EventsSourceItem eventssource in GlobalRepositories.EventsSource)
                {
                    if (eventssource.Url == Url)
                    {
                        return eventssource;
                    }
                }
                return GlobalRepositories.EventsSource[0] as EventsSourceItem;
            }
            // A null value throws at value.Url; assigning a calendar with the same Url does
            // nothing.
            set
            {
                if (Url == value.Url)
                {
                    return;
                }
                // An event that already has a Url and a RemoteID is not retargeted in place. A
                // copy with a new guid and no RemoteID is added to the new calendar with " C"
                // appended to its title, and this event is marked Deleted and committed. Example:
                // "Meeting" becomes a new item "Meeting C" while the original stops being Visible.
                if (Url != null && Url != "" && RemoteID != null && RemoteID != "")
                {
                    //we create a new one and delete this one
                    EventItem cloned = Clone();
                    cloned.Url = value.Url;
                    cloned.Title += " C";
                    Owner.Add(cloned);
                    Deleted = true;
                    Commit();
                }
                else
                {
                    Url = value.Url;
                }
            }
        }

        private EventItem Clone()
        {
            // Hashtable.Clone is shallow: strings and dates are copied, and reference-type values
            // in the table are shared with this event.
            Commit();
            EventItem cloned = new EventItem((Hashtable)Properties.Clone(), Owner);
            cloned.ID = "-1";//force reinsertion
            // Clearing RemoteID makes the copy count as not yet present remotely, and the new guid
            // keeps it apart from the original.
            cloned.RemoteID = "";
            cloned.RecreateGuid();
            return cloned;
        }

        //BEGIN DATE

        /// <summary>
        /// The Begining Date
        /// </summary>
        public virtual DateTime BeginDate
        {
            get
            {
                // With no stored value each read returns the current time, so two reads can differ
                // and Span of such an event is close to zero.
                if (Properties.ContainsKey("begindate"))
                {
                    return (DateTime)Properties["begindate"];
                }
                else
                {
                    return DateTime.Now;
                }
            }
            set
            {
                // Updated is raised only on a real change. While the key is missing the comparison
                // is against the current time, so the first assignment almost always stores.
                if (BeginDate != value)
                {
                    Properties["begindate"] = value;
                    Updated = true;
                }
            }
        }

        /// <summary>
        /// The end Date
        /// </summary>
        public virtual System.DateTime EndDate
        {
            get
            {
                if (Properties.ContainsKey("enddate"))
                {
                    return (DateTime)Properties["enddate"];
                }
                else
                {
                    return DateTime.Now;
                }
            }
            set
            {
                if (EndDate != value)
                {
                    Properties["enddate"] = value;
                    Updated = true;
                }
            }
        }

        public TimeSpan Span
        {
            get
            {
                // Negative when EndDate is before BeginDate; synchronization repairs that case
                // before uploading.
                return EndDate - BeginDate;
            }
        }


        //TITLE

        /// <summary>
        /// The Title
        /// </summary>
        public string Title
        {
            get
            {
                try
                {
                    // A missing title reads as an empty string.
                    if (!Properties.ContainsKey("title")) return "";
                    return (String)Properties["title"];
                }
                catch
                {
                    throw;
                }
            }
            set
            {
                // The null check makes the first assignment store and raise Updated even when the
                // value equals "", which the getter returns for a missing title.
                if (Properties["title"] == null || Title != value)
                {
                    Properties["title"] = value;
                    Updated = true;
                }
            }
        }

        //RECURRENCE
        public string RecurrencePattern
        {
            get
            {
                // A missing key gives null; IsRecurring treats null and "" alike as non-recurring.
                if (!Properties.ContainsKey("recurrence_pattern"))
                {
                    return null;
                }
                return (String)Properties["recurrence_pattern"];
            }
            set
            {
                if (Properties["recurrence_pattern"] == null ||
                    RecurrencePattern != value)
                {
                    Properties["recurrence_pattern"] = value;
                    Updated = true;
                }
            }
        }

        /// <summary>
        /// Is this a recurring event?
        /// </summary>
        public bool IsRecurring
        {
            get
            {
                return !String.IsNullOrEmpty(RecurrencePattern);
            }
        }

        /// <summary>
        /// Get the current recurrences of this event
        /// </summary>
        /// <returns></returns>
        public List<Recurrence> GetRecurrence()
        {
            // Builds a throwaway iCalendar component starting at BeginDate, adds the RRULE parsed
            // from RecurrencePattern, and evaluates it over the owning EventRepository's
            // BeginDate..EndDate window. Each occurrence keeps this event's Span. Example: a daily
            // rule on a 9:00 to 10:00 event with a three-day window yields three 9:00 to 10:00
            // entries. The owner must be an EventRepository, or er is null and Evaluate's call
            // throws.
            List<Recurrence> arr = new List<Recurrence>();

            iCalendar iCal = new iCalendar();
            Recur ip = new Recur(RecurrencePattern);

            RecurringComponent rc = new RecurringComponent(iCal, "test");
            rc.DTStart = BeginDate;
            rc.Start = BeginDate;
            rc.AddRecurrence(ip);

            EventRepository er = Owner as EventRepository;
            List<Period> l = rc.Evaluate(er.BeginDate, er.EndDate);
            foreach (Period p in l)
            {
                Recurrence recur = new Recurrence();
                // Occurrence starts are converted to local time, and each end is computed from the
                // local start.
                recur.BeginDate = p.StartTime.Value.ToLocalTime();
                recur.EndDate = recur.BeginDate + Span;
                arr.Add(recur);
            }
            return arr;
        }

        /// <summary>
        /// Describes a Recurrence found in RRULE - recurring events
        /// </summary>
        public struct Recurrence
        {
            private DateTime _beginDate;

            public DateTime BeginDate
            {
                get { return _beginDate; }
                set { _beginDate = value; }
            }

            private DateTime _endDate;

            public DateTime EndDate
            {
                get { return _endDate; }
                set { _endDate = value; }
            }
        }

        //DESCRIPTION

        /// <summary>
        /// The description
        /// </summary>
        public String Description
        {
            get
            {
                // Reads as null when no description is stored.
                return (String)Properties["description"];
            }
            set
            {
                if (Description != value)
                {
                    Properties["description"] = value;
                    Updated = true;
                }
            }
        }

        //PARAM

        /// <summary>
        /// Rewrite the Param field
        /// </summary>
        public void SaveParam()
        {
            EventParam.SetObject("Relatedpeoples", RelatedPeoples);
            EventParam.SetObject("sharedwithpeople", SharedWithPeoples);
            Properties["param"] = EventParam.GetXMLString();
        }

        /// <summary>
        /// Discards the in-memory param and reparses the stored XML, so unsaved param changes are
        /// lost; unlike the EventParam getter, it does not reload the people lists.
        /// </summary>
        public void ReloadParam()
        {
            eventParam = new Utils.XMLParam();
            eventParam.SetXMLString((String)Properties["param"]);
        }

        /// <summary>
        /// Null until first parsed; the EventParam getter uses that to decide whether to load.
        /// </summary>
        XMLParam eventParam;

        [Browsable(false)]
        public virtual XMLParam EventParam // Used to return the values in the data node as an instance of an MyOE.Utils.XMLParam class
        {
            get
            {
                // On first access the people lists are also reloaded from the parsed XML,
                // replacing whatever the fields held.
                if (eventParam == null)
                {
                    ReloadParam();

                    //LOAD params

                    SharedWithPeoples = EventParam.GetObject("sharedwithpeople") as ArrayList;
                    if (SharedWithPeoples == null)
                    {
                        SharedWithPeoples = new ArrayList();
                    }
                    RelatedPeoples = EventParam.GetObject("Relatedpeoples") as ArrayList;
                    if (RelatedPeoples == null)
                    {
                        RelatedPeoples = new ArrayList();
                    }
                }
                return eventParam;
            }
            set
            {
                // SaveParam then writes the current people lists into the new param, overwriting
                // any lists it carried, and serializes it into "param" at once.
                eventParam = value;
                SaveParam();
            }
        }

        public override bool Visible
        {
            get
            {
                // Soft-deleted events are hidden regardless of the base setting.
                if (Deleted) return false;
                return base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }

        public bool Deleted
        {
            get
            {
                // Soft-delete flag kept in the param, so it reaches the database only when the
                // param is saved; only "1" reads as true.
                return EventParam["deleted"] == "1";
            }
            set
            {
                if (value == true)
                {
                    EventParam["deleted"] = "1";
                }
                else
                {
                    EventParam["deleted"] = "0";
                }
            }
        }

        public bool Updated
        {
            get
            {
                // Dirty flag raised by the date, title, recurrence and description setters; only
                // "1" reads as true.
                return EventParam["updated"] == "1";
            }
            set
            {

                if (value == true)
                {
                    EventParam["updated"] = "1";
                }
                else
                {
                    EventParam["updated"] = "0";
                }
            }
        }

        /// <summary>
        /// Only used when synchronizing with the premote properties
        /// </summary>
        public string RemoteID
        {
            get
            {
                // Missing maps to "" and reads are trimmed while writes are not. An empty value
                // means the event has no remote copy, which the Source setter and synchronization
                // rely on.
                if (Properties["remote_guid"] == null) return "";
                return ((String)Properties["remote_guid"]).Trim();
            }
            set
            {
                Properties["remote_guid"] = value;
            }
        }
        #endregion

        //
        // SAVING STATUS

        public override void UpdateRow(System.Data.DataRow row)
        {
            // Save the params
            SaveParam();

            // SaveParam runs first so the row receives the current param XML.
            base.UpdateRow(row);
        }

        /// <summary>
        /// Time contained?
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public bool Contain(DateTime time)
        {
            // Both ends are inclusive. Example: for 9:00 to 10:00, 10:00 is contained and 10:00:01
            // is not.
            if (time < BeginDate)
                return false;
            if (time > EndDate)
                return false;
            return true;
        }

        #region Calendar.IAppointment Members

        /// <summary>
        /// Explicit implementation used by the calendar control; reads map straight to BeginDate.
        /// </summary>
        DateTime Calendar.IAppointment.StartTime
        {
            get
            {
                return BeginDate;
            }
            // Updated is set when the date changes. UpdateDB only marks the item dirty, so the
            // repository's next commit writes the new date.
            set
            {
                if (BeginDate != value)
                {
                    Updated = true;
                }
                // UpdateDB is called before the new value is assigned, whether or not the date
                // changed.
                UpdateDB();//important
                BeginDate = value;
            }
        }

        bool Calendar.IAppointment.ShowAsAvailable
        {
            get
            {
                // True only for stored value 1, which covers Available and its aliases TRANSPARENT
                // and Tentative.
                return Transparency == EventTransparency.Available;
            }
        }

        DateTime Calendar.IAppointment.EndTime
        {
            get
            {
                return EndDate;
            }
            set
            {
                if (EndDate != value)
                {
                    Updated = true;
                }
                UpdateDB();//important
                EndDate = value;
            }
        }

        Color Calendar.IAppointment.Color
        {
            get
            {
                return Color.White;
            }
        }

        string Calendar.IAppointment.Title
        {
            get
            {
                // Soft-deleted events get a suffix, e.g. "Lunch[del]".
                return Title + (Deleted ? "[del]" : "");
            }
        }

        bool Calendar.IAppointment.Locked
        {
            get
            {
                return false;
            }
        }

        Color Calendar.IAppointment.BorderColor
        {
            get
            {
                // Each read resolves Source, so the border follows the calendar's current color.
                return Source.CalendarColor;
            }
        }

        public string DisplayTitle
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        bool Calendar.IAppointment.Visible
        {
            // Returns true regardless of Deleted, unlike the Visible override above.
            get
            {
                return true;
            }
        }

        Image Calendar.IAppointment.Icon
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        Calendar.IAppointment Calendar.IAppointment.OriginalEvent
        {
            get
            {
                // There is no separate occurrence object; the event is its own original.
                return this;
            }
        }

        #endregion

        #region IEventItem Members

        public Image Icon
        {
            get { return null; }
        }

        #endregion
    }
    #endregion
}
