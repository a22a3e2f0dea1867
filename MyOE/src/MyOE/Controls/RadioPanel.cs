/*
 * A user control that pairs a radio button with a content area holding either a plugin-supplied
 * pane or a clickable text label. Activating the content checks the radio button. Each change of
 * the button's checked state, unchecking included, is reported to the CheckManager passed at
 * construction, if there is one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MyOE.Controls
{
	public class RadioPanel : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.RadioButton radioButton;
		private System.Windows.Forms.Panel contentPanel;
		private System.ComponentModel.Container components = null;
        /// <summary>
        /// Value this choice stands for, taken from the constructor's value argument; it stays null
        /// when the parameterless constructor is used.
        /// </summary>
        public object CurrentValue = null;
        /// <summary>
        /// Receives Select(this) on each check change; null with the parameterless constructor, in
        /// which case nothing is notified.
        /// </summary>
        private CheckManager _checkGroup = null;

        public bool Checked
        {
            get { return radioButton.Checked; }
            set { radioButton.Checked = value; }
        }

		public RadioPanel()
		{
			InitializeComponent();
		}

        /// <summary>
        /// The type of obj decides the content: an IPaneGUIProvider contributes its Pane, and
        /// anything else is shown as its ToString text. A null obj falls into the else branch and
        /// throws at obj.ToString().
        /// </summary>
        public RadioPanel(object obj, object value, CheckManager checkgroup)
            : this()
        {
            _checkGroup = checkgroup;
            CurrentValue = value;

            if (obj is MyOE.Plugins.IPaneGUIProvider)
            {
                MyOE.Plugins.IPaneGUIProvider p = obj as MyOE.Plugins.IPaneGUIProvider;
                UserControl c = p.Pane;

                // A change raised by the plugin pane selects this option.
                p.PaneChange += delegate(object sender, EventArgs e)
                {
                    radioButton.Checked = true;
                };

                // The control takes the pane's height. contentPanel is anchored on all four sides,
                // so it grows with the control and the docked pane fills it.
                this.Height = c.Height;
                c.Dock = DockStyle.Fill;
                this.contentPanel.Controls.Add(c);
            }
            else
            {
                Label label = new Label();
                label.AutoSize = true;
                label.Width = this.Width;
                label.Text = obj.ToString();
                label.Dock = DockStyle.Fill;
                // Clicking the text selects the option just as clicking the radio button would.
                label.Click += delegate(object sender, EventArgs e)
                {
                    radioButton.Checked = true;
                };

                this.Height = label.Height;
                this.contentPanel.Controls.Add(label);
            }

            // Subscribed only here, after the content is built, so a panel made with the
            // parameterless constructor never calls the manager.
            this.radioButton.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
        }

        #region Private properties

        private CheckManager CheckGroupManager
        {
            get
            {
                return _checkGroup;
            }
        }

        #endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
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
            this.radioButton = new System.Windows.Forms.RadioButton();
            this.contentPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // radioButton
            // 
            this.radioButton.Location = new System.Drawing.Point(6, 0);
            this.radioButton.Name = "radioButton";
            this.radioButton.Size = new System.Drawing.Size(16, 16);
            this.radioButton.TabIndex = 0;
            // 
            // contentPanel
            // 
            this.contentPanel.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left) 
            | AnchorStyles.Right);
            this.contentPanel.Location = new System.Drawing.Point(24, 0);
            this.contentPanel.Name = "contentPanel";
            this.contentPanel.Size = new System.Drawing.Size(328, 104);
            this.contentPanel.TabIndex = 1;
            // 
            // RadioPanel
            // 
            this.Controls.Add(this.contentPanel);
            this.Controls.Add(this.radioButton);
            this.Name = "RadioPanel";
            this.Size = new System.Drawing.Size(352, 104);
            this.ResumeLayout(false);
		}
		#endregion

        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires when the button is unchecked as well as when it is checked, so
            // Select is called in both directions; a null manager skips the call.
            if (CheckGroupManager != null)
                CheckGroupManager.Select(this);
        }
    }
}
