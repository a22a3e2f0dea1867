using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace MyOE.UI.Controls.HTML
{
    /// <summary>
    /// Resolves the "cid:" image references of a message's HTML: each inline image added is written
    /// to a temp file, and CleanHtml points the references at those files.
    /// </summary>
    public class MyOEHtmlCidHelper
    {
        private Dictionary<string, string> _images = new Dictionary<string, string>();

        public void AddImage(string cid, byte[] data)
        {
            string filename = Path.GetTempFileName();
            File.WriteAllBytes(filename, data);
            _images[cid.Trim('<', '>')] = new Uri(filename).AbsoluteUri;
        }

        public string CleanHtml(string html)
        {
            foreach (KeyValuePair<string, string> image in _images)
            {
                html = Regex.Replace(html, "cid:" + Regex.Escape(image.Key), image.Value.Replace("$", "$$"), RegexOptions.IgnoreCase);
            }
            return html;
        }
    }
}
