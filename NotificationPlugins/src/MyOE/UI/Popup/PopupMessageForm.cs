/*
 * A toast window that renders HTML content beside a colored band and animates itself on a 25 ms
 * timer. It brightens from half opacity while sliding left into view, stays about ten seconds,
 * then fades and drifts left 5 pixels per tick before closing and disposing itself. A link click
 * reported by the HTML control calls the registered handlers with the param given at construction.
 * Disposing frees the form's slot in PopupMessage.Visible.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using QuickHtml;

namespace MyOE.UI.Popup
{
    public delegate void PopupMessageClickEventHandler(object param, HtmlComponent cmp);

    public class PopupMessageForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Timer timer1;
        private System.ComponentModel.IContainer components;
        public QuickHtmlControl HtmlControl;
        private System.Windows.Forms.Panel bandPanel;

        private PopupMessageClickEventHandler m_eventHandler = null;

        public event PopupMessageClickEventHandler Clicked
        {
            add { m_eventHandler += value; }
            remove { m_eventHandler -= value; }
        }

        public Color BandColor
        {
            get { return bandPanel.BackColor; }
            set { bandPanel.BackColor = value; }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.HtmlControl = new QuickHtml.QuickHtmlControl();
            this.bandPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            //
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 25;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // HtmlControl
            // 
            this.HtmlControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.HtmlControl.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.HtmlControl.HtmlSource = "test23";
            this.HtmlControl.LinkColor = System.Drawing.SystemColors.HotTrack;
            this.HtmlControl.Location = new System.Drawing.Point(15, 5);
            this.HtmlControl.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.HtmlControl.Name = "HtmlControl";
            this.HtmlControl.Size = new System.Drawing.Size(212, 85);
            this.HtmlControl.TabIndex = 4;

            this.HtmlControl.GetImageFromUrl += new QuickHtml.QuickHtmlControl.GetImageFromUrlInvoker(this.HtmlControl_GetImageFromUrl);
            this.HtmlControl.LinkClicked += delegate { OnLinkClicked(null); };
            // 
            // bandPanel
            // 
            this.bandPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left));
            this.bandPanel.BackColor = System.Drawing.Color.SteelBlue;
            this.bandPanel.Location = new System.Drawing.Point(-2, -1);
            this.bandPanel.Margin = new System.Windows.Forms.Padding(3, 3, 1, 3);
            this.bandPanel.Name = "bandPanel";
            this.bandPanel.Size = new System.Drawing.Size(16, 97);
            this.bandPanel.TabIndex = 5;
            // 
            // PopupMessageForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.White;
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(232, 95);
            this.ControlBox = false;
            this.Controls.Add(this.HtmlControl);
            this.Controls.Add(this.bandPanel);
            this.ForeColor = System.Drawing.Color.LightGray;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PopupMessageForm";
            this.Opacity = 0.5;
            this.Padding = new System.Windows.Forms.Padding(15, 5, 5, 5);
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Activated += new System.EventHandler(this.PopupMessageForm_Activated);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Step equals the timer interval, so currentDelay roughly tracks milliseconds: fade in up
        /// to 500, visible up to 10500, fade out up to 11000.
        /// </summary>
        static private int Step = 25;
        static private int FadeInDelay = 500;
        static private int VisibleDelay = 10000;
        static private int FadeOutDelay = 500;
        private int currentDelay;

        /// <summary>
        /// Blank 16 by 16 bitmaps, shared by all popups and registered by each constructor.
        /// </summary>
        private static Bitmap _mailImage = new Bitmap(16, 16);
        private static Bitmap _contactImage = new Bitmap(16, 16);

        private object Param;

        private int Index;

        // Constructor
        public PopupMessageForm(string content, int index, PopupMessageClickEventHandler onclick, object param)
        {
            Param = param;

            Index = index;

            InitializeComponent();

            timer1.Start();

            HtmlControl.HtmlSource = content;

            if (onclick != null)
                m_eventHandler += onclick;


            HtmlControl.AddImage("mail", _mailImage, _mailImage);
            HtmlControl.AddImage("contact", _contactImage, _contactImage);
        }

        // timer event
        private void timer1_Tick(object sender, System.EventArgs e)
        {
            currentDelay += Step;

            // Form comes to its final state
            if (currentDelay > VisibleDelay + FadeInDelay + FadeOutDelay)
            {
                // Close raises Closed, so PopupMessage gives back this form's height; this.Dispose
                // then frees the slot.
                this.timer1.Stop();
                this.Close();
                this.Dispose();
            }

                // Qhen it is visible ...
            else if (currentDelay > (VisibleDelay + FadeInDelay))
            {
                // We make it fading !
                this.Opacity -= ((double)Step / (double)FadeOutDelay);

                // We move it to its initial position
                this.Location = new Point(this.Location.X - 5, this.Location.Y);
            }
                // When it is appearing ... Same as previous !
            else if (currentDelay <= PopupMessageForm.FadeInDelay)
            {
                // Opacity starts at 0.5 and gains 25/500 = 0.05 per tick. Over 20 ticks the form
                // moves (Width + 3) / 20 pixels each tick, e.g. 12 pixels for a Width of 240, 240
                // in all.
                this.Opacity += ((double)Step / (double)FadeInDelay);

                this.Location = new Point(this.Location.X - ((Width + 3) / (FadeInDelay / Step)), this.Location.Y);
            }
        }

        // Click on Quit button
        private void quitButton_Click(object sender, System.EventArgs e)
        {
            this.Dispose();
        }

        // Dispose override : If the windows is desplosed, we free the place
        protected new void Dispose()
        {
            // Because this is declared with new, it runs only through a PopupMessageForm
            // reference, such as the timer's this.Dispose. A call through Form or IDisposable
            // skips the slot reset.
            PopupMessage.Visible[Index] = 0;
            base.Dispose();
        }

        // Message link clicked
        private void OnLinkClicked(HtmlComponent cmp)
        {
            // Handlers get the constructor's param and cmp, which the LinkClicked hookup always
            // passes as null.
            if (m_eventHandler != null) m_eventHandler(Param, cmp);
        }

        private void PopupMessageForm_Activated(object sender, EventArgs e)
        {
        }

        public static Bitmap LoadBitmapFromResource(string resourcename)
        {
            // Resources are read from the assembly holding NotificationPlugin, and a new Bitmap is
            // built on every call.
            System.IO.Stream str = typeof(NotificationPlugins.NotificationPlugin).Assembly.GetManifestResourceStream(resourcename);

            Bitmap img = new Bitmap(str);
            return img;
        }

        private System.Drawing.Image HtmlControl_GetImageFromUrl(HtmlComponent cmp)
        {
            // Only mail, post and contact map to embedded images; any other source gives null.
            if (cmp.ImageSource == "mail")
                return LoadBitmapFromResource("NotificationPlugins.mail.png");

            if (cmp.ImageSource == "post")
                return LoadBitmapFromResource("NotificationPlugins.post.png");

            if (cmp.ImageSource == "contact")
                return LoadBitmapFromResource("NotificationPlugins.contact.png");

            return null;
        }
    }
}
