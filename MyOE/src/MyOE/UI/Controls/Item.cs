using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MyOE.UI.Controls
{
    /// <summary>
    /// A node of the tree drawn by a ListCtrl.
    /// </summary>
    public interface IItem
    {
        string ID { get; set; }
        string LinkID { get; }
        bool MouseCapture { get; }
        Item parentItem { get; }
        ItemList SubItem { get; set; }
        void Commit();
        bool OnDelete();
        ItemList GetFlatList();
    }

    /// <summary>
    /// A tree item: its values in Properties, its children in SubItem; it draws itself, its children
    /// below it, and answers the mouse for its ListCtrl.
    /// </summary>
    public class Item : IItem
    {
        public enum InsertionMark { None, OverMe, Before, After, AfterMe, Right, Add }

        protected static int _IndentValue = 16;
        protected static Font _normalFont = Control.DefaultFont;
        protected static Font _boldFont = new Font(_normalFont, FontStyle.Bold);
        protected static Font _italicFont = new Font(_normalFont, FontStyle.Italic);
        protected static Font _underlineFont = new Font(_normalFont, FontStyle.Underline);
        protected static Font _smallFont = new Font(_normalFont.FontFamily, _normalFont.Size - 1);
        protected static int _normalFont_Height = _normalFont.Height;
        protected static Brush normalTextBrush = SystemBrushes.WindowText;
        protected static Brush greyTextBrush = SystemBrushes.GrayText;
        protected static Pen insertionMarkPen = new Pen(Color.Black, 2);
        protected static Brush insertionMarkBrush = Brushes.Black;
        protected static Bitmap _plusBoxMoreBmp = PlusBox(true);
        protected static Bitmap _plusBoxLessBmp = PlusBox(false);
        static Brush _selectedBrush = new SolidBrush(Color.FromArgb(90, SystemColors.Highlight));
        static Brush _hotBrush = new SolidBrush(Color.FromArgb(30, SystemColors.Highlight));

        static Bitmap PlusBox(bool plus)
        {
            Bitmap b = new Bitmap(9, 9);
            using (Graphics g = Graphics.FromImage(b))
            {
                g.FillRectangle(Brushes.White, 0, 0, 8, 8);
                g.DrawRectangle(Pens.Gray, 0, 0, 8, 8);
                g.DrawLine(Pens.Black, 2, 4, 6, 4);
                if (plus)
                    g.DrawLine(Pens.Black, 4, 2, 4, 6);
            }
            return b;
        }

        protected Rectangle _PlusBox;
        Hashtable _properties;
        Item _parent;
        ItemList _subItem;
        bool _visible = true;
        int _order;

        public Item() : this(new Hashtable()) { }

        public Item(Hashtable properties)
        {
            _properties = properties;
        }

        public Hashtable Properties
        {
            get { return _properties; }
            set { _properties = value; }
        }

        public string ID
        {
            get { return Properties["id"] as string; }
            set { Properties["id"] = value; }
        }

        public virtual string Caption
        {
            get { return Properties["caption"] as string; }
            set { Properties["caption"] = value; }
        }

        public virtual string LinkID
        {
            get { return ID; }
        }

        public virtual int Group
        {
            get
            {
                int g;
                int.TryParse(Properties["itemgroup"] as string, out g);
                return g;
            }
            set { Properties["itemgroup"] = value.ToString(); }
        }

        public ItemList SubItem
        {
            get { return _subItem; }
            set { _subItem = value; }
        }

        public Item parentItem
        {
            get { return _parent; }
        }

        public bool MouseCapture { get; set; }
        public bool Collapsed { get; set; }
        public Rectangle ItemRectangle { get; set; }
        public InsertionMark DrawInsertMark { get; set; }

        public virtual bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }

        public virtual int Height
        {
            get { return _normalFont_Height + 4; }
        }

        public virtual int Order
        {
            get { return _order; }
            set { _order = value; }
        }

        /// <summary>
        /// The object a property grid shows for this item.
        /// </summary>
        public virtual object PropertyObject
        {
            get { return this; }
        }

        public void SetParent(Item parent)
        {
            _parent = parent;
        }

        public virtual void AddChild(IItem i)
        {
            if (SubItem == null)
                SubItem = new ItemList();
            SubItem.Add(i);
            ((Item)i).SetParent(this);
        }

        /// <summary>
        /// Removes the item from this subtree; true when it was found.
        /// </summary>
        public virtual bool RemoveItem(Item item)
        {
            if (SubItem == null)
                return false;
            if (SubItem.Remove(item))
                return true;
            foreach (Item i in SubItem)
                if (i.RemoveItem(item))
                    return true;
            return false;
        }

        /// <summary>
        /// Every descendant, depth first, in display order.
        /// </summary>
        public ItemList GetFlatList()
        {
            ItemList list = new ItemList();
            if (SubItem != null)
                foreach (Item i in SubItem)
                {
                    list.Add(i);
                    list.AddRange(i.GetFlatList());
                }
            return list;
        }

        public void SortChild(IComparer<IItem> comparer)
        {
            if (SubItem != null)
                SubItem.Sort(comparer);
        }

        public Item FindFirstChildMatchingValue(string field, string value)
        {
            foreach (Item i in GetFlatList())
                if (i.Properties[field] as string == value)
                    return i;
            return null;
        }

        public ArrayList FindAllChildMatchingValue(string field, string value)
        {
            ArrayList list = new ArrayList();
            foreach (Item i in GetFlatList())
                if (i.Properties[field] as string == value)
                    list.Add(i);
            return list;
        }

        public virtual void Commit()
        {
        }

        public virtual bool OnDelete()
        {
            return true;
        }

        public virtual bool IsValid()
        {
            return true;
        }

        public bool Selected(ListCtrl ctrl)
        {
            return ctrl != null && ctrl.Selection.Contains(this);
        }

        /// <summary>
        /// Height of the item with its shown children.
        /// </summary>
        public virtual int getTotalHeight(ListCtrl ctrl, int posy)
        {
            if (!Visible || !ctrl.QueryItemVisible(this))
                return 0;
            int h = Height;
            if (!Collapsed && SubItem != null)
                foreach (Item i in SubItem.ToArray())
                    h += i.getTotalHeight(ctrl, posy + h);
            return h;
        }

        /// <summary>
        /// Draws the row and its children for one column; returns the height used, or -1 once
        /// posy is below the clip box.
        /// </summary>
        public virtual int Draw(ListCtrl parent, Graphics g, int posx, int indent, int posy, Column column, Rectangle ClipBox, ref int n)
        {
            if (!Visible || !parent.QueryItemVisible(this))
                return 0;
            if (posy > ClipBox.Bottom)
                return -1;
            int h = Height;
            if (posy + h >= ClipBox.Top)
            {
                Rectangle rct = new Rectangle(posx, posy, column.getWidth(parent), h);
                g.FillRectangle(parent.LineColors[n % parent.LineColors.Length], rct);
                if (Selected(parent))
                {
                    if (posx == 0)
                        DrawHighlight(g, ItemRectangle.Width);
                }
                else if (parent.HighlightedItem == this)
                    g.FillRectangle(_hotBrush, rct);
                DrawItem(parent, g, posx, indent, posy, column, ClipBox);
                if (column.Indent > 0 && SubItem != null && SubItem.Count > 0)
                {
                    _PlusBox = new Rectangle(posx + indent + (_IndentValue - 9) / 2, posy + (h - 9) / 2, 9, 9);
                    g.DrawImage(Collapsed ? _plusBoxMoreBmp : _plusBoxLessBmp, _PlusBox.Location);
                }
            }
            n++;
            if (Collapsed)
                return h;
            return h + DrawChildren(parent, g, posx, indent + _IndentValue * column.Indent, posy + h, column, ClipBox, ref n);
        }

        /// <summary>
        /// Lays out and draws the children one below the other from posy; those below the clip box
        /// lose their rectangle.
        /// </summary>
        protected int DrawChildren(ListCtrl parent, Graphics g, int posx, int indent, int posy, Column column, Rectangle ClipBox, ref int n)
        {
            int total = 0;
            ItemList list = SubItem;
            for (int k = 0; list != null && k < list.Count; k++)
            {
                Item i = (Item)list[k];
                i.ItemRectangle = new Rectangle(0, posy + total, ClipBox.Width, i.Height);
                int h = i.Draw(parent, g, posx, indent, posy + total, column, ClipBox, ref n);
                if (h == -1)
                    i.ItemRectangle = Rectangle.Empty;
                else
                    total += h;
            }
            return total;
        }

        public virtual int DrawItem(ListCtrl ctrl, Graphics g, int posx, int indent, int posy, Column column, Rectangle ClipBox)
        {
            g.DrawString(Properties[column.Name] as string, _normalFont, normalTextBrush,
                new Rectangle(posx + indent + _IndentValue * column.Indent, posy, column.getWidth(ctrl), Height));
            return 1;
        }

        /// <summary>
        /// Paints the selection over the row.
        /// </summary>
        public virtual void DrawHighlight(Graphics g, int Width)
        {
            g.FillRectangle(_selectedBrush, ItemRectangle.X, ItemRectangle.Y, Width, ItemRectangle.Height);
        }

        /// <summary>
        /// The item under (x, y) in this subtree, or null.
        /// </summary>
        public virtual IItem HitTest(ListCtrl ctrl, int x, int y)
        {
            if ((ItemRectangle.Contains(x, y) || _PlusBox.Contains(x, y)) && Visible && ctrl.QueryItemVisible(this))
                return this;
            if (SubItem != null && !Collapsed)
            {
                foreach (IItem i in SubItem)
                    if (i.MouseCapture)
                        return i;
                foreach (Item i in SubItem)
                {
                    IItem r = i.HitTest(ctrl, x, y);
                    if (r != null)
                        return r;
                }
            }
            return null;
        }

        /// <summary>
        /// A click on the item; true when the item used it itself (the plus box) and the selection
        /// stays as it is.
        /// </summary>
        public virtual bool OnButtonDown(ListCtrl ctrl, int x, int y, MouseButtons button, int clicks)
        {
            if (button == MouseButtons.Left && _PlusBox.Contains(x, y))
            {
                Collapsed = !Collapsed;
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when the item must be drawn again.
        /// </summary>
        public virtual bool OnMouseMove(ListCtrl ctrl, int x, int y, MouseButtons button)
        {
            return false;
        }

        public virtual void OnDeselect()
        {
        }

        public virtual InsertionMark AcceptDrop(ItemList objList)
        {
            return InsertionMark.None;
        }

        public virtual bool CanDrag(int x, int y)
        {
            return false;
        }

        public virtual bool CanShowContextMenu(int x, int y)
        {
            return true;
        }
    }

    /// <summary>
    /// The invisible top of a tree: only its children are drawn.
    /// </summary>
    public class RootItem : Item
    {
        public override int Height
        {
            get { return 0; }
        }

        public override int getTotalHeight(ListCtrl ctrl, int posy)
        {
            int h = 0;
            if (SubItem != null)
                foreach (Item i in SubItem.ToArray())
                    h += i.getTotalHeight(ctrl, posy + h);
            return h;
        }

        public override int Draw(ListCtrl parent, Graphics g, int posx, int indent, int posy, Column column, Rectangle ClipBox, ref int n)
        {
            return DrawChildren(parent, g, posx, indent, posy, column, ClipBox, ref n);
        }
    }
}
