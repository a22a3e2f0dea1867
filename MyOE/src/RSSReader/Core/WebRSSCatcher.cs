using System;
using System.Xml;
using System.Net;

namespace RSSReader.Core
{
	/// <summary>
	/// Read RSS document from a web site.
	/// </summary>
	public class WebRSSCatcher : IRSSCatcher
	{
		/// <summary>
		/// Starts as a WebProxy with no address; the Proxy getter also replaces null with a new one
		/// of these.
		/// </summary>
		private IWebProxy proxy = new WebProxy();
		private string url;
		/// <summary>
		/// Constructor of thr WebRSSCatcher.
		/// </summary>
		/// <param name="url">URL of a RSS feed.</param>
		/// <exception cref="System.ArgumentNullException">
		/// When url is <code>null</code>.
		/// </exception>
		public WebRSSCatcher(string url)
		{
			// Only null and empty are rejected here; a malformed URL shows up later, when Catch
			// calls WebRequest.Create.
			if (url == null || url == string.Empty)
				throw new ArgumentNullException("url", "The url can't be null or empty.");
			this.url = url;
		}

		/// <summary>
		/// Constructor of thr WebRSSCatcher.
		/// </summary>
		/// <param name="url">URL of a RSS feed.</param>
		/// <param name="proxy">RSS proxy.</param>
		/// <exception cref="System.ArgumentNullException">
		/// When url is <code>null</code>.
		/// </exception>
		public WebRSSCatcher(string url, IWebProxy proxy)
			:this(url)
		{
			this.Proxy = proxy;
		}

		#region IRSSCatcher Members

		/// <summary>
		/// Catch the document fom web.
		/// </summary>
		/// <returns>The rss document.</returns>
		public XmlDocument Catch()
		{
			XmlDocument document = new XmlDocument();
			// Only http and https URLs produce an HttpWebRequest; any other scheme leaves request
			// null.
			HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
			request.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1)";
			// Timeout in milliseconds: 25000 is 25 seconds for GetResponse.
			request.Timeout = 25000;
			request.Proxy = Proxy;

			using (WebResponse response = request.GetResponse())
			{
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.ProhibitDtd = false;
				// With no resolver, external DTDs and entities are never fetched; text produced by
				// entity expansion is limited to 10,000,000 characters.
				settings.XmlResolver = null;
				settings.MaxCharactersFromEntities = 10000000L;
				// The document is fully loaded before the reader and the response are disposed.
				using (XmlReader reader = XmlReader.Create(response.GetResponseStream(), settings))
				{
					document.Load(reader);
				}
			}
			return document;
		}

		#endregion

		private XmlReader ReadFile(string url)
		{
			HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
			request.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1)";
			request.Timeout = 5000;
			request.Proxy = Proxy;

			using (WebResponse response = request.GetResponse())
			{
				return XmlReader.Create(response.GetResponseStream());
			}

		}

		/// <summary>
		/// Gets or sets the proxy. When url is <code>null</code> return <code>EmptyWebProxy</code>.
		/// </summary>
		public IWebProxy Proxy
		{
			get
			{
				// A null field reads back as a new WebProxy, so Catch never assigns null to
				// request.Proxy.
				if (proxy != null)
					return proxy;
				return new WebProxy();
			}
			set
			{
				proxy = value;
			}
		}
	}
}
