using System;
using System.Collections;
using System.Xml;
using System.IO;
using System.Text;


namespace RSSReader.Core
{
	/// <summary>
	/// Represents a rss feed.
	/// </summary>
	public sealed class Feed : IRSSItem, IPropertyContainer, IComparable, ICloneable
	{
		/// <summary>
		/// Constructs new feed with the specified properties.
		/// </summary>
		/// <param name="title">The rss title.</param>
		/// <param name="link">The rss link.</param>
		/// <param name="description">The rss description.</param>
		public Feed(string title, string link, string description)
		{
			this.title = title;
			this.link = link;
			this.description = description;
		}

		/// <summary>
		/// Gets the RSS feed title.
		/// </summary>
		public string Title
		{
			get { return title; }
		}

		/// <summary>
		/// Gets the RSS feed link. 
		/// </summary>
		public string Link
		{
			get { return link; }
		}

		/// <summary>
		/// Get the rss feed description. 
		/// </summary>
		public string Description
		{
			get { return description; }
		}

		/// <summary>
		/// Gets the feed publish date.
		/// </summary>		
		/// <remarks>
		/// The value is read from the pubDate property.
		/// <para>The default value is DateTime.Now</para>
		/// </remarks>
		public DateTime PublishDate
		{
			get
			{
				try
				{
					// A missing or unparseable pubDate yields the current time at each read, so
					// the value is not stable.
					return DateTime.Parse((string)properties["pubDate"]);
				}
				catch
				{
				}

				return DateTime.Now;
			}
		}


		/// <summary>
		/// Gets the date of feed receive.
		/// </summary>
		/// <remarks>
		/// The value is read from the ReceiveTime property.
		/// <para>The default value is DateTime.Now</para>
		/// </remarks>
		public DateTime ReceiveTime
		{
			get
			{
				try
				{
					return DateTime.Parse((string)properties["ReceiveTime"]);
				}
				catch
				{
				}

				return DateTime.Now;
			}
		}

		/// <summary>
		/// Gets unread status of feed.
		/// </summary>
		public bool Unread
		{
			get
			{
				// A feed counts as unread while any item is unread.
				return Items.HaveUnread();
			}
		}


		/// <summary>
		/// Gets or sets the rss image.
		/// </summary>
		public ChannelImage Image
		{
			get { return image; }
			set { image = value; }
		}

		/// <summary>
		/// Decalre the channel properties, this property will add to feed xml element as sub-element.
		/// </summary>
		public IDictionary Properties
		{
			get { return properties; }
		}

		/// <summary>
		/// Gets the items element of feed.
		/// </summary>
		public RSSItems Items
		{
			get { return items; }
		}


		#region IComparable Members

		/// <summary>
		/// Null sorts before any feed, and titles compare ignoring case.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj == null)
			{
				return 1;
			}
			if (!(obj is Feed))
			{
				throw new ArgumentException("obj is not a Feed.");
			}
			return CaseInsensitiveComparer.Default.Compare(this.Title, ((Feed)obj).Title);
		}

		#endregion

		#region ICloneable Members

		public object Clone()
		{
			Feed feed = new Feed(this.title, this.link, this.description);

			feed.image = this.image == null ? null : (ChannelImage)this.image.Clone();
			// Needs a cloneable dictionary; the Hashtable used here makes a shallow copy, so the
			// values themselves are shared.
			feed.properties = (IDictionary)((ICloneable)this.properties).Clone();

			feed.items = (RSSItems)this.items.Clone();

			return feed;
		}

		#endregion

		/// <summary>
		/// Write the dom to the given writer.
		/// </summary>
		/// <param name="writer">The writer</param>
		public void Save(TextWriter writer)
		{
			XmlDocument doc = ToXmlDocument();
			doc.Save(writer);
		}

		/// <summary>
		/// Converts the object to string.
		/// </summary>
		/// <returns>A string of the object.</returns>
		public override string ToString()
		{
			StringWriter sw = new StringWriter();
			XmlTextWriter writer = new XmlTextWriter(sw);

			writer.WriteStartElement("channel");

			if (title != null && title != string.Empty)
			{
				writer.WriteStartElement("title");
				writer.WriteCData(title);
				writer.WriteEndElement();
			}

			if (link != null && link != string.Empty)
			{
				writer.WriteStartElement("link");
				writer.WriteCData(link);
				writer.WriteEndElement();
			}

			if (description != null && description != string.Empty)
			{
				writer.WriteStartElement("description");
				writer.WriteCData(description);
				writer.WriteEndElement();
			}


			// Write Image
			if (image != null)
			{
				writer.WriteRaw(image.ToString());
			}

			// Every property becomes an element named by its key, so keys must be valid XML names
			// or saving fails. Empty values are dropped.
			IDictionaryEnumerator it = properties.GetEnumerator();
			while (it.MoveNext())
			{
				string val = null;
				if (it.Value != null)
				{
					val = it.Value.ToString();
				}

				if (val != null && val != string.Empty)
				{
					writer.WriteStartElement(it.Key.ToString());
					writer.WriteCData(val);
					writer.WriteEndElement();
				}
			}

			// Write items
			writer.WriteRaw(items.ToString(true));

			writer.WriteEndElement();
			writer.Close();

			return sw.GetStringBuilder().ToString();
		}


		/// <summary>
		/// Conver the object to XmlDocument.
		/// </summary>
		/// <returns>A new created XmlDocument.</returns>
		public XmlDocument ToXmlDocument()
		{
			XmlDocument doc = new XmlDocument();

			StringBuilder sb = new StringBuilder();
			// The default namespace puts the unprefixed channel in the storage namespace that
			// AbstractFeedBuilder.IsCorrectFeed looks for.
			sb.Append("<myoerss:rss xmlns:myoerss=\"http://www.solrovik.org/rss\" xmlns=\"http://www.solrovik.org/rss\">");
			sb.Append(this.ToString());
			sb.Append("</myoerss:rss>");

			doc.LoadXml(sb.ToString());
			return doc;
		}




		private string title, link, description;
		private ChannelImage image;

		private IDictionary properties = new Hashtable();
		private RSSItems items = new RSSItems();
	}
}
