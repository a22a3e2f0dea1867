/*
 * Shows one message attachment as an icon at the left plus a label with its file name and size in
 * kilobytes, shading the control while the pointer is over it or its label. Setting Attachment
 * feeds FileName, which picks the icon, and then FileSize, which rewrites the label text; a label
 * double-click is raised as the control's own DoubleClick.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace MyOE.UI.Controls
{
	/// <summary>
	/// Summary description for AttachmentItem.
	/// </summary>
	public class AttachmentItem:System.Windows.Forms.UserControl
	{
		bool _isIn=false;
		MyOE.Utils.Message.MimeEntry _attachment;
		
		private System.ComponentModel.IContainer components;
		private string _filename="";
		private System.Windows.Forms.Label label;
		/// <summary>
		/// Shared fallback icon painted when no icon was found for the file name.
		/// </summary>
		private static Icon _defaultIcon=MyOE.Utils.ExtractIcon.GetIcon("somefile",true);
		private System.Drawing.Icon _currentIcon;
		private int _fileSize=0;

		public AttachmentItem()
		{
			InitializeComponent();
		}
		
		

		/// <summary>
		/// Wired to both the control and the label, so the hover state is set again when the
		/// pointer moves onto the label.
		/// </summary>
		private void OnMouseEnter(object sender, System.EventArgs e)
		{
			_isIn=true;
			Invalidate();
		}

		public MyOE.Utils.Message.MimeEntry Attachment
		{
			get
			{
				return _attachment;
			}
			set
			{
				_attachment=value;
				FileName=value.FileName;
				FileSize=value.Attachment.Length;
			}
		}
		

		private void OnMouseLeave(object sender, System.EventArgs e)
		{
			_isIn=false;
			Invalidate();
		}

		/// <summary>
		/// Clears the hover flag without repainting; the MouseLeave handler wired in
		/// InitializeComponent does the repaint.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			_isIn=false;
			base.OnMouseLeave (e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if(_isIn)
			{
				e.Graphics.FillRectangle(SystemBrushes.ControlLight,ClientRectangle);
				Rectangle rc=ClientRectangle;
				rc.Width-=1;
				rc.Height-=1;
				e.Graphics.DrawRectangle(SystemPens.ControlDark,rc);
			}
			if(CurrentIcon!=null)
			{
				e.Graphics.DrawIcon(CurrentIcon,2,2);
			}
			else
			{
				e.Graphics.DrawIcon(_defaultIcon,2,2);
			}
			
			base.OnPaint (e);
		}

		public System.Drawing.Icon CurrentIcon
		{
			get
			{
				return _currentIcon;
			}
		}

		public string FileName
		{
			get
			{
				return _filename;
			}
			set
			{
				// Any exception from the name or icon lookup is ignored, leaving the earlier icon
				// in place.
				try
				{
					_filename=value;
					label.Text=System.IO.Path.GetFileName(_filename);
                    Icon icon = MyOE.Utils.ExtractIcon.GetIcon(_filename, true);
                    _currentIcon = icon;
				}
				catch
				{}
			}
		}

		public int FileSize
		{
			get
			{
				return _fileSize;
			}
			set
			{
				_fileSize=value;
				if(_fileSize>0)
				{
					// Rounds up to whole kilobytes: 1500 bytes shows as 2Kb; zero or negative
					// sizes show the name alone.
					int KB=(int)Math.Ceiling(_fileSize/1024.0);
					label.Text=System.IO.Path.GetFileName(_filename)+" ("+KB+"Kb)";
				}
				else
				{
					label.Text=System.IO.Path.GetFileName(_filename);
				}
			}
		}

		private void OnLabelDoubleClick(object sender, System.EventArgs e)
		{
			OnDoubleClick(e);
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
            this.label = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label
            // 
            this.label.AutoSize = true;
            this.label.BackColor = System.Drawing.Color.Transparent;
            this.label.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label.Location = new System.Drawing.Point(18, 4);
            this.label.Margin = new System.Windows.Forms.Padding(0);
            this.label.Name = "label";
            this.label.Padding = new System.Windows.Forms.Padding(0, 0, 2, 0);
            this.label.Size = new System.Drawing.Size(60, 13);
            this.label.TabIndex = 1;
            this.label.Text = "label1 zerz";
            this.label.DoubleClick += new System.EventHandler(this.OnLabelDoubleClick);
            this.label.MouseLeave += new System.EventHandler(this.OnMouseLeave);
            this.label.MouseEnter += new System.EventHandler(this.OnMouseEnter);
            // 
            // AttachmentItem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.label);
            this.Margin = new System.Windows.Forms.Padding(1, 1, 2, 1);
            this.MinimumSize = new System.Drawing.Size(18, 19);
            this.Name = "AttachmentItem";
            this.Size = new System.Drawing.Size(78, 19);
            this.MouseEnter += new System.EventHandler(this.OnMouseEnter);
            this.MouseLeave += new System.EventHandler(this.OnMouseLeave);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
