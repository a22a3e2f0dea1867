using System.Collections.Generic;
using MyOE.Utils;

namespace MyOE.Net.FTP
{
  /// <summary>
  /// FTP control connection in binary mode. Transfers are passive: each one opens an
  /// FtpPassiveConnection, through the same proxy, to the port of the PASV reply.
  /// </summary>
  public class FTPConnection : Connection
  {
    public override void Connect()
    {
      base.Connect();
      Reply(null, "220");
      if (!Reply("USER " + Login, "").StartsWith("230"))
        Reply("PASS " + Password, "230");
      Reply("TYPE I", "200");
    }

    public void ChDir(string path)
    {
      Reply("CWD " + path, "250");
    }

    /// <summary>
    /// Opens the data connection. It goes to the control connection's host, not to the address
    /// in the reply, which is often a private one behind NAT: "227 ... (h1,h2,h3,h4,p1,p2)".
    /// </summary>
    FtpPassiveConnection Passive()
    {
      string reply = Reply("PASV", "227");
      string[] p = reply.Substring(reply.IndexOf('(') + 1).Split(',', ')');
      FtpPassiveConnection data = new FtpPassiveConnection();
      data.FromServerParameter(this);
      data.Ssl = false;
      data.Port = int.Parse(p[4]) * 256 + int.Parse(p[5]);
      data.Connect();
      return data;
    }

    /// <summary>Names matching the pattern (NLST); none when the server finds none.</summary>
    public string[] GetFileList(string pattern)
    {
      List<string> files = new List<string>();
      using (FtpPassiveConnection data = Passive())
        if (Reply("NLST " + pattern, "").StartsWith("1"))
        {
          for (string l = data.ReceiveLine(); l != null; l = data.ReceiveLine())
            files.Add(l);
          Reply(null, "2");
        }
      return files.ToArray();
    }

    /// <summary>Stores the bytes as name, or adds them to its end (APPE) when append.</summary>
    public void UploadByte(byte[] data, string name, bool append, IProgressNotification notification)
    {
      using (FtpPassiveConnection con = Passive())
      {
        Reply((append ? "APPE " : "STOR ") + name, "1");
        if (notification != null) notification.Maximum = data.Length;
        con.Send(data, notification);
      }
      Reply(null, "2");
    }
  }
}
