// Stand-in for the MSHTML editing surface (Windows COM, IE only): a plain text box that shows the
// document's HTML as text and takes edits to it; the document model is Document over HtmlAgilityPack.
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace MshtmlStandIn
{
    public class Surface : RichTextBox
    {
        private bool _showing;

        public Surface()
        {
            Document = new Document();
            Document.Changed += delegate { Display(Document.Source); };
        }

        public Document Document { get; private set; }

        public void Load(string html)
        {
            Document.Load(html);
            Display(Document.Source);
        }

        /// <summary>Puts the caret just after the element's start tag.</summary>
        public void MoveCaretInside(Element element)
        {
            string outer = element.outerHTML;
            int at = Text.IndexOf(outer, StringComparison.Ordinal);
            if (at >= 0)
                Select(at + outer.IndexOf('>') + 1, 0);
        }

        /// <summary>Deletes the text from the caret up to the element's start.</summary>
        public void DeleteUpTo(Element element)
        {
            int at = Text.IndexOf(element.outerHTML, SelectionStart, StringComparison.Ordinal);
            if (at > SelectionStart)
            {
                Select(SelectionStart, at - SelectionStart);
                SelectedText = "";
            }
        }

        /// <summary>Prints the text, after the print dialog when showUI, or in a print preview.</summary>
        public void Print(bool preview, bool showUI)
        {
            PrintDocument pd = new PrintDocument();
            string text = Text;
            int done = 0;
            pd.PrintPage += delegate(object s, PrintPageEventArgs e)
            {
                RectangleF area = e.MarginBounds;
                // Mono's printer graphics places text in points whatever the page unit, so there the
                // page is laid out in points.
                if (!pd.PrintController.IsPreview)
                {
                    e.Graphics.PageUnit = GraphicsUnit.Point;
                    area = new RectangleF(area.X * 0.72f, area.Y * 0.72f, area.Width * 0.72f, area.Height * 0.72f);
                }
                int chars, lines;
                e.Graphics.MeasureString(text.Substring(done), Font, area.Size, StringFormat.GenericDefault, out chars, out lines);
                e.Graphics.DrawString(text.Substring(done, chars), Font, Brushes.Black, area, StringFormat.GenericDefault);
                done += chars;
                e.HasMorePages = chars > 0 && done < text.Length;
            };
            if (preview)
                new PrintPreviewDialog { Document = pd }.ShowDialog();
            else
            {
                // Without a printer this tells the user so, as the print preview does.
                try
                {
                    if (!showUI || new PrintDialog { Document = pd }.ShowDialog() == DialogResult.OK)
                        pd.Print();
                }
                catch (InvalidPrinterException e)
                {
                    MessageBox.Show(e.Message);
                }
            }
        }

        /// <summary>
        /// Shows the changed document. The caret keeps its place before the change, or its distance
        /// from the end after it, and never stands inside a tag that the change cut.
        /// </summary>
        private void Display(string html)
        {
            string old = Text;
            int caret = SelectionStart, same = 0;
            while (same < old.Length && same < html.Length && old[same] == html[same])
                same++;
            int open = same > 0 ? html.LastIndexOf('<', same - 1) : -1;
            if (open > html.LastIndexOf('>', Math.Max(same - 1, 0)))
                same = open;
            _showing = true;
            Text = html;
            _showing = false;
            Select(caret <= same ? caret : Math.Max(same, html.Length - (old.Length - caret)), 0);
        }

        /// <summary>Only the user's edits are told on: they are parsed into the document.</summary>
        protected override void OnTextChanged(EventArgs e)
        {
            if (_showing || Text == (Document.Source ?? ""))
                return;
            Document.Load(Text);
            base.OnTextChanged(e);
        }
    }
}
