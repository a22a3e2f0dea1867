/*
 * Checks QuickHtml's parser and control. The parser test reads styled runs from a snippet and
 * checks bold, italic, a link's decoded href and its hex font color, and that an image inside the
 * link shares the link's LinkID. XMLize must then remove every "<", and UnXMLize must restore the
 * original text. The click test uses a subclass to reach the protected mouse handlers. A click on
 * the first line must raise nothing, and a click near the bottom of the laid-out text must hit the
 * link on the second line.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QuickHtml;
using Xunit;

namespace MyOE.Tests
{
    public class QuickHtmlTests
    {
        [Fact]
        public void ParsesStylesLinksAndImagesAndEscapesRoundTrip()
        {
            TextStyle style = new TextStyle();
            style.FontName = "Verdana";
            style.FontSize = 8;
            // The href contains "&amp;", which the parser must turn into "&".
            var runs = HTMLParser.ParseHTML("<b>bold</b> <i>it</i> <a href='x?a=1&amp;b=2'><img src='contact'/><font color='333399'>link</font></a>", style);
            Assert.True(runs.Single(r => r.Text == "bold").Bold);
            Assert.True(runs.Single(r => r.Text == "it").Italic);
            TextStyle link = runs.Single(r => r.Text == "link");
            Assert.Equal("x?a=1&b=2", link.Href);
            // The color "333399" has no "#" and is read as hex RGB: 0x33, 0x33, 0x99.
            Assert.Equal(Color.FromArgb(0x33, 0x33, 0x99), link.ForeColor);
            TextStyle img = runs.Single(r => r.ImageSource == "contact");
            Assert.Equal(link.LinkID, img.LinkID);

            string text = "a < b && c > 'd' \"e\"";
            Assert.DoesNotContain("<", HTMLParser.XMLize(text));
            Assert.Equal(text, HTMLParser.UnXMLize(HTMLParser.XMLize(text)));
        }

        class ClickableHtml : QuickHtmlControl
        {
            /// <summary>
            /// Moves the pointer to the point, then releases the left button there, the pair of
            /// events the control takes as a click.
            /// </summary>
            public void Click(int x, int y)
            {
                OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, y, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            }
        }

        [Fact]
        public void ClickInsideALinkRaisesLinkClickedWithItsHref()
        {
            ClickableHtml html = new ClickableHtml();
            html.Size = new Size(200, 100);
            html.HtmlSource = "plain text<br/><a href='next'>link</a>";
            string clicked = null;
            Rectangle bounds = Rectangle.Empty;
            html.LinkClicked += delegate(Control owner, string url, Rectangle rect) { clicked = url; bounds = rect; };

            html.Click(2, 2);
            Assert.Null(clicked);

            // Three pixels above the bottom of the text falls on the last line, which after the br
            // holds only the link.
            Point inLink = new Point(2, html.HtmlTextSize.Height - 3);
            html.Click(inLink.X, inLink.Y);
            Assert.Equal("next", clicked);
            // The rectangle passed with the event must contain the clicked point.
            Assert.True(bounds.Contains(inLink));
        }
    }
}
