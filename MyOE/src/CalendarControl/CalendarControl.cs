/*
 * Draws a vertical stack of month grids, each eight rows of LineHeight pixels (title, weekday
 * letters, six Monday-first weeks), and turns mouse drags over them into a date-range selection.
 * Draw lays out as many month blocks as fit the control height, starting at CurrentBeginDate, and
 * DrawMonth paints each one. HitTest maps a point back to a date using the same block geometry, so
 * the two must change together. Mouse down sets both selection ends and mouse move drags the
 * second end. Mouse up may page the view, widens the selection to a week or month per
 * SelectionMode, and raises SelectionChange through FireSelectionChange.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MyOE.UI.Helper;

namespace CalendarControl
{
	/// <summary>
	/// Summary description for CalendarControl.
	/// </summary>
	public class CalendarControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Shared centred format for every day number, header and weekday letter, so text sits in
		/// the middle of its cell.
		/// </summary>
		private static StringFormat fmt;
		static CalendarControl()
		{
			fmt=new StringFormat(StringFormat.GenericDefault);
			fmt.Alignment=StringAlignment.Center;
			fmt.LineAlignment=StringAlignment.Center;
		}

		#region Members
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Always the first day of a month, because the CurrentBeginDate setter snaps to day 1; the
		/// time of day is kept.
		/// </summary>
		private DateTime _currentBeginDate;
		private ProfessionalColorTable _table=new ProfessionalColorTable();
		/// <summary>
		/// Anchor of the selection, set on mouse down, while _selectionSecond follows the drag, so
		/// either may be the earlier date.
		/// </summary>
		private DateTime _selectionFirst;
		private DateTime _selectionSecond;
		/// <summary>
		/// One row of a month block; a block is 8 rows (120 px), and DayWidth times 7 gives the
		/// fixed 147 px width.
		/// </summary>
		private int LineHeight=15;
		private int DayWidth=21;
		#endregion

		public CalendarControl()
		{
			
			InitializeComponent();
			SetStyle(ControlStyles.AllPaintingInWmPaint,true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer,true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			this.CurrentBeginDate=DateTime.Now;
		}

		/// <summary>
		/// Matched by exact equality against cell dates that have no time part, so a date carrying
		/// a time of day is never drawn bold; duplicates are skipped on add.
		/// </summary>
		List<DateTime> _highLightedDate=new List<DateTime>();
		public void AddHighlightedDate(DateTime date)
		{
			if(!_highLightedDate.Contains(date))
			{
				_highLightedDate.Add(date);
			}
		}

		/// <summary>
		/// Caps the height at ten month blocks (1200 px) and fixes the width to seven day columns;
		/// assigned values are ignored.
		/// </summary>
		public override Size MaximumSize
		{
			get
			{
				return new Size(DayWidth*7,LineHeight*8*10);
			}
			set
			{
			}
		}
		
		/// <summary>
		/// At least one month block tall (120 px).
		/// </summary>
		public override Size MinimumSize
		{
			get
			{
				return new Size(DayWidth*7,LineHeight*8);
			}
			set
			{
			}
		}


		private void DrawString(Graphics g, Rectangle rect, string text, bool bold)
		{
			Font fn=SystemFonts.DefaultFont;
			if(bold)
			{
				fn=new Font(fn, FontStyle.Bold);
			}
			g.DrawString(text,fn,SystemBrushes.ControlText,rect,fmt);
		}

		/// <summary>
		/// Example: y=200, x=50 gives block 1 (200/120), 80 px into it, week row 80/15-2=3 and
		/// column 2, so the result is the Monday on or before the next month's first day plus 23
		/// days. The result keeps CurrentBeginDate's time of day.
		/// </summary>
		public DateTime? HitTest(int x, int y)
		{
			// The title and weekday-letter rows of each month block return null.
			if(y <= LineHeight * 2)
			{
				return null;
			}
			int iMonthIndex = y / (LineHeight * 8);
			y -= iMonthIndex * (LineHeight * 8);
			int iDay = x / DayWidth;
			int iWeek =(y / LineHeight) - 2;
			if(iWeek < 0)
			{
				return null;
			}
			DateTime dt = GetStartingDayOfWeek(this.CurrentBeginDate.AddMonths(iMonthIndex));
			return dt.AddDays(iDay + (iWeek * 7));
		}

		public DateTime CurrentBeginDate
		{
			get
			{
				return _currentBeginDate;
			}
			set
			{
				DateTime theDate=value;
				// Example: 17 March 10:00 becomes 1 March 10:00.
				theDate=theDate.AddDays(-(theDate.Day-1));
				_currentBeginDate=theDate;
			}
		}
		public DateTime CurrentEndDate
		{
			get
			{
				// Counts only whole blocks: a height of 250 gives 250/120 = 2 months after the
				// begin date.
				return CurrentBeginDate.AddMonths(Height/(8*LineHeight));
			}
		}

		/// <summary>
		/// Returns the Monday on or before dt, so weeks run Monday to Sunday. Example: a Wednesday
		/// (DayOfWeek 3) moves back 2 days; Sunday (0) is special-cased to move back 6 rather than
		/// forward 1.
		/// </summary>
		public static DateTime GetStartingDayOfWeek(DateTime dt)
		{
			if(dt.DayOfWeek==DayOfWeek.Sunday)
			{
				return dt.AddDays(-7+1);
			}
			else
			{
				return dt.AddDays(-(int)dt.DayOfWeek+1);
			}
		}


		public void DrawMonth(Graphics g, Rectangle target, DateTime startdate, bool first, bool last)
		{
			startdate=startdate.Date;
			DateTime d=startdate;
			Rectangle header=target;
			header.Height=LineHeight;
			MyOERenderer.DrawGradientBack(g,header,MyOERenderer.ColorsTable.ToolStripGradientEnd);
			MyOERenderer.DrawGradientBorder(g,header,MyOERenderer.ColorsTable.ToolStripGradientEnd);
			string month=startdate.ToString("MMMM");
			// The year is shown only for months outside the current year.
			if(startdate.Year!=DateTime.Now.Year)
			{
				month=month+" "+startdate.ToString("yyyy");
			}
			DrawString(g, header, month,false);
			header.Y+=LineHeight;
			d=GetStartingDayOfWeek(startdate);
			// Starting a week early lets the weekday-letter loop advance d by seven days, leaving
			// d on the grid's first Monday for the week rows below.
			d=d.AddDays(-7);
			Rectangle dheader=header;
			dheader.Width=DayWidth;
			for(int i=0;i<7;i++)
			{
				string ds=d.ToString("ddd").Substring(0,1);
				d=d.AddDays(1);
				DrawString(g, dheader, ds,false);
				dheader.X+=DayWidth;
			}
			header.Y+=LineHeight;
			using(Pen pen=new Pen(_table.ToolStripGradientMiddle))
			{
				g.DrawLine(pen,header.X,header.Y,header.X+header.Width,header.Y);
			}
			for(int bi=0;bi<6;bi++)
			{
				Rectangle daterect=header;
				daterect.Width=DayWidth;
				for(int i=0;i<7;i++)
				{
					string v=d.ToString("%d");
					bool inrange=false;
					// Days from other months are drawn only in the first block (leading days) and
					// the last block (trailing days), so stacked blocks don't show the same date
					// twice; skipped cells stay blank.
					if((first || d>=startdate.Date) 
						&& (last || d.AddDays(1)<=startdate.Date.AddMonths(1)))
					{
						if(d.Date>=SelectionBegin && d.Date<=SelectionEnd)
						{
							MyOE.UI.Helper.MyOERenderer.DrawSelectedItem(g,daterect);
							inrange=true;
						}
						Font fn=SystemFonts.DefaultFont;
						Font boldFont=null;
						if(_highLightedDate.Contains(d))
						{
							boldFont=new Font(fn,FontStyle.Bold);
							fn=boldFont;
						}
						Brush b=SystemBrushes.WindowText;
						// Days outside the block's month are grey, but selected days always use
						// highlight text.
						if(d.Month<startdate.Month || d.Month>startdate.Month)
						{
							b=SystemBrushes.GrayText;
						}
						if(inrange)
						{
							b=SystemBrushes.HighlightText;
						}
						g.DrawString(v,fn,b,daterect,fmt);
						if(boldFont!=null)
						{
							boldFont.Dispose();
						}
						// The red outline is shrunk by one pixel so it stays inside the cell.
						if(d.Date==DateTime.Today)
						{
							Rectangle rect=daterect;
							rect.Width-=1;
							rect.Height-=1;
							g.DrawRectangle(Pens.Red,rect);
						}
					}
					daterect.X+=DayWidth;
					d=d.AddDays(1);
				}
				header.Y+=LineHeight;
			}
		}

		protected DateTime SelectionFirst
		{
			get
			{
				return _selectionFirst;
			}
			set
			{
				_selectionFirst=value;
			}
		}
		
		protected DateTime SelectionSecond
		{
			get
			{
				return _selectionSecond;
			}
			set
			{
				_selectionSecond=value;
			}
		}

		public event System.EventHandler SelectionChange;

		DateTime _orgSelectionFirst=DateTime.MinValue;
		DateTime _orgSelectionSecond=DateTime.MinValue;

		/// <summary>
		/// Raises the event only when either end differs from the values at the last call; that
		/// snapshot is updated only while a handler is attached.
		/// </summary>
		private void FireSelectionChange()
		{
			if(SelectionChange!=null)
			{
				if(_selectionFirst!=_orgSelectionFirst ||
					_selectionSecond != _orgSelectionSecond)
				{
					SelectionChange(this, new EventArgs());
				}
				_orgSelectionFirst=SelectionFirst;
				_orgSelectionSecond=SelectionSecond;
			}
		}
		
		/// <summary>
		/// Begin and End give the earlier and later end as dates, whichever way the user dragged.
		/// </summary>
		public DateTime SelectionBegin
		{
			get
			{
                if (SelectionFirst < SelectionSecond)
                {
                    return SelectionFirst.Date;
                }
                return SelectionSecond.Date;
			}
			set
			{
				// Pulls the second end up when it is earlier, so Begin does not come out later
				// than End through this setter.
				SelectionFirst=value;
				if(SelectionSecond<SelectionFirst)
				{
					SelectionSecond=value;
				}
			}
		}
		
		public DateTime SelectionEnd
		{
			get
			{
				if (SelectionFirst > SelectionSecond)
				{
                    return SelectionFirst.Date;
				}
                return SelectionSecond.Date;
			}
			set
			{
				SelectionSecond=value;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Draw(e.Graphics);
			base.OnPaint (e);
		}
		public void Draw(Graphics graphics)
		{
			graphics.FillRectangle(SystemBrushes.Window,ClientRectangle);
			Rectangle target=ClientRectangle;
			target.Height=LineHeight*8;
			// The first block also shows trailing days when the height leaves no room for a second
			// block (Height up to 240).
			DrawMonth(graphics,target,CurrentBeginDate,true,(Height>2*target.Height)?false:true);
			// Adds a block only while the next one fits with room to spare; its month offset is
			// its Y divided by 120. Example: Height 250 draws blocks at 0 and 120, and the second
			// is marked last because DisplayedMonths is 2.
			while(target.Y+target.Height+target.Height<Height)
			{
				target.Y+=target.Height;
				DrawMonth(graphics,target,CurrentBeginDate.AddMonths(target.Y/target.Height),false,(target.Y/target.Height)==DisplayedMonths-1);
			}
		}


		protected override void OnMouseDown(MouseEventArgs e)
		{
			if(e.Button==MouseButtons.Left)
			{
				DateTime? result = HitTest(e.X, e.Y);
				if(result!=null)
				{
					// A click collapses the selection to one day; OnMouseMove then moves only the
					// second end.
					SelectionFirst=result.Value;
					SelectionSecond=result.Value;
				}
			}
			base.OnMouseDown (e);
		}


		protected override void OnMouseMove(MouseEventArgs e)
		{
			if(e.Button==MouseButtons.Left)
			{
				DateTime? result = HitTest(e.X, e.Y);
				if(result!=null)
				{
					SelectionSecond=result.Value;
				}
				Invalidate();
			}
			base.OnMouseMove (e);
		}

		public int DisplayedMonths
		{
			get
			{
				return Height/(8*LineHeight);
			}
		}

		public void NextMonth()
		{
			// Shifts both selection ends without moving the displayed months.
			_selectionFirst=_selectionFirst.AddMonths(1);
			_selectionSecond=_selectionSecond.AddMonths(1);
			FireSelectionChange();
			Invalidate();
		}

		public void PreviousMonth()
		{
			_selectionFirst=_selectionFirst.AddMonths(-1);
			_selectionSecond=_selectionSecond.AddMonths(-1);
			FireSelectionChange();
			Invalidate();
		}
		public void NextWeek()
		{
			_selectionFirst=_selectionFirst.AddDays(7);
			_selectionSecond=_selectionSecond.AddDays(7);
			FireSelectionChange();
			Invalidate();
		}

		public void PreviousWeek()
		{
			_selectionFirst=_selectionFirst.AddDays(-7);
			_selectionSecond=_selectionSecond.AddDays(-7);
            FireSelectionChange();
			Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if(e.Button==MouseButtons.Left)
			{
				DateTime? result = HitTest(e.X, e.Y);
				// Equal ends mean a click rather than a drag; clicking a grey day before or after
				// the shown months pages the view one month toward it.
				if(result!=null && SelectionSecond==SelectionFirst)
				{
					int iMonthOffset=(result.Value.Year-CurrentBeginDate.Year)*12+result.Value.Month-CurrentBeginDate.Month;
					if(iMonthOffset<0)
					{
						CurrentBeginDate=CurrentBeginDate.AddMonths(-1);
					}
					else if(iMonthOffset>=DisplayedMonths)
					{
						CurrentBeginDate=CurrentBeginDate.AddMonths(1);
					}
				}
				if(e.Y<LineHeight)
				{
					//change month...
					if(e.X<Width/2)
					{
						CurrentBeginDate=CurrentBeginDate.AddMonths(-1);
					}
					else
					{
						CurrentBeginDate=CurrentBeginDate.AddMonths(1);
					}
				}
				if(SelectionSecond==SelectionFirst)
				{
					if(SelectionMode!=CalendarSelectionMode.SelectSingleDay)
					{
						if(SelectionMode==CalendarSelectionMode.SelectWholeWeek)
						{
							// Example: a click on Wednesday 12 June selects Monday 10 to Sunday 16
							// June in week mode, or 1 to 30 June in month mode.
							SelectionFirst=GetStartingDayOfWeek(SelectionBegin);
							SelectionSecond=GetStartingDayOfWeek(SelectionEnd).AddDays(6);
						}
						else if(SelectionMode==CalendarSelectionMode.SelectWholeMonth)
						{
							SelectionFirst=SelectionBegin.AddDays(1-SelectionBegin.Date.Day);
							SelectionSecond=SelectionFirst.AddMonths(1).AddDays(-1);
						}
					}
				}
				FireSelectionChange();
			}
			Invalidate();
			base.OnMouseUp (e);
		}

		public enum CalendarSelectionMode {SelectSingleDay, SelectWholeWeek, SelectWholeMonth}
		private CalendarSelectionMode _selectionMode=CalendarSelectionMode.SelectSingleDay;
		
		public CalendarSelectionMode SelectionMode
		{
			get
			{
				return _selectionMode;
			}
			set
			{
				_selectionMode=value;
			}
		}

		public void ClearHighlighted()
		{
			_highLightedDate.Clear();
			Invalidate();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// UserControl1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "UserControl1";
			this.Size = new System.Drawing.Size(252, 230);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
