using MIL.Html;
using MyOE.UI.Controls.HTML;

namespace MyOE.UI.Controls
{
    /// <summary>
    /// The message viewer: shows a message's HTML with its inline (cid:) images, and blocks the
    /// images it would fetch from the network unless AllowImage is set.
    /// </summary>
    public class MyOEWebBrowser : quavitra.HtmlEditor
    {
        private MyOEHtmlCidHelper _images = new MyOEHtmlCidHelper();
        private string _text = "";
        private bool _allowImage = true;

        public MyOEWebBrowser()
        {
            Surface.ReadOnly = true;
        }

        /// <summary>Changing it shows the current message again.</summary>
        public bool AllowImage
        {
            get { return _allowImage; }
            set { _allowImage = value; DocumentText = _text; }
        }

        /// <summary>Images blocked in the message shown.</summary>
        public int BlockedContentCount { get; private set; }

        public string DocumentText
        {
            get { return _text; }
            set
            {
                _text = value ?? "";
                BlockedContentCount = 0;
                MIL.Html.HtmlDocument doc = new HtmlDomainTreeParser().Parse(_images.CleanHtml(_text));
                if (!_allowImage)
                {
                    foreach (MIL.Html.HtmlElement img in doc.Nodes.FindByName("img"))
                    {
                        HtmlAttribute src = img.Attributes["src"];
                        if (src != null && (src.Value.StartsWith("http:") || src.Value.StartsWith("https:")))
                        {
                            src.Value = "";
                            BlockedContentCount++;
                        }
                    }
                }
                LoadDocument(doc.HTML);
            }
        }

        public void AddImage(string cid, byte[] data)
        {
            _images.AddImage(cid, data);
        }

        public void ResetImage()
        {
            _images = new MyOEHtmlCidHelper();
        }

        /// <summary>Clears the message shown before the next one.</summary>
        public void ResetContent()
        {
            _text = "";
            BlockedContentCount = 0;
            LoadDocument("");
        }
    }
}
