/*
 * Stacks HTML toast popups upward from the bottom-right of the primary screen's working area. The
 * static currentheight sums each open popup's height plus a 3 pixel gap, and gives that amount
 * back when the form closes or hides. The Visible array marks slot indexes, and each form frees
 * its own slot in its Dispose. Calls from other threads are first marshalled onto the parent's
 * thread.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace MyOE.UI.Popup
{
    public class PopupMessage
    {
        /// <summary>
        /// 0 marks a free slot and 1 a taken one.
        /// </summary>
        public static int[] Visible;

        static PopupMessage()
        {
            Visible = new int[10];
            for (int i = 0; i < Visible.Length; i++)
                Visible[i] = 0;
        }

        [DllImport("user32.dll")]
		private static extern bool ShowWindow(IntPtr hWnd, Int32 nCmdShow);

        public static void ShowPopupMessage(Form parent, string content, PopupMessageClickEventHandler onclick,
                                            object param, Color bandColor)
        {
            // WinForms controls belong to the thread that created them, so a call from another
            // thread re-enters this method through Invoke on the parent's thread.
            if (parent.InvokeRequired)
                parent.Invoke(new ShowPopupMessageInvoker(ShowPopupMessage), new object[] { parent, content, onclick, param, bandColor });
            else
                new PopupMessage(parent, content, onclick, param, bandColor);
        }

        public PopupMessage(Form parent, string content, PopupMessageClickEventHandler onclick, object param,
                            Color bandcolor)
        {
            int sw = Screen.PrimaryScreen.WorkingArea.Width;
            int sh = Screen.PrimaryScreen.WorkingArea.Height;

            int i = 0;
            // Takes the first free slot among 0 to 8; if all nine are taken, i stays 9.
            for (; i < 9 && Visible[i] == 1; i++);

            // New popups are dropped once the stack reaches three quarters of the area, e.g. 750
            // of 1000 pixels.
            if (currentheight < sh * 0.75)
            {
                PopupMessageForm req = new PopupMessageForm(content, i, onclick, param);
                req.BandColor = bandcolor;

                Visible[i] = 1;

                // Positionnement
                req.SetDesktopLocation(sw - 3, sh - (currentheight) - 3);
                req.Height = req.HtmlControl.HtmlTextSize.Height + req.HtmlControl.Location.Y * 2;

                req.Closed += new EventHandler(this.form_Closed);
                req.VisibleChanged += new EventHandler(this.form_VisibleChanged);

                currentheight += (req.Height + 3);

                // The form starts 3 pixels left of the right edge and its timer slides it in. With
                // a 1000 pixel area and a first popup 100 high, currentheight becomes 103 and Y is
                // 894.
                req.SetDesktopLocation(sw - 3, sh - (currentheight) - 3);

                // Under Mono, detected by its Mono.Runtime type, plain Show is used. Otherwise
                // ShowWindow with 4 (SW_SHOWNOACTIVATE) shows the form without activating it.
                if (Type.GetType("Mono.Runtime") == null) PopupMessage.ShowWindow(req.Handle, 4); else req.Show();
            }
        }

        private static int currentheight;

        private void form_Closed(object sender, EventArgs e)
        {
            // Close and hide share one release, so a form that is hidden and then closed is
            // counted once, together with its 3 pixel gap.
            ReleaseHeight(sender as Form);
        }

        /// <summary>
        /// Detaching both handlers before subtracting keeps the second of the two events from
        /// giving the height back again.
        /// </summary>
        private void ReleaseHeight(Form f)
        {
            f.Closed -= new EventHandler(this.form_Closed);
            f.VisibleChanged -= new EventHandler(this.form_VisibleChanged);
            currentheight -= (f.Height + 3);
        }

        private void form_VisibleChanged(object sender, EventArgs e)
        {
            if ((sender as Form).Visible == false)
                ReleaseHeight(sender as Form);
        }

        public delegate void ShowPopupMessageInvoker(Form parent, string content, PopupMessageClickEventHandler onclick,
                                            object param, Color bandColor);
    }
}
