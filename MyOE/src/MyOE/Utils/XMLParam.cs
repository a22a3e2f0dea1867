/*
 * Keeps named values in a Hashtable, each value either a string or an ArrayList, and turns the
 * whole table to and from XML. GetXMLString writes each entry under a param root as a value or
 * list element. SetXMLString clears the table and rebuilds it from such XML, so a round trip gives
 * back the same keys. The indexer serves the strings, and GetObject and SetObject serve the lists.
 */
using System.Collections;
using System.Text;
using System.Xml;

namespace MyOE.Utils
{
    /// <summary>
    /// Named values kept as XML: &lt;param&gt; holds a &lt;value key=".."&gt;text&lt;/value&gt; per
    /// string and a &lt;list key=".."&gt;&lt;item&gt;text&lt;/item&gt;..&lt;/list&gt; per list.
    /// </summary>
    public class XMLParam : IParameter
    {
        /// <summary>
        /// There is one slot per key, so storing a string under a list's key, or a list under a
        /// string's key, replaces the old value.
        /// </summary>
        Hashtable _values = new Hashtable();

        public XMLParam()
        {
        }

        public XMLParam(string xml)
        {
            SetXMLString(xml);
        }

        /// <summary>A missing key (or a list) reads as "".</summary>
        public string this[string name]
        {
            get { return _values[name] as string ?? ""; }
            set { _values[name] = value; }
        }

        public object GetObject(string name)
        {
            // Returns null when the key is missing or holds a string.
            return _values[name] as ArrayList;
        }

        public void SetObject(string name, ArrayList list)
        {
            _values[name] = list;
        }

        public string GetXMLString()
        {
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            // Carriage returns in values are written as character references, so "\r\n" survives
            // reloading instead of being normalized to "\n".
            settings.NewLineHandling = NewLineHandling.Entitize;
            using (XmlWriter w = XmlWriter.Create(sb, settings))
            {
                w.WriteStartElement("param");
                foreach (DictionaryEntry e in _values)
                {
                    ArrayList list = e.Value as ArrayList;
                    w.WriteStartElement(list == null ? "value" : "list");
                    w.WriteAttributeString("key", (string)e.Key);
                    if (list == null)
                        w.WriteString((string)e.Value);
                    else
                        foreach (object o in list)
                            w.WriteElementString("item", o.ToString());
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
            return sb.ToString();
        }

        /// <summary>Replaces every value by those of the XML; null or "" leaves none.</summary>
        public void SetXMLString(string xml)
        {
            _values.Clear();
            if (string.IsNullOrEmpty(xml))
                return;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            // Any child other than list is read as one string value, whatever its element name; a
            // missing key attribute gives the key "".
            foreach (XmlElement e in doc.DocumentElement.SelectNodes("*"))
            {
                if (e.Name == "list")
                {
                    ArrayList list = new ArrayList();
                    foreach (XmlNode item in e.SelectNodes("item"))
                        list.Add(item.InnerText);
                    _values[e.GetAttribute("key")] = list;
                }
                else
                    _values[e.GetAttribute("key")] = e.InnerText;
            }
        }

        public override string ToString()
        {
            return GetXMLString();
        }
    }
}
