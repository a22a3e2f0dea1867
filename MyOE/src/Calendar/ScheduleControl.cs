/*
 * A Windows Forms control that shows appointments over a range of days as a grid: a row of day
 * headers, a band of whole-day events, and a scrollable 24-hour area of half-hour rows. Items
 * holds every appointment; AllDayEventsList and EventsList filter it to the visible range, and
 * Draw lays both groups out (assigning each a lane Position and a rectangle) before painting them
 * through the renderer. The mouse handlers share one mode value, IsSizing, where 1 and 2 drag the
 * start or end edge, 3 moves the selection and 4 drags out a TemporaryAppointment that sits in
 * Items and the selection while a new entry is being drawn. Handlers that change appointments call
 * Layout and Invalidate so the next paint recomputes every rectangle, and the scrollbar value is
 * subtracted from every vertical position. Draw(Graphics, Rectangle) swaps in another
 * ClientRectangle so the same layout can paint onto another surface.
 */
#region using

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Drawing.Drawing2D;

using MyOE.UI.Helper;

#endregion

namespace Calendar
{
	/// <summary>
	/// The grid is built from the hour column on the left, the header row, the all-day band and the
	/// timed area, all measured from ClientRectangle minus the docked scrollbar.
	/// </summary>
	public class ScheduleControl : Control, ICalendarView
	{
		private VScrollBar scrollbar;

		public ScheduleControl()
		{
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			// Resizing does not trigger a repaint on its own; OnResize invalidates explicitly.
			SetStyle(ControlStyles.ResizeRedraw, false);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			// With Opaque set the background is not erased, so Draw must fill the whole client
			// rectangle first.
			SetStyle(ControlStyles.Opaque, true);
			SetStyle(ControlStyles.Selectable, true);
			SetStyle(ControlStyles.UserPaint, true);

			// The default range gives DaySpan 7, so seven columns share the header width.
			_startDate = DateTime.Today.AddDays(-2);
			_endDate = DateTime.Today.AddDays(5);

			InitializeComponent();

			scrollbar = new VScrollBar();
			scrollbar.Dock = DockStyle.Right;
			scrollbar.Scroll += new ScrollEventHandler(OnScrollBarScroll);
			Controls.Add(scrollbar);

			// The scrollbar Maximum must be raised first: HourHeight * (WorkingHourStart - 1) is
			// 40 * 7 = 280 with the defaults, and setting Value above the current Maximum throws
			// ArgumentOutOfRangeException.
			UpdateScrollBar();
			scrollbar.Value = HourHeight * (WorkingHourStart - 1);

			UpdateWorkingHours();
		}

		#region Properties

		#region public int HeaderHeight
		/// <summary>
		/// All colours and the drawing of headers, grippers, labels and appointments are delegated
		/// to this renderer.
		/// </summary>
		AbstractRenderer renderer = new Office12Renderer();
		
		private int _headerHeight = 20;
		/// <summary>
		/// Changing the header height does not repaint or update the scrollbar range on its own.
		/// </summary>
		public int HeaderHeight
		{
			get { return _headerHeight; }
			set 
			{
				_headerHeight = value; 
			}
		}
		#endregion

		#region private int HourColumnWidth
		private int _hourColumnWidth = 45;
		private int HourColumnWidth
		{
			get { return _hourColumnWidth; }
			set 
			{
				_hourColumnWidth = value;
			}
		}
		#endregion		

		#region private int ColumnWidth
		private int ColumnWidth
		{
			// Integer division of the header width by the number of days, e.g. a width of 745
			// minus 45 for the hour column and 17 for the scrollbar gives 683 / 7 = 97. A DaySpan
			// of zero throws DivideByZeroException here.
			get { return (HeaderRectangle.Width) / DaySpan; }
		}
		#endregion

		/// <summary>
		/// The strip above the all-day band, right of the hour column and left of the scrollbar.
		/// </summary>
		private Rectangle HeaderRectangle
		{
			get
			{
				Rectangle rect = ClientRectangle;
				
				rect.Height = HeaderHeight;
				rect.X = HourColumnWidth;
				rect.Width -= HourColumnWidth;
				rect.Width -= scrollbar.Width;
				
				return rect;
			}
		}

		#region public ContextMenuStrip EditContextMenu
		/// <summary>
		/// Shown on right-button release when the selection holds existing appointments.
		/// </summary>
		private ContextMenuStrip _editContextMenu;
		public ContextMenuStrip EditContextMenu
		{
			get { return _editContextMenu; }
			set { _editContextMenu = value; }
		}
		#endregion

		#region public ContextMenuStrip CreateContextMenu
		/// <summary>
		/// Shown on right-button release when the selection contains the temporary appointment
		/// being created.
		/// </summary>
		private ContextMenuStrip _createContextMenu;
		public ContextMenuStrip CreateContextMenu
		{
			get { return _createContextMenu; }
			set { _createContextMenu = value; }
		}
		#endregion

		#region private Rectangle HourColumnRectangle
		/// <summary>
		/// The height covers all 24 hours (960 px at the default HourHeight) regardless of the
		/// visible area, and it sets the scrollable range in UpdateScrollBar.
		/// </summary>
		Rectangle HourColumnRectangle
		{
			get
			{
				Rectangle rect =  ClientRectangle;
				
				rect.Y = HeaderHeight + AllDayEventsHeight;
				rect.Width = HourColumnWidth;
				rect.Height = 24*HourHeight;

				return rect;
			}
		}
		#endregion

		private int _hourHeight = 40;
		/// <summary>
		/// Changing it does not refresh the scrollbar range; UpdateScrollBar runs only from the
		/// constructor, OnResize and all-day layout.
		/// </summary>
		public int HourHeight
		{
			get { return _hourHeight; }
			set { _hourHeight = value; } 
		}

		/// <summary>
		/// Places whole-day appointments in stacked rows. Consecutive appointments are grouped
		/// while each overlaps some member of the current group, then each member takes the lowest
		/// row not used by an earlier overlapping member. For example, A spanning Monday to
		/// Wednesday and B spanning Tuesday to Thursday fall into one group; A gets row 0 and B row
		/// 1, drawn at HeaderHeight + 20.
		/// </summary>
		public void LayoutAllDayEvent()
		{
            List<Appointment> raw_items = AllDayEventsList;

			if(raw_items.Count == 0)return;

			// Grouping only compares against the last group, so the clusters depend on the order
			// AppointmentComparer produces.
			raw_items.Sort(new AppointmentComparer());

			Appointment root = raw_items[0];
			
			List<List<Appointment>> groups = new List<List<Appointment>>();
			groups.Add(new List<Appointment>());
			groups[groups.Count -1].Add(root);

			for(int i = 1;i<raw_items.Count;i++)
			{
				bool overlap = false;

				foreach(Appointment a in groups[groups.Count-1])
				{
					if(a.Overlap(raw_items[i]))
					{
						overlap = true;
					}
				}

				if(!overlap)
				{
					groups.Add(new List<Appointment>());
					root = raw_items[i];
				}	

				groups[groups.Count-1].Add(raw_items[i]);
			}
			
			foreach(List<Appointment> apt_list_part in groups)
			{
				int guess_width = 0;

				// guess_width is one more than the largest per-day overlap count, and it bounds
				// the rows tried below; if none is free, the row stays 0.
				for(DateTime dt = StartDate; dt<= EndDate; dt = dt.AddDays(1))
				{
					int tmp = 1;
					foreach(Appointment apt in apt_list_part)
					{
						if(apt.Overlap(dt))
						{
							tmp ++;
						}
					}

					guess_width = Math.Max(tmp, guess_width);
				}

				foreach(Appointment apt in apt_list_part)
				{
					// Horizontal placement uses fractional days from StartDate, so an event
					// starting before the range gets a negative offset and is cut by the
					// intersection below.
					int left = HourColumnWidth + (int)((apt.StartDate - StartDate).TotalDays*ColumnWidth);
					int width = (int)((apt.EndDate - apt.StartDate).TotalDays*ColumnWidth);
					
					// A zero-length event still occupies one full column.
					if(width == 0)width = ColumnWidth;

					int min_position = 0;

					for(int i = 0; i<guess_width;i++)
					{
						bool found = true;

						foreach(Appointment _apt in apt_list_part)
						{
							// Only members before apt in the group are compared, because their
							// Position was already set in this pass; later members still hold an
							// older value.
							if(apt == _apt)break;
							if(_apt.Overlap(apt))
							{
								if(_apt.Position == i)
								{
									found = false;
									break;
								}
							}
						}
						
						if(found)
						{
							min_position = i;
							break;
						}
					}

					apt.Position = min_position;

					apt.Rects.Clear();
                    // Bars are clipped to the area right of the hour column.
                    Rectangle newClientRect = new Rectangle(HourColumnWidth, HeaderHeight, HeaderRectangle.Width, Height);
                    apt.Rects.Add(Rectangle.Intersect(new Rectangle(left, HeaderHeight + min_position * AllDayEventHeight, width, AllDayEventHeight), newClientRect));

                    // The band height depends on the rectangles just assigned, so the scrollbar
                    // range is refreshed whenever it changes; _lastAllDayEventsHeight remembers
                    // the value last applied.
                    if (_lastAllDayEventsHeight != AllDayEventsHeight)
                    {
                        UpdateScrollBar();
                        _lastAllDayEventsHeight = AllDayEventsHeight;
                    }
				}
			}
		}

        int _lastAllDayEventsHeight;

		/// <summary>
		/// Places timed appointments with the same grouping and lowest-free-lane rule as the
		/// all-day layout, but lanes split a day column's width side by side instead of stacking
		/// rows.
		/// </summary>
		public void LayoutNormalEvents()
		{
            List<Appointment> raw_items = EventsList;

			if(raw_items.Count == 0)return;

			raw_items.Sort(new AppointmentComparer());

            // Values read once so the loops below do not recompute the derived geometry per
            // appointment.
            int columnWidth = ColumnWidth;
            int hourColumnWidth = HourColumnWidth;
            int allDayEventsHeight = AllDayEventsHeight;
            int headerHeight = HeaderHeight;
            int scrollPos = scrollbar.Value;
            int hourHeight = HourHeight;

			Appointment root = raw_items[0];
			
			List<List<Appointment>> groups = new List<List<Appointment>>();
			groups.Add(new List<Appointment>());
			groups[groups.Count -1].Add(root);

			for(int i = 1;i<raw_items.Count;i++)
			{
				bool overlap = false;

				foreach(Appointment a in groups[groups.Count-1])
				{
					if(a.Overlap(raw_items[i]))
					{
						overlap = true;
					}
				}

				if(!overlap)
				{
					groups.Add(new List<Appointment>());
					root = raw_items[i];
				}	

				groups[groups.Count-1].Add(raw_items[i]);
			}

			foreach(List<Appointment> apt_list_part in groups)
			{
				int guess_width = 1;

				// guess_width is the largest count reported by Overlap(hour) over indices 0 to 47,
				// at least 1, and fixes how many lanes share the column.
				for(int hour = 0; hour < 48; hour++)
				{
					int tmp = 0;
					
					foreach(Appointment apt in apt_list_part)
					{
						if(apt.Overlap(hour))
						{
							tmp ++;
						}
					}

					guess_width = Math.Max(tmp, guess_width);
				}

				foreach(Appointment apt in apt_list_part)
				{
					int min_position = 0;

					for(int i = 0; i<guess_width; i++)
					{
						bool found = true;

						foreach(Appointment _apt in apt_list_part)
						{
							if(apt == _apt)break;
							if(_apt.Overlap(apt))
							{
								if(_apt.Position == i)
								{
									found = false;
									break;
								}
							}
						}
						
						if(found)
						{
							min_position = i;
							break;
						}
					}
                    
                    // The column is chosen from the start's calendar date, with a 3 px inset and 8
                    // px trimmed from the column. With columnWidth 97 and two lanes each lane is
                    // 44 px wide, so lane 1 on the second day starts at 3 + 97 + 45 + 44 = 189.
                    int _left = (3 + (apt.StartDate.Date - StartDate).Days * columnWidth) + hourColumnWidth + min_position * ((columnWidth - 8) / guess_width);
                    int _width = (columnWidth - 8) / guess_width;
                    // Time of day in hours times the hour height, e.g. 9:30 at 40 px is 380 px
                    // below the band top, minus the scroll offset.
                    int _top = headerHeight + allDayEventsHeight + (int)(hourHeight * ((apt.StartDate - apt.StartDate.Date).TotalHours)) - scrollPos;
                    int _height = (int)(hourHeight * apt.Span.TotalHours);

                    // Zero-length appointments get a fixed 50 px so they stay visible and
                    // clickable.
                    if (_height == 0) _height = 50;

                    apt.Position = min_position;

					apt.Rects.Clear();
					apt.Rects.Add(new Rectangle(_left, _top, _width, _height));
				}
			}
		}

		/// <summary>
		/// Returns at least one row height (20), or the lowest Bottom among laid-out all-day
		/// rectangles other than the temporary appointment. Rect.Bottom is measured from the
		/// control top, so a single row gives 20 + 20 = 40. It reads the rectangles from the last
		/// layout, so before the first paint it is 20.
		/// </summary>
		private int AllDayEventsHeight
		{
			get
			{
				int height = AllDayEventHeight;

                foreach (Appointment a in AllDayEventsList)
                {
                    if (a.Rects.Count > 0 && a != _temporaryAppointment)
                        height = Math.Max(a.Rect.Bottom, height);
                }

				return height;
			}
		}

		#region private Rectangle AllDayEventsRectangle
		private Rectangle AllDayEventsRectangle
		{
			get
			{
				return new Rectangle(HourColumnWidth, HeaderHeight, HeaderRectangle.Width, AllDayEventsHeight);
			}
		}
		#endregion

		int AllDayEventHeight = 20;

		#region private List<Appointment> AllDayEventsList
		/// <summary>
		/// Builds a new list per call of visible whole-day appointments overlapping StartDate to
		/// EndDate (strict comparisons on both ends). Any exception while enumerating yields an
		/// empty list.
		/// </summary>
		private List<Appointment> AllDayEventsList
		{
			get
			{
				try
				{
					List<Appointment> list;
					
					// Items is the lock object also used by Add, Remove, Clear and EventsList.
					lock(Items)
					{
						list = new List<Appointment>();
						foreach(Appointment apt in Items)
						{
                            if (apt.WholeDay && apt.Visible && apt.EndDate > StartDate && apt.StartDate < EndDate)
								list.Add(apt);
						}
					}
					
					return list;
				}
				catch
				{
					return new List<Appointment>();
				}
			}
		}
		#endregion

		#region private List<Appointment> EventsList
		/// <summary>
		/// Same range filter as AllDayEventsList for appointments that are not whole-day, without
		/// the exception fallback.
		/// </summary>
		private List<Appointment> EventsList
		{
			get
			{
				List<Appointment> ret = new List<Appointment>();
				
				lock(Items)
				{
					
					foreach(Appointment apt in Items)
					{
                        if (!apt.WholeDay && apt.Visible && apt.EndDate > StartDate && apt.StartDate < EndDate)
							ret.Add(apt);
					}

				}
				
				return ret;
			}
		}
		#endregion

		#region public List<Appointment> Items
		private List<Appointment> _items = new List<Appointment>();
		/// <summary>
		/// The list is returned directly and also holds _temporaryAppointment while one is being
		/// created.
		/// </summary>
		public List<Appointment> Items
		{
			get
			{
				return _items;
			}
		}
		#endregion

		#region Selecting items

		#region ScheduleControl.OnMouseDown

		/// <summary>
		/// One reusable instance; it is added to Items and _selection while dragging out a new
		/// appointment and removed again on release or Add.
		/// </summary>
		TemporaryAppointment _temporaryAppointment = new TemporaryAppointment();

		/// <summary>
		/// Reference point for dragging; it is advanced by whole column or half-hour steps so
		/// leftover distance carries into the next move.
		/// </summary>
		System.Drawing.Point lmp;
		/// <summary>
		/// The point where the button went down, used for creation spans and the click test on
		/// release.
		/// </summary>
		System.Drawing.Point o_lmp;

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Capturing keeps mouse moves and the release reported even when the pointer leaves
			// the control.
			Capture = true;
			lmp = new System.Drawing.Point(e.X, e.Y);
			o_lmp = lmp;
			
			if(e.Button == MouseButtons.Left)
			{
				
				Appointment oldHot = HitTest(e.X, e.Y);
				
				// HitTest returns null on empty space, which the selection never contains, so that
				// case falls to the else branch.
				if(_selection.Contains(oldHot))
				{
					IsSizing = 0;
					
					Rectangle rc1 = oldHot.SizeRect1;
					
					if(rc1.Contains(e.X, e.Y))
					{
						_selection.Clear();
						_selection.Add(oldHot);
						IsSizing = 1;
					}
					
					// Checked after the start handle, so if both handles contain the point the end
					// handle wins.
					Rectangle rc2 = oldHot.SizeRect2;
					
					if(rc2.Contains(e.X, e.Y))
					{
						_selection.Clear();
						_selection.Add(oldHot);
						IsSizing = 2;
					}
					

					if(IsSizing == 0)
						IsMoving = true;
					
				}
				else
				{
					// Only Control alone or Shift alone keeps the existing selection; any other
					// combination replaces it.
					if(Control.ModifierKeys != Keys.Control && Control.ModifierKeys != Keys.Shift)
						_selection.Clear();
					
					foreach(Appointment _apt in Items)
					{
						if(_apt.Rect.Contains(e.X, e.Y))
						{
							_selection.Add(_apt);
						}
					}


					if(_selection.Count > 0)
					{
						IsMoving = true;
					}
					else
					{

						// Creation starts only when the click selected nothing, so during creation
						// _selection holds just the temporary appointment.
						IsCreating = true;
						
						_temporaryAppointment.StartTime = GetTimeFromMouse(e.X, e.Y);
						_temporaryAppointment.EndTime = _temporaryAppointment.StartDate;

						// A press in the header or all-day band starts a one-day entry; below it a
						// 30-minute slot.
						if(e.Y < HeaderHeight + AllDayEventsHeight)
						{
							_temporaryAppointment.EndDate = _temporaryAppointment.StartDate.AddDays(1.0);
						}	
						else
						{
							_temporaryAppointment.EndDate = _temporaryAppointment.StartDate.AddMinutes(30.0);
						}

						// The same instance is reused across creations, so these checks prevent
						// duplicate entries.
						if(!_selection.Contains(_temporaryAppointment))
							_selection.Add(_temporaryAppointment);
						
						if(!Items.Contains(_temporaryAppointment))
							Items.Add(_temporaryAppointment);
					}
						
				}
				
                Layout();
				Invalidate();
			}
			
			base.OnMouseDown(e);
		}
		#endregion

		/// <summary>
		/// Maps a point to a date and a time snapped down to the half hour. With header 20, band
		/// 40, HourHeight 40 and scroll 280, y = 150 becomes 150 - 60 + 280 = 370, giving 18.5
		/// half-hour units, truncated to 18, i.e. 9:00. x = 300 gives (300 - 45) / 97 = 2 days
		/// after StartDate. Points in the header or band return midnight.
		/// </summary>
		private DateTime GetTimeFromMouse(int x, int y)
		{
			double hr_shoff = 0.0;

			if(y > HeaderHeight + AllDayEventsHeight)
			{
				y-=(HeaderHeight + AllDayEventsHeight);
				y+=scrollbar.Value;

				// x 2 (0.5 hours)
				hr_shoff = ((float)y / (HourHeight/2.0));
				// Get amount of hours
				hr_shoff /= 2.0;
			}

			x-=HourColumnWidth;
			// Overall day off
			int day_off = x / ColumnWidth;

			DateTime roundeddt = StartDate.AddDays(day_off);
			// Get half hours
			hr_shoff*=2;
			hr_shoff = ((int)hr_shoff);
			// Get hours
			hr_shoff/=2;

			roundeddt = roundeddt.AddHours(hr_shoff);

			return roundeddt;
		}

		/// <summary>
		/// The size handles of selected appointments are tested first, so a handle wins over any
		/// appointment beneath it; then the first item in Items order whose rectangle contains the
		/// point, or null.
		/// </summary>
		private Appointment HitTest(int x, int y)
		{
			foreach(Appointment a in _selection)
			{
				if(a.SizeRect1.Contains(x,y))
					return a;
				if(a.SizeRect2.Contains(x,y))
					return a;
			}

			foreach(Appointment a in Items)
			{
				if(a.Rect.Contains(x,y))
					return a;
			}
			
			return null;
		}

		/// <summary>
		/// Interaction mode: 0 idle, 1 dragging the start edge, 2 dragging the end edge, 3 moving,
		/// 4 creating.
		/// </summary>
		private int IsSizing;

		private bool IsMoving
		{
			get { return IsSizing == 3; }
			set
			{
				// Setting either flag false resets to idle whatever the current mode was.
				if(value)IsSizing = 3;
				else IsSizing = 0;
			}
		}

		private bool IsCreating
		{
			get { return IsSizing == 4; }
			set
			{
				if(value)IsSizing = 4;
				else IsSizing = 0;
			}
		}

		#region ScheduleControl.OnMouseMove
		/// <summary>
		/// Applies drags in whole steps measured from lmp: one day per column of horizontal travel
		/// and 30 minutes per half hour-height vertically; when idle it only updates the cursor.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
				
			if(this.IsMoving)
			{
				int dx = lmp.X - e.X;
				int dy = lmp.Y - e.Y;

				// At most one day step per event; lmp moves by one column, so the rest of a fast
				// drag applies on later moves.
				if(dx > ColumnWidth)
				{
					foreach(Appointment a in _selection)
					{
						a.Offset(new TimeSpan(-1, 0, 0, 0));
					}

					lmp.X-=ColumnWidth;
                    Layout();
					Invalidate();
				}
				else if(-dx > ColumnWidth)
				{
					foreach(Appointment a in _selection)
					{
						a.Offset(new TimeSpan(1, 0, 0, 0));
					}

					lmp.X+=ColumnWidth;
                    Layout();
					Invalidate();
				}

				if(Math.Abs(dy) > HourHeight/2)
				{
					// Dragging up (positive dy) moves earlier. With HourHeight 40, moving down 45
					// px gives mul = 2, so +60 minutes, and lmp.Y advances 40, keeping the 5 px
					// remainder.
					int mul = (dy>0)?-1:1;
					mul *= (Math.Abs(dy)/(HourHeight/2));

					foreach(Appointment a in _selection)
					{
						// Whole-day appointments ignore vertical drags.
						if(!a.WholeDay)
							a.Offset(new TimeSpan(0, 30*mul, 0));
					}
				
					lmp.Y += (HourHeight/2) * mul;

                    Layout();
					Invalidate();
				}

			}
			else if(IsCreating)
			{
				// Both ends are recomputed from the press point each time, and the min/max
				// ordering lets the drag go upward or leftward.
				foreach(Appointment a in _selection)
				{
					DateTime old_date = GetTimeFromMouse(o_lmp.X, o_lmp.Y);
					DateTime dt = GetTimeFromMouse(e.X, e.Y);
					
					if(e.Y < HeaderHeight + AllDayEventsHeight)
					{
						old_date = old_date.Date;
						dt = dt.Date;
					}
					else
					{
						// The end gets 30 minutes added so the half-hour slot under the pointer is
						// included.
						dt = dt.AddMinutes(30);
					}

					a.StartDate = old_date < dt ? old_date : dt;
					a.EndDate = old_date > dt ? old_date : dt;
						
					if(e.Y < HeaderHeight + AllDayEventsHeight)
					{
						a.EndDate = a.EndDate.AddDays(1.0);
					}
					
                    Layout();
                    Invalidate();
				}
			}
			else if(IsSizing > 0)
			{
				int dx = lmp.X - e.X;
				int dy = lmp.Y - e.Y;

				if(Math.Abs(dx) > ColumnWidth)
				{
					if(dx > ColumnWidth)
					{
						foreach(Appointment a in _selection)
						{
							// Mode 1 shifts the start and mode 2 the end, one day per column of
							// travel.
							if(IsSizing == 1)
							{
								a.StartDate = a.StartDate.AddDays(-1);
							}
							else if(IsSizing == 2)
							{
								a.EndDate = a.EndDate.AddDays(-1);
							}
						}

						lmp.X-=ColumnWidth;
                        Layout();
						Invalidate();
					}
					else if(-dx > ColumnWidth)
					{
						foreach(Appointment a in _selection)
						{
							if(IsSizing == 1)
							{
								a.StartDate = a.StartDate.AddDays(1);
							}
							else
							{
								a.EndDate = a.EndDate.AddDays(1);
							}
						}

						lmp.X+=ColumnWidth;
                        Layout();
						Invalidate();
					}
				}
				
				if(Math.Abs(dy) > HourHeight/2)
				{
					int mul = (dy>0)?-1:1;
					mul *= (Math.Abs(dy)/(HourHeight/2));

					if(Math.Abs(dy) > HourHeight/2)
					{
						foreach(Appointment a in _selection)
						{
							if(IsSizing == 1)
							{
								a.StartDate = a.StartDate.AddMinutes(mul * 30);
							}
							else
							{
								a.EndDate = a.EndDate.AddMinutes(mul * 30);
							}
						}
					
						lmp.Y += mul * (HourHeight/2);

                        Layout();
						Invalidate();
					}
				}
			}
			else
			{
				try
				{
					Cursor newCursor = null;

					// If several appointments have a handle under the pointer, the last one in
					// Items decides the cursor.
					foreach(Appointment app in Items)
					{
						if(app.SizeRect1.Contains(e.X, e.Y) || app.SizeRect2.Contains(e.X, e.Y))
						{
							if(app.WholeDay)
							{
								newCursor = Cursors.SizeWE;
							}
							else
							{
								newCursor = Cursors.SizeNS;
							}
						}
					}

					if(newCursor != null)
						Cursor = newCursor;
					else
						Cursor = DefaultCursor;
				}
				catch
				{
					Cursor = DefaultCursor;
				}
			}
	
			base.OnMouseMove(e);
		}
		#endregion

		/// <summary>
		/// Rounds minutes to the nearest half hour and keeps seconds: 10:14 gives 10:00, 10:20 and
		/// 10:45 give 10:30, and 10:46 gives 11:00.
		/// </summary>
		private DateTime RoundTimeToHalfHour(DateTime date)
		{
			int minutes = date.Minute;

			date = date.AddMinutes(-date.Minute);

			if(minutes < 15)
			{
				return date;
			}
			else if(minutes > 45)
			{
				return date.AddHours(1.0);
			}
			else
			{
				return date.AddMinutes(30.0);
			}
		}
		#region ScheduleControl.OnMouseUp
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// The mode and capture are reset before anything else, so any release ends a drag.
			IsSizing = 0;
			IsMoving = false;
			Capture = false;

			int dx = o_lmp.X - e.X;
			int dy = o_lmp.Y - e.Y;

			if(e.Button == MouseButtons.Left)
			{
				
				// A release within 10 px of the press on both axes counts as a click; clicking off
				// the temporary appointment while it is the only selection discards it.
				if(Math.Abs(dx) < 10 && Math.Abs(dy) < 10)
				{
					if(_selection.Count == 1 && _selection.Contains(_temporaryAppointment))
					{
						if(HitTest(e.X, e.Y) != _temporaryAppointment)
						{
							_selection.Remove(_temporaryAppointment);
							Items.Remove(_temporaryAppointment);

                            Layout();
							Invalidate();
						}
					}
				}

				// If creation did not leave the temporary appointment selected, it must not stay
				// in Items either.
				if(!_selection.Contains(_temporaryAppointment))
					if(Items.Contains(_temporaryAppointment))
						Items.Remove(_temporaryAppointment);


				base.OnMouseUp(e);
				return;
			}
			else if(e.Button == MouseButtons.Right)
			{
				// OnMouseDown handles only the left button, so the menu choice reflects the
				// selection made by earlier left clicks.
				if(_selection.Count == 0)
				{
					if(ContextMenu != null)
					{
						ContextMenu.Show(this, new Point(e.X, e.Y));
					}
				}
				else
				{
					if(_selection.Contains(_temporaryAppointment))
					{
						if(CreateContextMenu != null)
						{
							CreateContextMenu.Show(this, new Point(e.X, e.Y));
						}
					}
					else
					{
						if(EditContextMenu != null)
						{
							EditContextMenu.Show(this, new Point(e.X, e.Y));
						}
					}

				}
			}
		}
		#endregion
		
		#endregion

		#region ScheduleControl.OnResize
		/// <summary>
		/// Column widths and LargeChange derive from the client size, so both layout and scrollbar
		/// must follow a resize.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
            Layout();
		    Invalidate();

			UpdateScrollBar();
			
			base.OnResize(e);
		}
		#endregion

		#region ScheduleControl.OnPaint
		/// <summary>
		/// Paints everything itself; the base handler is not called.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe)
		{
			Draw(pe.Graphics);
		}
		#endregion
		
		bool _requireLayout = true;

        public void Layout()
        {
            _requireLayout = true;
        }

		#region ScheduleControl.Draw
		/// <summary>
		/// Paints in layers: background, working-hours band, half-hour lines, then a fill over the
		/// header and band area that hides lines scrolled above the timed area, the separator, day
		/// headers, hour labels, clipped all-day and timed appointments, and finally selection
		/// outlines and the temporary appointment. Layout runs at the start of every call.
		/// </summary>
		public void Draw(Graphics g)
		{
			LayoutAllDayEvent();
			LayoutNormalEvents();

			using(SolidBrush brush = new SolidBrush(MyOE.UI.Helper.MyOERenderer.ColorsTable.ToolStripContentPanelGradientBegin))
			    g.FillRectangle(brush, ClientRectangle);
				
			Rectangle rectAllDay = AllDayEventsRectangle;
			int headerHeight = HeaderHeight;
			Rectangle rectHourColumn = HourColumnRectangle;
			Rectangle headerRectangle = HeaderRectangle;
			int columnWidth = ColumnWidth;
			int half_houreight = HourHeight / 2;
			
            Rectangle contentRectangle = ClientRectangle;
            contentRectangle.X += rectHourColumn.Width;
            contentRectangle.Width -= rectHourColumn.Width;
            contentRectangle.Y += rectAllDay.Height + headerHeight;
            contentRectangle.Height -= contentRectangle.Y;

            Rectangle dayHeaderRect = headerRectangle;
            dayHeaderRect.Width = columnWidth;
             

		    Rectangle dayCellRect = dayHeaderRect;
			dayCellRect.Y += headerHeight;
            dayCellRect.Y += rectAllDay.Height;
			dayCellRect.Height = rectHourColumn.Height;
			
            // Working hours are shaded across the whole timed area for every column.
            Rectangle tmp = GetHourRangeRectangle(workStart, workEnd, contentRectangle);

            using (Brush brush = new SolidBrush(renderer.BackColor))
                g.FillRectangle(brush, contentRectangle);

            using (Brush brush = new SolidBrush(renderer.WorkingHourColor))
                g.FillRectangle(brush, tmp);


			int scrollPos = scrollbar.Value;
			
			// Lines start at the top of the timed area minus the scroll offset, and drawing stops
			// once a line passes the bottom.
			for(int i = 0; i<48; i++)
			{
				int y = contentRectangle.Top + i * half_houreight - scrollPos;
				
				Pen pen = new Pen((i%2 == 0)?renderer.HourSeperatorColor:renderer.HalfHourSeperatorColor);
				g.DrawLine(pen, contentRectangle.Left, y, contentRectangle.Right, y);
				pen.Dispose();

			    if (y > contentRectangle.Bottom)
					break;
			}

            using (SolidBrush brush = new SolidBrush(MyOE.UI.Helper.MyOERenderer.ColorsTable.ToolStripContentPanelGradientBegin))
                g.FillRectangle(brush, contentRectangle.Left, 0, contentRectangle.Width, rectAllDay.Height + headerHeight);

            using (Brush brush = new SolidBrush(Color.FromArgb(93, 140, 201)))
                g.FillRectangle(brush, contentRectangle.Left, rectAllDay.Height + headerHeight, contentRectangle.Width, 2);
				
			for(DateTime t = StartDate; t <= EndDate; t = t.AddDays(1))
			{
				renderer.DrawDayHeader(g, dayHeaderRect, t);
                Rectangle _tmp = dayCellRect;
                _tmp.Y = HeaderHeight;
				renderer.DrawDayGripper(g, _tmp, appointmentGripWidth);

				dayHeaderRect.X+=dayHeaderRect.Width;
				dayCellRect.X+=dayHeaderRect.Width;
			}

			DrawHourLabels(g, rectHourColumn);

			// Shadows are drawn for all appointments before any body, so a shadow never covers a
			// neighbouring appointment.
			g.SetClip(rectAllDay);

			foreach(Appointment apt in AllDayEventsList)
			{
				if(apt == _temporaryAppointment)continue;

				foreach(Rectangle _r in apt.Rects)
                    renderer.DrawShadow(g, _r, apt, false, 5);
			}

			foreach(Appointment apt in AllDayEventsList)
			{
                if (apt is TemporaryAppointment) continue;

				// Selection builds a new list on each access, so this check rebuilds it per
				// appointment.
				renderer.DrawAppointment(g, apt.Rect, apt, Selection.Contains(apt.Impl), appointmentGripWidth);
			}
			g.ResetClip();   
			
			// Shifting down 2 px keeps the separator line clear of appointments.
			contentRectangle.Y+=2;
			g.SetClip(contentRectangle);
			
			foreach(Appointment apt in EventsList)
			{
				if(apt == _temporaryAppointment)continue;

				foreach(Rectangle _r in apt.Rects)
                    renderer.DrawShadow(g, _r, apt, false, 5);
			}

			foreach(Appointment apt in EventsList)
			{
				if(apt is TemporaryAppointment)continue;

				// Appointments outside the clip area are skipped.
				if(g.ClipBounds.IntersectsWith(apt.Rect))
					renderer.DrawAppointment(g, apt.Rect, apt, Selection.Contains(apt.Impl), appointmentGripWidth);
			}

			g.ResetClip();

			foreach(Appointment a in _selection)
			{
				if(a is TemporaryAppointment)continue;

				renderer.DrawAppointmentSelection(g, a);
			}

			if(_selection.Contains(_temporaryAppointment))
			{
				renderer.DrawTemporaryAppointment(g, _temporaryAppointment);
			}
		}

		#region ScheduleControl.DrawDay (Normal layout)
		/// <summary>
		/// Paints one day's column: the background, working hours for weekdays only, the half-hour
		/// lines, the gripper and the 2 px separator under the all-day band.
		/// </summary>
		private void DrawDay(Graphics g, Rectangle rect, DateTime time)
		{
			Rectangle tmp = GetHourRangeRectangle(workStart, workEnd, rect);
			int half_houreight = HourHeight / 2;

			g.SetClip(rect);

			g.FillRectangle(
                new SolidBrush(renderer.BackColor)
                , rect);

			if(time.DayOfWeek != DayOfWeek.Saturday && time.DayOfWeek != DayOfWeek.Sunday)
			{
				renderer.DrawHourRange(g, tmp, false, false);
			}
			
			int _scrollbarValue = scrollbar.Value;
			
			for(int i = 0; i<48;i++)
			{
				int y = rect.Top + i * half_houreight - _scrollbarValue;
				
				Pen pen = new Pen((i%2 == 0)?renderer.HourSeperatorColor:renderer.HalfHourSeperatorColor);
				g.DrawLine(pen, rect.Left, y, rect.Right, y);
				pen.Dispose();

			
				if(y > rect.Bottom)break;

			}

			g.ResetClip();
			
			rect.Y = HeaderHeight;
			renderer.DrawDayGripper(g, rect, appointmentGripWidth);
			
			using(Brush brush = new SolidBrush(Color.FromArgb(93,140,201)))
				g.FillRectangle(brush, rect.Left, AllDayEventsHeight + HeaderHeight, rect.Width, 2);
		}
		#endregion
		#endregion

		#region GetHourRectangle
		/// <summary>
		/// Converts a time range to a vertical band in the timed area using only hour and minute.
		/// At HourHeight 40, 8:30 maps to 8*40 + 30*20/30 = 340 and 18:30 to 740, giving a 400 px
		/// band starting at 340 minus scroll plus the header and band heights.
		/// </summary>
		private Rectangle GetHourRangeRectangle(DateTime start, DateTime end, Rectangle baseRectangle)
		{
			int half_houreight = HourHeight/2;

			Rectangle rect = baseRectangle;

			int start_hr = start.Hour * half_houreight*2 + (start.Minute * half_houreight / 30);
			int end_hr = end.Hour * half_houreight*2 + (end.Minute * half_houreight / 30);

			rect.Y = start_hr - scrollbar.Value + HeaderHeight + AllDayEventsHeight;
			rect.Height = end_hr - start_hr;

			return rect;
		}

		#endregion

		int DaySpan
		{
			get
			{
				// Whole days between the dates, truncated; equal dates give 0.
				return (EndDate - StartDate).Days;
			}
		}
		
		#region public DateTime StartDate
		DateTime _startDate;
		public DateTime StartDate
		{
			get { return _startDate; }
			set { _startDate = value; }
		}
		#endregion
		
		#region public DateTime EndDate
		DateTime _endDate;
		public DateTime EndDate
		{
			get { return _endDate; }
			set { _endDate = value; }
		}
		#endregion
		
		#region public int WorkingHourStart
		int workingHourStart = 8;
		/// <summary>
		/// Each working-time setter rebuilds workStart and workEnd and repaints. Values outside
		/// 0–23 hours or 0–59 minutes make the DateTime constructor throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		[DefaultValue(8)]
		public int WorkingHourStart
		{
			get { return workingHourStart; }
			set 
			{
				workingHourStart = value;
				UpdateWorkingHours();
			}
		}
		#endregion

		#region public int WorkingMinuteStart
		int workingMinuteStart = 30;
		[DefaultValue(30)]
		public int WorkingMinuteStart
		{
			get { return workingMinuteStart; }
			set 
			{
				workingMinuteStart = value;
				UpdateWorkingHours();
			}
		}
		#endregion

		#region public int WorkingHourEnd
		int workingHourEnd = 18;
		[DefaultValue(18)]
		public int WorkingHourEnd
		{
			get { return workingHourEnd; }
			set 
			{
				workingHourEnd = value;
				UpdateWorkingHours();
			}
		}
		#endregion

		#region public int WorkingMinuteEnd
		int workingMinuteEnd = 30;
		[DefaultValue(30)]
		public int WorkingMinuteEnd
		{
			get { return workingMinuteEnd; }
			set 
			{
				workingMinuteEnd = value;
				UpdateWorkingHours();
			}
		}
		#endregion
		
		#region WorkingHours
		DateTime workStart;
		DateTime workEnd;

		private void UpdateWorkingHours()
		{
			// Fake base
			workStart = new DateTime(1,1,1, 
				workingHourStart, 
				workingMinuteStart, 
				0);
			// Only the hour and minute of these values are read, by GetHourRangeRectangle.
			workEnd = new DateTime(1,1,1,
				workingHourEnd,
				workingMinuteEnd,
				0);

			Invalidate();
		}
		#endregion

		#region scrollbar
		/// <summary>
		/// Scrolling moves every vertical position, so both layout and repaint are needed.
		/// </summary>
		private void OnScrollBarScroll(object sender, ScrollEventArgs e)
		{
            Layout();
			Invalidate();
		}

        private void UpdateScrollBar()
        {
            // The range covers the full day plus the all-day band, e.g. 960 + 40 = 1000 with the
            // defaults.
            scrollbar.Maximum =  HourColumnRectangle.Height + AllDayEventsHeight;
            // Math.Max keeps the page size at least 1 when the control is no taller than the
            // header.
            scrollbar.LargeChange = Math.Max(1, ClientRectangle.Height - HeaderHeight);
        }
		#endregion

		#region DrawHourLabels
		int hourLabelWidth = 50;
		int hourLabelIndent = 2;
		int appointmentGripWidth = 2;
		
		/// <summary>
		/// Draws the 24 hour labels into the hour column, one hour height apart and shifted by the
		/// scroll offset; a label whose top is at or above half the header height is skipped.
		/// </summary>
		private void DrawHourLabels(Graphics g, Rectangle rect)
		{
			g.SetClip(rect);

			int half_houreight = HourHeight / 2;

			for(int i = 0;i<24;i++)
			{
				Rectangle _rect = rect;
				
				_rect.Y = rect.Y + (i * 2) * half_houreight - scrollbar.Value;
				_rect.X += hourLabelIndent;
				_rect.Width = hourLabelWidth;

      			if(_rect.Y > HeaderHeight / 2)
				    renderer.DrawHourLabel(g, _rect, i);
            }

			
			g.ResetClip();
		}
		#endregion
		
		#region Add
		/// <summary>
		/// Wraps the interface object in an Appointment and clears the selection, dropping any
		/// temporary appointment so a pending creation ends. Unlike Remove and Clear it does not
		/// invalidate; the item appears on the next paint.
		/// </summary>
		public void Add(IAppointment apt)
		{
			Appointment _apt = new Appointment(apt);

			lock(Items)
			{
				Items.Add(_apt);
			}

			_selection.Clear();

			if(Items.Contains(_temporaryAppointment))
				Items.Remove(_temporaryAppointment);
		}
		#endregion

		#region Remove
		public void Remove(IAppointment a)
		{
			lock(Items)
			{
				// Matches on the wrapped Impl reference and removes only the first match; the
				// break is required because removing from Items inside this foreach would make the
				// next iteration throw InvalidOperationException.
				foreach(Appointment _apt in Items)
				{
					if(_apt.Impl == a)
					{
						Items.Remove(_apt);
						break;
					}
				}
			}

			Selection.Clear();

			Layout();
			Invalidate();
		}
		#endregion
		
		#region Clear
		public void Clear()
		{
			lock(Items)
			{
				// This also drops the temporary appointment, since it lives in Items while in use.
				Items.Clear();
			}

			Selection.Clear();

			Layout();
			Invalidate();
		}
		#endregion
		
		#region Selection
		private List<Appointment> _selection = new List<Appointment>();

        /// <summary>
        /// Returns a new list of the wrapped objects on each access; changes to that list do not
        /// affect the control's selection.
        /// </summary>
        public List<IAppointment> Selection
        {
            get
            {
                List<IAppointment> ret = new List<IAppointment>();

                foreach (Appointment apt in _selection)
                {
                    ret.Add(apt.Impl);
                }

                return ret;
            }
        }
		#endregion

		#region ClientRectangle

        /// <summary>
        /// Set only while Draw(Graphics, Rectangle) runs; all geometry in this class reads
        /// ClientRectangle, so layout follows the override.
        /// </summary>
        private Rectangle? _rectOverride = null;

        /// <summary>
        /// Declared with new, so only code holding a ScheduleControl reference sees the override;
        /// the base Control keeps using its real client area.
        /// </summary>
        public new Rectangle ClientRectangle
        {
            get 
            { 
                if(_rectOverride.HasValue)
                    return _rectOverride.Value;
                return base.ClientRectangle;
            }
            set
            {
                if (value == Rectangle.Empty)
                    _rectOverride = null;
                else
                    _rectOverride = value;
            }
        }


		#endregion

		#region Draw
		/// <summary>
		/// Paints at a size other than the control's own; the finally block restores the real
		/// client area even if drawing throws. The clip starts at the origin with the given size,
		/// and the scrollbar width is still subtracted from the layout.
		/// </summary>
		public void Draw(Graphics graphics, Rectangle rectangle)
		{
            try
            {
                ClientRectangle = rectangle;
                graphics.SetClip(new Rectangle(0, 0, rectangle.Width, rectangle.Height));
                this.Draw(graphics);
            }
            finally
            {
                ClientRectangle = Rectangle.Empty;
            }
		}
		#endregion
		#endregion


		#region Component Designer generated code

		private IContainer components;

		/// <summary>
		/// Base Control disposal also disposes child controls, which includes the scrollbar added
		/// to Controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
                if (components != null)
                {
                    components.Dispose();
                }
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Runs from the constructor before the scrollbar exists and only creates the empty
		/// components container.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
		}
		#endregion

	}
}
