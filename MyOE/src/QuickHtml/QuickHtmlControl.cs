/*
 * Renders a small HTML string as a Windows Forms control. Setting HtmlSource parses the text into
 * styled runs. LayoutHTML then turns each run into a positioned HtmlComponent, registers tooltips
 * for it and records the size it needs. Painting draws those components in order. Mouse moves
 * highlight every component that shares the hovered link's LinkID, and mouse up reports the first
 * highlighted component through LinkClicked. Images come from the GetImageFromUrl handler first,
 * then from the url-keyed maps that AddImage fills.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QuickHtml
{
	public class QuickHtmlControl : UserControl
	{
        /// <summary>
        /// Keyed by image source url; ClearImageList replaces it with a new map, so it must run
        /// before any AddImage call.
        /// </summary>
        private Dictionary<string, Image> _imgMap;
        /// <summary>
        /// Read only when a component is highlighted and its url is also present in _imgMap.
        /// </summary>
        private Dictionary<string, Image> _highlightImgMap;

        /// <summary>
        /// The components that make up this Html string once it is parsed.
        /// This is build by LayoutHTML using the values pulled from the text.
        /// </summary>
        private List<HtmlComponent> htmlComponents = new List<HtmlComponent>();

        /// <summary>
        /// Raw HTML loaded via the HtmlSource property
        /// </summary>
        private string _htmlSource;
        /// <summary>
        /// Result of the most recent LayoutHTML call, exposed through HtmlTextSize.
        /// </summary>
        private Size _size;

        /// <summary>
        /// When the user clicks a link do it somthing
        /// </summary>
        public event MyOE.Utils.LinkClickedHandler LinkClicked;

        /// <summary>
        /// When an image is encountered in the html we must go get it
        /// </summary>
        public event GetImageFromUrlInvoker GetImageFromUrl;

		public QuickHtmlControl()
		{
            InitializeComponent();
			ClearImageList();
            InitializeComponent();

            // Because Opaque stops the background from being erased, OnPaint fills the client area
            // with BackColor itself; double buffering keeps the Invalidate on every mouse move
            // from flickering.
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.Opaque, true);

            SetStyle(ControlStyles.UserMouse, true);

            // Created last; until this exists LayoutHTML returns an empty size and builds no
            // components.
            _toolTip = new ToolTipEx(this);
		}

        public void AddImage(string url, Image img)
        {
            // Indexer assignment overwrites an existing entry for the same url instead of
            // throwing.
            _imgMap[url] = img;
        }

        public void AddImage(string url, Image img, Image highlightImg)
        {
            _imgMap[url] = img;
            _highlightImgMap[url] = highlightImg;
        }

        public void ClearImageList()
        {
            _imgMap = new Dictionary<string, Image>();
            _highlightImgMap = new Dictionary<string, Image>();
        }

        private ToolTipEx _toolTip;

        private TextStyle.TextStyleCollection collection = new TextStyle.TextStyleCollection();
        private Color _linkColor = SystemColors.HotTrack;

		public string HtmlSource
		{
			get
			{
				return _htmlSource;
			}
			set
			{
                // A null assignment is ignored, so the previous content and layout stay.
                if (value == null)
                {
                    return;
                }

                // Only CRLF pairs are removed; a lone line feed or carriage return stays in the
                // text.
                _htmlSource = value.Replace("\r\n", "");

                // The base style copies the control's Font but always uses black text, whatever
                // ForeColor is set to.
                TextStyle style = new TextStyle();
                style.ForeColor = Color.Black;
                style.Bold = Font.Bold;
                style.Italic = Font.Italic;
                style.Underline = Font.Underline;
                style.FontSize = (int)this.Font.Size;
                style.FontName = this.Font.Name;
                collection = HTMLParser.ParseHTML(_htmlSource, style);
				// The layout uses the current Width, so it has to come after the parse that
				// refills collection.
				_size = LayoutHTML();
				Invalidate();
			}
		}

		public Size HtmlTextSize
		{
			get { return _size; }
		}

		public Color LinkColor
		{
			get { return _linkColor; }
			set { _linkColor = value; }
		}

        public Size LayoutHTML()
        {
            return LayoutHTML(this.Width);
        }

        /// <summary>
        /// Figure out the size needed for the html
        /// </summary>
        public Size LayoutHTML(int width)
        {
            if(_toolTip == null)
            {
                return new Size(0,0);
            }

            // A 1x1 bitmap supplies a Graphics object for measuring text without touching the
            // screen.
            Bitmap bmp = new Bitmap(1, 1);
            Graphics g = Graphics.FromImage(bmp);

			// These are passed by ref so that each component continues on the row where the
			// previous one stopped.
			float x = 0, y = 0, rowHeight = 0;
            htmlComponents = new List<HtmlComponent>();

			_toolTip.ClearTooltips();

            foreach (TextStyle ts in collection)
            {
                HtmlComponent cmp = new HtmlComponent(ts, this);
                cmp.Layout(g, ref x, ref y, width - 2, ref rowHeight);

                if(cmp.ToolTip != null)
                {
                    foreach (HtmlComponent.TextComponent box in cmp.Boxes)
                    {
                        // Box positions are truncated to whole pixels for the tooltip regions.
                        Rectangle pos = new Rectangle((int)box.Position.X, (int)box.Position.Y, (int)box.Position.Width, (int)box.Position.Height);
                        _toolTip.AddTooltip(this, pos, cmp.ToolTip);
                    }
                }

                htmlComponents.Add(cmp);
            }

            // The height is the last row's top plus its height: for example, a last row at y=40
            // with rowHeight 15 gives 55.
            _size = new Size(width, (int)(y + rowHeight));
            return _size;
        }
        
        protected override void OnPaint(PaintEventArgs e)
        {
            // Fills the whole client area first, because Opaque disables the system background
            // erase.
            e.Graphics.FillRectangle(new SolidBrush(this.BackColor), this.ClientRectangle);
            if (htmlComponents == null)
            {
                base.OnPaint(e);
                return;
            }

            DrawHtml(e.Graphics);

            base.OnPaint(e);
        }

        /// <summary>
        /// Draws the parsed HTML.
        /// </summary>
        public void DrawHtml(Graphics g)
        {
            foreach (HtmlComponent c in htmlComponents)
            {
                c.Draw(g, this);
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            LayoutHTML();
            Invalidate();
            base.OnSizeChanged(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Capture is held while the pointer is inside, so the move that leaves the control
            // still arrives here and can release it.
            if (!ClientRectangle.Contains(e.X, e.Y))
            {
                Capture = false;
            }
            else
            {
                Capture = true;
            }

            // Components that are not hit lose their highlight. A hit component is chosen only if
            // it has an Href, and when several qualify the last one wins.
            HtmlComponent hitCmp = null;
            foreach (HtmlComponent c in htmlComponents)
            {
                if (c.HitTest(e.X, e.Y))
                {
                    if (c.Href != null)
                    {
                        hitCmp = c;
                    }
                }
                else
                {
                    c.Highlighted = false;
                }
            }

            if (hitCmp != null)
            {
                // Every component with the same LinkID lights up together, so a link that spans
                // several boxes highlights as one.
                foreach (HtmlComponent c in htmlComponents)
                {
                    if (c.LinkID == hitCmp.LinkID)
                    {
                        c.Highlighted = true;
                    }
                }

                Cursor = Cursors.Hand;
            }
            else
            {
                this.Cursor = Cursors.Arrow;
            }

            Invalidate();
            base.OnMouseMove(e);
        }

        public delegate Image GetImageFromUrlInvoker(HtmlComponent cmp);

        internal Image GetImage(HtmlComponent cmp)
        {
            // The handler's image takes priority; the local maps are used only when there is no
            // handler or it returns null.
            if (GetImageFromUrl != null)
            {
                Image img = GetImageFromUrl(cmp);
                if (img != null)
                {
                    return img;
                }
            }

            if (cmp.ImageSource == null)
            {
                return null;
            }

            if (!_imgMap.ContainsKey(cmp.ImageSource))
            {
                return null;
            }

            // The highlight image needs an entry in both maps, because a url missing from _imgMap
            // has already returned null.
            if (cmp.Highlighted && _highlightImgMap.ContainsKey(cmp.ImageSource))
            {
                return _highlightImgMap[cmp.ImageSource];
            }

            return _imgMap[cmp.ImageSource];
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            this.Capture = false;
            // Only the first highlighted component fires the event. Without a subscriber the loop
            // finishes and nothing happens.
            foreach (HtmlComponent c in htmlComponents)
            {
                if (c.Highlighted)
                {
                    if (LinkClicked != null)
                    {
                        LinkClicked(this, c.Href, c.Bounds);
                        Capture = false;
                        break;
                    }
                }
            }          
            base.OnMouseUp(e);
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

        private System.ComponentModel.IContainer components;

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
		{
			this.Name = "QuickHtmlControl";
		}
		#endregion
	}
}
