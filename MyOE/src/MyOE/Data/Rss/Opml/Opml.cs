/*
 * Loads an OPML file into a tree of outline objects. Parse reads the document and hands its
 * /opml/body node to Read, which recurses into the child outlines of each outline element, so the
 * file's nesting is kept.
 */
using System;
using System.Xml;

namespace MyOE.Data.Rss.Opml {
    /// <summary>
    /// An OPML subscription list: the outline tree of its body.
    /// </summary>
    public class Opml {
        private OpmlOutlines _outlines = new OpmlOutlines();

        public OpmlOutlines Outlines {
            get { return _outlines; }
        }

        public static Opml Parse(string path) {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            Opml opml = new Opml();
            Read(doc.SelectSingleNode("/opml/body"), opml.Outlines);
            return opml;
        }

        private static void Read(XmlNode parent, OpmlOutlines outlines) {
            foreach (XmlElement e in parent.SelectNodes("outline")) {
                OpmlOutline o = new OpmlOutline();
                o.Text = e.GetAttribute("text");
                o.Type = e.GetAttribute("type");
                if (e.HasAttribute("xmlUrl"))
                    o.XmlUrl = new Uri(e.GetAttribute("xmlUrl"));
                Read(e, o.Outlines);
                outlines.Add(o);
            }
        }
    }
}
