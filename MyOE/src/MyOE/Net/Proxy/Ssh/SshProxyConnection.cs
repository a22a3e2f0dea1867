using Tamir.SharpSsh.jsch;

namespace MyOE.Net.Proxy.Ssh
{
	/// <summary>
	/// Summary description for SshProxyConnection.
	/// </summary>
	public class SshProxyConnection:SimpleProxyConnection
	{
        /// <summary>
        /// Static and shared by all sessions. Each new connection forwards the next local port
        /// from 40001 to 65535, then from 40001 again, so a closed connection's port is not reused at once.
        /// </summary>
        static int _connectionCount=0;
        static int _portCounter=0;
        private Session _sess = null;
        private int port = -1;

		public SshProxyConnection(Session sess, MyOE.Data.Servers.IServerParameter target)
		{
            //The way SharpSSH works, the port forwarding is shared between all 
            //connections in a single session.  We need to record individual 
            //connection counts and tear down the sessions only if it is the last
            //connection in that session that is closing
            _connectionCount++;
            _sess = sess;
            _portCounter = _portCounter % 25535 + 1;
            port = 40000 + _portCounter;
			// The forward must exist before the local connect below, which reaches the target
			// through it.
			sess.setPortForwardingL(port, target.ServerDNS, target.Port);

			_socket=new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork,System.Net.Sockets.SocketType.Stream,System.Net.Sockets.ProtocolType.Tcp);
			_socket.ReceiveTimeout=30000;
			_socket.SendTimeout=30000;
			//do not use IP address, use localhost as it won't check DNS settings
            _socket.Connect("localhost", port);
			
			// The stream owns the socket, so base Dispose closing the stream also closes the
			// socket.
			_stream=new System.Net.Sockets.NetworkStream(_socket,true);
		}

        public override void Dispose()
        {
            // Removes only this connection's forward. The session itself is not closed here.
            _connectionCount--;
            if (_sess != null)
                _sess.delPortForwardingL(port);
            base.Dispose();
        }

    }
}
