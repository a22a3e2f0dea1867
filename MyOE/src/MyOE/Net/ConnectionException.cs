using System;

namespace MyOE.Net
{
  /// <summary>
  /// A server refused or broke off; HtmlMessage is what the progress display shows.
  /// </summary>
  public class ConnectionException : Exception
  {
    string _html;

    public ConnectionException(string message) : this(message, null, null)
    {
    }

    public ConnectionException(string message, string html, Exception inner) : base(message, inner)
    {
      _html = html;
    }

    /// <summary>The HTML given to the constructor, else the plain message.</summary>
    public string HtmlMessage
    {
      get { return _html ?? Message; }
    }
  }
}
