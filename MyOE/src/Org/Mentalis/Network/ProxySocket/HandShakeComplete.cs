using System;

namespace Org.Mentalis.Network.ProxySocket
{
	/// <summary>
	/// Represents the method that handles the ProxySocket.HandShakeComplete event of the ProxySocket class.
	/// </summary>
	internal delegate void HandShakeComplete(Exception error);
}
