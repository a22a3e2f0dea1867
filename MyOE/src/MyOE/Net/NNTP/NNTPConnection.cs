/*
 * Runs an NNTP session over the base Connection, judging each reply by its three-digit status
 * code. Connect checks the greeting and, if a login is set, runs AUTHINFO USER and PASS. LIST and
 * NEWGROUPS replies are streamed line by line to the OnListGroup event until the lone "."
 * terminator. Setting CurrentGroup sends GROUP and records the first and last article numbers,
 * after which articles are read with HEAD or BODY. PostMessage sends POST, then the article text
 * and a closing ".".
 */
using System;
using System.Runtime.CompilerServices;
using MyOE.Utils;

namespace MyOE.Net.NNTP
{
  internal class NNTPConnection : Connection
  {
    /// <summary>
    /// This event is invoked without a null check, so a handler must be subscribed before ListGroup
    /// or NewGroup is called.
    /// </summary>
    public event NewsgroupListGroup OnListGroup;
    private bool _avalaible = true;

    public NNTPConnection(string sServeur)
    {
      Server = sServeur;
      Port = 119;
    }

    public NNTPConnection()
    {
      DefaultTimeOut = 15000;
    }

    public void NewGroup(DateTime time)
    {
      // The date goes out as two-digit year, month and day, then hours, minutes and seconds,
      // separated by one space.
      SendCommand("NEWGROUPS " + time.ToString("yyMMdd HHmmss"));
      string l = ReceiveLine().Substring(0, 3);
      if (l == "231")
      {
        while ((l = ReceiveLine()) != ".")
        {
          string[] gps = l.Split(' ');
          // Only lines with exactly four space-separated fields reach the handler. A
          // ConnectionException thrown by the handler is swallowed, so one bad group doesn't stop
          // the listing.
          if (gps.Length == 4)
          {
            try
            {
              OnListGroup(gps[0], int.Parse(gps[1]), int.Parse(gps[2]), gps[3].ToLower() == "y");
            }
            catch (ConnectionException)
            {
            }
          }

        }
      }
      else throw new ConnectionException("Error while getting new newsgroup " + l);
    }

    public void ListGroup()
    {
      SendCommand("LIST");
      string line = ReceiveLine();
      // 215 is the success code for LIST, and the lines that follow end with a line holding just
      // ".".
      if (line == null || line.Substring(0, 3) != "215")
        throw new ConnectionException("Error while listing newsgroups " + line);
      while ((line = ReceiveLine()) != ".")
      {
        string[] gps = line.Split(' ');
        if (gps.Length == 4)
        {
          try
          {
            OnListGroup(gps[0], int.Parse(gps[1]), int.Parse(gps[2]), gps[3].ToLower() == "y");
          }
          catch (ConnectionException)
          {
          }
        }
      }
    }

    private string _CurrentGroup = null;
    public string CurrentGroup
    {
      get
      {
        return _CurrentGroup;
      }
      set
      {
        SendCommand("GROUP " + value);
        string l = ReceiveLine();
        if (l == null || l.Substring(0, 3) != "211")
          throw new ConnectionException(l);
        _CurrentGroup = value;
        // For "211 1234 3000 4233 comp.test", fields 2 and 3 give FirstMessage 3000 and
        // LastMessage 4233. A shorter reply leaves the previous values in place.
        string[] l2 = l.Split(' ');
        if (l2.Length > 3)
        {
          _FirstMessage = int.Parse(l2[2]);
          _LastMessage = int.Parse(l2[3]);
        }
      }
    }

    private int _FirstMessage = 0;
    public int FirstMessage
    {
      get 
      {
        return _FirstMessage;
      }
    }

    private int _LastMessage = 0;
    public int LastMessage
    {
      get
      {
        return _LastMessage;
      }
    }

    public string GetNewsMessageHeader(int Index)
    {
      SendCommand("HEAD " + Index);
      string l = ReceiveLine();
      // Any reply other than 221 is treated as an error before the lines up to the terminating dot are read.
      if (l.Substring(0, 3) != "221") throw new ConnectionException(l);
      return ReceiveLines();
    }

    public string GetNewsMessageRawBody(string MessageIndex)
    {
      SendCommand("BODY " + MessageIndex);
      string l = ReceiveLine();
      // 222 means the body follows, ending with the "." line that ReceiveLines stops at.
      if (l.Substring(0, 3) != "222") throw new ConnectionException("This message doesn't exist: " + MessageIndex);
      return ReceiveLines();
    }

    delegate bool PostNewsMessageDelegate(string content, bool disconnect);


    public bool PostMessage(string content, IProgressNotification notification)
    {
      return _PostNewsMessage(content, false, notification);
    }

    bool _PostNewsMessage(string content, bool disconnect, IProgressNotification notification)
    {
      // A line holding only "." inside the article would end the POST early, so a space is added
      // after such a dot.
      content = content.Replace("\r\n.\r\n", "\r\n. \r\n");
      SendCommand("POST");
      string l = ReceiveLine();
      // 340 invites the article text, and 240 after the closing "." confirms the post. Any other
      // code throws.
      if (l.Substring(0, 3) == "340")
      {
        SendCommand(content, notification);
        SendCommand(".");
        l = ReceiveLine();
        if (disconnect) Disconnect();
        if (l.Substring(0, 3) == "240") return true;
        else throw new ConnectionException("Error: " + l);
      }
      else throw new ConnectionException("Error: " + l);
    }

    public override void Connect()
    {
      base.Connect();
      string l = ReceiveLine();
      // 200 and 201 are the two accepted greeting codes.
      if (l.Substring(0, 3) != "200" && l.Substring(0, 3) != "201")
        throw new ConnectionException("Can't connect on server: " + l);
      if (Login != null && Login != "")
      {
        // The AUTHINFO replies are read and checked, which keeps the stream in step.
        SendCommand("AUTHINFO USER " + Login);
        l = ReceiveLine();
        // 381 asks for a password. If USER alone already returns 281, PASS is skipped.
        if (l.Substring(0, 3) == "381")
        {
          SendCommand("AUTHINFO PASS " + Password);
          l = ReceiveLine();
        }
        if (l.Substring(0, 3) != "281")
          throw new ConnectionException("Authentication failed: " + l);
      }
    }

    public override void Disconnect()
    {
      // The flag makes a second Disconnect call send nothing.
      if (_avalaible)
      {
        SendCommand("QUIT");
        base.Disconnect();
        _avalaible = false;
      }
    }
  }
}
