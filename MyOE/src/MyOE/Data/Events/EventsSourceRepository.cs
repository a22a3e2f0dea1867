/*
 * Repository for the "eventssources" table that builds EventsSourceItem objects from rows and
 * sorts them with EventsSourceItemComparer. It picks and normalizes the default calendar.
 * UpdateFromServer counts the remote calendars and starts SynchronizeEventSource asynchronously
 * for each one, each with its own progress subtask. A synchronization imports the calendar's
 * WebDav feed. For a publishable Google calendar it then pushes the additions, updates and
 * deletions listed in the import result to the Google Calendar service.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MyOE.UI.Controls;
using MyOE.Utils;
using MyOE.Net.Proxy;

namespace MyOE.Data.Events
{
    public class EventsSourceRepository : Repository
    {
        public EventsSourceRepository()
        {
            TableName = "eventssources";
        }

        public override void SortList(ItemList list)
        {
            // The comparer sort runs before the base class handling.
            list.Sort(new EventsSourceItemComparer());
            base.SortList(list);
        }

        public override Item CreateItemFromReader(IDataReader reader)
        {
            return new EventsSourceItem(
                DatabaseHelper.CreateHashFromReader(reader), this);
        }


        public override bool SupportSynchronization()
        {
            return true;
        }


        public EventsSourceItem DefaultEventsSource
        {
            // Reading has side effects: the list is loaded if needed and the first calendar
            // flagged default keeps the flag, while every other calendar has it cleared. With none
            // flagged, the first item is promoted. Example: A and B both flagged leaves A as
            // default. The result is null only for an empty list. The flags change in Param and
            // are persisted on the next UpdateRow.
            get
            {
                if (Items == null)
                {
                    CreateListFromDB();
                }
                EventsSourceItem defaultsource = null;
                foreach (EventsSourceItem eventssource in Items)
                {
                    if (eventssource.IsDefault && defaultsource == null)
                    {
                        defaultsource = eventssource;
                    }
                    else
                    {
                        eventssource.IsDefault = false;
                    }
                }
                if (defaultsource == null && Items.Count > 0)
                {
                    defaultsource = Items[0] as EventsSourceItem;
                    defaultsource.IsDefault = true;
                }
                return defaultsource;
            }
        }

        public override List<Column> GetColumns(ListCtrl ctrl)
        {

            List<Column> ret = new List<Column>();


            // One master column bound to the "title" property.
            Column column = new FullColumn("title", "title", "title", 100);
            column.IsMaster = true;

            ret.Add(column);
            return ret;
        }

        /// <summary>
        /// Lets SynchronizeEventSource be started with BeginInvoke from UpdateFromServer.
        /// </summary>
        private delegate void SynchronizeEventSourceDelegate(EventsSourceItem item, IProgressNotification notification);

        /// <summary>
        /// Reports three steps: import, service creation and the publishing loops. Every path,
        /// including the early return for an empty Url, ends in TaskTerminated. Errors outside the
        /// per-event handlers are reported with their full text.
        /// </summary>
        public void SynchronizeEventSource(EventsSourceItem item, IProgressNotification notification)
        {
            try
            {
                notification.Maximum = 3;
                notification.StatusText = item.Title;
                if (String.IsNullOrEmpty(item.Url))
                {
                    return;
                }
                notification.CurrentValue += 1;
                Plugins.SynchronizationResult synchresult = WebDavEventHelper.ImportWebDav(item.Url, item.Username, item.Password);
                notification.CurrentValue += 1;
                // Only calendars that allow publishing and whose Url contains the Google host are
                // written back; other calendars are only imported.
                if (item.AllowPublish && item.Url.Contains("www.google.com"))
                {
                    Google.GData.Calendar.CalendarService s = GoogleCalendarHelper.CreateService(item.Username, item.Password);
                    notification.CurrentValue += 1;
                    foreach (EventItem reserv in synchresult.ToAddRemotelyEvents)
                    {
                        //create
                        try
                        {
                            Google.GData.Calendar.EventEntry eventEntry = new Google.GData.Calendar.EventEntry();
                            eventEntry.Title.Text = reserv.Title;
                            eventEntry.Content.Type = "text/html";
                            eventEntry.Content.Content = reserv.Description;

                            Google.GData.Extensions.When eventTime = new Google.GData.Extensions.When();
                            // A reversed range is repaired before upload: +1 day for whole-day
                            // events, +1 hour otherwise. Example: begin 9:00 and end 8:00 becomes
                            // 9:00 to 10:00. The EndDate setter also raises Updated.
                            if (reserv.EndDate < reserv.BeginDate)
                            {
                                if (reserv.WholeDayEvent)
                                {
                                    reserv.EndDate = reserv.BeginDate.AddDays(1);
                                }
                                else
                                {
                                    reserv.EndDate = reserv.BeginDate.AddHours(1);
                                }
                            }
                            if (reserv.Transparency == EventItem.EventTransparency.Available)
                            {
                                eventEntry.EventTransparency = Google.GData.Calendar.EventEntry.Transparency.TRANSPARENT;
                            }
                            else
                            {
                                eventEntry.EventTransparency = Google.GData.Calendar.EventEntry.Transparency.OPAQUE;
                            }
                            Google.GData.Extensions.Where eventLocation = new Google.GData.Extensions.Where();
                            eventLocation.ValueString = reserv.Location;
                            eventEntry.Locations.Clear();
                            eventEntry.Locations.Add(eventLocation);

                            eventTime.AllDay = reserv.WholeDayEvent;
                            eventTime.StartTime = reserv.BeginDate;
                            eventTime.EndTime = reserv.EndDate;
                            eventEntry.Times.Add(eventTime);
                            // The entry is inserted into the feed at the calendar's Url. The
                            // returned id URI becomes both RemoteID and Guid, so later updates and
                            // deletions find the entry through FindEvent.
                            Google.GData.Calendar.EventEntry insertedEntry = s.Insert(new Uri(item.Url), eventEntry) as Google.GData.Calendar.EventEntry;

                            reserv.RemoteID = insertedEntry.Id.Uri.Content;
                            reserv.Guid = insertedEntry.Id.Uri.Content;
                            // Keeps only the last 255 characters; a 300-character id keeps
                            // characters 45 to 299.
                            if (reserv.Guid.Length > 255)
                            {
                                reserv.Guid = reserv.Guid.Substring(reserv.Guid.Length - 255);
                            }
                            reserv.Commit();
                        }
                        catch (Exception ex)
                        {
                            // A failure is reported for that event and the loop continues with the
                            // next one.
                            notification.ReportError("Exception when adding event " + ex.Message, null);
                        }
                    }
                    foreach (EventItem reserv in synchresult.ToUpdateRemotelyEvents)
                    {
                        //update
                        try
                        {
                            // FindEvent returns null when nothing matches; the next property
                            // access then throws, and the catch reports it.
                            Google.GData.Calendar.EventEntry eventEntry = GoogleCalendarHelper.FindEvent(s, reserv.RemoteID);

                            eventEntry.Title.Text = reserv.Title;
                            eventEntry.Content.Content = reserv.Description;
                            eventEntry.Content.Type = "text/html";

                            Google.GData.Extensions.Where eventLocation = new Google.GData.Extensions.Where();
                            eventLocation.ValueString = reserv.Location;
                            eventEntry.Locations.Clear();
                            eventEntry.Locations.Add(eventLocation);

                            Google.GData.Extensions.When eventTime = new Google.GData.Extensions.When();
                            eventTime.StartTime = reserv.BeginDate;
                            eventTime.EndTime = reserv.EndDate;
                            eventTime.AllDay = reserv.WholeDayEvent;
                            if (reserv.Transparency == EventItem.EventTransparency.Available)
                            {
                                eventEntry.EventTransparency = Google.GData.Calendar.EventEntry.Transparency.TRANSPARENT;
                            }
                            else
                            {
                                eventEntry.EventTransparency = Google.GData.Calendar.EventEntry.Transparency.OPAQUE;
                            }
                            // Existing times are cleared so the entry carries exactly one time
                            // range.
                            eventEntry.Times.Clear();
                            eventEntry.Times.Add(eventTime);

                            s.Update(eventEntry);
                        }
                        catch (Exception ex)
                        {
                            notification.ReportError("Exception when updating remote event " + ex.Message, null);
                        }
                    }
                    foreach (EventItem reserv in synchresult.ToRemoveRemotelyAndLocallyEvents)
                    {
                        //delete the remote entry
                        Google.GData.Calendar.EventEntry toDel = GoogleCalendarHelper.FindEvent(s, reserv.RemoteID);
                        s.Delete(toDel);

                        // The local row is removed only after the remote delete returned.
                        reserv.Owner.DeleteItemFromDB(reserv);
                    }
                }
            }
            catch (Exception ex)
            {
                notification.ReportError(ex.ToString(), null);
            }
            finally
            {
                notification.TaskTerminated();
            }
        }

        public override void UpdateFromServer(UpdateType updatetype,
            MyOE.Utils.IProgressNotification notification)
        {
            // The list is also reloaded when it is empty, not only when it is null.
            if (Items == null || Items.Count == 0)
            {
                CreateListFromDB();
            }
            int remoteCount = 0;
            foreach (EventsSourceItem item in Items)
            {
                if (item.IsRemote)
                {
                    remoteCount++;
                }
            }
            try
            {
                // Progress counts one step per remote calendar; with none, 1 of 1 shows the task
                // complete.
                notification.Maximum = remoteCount;
                if (remoteCount == 0)
                {
                    notification.Maximum = 1;
                    notification.CurrentValue = 1;
                }
                SynchronizeEventSourceDelegate del = new SynchronizeEventSourceDelegate(SynchronizeEventSource);

                notification.ShowSubTask = false;// no need for subtasks
                foreach (EventsSourceItem item in Items)
                {
                    if (item.IsRemote)
                    {
                        IProgressNotification subNotification =
                            notification.CreateSubTask(item.Title);
                        // Runs on a thread-pool thread. This method returns without waiting, so
                        // several calendars can synchronize at once and each ends its own subtask.
                        del.BeginInvoke(item, subNotification, null, null);
                    }
                }
            }
            finally
            {
                // With no remote calendars no subtask would ever end the task, so it is ended here.
                if (remoteCount == 0)
                {
                    notification.TaskTerminated();
                }
            }
        }
    }
}
