/*
 * Contract for a connection made through a proxy, exposing its socket and stream.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace MyOE.Net.Proxy
{
    public interface IProxyConnection : IDisposable
    {
        Socket ProxyfiedSocket { get; }
        Stream NetworkStream { get; }
    }
}
