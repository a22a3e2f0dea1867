// Stand-in for Tamir.SharpSsh (a Java-style SSH library, not served): only the members that
// 009's SshProxyFactory and SshProxyConnection call, handed on to SSH.NET (SshClient and
// ForwardedPortLocal).
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Renci.SshNet;

namespace Tamir.SharpSsh.java
{
  /// <summary>Java-style string, as the Proxy interface takes the host.</summary>
  public class String
  {
    string _s;
    public static implicit operator String(string s) { return new String { _s = s }; }
    public override string ToString() { return _s; }
  }
}

namespace Tamir.SharpSsh.java.net
{
  public class Socket
  {
    System.Net.Sockets.Socket _socket;
    public Socket(System.Net.Sockets.Socket socket) { _socket = socket; }
  }
}

namespace Tamir.SharpSsh.jsch
{
  public interface UserInfo
  {
    string getPassword();
    bool promptYesNo(string message);
  }

  public interface SocketFactory
  {
  }

  /// <summary>A way to the SSH server other than a direct socket.</summary>
  public interface Proxy
  {
    void connect(SocketFactory socketfactory, java.String host, int port, int timeout);
    Stream getInputStream();
    Stream getOutputStream();
    java.net.Socket getSocket();
    void close();
  }

  public class JSch
  {
    public Session getSession(string user, string host, int port)
    {
      return new Session(user, host, port);
    }
  }

  public class Session
  {
    string _user, _host;
    int _port;
    UserInfo _userInfo;
    Proxy _proxy;
    SshClient _client;
    Dictionary<int, ForwardedPortLocal> _forwards = new Dictionary<int, ForwardedPortLocal>();

    internal Session(string user, string host, int port)
    {
      _user = user;
      _host = host;
      _port = port;
    }

    public void setUserInfo(UserInfo userInfo) { _userInfo = userInfo; }

    public void setProxy(Proxy proxy) { _proxy = proxy; }

    /// <summary>
    /// Logs in with the user info's password; the host key is accepted when promptYesNo says
    /// yes. With a proxy, SSH.NET reaches the server through a one-shot loopback relay to the
    /// proxy's streams.
    /// </summary>
    public void connect()
    {
      string host = _host;
      int port = _port;
      if (_proxy != null)
      {
        _proxy.connect(null, _host, _port, 0);
        TcpListener relay = new TcpListener(IPAddress.Loopback, 0);
        relay.Start();
        host = "127.0.0.1";
        port = ((IPEndPoint)relay.LocalEndpoint).Port;
        relay.BeginAcceptSocket(ar =>
        {
          NetworkStream local = new NetworkStream(relay.EndAcceptSocket(ar), true);
          relay.Stop();
          Pump(local, _proxy.getOutputStream());
          Pump(_proxy.getInputStream(), local);
        }, null);
      }
      _client = new SshClient(host, port, _user, _userInfo.getPassword());
      _client.HostKeyReceived += (s, e) => e.CanTrust = _userInfo.promptYesNo("The authenticity of host '" + _host + "' can't be established. Continue connecting?");
      _client.Connect();
    }

    static void Pump(Stream from, Stream to)
    {
      new Thread(() => { try { from.CopyTo(to); } catch (IOException) { } to.Close(); }) { IsBackground = true }.Start();
    }

    public void disconnect()
    {
      _client.Disconnect();
      if (_proxy != null) _proxy.close();
    }

    public bool isConnected() { return _client != null && _client.IsConnected; }

    public void sendKeepAliveMsg() { _client.SendKeepAlive(); }

    /// <summary>Forwards 127.0.0.1:lport through the session to host:rport.</summary>
    public void setPortForwardingL(int lport, string host, int rport)
    {
      ForwardedPortLocal port = new ForwardedPortLocal("127.0.0.1", (uint)lport, host, (uint)rport);
      _client.AddForwardedPort(port);
      port.Start();
      _forwards[lport] = port;
    }

    public void delPortForwardingL(int lport)
    {
      _forwards[lport].Stop();
      _client.RemoveForwardedPort(_forwards[lport]);
      _forwards.Remove(lport);
    }
  }
}
