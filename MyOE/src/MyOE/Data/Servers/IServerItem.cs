namespace MyOE.Data.Servers
{
    /// <summary>
    /// What a connection needs to reach a server: address, port, login, kind and the proxy to go through.
    /// </summary>
    public interface IServerParameter
    {
        string ServerDNS { get; }
        int Port { get; }
        string UserName { get; }
        string Password { get; }
        string ServerType { get; }
        bool Ssl { get; }
        IServerParameter ProxyServer { get; }
    }

    /// <summary>
    /// A stored server account.
    /// </summary>
    public interface IServerItem
    {
        string ID { get; }
        IServerParameter ProxyServer { get; }
    }
}
