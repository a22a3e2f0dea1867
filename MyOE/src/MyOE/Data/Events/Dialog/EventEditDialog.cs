/*
 * Edits a single calendar event in a modal form. The constructor fills the calendar combo box from
 * the shared events-source repository, and assigning CurrentItem copies the item's fields into the
 * controls. The BeginDate and EndDate getters combine a date picker's day with the time typed in
 * an hour combo box, and throw ArgumentException when that time cannot be parsed. OK calls
 * UpdateData(true), which writes the controls back onto the same item and saves it if it has an
 * ID; any exception there plays a sound and keeps the form open. OnDateChanged redraws the
 * duration label whenever a date or time control changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MyOE.Data.Events.Dialog
{
	public class EventEditDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.DateTimePicker endDate;
		private System.Windows.Forms.DateTimePicker beginDate;

		private System.Windows.Forms.Label lblBeginDate;
		private System.Windows.Forms.TextBox txtEventTitle;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnPeriodic;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.CheckBox chkAllDayEvent;
		private System.Windows.Forms.Label label4;

		private UI.Controls.ImageComboBox calendarListComboBox;
		private System.Windows.Forms.Label label5;
		private UI.Controls.SheetPreviewControl sheetPreviewControl1;
		private System.Windows.Forms.ComboBox beginHour;
		private System.Windows.Forms.ComboBox endHour;
		private quavitra.HtmlControlEditor htmlDescription;
		private System.Windows.Forms.Label lblDuration;

		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtLocation;
		private System.Windows.Forms.CheckBox chkShowAsAvailable;

		/// <summary>
		/// UpdateData reads and writes this item directly, so CurrentItem must be set before the
		/// form is used. Otherwise every UpdateData call dereferences null, and OK only plays a
		/// sound.
		/// </summary>
		private MyOE.Data.Events.EventItem _currentItem;

		public EventEditDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			MyOE.Data.Events.EventsSourceRepository rep = GlobalRepositories.EventsSource;
			rep.CreateListFromDB();

			foreach (MyOE.Data.Events.EventsSourceItem item in rep)
			{
				// Only calendars that allow publishing can be chosen as a target.
				if (item.AllowPublish)
					this.calendarListComboBox.Items.Add(item);
			}
		}

		#region Accessor

		public EventItem CurrentItem
		{
			get { return _currentItem; }
			// Setting the item also fills every control from it.
			set 
			{ 
				_currentItem = value;
				UpdateData(false);
			}
		}

		public DateTime BeginDate
		{
			get 
			{
				// Starts from the picker's day at midnight, so the time comes only from beginHour.
				// With the whole-day box checked, the result stays at 00:00.
				DateTime dt = this.beginDate.Value.Date;

				if (!chkAllDayEvent.Checked)
				{
					try
					{
						// Expects "H:mm", for example "9:30" gives 9 h 30 min. Text with no colon
						// fails on time[1] and ends in the catch.
						string[] time = beginHour.Text.Split(':');
						// Values are not range-checked: "25:90" adds 25 h and 90 min, giving 02:30
						// on the next day.
						int hours = int.Parse(time[0]);
						int minutes = int.Parse(time[1]);

						dt = dt.AddHours(hours);
						dt = dt.AddMinutes(minutes);
						beginHour.ForeColor = SystemColors.WindowText;
					}
					catch 
					{ 
						// Marks the field red and rethrows, so the OK handler keeps the dialog
						// open.
						beginHour.ForeColor = Color.Red;
						throw new ArgumentException("Invalid hour format"); 
					}
				}

				return dt;
			}
			set 
			{
				// The picker keeps the full value, and the time is written as "HH:mm" (14:05
				// becomes "14:05"), which the getter parses back at minute precision.
				this.beginDate.Value = value;
				beginHour.Text = value.ToString("HH:mm");
			}
		}

		public DateTime EndDate
		{
			get 
			{
				// Same parsing as BeginDate, applied to the end picker and endHour.
				DateTime dt = this.endDate.Value.Date;

				if (!chkAllDayEvent.Checked)
				{
					try
					{
						string[] time = endHour.Text.Split(':');
						int hours = int.Parse(time[0]);
						int minutes = int.Parse(time[1]);

						dt = dt.AddHours(hours);
						dt = dt.AddMinutes(minutes);
						endHour.ForeColor = SystemColors.WindowText;
					}
					catch 
					{ 
						endHour.ForeColor = Color.Red;
						throw new ArgumentException("Invalid hour format"); 
					}
				}

				return dt;
			}
			set 
			{
				this.endDate.Value = value;
				endHour.Text = value.ToString("HH:mm");
			}
		}

		#endregion

		private void UpdateData(bool bUpdate)
		{
			if (bUpdate)
			{
				#region Update des données

                // Title and description are assigned before the times are parsed, so a bad time
                // leaves them already set on CurrentItem.
                CurrentItem.Title = txtEventTitle.Text;
                CurrentItem.Description = htmlDescription.GetDocumentSource();

                // The begin time is parsed before the end time, so a bad end time leaves BeginDate
                // already changed as well.
                CurrentItem.BeginDate = BeginDate;
                CurrentItem.EndDate = EndDate;
                
                // Whole-day events are stored with an exclusive end at midnight: a
                // Monday-to-Tuesday event is saved as Monday 00:00 to Wednesday 00:00. The load
                // path below undoes the added day.
                if (chkAllDayEvent.Checked)
                {
                    CurrentItem.EndDate = CurrentItem.EndDate.AddDays(1);
					CurrentItem.BeginDate = CurrentItem.BeginDate.Date;
					CurrentItem.EndDate = CurrentItem.EndDate.Date;
                }

                // Dates entered in the wrong order are swapped rather than rejected.
                if (CurrentItem.BeginDate > CurrentItem.EndDate)
                {
                    // With whole-day events the swap runs after the added day: 5th to 3rd becomes
                    // 5th to 4th 00:00, then 4th to 5th.
                    DateTime swapDate = CurrentItem.BeginDate;
                    CurrentItem.BeginDate = CurrentItem.EndDate;
                    CurrentItem.EndDate = swapDate;
                }

                // A zero-length event gets 15 minutes, so the end is always later than the begin.
                if (CurrentItem.BeginDate == CurrentItem.EndDate)
                    CurrentItem.EndDate = CurrentItem.EndDate.AddMinutes(15);

                CurrentItem.WholeDayEvent = this.chkAllDayEvent.Checked;
                // The result is null when no calendar is selected.
                CurrentItem.Source = calendarListComboBox.SelectedItem as EventsSourceItem;
				CurrentItem.Location = txtLocation.Text;
				// Only Tentative is kept. Any other transparency value loads as unchecked and is
				// saved as None.
				CurrentItem.Transparency = chkShowAsAvailable.Checked ? EventItem.EventTransparency.Tentative : EventItem.EventTransparency.None;
				
				// Only an item that already has an ID is written to the database here.
				if (CurrentItem.ID != null)
					CurrentItem.UpdateDB();
				
				#endregion
			}
			else
			{
				#region Update de l'ui

				txtEventTitle.Text = CurrentItem.Title;
      			htmlDescription.LoadDocument(CurrentItem.Description);

				// Each assignment to a date or time control raises OnDateChanged, so the label can
				// briefly show a duration against the old end. The final EndDate assignment below
				// computes it again. Checked is set before EndDate, so that recalculation already
				// knows whether the event is whole-day.
				this.BeginDate = CurrentItem.BeginDate;
				this.chkAllDayEvent.Checked = CurrentItem.WholeDayEvent;
				this.txtLocation.Text = CurrentItem.Location;
				chkShowAsAvailable.Checked = (CurrentItem.Transparency == EventItem.EventTransparency.Tentative);

				// Reverses the exclusive end used when saving, so the picker shows the last day of
				// the event.
				if (CurrentItem.WholeDayEvent)
					EndDate = CurrentItem.EndDate.Date.AddDays(-1);
				else
					EndDate = CurrentItem.EndDate;

				// An item with no Url gets the default calendar selected, otherwise its own
				// source.
				if (CurrentItem.Url == null)
					calendarListComboBox.SelectedItem = GlobalRepositories.EventsSource.DefaultEventsSource;
				else
					calendarListComboBox.SelectedItem = CurrentItem.Source;

				#endregion
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.endDate = new System.Windows.Forms.DateTimePicker();
			this.beginDate = new System.Windows.Forms.DateTimePicker();
			this.lblBeginDate = new System.Windows.Forms.Label();
			this.txtEventTitle = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btnPeriodic = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.chkAllDayEvent = new System.Windows.Forms.CheckBox();
			this.label4 = new System.Windows.Forms.Label();
			this.calendarListComboBox = new MyOE.UI.Controls.ImageComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.sheetPreviewControl1 = new MyOE.UI.Controls.SheetPreviewControl();
			this.beginHour = new System.Windows.Forms.ComboBox();
			this.endHour = new System.Windows.Forms.ComboBox();
			this.htmlDescription = new quavitra.HtmlControlEditor();
			this.lblDuration = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.txtLocation = new System.Windows.Forms.TextBox();
			this.chkShowAsAvailable = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// endDate
			// 
			this.endDate.CustomFormat = "";
			this.endDate.Location = new System.Drawing.Point(89, 73);
			this.endDate.Name = "endDate";
			this.endDate.Size = new System.Drawing.Size(160, 20);
			this.endDate.TabIndex = 0;
			this.endDate.ValueChanged += new System.EventHandler(this.OnDateChanged);
			// 
			// beginDate
			// 
			this.beginDate.CustomFormat = "";
			this.beginDate.Location = new System.Drawing.Point(89, 46);
			this.beginDate.Name = "beginDate";
			this.beginDate.Size = new System.Drawing.Size(160, 20);
			this.beginDate.TabIndex = 0;
			this.beginDate.ValueChanged += new System.EventHandler(this.OnDateChanged);
			// 
			// lblBeginDate
			// 
			this.lblBeginDate.BackColor = System.Drawing.Color.Transparent;
			this.lblBeginDate.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblBeginDate.Location = new System.Drawing.Point(24, 47);
			this.lblBeginDate.Name = "lblBeginDate";
			this.lblBeginDate.Size = new System.Drawing.Size(59, 16);
			this.lblBeginDate.TabIndex = 1;
			this.lblBeginDate.Text = "Begin Date:";
			// 
			// txtEventTitle
			// 
			this.txtEventTitle.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.txtEventTitle.Location = new System.Drawing.Point(89, 20);
			this.txtEventTitle.Name = "txtEventTitle";
			this.txtEventTitle.Size = new System.Drawing.Size(600, 20);
			this.txtEventTitle.TabIndex = 3;
			this.txtEventTitle.Text = "textBox1";
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(24, 23);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Event title: ";
			// 
			// btnPeriodic
			// 
			this.btnPeriodic.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.btnPeriodic.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnPeriodic.Enabled = false;
			this.btnPeriodic.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnPeriodic.Location = new System.Drawing.Point(609, 73);
			this.btnPeriodic.Name = "btnPeriodic";
			this.btnPeriodic.Size = new System.Drawing.Size(80, 21);
			this.btnPeriodic.TabIndex = 5;
			this.btnPeriodic.Text = "Periodic...";
			this.btnPeriodic.Visible = false;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(609, 408);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 24);
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOk
			// 
			this.btnOk.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOk.Location = new System.Drawing.Point(523, 408);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(80, 24);
			this.btnOk.TabIndex = 7;
			this.btnOk.Text = "Ok";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// chkAllDayEvent
			// 
			this.chkAllDayEvent.BackColor = System.Drawing.SystemColors.Window;
			this.chkAllDayEvent.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.chkAllDayEvent.Location = new System.Drawing.Point(349, 70);
			this.chkAllDayEvent.Name = "chkAllDayEvent";
			this.chkAllDayEvent.Size = new System.Drawing.Size(128, 24);
			this.chkAllDayEvent.TabIndex = 10;
			this.chkAllDayEvent.Text = "Whole day event";
			this.chkAllDayEvent.UseVisualStyleBackColor = false;
			this.chkAllDayEvent.CheckedChanged += new System.EventHandler(this.chkAllDayEvent_CheckedChanged);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.BackColor = System.Drawing.Color.Transparent;
			this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label4.Location = new System.Drawing.Point(24, 100);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(49, 13);
			this.label4.TabIndex = 1;
			this.label4.Text = "Calendar";
			// 
			// calendarListComboBox
			// 
			this.calendarListComboBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.calendarListComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.calendarListComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.calendarListComboBox.ItemHeight = 17;
			this.calendarListComboBox.Location = new System.Drawing.Point(89, 97);
			this.calendarListComboBox.Name = "calendarListComboBox";
			this.calendarListComboBox.Size = new System.Drawing.Size(600, 23);
			this.calendarListComboBox.TabIndex = 9;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.BackColor = System.Drawing.Color.Transparent;
			this.label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label5.Location = new System.Drawing.Point(24, 71);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(55, 13);
			this.label5.TabIndex = 1;
			this.label5.Text = "End Date:";
			// 
			// sheetPreviewControl1
			// 
			this.sheetPreviewControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.sheetPreviewControl1.Location = new System.Drawing.Point(0, 0);
			this.sheetPreviewControl1.Name = "sheetPreviewControl1";
			this.sheetPreviewControl1.Size = new System.Drawing.Size(707, 445);
			this.sheetPreviewControl1.TabIndex = 11;
			// 
			// beginHour
			// 
			this.beginHour.FormattingEnabled = true;
			this.beginHour.Location = new System.Drawing.Point(255, 45);
			this.beginHour.Name = "beginHour";
			this.beginHour.Size = new System.Drawing.Size(88, 21);
			this.beginHour.TabIndex = 12;
			this.beginHour.TextChanged += new System.EventHandler(this.OnDateChanged);
			// 
			// endHour
			// 
			this.endHour.FormattingEnabled = true;
			this.endHour.Location = new System.Drawing.Point(255, 73);
			this.endHour.Name = "endHour";
			this.endHour.Size = new System.Drawing.Size(88, 21);
			this.endHour.TabIndex = 12;
			this.endHour.TextChanged += new System.EventHandler(this.OnDateChanged);
			// 
			// htmlDescription
			// 
			this.htmlDescription.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right);
			this.htmlDescription.DictionaryPath = null;
			this.htmlDescription.Dirty = false;
			this.htmlDescription.Location = new System.Drawing.Point(27, 148);
			this.htmlDescription.Name = "htmlDescription";
			this.htmlDescription.SelectedHTML = null;
			this.htmlDescription.Size = new System.Drawing.Size(662, 254);
			this.htmlDescription.SpellCheckingEnabled = true;
			this.htmlDescription.TabIndex = 13;
			// 
			// lblDuration
			// 
			this.lblDuration.AutoSize = true;
			this.lblDuration.BackColor = System.Drawing.Color.Transparent;
			this.lblDuration.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblDuration.Location = new System.Drawing.Point(349, 48);
			this.lblDuration.Name = "lblDuration";
			this.lblDuration.Size = new System.Drawing.Size(0, 13);
			this.lblDuration.TabIndex = 14;
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.Color.Transparent;
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label3.Location = new System.Drawing.Point(24, 129);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(80, 16);
			this.label3.TabIndex = 1;
			this.label3.Text = "Location: ";
			// 
			// txtLocation
			// 
			this.txtLocation.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.txtLocation.Location = new System.Drawing.Point(89, 126);
			this.txtLocation.Name = "txtLocation";
			this.txtLocation.Size = new System.Drawing.Size(600, 20);
			this.txtLocation.TabIndex = 3;
			this.txtLocation.Text = "txtLocation";
			// 
			// chkShowAsAvailable
			// 
			this.chkShowAsAvailable.AutoSize = true;
			this.chkShowAsAvailable.BackColor = System.Drawing.SystemColors.Window;
			this.chkShowAsAvailable.Location = new System.Drawing.Point(24, 408);
			this.chkShowAsAvailable.Name = "chkShowAsAvailable";
			this.chkShowAsAvailable.Size = new System.Drawing.Size(129, 17);
			this.chkShowAsAvailable.TabIndex = 15;
			this.chkShowAsAvailable.Text = "Show me as available";
			this.chkShowAsAvailable.UseVisualStyleBackColor = false;
			// 
			// EventEditDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnPeriodic;
			this.ClientSize = new System.Drawing.Size(707, 445);
			this.Controls.Add(this.chkShowAsAvailable);
			this.Controls.Add(this.lblDuration);
			this.Controls.Add(this.htmlDescription);
			this.Controls.Add(this.endHour);
			this.Controls.Add(this.beginHour);
			this.Controls.Add(this.chkAllDayEvent);
			this.Controls.Add(this.calendarListComboBox);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnPeriodic);
			this.Controls.Add(this.txtLocation);
			this.Controls.Add(this.txtEventTitle);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.lblBeginDate);
			this.Controls.Add(this.endDate);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.beginDate);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.sheetPreviewControl1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EventEditDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "Edit events...";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Handlers

		private void btnOk_Click(object sender, System.EventArgs e)
		{
			try
			{
				// If UpdateData throws, the two lines below are skipped, so DialogResult stays
				// unset and the form remains open.
				UpdateData(true);
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
			catch
			{
				// Every exception lands here, including a failed database save, and the only
				// feedback is the sound.
				System.Media.SystemSounds.Exclamation.Play();
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		#endregion
		
		private void chkAllDayEvent_CheckedChanged(object sender, System.EventArgs e)
		{
			if (chkAllDayEvent.Checked)
			{
				// The getters ignore the hour boxes when the box is checked, so they are disabled
				// to match.
				beginHour.Enabled = false;
				endHour.Enabled = false;
			}
			else
			{
				beginHour.Enabled = true;
				endHour.Enabled = true;
			}
		}

		private void OnDateChanged(object sender, System.EventArgs e)
		{
			try
			{
				// Both getters can throw on a bad time, which shows "Error!" here instead of a
				// duration.
				TimeSpan ts = this.EndDate - this.BeginDate;
                // The end date shown is inclusive, hence the added day: the 3rd to the 5th gives 2
                // + 1 = 3 days.
                if (chkAllDayEvent.Checked)
                    lblDuration.Text = ts.Days + 1 + " days";
                else
                    lblDuration.Text = (int)ts.TotalHours + " hours " + ts.Minutes % 60 + " minutes";
				lblDuration.ForeColor = SystemColors.WindowText;
            }
			catch 
			{
				lblDuration.Text = "Error!";
				lblDuration.ForeColor = Color.Red;
			}
		}
	}
}
