using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace MyOE.UI.Controls
{
    /// <summary>
    /// A picture box that shows its image as a photo: on a white frame with a shadow.
    /// </summary>
    public class PhotoPictureBox : PictureBox
    {
        protected override void OnPaint(PaintEventArgs pe)
        {
            if (Image == null)
            {
                base.OnPaint(pe);
                return;
            }
            DrawRotatedImage(pe.Graphics, Image, ClientRectangle, 0, 2, 2);
        }

        /// <summary>
        /// Draws img as a photo inside rect, turned by angle degrees around the rectangle's
        /// centre: a white frame of border pixels around the picture and a grey shadow offset by
        /// shadow pixels.
        /// </summary>
        public static void DrawRotatedImage(Graphics g, Image img, Rectangle rect, float angle, int border, int shadow)
        {
            GraphicsState state = g.Save();
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.TranslateTransform(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
            g.RotateTransform(angle);
            Rectangle frame = new Rectangle(-rect.Width / 2, -rect.Height / 2, rect.Width - shadow, rect.Height - shadow);
            using (Brush b = new SolidBrush(Color.FromArgb(90, Color.Black)))
                g.FillRectangle(b, frame.X + shadow, frame.Y + shadow, frame.Width, frame.Height);
            g.FillRectangle(Brushes.White, frame);
            g.DrawRectangle(Pens.Silver, frame);
            frame.Inflate(-border, -border);
            g.DrawImage(img, frame);
            g.Restore(state);
        }
    }
}
