/*
 * A labelled drop-down field: a ComboBox in DropDownList style beside a caption Label, with
 * caption, text, items and selection passed straight through to those two child controls.
 * Selection changes in the combo are forwarded to subscribers of SelectedItemChange. The
 * constructor runs InitializeComponent first because the accessors read the child controls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace MyOE.UI.Controls.Field
{
    public class ComboField : MyOE.UI.Controls.Field.Field
    {
        private System.Windows.Forms.Label Label;
        private ComboBox Content;
        private Container components;

        /// <summary>
        /// Backing delegate for SelectedItemChange; null until a handler is added.
        /// </summary>
        private EventHandler ch;

        public ComboField()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only when disposing is true does it dispose the designer container and the label's
        /// image, then it calls the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                if (Picture != null)
                {
                    Picture.Dispose();
                }
                Picture = null;
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.Label = new System.Windows.Forms.Label();
            this.Content = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // Label
            // 
            this.Label.Location = new System.Drawing.Point(8, 6);
            this.Label.Name = "Label";
            this.Label.Size = new System.Drawing.Size(67, 14);
            this.Label.TabIndex = 1;
            this.Label.Text = "label1";
            // 
            // Content
            // 
            this.Content.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Content.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Content.FormattingEnabled = true;
            this.Content.Location = new System.Drawing.Point(81, 1);
            this.Content.Name = "Content";
            this.Content.Size = new System.Drawing.Size(468, 21);
            this.Content.TabIndex = 2;
            this.Content.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            // 
            // ComboField
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.Content);
            this.Controls.Add(this.Label);
            this.Name = "ComboField";
            this.Size = new System.Drawing.Size(552, 22);
            this.ResumeLayout(false);
        }
        #endregion

        public override String Caption
        {
            get { return Label.Text; }
            set { Label.Text = value; }
        }

        public override String Text
        {
            // Content is a DropDownList, so this text follows the selected item rather than free
            // typing.
            get { return Content.Text; }
            set { Content.Text = value; }
        }

        public override Image Picture
        {
            get { return Label.Image; }
            set {  }
        }

        public ComboBox.ObjectCollection Items
        {
            get { return Content.Items; }
        }

        public Object SelectedItem
        {
            get { return Content.SelectedItem; }
            set { Content.SelectedItem = value; }
        }

        public event EventHandler SelectedItemChange
        {
            // Synchronized locks on this instance, so concurrent add and remove calls don't race
            // on ch.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { ch += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { ch -= value; }
        }

        /// <summary>
        /// The sender passed on is the ComboBox, not this field; nothing is raised while no handler
        /// is attached.
        /// </summary>
        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (ch != null) { ch(sender, e);  }
        }
    }
}
