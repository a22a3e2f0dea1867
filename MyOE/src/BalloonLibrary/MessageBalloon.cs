/*
 * Shows HTML text in a QuickHtml control on a balloon form, sizes the balloon's inner rectangle to
 * the measured text whenever Content is set, and re-raises the control's link clicks through its
 * own LinkClicked event. The constructor wires that handler only after InitializeComponent,
 * because htmlContent is created there.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using QuickHtml;
using MyOE.Utils;

namespace BalloonLibrary
{
	public class MessageBalloon : BalloonLibrary.BalloonForm
	{
		private System.ComponentModel.Container components = null;

		private LinkClickedHandler _LinkClicked;
		private QuickHtml.QuickHtmlControl htmlContent;

		public event LinkClickedHandler LinkClicked
		{
			// Synchronized accessors lock on the instance, so concurrent add and remove calls
			// cannot lose a handler.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_LinkClicked += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_LinkClicked -= value;
			}
		}
		
		public MessageBalloon()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			htmlContent.LinkClicked += new LinkClickedHandler(htmlContent_LinkClicked);
		}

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

		#region Properties
		
		public string Content
		{
			get
			{
				return htmlContent.HtmlSource;
			}
			set
			{
				this.htmlContent.HtmlSource = value;
				
				// Only Width and Height change, so the rectangle keeps its X and Y; text measuring
				// 200x40 gives width 200 and height 45.
				Rectangle rc = InnerRectangle;
				Size size = htmlContent.HtmlTextSize;

				rc.Width = size.Width;

				// make some adjustments
				rc.Height = htmlContent.HtmlTextSize.Height + 5;

				InnerRectangle = rc;

				// Called only after InnerRectangle holds the new size.
				CreatePath();

				htmlContent.Size = htmlContent.HtmlTextSize;
			}
		}
		
		#endregion Properties
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.htmlContent = new QuickHtml.QuickHtmlControl();
			this.SuspendLayout();
			// 
			// htmlContent
			// 
			this.htmlContent.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.htmlContent.HtmlSource = null;
			this.htmlContent.LinkColor = System.Drawing.SystemColors.HotTrack;
			this.htmlContent.Location = new System.Drawing.Point(9, 9);
			this.htmlContent.Name = "htmlContent";
			this.htmlContent.Size = new System.Drawing.Size(291, 105);
			this.htmlContent.TabIndex = 4;
			// 
			// MessageBalloon
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(307, 141);
			this.Controls.Add(this.htmlContent);
			this.InnerRectangle = new System.Drawing.Rectangle(7, 7, 293, 107);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "MessageBalloon";
			this.Controls.SetChildIndex(this.htmlContent, 0);
			this.ResumeLayout(false);

		}
		#endregion

        private void htmlContent_LinkClicked(Control owner, string url, Rectangle bounds)
        {
            // The delegate is null when nobody has subscribed.
            if( _LinkClicked != null )
				_LinkClicked(owner, url, bounds);
		}

        private void btnOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

	}
}
