using System;
using System.Drawing;
using System.Windows.Forms;

namespace MyOE.UI.Controls
{
    /// <summary>
    /// A drop-down list that draws each IImageComboBoxItem as its image followed by its text;
    /// other items show their ToString().
    /// </summary>
    public class ImageComboBox : ComboBox
    {
        public ImageComboBox()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                object item = Items[e.Index];
                IImageComboBoxItem imageItem = item as IImageComboBoxItem;
                Rectangle r = e.Bounds;
                string text = imageItem != null ? imageItem.Text : item.ToString();
                Image image = imageItem != null ? imageItem.Image : null;
                if (image != null)
                {
                    int side = r.Height - 2;
                    e.Graphics.DrawImage(image, r.X + 1, r.Y + 1, side, side);
                    r.X += side + 4;
                    r.Width -= side + 4;
                }
                TextRenderer.DrawText(e.Graphics, text, e.Font, r, e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }
}
