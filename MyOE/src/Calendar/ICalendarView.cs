using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Calendar
{
	/// <summary>
	/// What the schedule and month views have in common, so either can be filled and printed.
	/// </summary>
	public interface ICalendarView
	{
		DateTime StartDate { get; set; }
		DateTime EndDate { get; set; }
		void Draw(Graphics graphics, Rectangle rectangle);
		void Add(IAppointment apt);
		void Remove(IAppointment apt);
		void Clear();
		List<IAppointment> Selection { get; }
		ContextMenuStrip EditContextMenu { get; set; }
		ContextMenuStrip CreateContextMenu { get; set; }
	}
}
