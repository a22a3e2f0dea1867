// Stand-in for the MIL.Html HTML DOM parser, which no package registry serves.
// Only the members that MyOE calls; parsing and serialising are handed on to HtmlAgilityPack.
using System.Collections;
using System.Collections.Generic;
using Agility = HtmlAgilityPack;

namespace MIL.Html
{
    public class HtmlDomainTreeParser
    {
        public bool IgnoreErrors { get; set; }
        public bool IgnoreUnbalancedClosing { get; set; }

        public HtmlDocument Parse(string html)
        {
            Agility.HtmlDocument doc = new Agility.HtmlDocument();
            doc.LoadHtml(html ?? "");
            return new HtmlDocument(doc);
        }
    }

    public class HtmlDocument
    {
        private readonly Agility.HtmlDocument _doc;

        internal HtmlDocument(Agility.HtmlDocument doc)
        {
            _doc = doc;
            Nodes = HtmlNodeCollection.Of(doc.DocumentNode.ChildNodes);
        }

        public HtmlNodeCollection Nodes { get; private set; }

        /// <summary>The document written back as HTML, with the changes made through the nodes.</summary>
        public string HTML
        {
            get { return _doc.DocumentNode.OuterHtml; }
        }
    }

    public class HtmlNode
    {
        internal readonly Agility.HtmlNode Inner;

        internal HtmlNode(Agility.HtmlNode inner)
        {
            Inner = inner;
        }

        internal static HtmlNode Of(Agility.HtmlNode node)
        {
            return node.NodeType == Agility.HtmlNodeType.Element ? new HtmlElement(node) : new HtmlNode(node);
        }

        public string HTML
        {
            get { return Inner.OuterHtml; }
        }
    }

    public class HtmlElement : HtmlNode
    {
        internal HtmlElement(Agility.HtmlNode inner) : base(inner)
        {
            Nodes = HtmlNodeCollection.Of(inner.ChildNodes);
            Attributes = new HtmlAttributeCollection(inner);
        }

        public string Name
        {
            get { return Inner.Name; }
        }

        public HtmlNodeCollection Nodes { get; private set; }

        public HtmlAttributeCollection Attributes { get; private set; }

        public string InnerHTML
        {
            get { return Inner.InnerHtml; }
        }
    }

    public class HtmlAttribute
    {
        private readonly Agility.HtmlAttribute _attribute;

        internal HtmlAttribute(Agility.HtmlAttribute attribute)
        {
            _attribute = attribute;
        }

        public string Name
        {
            get { return _attribute.Name; }
        }

        public string Value
        {
            get { return _attribute.Value; }
            set { _attribute.Value = value; }
        }
    }

    public class HtmlAttributeCollection
    {
        private readonly Agility.HtmlNode _element;

        internal HtmlAttributeCollection(Agility.HtmlNode element)
        {
            _element = element;
        }

        /// <summary>The attribute of that name, or null when the element has none.</summary>
        public HtmlAttribute this[string name]
        {
            get
            {
                Agility.HtmlAttribute a = _element.Attributes[name];
                return a == null ? null : new HtmlAttribute(a);
            }
        }
    }

    public class HtmlNodeCollection : IEnumerable
    {
        private readonly List<HtmlNode> _nodes = new List<HtmlNode>();

        public HtmlNodeCollection()
        {
        }

        internal static HtmlNodeCollection Of(Agility.HtmlNodeCollection nodes)
        {
            HtmlNodeCollection result = new HtmlNodeCollection();
            foreach (Agility.HtmlNode n in nodes)
                result.Add(HtmlNode.Of(n));
            return result;
        }

        public int Count
        {
            get { return _nodes.Count; }
        }

        public HtmlNode this[int index]
        {
            get { return _nodes[index]; }
        }

        /// <summary>
        /// This grows only this list and does not put the node into the HtmlAgilityPack tree, so
        /// HtmlDocument.HTML does not show the node. In MIL.Html, Add on a child collection also
        /// makes the node part of that element's tree.
        /// </summary>
        public void Add(HtmlNode node)
        {
            _nodes.Add(node);
        }

        /// <summary>The elements of that name among these nodes and all their descendants.</summary>
        public HtmlElementCollection FindByName(string name)
        {
            HtmlElementCollection found = new HtmlElementCollection();
            Find(this, name, found);
            return found;
        }

        private static void Find(HtmlNodeCollection nodes, string name, HtmlElementCollection found)
        {
            foreach (HtmlNode node in nodes._nodes)
            {
                HtmlElement element = node as HtmlElement;
                if (element == null)
                    continue;
                if (string.Equals(element.Name, name, System.StringComparison.OrdinalIgnoreCase))
                    found.Add(element);
                Find(element.Nodes, name, found);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return _nodes.GetEnumerator();
        }
    }

    public class HtmlElementCollection : IEnumerable
    {
        private readonly List<HtmlElement> _elements = new List<HtmlElement>();

        public int Count
        {
            get { return _elements.Count; }
        }

        public HtmlElement this[int index]
        {
            get { return _elements[index]; }
        }

        internal void Add(HtmlElement element)
        {
            _elements.Add(element);
        }

        public IEnumerator GetEnumerator()
        {
            return _elements.GetEnumerator();
        }
    }
}
