// Stand-in for Sgml.SgmlReader (a reader of SGML/HTML as XML nodes), which no package registry serves.
// Only the members that MyOE calls; the document is parsed by HtmlAgilityPack and walked in order.
using System.Collections.Generic;
using System.IO;
using System.Xml;
using HtmlAgilityPack;

namespace Sgml
{
    public class SgmlReader
    {
        public TextReader InputStream { get; set; }
        public string DocType { get; set; }

        // Each element gives a start and, when it has children, an end; _end[k] is the index of
        // the end that closes the start at k (k itself for others).
        List<HtmlNode> _nodes;
        List<int> _end = new List<int>();
        int _pos = -1;

        bool IsEnd => _end[_pos] < _pos;

        public XmlNodeType NodeType
        {
            get
            {
                HtmlNode n = _nodes[_pos];
                if (n.NodeType == HtmlNodeType.Element) return IsEnd ? XmlNodeType.EndElement : XmlNodeType.Element;
                return n.NodeType == HtmlNodeType.Comment ? XmlNodeType.Comment : XmlNodeType.Text;
            }
        }

        public string Name => _nodes[_pos].NodeType == HtmlNodeType.Element ? _nodes[_pos].Name : "";

        public virtual bool Read()
        {
            if (_nodes == null)
            {
                _nodes = new List<HtmlNode>();
                HtmlDocument doc = new HtmlDocument();
                doc.Load(InputStream);
                foreach (HtmlNode n in doc.DocumentNode.ChildNodes) Add(n);
            }
            return ++_pos < _nodes.Count;
        }

        void Add(HtmlNode n)
        {
            int k = _nodes.Count;
            _nodes.Add(n);
            _end.Add(k);
            if (n.NodeType != HtmlNodeType.Element || !n.HasChildNodes) return;
            foreach (HtmlNode c in n.ChildNodes) Add(c);
            _end[k] = _nodes.Count;
            _nodes.Add(n);
            _end.Add(k);
        }

        /// <summary>Moves past the current element with its children.</summary>
        public virtual void Skip()
        {
            if (!IsEnd) _pos = _end[_pos];
            Read();
        }
    }
}
