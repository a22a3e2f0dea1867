/*
 * Supplies one fixed palette and the drawing of each calendar part: day headers, hour labels, hour
 * ranges, shadows, appointments, their selection, the item being drawn out and month cells. Fonts,
 * the border colour and the centring format are static objects built once and shared. Every pen
 * and brush made inside a method is disposed before it returns, and no state is kept between
 * calls.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Calendar
{
	/// <summary>
	/// Office 2007 blue: gradient headers, today in orange, white working hours on light blue.
	/// </summary>
	public class Office12Renderer : AbstractRenderer
	{
		static readonly Color Border = Color.FromArgb(141, 174, 217);
		static readonly Font HourFont = new Font(FontFamily.GenericSansSerif, 14f);
		static readonly Font SmallFont = new Font(FontFamily.GenericSansSerif, 8f);
		static readonly StringFormat Centered = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter };

		public override Color BackColor => Color.FromArgb(230, 237, 247);
		public override Color WorkingHourColor => Color.White;
		public override Color HourSeperatorColor => Color.FromArgb(165, 191, 225);
		public override Color HalfHourSeperatorColor => Color.FromArgb(213, 225, 241);
		public override Font BaseFont => SmallFont;

		public override void DrawDayHeader(Graphics g, Rectangle rect, DateTime date)
		{
			bool today = date.Date == DateTime.Today;
			// The gradient runs top to bottom (90 degrees): light to deeper orange for today,
			// light to deeper blue for any other day.
			using (Brush b = new LinearGradientBrush(rect, today ? Color.FromArgb(255, 237, 179) : Color.FromArgb(227, 239, 255), today ? Color.FromArgb(255, 208, 120) : Color.FromArgb(175, 206, 244), 90f))
				g.FillRectangle(b, rect);
			using (Pen p = new Pen(Border))
				g.DrawRectangle(p, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
			// Abbreviated day name and day of month in the current culture, for example Mon 5 in
			// English.
			g.DrawString(date.ToString("ddd d"), SmallFont, Brushes.Black, rect, Centered);
		}

		public override void DrawDayGripper(Graphics g, Rectangle rect, int gripWidth)
		{
			using (Brush b = new SolidBrush(Border))
				g.FillRectangle(b, rect.X, rect.Y, gripWidth, rect.Height);
		}

		public override void DrawHourLabel(Graphics g, Rectangle rect, int hour)
		{
			using (Pen p = new Pen(HourSeperatorColor))
				g.DrawLine(p, rect.X + 2, rect.Y, rect.Right - 10, rect.Y);
			// Two-digit hour in the large font, so 9 becomes 09, with a small 00 for the minutes
			// set 23 pixels to its right.
			g.DrawString(hour.ToString("00"), HourFont, Brushes.Black, rect.X, rect.Y + 1);
			g.DrawString("00", SmallFont, Brushes.Black, rect.X + 23, rect.Y + 3);
		}

		public override void DrawHourRange(Graphics g, Rectangle rect, bool drawBorder, bool highlight)
		{
			using (Brush b = new SolidBrush(highlight ? HalfHourSeperatorColor : WorkingHourColor))
				g.FillRectangle(b, rect);
			if (drawBorder)
				using (Pen p = new Pen(HourSeperatorColor))
					g.DrawRectangle(p, rect);
		}

		/// <summary>
		/// depth layers of faint black, each one pixel further down and right. Only their parts beside
		/// the appointment are drawn, as its body covers the rest: on a printed page (PostScript, no
		/// transparency) the faint layers become an image, which then keeps clear of the title.
		/// </summary>
		public override void DrawShadow(Graphics g, Rectangle rect, Appointment apt, bool selected, int depth)
		{
			// Selection doubles the alpha of each layer from 12 to 24 out of 255.
			using (Brush b = new SolidBrush(Color.FromArgb(selected ? 24 : 12, Color.Black)))
				for (int i = 1; i <= depth; i++)
				{
					// Layer i is an i pixel strip right of rect and another below it, so pixels
					// nearest the item lie under the most layers: with depth 3 the column at
					// rect.Right gets all three, the column two pixels out only the last.
					g.FillRectangle(b, rect.Right, rect.Y + i, i, rect.Height);
					g.FillRectangle(b, rect.X + i, rect.Bottom, rect.Width - i, i);
				}
		}

		public override void DrawAppointment(Graphics g, Rectangle rect, Appointment apt, bool selected, int gripWidth)
		{
			Color back = apt.Impl.Color;
			// Fades downward from the item colour to 35% of the way toward its border colour:
			// white with a 0,0,255 border ends at 165,165,255.
			using (Brush b = new LinearGradientBrush(rect, back, InterpolateColors(back, apt.BorderColor, 0.35f), 90f))
				g.FillRectangle(b, rect);
			if (apt.ShowAsAvailable)
				using (Brush b = new HatchBrush(HatchStyle.WideDownwardDiagonal, Color.White, Color.Transparent))
					g.FillRectangle(b, rect);
			using (Brush b = new SolidBrush(apt.BorderColor))
				g.FillRectangle(b, rect.X, rect.Y, gripWidth * 3, rect.Height);
			using (Pen p = new Pen(selected ? Color.Black : apt.BorderColor))
				g.DrawRectangle(p, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
			Rectangle text = rect;
			// The title starts 2 pixels past the bar and loses that width, so it wraps within the
			// item's remaining area.
			text.X += gripWidth * 3 + 2;
			text.Width -= gripWidth * 3 + 2;
			g.DrawString(apt.Title, SmallFont, Brushes.Black, text);
		}

		/// <summary>
		/// A dark frame round each piece and the two size handles.
		/// </summary>
		public override void DrawAppointmentSelection(Graphics g, Appointment apt)
		{
			using (Pen p = new Pen(Color.Black, 2))
			{
				foreach (Rectangle r in apt.Rects)
					g.DrawRectangle(p, r.X, r.Y, r.Width - 1, r.Height - 1);
				foreach (Rectangle r in new[] { apt.SizeRect1, apt.SizeRect2 })
				{
					g.FillRectangle(Brushes.White, r);
					g.DrawRectangle(Pens.Black, r.X, r.Y, r.Width - 1, r.Height - 1);
				}
			}
		}

		public override void DrawTemporaryAppointment(Graphics g, Appointment apt)
		{
			// Alpha 90 out of 255 keeps the item being drawn out see-through over the grid.
			using (Brush b = new SolidBrush(Color.FromArgb(90, apt.BorderColor)))
			using (Pen p = new Pen(apt.BorderColor))
				foreach (Rectangle r in apt.Rects)
				{
					g.FillRectangle(b, r);
					g.DrawRectangle(p, r.X, r.Y, r.Width - 1, r.Height - 1);
				}
		}

		public override void DrawMonthDay(Graphics g, Rectangle rect, bool inMonth)
		{
			// Cells with inMonth set are white; others take the pale backdrop colour.
			using (Brush b = new SolidBrush(inMonth ? WorkingHourColor : BackColor))
				g.FillRectangle(b, rect);
			using (Pen p = new Pen(HourSeperatorColor))
				g.DrawRectangle(p, rect);
		}
	}
}
