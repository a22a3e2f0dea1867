using System;
using System.Drawing;
using System.Windows.Forms;

namespace MyOE.UI.Controls
{
    /// <summary>
    /// A menu item that holds its data in Tag and whose update handler runs, with the item as
    /// sender, each time the menu holding it opens.
    /// </summary>
    public class MenuItemEx : ToolStripMenuItem
    {
        EventHandler _update;

        public MenuItemEx(string text) : this(text, null) { }

        public MenuItemEx(string text, EventHandler click) : this(text, click, null) { }

        public MenuItemEx(string text, EventHandler click, EventHandler update) : this(text, click, update, null) { }

        public MenuItemEx(string text, EventHandler click, EventHandler update, object tag) : base(text)
        {
            if (click != null)
                Click += click;
            _update = update;
            Tag = tag;
            DropDownOpening += delegate { UpdateItems(DropDownItems); };
        }

        public MenuItemEx(string text, EventHandler click, EventHandler update, object tag, Image image, Color color)
            : this(text, click, update, tag)
        {
            Image = image;
            ForeColor = color;
        }

        static void UpdateItems(ToolStripItemCollection items)
        {
            foreach (ToolStripItem i in items)
            {
                MenuItemEx m = i as MenuItemEx;
                if (m != null && m._update != null)
                    m._update(m, EventArgs.Empty);
            }
        }

        public void Add(ToolStripItem item)
        {
            DropDownItems.Add(item);
        }

        /// <summary>
        /// A context menu made of this item's sub-items (they move into it).
        /// </summary>
        public ContextMenuStrip CreateContextMenu()
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            ToolStripItem[] items = new ToolStripItem[DropDownItems.Count];
            DropDownItems.CopyTo(items, 0);
            menu.Items.AddRange(items);
            menu.Opening += delegate { UpdateItems(menu.Items); };
            return menu;
        }
    }
}
