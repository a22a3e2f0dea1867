/*
 * Wraps a stream and its socket as one connection. Dispose closes both and then disposes the
 * connection it was built on, so chained tunnels shut down together.
 */
using System.Net.Sockets;
using System.IO;

namespace MyOE.Net.Proxy
{
	/// <summary>
	/// Summary description for SimpleProxyConnection.
	/// </summary>
	public class SimpleProxyConnection:IProxyConnection
	{
		protected Stream _stream;
		protected Socket _socket;
		protected IProxyConnection _sourceConnection;

		protected SimpleProxyConnection()
		{
			
		}

        public SimpleProxyConnection(Stream stream,Socket socket, IProxyConnection sourcecon)
		{
			_stream=stream;
			_socket=socket;
			_sourceConnection = sourcecon;
		}

		public Stream NetworkStream
		{
			get
			{
				// The socket's current timeouts are copied onto the stream on every access.
				_stream.ReadTimeout=_socket.ReceiveTimeout;
				_stream.WriteTimeout=_socket.SendTimeout;
				return _stream;
			}

		}

		public Socket ProxyfiedSocket
		{
			get
			{
				return _socket;
			}
		}

		public virtual void Dispose()
		{
			_stream.Close();
			_socket.Close();
			if (_sourceConnection != null)
				_sourceConnection.Dispose();
		}

	}
}
