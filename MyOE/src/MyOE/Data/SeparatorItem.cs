using System.Collections.Generic;
using MyOE.UI.Controls;
using System.Drawing;
using System.Collections;


namespace MyOE.Data {
	/// <summary>
	/// Repository item that defines a separator.
	/// </summary>
	public class SeparatorItem : RepositoryItem {
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner repository.</param>
		public SeparatorItem(Repository owner) : base(new Hashtable(), owner) { }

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
			// Two grey lines at offsets 1 and 2 fit inside the fixed 4-pixel height.
			g.DrawLine(SystemPens.GrayText, 0, posy + 1, column.getWidth(ctrl), posy + 1);
			g.DrawLine(SystemPens.GrayText, 0, posy + 2, column.getWidth(ctrl), posy + 2);
			return 0;
		}

		/// <summary>
		/// Height.
		/// </summary>
		public override int Height {
			get {
				return 4;
			}
		}

	}
}
