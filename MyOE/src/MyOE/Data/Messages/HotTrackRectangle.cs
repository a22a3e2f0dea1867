/*
 * Defines a clickable rectangular area that checks pointer coordinates against its bounds and, on
 * a left click inside, passes its stored data object to a callback. It also keeps a highlight flag
 * for callers to set.
 */
using System;
using System.Drawing;

namespace MyOE.Data.Messages
{
    class HotTrackRectangle
    {
        public Rectangle hitRectangle = new Rectangle();
        public event HotTrackEvent onClick;
        private object _data;
        private bool _hl = false;

        public HotTrackRectangle(int x, int y, int width, int height, object data, HotTrackEvent e)
        {
            hitRectangle = new Rectangle(x, y, width, height);
            onClick = e;
            _data = data;
        }

        public Rectangle HitRectangle
        {
            get { return hitRectangle; }
            set { hitRectangle = value; }
        }
        public bool HitTest(int x, int y)
        {
            // Contains includes the left and top edges but not the right and bottom ones, so x=0
            // with width 10 hits x 0 through 9.
            if (hitRectangle.Contains(x, y))
                return true;
            return false;
        }

        public bool LeftClick(int x, int y)
        {
            if (HitTest(x, y))
            {
                // A click inside still returns true when no handler is attached.
                if (onClick != null)
                {
                    onClick(_data);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only stored here; hit tests never change it.
        /// </summary>
        public bool Highlighted
        {
            get { return _hl; }
            set { _hl = value; }
        }
    }
}
