/*
 * Shows a caption label on the left and a one-line text box that widens with the field. Caption
 * reads and writes the label and Text reads and writes the box; subclasses such as ContactField
 * work on the box through Content.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MyOE.UI.Controls.Field
{
    /// <summary>
    /// A captioned one-line text box, laid out like ComboField.
    /// </summary>
    public class EditField : MyOE.UI.Controls.Field.Field
    {
        private System.Windows.Forms.Label Label;
        protected TextBox Content;

        public EditField()
        {
            this.Label = new System.Windows.Forms.Label();
            this.Content = new TextBox();
            this.SuspendLayout();
            this.Label.Location = new Point(8, 6);
            this.Label.Size = new Size(67, 14);
            // Anchored right, the box keeps its 3-pixel gap to the right edge (81 + 468 = 549 of
            // 552) as the field is resized.
            this.Content.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.Content.Location = new Point(81, 1);
            this.Content.Size = new Size(468, 21);
            this.Content.TabIndex = 0;
            this.BackColor = Color.Transparent;
            this.Controls.Add(this.Content);
            this.Controls.Add(this.Label);
            this.Size = new Size(552, 22);
            this.ResumeLayout(false);
        }

        public override String Caption
        {
            get { return Label.Text; }
            set { Label.Text = value; }
        }

        /// <summary>
        /// Text is the box's text, not the caption.
        /// </summary>
        public override String Text
        {
            get { return Content.Text; }
            set { Content.Text = value; }
        }
    }
}
