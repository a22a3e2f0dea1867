using System;
using System.Collections.Generic;
using System.Drawing;

namespace QuickHtml
{
	/// <summary>
	/// One run of the parsed HTML: its text (or image, or line break) with the style, link and
	/// tooltip in force where it appears.
	/// </summary>
	public class TextStyle
	{
		public class TextStyleCollection : List<TextStyle>
		{
		}

		/// <summary>
		/// Color.Empty inside a link that sets no colour of its own: drawn in the control's LinkColor.
		/// </summary>
		public Color ForeColor;
		public bool Bold;
		public bool Italic;
		public bool Underline;
		public int FontSize;
		public string FontName;

		/// <summary>
		/// The run's text; "\n" for a line break.
		/// </summary>
		public string Text;
		public string Href;
		/// <summary>
		/// Number of the enclosing link, shared by every run of that link; 0 outside links.
		/// </summary>
		public int LinkID;
		public string ImageSource;
		public string ToolTip;

		public TextStyle Clone()
		{
			return (TextStyle)MemberwiseClone();
		}
	}
}
