using System;
using System.Drawing;
using System.Windows.Forms;
using MyOE.Data.Messages.Dialog;

namespace MyOE.UI.Controls
{
    /// <summary>
    /// A white sheet (contentPanel) lying on the control's background with a shadow below and to
    /// the right; subclasses and forms put their content on or over it.
    /// </summary>
    public class SheetPreviewControl : UserControl
    {
        protected Panel contentPanel;
        private ShadowHelper _shadow = new ShadowHelper();

        public SheetPreviewControl()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            this.contentPanel = new Panel();
            this.contentPanel.BackColor = Color.White;
            this.contentPanel.Location = new Point(16, 16);
            this.contentPanel.Size = new Size(this.Width - 30, this.Height - 30);
            this.contentPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.contentPanel.Name = "contentPanel";
            this.Controls.Add(this.contentPanel);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            // The sheet's frame is one pixel outside the panel; the shadow reaches 14 pixels past
            // its right and bottom edges.
            Rectangle r = contentPanel.Bounds;
            r.Inflate(1, 1);
            _shadow.DrawShadow(e.Graphics, r, 10);
            base.OnPaint(e);
        }
    }
}
