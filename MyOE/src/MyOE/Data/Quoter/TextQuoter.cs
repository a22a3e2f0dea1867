using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace MyOE.Data.Quoter
{
    /// <summary>
    /// One line of quoted text: the text with its line end, and how many quote marks (">")
    /// stood before it.
    /// </summary>
    public class QuotedLine
    {
        public string text;
        public int depth;

        public QuotedLine(string text, int depth)
        {
            this.text = text;
            this.depth = depth;
        }
    }

    /// <summary>
    /// Splits a text into lines by quote depth, rewrapped to a width (0: no wrapping), and
    /// quotes it again for a reply.
    /// </summary>
    public class TextQuoter
    {
        protected List<QuotedLine> blocks = new List<QuotedLine>();
        int _width;

        public TextQuoter()
        {
        }

        public TextQuoter(int width)
        {
            _width = width;
        }

        /// <summary>
        /// Set: the text to quote, without its leading and trailing line ends. Get: that text one
        /// quote level deeper, HTML-encoded, with CRLF line ends.
        /// </summary>
        public string QuotedText
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (QuotedLine block in blocks)
                    sb.Append(new string('>', block.depth + 1) + " " + block.text);
                return WebUtility.HtmlEncode(sb.ToString());
            }
            set
            {
                blocks.Clear();
                foreach (string line in value.Trim('\r', '\n').Replace("\r\n", "\n").Split('\n'))
                {
                    Match m = Regex.Match(line, @"^(?:([ \t]*>)+[ \t]?)?");
                    int depth = m.Groups[1].Captures.Count;
                    string text = line.Substring(m.Length);
                    int w = _width - depth - 2;
                    while (_width > 0 && w > 0 && text.Length > w)
                    {
                        int i = text.LastIndexOf(' ', w);
                        if (i <= 0) i = w;
                        blocks.Add(new QuotedLine(text.Substring(0, i) + "\r\n", depth));
                        text = text.Substring(i).TrimStart();
                    }
                    blocks.Add(new QuotedLine(text + "\r\n", depth));
                }
            }
        }

        public virtual string FormattedText
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (QuotedLine block in blocks)
                    sb.Append(AddQuote(block.text, block.depth));
                return sb.ToString();
            }
        }

        protected virtual string AddQuote(string str, int n)
        {
            string output = new string('>', n);
            if (output.Length > 0)
                output += " ";
            return output + str;
        }
    }
}
