using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace MyOE.Tests
{
    /// <summary>
    /// Plays a scripted line dialogue with one client on 127.0.0.1 (ephemeral port): an entry
    /// "> x" is a line the client must send, any other entry is sent with CRLF. A server entry
    /// right after another goes out a moment later, so the client reads them apart. An entry "> ."
    /// takes the text as sent, up to and with a lone "." line (an SMTP DATA body), into Data.
    /// </summary>
    sealed class LoopbackServer
    {
        readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        readonly List<string> _received = new List<string>();
        readonly string[] _script;
        readonly Thread _thread;
        public readonly StringBuilder Data = new StringBuilder();

        public LoopbackServer(params string[] script)
        {
            _script = script;
            _listener.Start();
            _thread = new Thread(Run) { IsBackground = true };
            _thread.Start();
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        void Run()
        {
            using (TcpClient client = _listener.AcceptTcpClient())
            {
                NetworkStream stream = client.GetStream();
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                bool sent = false;
                foreach (string entry in _script)
                {
                    if (entry == "> .")
                        for (int c; !Data.ToString().EndsWith("\r\n.\r\n") && (c = reader.Read()) >= 0; ) Data.Append((char)c);
                    else if (entry.StartsWith("> "))
                        _received.Add(reader.ReadLine());
                    else
                    {
                        if (sent) Thread.Sleep(200);
                        byte[] b = Encoding.ASCII.GetBytes(entry + "\r\n");
                        stream.Write(b, 0, b.Length);
                    }
                    sent = !entry.StartsWith("> ");
                }
            }
            _listener.Stop();
        }

        /// <summary>Waits for the end of the script and checks the lines the client sent.</summary>
        public void Verify()
        {
            Assert.True(_thread.Join(10000));
            Assert.Equal(_script.Where(e => e.StartsWith("> ") && e != "> .").Select(e => e.Substring(2)), _received);
        }
    }
}
