/*
 * Draws one row of an info list: an information or warning icon at the left edge, followed by
 * wrapped text. The caller stacks rows using the height that Draw returns. Draw records where the
 * text was placed, and Clicked hit-tests a point against that rectangle to raise Click, so a row
 * must be drawn before clicks on it can register. The font, string format and both icons are
 * static and shared by every instance.
 */
using System;
using System.Drawing;
namespace MyOE.UI.Controls
{
    public class InfoTipText
    {
        public event EventHandler Click;
        private string _text;
        private InfoType _type;
        /// <summary>
        /// Shared by every instance and set once in the static constructor, so all rows wrap and
        /// align their text the same way.
        /// </summary>
        private static StringFormat _stringFormat;
        private static Image _infoIcon;
        private static Image _warnIcon;
        private static Font _font;
        private Rectangle _currentRectangle;
        private object _tag;

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
            }

        }

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public InfoTipText(InfoType type, string text,EventHandler handler)
        {
            _type = type;
            _text = text;
            this.Click += handler;
        }

        static InfoTipText()
        {
            _stringFormat = new StringFormat(StringFormat.GenericDefault);
            _stringFormat.Alignment = StringAlignment.Near;
            _stringFormat.LineAlignment = StringAlignment.Center;
            _font = new Font("tahoma", 8.0f);
            _infoIcon = MyOE.Properties.Resources.infoicon;
            _warnIcon = MyOE.Properties.Resources.warnicon;
        }

        public int Draw(Graphics g,int width,int posy)
        {
            // The wrap width leaves 2 px before the icon, the icon width and 2 px after it; with
            // width 200 and a 16 px icon the text wraps at 180 px. Both icon types use the info
            // icon's width for this layout.
            SizeF f = g.MeasureString(_text, _font, width - 4 - _infoIcon.Width);
            if (_type == InfoType.Information)
                g.DrawImage(_infoIcon, 2, posy);
            else
                g.DrawImage(_warnIcon, 2, posy);
            _currentRectangle = new Rectangle(4 + _infoIcon.Width, posy, width - 4 - _infoIcon.Width, (int)f.Height);
            g.DrawString(_text, _font, Brushes.Black, _currentRectangle,_stringFormat);
            // The row height is the measured text height plus a 2 px gap; the icon's height is not
            // counted.
            return (int)f.Height + 2;
        }

        public void Clicked(int x, int y)
        {
            // The rectangle comes from the last Draw call; before any Draw it is empty and no
            // point matches.
            if (_currentRectangle.Contains(x, y))
            {
                if (Click != null)
                    Click(this, null);
            }
        }

    }
}
