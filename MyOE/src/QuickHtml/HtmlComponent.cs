using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;

namespace QuickHtml
{
	/// <summary>
	/// One parsed run laid out in a QuickHtmlControl: its words wrapped into boxes, or its image,
	/// or a line break.
	/// </summary>
	public class HtmlComponent
	{
		public class TextComponent
		{
			public string Text;
			public RectangleF Position;
		}

		private static StringFormat _format;
		private TextStyle _style;
		private Font _font;
		private QuickHtmlControl _control;
		public List<TextComponent> Boxes = new List<TextComponent>();
		public bool Highlighted;

		static HtmlComponent()
		{
			// Trailing spaces are measured so words keep their gaps when drawn one by one.
			_format = (StringFormat)StringFormat.GenericTypographic.Clone();
			_format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
		}

		public HtmlComponent(TextStyle style, QuickHtmlControl control)
		{
			_style = style;
			_control = control;
			_font = new Font(style.FontName, style.FontSize,
				(style.Bold ? FontStyle.Bold : 0) | (style.Italic ? FontStyle.Italic : 0) | (style.Underline ? FontStyle.Underline : 0));
		}

		public string Href
		{
			get { return _style.Href; }
		}

		public int LinkID
		{
			get { return _style.LinkID; }
		}

		public string ImageSource
		{
			get { return _style.ImageSource; }
		}

		public string ToolTip
		{
			get { return _style.ToolTip; }
		}

		public Rectangle Bounds
		{
			get
			{
				RectangleF r = Boxes.Count > 0 ? Boxes[0].Position : RectangleF.Empty;
				foreach (TextComponent box in Boxes)
					r = RectangleF.Union(r, box.Position);
				return Rectangle.Round(r);
			}
		}

		/// <summary>
		/// Places the run from (x, y), starting a new row when a word or image would pass width;
		/// rowHeight is the tallest box of the current row.
		/// </summary>
		public void Layout(Graphics g, ref float x, ref float y, int width, ref float rowHeight)
		{
			Boxes.Clear();
			if (_style.Text == "\n")
			{
				y += Math.Max(rowHeight, _font.GetHeight(g));
				x = 0;
				rowHeight = 0;
				return;
			}
			if (ImageSource != null)
			{
				Image img = _control.GetImage(this);
				if (img != null)
					Place(ref x, ref y, width, ref rowHeight, "", img.Size);
				return;
			}
			foreach (Match word in Regex.Matches(_style.Text, @"\S+\s*|\s+"))
				Place(ref x, ref y, width, ref rowHeight, word.Value, g.MeasureString(word.Value, _font, PointF.Empty, _format));
		}

		private void Place(ref float x, ref float y, int width, ref float rowHeight, string text, SizeF size)
		{
			if (x > 0 && x + size.Width > width)
			{
				y += rowHeight;
				x = 0;
				rowHeight = 0;
			}
			TextComponent box = new TextComponent();
			box.Text = text;
			box.Position = new RectangleF(x, y, size.Width, size.Height);
			Boxes.Add(box);
			x += size.Width;
			rowHeight = Math.Max(rowHeight, size.Height);
		}

		public void Draw(Graphics g, QuickHtmlControl control)
		{
			if (ImageSource != null)
			{
				Image img = control.GetImage(this);
				if (img != null)
					foreach (TextComponent box in Boxes)
						g.DrawImage(img, box.Position);
				return;
			}
			// A hovered link is underlined.
			Font font = Highlighted && Href != null ? new Font(_font, _font.Style | FontStyle.Underline) : _font;
			using (Brush brush = new SolidBrush(_style.ForeColor.IsEmpty ? control.LinkColor : _style.ForeColor))
				foreach (TextComponent box in Boxes)
					g.DrawString(box.Text, font, brush, box.Position.Location, _format);
		}

		public bool HitTest(int x, int y)
		{
			foreach (TextComponent box in Boxes)
				if (box.Position.Contains(x, y))
					return true;
			return false;
		}
	}
}
