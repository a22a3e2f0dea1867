using System;

namespace RSSReader.Core
{
	/// <summary>
	/// Thrown when a document is not a feed the reader can build.
	/// </summary>
	public class RSSException : Exception
	{
		public RSSException(string message)
			: base(message)
		{
		}
	}
}
