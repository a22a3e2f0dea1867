using System.Windows.Forms;
using BalloonLibrary;
using System.Drawing;

namespace MyOE.Data.Events.Controls
{
    /// <summary>
    /// Pop-up balloon that shows one event's details as HTML without taking focus from the window
    /// the user is working in.
    /// </summary>
    public class EventItemBalloon : BalloonLibrary.BalloonForm
    {
        private System.ComponentModel.IContainer components;
        public QuickHtml.QuickHtmlControl htmlContent;

        /// <summary>
        /// Item whose details the balloon is showing.
        /// </summary>
        public MyOE.UI.Controls.Item CurrentItem;
        public EventItemBalloon()
        {
            InitializeComponent();
        }        

        protected override System.Windows.Forms.CreateParams CreateParams
        {
            // When creating this form, Windows sends a WM_SHOWWINDOW event
            // before the form is made visible. CreateParams is an existing
            // parameter (that seems to be rarely used), and we use it to tweak
            // the style flags when this form's handle is about to be created.
            // In this case, we'd like to call ShowWindow with SW_SHOWNA,
            // which will bring the form up on screen without giving it focus.
            // This is done by adding the WS_EX_NOACTIVATE style.
            get {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x8000000; // write WS_EX_NOACTIVATE
                return cp;
            }
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
            }
            // The base form still has to release its own resources, so this call runs whether or
            // not disposing is true.
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.htmlContent = new QuickHtml.QuickHtmlControl();
            this.SuspendLayout();
            // 
            // htmlContent
            // 
            this.htmlContent.BackColor = System.Drawing.SystemColors.Info;
            this.htmlContent.HtmlSource = "test";
            this.htmlContent.Location = new System.Drawing.Point(8, 8);
            this.htmlContent.Name = "htmlContent";
            this.htmlContent.Size = new System.Drawing.Size(248, 184);
            this.htmlContent.TabIndex = 1;
            // 
            // EventItemBalloon
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);            
            this.ClientSize = new System.Drawing.Size(264, 216);
            this.Controls.Add(this.htmlContent);
            this.InnerRectangle = new System.Drawing.Rectangle(7, 7, 250, 182);
            this.Name = "EventItemBalloon";
            
            this.Controls.SetChildIndex(this.htmlContent, 0);
            this.ResumeLayout(false);

        }

       #endregion


    }
}
