using System.Collections.Generic;
using MyOE.UI.Controls;
using System.Drawing;
using System.Collections;
using MyOE.Data.Messages;
using System.Windows.Forms;
using System.Data;


namespace MyOE.Data
{
	/// <summary>
	/// Info item.
	/// </summary>
	public class InfoItem : RepositoryItem {

        /// <summary>
        /// Not persisted: the item is built on an empty hashtable and Commit does nothing.
        /// </summary>
        public string Caption;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="caption">Caption.</param>
		/// <param name="parent">Parent repository.</param>
		public InfoItem(string caption, Repository parent) : base(new Hashtable(), parent) {
            Caption = caption;
        }

		/// <summary>
		/// Height.
		/// </summary>
		public override int Height {
			get { 
				// Fixed height; DrawItem insets the text 25 pixels from the top and uses Height -
				// 30 for the box.
				return 80;
			}
		}

		/// <summary>
		/// Draw item.
		/// </summary>
		/// <param name="parent">Parent.</param>
		/// <param name="g">Graphics.</param>
		/// <param name="posx">Pos X.</param>
		/// <param name="indent">Indent.</param>
		/// <param name="posy">Pos Y.</param>
		/// <param name="column">Column.</param>
		/// <param name="ClipBox">Clip box.</param>
		/// <param name="n">Line counter.</param>
		/// <returns>Item height.</returns>
		public override int Draw(ListCtrl parent, Graphics g, int posx, int indent, int posy, Column column, Rectangle ClipBox, ref int n)
		{
			if (Visible)
				DrawItem(parent, g, posx, indent, posy, column, ClipBox);
			// The full height is returned even when the item is hidden, so the layout still
			// reserves space for it.
			return Height;
		}

		/// <summary>
		/// Draws the "Highlight" image.
		/// </summary>
		/// <param name="g">Item.</param>
		/// <param name="Width">Width.</param>
		public override void DrawHighlight(Graphics g, int Width)  {
		}

        /// <summary>
        /// Draw item.
        /// </summary>
        /// <param name="ctrl">List ctrl.</param>
        /// <param name="g">Graphics.</param>
        /// <param name="posx">Pos X.</param>
        /// <param name="indent">Indent.</param>
        /// <param name="posy">Pos Y.</param>
        /// <param name="column">Column.</param>
        /// <param name="ClipBox">Clip box.</param>
        /// <returns>Error value.</returns>
        public override int DrawItem(ListCtrl ctrl, Graphics g, int posx, int indent, int posy, Column column, Rectangle ClipBox) {
			StringFormat sf = new StringFormat(StringFormat.GenericDefault);
			sf.Alignment = StringAlignment.Center;
            // The text starts at x = 15 and ignores posx and indent, with 15 pixels trimmed off
            // each side of the column width.
            g.DrawString(Caption, _italicFont, normalTextBrush,
                new Rectangle(15, posy + 25, column.getWidth(ctrl) - 30, Height - 30), sf);
            return 1;
        }

		/// <summary>
		/// Commit to DB.
		/// </summary>
		/// <param name="con">Connection.</param>
		public override void Commit(IDbConnection con) { }
    }
}
