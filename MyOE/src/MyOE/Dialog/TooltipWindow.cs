/*
 * Shows HTML in a borderless window in the tooltip colours. Callers fill HtmlControl, then call
 * Show(bounds), which places, shows and activates the window, so the next loss of focus closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QuickHtml;

namespace MyOE.Dialog
{
    /// <summary>
    /// A borderless pop-up showing HTML (HtmlControl); it closes when it loses the focus.
    /// </summary>
    public class TooltipWindow : Form
    {
        private QuickHtmlControl _html = new QuickHtmlControl();

        public TooltipWindow()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            // Manual keeps the bounds given to Show instead of a default position.
            StartPosition = FormStartPosition.Manual;
            BackColor = SystemColors.Info;
            Padding = new Padding(4);
            _html.BackColor = SystemColors.Info;
            _html.Dock = DockStyle.Fill;
            Controls.Add(_html);
        }

        public QuickHtmlControl HtmlControl
        {
            get { return _html; }
        }

        public void Show(Rectangle bounds)
        {
            Bounds = bounds;
            Show();
            // Activating makes it the active window, so clicking elsewhere raises OnDeactivate and
            // closes it.
            Activate();
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            Close();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Width - 1 and Height - 1 keep the one-pixel frame inside the window.
            e.Graphics.DrawRectangle(SystemPens.InfoText, 0, 0, Width - 1, Height - 1);
        }
    }
}
