/*
 * Creates a connection to target: a direct TCP socket when proxy is null, or a tunnel through the
 * proxy built by the SSH or HTTP factory. Any other proxy type falls back to a direct connection.
 */
using System.Net.Sockets;
using System.Net;
using MyOE.Data.Servers;

namespace MyOE.Net.Proxy
{
	/// <summary>
	/// Summary description for ProxyConnectionFactory.
	/// </summary>
	public static class ProxyConnectionFactory
	{
		public static IProxyConnection CreateConnection(IServerParameter proxy, IServerParameter target)
		{
			if(proxy == null) {
				// Uses the first resolved address; the 90-second timeouts later become the stream
				// timeouts through SimpleProxyConnection.
				IPEndPoint ep = new IPEndPoint(Dns.GetHostEntry(target.ServerDNS).AddressList[0], target.Port);
				var sock = new Socket(ep.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
				sock.SendTimeout = 90000;
				sock.ReceiveTimeout = 90000;
				sock.Connect(ep);
				var retconn = new SimpleProxyConnection(new NetworkStream(sock, true), sock, null);
				return retconn;
			}
			switch(proxy.ServerType)
			{
				case "ssh":
					Ssh.SshProxyFactory sshpf = new Ssh.SshProxyFactory();
					return sshpf.CreateProxyConnection(proxy,target);
				case "http":
					Http.HttpTunnelProxyFactory httppf = new Http.HttpTunnelProxyFactory();
					return httppf.CreateProxyConnection(proxy,target);
				default:
					return CreateConnection(null, target);
			}
		}
	}
}
