/*
 * Shows a non-activating balloon that lists one ProgressLine row per top-level task and totals
 * their progress. CreateSubTask adds a row to the scrolling panel and increments the open-task
 * count. Each row reports value, maximum and minimum changes to the balloon as deltas, because
 * ReportChildProgressValue is always true. When rows terminate, ChildTaskTerminated counts down;
 * at zero or below it resets the totals and raises AllTaskFinished. Errors reported by rows are
 * only collected in Errors. CalcLayout sizes the panel to fit its rows and is called back whenever
 * a row's layout changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MyOE.Utils;
using BalloonLibrary;

namespace MyOE.UI.Progress
{
	public class ProgressBalloon : BalloonForm, IParentProgressNotification
	{
		/// <summary>
		/// Pairs an HTML error text with the handler for links in it; ReportError appends one per
		/// call.
		/// </summary>
		public class Error
		{
			public Error(string htmltext, LinkClickedHandler handler)
			{
				HtmlError = htmltext;
				LinkHandler = handler;
			}

			private string _htmlError;

			public string HtmlError
			{
				get { return _htmlError; }
				set { _htmlError = value; }
			}

			private LinkClickedHandler _handler;

			public LinkClickedHandler LinkHandler
			{
				get { return _handler; }
				set { _handler = value; }
			}
		}

		private List<Error> _errors = new List<Error>();

		public List<Error> Errors
		{
			get { return _errors; }
			set { _errors = value; }
		}

		public ProgressBalloon()
		{
			InitializeComponent();
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.Opaque, true);
			SetStyle(ControlStyles.UserMouse, true);
			SetStyle(ControlStyles.ContainerControl, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			// Forcing the handle here lets InvokeRequired and Invoke work from worker threads
			// before the balloon is first shown; without a handle, InvokeRequired returns false
			// and calls would run on the wrong thread.
			this.CreateHandle();
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// Showing the balloon therefore does not take focus from the active window.
				cp.ExStyle |= 0x08000000; // Turn on WS_EX_NOACTIVATE
				return cp;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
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

		private System.Windows.Forms.Panel progressPanel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.progressPanel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// progressPanel
			// 
			this.progressPanel.AutoScroll = true;
			this.progressPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.progressPanel.BackColor = System.Drawing.SystemColors.Info;
			this.progressPanel.Location = new System.Drawing.Point(8, 4);
			this.progressPanel.Name = "progressPanel";
			this.progressPanel.Size = new System.Drawing.Size(360, 237);
			this.progressPanel.TabIndex = 8;
			// 
			// ProgressBalloon
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(375, 265);
			this.Controls.Add(this.progressPanel);
			this.InnerRectangle = new Rectangle(7, 7, 361, 231);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "ProgressBalloon";
			this.Controls.SetChildIndex(this.progressPanel, 0);
			this.ResumeLayout(false);

		}
		#endregion

		#region IParentProgressNotification 成员

		/// <summary>
		/// Count of rows created and not yet reported as terminated; shared with
		/// ChildTaskTerminated.
		/// </summary>
		private int _childTask;

		private delegate IProgressNotification CreateSubTaskInvoker(string taskname);

		public IProgressNotification CreateSubTask(string taskname)
		{
			// Uses synchronous Invoke so the new row can be returned to a worker thread.
			if (InvokeRequired)
			{
				CreateSubTaskInvoker invoker = CreateSubTask;
				return (IProgressNotification)Invoke(invoker, new object[] { taskname });
			}
			else
			{
				this._childTask++;
				ProgressLine line = new ProgressLine();
				line.CreateControl();
				line.TaskName = taskname;
				line.OwnerNotification = this;
				line.Dock = DockStyle.Top;
				line.OwnerPanel = this.progressPanel;
				progressPanel.Controls.Add(line);
				// Row heights feed CalcLayout, which rows trigger through ChildTaskListChanged.
				line.CalcLayout();
				return line;
			}
		}

		public event ProgressNotificationEvent MinimumChange;

		public event ProgressNotificationEvent MaximumChange;

		public event ProgressNotificationEvent CurrentValueChange;

		public event EventHandler AllTaskFinished;

		public void ChildTaskTerminated()
		{
			if (InvokeRequired)
			{
				MethodInvoker invoker = ChildTaskTerminated;
				Invoke(invoker);
			}
			else
			{
				_childTask--;
				// Using <= 0 means an extra termination still resets. The backing fields are
				// cleared directly, so no change events fire for the reset.
				if (_childTask <= 0)
				{
					_currentValue = 0;
					_maximum = 0;
					_minimum = 0;
					if (AllTaskFinished != null)
						AllTaskFinished(this, new EventArgs());
				}
			}
		}

		public void ChildTaskListChanged()
		{
			this.CalcLayout();
			Application.DoEvents();
		}

		public void CalcLayout()
		{
			if (InvokeRequired)
			{
				MethodInvoker invoker = CalcLayout;
				// Posted with BeginInvoke, so worker threads do not wait for the relayout.
				BeginInvoke(invoker);
			}
			else
			{
				int height = 0;
				foreach (Control c in progressPanel.Controls)
				{
					height += c.Height;
				}
				// Height is the sum of row heights, capped at 300; for example, two rows of 169
				// give 338, so the panel is 300 and AutoScroll shows the rest.
				progressPanel.Height = Math.Min(height, 300);
				progressPanel.PerformLayout();
				Rectangle rect = this.InnerRectangle;
				rect.Height = progressPanel.Height;
				this.InnerRectangle = rect;
				Application.DoEvents();
				// The panel is pinned to the resized inner rectangle's top-left corner.
				progressPanel.Location = new Point(this.InnerRectangle.X, this.InnerRectangle.Y);
			}
		}

		#endregion

		#region IProgressNotification 成员

		public BalloonLibrary.BalloonForm InnerForm
		{
			get { return this; }
		}

		public bool ShowSubTask
		{
			get
			{
				// Always false, and the setter ignores its value.
				return false;
			}
			set
			{
			}
		}

		private long _currentValue;

		public long CurrentValue
		{
			get
			{
				return _currentValue;
			}
			set
			{
				_currentValue = value;
				if (this.CurrentValueChange != null)
					this.CurrentValueChange(this);
			}
		}

		private long _maximum;

		public long Maximum
		{
			get
			{
				return _maximum;
			}
			set
			{
				_maximum = value;
				if (this.MaximumChange != null)
					this.MaximumChange(this);
			}
		}

		private long _minimum;

		public long Minimum
		{
			get
			{
				return _minimum;
			}
			set
			{
				_minimum = value;
				if (this.MinimumChange != null)
					this.MinimumChange(this);
			}
		}

		private string _statusText;
		private string _taskName = "";

		public string StatusText
		{
			get
			{
				return _statusText;
			}
			set
			{
				_statusText = value;
			}
		}

		public string TaskName
		{
			get
			{
				return _taskName;
			}
			set
			{
				_taskName = value;
			}
		}

		public string ReportError(string htmlerror, LinkClickedHandler handler)
		{
			// Errors are only stored here, not displayed; the text is returned unchanged.
			_errors.Add(new Error(htmlerror, handler));
			return htmlerror;
		}

		#endregion

		#region IParentProgressNotification 成员

		public void TaskTerminated()
		{
		}

		#endregion

		#region IProgressProvider 成员

		public void Remove()
		{
			if (InvokeRequired)
			{
				MethodInvoker invoker = Remove;
				Invoke(invoker);
			}
			else
			{
				// The balloon is only hidden; its rows and totals stay as they are.
				Visible = false;
			}
		}

		public bool ContinueTask()
		{
			// Root of the ContinueTask chain, so rows never get a stop request from here.
			return true;
		}

		#endregion

		protected override Control.ControlCollection CreateControlsInstance()
		{
			return base.CreateControlsInstance();
		}

		public bool ContainsTask(string name)
		{
			// Every control in the panel is cast to ProgressLine; any other control type would
			// throw.
			foreach (ProgressLine line in this.progressPanel.Controls)
			{
				if (line.TaskName == name)
					return true;
			}
			return false;
		}

		#region IParentProgressNotification 成员

		public bool ReportChildProgressValue
		{
			get
			{
				// Rows always forward their value changes as deltas to the balloon.
				return true;
			}
			set
			{
			}
		}

		#endregion
	}
}
