using System;
using System.Xml;

namespace RSSReader.Core
{
	/// <summary>
	/// Get rss feed from local file.
	/// </summary>
	public class FileRSSCatcher : IRSSCatcher
	{
		/// <summary>
		/// Constructs new instance based on input file.
		/// </summary>
		/// <param name="filename">The file path.</param>
		public FileRSSCatcher(string filename)
		{
			if (filename == null || filename == string.Empty)
			{
				throw new ArgumentNullException("filename", "The filename can't be null or empty.");
			}

			this.filename = filename;
		}


		#region IRSSCatcher Members

		/// <summary>
		/// Loads the feed document from the file.
		/// </summary>
		/// <returns></returns>
		public XmlDocument Catch()
		{
			XmlDocument doc = new XmlDocument();
			// Without a resolver, external DTDs and entities are not fetched while loading.
			doc.XmlResolver = null;

			doc.Load(filename);

			return doc;
		}

		#endregion

		private string filename;
	}
}
