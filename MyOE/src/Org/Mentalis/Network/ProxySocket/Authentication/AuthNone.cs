// This method will be automatically selected if the
// proxy server doesn't require authentication. It is basically 
// a placeholder since this method doesn't really do anything.

using System.Net.Sockets;

namespace Org.Mentalis.Network.ProxySocket.Authentication {
	internal sealed class AuthNone : AuthMethod {
        public AuthNone(Socket server) : base(server) { }

        public override void Authenticate() { }

        public override void BeginAuthenticate(HandShakeComplete callback) {
            // Calls back at once, on the caller's thread, passing null.
            callback(null);
		}
	}
}
