/*
 * Shows one occurrence of a recurring appointment as an appointment of its own: start and end
 * times come from the recurrence, and every other display property is read from the wrapped base
 * appointment.
 */
using System;
using MyOE.Data.Events;
using System.Drawing;


namespace MyOE.Controls
{
	public class EventItemProxy: Calendar.IAppointment
	{
		EventItem.Recurrence _recurrence;
		Calendar.IAppointment _baseItem;
		public EventItemProxy(Calendar.IAppointment baseItem, EventItem.Recurrence rec)
		{
			_recurrence = rec;
			_baseItem = baseItem;
		}

		#region IAppointment Members

		public DateTime StartTime
		{
			get
			{
				return _recurrence.BeginDate;
			}
			// The setters do nothing, so assigned times are dropped and both times always stay
			// those of the recurrence.
			set
			{
				;
			}
		}

		public DateTime EndTime
		{
			get
			{
				return _recurrence.EndDate;
			}
			set
			{
				;
			}
		}

		public Color Color
		{
			get
			{
				return _baseItem.Color;
			}
		}

		public string Title
		{
			get
			{
				return _baseItem.Title;
			}
		}

		public bool Locked
		{
			get
			{
				return _baseItem.Locked;
			}
		}

		public bool Visible
		{
			get
			{
				return _baseItem.Visible;
			}
		}

		public Image Icon
		{
			get
			{
				return _baseItem.Icon;
			}
		}

		public Color BorderColor
		{
			get
			{
				return _baseItem.BorderColor;
			}
		}

		public bool ShowAsAvailable
		{
			get
			{
				return _baseItem.ShowAsAvailable;
			}
		}

		/// <summary>
		/// Returns the wrapped appointment, which supplies every property here except the two
		/// times.
		/// </summary>
		public Calendar.IAppointment OriginalEvent{ get{ return _baseItem; }}

		#endregion
	}
}
