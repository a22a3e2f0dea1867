using System;
using System.Drawing;

namespace Calendar
{
	/// <summary>
	/// An item the calendar views can show; only the times can be changed through it.
	/// </summary>
	public interface IAppointment
	{
		DateTime StartTime { get; set; }
		DateTime EndTime { get; set; }
		Color Color { get; }
		string Title { get; }
		bool Locked { get; }
		bool Visible { get; }
		Image Icon { get; }
		Color BorderColor { get; }
		bool ShowAsAvailable { get; }
		IAppointment OriginalEvent { get; }
	}
}
