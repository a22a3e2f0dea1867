/*
 * Contract for opening a connection to a server through a given proxy.
 */
using MyOE.Data.Servers;

namespace MyOE.Net.Proxy
{
    public interface IProxyFactory
    {
        IProxyConnection CreateProxyConnection(IServerParameter proxy, IServerParameter svr);
    }
}
