/*
 * Draws a group header row in a ListCtrl, showing its caption, a child count and an optional
 * clickable link, and below it the child items, which it draws itself. DrawItem works out the
 * link's hit rectangle, and OnMouseMove and OnButtonDown test the mouse against that rectangle, so
 * clicks and hovers only land once the row has been drawn with a link. The group is hidden unless
 * some child is visible. AddChild can leave out message children whose category is invisible.
 * Commit does nothing, so the group is never stored.
 */
using System;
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
	/// View change handler.
	/// </summary>
	public delegate void ViewChangeHandler(ItemsGroupItem newview);

    /// <summary>
    /// Items group item.
    /// </summary>
    public class ItemsGroupItem : RepositoryItem {

		private string _link;
		/// <summary>
		/// Set only in DrawItem; until then it is the empty default rectangle, whose Contains test
		/// is always false.
		/// </summary>
		private Rectangle _linkRectangle;

        public string Caption;
        /// <summary>
        /// Set by OnMouseMove and read by DrawItem to highlight and underline the link.
        /// </summary>
        private bool _isOnLink;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="caption">Caption.</param>
        /// <param name="parent">Parent repository.</param>
        public ItemsGroupItem(string caption, Repository parent) : base(new Hashtable(), parent) {
            Caption = caption;
        }
		/// <summary>
		/// Link.
		/// </summary>
		public string LinkCaption {
			get { return _link; }
			set { _link = value; }
		}

		/// <summary>
		/// On "more" button clicked.
		/// </summary>
		public event EventHandler OnLinkClick;

		/// <summary>
		/// OnButtonDown.
		/// </summary>
		/// <param name="ctrl">Control.</param>
		/// <param name="x">X position.</param>
		/// <param name="y">Y position.</param>
		/// <param name="button">Button.</param>
		/// <param name="clicks">Number of clicks.</param>
		/// <returns>Error value.</returns>
		public override bool OnButtonDown(ListCtrl ctrl, int x, int y, MouseButtons button, int clicks)  {
			// The event fires first and the click still goes on to the base handling, so a link
			// click also acts as a normal row click.
			if (_linkRectangle.Contains(x, y) && OnLinkClick != null)
				OnLinkClick(this, EventArgs.Empty);
			return base.OnButtonDown(ctrl, x, y, button, clicks);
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
			// Return codes: 0 when hidden, -1 when the row starts below the clip box so the caller
			// stops, and otherwise the height used by the row and its children.
			if (!Visible)
				return 0; //one more item not appliable
			if (posy > ClipBox.Bottom)
				return -1;
			// A group entirely above the clip box is skipped, but its full height is still
			// returned so the caller's running y stays correct.
			if (posy + getTotalHeight(parent, posy) < ClipBox.Top)
				return getTotalHeight(parent, posy);
			// Starts at the header height and grows by each child's height, giving both the next
			// child's y and the return value.
			int actualHeight = Height;
			Rectangle rct = new Rectangle(posx, posy, column.getWidth(parent), Height);

			// Land here :-)
			if (DrawInsertMark == InsertionMark.OverMe) {
				Rectangle r = new Rectangle(rct.X, rct.Y, rct.Width, rct.Height);
				r.X = posx + indent + _IndentValue * column.Indent;
				r.Height -= 1;
				g.DrawRectangle(insertionMarkPen, r);
			} else if (DrawInsertMark == InsertionMark.Before) {
				Rectangle r = new Rectangle(rct.X, rct.Y, rct.Width, rct.Height);
				r.Height = 2;
				r.X = posx + indent + _IndentValue * column.Indent;
				g.FillRectangle(insertionMarkBrush, r);
			} else if (DrawInsertMark == InsertionMark.After) {
				Rectangle r = new Rectangle(rct.X, rct.Y, rct.Width, rct.Height);
				// Moves the After mark to a 2-pixel bar at the bottom of the row; with Height 20
				// it is drawn from posy + 18.
				r.Y += r.Height - 2;
				r.Height = 2;
				r.X = posx + indent + _IndentValue * column.Indent;
				g.FillRectangle(insertionMarkBrush, r);
			} else {
				// The line counter goes up only for a plain row, not for one showing an insertion
				// mark.
				n++;
				g.FillRectangle(parent.LineColors[0] as Brush, rct);
			}
			DrawItem(parent, g, posx, indent, posy, column, ClipBox);
			if (!Collapsed && SubItem != null) {
                int childheight;
				foreach (Item i in SubItem) {
					// The child's hit rectangle spans the full clip width and starts just below
					// the content drawn so far.
					i.ItemRectangle = new Rectangle(0, posy + actualHeight, ClipBox.Width, i.Height);
					childheight = i.Draw(parent, g, posx, indent + _IndentValue * column.Indent, posy + actualHeight, column, ClipBox, ref n);
					// A child starting below the clip box clears its rectangle and ends the loop,
					// since any later child would be lower still.
					if (childheight == -1) {
						i.ItemRectangle = Rectangle.Empty;
						break;
					}
					actualHeight += childheight;
				}
			}

			if (column.Indent > 0 && SubItem != null && SubItem.Count > 0) {
				Pen p = new Pen(Color.Black);
				int halfsize = 8;
				// Centres an 8-pixel box in the indent slot and on the row; if _IndentValue were
				// 16 and Height 20, the box would start 4 pixels right of posx + indent and at
				// posy + 6.
				_PlusBox = new Rectangle(posx + indent + (_IndentValue - halfsize) / 2, posy + (Height - halfsize) / 2, halfsize, halfsize);
				if (Collapsed)
					g.DrawImage(_plusBoxMoreBmp, _PlusBox.Left, _PlusBox.Top, _plusBoxMoreBmp.Width, _plusBoxMoreBmp.Height);
				else
					g.DrawImage(_plusBoxLessBmp, _PlusBox.Left, _PlusBox.Top, _plusBoxMoreBmp.Width, _plusBoxMoreBmp.Height);
			}
			return actualHeight;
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
			g.DrawString(Caption, _boldFont, normalTextBrush,
                new Rectangle(15, posy, column.getWidth(ctrl), Height));

			// Item count.
			sf.Alignment = StringAlignment.Far;
			// The width of the count text is kept so the link area ends to its left.
			int countwidth = 0;
			if (SubItem != null) {
			    string caption = "(" + SubItem.Count + " items)";
				countwidth = (int) g.MeasureString(caption, _normalFont).Width;
			    g.DrawString(caption, _normalFont, greyTextBrush,
                    new Rectangle(15, posy, column.getWidth(ctrl) - 15, Height), sf);
			}

			// Link.
			if (!string.IsNullOrEmpty(LinkCaption)) {
				// Starts as the whole space left of the count; the link is right-aligned in it.
				_linkRectangle = new Rectangle(0, posy, column.getWidth(ctrl) - 3 - countwidth, Height);
				SizeF size = g.MeasureString(LinkCaption, _normalFont);
				Brush linkcolor = normalTextBrush;
				Font linkfont = _normalFont;
				// Shown as a link only while the mouse is on it and the control has this row
				// highlighted.
				if (ctrl.HighlightedItem == this && _isOnLink) {
					linkcolor = SystemBrushes.Highlight;
					linkfont = new Font(linkfont, FontStyle.Underline);
				}
				g.DrawString(LinkCaption, linkfont, linkcolor, 
					_linkRectangle, sf);
				// Narrows the hit area to the drawn text; with column width 300, countwidth 50 and
				// text width 40, the rectangle changes from 0..247 to 207..247.
				_linkRectangle.X = _linkRectangle.Right - (int) size.Width;
				_linkRectangle.Width = (int) size.Width;
			}

			// bottom border.
			g.DrawLine(RepositoryItem.selectedItemBorder, posx, posy + Height - 1, posx + column.getWidth(ctrl), posy + Height - 1);

            return 1;
        }

		/// <summary>
		/// On mouse moved.
		/// </summary>
		/// <param name="ctrl">Control.</param>
		/// <param name="x">X position.</param>
		/// <param name="y">Y position.</param>
		/// <param name="button">Mouse button.</param>
		/// <returns>Error value.</returns>
		public override bool OnMouseMove(ListCtrl ctrl, int x, int y, MouseButtons button)  {
			bool oldLink = _isOnLink;
			_isOnLink = _linkRectangle.Contains(x, y);
			if (_isOnLink)
				ctrl.Cursor = Cursors.Hand;
			else
				ctrl.Cursor = Cursors.Default;
			// Returns true as soon as the hover state changes, without calling base; otherwise
			// base handling decides.
			if (oldLink != _isOnLink)
				return true;

			return base.OnMouseMove(ctrl, x, y, button);
		}

		/// <summary>
		/// Commit to DB.
		/// </summary>
		/// <param name="con">Connection.</param>
		public override void Commit(IDbConnection con) { }

		/// <summary>
		/// Add child.
		/// </summary>
		/// <param name="i">Item to add.</param>
		public override void AddChild(IItem i) {
			if ((i as MessageItem) != null) {
				// When the folder shows spam, every message is added; otherwise a message is left
				// out only if its category is invisible and the owner is not a
				// CategorizedMessageRepository.
				if (Owner.AssociatedFolderItem != null && Owner.AssociatedFolderItem.DisplaySpam == true) {
					base.AddChild(i);
				} else {
					if ((i as MessageItem).Category == null || (i as MessageItem).Category.Invisible == false || 
						(Owner as CategorizedMessageRepository) != null)
						base.AddChild(i);
				}
			} else {
				// Items that are not messages are always added.
				base.AddChild(i);
			}

		}

		/// <summary>
		/// Visible.
		/// </summary>
		public override bool Visible {
			get {
				// A group with no children, or with no visible child, stays hidden whatever its
				// own flag says.
				if (SubItem == null)
					return false;
				foreach (Item it in SubItem) {
					if (it.Visible)
						return base.Visible;
				}
				return false;
			}
			set {
				// Only sets the base flag; the getter still requires a visible child.
				base.Visible = value;
			}
		}
	}
}
