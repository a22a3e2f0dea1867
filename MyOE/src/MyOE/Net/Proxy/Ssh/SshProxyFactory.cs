/*
 * Opens SSH sessions to a proxy server and returns an SshProxyConnection that reaches the target
 * server through that session. One session is cached per user name and host, and later calls reuse
 * it. A static timer sends keep-alive messages on the cached sessions every 5 seconds, and when
 * the app domain unloads they are disconnected. If the proxy sits behind another proxy, SshProxy
 * wraps that upstream IProxyConnection so the session runs over its stream. The cache dictionary
 * doubles as the lock object for lookups and keep-alives.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Timers;
using System.IO;
using Org.Mentalis.Network.ProxySocket;

using MyOE.Net.Proxy;
using MyOE.Data.Servers;
using Tamir.SharpSsh.java;
using Tamir.SharpSsh.java.net;
using Tamir.SharpSsh.jsch;

using Proxy = Tamir.SharpSsh.jsch.Proxy;
using Session = Tamir.SharpSsh.jsch.Session;
using Socket = Tamir.SharpSsh.java.net.Socket;

namespace MyOE.Net.Proxy.Ssh
{
    public class SshProxyFactory : IProxyFactory
    {
        /// <summary>
        /// Created and started by the static constructor with a 5000 ms interval.
        /// </summary>
        public static System.Timers.Timer _sessionKeepAliveTimer;
        /// <summary>
        /// Keyed by user name, '@', then host. Also the lock object that guards lookups and
        /// keep-alive sweeps.
        /// </summary>
        public static Dictionary<string, Session> _cachedConnection = new Dictionary<string, Session>();

        static SshProxyFactory()
        {
            // Make sure we shutdown connections to proxies
            AppDomain.CurrentDomain.DomainUnload += delegate { Dispose(); };
            _sessionKeepAliveTimer = new System.Timers.Timer();
            _sessionKeepAliveTimer.Interval = 5000;
            _sessionKeepAliveTimer.Elapsed += new ElapsedEventHandler(OnSessionKeepAliveTimer);
            _sessionKeepAliveTimer.Enabled = true;
        }

        /// <summary>
        /// Runs on a timer thread. Holding the lock stops CreateProxyConnection from changing the
        /// dictionary during enumeration. Disconnected sessions are skipped, not removed.
        /// </summary>
        static void OnSessionKeepAliveTimer(object sender, ElapsedEventArgs e)
        {
            lock (_cachedConnection)
            {
                foreach (Session session in _cachedConnection.Values)
                {
                    if (session.isConnected()) session.sendKeepAliveMsg();
                }
            }
        }

        #region IProxyFactory Members

        public IProxyConnection CreateProxyConnection(IServerParameter proxy, IServerParameter target)
        {
            lock (_cachedConnection)
            {
                // See if we already have a connection to the proxy
                string key = proxy.UserName + '@' + proxy.ServerDNS;
                Session session = null;
                if (_cachedConnection.ContainsKey(key))
                {
                    session = _cachedConnection[key];
                    // A dropped session is evicted and the call repeats. C# locks are reentrant,
                    // so the nested call takes the else branch and opens a fresh session.
                    if (!session.isConnected())
                    {
                        _cachedConnection.Remove(key);
                        return CreateProxyConnection(proxy, target);
                    }
                }
                else
                {
                    JSch jsch = new JSch();
                    session = jsch.getSession(proxy.UserName, proxy.ServerDNS, proxy.Port);

                    UserInfo userInfo = new SshUserInfo(proxy.UserName, proxy.Password);
                    session.setUserInfo(userInfo);

                    IProxyConnection proxyCon = null;
                    // Chains the SSH session over a connection to the proxy's own upstream proxy.
                    if (proxy.ProxyServer != null)
                    {
                        proxyCon = ProxyConnectionFactory.CreateConnection(proxy.ProxyServer, proxy);
                        SshProxy sshProxy = new SshProxy(proxyCon);
                        session.setProxy(sshProxy);
                    }

                    // The session connects before it is cached, so a failed connect throws without
                    // leaving an entry behind.
                    session.connect();
                    _cachedConnection[key] = session;
                }

                // Use the connection to the proxy to make connection to the real server
                return new SshProxyConnection(session, target);
            }
        }

        #endregion

        /// <summary>
        /// Disconnects each cached session but leaves it in the dictionary.
        /// </summary>
        public static void Dispose()
        {
            foreach (Session session in _cachedConnection.Values)
            {
                session.disconnect();
            }
        }
    }

    /// <summary>
    /// Adapts an IProxyConnection to the SSH library's Proxy interface. The session's reads, writes
    /// and socket all come from that one connection.
    /// </summary>
    public class SshProxy : Tamir.SharpSsh.jsch.Proxy
    {
        private IProxyConnection _con;
        public void close()
        {
            _con.Dispose();
        }

        public SshProxy(IProxyConnection con)
        {
            _con = con;
        }

        /// <summary>
        /// Does nothing. The streams and socket come from the connection passed to the constructor,
        /// and host, port and timeout are ignored.
        /// </summary>
        public void connect(SocketFactory socketfactory, Tamir.SharpSsh.java.String host, int port, int timeout)
        {
        }

        public System.IO.Stream getInputStream()
        {
            return _con.NetworkStream;
        }

        /// <summary>
        /// Returns the same duplex stream as getInputStream.
        /// </summary>
        public System.IO.Stream getOutputStream()
        {
            return _con.NetworkStream;
        }

        public Socket getSocket()
        {
            // Both timeouts are 50000 ms, or 50 seconds, set on the shared socket before it is
            // wrapped.
            _con.ProxyfiedSocket.ReceiveTimeout = 50000;
            _con.ProxyfiedSocket.SendTimeout = 50000;
            return new Socket(_con.ProxyfiedSocket);
        }
    }
}
