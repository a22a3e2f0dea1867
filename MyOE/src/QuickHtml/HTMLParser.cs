using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;

namespace QuickHtml
{
	/// <summary>
	/// Reads the small HTML subset the program writes for its headers, balloons and pop-ups:
	/// b/strong, i/em, u, font (size in points, color), a href, img src, tooltip text, br and p.
	/// Other tags only nest.
	/// </summary>
	public static class HTMLParser
	{
		private static Regex _tag = new Regex(@"<(/?)\s*(\w+)((?:[^>'""]|'[^']*'|""[^""]*"")*?)(/?)>");
		private static Regex _attr = new Regex(@"(\w+)\s*=\s*(?:'([^']*)'|""([^""]*)""|([^\s>]+))");

		public static TextStyle.TextStyleCollection ParseHTML(string html, TextStyle style)
		{
			TextStyle.TextStyleCollection result = new TextStyle.TextStyleCollection();
			Stack<TextStyle> styles = new Stack<TextStyle>();
			styles.Push(style);
			int links = 0, pos = 0;
			foreach (Match m in _tag.Matches(html))
			{
				AddRun(result, styles.Peek(), Regex.Replace(html.Substring(pos, m.Index - pos), @"\s+", " "), null);
				pos = m.Index + m.Length;
				string name = m.Groups[2].Value.ToLower();
				Dictionary<string, string> attrs = new Dictionary<string, string>();
				foreach (Match a in _attr.Matches(m.Groups[3].Value))
					attrs[a.Groups[1].Value.ToLower()] = UnXMLize(a.Groups[2].Value + a.Groups[3].Value + a.Groups[4].Value);

				if (name == "br" || name == "p")
					AddRun(result, styles.Peek(), "\n", null);
				else if (name == "img")
					AddRun(result, styles.Peek(), "", attrs.ContainsKey("src") ? attrs["src"] : "");
				else if (m.Groups[1].Length > 0)
				{
					if (styles.Count > 1)
						styles.Pop();
				}
				else if (m.Groups[4].Length == 0)
				{
					TextStyle s = styles.Peek().Clone();
					string v;
					if (name == "b" || name == "strong")
						s.Bold = true;
					else if (name == "i" || name == "em")
						s.Italic = true;
					else if (name == "u")
						s.Underline = true;
					else if (name == "a" && attrs.TryGetValue("href", out v))
					{
						s.Href = v;
						s.LinkID = ++links;
						s.ForeColor = Color.Empty;
					}
					else if (name == "tooltip" && attrs.TryGetValue("text", out v))
						s.ToolTip = v;
					else if (name == "font")
					{
						if (attrs.TryGetValue("size", out v))
							s.FontSize = int.Parse(v);
						if (attrs.TryGetValue("color", out v))
							s.ForeColor = ParseColor(v);
						if (attrs.TryGetValue("face", out v))
							s.FontName = v;
					}
					styles.Push(s);
				}
			}
			AddRun(result, styles.Peek(), Regex.Replace(html.Substring(pos), @"\s+", " "), null);
			return result;
		}

		private static void AddRun(TextStyle.TextStyleCollection result, TextStyle style, string text, string image)
		{
			if (text.Length == 0 && image == null)
				return;
			TextStyle run = style.Clone();
			run.Text = UnXMLize(text);
			run.ImageSource = image;
			result.Add(run);
		}

		/// <summary>
		/// "#444444" or "333399" (hex, with or without the hash) or a colour name.
		/// </summary>
		private static Color ParseColor(string value)
		{
			int rgb;
			string hex = value.TrimStart('#');
			if (hex.Length == 6 && int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb))
				return Color.FromArgb(255, Color.FromArgb(rgb));
			return Color.FromName(value);
		}

		/// <summary>
		/// Escapes plain text for HTML text or a quoted attribute value.
		/// </summary>
		public static string XMLize(string text)
		{
			return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&#39;");
		}

		/// <summary>
		/// Turns entities (named or numeric) back into characters.
		/// </summary>
		public static string UnXMLize(string text)
		{
			return WebUtility.HtmlDecode(text);
		}

		/// <summary>
		/// The text cut to length characters ("..." marks a cut), escaped for HTML.
		/// </summary>
		public static string GenerateSubstring(string text, int length)
		{
			if (text.Length > length)
				text = text.Substring(0, length) + "...";
			return XMLize(text);
		}

		/// <summary>
		/// Like GenerateSubstring; a cut text carries the whole text as its tooltip.
		/// </summary>
		public static string GenerateHtmlStringWithTooltip(string text, int length)
		{
			if (text.Length <= length)
				return XMLize(text);
			return "<tooltip text='" + XMLize(text) + "'>" + GenerateSubstring(text, length) + "</tooltip>";
		}
	}
}
