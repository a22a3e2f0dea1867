using System;
using System.Drawing;

namespace Calendar
{
	/// <summary>
	/// The look of the calendar views: their colours, font and the drawing of each part.
	/// </summary>
	public abstract class AbstractRenderer
	{
		public abstract Color BackColor { get; }
		public abstract Color WorkingHourColor { get; }
		public abstract Color HourSeperatorColor { get; }
		public abstract Color HalfHourSeperatorColor { get; }
		public abstract Font BaseFont { get; }

		public abstract void DrawDayHeader(Graphics g, Rectangle rect, DateTime date);
		public abstract void DrawDayGripper(Graphics g, Rectangle rect, int gripWidth);
		public abstract void DrawHourLabel(Graphics g, Rectangle rect, int hour);
		public abstract void DrawHourRange(Graphics g, Rectangle rect, bool drawBorder, bool highlight);
		public abstract void DrawShadow(Graphics g, Rectangle rect, Appointment apt, bool selected, int depth);
		public abstract void DrawAppointment(Graphics g, Rectangle rect, Appointment apt, bool selected, int gripWidth);
		public abstract void DrawAppointmentSelection(Graphics g, Appointment apt);
		public abstract void DrawTemporaryAppointment(Graphics g, Appointment apt);
		public abstract void DrawMonthDay(Graphics g, Rectangle rect, bool inMonth);

		/// <summary>
		/// The colour ratio of the way from c1 to c2: 0 gives c1, 1 gives c2.
		/// </summary>
		public static Color InterpolateColors(Color c1, Color c2, float ratio)
		{
			return Color.FromArgb(
				(int)(c1.R + (c2.R - c1.R) * ratio),
				(int)(c1.G + (c2.G - c1.G) * ratio),
				(int)(c1.B + (c2.B - c1.B) * ratio));
		}
	}
}
