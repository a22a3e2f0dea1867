using System;
using System.IO;
using System.Xml;

namespace RSSReader.Core
{
	/// <summary>
	/// Channel images allow an image in GIF, JPEG or PNG format to be displayed with the channel. 
	/// </summary>
	public sealed class ChannelImage : ICloneable
	{
		/// <summary>
		/// Limits used by CheckWidth and CheckHeight; the constructors do not call them.
		/// </summary>
		private const int MAX_WIDTH = 144;
		private const int MAX_HEIGHT = 400;

		public const int DefaultWidth = 88;
		public const int DefaultHeight = 31;

		private readonly string url;
		private readonly string title;
		private readonly string link;
		private string description;
		/// <summary>
		/// The initializers apply only when the three-argument constructor is used.
		/// </summary>
		private readonly int width = DefaultWidth;
		private readonly int height = DefaultHeight;


		/// <summary>
		/// Initializes a new instance of the ChannelImage class with the specified url, title and link.
		/// </summary>
		/// <param name="url">the URL of a GIF, JPEG or PNG image "that represents the channel".</param>
		/// <param name="title">describes the image, it's used in the ALT attribute of the HTML IMG tag when the channel is rendered in HTML.</param>
		/// <param name="link">the URL of the site, when the channel is rendered, the image is a link to the site. </param>
		public ChannelImage(string url, string title, string link)
		{
			this.url = url;
			this.title = title;
			this.link = link;
		}

		/// <summary>
		/// Initializes a new instance of the ChannelImage class with specified propertiis.
		/// </summary>
		/// <param name="url">the URL of a GIF, JPEG or PNG image "that represents the channel".</param>
		/// <param name="title">describes the image, it's used in the ALT attribute of the HTML IMG tag when the channel is rendered in HTML.</param>
		/// <param name="link">the URL of the site, when the channel is rendered, the image is a link to the site. </param>
		/// <param name="width">number, indicating the width of the image in pixels.</param>
		/// <param name="height">number, indicating the height of the image in pixels.</param>
		/// <param name="description">contains text that is included in the TITLE attribute of the link formed around the image in the HTML rendering.</param>
		public ChannelImage(string url, string title, string link, int width, int height, string description) : this(url, title, link)
		{
			this.width = width;
			this.height = height;
			this.description = description;
		}


		/// <summary>
		/// Gets the image url.
		/// </summary>
		public string Url
		{
			get { return this.url; }
		}

		/// <summary>
		/// Gets the image title.
		/// </summary>
		public string Title
		{
			get { return this.title; }
		}


		public string Link
		{
			get { return this.link; }
		}

		public int Width
		{
			get { return this.width; }
		}

		public int Height
		{
			get { return this.height; }
		}

		public string Description
		{
			get { return this.description; }
		}


		private void CheckWidth(int width)
		{
			// Allowed range is 1..MAX_WIDTH; zero is rejected.
			if (width <= 0 || width > MAX_WIDTH)
			{
				throw new ArgumentOutOfRangeException("Width", "Width must between 0 to " + MAX_WIDTH.ToString());
			}
		}

		private void CheckHeight(int height)
		{
			if (height <= 0 || height > MAX_HEIGHT)
			{
				throw new ArgumentOutOfRangeException("Height", "Height must between 0 to " + MAX_HEIGHT.ToString());
			}
		}
		#region ICloneable Members

		public object Clone()
		{
			// Returns the same instance, so a cloned Feed shares its image with the source feed.
			return this;
		}

		/// <summary>
		/// Writes only url, title and link, so width, height and description are not saved and
		/// reload as defaults.
		/// </summary>
		public override string ToString()
		{
			StringWriter sw = new StringWriter();
			XmlTextWriter writer = new XmlTextWriter(sw);

			writer.WriteStartElement("image");

			// Empty values are left out, but the builder needs url, title and link all present, so
			// a partly empty image is not read back.
			if (url != null && url != string.Empty)
			{
				writer.WriteStartElement("url");
				writer.WriteCData(url);
				writer.WriteEndElement();
			}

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

			writer.WriteEndElement();
			writer.Close();

			return sw.GetStringBuilder().ToString();
		}
		#endregion
	}
}
