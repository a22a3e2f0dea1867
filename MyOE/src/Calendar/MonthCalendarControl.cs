/*
 * Draws a grid of day cells, seven columns per week row, from the Monday on or before StartDate to
 * the Sunday on or after EndDate, and lays appointments over it as bars that wrap onto later week
 * rows. LayoutAllDayEvent sorts the private appointment list, stacks overlapping items on separate
 * levels and fills each item's Rects; Draw paints those Rects and the mouse handlers hit-test
 * them. One mode field, IsSizing, drives dragging: 1 resizes the start, 2 the end, 3 moves. Mode 4
 * marks creation, though a press on empty space switches straight on to mode 2 to stretch a
 * temporary appointment's end. Each column crossed changes dates by one day and each row by seven.
 * Draw(Graphics, Rectangle) overrides the client rectangle so the same layout can render at
 * another size.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

#endregion

namespace Calendar
{
	public class MonthCalendarControl : Control, ICalendarView
	{
	    #region Members
        /// <summary>
        /// Paints day cells, day headers, selection marks and the temporary appointment, and
        /// supplies the font used for bar text.
        /// </summary>
        AbstractRenderer renderer = new Office12Renderer();
        /// <summary>
        /// When set, replaces the client rectangle in every size calculation; null means the
        /// control's own area.
        /// </summary>
        Rectangle? _rectOverride = null;
        /// <summary>
        /// Wrappers around the caller's IAppointment objects, plus the temporary appointment while
        /// one is being created; LayoutAllDayEvent sorts this list in place.
        /// </summary>
        List<Appointment> _items = new List<Appointment>();
        /// <summary>
        /// Drag reference point; it advances by one column or row each time a drag step is applied,
        /// so leftover movement carries into the next move event.
        /// </summary>
        Point lmp;
        /// <summary>
        /// Point where the button went down; it stays fixed so mouse-up can tell a click from a
        /// drag by total distance.
        /// </summary>
        Point o_lmp;

        /// <summary>
        /// One reused placeholder for a click-created appointment; the bar pass skips it and the
        /// renderer draws it only while it is selected.
        /// </summary>
        Appointment _temporaryAppointment = new TemporaryAppointment();

        int _headerOffset = 2;
        /// <summary>
        /// Bar height without the 12 extra pixels that EventHeight adds while ShowHours is true.
        /// </summary>
        int _eventHeight = 20;

        /// <summary>
        /// Interaction mode: 0 idle, 1 sizing start, 2 sizing end, 3 moving (IsMoving), 4 creating
        /// (IsCreating).
        /// </summary>
        int IsSizing = 0;
        bool _showHours = true;
        
        int _headerHeight = 16;
	    /// <summary>
	    /// Right-click menu for a selection of real appointments; _createContextMenu is used when
	    /// the placeholder is selected.
	    /// </summary>
	    private ContextMenuStrip _editContextMenu;
	    private ContextMenuStrip _createContextMenu;
	    #endregion

		#region Private

		/// <summary>
		/// A Monday once the StartDate setter has run; _endDate is likewise a Sunday.
		/// </summary>
		private DateTime _startDate;
		private DateTime _endDate;

	    #endregion

        #region ctor

        /// <summary>
        /// The default range runs from the Monday on or before today to the Sunday on or after one
        /// month later; the StartDate and EndDate setters do that snapping.
        /// </summary>
        public MonthCalendarControl()
        {
            StartDate = DateTime.Today;
            EndDate = DateTime.Today.AddMonths(1);
            DoubleBuffered = true;
            InitializeComponent();
        }

	    #endregion

        #region Public Methods

	    protected override void OnResize(EventArgs e)
	    {
	        // Column width and row height derive from the client size, so every resize needs a
	        // full repaint.
	        Invalidate();
	        base.OnResize(e);
	    }

	    protected override void OnPaint(PaintEventArgs pe)
	    {
	        var g = pe.Graphics;
	        // Screen painting goes through the same Draw used by Draw(Graphics, Rectangle), so
	        // both outputs match.
	        Draw(pe.Graphics);

	        base.OnPaint(pe);
	    }

	    /// <summary>
	    /// Hides the base property with new, so only code using this class's type sees the
	    /// override; ColumnWidth, RowHeight and layout read it. Setting Rectangle.Empty removes the
	    /// override.
	    /// </summary>
	    public new Rectangle ClientRectangle
	    {
	        get
	        {
	            if (_rectOverride.HasValue)
	            {
	                return _rectOverride.Value;
	            }
	            else
	            {
	                return base.ClientRectangle;
	            }
	        }
	        set
	        {
	            if (value == Rectangle.Empty)
	            {
	                _rectOverride = null;
	            }
	            else
	            {
	                _rectOverride = value;
	            }
	        }
	    }

        /// <summary>
        /// Lays out first so Rects match the current size and dates, then paints in three passes:
        /// cells with headers, appointment bars, and selection marks on top.
        /// </summary>
        public void Draw(Graphics g)
        {
            LayoutAllDayEvent();
            
            // Draw headers
            var day = StartDate;
            // Cells are filled row by row from StartDate, one day per cell, so the cell at row i,
            // column j is StartDate plus 7i + j days.
            for (var i = 0; i < LineCount; i++)
            {
                for (var j = 0; j < 7; j++)
                {
                    var rect = new Rectangle(ColumnWidth * j, RowHeight * i, ColumnWidth, RowHeight);
                    // Days outside the middle month of the range get the renderer's out-of-month
                    // look.
                    renderer.DrawMonthDay(g, rect, IsInMonth(day));

                    var rectH = rect;
                    rectH.Height = HeaderHeight;
                    renderer.DrawDayHeader(g, rectH, day);

                    
                    day = day.AddDays(1);
                }
            }            

            // Draw all-day events
            foreach (var item in Items)
            {
                // The placeholder has no bar; the selection pass draws it.
                if (item == _temporaryAppointment)
                    continue;

                // A bar that wraps across weeks has one rectangle per week row.
                foreach (var _rect in item.Rects)
                {
                    var rect = _rect;
                    // Trimming 2 pixels leaves a gap between bars stacked EventHeight apart.
                    rect.Height -= 2;

                    // The fill colour is the border colour mixed with white through the renderer's
                    // InterpolateColors.
                    var col = AbstractRenderer.InterpolateColors(item.BorderColor, Color.White, 0.9f); ;
                    g.FillRectangle(new SolidBrush(col), rect);
                    // Items shown as available get a white diagonal hatch over the fill.
                    if (item.ShowAsAvailable)
                    {
                        using (var brush = new HatchBrush(HatchStyle.WideDownwardDiagonal, Color.White, Color.Transparent))
                        {
                            g.FillRectangle(brush, rect);
                        }
                    }
                    g.DrawRectangle(new Pen(item.BorderColor), rect);

                    // The title goes in the top half; the time line below starts 3 pixels above
                    // the lower half. Example: EventHeight 32 gives a 30-pixel bar, halves of 15,
                    // and a time box starting 12 pixels down.
                    rect.Height /= 2;
                    g.DrawString(item.Title, renderer.BaseFont, Brushes.Black, rect);
                    rect.Y += rect.Height - 3;
                    var sf = new StringFormat();
                    sf.Alignment = StringAlignment.Far;

                    // Spans of 24 hours or more read "Whole day"; shorter ones show start and end
                    // as HH:mm.
                    if (item.Span.TotalDays >= 1)
                    {
                        g.DrawString("Whole day", renderer.BaseFont, Brushes.Gray, rect, sf);
                    }
                    else
                    {
                        g.DrawString(item.StartDate.ToString("HH:mm") + " - " + item.EndDate.ToString("HH:mm"), renderer.BaseFont, Brushes.Gray, rect, sf);
                    }
                }

            }

            // Draw selection
            foreach (var item in _selection)
            {
                if (item is TemporaryAppointment) continue;

                renderer.DrawAppointmentSelection(g, item);
            }
            // Drawn last, so the placeholder sits above cells and bars.
            if (_selection.Contains(_temporaryAppointment))
            {
                renderer.DrawTemporaryAppointment(g, _temporaryAppointment);
            }
        }

        #endregion
        #region Input

        List<Appointment> Items
        {
            get
            {
                return _items;
            }
        }

		/// <summary>
		/// Selected appointments in click order; this can include the placeholder.
		/// </summary>
		List<Appointment> _selection = new List<Appointment>();

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Capture keeps move and up events coming if the pointer leaves the control during a
            // drag; lmp and o_lmp both start at the press point.
            Capture = true;
            lmp = new Point(e.X, e.Y);
            o_lmp = lmp;

            if (e.Button == MouseButtons.Left)
            {
                var hit = this.HitTest(e.X, e.Y);
                // On an already selected item, a resize handle narrows the selection to that item
                // and picks start (1) or end (2); otherwise the whole selection moves. If both
                // handles contain the point, the end wins because it is tested second.
                if (_selection.Contains(hit))
                {
                    IsSizing = 0;
                    if (hit.SizeRect1.Contains(e.X, e.Y))
                    {
                        _selection.Clear();
                        _selection.Add(hit);
                        IsSizing = 1;
                    }
                    if (hit.SizeRect2.Contains(e.X, e.Y))
                    {
                        _selection.Clear();
                        _selection.Add(hit);
                        IsSizing = 2;
                    }
                    if (IsSizing == 0)
                    {
                        IsMoving = true;
                    }
                }
                else
                {
                    // Do the selection
                    if (ModifierKeys != Keys.Control && ModifierKeys != Keys.Shift)
                    {
                        // ModifierKeys must equal Control or Shift alone to add to the selection;
                        // any other state, Ctrl+Shift included, clears it here and drops the
                        // placeholder.
                        _selection.Clear();
                        if (Items.Contains(_temporaryAppointment))
                            Items.Remove(_temporaryAppointment);
                    }

                    // Every item with a rectangle under the point joins the selection, in list
                    // order.
                    foreach (var item in Items)
                    {
                        foreach (var rect in item.Rects)
                        {
                            if (rect.Contains(e.X, e.Y))
                            {
                                _selection.Add(item);
                            }
                        }
                    }
                    if (_selection.Count > 0)
                    {
                        IsMoving = true;
                    }
                    else
                    {
                        IsCreating = true;
                        

                        _temporaryAppointment.StartDate = DateTime.MinValue;
                        _temporaryAppointment.EndDate = DateTime.MaxValue;

                        // The placeholder starts on the clicked cell's day and lasts 30 minutes.
                        _temporaryAppointment.StartDate = GetTimeFromMouse(e.X, e.Y);
                        _temporaryAppointment.EndDate = _temporaryAppointment.StartDate.AddMinutes(30);

                        if (!_selection.Contains(_temporaryAppointment))
                            _selection.Add(_temporaryAppointment);
                        if (!Items.Contains(_temporaryAppointment))
                            Items.Add(_temporaryAppointment);

                        // Mode 2 replaces IsCreating's value, so dragging after the press
                        // stretches the placeholder's end by whole days.
                        IsSizing = 2;
                    }
                }
                Invalidate();
            }

            base.OnMouseDown(e);
        }


        /// <summary>
        /// Maps a point to the day of its cell, at StartDate's time of day. Example: ColumnWidth
        /// 100, RowHeight 80, point (250, 170) gives row 2, column 2, so StartDate plus 16 days.
        /// </summary>
        private DateTime GetTimeFromMouse(int x, int y)
        {
            var row = y / RowHeight;
            var column = x / ColumnWidth;

            return StartDate.AddDays(column + row * 7);
        }

        /// <summary>
        /// Resize handles of selected items are checked before any bar, so a handle lying over
        /// another item's bar resolves to the selected item. Bars are then checked in list order,
        /// and null means nothing is under the point.
        /// </summary>
        Appointment HitTest(int x, int y)
        {
            foreach (var item in _selection)
            {
                var rect = item.SizeRect1;
                if (rect.Contains(x, y))
                {
                    return item;
                }
                else if (item.SizeRect2.Contains(x, y))
                {
                    return item;
                }
            }
            foreach (var item in Items)
            {
                foreach (var rect in item.Rects)
                {
                    if (rect.Contains(new Point(x, y)))
                        return item;
                }
            }

            return null;
        }

		/// <summary>
		/// View over IsSizing; setting false resets any mode to 0, not only moving. IsCreating
		/// below works the same way with value 4.
		/// </summary>
		bool IsMoving
		{
			get
			{
				return IsSizing == 3;
			}
			set
			{
				if (value)
				{
					IsSizing = 3;
				}
				else
				{
					IsSizing = 0;
				}
			}
		}
		bool IsCreating
		{
			get
			{
				return IsSizing == 4;
			}
			set
			{
                if (value)
                {
                    IsSizing = 4;
                }
                else
                {
                    IsSizing = 0;
                }
			}
		}

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // More than one column from lmp shifts each selected item one day and advances lmp one
            // column; more than one row shifts seven days. Example: ColumnWidth 100, drag from x
            // 500 to 380: dx 120 moves items a day earlier and lmp.X becomes 400. At most one step
            // per axis per event, so a fast drag catches up over later events.
            if (IsMoving)
            {
                var dx = lmp.X - e.X;
                var dy = lmp.Y - e.Y;

                if (dx > ColumnWidth)
                {
                    foreach (var item in _selection)
                        item.Offset(new TimeSpan(-1, 0, 0, 0));
                    lmp.X -= ColumnWidth;
                    Invalidate();
                }
                else if (-dx > ColumnWidth)
                {
                    foreach (var item in _selection)
                        item.Offset(new TimeSpan(+1, 0, 0, 0));
                    lmp.X += ColumnWidth;
                    Invalidate();
                }

                if (dy > RowHeight)
                {
                    foreach (var item in _selection)
                        item.Offset(new TimeSpan(-7, 0, 0, 0));
                    lmp.Y -= RowHeight;
                    Invalidate();
                }
                else if (-dy > RowHeight)
                {
                    foreach (var item in _selection)
                        item.Offset(new TimeSpan(+7, 0, 0, 0));
                    lmp.Y += RowHeight;
                    Invalidate();
                }
            }
            else if (IsSizing > 0)
            {
                // Sizing uses the same thresholds, but mode 1 changes only StartDate and every
                // other mode only EndDate.
                var dx = lmp.X - e.X;
                var dy = lmp.Y - e.Y;

                if (Math.Abs(dx) > ColumnWidth)
                {
                    if (dx > ColumnWidth)
                    {
                        foreach (var item in _selection)
                            if (IsSizing == 1)
                                item.StartDate = item.StartDate.AddDays(-1);
                            else
                                item.EndDate = item.EndDate.AddDays(-1);
                        lmp.X -= ColumnWidth;
                        Invalidate();
                    }
                    else if (-dx > ColumnWidth)
                    {
                        foreach (var item in _selection)
                            if (IsSizing == 1)
                                item.StartDate = item.StartDate.AddDays(+1);
                            else
                                item.EndDate = item.EndDate.AddDays(+1);
                        lmp.X += ColumnWidth;
                        Invalidate();
                    }
                }
                if (Math.Abs(dy) > RowHeight)
                {
                    if (dy > RowHeight)
                    {
                        foreach (var item in _selection)
                            if (IsSizing == 1)
                                item.StartDate = item.StartDate.AddDays(-7);
                            else
                                item.EndDate = item.EndDate.AddDays(-7);
                        lmp.Y -= RowHeight;
                        Invalidate();
                    }
                    else if (-dy > RowHeight)
                    {
                        foreach (var item in _selection)
                            if (IsSizing == 1)
                                item.StartDate = item.StartDate.AddDays(+7);
                            else
                                item.EndDate = item.EndDate.AddDays(+7);
                        lmp.Y += RowHeight;
                        Invalidate();
                    }
                }
            }

            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Any drag mode ends on release, whatever the button.
            IsSizing = 0;
            IsMoving = false;
            Capture = false;

            int dx = o_lmp.X - e.X;
            int dy = o_lmp.Y - e.Y;

            if (e.Button == MouseButtons.Left)
            {
                // A press and release within 10 pixels that left only the placeholder selected,
                // with the pointer off it, discards the placeholder.
                if (Math.Abs(dx) < 10 && Math.Abs(dy) < 10 && _selection.Count == 1 && _selection.Contains(_temporaryAppointment)
                    && HitTest(e.X, e.Y) != _temporaryAppointment)
                {
                    _selection.Remove(_temporaryAppointment);
                    Items.Remove(_temporaryAppointment);
                    Invalidate();
                }
                // The placeholder stays in Items only while selected, so layout keeps giving it a
                // rectangle.
                if (!_selection.Contains(_temporaryAppointment) && Items.Contains(_temporaryAppointment))
                {
                    Items.Remove(_temporaryAppointment);
                }

                base.OnMouseUp(e);
            } if (e.Button == MouseButtons.Right)
            {

                // Internal context menu
                if (_selection.Count == 0)
                {
                    // A right button uses the selection left by earlier left clicks: none shows
                    // the control's ContextMenu, a selected placeholder shows CreateContextMenu,
                    // anything else EditContextMenu, each at the pointer and only if set. The
                    // placeholder check comes first, so a mixed selection also gets the create
                    // menu.
                    if (ContextMenu != null)
                        ContextMenu.Show(this, new Point(e.X, e.Y));
                }
                else if (_selection.Contains(_temporaryAppointment))
                {
                    if (CreateContextMenu != null)
                        CreateContextMenu.Show(this, new Point(e.X, e.Y));

                }
                else
                {
                    if (EditContextMenu != null)
                        EditContextMenu.Show(this, new Point(e.X, e.Y));

                }
            }
        }


        public ContextMenuStrip EditContextMenu
	    {
	        set { _editContextMenu = value; }
	        get { return _editContextMenu; }
	    }

	    public ContextMenuStrip CreateContextMenu
	    {
	        set { _createContextMenu = value; }
	        get { return _createContextMenu; }
	    }



        #endregion

	    #region Layout
	    
        /// <summary>
        /// Groups the sorted items into chains: an item that overlaps nothing in the current group
        /// starts a new one. Each item then takes a stacking level and becomes one or more per-row
        /// rectangles.
        /// </summary>
        public void LayoutAllDayEvent()
        {

			var items = Items;
            // Nothing to lay out; items[0] below needs at least one item.
            if (items.Count == 0) return;

            items.Sort(new AppointmentComparer());

            var current = items[0];

            var overlaps = new List<List<Appointment>>();
            overlaps.Add(new List<Appointment>());

            overlaps[overlaps.Count - 1].Add(current);
            
            for (int i = 1; i < items.Count; i++)
            {
                bool have = false;
                // Test all added to see if we intersect
                foreach (var item in overlaps[overlaps.Count - 1])
                {
                    if (item.Overlap(items[i]))
                    {
                        have = true;
                       
                    }
                }


                if (!have)
                {
                    overlaps.Add(new List<Appointment>());
                    current = items[i];
                }

                overlaps[overlaps.Count - 1].Add(items[i]);
            }


            foreach (var overlapped in overlaps)
            {
                // Calculate positions
                var maxLevel = 0;
                // maxLevel is one more than the largest number of group items that Overlap reports
                // for any day of the range. Example: three items on one Tuesday give 4, so levels
                // 0 to 3 are tried.
                for (DateTime dt = StartDate; dt <= EndDate; dt = dt.AddDays(1))
                {
                    int count = 1;
                    foreach (var item in overlapped)
                    {
                        if (item.Overlap(dt))
                        {
                            count++;
                        }
                    }
                    maxLevel = (int)Math.Max(count, maxLevel);
                }

                foreach (var item in overlapped)
                {
                    {
                        var x = item.StartDate.Date;
                        // Whole days from the first shown Monday times the column width. Example:
                        // StartDate Monday, item from Wednesday 10:00 to Friday 09:00 gives x1 = 2
                        // columns and width = 3 columns.
                        int x1 = (int)((x - StartDate.Date).TotalDays * ColumnWidth);

                        // One tick is taken off the end so an item ending at midnight does not
                        // claim the next day. Example: Monday 09:00 to Wednesday 00:00 gives two
                        // columns.
                        int width = (int)(((item.EndDate.AddTicks(-1).Date - item.StartDate.Date).TotalDays + 1) * ColumnWidth);
                        // An item that ends at the midnight it starts on still gets one full column.
                        if (width == 0) width = ColumnWidth;

                        int position = 0;
                        for (int y = 0; y < maxLevel; y++ )
                        {
                            bool can = true;
                            foreach (var v in overlapped)
                            {
                                // Only items earlier in group order are compared, so the first
                                // items claim the low levels; if no level is free, position stays
                                // 0.
                                if (item == v) break;
                                if (v.Overlap(item) && v.Position == y)
                                {
                                    can = false;
                                    break;
                                }
                            }

                            if (can)
                            {
                                position = (int)(y);
                                break;
                            }
                        }

                        item.Position = position;
                        item.Rects.Clear();

                        // Now compute if a single rect or mutiple rects
                        var maxW = ColumnWidth * 7;

                        int line = x1 / maxW;
                        x1 -= line * maxW;

                        // Levels beyond what fits under the header get no rectangles and are not
                        // drawn. Example: RowHeight 100, HeaderHeight 16, EventHeight 32 allow
                        // levels 0 and 1.
                        if (item.Position >= (RowHeight - HeaderHeight) / EventHeight)
                        {
                            item.Rects.Clear();
                        }
                        else if ((x1 + width) > ClientRectangle.Width)
                        {
                            // Wrapping: a first piece runs to the row end, then full-row pieces
                            // follow until the width is used. Example: maxW 700, x1 500, width 400
                            // gives a 198-pixel piece, then a 200-pixel piece on the next row.
                            item.Rects.Add(new Rectangle(x1 + 2, HeaderHeight 
                                + HeaderHeightOffset + (position * EventHeight) + (line * RowHeight), maxW - x1 - 2, EventHeight));

                            width -= maxW - x1;
                            do
                            {
                                x1 = 0;
                                line++;
                                item.Rects.Add(new Rectangle(x1, HeaderHeight + HeaderHeightOffset
								    + (position * EventHeight) + (line * RowHeight), Math.Min(width, maxW) - x1, EventHeight));

                                width -= maxW - x1;
                            } while (width > 0);
                        }
                        else
                        {
							// A bar on one row is inset 2 pixels on each side.
							item.Rects.Add(new Rectangle(x1 + 2, HeaderHeight + HeaderHeightOffset
								    + (position * EventHeight) + (line * RowHeight), width - 4, EventHeight));                        }
                        
                    }
                }

            }

        }

	    /// <summary>
	    /// Gap between the day header and the first bar level.
	    /// </summary>
	    public int HeaderHeightOffset
	    {
	        get
	        {
	            return _headerOffset;
	        }
	        set
	        {
	            _headerOffset = value;
	        }
	    }

        /// <summary>
        /// The stored value excludes the 12-pixel time line, which the getter adds and the setter
        /// removes while ShowHours is true. Example: setting 30 with ShowHours on stores 18, so
        /// turning ShowHours off then reads 18.
        /// </summary>
        public int EventHeight
        {
            set { _eventHeight = value - (ShowHours ? 12 : 0); }
            get { return _eventHeight + (ShowHours ? 12 : 0); }
        }

        public bool ShowHours
        {
            set { _showHours = value; }
            get { return _showHours; }
        }

        public int HeaderHeight
        {
            set { _headerHeight = value; }
            get { return _headerHeight; }
        }


        #endregion

        #region Dates

        /// <summary>
        /// Integer division leaves up to six pixels unused on the right. Example: width 703 gives
        /// 100.
        /// </summary>
        public int ColumnWidth
        {
            get
            {
                return ClientRectangle.Width / 7;
            }
        }

        public int RowHeight
        {
            get
            {
                // The client height is split evenly among the week rows.
                return ClientRectangle.Height / LineCount;
            }
        }

        /// <summary>
        /// With a Monday start and Sunday end, DaySpan is seven days per week less one. Example:
        /// Monday to the Sunday five weeks on is 34 days, so 4 + 1 = 5 rows.
        /// </summary>
        public int LineCount
        {
            get
            {
                return DaySpan / 7 + 1;
            }
        }

        int DaySpan
        {
            get
            {
                return (EndDate - StartDate).Days;
            }
        }

        public DateTime StartDate
        {
            get
            {
                return _startDate;
            }
            set
            {
                // Steps back to a Monday and keeps the time of day; EndDate is not touched.
                _startDate = value;
                while (_startDate.DayOfWeek != DayOfWeek.Monday)
                {
                    _startDate = _startDate.AddDays(-1);
                }
            }
        }

        public bool IsInMonth(DateTime date)
        {
            // The month of the range's middle day counts. Example: Monday 30 January to Sunday 5
            // March marks only February days; Monday 30 November to Sunday 3 January marks December.
            int month = StartDate.AddDays(DaySpan / 2).Month;

            if (date.Month == month)
            {
                return true;
            }

            return false;
        }

        public DateTime EndDate
        {
            set
            {
                // Steps forward to a Sunday and keeps the time of day.
                _endDate = value;
                while (_endDate.DayOfWeek != DayOfWeek.Sunday)
                {
                    _endDate = _endDate.AddDays(1);
                }
            }
            get
            {
                return _endDate;
            }
        }

        /// <summary>
        /// Adding a real appointment ends any creation in progress: the selection empties and the
        /// placeholder leaves Items.
        /// </summary>
        public void Add(IAppointment apt)
        {
            var appointment = new MonthAppointment(apt);

            Items.Add(appointment);
            Invalidate();
            
            _selection.Clear();
            if (Items.Contains(_temporaryAppointment))
                Items.Remove(_temporaryAppointment);
        }

        public void Remove(IAppointment a)
        {
            foreach (var item in Items)
            {
                // Matches by reference on the wrapped object. The break matters because removing
                // from the list and then continuing the foreach would throw.
                if (item.Impl == a)
                {
                    Items.Remove(item);
                    break;
                }
            }
            _selection.Clear();
            Invalidate();
        }

        public void Clear()
        {
            // Drops the placeholder too, since it lives in Items.
            Items.Clear();
            _selection.Clear();
            Invalidate();
        }

        public List<IAppointment> Selection
        {
            get
            {
                // Builds a new list on each read from the wrapped objects; a selected placeholder
                // contributes its own Impl.
                var impls = new List<IAppointment>();
                foreach (var item in _selection)
                {
                    impls.Add(item.Impl);
                }
                return impls;
            }
        }
        
        /// <summary>
        /// Renders at the given size on any Graphics: the override makes layout use that size, the
        /// clip keeps painting inside it, and finally removes the override. Item Rects keep that
        /// size's layout until the next paint.
        /// </summary>
        public void Draw(Graphics graphics, Rectangle rectangle)
        {
            try
            {
                ClientRectangle = rectangle;
                graphics.SetClip(new Rectangle(0, 0, rectangle.Width, rectangle.Height));
                Draw(graphics);
            }
            finally
            {
                ClientRectangle = Rectangle.Empty;
            }
        }
        #endregion

        #region Designer
        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
		private System.ComponentModel.IContainer components;
        #endregion
	}
}
