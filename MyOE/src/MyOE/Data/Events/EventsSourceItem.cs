/*
 * Represents one calendar: a title, a Url by which events find their calendar, and settings held
 * in an XMLParam that is parsed lazily from "param" and serialized back on UpdateRow. It draws a
 * color swatch and title in the list and combo controls, bolding the default calendar, and decides
 * what a drag onto it means. EventsSourceItemComparer orders calendars by the stored ordering
 * value and then by ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using MyOE.UI.Controls;
using System.Drawing;
using MyOE.Utils;

namespace MyOE.Data.Events
{
    #region EventsSourceItem
    public class EventsSourceItem : CheckRepositoryItem, IImageComboBoxItem
    {
        public EventsSourceItem(Hashtable map, Repository r)
            : base(map, r)
        {
            // Every calendar starts checked when constructed; the stored data is not consulted.
            _checked = true;
        }

        /// <summary>
        /// Returns the title of the calendar
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            return Title;
        }

        [Browsable(false)]
        public override int Order
        {
            get
            {
                // An empty value gives 0. Any other text goes through Int32.Parse, so non-numeric
                // text throws FormatException.
                if (Param["ordering"].Length == 0)
                {
                    return 0;
                }
                else
                {
                    return Int32.Parse(Param["ordering"]);
                }
            }
            set
            {
                Param["ordering"] = value.ToString();
            }
        }

        //
        // SAVING STATUS
        public override void UpdateRow(System.Data.DataRow row)
        {
            // Save the params
            Properties["param"] = Param.GetXMLString();

            // Runs after Param has been serialized into "param", so the row receives the current
            // color, order and flags.
            base.UpdateRow(row);
        }

        public String Url
        {
            get
            {
                // A local calendar uses its ID as Url. For example, the calendar with ID "3" has
                // Url "3", which its events store in their own url property.
                if (IsRemote)
                {
                    return Properties["url"] as String;
                }
                else
                {
                    return ID;
                }

            }
            set
            {
                Properties["url"] = value;
            }
        }

        public bool IsRemote
        {
            get
            {
                // Anything but "0" counts as remote, including a missing setting.
                return Param["IsRemote"] != "0";
            }
            set
            {
                Param["IsRemote"] = value ? "1" : "0";
            }
        }

        public bool IsDefault
        {
            get
            {
                // Only "1" counts as default, so a missing setting reads as false.
                return Param["IsDefault"] == "1";
            }
            set
            {
                Param["IsDefault"] = value ? "1" : "0";
            }
        }

        public override int CheckedDrawItem(ListCtrl ctrl, Graphics g, int posx, int indent, int posy, Column column, Rectangle ClipBox)
        {
            // Swatch is a Height-sized square inset by 2 pixels on each side. With Height 20 it is
            // 16 by 16, and the text starts 2 pixels to its right.
            Rectangle rect = new Rectangle(posx + indent + _IndentValue * column.Indent, posy, Height, Height);
            rect.Width -= 4;
            rect.Height -= 4;
            rect.X += 2;
            rect.Y += 2;

            MyOE.UI.Helper.MyOERenderer.DrawGradientBack(g, rect, CalendarColor);
            MyOE.UI.Helper.MyOERenderer.DrawGradientBorder(g, rect, CalendarColor);

            if (IsDefault)
            {
                g.DrawString((String)Properties[column.Name], _boldFont, normalTextBrush,
                    new Rectangle(rect.Right + 2, posy, column.getWidth(ctrl), Height));
            }
            else
            {
                g.DrawString((String)Properties[column.Name], _normalFont, normalTextBrush,
                    new Rectangle(rect.Right + 2, posy, column.getWidth(ctrl), Height));
            }

            return 1;
        }

        public Color CalendarColor
        {
            get
            {
                // A stored integer is read as ARGB with alpha forced to 255. Otherwise the palette
                // is indexed by ID modulo its length, and an unsaved ID of -1 uses the current
                // calendar count instead. If the palette had 8 entries, ID 10 would pick index 2.
                // A non-numeric ID makes int.Parse throw.
                int val = -1;
                if (int.TryParse(Param["color"], out val))
                {                   
                    return Color.FromArgb(255, Color.FromArgb(val));
                    
                }
                int id = int.Parse(ID);
                if (id == -1)
                {
                    id = GlobalRepositories.EventsSource.Count;
                }
                return
                    MyOE.Renderer.DefaultColorHelper.DefaultColors[
                    id % MyOE.Renderer.DefaultColorHelper.DefaultColors.Length];
            }
            set
            {
                // The full ARGB value is stored, but alpha is ignored on read.
                Param["color"] = value.ToArgb().ToString();
            }
        }

        /// <summary>
        /// Null until the first Param read or write.
        /// </summary>
        XMLParam _param;

        [Browsable(false)]
        public virtual XMLParam Param
        {
            get
            {
                if (_param == null)
                {
                    _param = new XMLParam();
                    _param.SetXMLString((String)Properties["param"]);
                }
                return _param;
            }
            set
            {
                // Assignment serializes into "param" at once; edits made through the getter are
                // serialized only by UpdateRow.
                _param = value;
                Properties["param"] = _param.GetXMLString();
            }
        }

        public bool AllowPublish
        {
            get
            {
                // Anything but "0" allows publishing, including a missing setting.
                return Param["allowpublish"] != "0";
            }
            set
            {
                if (value == true)
                {
                    Param["allowpublish"] = "1";
                }
                else
                {
                    Param["allowpublish"] = "0";
                }
            }
        }

        public String Username
        {
            get
            {
                return Param["username"];
            }
            set
            {
                Param["username"] = value;
            }
        }

        public String Password
        {
            get
            {
                return Param["password"];
            }
            set
            {
                Param["password"] = value;
            }
        }

        public String Title
        {
            get
            {
                return Properties["title"] as String;
            }
            set
            {
                Properties["title"] = value;
            }
        }

        public override bool CanDrag(int x, int y)
        {
            return true;
        }


        #region MyOE.UI.Controls.IImageComboBoxItem Members

        System.Drawing.Image MyOE.UI.Controls.IImageComboBoxItem.Image
        {
            get
            {
                // A new 16 by 16 bitmap is built on every read with a 12 by 12 swatch at (2,2);
                // the getter does not dispose it.
                Bitmap bmp = new Bitmap(16, 16);

                using (Graphics g = Graphics.FromImage(bmp))
                {
                    MyOE.UI.Helper.MyOERenderer.DrawGradientBack(g, new Rectangle(2, 2, 12, 12), CalendarColor);
                    MyOE.UI.Helper.MyOERenderer.DrawGradientBorder(g, new Rectangle(2, 2, 12, 12), CalendarColor);
                }



                return bmp;
            }
        }

        string MyOE.UI.Controls.IImageComboBoxItem.Text
        {
            get { return Title; }
        }

        #endregion

        public override Item.InsertionMark AcceptDrop(ItemList objList)
        {
            // A single dragged calendar is placed to the right, a single event is added to this
            // calendar, and anything else goes to the base rule.
            if (objList.Count == 1 && (objList[0] as EventsSourceItem) != null)
            {
                return InsertionMark.Right;
            }
            if (objList.Count == 1 && (objList[0] as EventItem) != null)
            {
                return Item.InsertionMark.Add;
            }
            return base.AcceptDrop(objList);
        }

    }
    #endregion


    public class EventsSourceItemComparer
        : IComparer<IItem>
    {

        #region IComparer<IItem> Members

        public int Compare(IItem x, IItem y)
        {
            // If either item is not a calendar, the pair compares as equal.
            EventsSourceItem evx = x as EventsSourceItem;
            EventsSourceItem evy = y as EventsSourceItem;
            if (evx == null || evy == null)
            {
                return 0;
            }
            int ret = evx.Order.CompareTo(evy.Order);
            if (ret == 0)
            {
                // Ties fall back to a string comparison of IDs, so "10" sorts before "9".
                return evx.ID.CompareTo(evy.ID);
            }
            return ret;
        }

        #endregion
    }

}
