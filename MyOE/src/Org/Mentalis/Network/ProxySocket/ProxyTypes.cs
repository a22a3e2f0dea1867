namespace Org.Mentalis.Network.ProxySocket
{
	/// <summary>
	/// Specifies the proxy version of a <see cref="ProxySocket"/> instance.
	/// </summary>
	public enum ProxyTypes
	{
		/// <summary>No proxy; create a normal socket.</summary>
		None	=	0,
		/// <summary>Create a SocksV4-enabled socket.</summary>
		Socks4	=	1,
		/// <summary>The Socksv5 proxy type.</summary>
		Socks5	=	2
	}
}
