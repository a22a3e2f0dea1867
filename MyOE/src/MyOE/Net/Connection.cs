using System;
using System.IO;
using System.Net.Security;
using System.Text;
using MyOE.Data.Servers;
using MyOE.Net.Proxy;
using MyOE.Utils;

namespace MyOE.Net
{
  /// <summary>
  /// Line-based connection to a server, opened through ProxyConnectionFactory (direct, HTTP
  /// CONNECT or SSH tunnel). Text travels as ISO-8859-1, one byte per char, the way the message
  /// code reads raw mail. The connection is its own target parameter for the factory.
  /// </summary>
  public abstract class Connection : IDisposable, IServerParameter
  {
    static readonly Encoding _wire = Encoding.GetEncoding(28591);
    IProxyConnection _connection;
    Stream _stream;
    StreamReader _reader;
    int _retries;

    public string Server { get; set; }
    public int Port { get; set; }
    public string Login { get; set; }
    public string Password { get; set; }
    /// <summary>TLS from the first byte (POP3S, IMAPS, SMTPS).</summary>
    public bool Ssl { get; set; }
    /// <summary>Socket send and receive timeout, in ms.</summary>
    public int DefaultTimeOut { get; set; } = 90000;
    /// <summary>Proxy to go through; null connects directly.</summary>
    public IServerParameter Proxy { get; set; }

    string IServerParameter.ServerDNS { get { return Server; } }
    string IServerParameter.UserName { get { return Login; } }
    string IServerParameter.ServerType { get { return null; } }
    IServerParameter IServerParameter.ProxyServer { get { return Proxy; } }

    protected bool Connected { get { return _connection != null; } }

    public void FromServerParameter(IServerParameter server)
    {
      Server = server.ServerDNS;
      Port = server.Port;
      Login = server.UserName;
      Password = server.Password;
      Ssl = server.Ssl;
      Proxy = server.ProxyServer;
    }

    public virtual void Connect()
    {
      _connection = ProxyConnectionFactory.CreateConnection(Proxy, this);
      _connection.ProxyfiedSocket.ReceiveTimeout = _connection.ProxyfiedSocket.SendTimeout = DefaultTimeOut;
      SetStream(_connection.NetworkStream);
      SwitchToSecure();
    }

    /// <summary>
    /// Starts TLS when the server asks for SSL. Connect already does it, so a second call (POP)
    /// changes nothing.
    /// </summary>
    public void SwitchToSecure()
    {
      if (!Ssl || _stream is SslStream) return;
      SslStream ssl = new SslStream(_stream);
      ssl.AuthenticateAsClient(Server);
      SetStream(ssl);
    }

    void SetStream(Stream stream)
    {
      _stream = stream;
      _reader = new StreamReader(stream, _wire);
    }

    /// <summary>
    /// Reopens the connection after a socket error (Connect logs in again); false after three
    /// retries, which ends the callers' recursion.
    /// </summary>
    public bool RetryConnect()
    {
      if (++_retries > 3) return false;
      Dispose();
      Connect();
      return true;
    }

    public virtual void SendCommand(string command)
    {
      SendCommand(command, null);
    }

    /// <summary>
    /// Sends the text and CRLF; the notification advances by the bytes written.
    /// </summary>
    public void SendCommand(string command, IProgressNotification notification)
    {
      Send(_wire.GetBytes(command + "\r\n"), notification);
    }

    internal void Send(byte[] data, IProgressNotification notification)
    {
      for (int i = 0; i < data.Length; i += 8192)
      {
        int n = Math.Min(8192, data.Length - i);
        _stream.Write(data, i, n);
        if (notification != null) notification.CurrentValue += n;
      }
    }

    /// <summary>One line without its CRLF; null when the server has closed.</summary>
    public string ReceiveLine()
    {
      return _reader.ReadLine();
    }

    public string ReceiveLines()
    {
      return ReceiveLinesUpTo(".", null);
    }

    /// <summary>
    /// Lines up to the one equal to end, each with its CRLF. Ending at "." (POP3, NNTP) also
    /// undoes the dot-stuffing.
    /// </summary>
    public string ReceiveLinesUpTo(string end, IProgressNotification notification)
    {
      StringBuilder sb = new StringBuilder();
      for (string l = ReceiveLine(); l != null && l != end; l = ReceiveLine())
      {
        if (notification != null) notification.CurrentValue += l.Length + 2;
        sb.Append(end == "." && l.StartsWith("..") ? l.Substring(1) : l).Append("\r\n");
      }
      return sb.ToString();
    }

    /// <summary>
    /// Sends the command (none when null) and reads a reply with a three-digit code, multi-line
    /// ones ("250-...", up to "250 ...") included; throws unless the code begins with expected.
    /// </summary>
    protected string Reply(string command, string expected)
    {
      if (command != null) SendCommand(command);
      string l = ReceiveLine() ?? "", reply = l;
      if (l.Length > 3 && l[3] == '-')
        for (string last = l.Substring(0, 3) + " "; !l.StartsWith(last); reply += "\r\n" + l)
          l = ReceiveLine();
      if (!l.StartsWith(expected))
        throw new ConnectionException("Error from " + Server + ": " + l);
      return reply;
    }

    public virtual void Disconnect()
    {
      Dispose();
    }

    /// <summary>Closes the socket (and the tunnel under it) without a protocol goodbye.</summary>
    public void Dispose()
    {
      if (_connection != null) _connection.Dispose();
      _connection = null;
    }
  }
}
