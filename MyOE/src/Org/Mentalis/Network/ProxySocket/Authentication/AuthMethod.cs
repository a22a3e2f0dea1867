// This is the base class for all authentication methods

using System;
using System.Net.Sockets;

namespace Org.Mentalis.Network.ProxySocket.Authentication {
	/// <summary>
	/// Base for proxy authentication methods. It holds the proxy socket and requires a blocking
	/// Authenticate and an asynchronous BeginAuthenticate that reports through the
	/// HandShakeComplete callback.
	/// </summary>
	internal abstract class AuthMethod {
		// abstract

        public abstract void Authenticate();
        public abstract void BeginAuthenticate(HandShakeComplete callback);

		// members

		private byte[] m_Buffer;
		private Socket m_Server;
		protected HandShakeComplete CallBack;
        private int m_Received;

		// constructors

        public AuthMethod(Socket server) {
			this.Server = server;
		}

		// properties

        protected Socket Server {
			get { return m_Server;  }
            set {
				// Because the constructor assigns through this setter, a null socket makes
				// construction throw ArgumentNullException.
				if (value == null)
                    throw new ArgumentNullException();
				m_Server = value;
			}
		}
        protected byte[] Buffer {
			get { return m_Buffer; }
			set { m_Buffer = value; }
		}
        protected int Received {
            get { return m_Received; }
            set { m_Received = value; }
        }
    }
}
