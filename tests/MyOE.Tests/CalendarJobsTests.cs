using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MyOE.Adapter;
using MyOE.Data.Contacts;
using MyOE.Data.Events;
using MyOE.UI.Controls;
using MyOE.UI.Progress;
using Xunit;

namespace MyOE.Tests
{
    /// <summary>
    /// Shares the serial "Database" collection with the other database tests, so no two of them
    /// touch the one process-wide database at once.
    /// </summary>
    [Collection("Database")]
    public class CalendarJobsTests
    {
        public CalendarJobsTests()
        {
            DatabaseTests.NewDatabase();
        }

        /// <summary>
        /// Binding to port 0 makes the system pick an unused port. The port is read back and
        /// released, so the caller can listen on it.
        /// </summary>
        static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Loads the events between begin and end into a new EventRepository with CreateListFromDB
        /// and returns them as EventItem.
        /// </summary>
        static List<EventItem> Listed(DateTime begin, DateTime end)
        {
            EventRepository er = new EventRepository();
            er.BeginDate = begin;
            er.EndDate = end;
            er.CreateListFromDB();
            return er.Items.Cast<EventItem>().ToList();
        }

        /// <summary>
        /// The source is built on an empty property table and is not added to any repository here.
        /// IsRemote is what makes the sync fetch it from its URL.
        /// </summary>
        static EventsSourceItem Source(string url)
        {
            EventsSourceItem s = new EventsSourceItem(new Hashtable(), GlobalRepositories.EventsSource);
            s.Title = "Remote";
            s.Url = url;
            s.IsRemote = true;
            return s;
        }

        [Fact]
        public void MergedContactTakesTheOthersAddressAndNameAndTheOtherGoes()
        {
            ContactRepository contacts = GlobalRepositories.Contacts;
            ContactItem kept = new ContactItem(new Hashtable(), contacts);
            kept.Email = new[] { "kept@example.org" };
            contacts.Add(kept);
            ContactItem other = new ContactItem(new Hashtable(), contacts);
            other.Name = "Other";
            other.Email = new[] { "other@example.org" };
            contacts.Add(other);
            contacts.CreateListFromDB();

            ItemList selection = new ItemList();
            selection.Add(ContactItem.FromString(kept.ID));
            selection.Add(ContactItem.FromString(other.ID));
            // MergeContacts is non-public and static, so it is reached by reflection. The
            // selection holds both contacts, reloaded by ID, with the kept one first.
            typeof(Global).Assembly.GetType("MyOE.UI.Contacts.ContactAdapter")
                .GetMethod("MergeContacts", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { selection });

            contacts.CreateListFromDB();
            ContactItem merged = ContactItem.FromMail("other@example.org");
            // The contact found by the other's address must be the kept one, under its own ID. Its
            // address list keeps its own address first. It had no Name, so it takes "Other". The
            // other contact's row must be gone.
            Assert.Equal(kept.ID, merged.ID);
            Assert.Equal(new[] { "kept@example.org", "other@example.org" }, merged.Email);
            Assert.Equal("Other", merged.Name);
            Assert.Null(ContactItem.FromString(other.ID));
        }

        [Fact]
        public void EventCreatedInTheEventDialogIsListedInItsWeek()
        {
            using (System.Windows.Forms.Timer t = new System.Windows.Forms.Timer())
            {
                // The timer checks the open forms every 200 ms. It runs while the dialog opened by
                // CreateNewEventGui is showing.
                t.Interval = 200;
                t.Tick += delegate
                {
                    foreach (Form f in Application.OpenForms)
                        if (f is MyOE.Data.Events.Dialog.EventEditDialog)
                        {
                            // The timer stops first, so a later tick cannot act on the same dialog
                            // again while it is closing.
                            t.Stop();
                            Control[] title = f.Controls.Find("txtEventTitle", true);
                            title[0].Text = "Planning";
                            ((Button)f.Controls.Find("btnOk", true)[0]).PerformClick();
                            f.Close();
                            return;
                        }
                };
                t.Start();
                CalendarAdapter.CreateNewEventGui();
            }

            // Start of the current week, counted from Sunday, because DayOfWeek is 0 for Sunday.
            // On a Wednesday (3) it goes back three days.
            DateTime week = DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek);
            // Exactly one event in this week and none in the next shows that the dialog saved one
            // event, dated today.
            EventItem e = Assert.Single(Listed(week, week.AddDays(7)));
            Assert.Equal("Planning", e.Title);
            Assert.Equal(DateTime.Today, e.BeginDate.Date);
            Assert.Empty(Listed(week.AddDays(7), week.AddDays(14)));
        }

        [Fact]
        public void ICalendarOverHttpIsPulledOnceAndARemovedEventGoes()
        {
            // The server thread reads this variable on every request. Assigning new text before a
            // pull therefore changes what that sync downloads.
            string ics = "";
            HttpListener http = new HttpListener();
            string url = "http://127.0.0.1:" + FreePort() + "/cal.ics";
            // The listener prefix is the URL without the file name, so it ends in the "/" that
            // HttpListener requires.
            http.Prefixes.Add(url.Replace("cal.ics", ""));
            http.Start();
            // The loop serves one request after another. Once the finally block closes the
            // listener, GetContext throws, and the empty catch lets the thread end.
            new Thread(delegate()
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext c = http.GetContext();
                        byte[] b = Encoding.UTF8.GetBytes(ics);
                        c.Response.OutputStream.Write(b, 0, b.Length);
                        c.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            try
            {
                // Each event uses its uid as both UID and SUMMARY, so the listed titles name the
                // UIDs. All events fall on the one day that pull lists.
                Func<string, string> vevent = uid => "BEGIN:VEVENT\r\nUID:" + uid + "\r\nSUMMARY:" + uid + "\r\nDTSTART:20300405T090000\r\nDTEND:20300405T100000\r\nEND:VEVENT\r\n";
                EventsSourceItem source = Source(url);
                Func<string[]> pull = delegate
                {
                    new EventsSourceRepository().SynchronizeEventSource(source, new ProgressLine());
                    // Titles are sorted, so the order in which the events were stored does not
                    // matter.
                    return Listed(new DateTime(2030, 4, 5), new DateTime(2030, 4, 6)).Select(x => x.Title).OrderBy(x => x).ToArray();
                };

                ics = "BEGIN:VCALENDAR\r\n" + vevent("a") + vevent("b") + "END:VCALENDAR\r\n";
                Assert.Equal(new[] { "a", "b" }, pull());
                // Pulling the same feed a second time must still give a and b once each, with no
                // duplicates.
                Assert.Equal(new[] { "a", "b" }, pull());
                ics = "BEGIN:VCALENDAR\r\n" + vevent("b") + "END:VCALENDAR\r\n";
                // With a dropped from the feed, the next pull must remove it from the database and
                // keep b.
                Assert.Equal(new[] { "b" }, pull());
            }
            finally
            {
                http.Close();
            }
        }

        [Fact]
        public void GoogleCalendarSyncTakesTheRemoteEventAndSendsTheLocalOne()
        {
            int port = FreePort();
            using (GoogleCalendarStandIn.CalendarServer server = new GoogleCalendarStandIn.CalendarServer(port))
            {
                DateTime day = DateTime.Today.AddDays(3);
                server.Add("Remote", day.AddHours(10), day.AddHours(11), "Room");
                GlobalRepositories.Parameter["google.clientlogin"] = "http://127.0.0.1:" + port + "/accounts/ClientLogin";
                EventsSourceItem source = Source("http://127.0.0.1:" + port + "/www.google.com/calendar/feeds/default/private/full");
                source.AllowPublish = true;
                source.Username = "me";
                source.Password = "pw";

                EventRepository er = new EventRepository();
                EventItem local = new EventItem(er);
                local.Title = "Local";
                local.BeginDate = day.AddHours(14);
                local.EndDate = day.AddHours(15);
                // Local carries the source's URL, so it belongs to this calendar when the sync
                // runs.
                local.Url = source.Url;
                er.Add(local);

                new EventsSourceRepository().SynchronizeEventSource(source, new ProgressLine());

                // The one "Remote" event of that day must arrive with its location and exact start
                // time.
                EventItem remote = Assert.Single(Listed(day, day.AddDays(1)), x => x.Title == "Remote");
                Assert.Equal("Room", remote.Location);
                Assert.Equal(day.AddHours(10), remote.BeginDate);
                Assert.Contains(server.Events.Values, x => x.Elements().First(e => e.Name.LocalName == "title").Value == "Local");
            }
        }

        [Fact]
        public void UpdateWithOnlyLocalCalendarsEndsItsTask()
        {
            EventsSourceRepository sources = new EventsSourceRepository();
            sources.CreateListFromDB();
            // The sources are made local only in memory, in this same repository, and that
            // repository is what gets updated.
            foreach (EventsSourceItem s in sources.Items)
                s.IsRemote = false;
            ProgressLine line = new ProgressLine();
            bool ended = false;
            line.AllTaskFinished += delegate { ended = true; };
            // Even with no remote source to fetch, the update must raise AllTaskFinished, so the
            // progress line's task ends.
            sources.UpdateFromServer(MyOE.Data.Repository.UpdateType.Full, line);
            Assert.True(ended);
        }
    }
}
