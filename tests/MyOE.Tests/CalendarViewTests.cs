/*
 * Checks the calendar controls' layout by drawing each view into an off-screen bitmap and then
 * asking its private hit test which appointment lies under chosen pixels. The day schedule must
 * split overlapping appointments of one day into side-by-side columns at their hours. The month
 * grid must draw a multi-day appointment as a bar that wraps to the next week row, push each
 * covered day's own items below that bar, and tell the days of the shown month from those of its
 * neighbours.
 */
using System;
using System.Drawing;
using System.Reflection;
using Calendar;
using Xunit;

namespace MyOE.Tests
{
    public class CalendarViewTests
    {
        /// <summary>
        /// Minimal appointment whose only settable members are its start and end, which is all the
        /// layout needs here; it reports itself as its own original event.
        /// </summary>
        class Apt : IAppointment
        {
            public DateTime StartTime { get; set; }
            public DateTime EndTime { get; set; }
            public Color Color => Color.White;
            public string Title => "t";
            public bool Locked => false;
            public bool Visible => true;
            public Image Icon => null;
            public Color BorderColor => Color.Blue;
            public bool ShowAsAvailable => false;
            public IAppointment OriginalEvent => this;
        }

        static IAppointment Add(ICalendarView view, DateTime start, DateTime end)
        {
            IAppointment a = new Apt { StartTime = start, EndTime = end };
            view.Add(a);
            return a;
        }

        // Lays the view out by drawing it, then asks its own hit test what lies at each point.
        static IAppointment[] Hits(System.Windows.Forms.Control view, params Point[] points)
        {
            // Draw is looked up on the runtime type and run on a bitmap of the view's own size, so
            // the layout exists for that size before any hit test.
            using (Bitmap bmp = new Bitmap(view.Width, view.Height))
            using (Graphics g = Graphics.FromImage(bmp))
                view.GetType().GetMethod("Draw", new[] { typeof(Graphics) }).Invoke(view, new object[] { g });
            // HitTest is a non-public instance method taking x and y; it returns the view's
            // Appointment wrapper, whose Impl is the IAppointment that was added, and the
            // null-conditional turns a miss into null.
            MethodInfo hit = view.GetType().GetMethod("HitTest", BindingFlags.NonPublic | BindingFlags.Instance);
            return Array.ConvertAll(points, p => ((Appointment)hit.Invoke(view, new object[] { p.X, p.Y }))?.Impl);
        }

        [Fact]
        public void ScheduleSplitsOverlappingAppointmentsOfADayIntoColumnsAtTheirHours()
        {
            ScheduleControl view = new ScheduleControl();
            // The first child control's width is added so that exactly 700 px remain for seven 100
            // px day columns after the 45 px left margin.
            int scrollbar = view.Controls[0].Width;
            view.Size = new Size(45 + 700 + scrollbar, 500);
            DateTime monday = new DateTime(2024, 3, 4);
            view.StartDate = monday;
            // A week from Monday gives the seven columns that the pixel positions below assume.
            view.EndDate = monday.AddDays(7);
            IAppointment a = Add(view, monday.AddDays(1).AddHours(9), monday.AddDays(1).AddHours(11));
            IAppointment b = Add(view, monday.AddDays(1).AddHours(10), monday.AddDays(1).AddHours(12));

            // Columns are 100 px from x 45; the grid starts at y 40 scrolled to 7:00, 40 px an hour.
            Func<int, double, Point> at = (x, hour) => new Point(x, 40 + (int)((hour - 7) * 40));
            // Tuesday's column spans x 145 to 245. At 9:30 (y 140) the left point hits a and the
            // right one is empty, since b starts at 10; at 11:30 (y 220) a has ended and the right
            // point hits b. Monday (x 70) and Wednesday (x 270) stay empty.
            Assert.Equal(new[] { a, null, null, b, null, null },
                Hits(view, at(170, 9.5), at(220, 9.5), at(170, 11.5), at(220, 11.5), at(70, 9.5), at(270, 9.5)));
        }

        [Fact]
        public void MonthBarWrapsToTheNextWeekAndStacksTheDayItemsItCovers()
        {
            MonthCalendarControl view = new MonthCalendarControl();
            view.Size = new Size(700, 400);
            DateTime monday = new DateTime(2024, 3, 4);
            view.StartDate = monday;
            view.EndDate = monday.AddDays(27);
            // a runs from Saturday to the next Monday at midnight, so its bar fills Saturday and
            // Sunday of the first row (x 500 to 700) and wraps to Monday of the second row (y 100
            // to 200), stopping before Tuesday; b is a Sunday item, found below the bar at y 60,
            // while Saturday has nothing there.
            IAppointment a = Add(view, monday.AddDays(5), monday.AddDays(8));
            IAppointment b = Add(view, monday.AddDays(6).AddHours(10), monday.AddDays(6).AddHours(11));

            // Cells are 100 px square; bars 32 px high below a 16 px day header.
            Assert.Equal(new[] { a, a, a, null, b, null },
                Hits(view, new Point(550, 30), new Point(650, 30), new Point(50, 130), new Point(150, 130), new Point(650, 60), new Point(550, 60)));
        }

        [Fact]
        public void MonthAcrossTheNewYearMarksTheDaysOfItsMiddleMonth()
        {
            MonthCalendarControl view = new MonthCalendarControl();
            view.StartDate = new DateTime(2026, 12, 1);
            view.EndDate = new DateTime(2026, 12, 31);
            // The range is December 2026, so a November day and a January 2027 day are not in the
            // month.
            Assert.True(view.IsInMonth(new DateTime(2026, 12, 15)));
            Assert.False(view.IsInMonth(new DateTime(2026, 11, 30)));
            Assert.False(view.IsInMonth(new DateTime(2027, 1, 2)));
        }

        [Fact]
        public void MonthBarCoversTheDayItEndsOnAndStacksThatDaysItem()
        {
            MonthCalendarControl view = new MonthCalendarControl();
            view.Size = new Size(700, 400);
            DateTime monday = new DateTime(2024, 3, 4);
            view.StartDate = monday;
            view.EndDate = monday.AddDays(27);
            // Saturday (x 550) is empty at bar height, so the bar stops with the day it ends on.
            IAppointment a = Add(view, monday.AddDays(2).AddHours(10), monday.AddDays(4).AddHours(9));
            IAppointment b = Add(view, monday.AddDays(4).AddHours(10), monday.AddDays(4).AddHours(11));

            // Wednesday 10:00 to Friday 09:00 covers the Friday cell too; Friday's own item goes below it.
            Assert.Equal(new[] { a, a, b, null },
                Hits(view, new Point(250, 30), new Point(450, 30), new Point(450, 60), new Point(550, 30)));
        }
    }
}
