/*
 * Opens a tunnel through an HTTP proxy by sending a CONNECT request. The connection to the proxy
 * itself comes from ProxyConnectionFactory, using the proxy's own ProxyServer setting, so proxies
 * can be chained. The reply header is read and checked for 200. The same socket is then wrapped as
 * the connection to the target.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;

using MyOE.Data.Servers;

namespace MyOE.Net.Proxy.Http
{
	/// <summary>
	/// Summary description for HttpTunnelProxyFactory.
	/// </summary>
	public class HttpTunnelProxyFactory:IProxyFactory
	{
		private IPHostEntry proxyentry;
		private IPAddress proxyip;
		/// <summary>
		/// Static, so it holds the socket of the most recent tunnel across all instances.
		/// </summary>
		public static Socket mysocket;

		/// <summary>
		/// Builds the Basic credential: for example, uid a and pwd b give a:b, which encodes as
		/// YTpi.
		/// </summary>
		private string encodeUIDPWD(string uid,string pwd)
		{
			string temp=uid+":"+pwd;
			byte[] data=System.Text.Encoding.UTF8.GetBytes(temp);
			
			System.Text.StringBuilder sb=new System.Text.StringBuilder();
			sb.Append(Convert.ToBase64String(data));
			return sb.ToString();

		}

		public IProxyConnection CreateProxyConnection(IServerParameter proxy, IServerParameter target)
		{
			proxyentry=Dns.GetHostEntry(proxy.ServerDNS);
			proxyip=proxyentry.AddressList[0];
			
			//Proxy the real connection
			IProxyConnection con=ProxyConnectionFactory.CreateConnection(proxy.ProxyServer,proxy);
			
			Socket mysocket=con.ProxyfiedSocket;
			HttpTunnelProxyFactory.mysocket=mysocket;
			
			string auth=encodeUIDPWD(proxy.UserName,proxy.Password);
			
			string sendbuffer="CONNECT "+target.ServerDNS+":"+target.Port
				+" HTTP/1.1"+"\n"
				+"Proxy-Authorization: BASIC "+ auth +"\n"
				+"\n";

			//Connect the tunnel
            byte[] SendData = ASCIIEncoding.ASCII.GetBytes(sendbuffer);
        	
			// The proxy's reply is read one byte at a time, up to 2500 bytes, until its header
			// ends.
			byte[] recvbuf=new byte[2500];

			mysocket.Send(SendData,SendData.Length,SocketFlags.None);


			int bytesrecv=0;
			while(bytesrecv<2500)
			{
				// Reading one byte at a time stops exactly after the blank line, leaving any data
				// the target sends in the socket for the returned stream.
				int n=mysocket.Receive(recvbuf,bytesrecv,1,SocketFlags.None);
				if(n==0)
					break;
				bytesrecv+=n;
				if(bytesrecv>=2 && recvbuf[bytesrecv-1]==(byte)'\n'
					&& (recvbuf[bytesrecv-2]==(byte)'\n'
					|| (bytesrecv>=3 && recvbuf[bytesrecv-2]==(byte)'\r' && recvbuf[bytesrecv-3]==(byte)'\n')))
					break;
			}
			
			string resp=ASCIIEncoding.ASCII.GetString(recvbuf,0,bytesrecv);
			// Any 200 in the reply counts as success, for example HTTP/1.1 200 Connection
			// established.
			int rep=resp.IndexOf("200");
			
			if(rep==-1)
				//something went wrong.
				throw new ConnectionException(resp);

			//Return new simple connection wrapping the original tunnel.	
			return new SimpleProxyConnection(new NetworkStream(mysocket),mysocket,con);	
		}
	}
}
