using System.Drawing;
using System.Windows.Forms;

namespace SplashScreen
{
    /// <summary>
    /// The borderless window shown, modeless on the starting thread, while the program loads; the
    /// main window closes it once it is shown.
    /// </summary>
    public class SplashScreen : Form
    {
        static SplashScreen _form;
        Label _status = new Label();

        SplashScreen()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            BackColor = Color.White;
            Size = new Size(360, 110);
            Label title = new Label();
            title.Text = "MyOE.NET";
            title.Font = new Font(FontFamily.GenericSansSerif, 20, FontStyle.Bold);
            title.Dock = DockStyle.Fill;
            title.TextAlign = ContentAlignment.MiddleCenter;
            _status.Dock = DockStyle.Bottom;
            Controls.Add(title);
            Controls.Add(_status);
        }

        public static void ShowSplashScreen()
        {
            _form = new SplashScreen();
            _form.Show();
            _form.Refresh();
        }

        /// <summary>
        /// Shows the text and repaints at once (no message loop runs before the main window).
        /// </summary>
        public static void SetStatus(string status)
        {
            SetStatusNoReference(status);
            if (_form != null && !_form.InvokeRequired)
                _form.Refresh();
        }

        /// <summary>
        /// Sets the text without repainting (it shows with the next paint); off the window's thread it does nothing.
        /// </summary>
        public static void SetStatusNoReference(string status)
        {
            if (_form != null && !_form.InvokeRequired)
                _form._status.Text = status;
        }

        public static void CloseForm()
        {
            if (_form != null)
                _form.Close();
            _form = null;
        }
    }
}
