using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace MyOE.UI.Controls
{
    /// <summary>
    /// A strip of information and warning lines (InfoTipText) above a message. It takes the height
    /// of its lines; a click on a line's text raises that line's Click.
    /// </summary>
    public class InfotipControl : Control
    {
        private ArrayList _items = new ArrayList();

        public InfotipControl()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        /// <summary>
        /// Setting the list does not repaint: the owner swaps it on every idle and invalidates
        /// only when the number of lines changes.
        /// </summary>
        public ArrayList Items
        {
            get { return _items; }
            set { _items = value; }
        }

        public void Clear()
        {
            _items.Clear();
            Invalidate();
        }

        public void Add(InfoType type, string text)
        {
            Add(type, text, null);
        }

        public void Add(InfoType type, string text, EventHandler handler)
        {
            Add(new InfoTipText(type, text, handler));
        }

        public void Add(InfoTipText tip)
        {
            _items.Add(tip);
            Invalidate();
        }

        public void Remove(InfoTipText tip)
        {
            _items.Remove(tip);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Lines are stacked from 2 pixels down; the strip is 4 pixels high when empty.
            int y = 2;
            foreach (InfoTipText tip in _items)
                y += tip.Draw(e.Graphics, Width, y);
            if (Height != y + 2)
                Height = y + 2;
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            foreach (InfoTipText tip in (ArrayList)_items.Clone())
                tip.Clicked(e.X, e.Y);
        }
    }
}
