using System;
using System.IO;
using System.Xml;
using System.Collections;

namespace RSSReader.Core
{
	/// <summary>
	/// RSSItem contains the title, link, description, and publish date.
	/// </summary>
	public sealed class RSSItem : IRSSItem, IComparable, ICloneable
	{
		/// <summary>
		/// Properties of a rss item.
		/// </summary>
		IDictionary properties = new Hashtable();

		/// <summary>
		/// Constructor of the RSSItem.
		/// </summary>
		public RSSItem()
		{
		}

		#region IRSSItem Members

		/// <summary>
		/// Get the title of the rss item.
		/// </summary>
		public string Title
		{
			get
			{
				return (string)(this.properties["title"]);
			}
		}

		public string Guid
		{
			get
			{
				return (string)(this.properties["guid"]);
			}
		}

		/// <summary>
		/// Get the link of the rss item.
		/// </summary>
		public string Link
		{
			get
			{
				return (string)(this.properties["link"]);
			}
		}

		public string EnclosureUrl
		{
			get
			{
				return (string)(this.properties["enclosure.url"]);
			}
		}

		public int EnclosureSize
		{
			get
			{
                        // TryParse overwrites i with 0 when the entry is missing or not numeric,
                        // so a missing length reads as 0.
                        int i = -1;
				int.TryParse(this.properties["enclosure.length"] as string, out i);
				return i;
			}
		}

		public string EnclosureMimetype
		{
			get
			{
				return (string)(this.properties["enclosure.mime"]);
			}
		}
		/// <summary>
		/// Get the description of the rss item.
		/// </summary>
		public string Description
		{
			get
			{
				return (string)(this.properties["description"]);
			}
		}

		/// <summary>
		/// Get the publish date of the rss item.
		/// </summary>
		public DateTime PublishDate
		{
			get
			{
				if (this.properties.Contains("pubDate"))
				{
					// The value may be a DateTime or text; text is parsed with the current
					// culture.
					if (this.properties["pubDate"] is DateTime)
					{
						return ((DateTime)(this.properties["pubDate"]));
					}
					else
					{
						return DateTime.Parse(this.properties["pubDate"].ToString());
					}
				}
				else
				{
					// Without pubDate this falls back to ReceiveTime and, unlike the ReceiveTime
					// property, throws when that entry is missing or unparsable.
					return DateTime.Parse((string)(this.properties["ReceiveTime"]));
				}
			}
		}

		/// <summary>
		/// Get the date the item is received.
		/// </summary>
		public DateTime ReceiveTime
		{
			get
			{
				// Any missing or unparsable value yields the current time, so the result differs
				// between calls.
				try
				{
					return DateTime.Parse((string)(this.properties["ReceiveTime"]));
				}
				catch
				{
				}
				return DateTime.Now;
			}
		}

		/// <summary>
		/// Get a value indicates whether the item is unread.
		/// </summary>
		public bool Unread
		{
			get
			{
				// Only the exact string "1" counts as unread; a missing entry or any other value
				// reads as read.
				return "1" == (string)(this.properties["Unread"]);
			}
		}

		/// <summary>
		/// Get the properties of the item.
		/// </summary>
		public IDictionary Properties
		{
			get
			{
				return this.properties;
			}
		}
		#endregion
		#region IComparable Members

		public int CompareTo(object obj)
		{
			if (obj == null)
				return 1;
			if (!(obj is RSSItem))
				throw new ArgumentException("obj is not a RSSItem.");
			// Items order by publish date, so this throws whenever PublishDate throws for either
			// item; null sorts first.
			return DateTime.Compare(this.PublishDate, ((RSSItem)obj).PublishDate);
		}

		#endregion

		#region ICloneable Members

		public object Clone()
		{
			RSSItem item = new RSSItem();
			// Hashtable.Clone is shallow: values are shared, but adding or replacing entries in
			// the copy leaves this item untouched.
			item.properties = (IDictionary)((this.properties as ICloneable).Clone());
			return item;
		}

		#endregion

		/// <summary>
		/// Convert the RSSItem to a string.
		/// </summary>
		/// <returns>The string of the RSSItem.</returns>
		public override string ToString()
		{
			StringWriter result = new StringWriter();
			XmlTextWriter writer = new XmlTextWriter(result);
			writer.WriteStartElement("item");

			IDictionaryEnumerator enumerator = this.properties.GetEnumerator();
			while (enumerator.MoveNext())
			{
				string value = null;
				if (enumerator.Value != null)
					value = enumerator.Value.ToString();

				// Null and empty values are left out; each key is written as the element name
				// exactly as stored.
				if (value != null && value != string.Empty)
				{
					writer.WriteStartElement(enumerator.Key.ToString());
					writer.WriteCData(value);
					writer.WriteEndElement();
				}
			}

			// No WriteStartDocument call is made, so the result is a bare item element without an
			// XML declaration.
			writer.WriteEndElement();
			writer.Close();
			return result.GetStringBuilder().ToString();
		}
	}
}
