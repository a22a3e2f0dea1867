/*
 * Static helpers that connect the calendar UI to the event data layer. They open dialogs to create
 * or edit events and event sources, then commit, add or reload through each item's owning
 * repository. They also turn a free-text line into an event, delete a list of appointments, and
 * print or preview a calendar view. Printing goes through the nested CalendarPrinter, which lays
 * out one page from the view's date range and drawing code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Drawing;

using MyOE.Data.Events;
using MyOE.UI.Controls;

namespace MyOE.Adapter
{
    public static class CalendarAdapter
    {
        /// <summary>
        /// The dialog edits the caller's own object, since newSource is the same reference. Changes
        /// are committed only when the user confirms with OK.
        /// </summary>
        public static void EditEventSourceItem(EventsSourceItem source)
        {
            MyOE.Dialog.AddEditEventsSourceDlg dlg = new MyOE.Dialog.AddEditEventsSourceDlg();
            MyOE.UI.MainWindow.Instance.AddOwnedForm(dlg);
            EventsSourceItem newSource = source;
            dlg.SetEventsSourceItem(newSource);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                dlg.UpdateEventsSourceItem(newSource);
                newSource.Commit();
            }
        }

        /// <summary>
        /// The new event starts and ends today in a fresh repository. Storing it is left to
        /// EditEvent once the dialog is confirmed.
        /// </summary>
        public static void CreateNewEventGui()
        {
            EventItem item = new EventItem(new EventRepository());
            item.BeginDate = DateTime.Today;
            item.EndDate = DateTime.Today;

            EditEvent(item);
        }

        /// <summary>
        /// Returns true only when the dialog ends with OK. An ID of "-1" marks an event that has no
        /// stored record yet, so it is added to its owner; any other ID is committed as an update.
        /// </summary>
        static internal bool EditEvent(EventItem evt)
        {
            Data.Events.Dialog.EventEditDialog dlg = new Data.Events.Dialog.EventEditDialog();
            dlg.CurrentItem = evt;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                if (evt.ID == "-1")
                    ((MyOE.Data.RepositoryItem)evt).Owner.Add(evt);
                else
                    evt.Commit();
                return true;
            }
            return false;
        }

        /// <summary>
        /// With bPreview the document goes to a preview dialog owned by the main window; otherwise
        /// PrintDocument.Print sends it straight to the printer from its default settings, with no
        /// print dialog.
        /// </summary>
        public static void PrintCalendar(Calendar.ICalendarView ctl, bool bPreview)
        {
            CalendarPrinter printer = new CalendarPrinter(ctl);
            PrintDocument document = printer.GetDocument();

            if (bPreview)
            {
                PrintPreviewDialog preview = new PrintPreviewDialog();
                preview.Document = document;
                preview.ShowDialog(MyOE.UI.MainWindow.Instance);
            }
            else
            {
                document.Print();
            }
        }

        /// <summary>
        /// Holds the view to be printed and answers the PrintDocument events with one page drawn
        /// from that view.
        /// </summary>
        private class CalendarPrinter
        {
            private Calendar.ICalendarView ctl;

            public CalendarPrinter(Calendar.ICalendarView ctl)
            {
                this.ctl = ctl;
            }

            /// <summary>
            /// Each call builds a new PrintDocument wired to this printer's handlers, so all pages
            /// come from the same view.
            /// </summary>
            public PrintDocument GetDocument()
            {
                PrintDocument document = new PrintDocument();
                document.BeginPrint += new PrintEventHandler(Document_BeginPrint);
                document.EndPrint += new PrintEventHandler(Document_EndPrint);
                document.PrintPage += new PrintPageEventHandler(Document_PrintPage);
                return document;
            }

            /// <summary>
            /// Keeps a 50 unit margin on each side, then reserves 50 units for the title. For
            /// example, a 850x1100 page gives a 750x1000 area, and the calendar gets 750x950
            /// starting 100 units down. The transform moves the origin, so ctl.Draw receives the
            /// area from (0, 0), as the views draw from their own origin.
            /// </summary>
            private void Document_PrintPage(object sender, PrintPageEventArgs e)
            {
                // Mono's printer graphics places text in points whatever the page unit, so there the
                // page is drawn in points scaled to hundredths of an inch, where text and shapes meet.
                if (Type.GetType("Mono.Runtime") != null && !((PrintDocument)sender).PrintController.IsPreview)
                {
                    e.Graphics.PageUnit = GraphicsUnit.Point;
                    e.Graphics.ScaleTransform(0.72f, 0.72f);
                }
                Rectangle bounds = e.PageBounds;
                bounds.Inflate(-50, -50);

                // This Font constructor measures the size in points, so the title is 25 points
                // high; the 50 units reserved below it are meant to hold one line of it.
                Font titleFont = new Font(FontFamily.GenericSerif, 25);
                // The "d" format gives each date in the current culture's short date form.
                e.Graphics.DrawString("Calendar from " + ctl.StartDate.ToString("d") + " to " + ctl.EndDate.ToString("d"), titleFont, Brushes.Black, new Point(bounds.X, bounds.Y));
                bounds.Y += 50;
                bounds.Height -= 50;
                e.Graphics.TranslateTransform(bounds.X, bounds.Y);
                ctl.Draw(e.Graphics, new Rectangle(0, 0, bounds.Width, bounds.Height));
                // The whole view fits on a single page, so printing always stops after the first
                // page.
                e.HasMorePages = false;
            }

            private void Document_EndPrint(object sender, PrintEventArgs e)
            {

            }

            private void Document_BeginPrint(object sender, PrintEventArgs e)
            {

            }
        }

        /// <summary>
        /// Each list entry is cast to EventItem by the foreach, so a list holding any other
        /// IAppointment throws InvalidCastException. Events with a Url are kept and flagged Deleted
        /// through Commit. Events without one are removed from the database outright.
        /// </summary>
        public static void DeleteEvents(List<Calendar.IAppointment> list)
        {
            foreach (EventItem ev in list)
            {
                if (!string.IsNullOrEmpty(ev.Url))
                {
                    ev.Deleted = true;
                    ev.Commit();
                }
                else
                    ev.Owner.DeleteItemFromDB(ev);
            }
        }

        /// <summary>
        /// Returns null, and creates nothing, unless the parser finds at least one date and a
        /// non-empty description. When no start was parsed, the start falls back to today for a
        /// whole-day event and to the current time otherwise.
        /// </summary>
        public static EventItem AddQuickEvent(string p)
        {
            EventItem evt = new EventItem(new EventRepository());
            EventInfo evinfo = EventParser.GetEventInfo(p);

            if (evinfo.StartDate != DateTime.MinValue || evinfo.EndDate != DateTime.MinValue)
            {
                if (!string.IsNullOrEmpty(evinfo.Description))
                {
                    evt.Title = evinfo.Description;
                    if (evinfo.StartDate != DateTime.MinValue)
                        evt.BeginDate = evinfo.StartDate;
                    else if (evinfo.WholeDay)
                        evt.BeginDate = DateTime.Today;
                    else
                        evt.BeginDate = DateTime.Now;
                    
                    // A whole-day end is pushed one day forward, which makes the end exclusive;
                    // for example, an end of the 5th becomes the 6th. If only a start was parsed,
                    // EventInfo.EndDate gives the start for a whole day, or one hour after it.
                    evt.EndDate = evinfo.EndDate.AddDays(evinfo.WholeDay ? 1 : 0);
                    evt.WholeDayEvent = evinfo.WholeDay;
                    
                    // Giving the event the default source's Url ties it to that source when one is
                    // set.
                    if (GlobalRepositories.EventsSource.DefaultEventsSource != null)
                        evt.Url = GlobalRepositories.EventsSource.DefaultEventsSource.Url;
                    // The event is added before the edit dialog opens, so it stays stored even if
                    // the user cancels.
                    evt.Owner.Add(evt);

                    EditEvent(evt);
                    return evt;
                }
            }
            return null;
        }

        /// <summary>
        /// bIsLocal only sets IsRemote on the blank source shown in the dialog. On OK the dialog
        /// builds the final item for the global events-source repository; a null result leaves
        /// everything unchanged.
        /// </summary>
        internal static void CreateNewEventSourceItem(bool bIsLocal)
        {
            MyOE.Dialog.AddEditEventsSourceDlg dlg = new MyOE.Dialog.AddEditEventsSourceDlg();
            EventsSourceItem es = new EventsSourceItem(new Hashtable(), GlobalRepositories.EventsSource);
            es.IsRemote = !bIsLocal;
            dlg.SetEventsSourceItem(es);
            MyOE.UI.MainWindow.Instance.AddOwnedForm(dlg);

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                MyOE.Data.Repository gr = GlobalRepositories.EventsSource;
                EventsSourceItem newes = dlg.GetEventsSourceItem(gr);
                if (newes == null) return;

                // After the add, the list is rebuilt from the database and invalidated so that
                // views show the new source.
                gr.Add(newes);
                gr.CreateListFromDB();
                gr.Invalidate();
            }
        }
    }
}
