// Stand-in for MSHTML's document object model (Windows COM, IE only).
// Only what quavitra.HtmlEditor and its callers use; parsing and serialising are handed on to HtmlAgilityPack.
using System;
using System.Collections.Generic;
using System.Linq;
using Agility = HtmlAgilityPack;

namespace MshtmlStandIn
{
    public class Document
    {
        private Agility.HtmlDocument _doc;

        /// <summary>Raised when an element is changed through the model, so the surface shows it.</summary>
        public event EventHandler Changed;

        public void Load(string html)
        {
            _doc = new Agility.HtmlDocument();
            _doc.LoadHtml(html ?? "");
        }

        /// <summary>The document written back as HTML; null until a document is loaded.</summary>
        public string Source
        {
            get { return _doc == null ? null : _doc.DocumentNode.OuterHtml; }
        }

        /// <summary>Loading is synchronous, so a document is always complete.</summary>
        public string ReadyState
        {
            get { return "complete"; }
        }

        public List<Element> GetElementsById(string id)
        {
            return _doc.DocumentNode.Descendants().Where(n => n.GetAttributeValue("id", null) == id).Select(n => new Element(this, n)).ToList();
        }

        public Element GetElementById(string id)
        {
            return GetElementsById(id).FirstOrDefault();
        }

        /// <summary>The body element; a fragment without one has the whole document as its body.</summary>
        public Element GetBody()
        {
            return new Element(this, _doc.DocumentNode.Descendants("body").FirstOrDefault() ?? _doc.DocumentNode);
        }

        public Element CreateElement(string tag)
        {
            return new Element(this, _doc.CreateElement(tag));
        }

        internal void OnChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }
    }

    /// <summary>An element of the document, with MSHTML's member names.</summary>
    public class Element
    {
        private readonly Document _owner;
        private readonly Agility.HtmlNode _node;

        internal Element(Document owner, Agility.HtmlNode node)
        {
            _owner = owner;
            _node = node;
        }

        public void SetAttribute(string name, string value, int flags)
        {
            _node.SetAttributeValue(name, value);
            _owner.OnChanged();
        }

        public string innerHTML
        {
            get { return _node.InnerHtml; }
            set { _node.InnerHtml = value ?? ""; _owner.OnChanged(); }
        }

        public string outerHTML
        {
            get { return _node.OuterHtml; }
            set
            {
                foreach (Agility.HtmlNode n in Fragment(value))
                    _node.ParentNode.InsertBefore(n, _node);
                _node.Remove();
                _owner.OnChanged();
            }
        }

        /// <summary>Inserts the HTML at "beforeBegin", "afterBegin", "beforeEnd" or "afterEnd" of this element.</summary>
        public void insertAdjacentHTML(string where, string html)
        {
            Agility.HtmlNode at = null;
            foreach (Agility.HtmlNode n in Fragment(html))
            {
                switch (where.ToLowerInvariant())
                {
                    case "beforebegin": _node.ParentNode.InsertBefore(n, _node); break;
                    case "afterbegin": if (at == null) _node.PrependChild(n); else _node.InsertAfter(n, at); break;
                    case "beforeend": _node.AppendChild(n); break;
                    case "afterend": _node.ParentNode.InsertAfter(n, at ?? _node); break;
                }
                at = n;
            }
            _owner.OnChanged();
        }

        private static List<Agility.HtmlNode> Fragment(string html)
        {
            Agility.HtmlDocument d = new Agility.HtmlDocument();
            d.LoadHtml(html ?? "");
            return d.DocumentNode.ChildNodes.ToList();
        }
    }
}
