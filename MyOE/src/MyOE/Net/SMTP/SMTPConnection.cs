using System;
using System.Net;
using System.Text;
using MyOE.Data.Servers;
using MyOE.Utils;

namespace MyOE.Net.SMTP
{
  /// <summary>
  /// SMTP client: Connect greets (EHLO, else HELO) and logs in when the server has a login;
  /// PostMessage hands over one message.
  /// </summary>
  public class SMTPConnection : Connection
  {
    /// <summary>Stored servers come as IServerItem (identities); every ServerItem is both.</summary>
    public void FromServerParameter(IServerItem server)
    {
      base.FromServerParameter((IServerParameter)server);
    }

    public override void Connect()
    {
      base.Connect();
      Reply(null, "220");
      string extensions;
      try
      {
        extensions = Reply("EHLO " + Dns.GetHostName(), "250");
      }
      catch (ConnectionException)
      {
        extensions = Reply("HELO " + Dns.GetHostName(), "250");
      }
      if (!string.IsNullOrEmpty(Login))
      {
        if (extensions.Contains("PLAIN"))
          Reply("AUTH PLAIN " + Base64("\0" + Login + "\0" + Password), "235");
        else
        {
          Reply("AUTH LOGIN", "334");
          Reply(Base64(Login), "334");
          Reply(Base64(Password), "235");
        }
      }
    }

    static string Base64(string s)
    {
      return Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
    }

    /// <summary>
    /// Envelope from and recipients, then the message with its dot-leading lines doubled. With
    /// send false the server only has to accept the envelope, which is then reset (a probe).
    /// </summary>
    public void PostMessage(string from, string[] recipients, string fullMessage, IProgressNotification notification, bool send)
    {
      Reply("MAIL FROM:<" + from + ">", "250");
      foreach (string recipient in recipients)
        Reply("RCPT TO:<" + recipient + ">", "25");
      if (!send)
      {
        Reply("RSET", "250");
        return;
      }
      Reply("DATA", "354");
      fullMessage = fullMessage.Replace("\r\n", "\n").Replace("\n", "\r\n");
      string data = (fullMessage.StartsWith(".") ? "." : "") + fullMessage.Replace("\r\n.", "\r\n..");
      SendCommand(data + (data.EndsWith("\r\n") ? "." : "\r\n."), notification);
      Reply(null, "250");
    }

    public override void Disconnect()
    {
      if (Connected) Reply("QUIT", "");
      base.Disconnect();
    }
  }
}
