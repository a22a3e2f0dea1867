/*
 * Renders quoted text blocks as one HTML document, nesting one bordered blockquote for each level
 * of quote depth. FormattedText walks the inherited blocks collection, asks AddQuote for each
 * block's markup, and wraps the result in HTML and BODY tags that use the system caption font.
 * AddQuote escapes angle brackets before HtmlMatch turns URLs into anchors, so the anchors it
 * inserts stay live markup.
 */
using System;
using System.Text;
using MIL.Html;
using System.Drawing;
using System.Text.RegularExpressions;

namespace MyOE.Data.Quoter
{
    public class HtmlQuoter : TextQuoter
    {
        string[] Colors = new string[] { "black" };

        public HtmlQuoter()
        {
        }

        public override string FormattedText
        {
            get
            {
                StringBuilder str = new StringBuilder();

                str.Append("<HTML><BODY style='font-family: " + SystemFonts.CaptionFont.FontFamily.Name + "'>");

                foreach(QuotedLine block in blocks)
                    str.Append(AddQuote(block.text, block.depth));

                string r = str.ToString();

                // When "-- " followed by CRLF appears, everything from the first "-- " onward is
                // wrapped in a small grey italic element, which styles a trailing signature.
                if( r.IndexOf("-- \r\n") > 0)
                {
                    string part1 = r.Substring(0 , r.IndexOf("-- "));
                    string part2 = r.Substring(r.IndexOf("-- "));

                    str = new StringBuilder();
                    str.Append(part1);
                    str.Append("<i style='font-family: lucida-console; color: #666666;font-size: 75%; font-family: Lucida Console'>");
                    str.Append(part2);
                    str.Append("</i>");
                }

                str.Append("</BODY></HTML>");
                r = str.ToString();
                r.Replace("\r\n", "\n");
                r.Replace("\n", "<br/>");
                return r;
            }
        }

        override protected string AddQuote(string str, int n)
        {
            string output = "";
            int i;   
            // Opens n nested blockquotes, and the loop below closes the same number; depth 2 gives
            // two nested bordered quotes, and depth 0 adds no tags.
            for (i = 0; i < n; i++)
            {
                if (i == 0)
                {
                    output += "<blockquote style='PADDING-LEFT: 1ex; MARGIN: 0pt 0pt 0pt 0px; BORDER-LEFT: rgb(204,204,204) 1px solid; PADDING-TOP: 2px'>";
                }
                else
                {
                    output += "<blockquote style='PADDING-LEFT: 1ex; MARGIN: 0pt 0pt 0pt 0px; BORDER-LEFT: rgb(204,204,204) 1px solid; PADDING-TOP: 2px'>";
                }
            }
            
            // A space separates the opening tags from the text, but only when tags were added.
            if (!output.EndsWith(" ") && (output.Length > 0)) 
                output += " ";
            // Escaping must come before link conversion, or the anchor tags that HtmlMatch inserts
            // would be escaped into visible text.
            str = str.Replace("<", "&lt;");
            str = str.Replace(">", "&gt;");
            Regex rx = new Regex(@"(http|ftp|https):\/\/[\w]+(.[\w]+)([\w\-\.,@?^=%&:/~\+#]*[\w\-\@?^=%&/~\+#])?|www\.([\w\-\.,@?^=%&:/~\+#]*[\w\-\@?^=%&/~\+#])?");

            str = rx.Replace(str, new MatchEvaluator(HtmlMatch));

            string spaces = "";
            // HTML collapses runs of plain spaces, so leading spaces become &nbsp;, and "  x"
            // becomes "&nbsp;&nbsp;x".
            while((str.Length > 0) && (str[0] == ' '))
            {
                spaces += "&nbsp;";
                str = str.Substring(1, str.Length-1);
            }
            str = spaces + str;
            output = output + str +"<br/>";

            for (i = 0;i<n;i++)
            {
                
                    output += "</blockquote>";
            }
            
            return output;

        }



        public string HtmlMatch(Match match)
        {
            string destUrl = match.Value;
            if(destUrl.IndexOf("://") == -1)
                destUrl = "http://" + destUrl;
            destUrl = destUrl.Replace("\"", "&quot;");
            string linkText = match.Value.Replace("\"", "&quot;");

            return "<a target=\"_blank\" href=\"" + destUrl + "\">" + linkText + "</a>";
        }
    }
}
