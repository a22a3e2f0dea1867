/*
 * Draws one task row containing a status label, a progress bar, a warning icon and an expander
 * arrow, above a panel that nests child rows. Each row passes its progress changes to its
 * OwnerNotification as deltas, so a parent's bar holds the sum of its children. Child rows come
 * from CreateSubTask, and _childTask counts the open ones. When the last child terminates, the row
 * completes itself through TaskTerminated, and completion goes up the chain. Layout changes go up
 * the same way: CalcLayout resizes the row and calls the owner's ChildTaskListChanged. Most public
 * members marshal onto the UI thread before they touch controls.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using MyOE.Utils;
using MyOE.UI.Controls;

namespace MyOE.UI.Progress
{
	/// <summary>
	/// 进程行
	/// </summary>
	public class ProgressLine : System.Windows.Forms.UserControl, IParentProgressNotification
	{
		private MyOE.UI.Controls.SmoothProgressBar progressBar;
		private System.Windows.Forms.Label statusText;
		private System.Windows.Forms.Panel taskPanel;
		private System.Windows.Forms.PictureBox btnShowDetails;
		public IParentProgressNotification OwnerNotification;
		/// <summary>
		/// Set only when the marshaled SetCurrentValue runs on the UI thread, so the getter can lag
		/// behind a recent set from another thread.
		/// </summary>
		private long _curValueCache = 0;
		private PictureBox errorImage;
		private static Bitmap _arrowRight;
		private static Bitmap _arrowDown;
		private static Bitmap _warnIcon;
		/// <summary>
		/// Panel this row sits in; Remove detaches the row from it.
		/// </summary>
		public Panel OwnerPanel;

		/// <summary>
		/// Bitmaps are loaded once and shared by every row.
		/// </summary>
		static ProgressLine()
		{
			_arrowDown = LoadBitmapFromResource("SolroVik.arrowdown.bmp");
			_arrowRight = LoadBitmapFromResource("SolroVik.arrowright.bmp");
			_warnIcon = LoadBitmapFromResource("SolroVik.warnicon.bmp");
		}

		public ProgressLine()
		{
			SetStyle(ControlStyles.UserMouse, true);
			SetStyle(ControlStyles.ContainerControl, true);
			SetStyle(ControlStyles.ResizeRedraw, true);

			InitializeComponent();

			btnShowDetails.Image = _arrowDown;
			errorImage.Image = _warnIcon;

			// There are no children yet and the row starts expanded, so the height becomes
			// taskPanel.Top, which is 24.
			CalcLayout();
		}

		#region 组件设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressLine));
			this.statusText = new System.Windows.Forms.Label();
			this.errorImage = new System.Windows.Forms.PictureBox();
			this.taskPanel = new System.Windows.Forms.Panel();
			this.btnShowDetails = new System.Windows.Forms.PictureBox();
			this.progressBar = new MyOE.UI.Controls.SmoothProgressBar();
			((System.ComponentModel.ISupportInitialize)(this.errorImage)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.btnShowDetails)).BeginInit();
			this.SuspendLayout();
			// 
			// progressBar
			// 
			this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.progressBar.BackColor = System.Drawing.SystemColors.Info;
			this.progressBar.Location = new System.Drawing.Point(16, 16);
			this.progressBar.Maximum = ((long)(0));
			this.progressBar.Minimum = ((long)(0));
			this.progressBar.Name = "progressBar";
			this.progressBar.ProgressColor = System.Drawing.SystemColors.Highlight;
			this.progressBar.Size = new System.Drawing.Size(288, 8);
			this.progressBar.TabIndex = 0;
			this.progressBar.Value = ((long)(0));
			// 
			// statusText
			// 
			this.statusText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.statusText.AutoEllipsis = true;
			this.statusText.Location = new System.Drawing.Point(16, 0);
			this.statusText.Name = "statusText";
			this.statusText.Size = new System.Drawing.Size(266, 16);
			this.statusText.TabIndex = 1;
			// 
			// errorImage
			// 
			this.errorImage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.errorImage.Image = ((System.Drawing.Image)(resources.GetObject("errorImage.Image")));
			this.errorImage.Location = new System.Drawing.Point(288, 0);
			this.errorImage.Name = "errorImage";
			this.errorImage.Size = new System.Drawing.Size(16, 16);
			this.errorImage.TabIndex = 2;
			this.errorImage.TabStop = false;
			this.errorImage.Visible = false;
			// 
			// taskPanel
			// 
			this.taskPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.taskPanel.Location = new System.Drawing.Point(8, 24);
			this.taskPanel.Name = "taskPanel";
			this.taskPanel.Size = new System.Drawing.Size(301, 142);
			this.taskPanel.TabIndex = 3;
			// 
			// btnShowDetails
			// 
			this.btnShowDetails.BackColor = System.Drawing.Color.Transparent;
			this.btnShowDetails.Location = new System.Drawing.Point(0, 0);
			this.btnShowDetails.Name = "btnShowDetails";
			this.btnShowDetails.Size = new System.Drawing.Size(16, 16);
			this.btnShowDetails.TabIndex = 4;
			this.btnShowDetails.TabStop = false;
			this.btnShowDetails.Visible = false;
			this.btnShowDetails.Click += new System.EventHandler(this.btnShowDetails_Click);
			// 
			// ProgressLine
			// 
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.btnShowDetails);
			this.Controls.Add(this.taskPanel);
			this.Controls.Add(this.errorImage);
			this.Controls.Add(this.statusText);
			this.Controls.Add(this.progressBar);
			this.Name = "ProgressLine";
			this.Size = new System.Drawing.Size(312, 169);
			((System.ComponentModel.ISupportInitialize)(this.errorImage)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.btnShowDetails)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region IProgressNotification 成员

		private bool _reportChildProgress = true;
		public bool ReportChildProgressValue
		{
			get { return _reportChildProgress; }
			set { _reportChildProgress = value; }
		}

		public event ProgressNotificationEvent CurrentValueChange;

		public long CurrentValue
		{
			get
			{
				return _curValueCache;
				
			}
			set
			{
				// The value is clamped to Maximum. The event fires on the caller's thread,
				// possibly before the posted update reaches the bar.
				SetCurrentValue(Math.Min(Maximum, value));
				if (CurrentValueChange != null)
					CurrentValueChange(this);
			}
		}

		private void SetCurrentValue(long value)
		{
			if (this.InvokeRequired)
				this.BeginInvoke(new SetValueInvoker(SetCurrentValue), new object[] { value });
			else
			{
				_curValueCache = value;
				if (OwnerNotification != null && OwnerNotification.ReportChildProgressValue)
				{
					// The owner receives the difference, not the value: if the bar is at 30 and
					// the new value is 50, the owner's CurrentValue rises by 20.
					OwnerNotification.CurrentValue += value - progressBar.Value;
				}
				progressBar.Value = value;
			}
		}

		public long Maximum
		{
			get
			{
				return progressBar.Maximum;
			}
			set
			{
				SetMaximum(value);
			}
		}

		private void SetMaximum(long val)
		{
			if ( this.InvokeRequired)
				this.Invoke(new SetValueInvoker(SetMaximum), new object[] { val });
			else
			{
				if (OwnerNotification != null && OwnerNotification.ReportChildProgressValue)
				{
					// The maximum uses the same delta rule. Invoke is synchronous here, so Maximum
					// reads correctly right after a set.
					OwnerNotification.Maximum += val - progressBar.Maximum;
				}
				progressBar.Maximum = val;
				if (MaximumChange != null)
					MaximumChange(this);
			}
		}

		public event ProgressNotificationEvent MaximumChange;

		public long Minimum
		{
			get
			{
				return progressBar.Minimum;
			}
			set
			{
				// Unlike the other setters, this one does not marshal, so it must be called on the
				// UI thread.
				if (OwnerNotification != null && OwnerNotification.ReportChildProgressValue)
				{
					OwnerNotification.Minimum += value - progressBar.Minimum;
				}
				progressBar.Minimum = value;
				if (MinimumChange != null)
					MinimumChange(this);
			}
		}

		private delegate string GetStatusTextDelegate();

		public string StatusText
		{
			get 
			{
				if (this.InvokeRequired)
				{
					string text = "";
					// The label is read on the UI thread through a captured local.
					MethodInvoker invoker = delegate()
						{
							text = statusText.Text;
						};
					Invoke(invoker);

					return text;
				}
				else
				{
					return this.statusText.Text;
				}
			}
			set
			{
				SetStatusText(value);
			}
		}

		private delegate void SetStatusTextInvoker(string statustext);

		private void SetStatusText(string statustext)
		{
			if (this.InvokeRequired)
			{
				SetStatusTextInvoker invoker = SetStatusText;
				this.Invoke(invoker, new object[] { statustext });
			}
			else
			{
				// With TaskName "Copy", the text "a.txt" shows "Copy - a.txt"; null or empty text
				// shows "Copy" alone.
				if (this.TaskName.Length > 0)
				{
					if (statustext != null && statustext.Length > 0)
					{
						this.statusText.Text = TaskName + " - " + statustext;
					}
					else
					{
						this.statusText.Text = TaskName;
					}
				}
				else
				{
					this.statusText.Text = statustext;
				}
			}
		}

		private delegate string ReportErrorInvoker(string htmlerror, LinkClickedHandler handler);

		public string ReportError(string htmlerror, LinkClickedHandler handler)
		{
			if (this.InvokeRequired)
			{
				ReportErrorInvoker invoker = ReportError;
				return (string)Invoke(invoker, new object[] { htmlerror, handler });
			}
			else
			{
				errorImage.Visible = true;
				if (OwnerNotification != null)
				{
					OwnerNotification.ReportError(htmlerror, handler);
				}
				// Returns null after forwarding, whereas the balloon returns the text.
				return null;
			}
		}
		#endregion

		#region IParentProgressNotification 成员

		public void TaskTerminated()
		{
			if ( InvokeRequired)
			{
				MethodInvoker invoker = TaskTerminated;
				this.Invoke(invoker);
			}
			else
			{
				// A maximum of 0 becomes 1 so the bar can show full.
				if (Maximum == 0)
				{
					Maximum = 1;
				}
				CurrentValue = Maximum;

				if (OwnerNotification != null)
				{
					// The layout is refreshed before the owner's count goes down, so the owner may
					// complete itself right after.
					OwnerNotification.ChildTaskListChanged();
					OwnerNotification.ChildTaskTerminated();
				}
				if (AllTaskFinished != null)
					AllTaskFinished(this, new EventArgs());
			}
		}

		#endregion

		#region IProgressProvider 成员

		public void Remove()
		{
			if (InvokeRequired)
			{
				MethodInvoker invoker = Remove;
				this.Invoke(invoker);
			}
			else
			{
				if (OwnerPanel != null)
				{
					OwnerPanel.Controls.Remove(this);
				}
			}
		}

		public bool ContinueTask()
		{
			return (OwnerNotification == null || OwnerNotification.ContinueTask());
		}

		#endregion

		public event EventHandler AllTaskFinished;

		private bool _bShowSubtask = true;

		#region IParentProgressNotification Members

		private delegate IProgressNotification CreateSubTaskInvoker(string taskname);

		public IProgressNotification CreateSubTask(string taskname)
		{
			if (InvokeRequired)
			{
				CreateSubTaskInvoker invoker = CreateSubTask;
				return (IProgressNotification)Invoke(invoker, new object[] { taskname });
			}
			else
			{
				this.SuspendLayout();
				// Incremented for each child; ChildTaskTerminated decrements it.
				this._childTask++;
				ProgressLine line = new ProgressLine();
				line.TaskName = taskname;
				line.OwnerNotification = this;
				line.Dock = DockStyle.Top;
				line.OwnerPanel = this.taskPanel;
				taskPanel.Controls.Add(line);
				// The expander arrow appears once the row has at least one child.
				btnShowDetails.Visible = true;
				this.ResumeLayout(true);
				return line;
			}
		}

		public void CalcLayout()
		{
			if (this.InvokeRequired)
			{
				MethodInvoker invoker = this.CalcLayout;
				this.Invoke(invoker);
			}
			else
			{
				if (this.ShowSubTask == false)
				{
					// When collapsed, only the label and bar rows above taskPanel stay visible.
					this.Height = this.taskPanel.Top;
				}
				else
				{
					int height = 0;
					foreach (Control c in taskPanel.Controls)
					{
						height += c.Height;
					}
					// For example, two collapsed children of height 24 give a taskPanel of 48 and
					// a row height of 72.
					taskPanel.Height = height;
					this.Height = height + taskPanel.Top;
				}

				taskPanel.Update();
				if (OwnerNotification != null)
					OwnerNotification.ChildTaskListChanged();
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
				// Re-applies the label so it shows the new name alone.
				this.StatusText = "";
			}
		}

		public bool ShowSubTask
		{
			get
			{
				return _bShowSubtask;
			}
			set
			{
				if (this.InvokeRequired)
				{
					MethodInvoker invoker = delegate() { ShowSubTask = value; };
					this.Invoke(invoker);
				}
				else
				{
					// Acts only on a real change, which swaps the arrow, toggles the panel and
					// relayouts.
					if (_bShowSubtask != value)
					{
						_bShowSubtask = value;
						taskPanel.Visible = _bShowSubtask;
						if (value)
						{
							btnShowDetails.Image = _arrowDown;
						}
						else
						{
							btnShowDetails.Image = _arrowRight;
						}
						CalcLayout();
						this.PerformLayout();
					}
				}
			}
		}

		public static Bitmap LoadBitmapFromResource(string resourcename)
		{
			System.Type thisExe = typeof(ProgressLine);
			Stream manifestResourceStream = thisExe.Assembly.GetManifestResourceStream(resourcename);
			Bitmap arrowRight = new Bitmap(manifestResourceStream);
			// Fuchsia pixels in the resource bitmaps become transparent.
			arrowRight.MakeTransparent(Color.Fuchsia);
			return arrowRight;
		}

		#endregion

		private void btnShowDetails_Click(object sender, System.EventArgs e)
		{
			this.ShowSubTask = !ShowSubTask;
		}

		private int _childTask = 0;

		public void ChildTaskTerminated()
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(ChildTaskTerminated));
			}
			else
			{
				_childTask--;
				// Completes only when the count hits exactly zero, and then only if the bar is
				// already full or child progress is being reported.
				if (_childTask == 0)
				{
					if (this.CurrentValue == Maximum || ReportChildProgressValue)
						TaskTerminated();
				}
			}
		}


		#region IParentProgressNotification 成员


		public void ChildTaskListChanged()
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(ChildTaskListChanged));
			}
			else
			{
				CalcLayout();
				if (OwnerNotification != null)
					OwnerNotification.ChildTaskListChanged();
			}
		}

		#endregion

		#region IProgressNotification 成员

		public event ProgressNotificationEvent MinimumChange;

		#endregion



		#region IParentProgressNotification 成员


		public bool ContainsTask(string name)
		{
			// Every child control is cast to ProgressLine.
			foreach (ProgressLine line in this.taskPanel.Controls)
			{
				if (line.TaskName == name)
					return true;
			}
			return false;
		}

		#endregion

		#region IProgressInfo Members

		/// <summary>
		/// Starts empty so that SetStatusText's Length check works before any name is set.
		/// </summary>
		private string _taskName = "";

		#endregion

		/// <summary>
		/// Used to marshal the long-valued setters onto the UI thread.
		/// </summary>
		private delegate void SetValueInvoker(long val);

	}//class ProgressLine
}//namespace SolroVik.UI.Progress
