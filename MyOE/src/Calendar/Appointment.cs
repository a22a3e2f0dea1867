using System;
using System.Collections.Generic;
using System.Drawing;

namespace Calendar
{
	/// <summary>
	/// A view's wrapper around one IAppointment: its dates go straight through to the wrapped
	/// item; the layout leaves its slot and rectangles here.
	/// </summary>
	public class Appointment
	{
		// Thickness of the size handles at both ends.
		const int Grip = 5;

		public Appointment(IAppointment impl)
		{
			Impl = impl;
		}

		public IAppointment Impl { get; private set; }

		public DateTime StartTime { get => Impl.StartTime; set => Impl.StartTime = value; }
		public DateTime EndTime { get => Impl.EndTime; set => Impl.EndTime = value; }
		public DateTime StartDate { get => StartTime; set => StartTime = value; }
		public DateTime EndDate { get => EndTime; set => EndTime = value; }

		public TimeSpan Span => EndDate - StartDate;

		/// <summary>
		/// A day or more goes in the all-day band; whole-day events end at the next midnight.
		/// </summary>
		public bool WholeDay => Span.TotalDays >= 1;

		public bool Visible => Impl.Visible;
		public string Title => Impl.Title;
		public Color BorderColor => Impl.BorderColor;
		public bool ShowAsAvailable => Impl.ShowAsAvailable;

		/// <summary>
		/// Slot among overlapping items: column for timed items, row for bars.
		/// </summary>
		public int Position { get; set; }

		public List<Rectangle> Rects { get; } = new List<Rectangle>();

		public Rectangle Rect => Rects.Count > 0 ? Rects[0] : Rectangle.Empty;

		/// <summary>
		/// Bars are sized at their left and right ends, timed items at the top and bottom.
		/// </summary>
		protected virtual bool Horizontal => WholeDay;

		public Rectangle SizeRect1
		{
			get
			{
				Rectangle r = Rect;
				return r.IsEmpty ? r : Horizontal ? new Rectangle(r.X, r.Y, Grip, r.Height) : new Rectangle(r.X, r.Y, r.Width, Grip);
			}
		}

		public Rectangle SizeRect2
		{
			get
			{
				if (Rects.Count == 0) return Rectangle.Empty;
				Rectangle r = Rects[Rects.Count - 1];
				return Horizontal ? new Rectangle(r.Right - Grip, r.Y, Grip, r.Height) : new Rectangle(r.X, r.Bottom - Grip, r.Width, Grip);
			}
		}

		public void Offset(TimeSpan ts)
		{
			StartDate += ts;
			EndDate += ts;
		}

		public virtual bool Overlap(Appointment a)
		{
			return a is MonthAppointment ? a.Overlap(this) : StartDate < a.EndDate && a.StartDate < EndDate;
		}

		/// <summary>
		/// Whether the item covers part of the day that begins at day.
		/// </summary>
		public bool Overlap(DateTime day)
		{
			return StartDate < day.AddDays(1) && EndDate > day;
		}

		/// <summary>
		/// Whether the item covers part of the given half hour (0-47) of its first day.
		/// </summary>
		public bool Overlap(int halfHour)
		{
			DateTime t = StartDate.Date.AddMinutes(30 * halfHour);
			return StartDate < t.AddMinutes(30) && EndDate > t;
		}
	}

	/// <summary>
	/// A month bar fills whole day cells, from its start date through the day its end falls in (an
	/// end at midnight closes the day before) and at least one, so two items on one day overlap
	/// whatever their hours.
	/// </summary>
	public class MonthAppointment : Appointment
	{
		public MonthAppointment(IAppointment impl) : base(impl)
		{
		}

		protected override bool Horizontal => true;

		static DateTime CellsEnd(Appointment a)
		{
			DateTime end = a.EndDate.AddTicks(-1).Date.AddDays(1);
			return end > a.StartDate.Date ? end : a.StartDate.Date.AddDays(1);
		}

		public override bool Overlap(Appointment a)
		{
			return StartDate.Date < CellsEnd(a) && a.StartDate.Date < CellsEnd(this);
		}
	}

	/// <summary>
	/// The item being drawn out with the mouse; what the view's Selection hands on holds its times.
	/// </summary>
	public class TemporaryAppointment : Appointment
	{
		public TemporaryAppointment() : base(new Times())
		{
		}

		class Times : IAppointment
		{
			public DateTime StartTime { get; set; }
			public DateTime EndTime { get; set; }
			public Color Color => SystemColors.Highlight;
			public string Title => "";
			public bool Locked => false;
			public bool Visible => true;
			public Image Icon => null;
			public Color BorderColor => SystemColors.Highlight;
			public bool ShowAsAvailable => false;
			public IAppointment OriginalEvent => this;
		}
	}

	/// <summary>
	/// Earlier start first; on equal starts the longer item first.
	/// </summary>
	public class AppointmentComparer : IComparer<Appointment>
	{
		public int Compare(Appointment x, Appointment y)
		{
			int c = x.StartDate.CompareTo(y.StartDate);
			return c != 0 ? c : y.EndDate.CompareTo(x.EndDate);
		}
	}
}
