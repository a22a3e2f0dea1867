/*
 * Declares an internal class that has no fields, methods or other members.
 */
using System.Net.Sockets;

namespace GarviRix.SshProxy
{
    class SocksProxy
    {
    }
}
