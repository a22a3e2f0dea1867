/*
 * Wraps the SGML reader so that it parses a text reader or a string as HTML, and while reading it
 * skips each element whose name holds a colon after its first character, along with the element's
 * content.
 */
using System;
using System.Xml;
using System.IO;

namespace HtmlCleaner {
    public class HtmlReader : Sgml.SgmlReader {
        public HtmlReader(TextReader reader) {
            InputStream = reader;
            DocType = "HTML";
        }
        public HtmlReader(string content) {
            InputStream = new StringReader(content);
            DocType = "HTML";
        }
        public override bool Read() {

            bool ret = base.Read();

            // strip namespace such as <rdf:tag></rdf:tag>
            while (ret && NodeType == XmlNodeType.Element && Name.IndexOf(':') > 0) {
                // Skip moves past the whole element, so the loop then checks the node it lands on
                // and also skips a following prefixed sibling.
                base.Skip();
            }

            return ret;
        }

    }
}
