/*
 * Runs a POP3 session over the base Connection. Connect clears the cached message count and UIDL
 * list, calls SwitchToSecure, checks the greeting and logs in with USER and PASS. MessageCount
 * comes from STAT and sizes the arrays filled from LIST and UIDL. The UIDL array is cached, so
 * GetIndexFromUIDL can map a unique id to the 1-based message number that TOP, RETR and DELE use.
 * Several retrieval methods catch SocketException, call RetryConnect and, if it succeeds, call
 * themselves again.
 */
using System;
using System.Diagnostics;
using MyOE.Utils;
using System.Net.Sockets;

namespace MyOE.Net.POP
{
	public class POPConnection : Connection
	{      
    /// <summary>
    /// -1 means STAT has not been asked yet. After the first STAT the count is cached until the
    /// next Connect.
    /// </summary>
    private int _messagecount = -1;

		public POPConnection():base()
		{ 
      base.DefaultTimeOut = 30000;
		}

    public int MessageCount
    {
      get
      {
        if (_messagecount == -1)
        {
          SendCommand("STAT");
          string l = ReceiveLine();
          // For "+OK 5 1200", the second field gives a count of 5. A reply starting with "-"
          // throws instead.
          if (l[0] == '-') throw new ApplicationException(l);
          string[] l2 = l.Split(' ');
          _messagecount = int.Parse(l2[1]);
        }
        return _messagecount;
      }
    }

		public override void Connect()
		{
      // The caches are cleared before connecting because message numbering may differ in the new
      // session.
      _messagecount = -1;
      _messageidcache = null;
      base.Connect();
      SwitchToSecure();
      string l = ReceiveLine();

      if (l == null || l[0]!='+')
        throw new ConnectionException("Error while connecting: "+l,
          "Error while connection to <b>"+Server+"</b> <a href='serverstuff'>click here to configure your Server...</a>",
          null);
      SendCommand("USER "+Login);
      l = ReceiveLine();
      if (l[0]!='+')
        throw new ConnectionException("Error while login: "+l);
      SendCommand("PASS "+Password);
      l =ReceiveLine();
      if (l == null || l[0]!='+')
        throw new ConnectionException("Error while login: "+l);
    }

		public override void Disconnect()
		{
			this.SendCommand("QUIT");
			base.Disconnect();
		}

		public string RetrieveMessageHeader(int number)
    {
      try
      {
        System.Diagnostics.Trace.WriteLine("Start retrieve TOP message " + number);
        // TOP n 1 returns the headers plus one body line. The cut at the first blank line keeps
        // only the headers.
        SendCommand("TOP " + number + " 1");
        string l = ReceiveLine();
        if (l[0]!='+')
          throw new ConnectionException("Error in TOP: "+l);
        string message = ReceiveLinesUpTo(".", null);
        if (message.IndexOf("\r\n\r\n") > 0) message = message.Substring(0, message.IndexOf("\r\n\r\n"));
        return message;
      }
      catch (SocketException sce)
      {
        if (RetryConnect())
          return RetrieveMessageHeader(number);
        else throw sce;
      }
    }

    public int[] GetAllMessageSize()
    {
      try
      {
        // The array is sized from STAT, and LIST line "3 1200" stores 1200 at position 2, so
        // position i holds the size of message i+1.
        int[] messages = new int[this.MessageCount];
        this.SendCommand("LIST");
        string l = ReceiveLine();
        if (l[0] != '+')
          throw new ConnectionException("Error while retrieving message ID: " + l);
        else
        {
          int i = 0;
          l = this.ReceiveLine();
          while (l != ".")
          {
            messages[i] = int.Parse(l.Split(' ')[1]);
            i++;
            l = this.ReceiveLine();
          }

          return messages;
        }
      }
      catch (SocketException sce)
      {
        if (RetryConnect())
          return GetAllMessageSize();
        else throw sce;
      }
    }

    string[] _messageidcache = null;
    public string[] RetrieveAllMessageID()
    {
      try
      {
        string[] messages = new string[this.MessageCount];
        this.SendCommand("UIDL");
        string l = ReceiveLine();
        if (l[0] != '+')
          throw new ConnectionException("Error while retrieving message ID: " + l);
        else
        {
          int i = 0;
          l = this.ReceiveLine();
          while (l != ".")
          {
            // The UIDL line "3 abc" stores "abc" at position 2. The array is cached for
            // GetIndexFromUIDL.
            messages[i] = l.Split(' ')[1];
            i++;
            l = this.ReceiveLine();
          }

          _messageidcache = messages;
          return messages;
        }
      }
      catch (SocketException sce)
      {
        if (RetryConnect())
          return RetrieveAllMessageID();
        else throw sce;
      }
    }

    public int GetIndexFromUIDL(string uidl)
    {
      try
      {
        if (_messageidcache == null)
          RetrieveAllMessageID();
        for (int i = 0; i < _messageidcache.Length; i++)
        {
          // Indexes are 1-based, so with a cache of ["a","b"], "b" gives 2. An id that isn't found
          // gives -1.
          if (_messageidcache[i] == uidl) return i + 1;
        }
        return -1;
      }
      catch (SocketException sce)
      {
        if (RetryConnect()) return GetIndexFromUIDL(uidl);
        else throw sce;
      }
    }
		public string RetrieveMessageID(int number)
		{
			this.SendCommand("UIDL "+number);
			string l = ReceiveLine();
			if (l[0]!='+')
				throw new ConnectionException("Error in UIDL: "+l);
			string[] l2 = l.Split(' ');
			// The single-message reply "+OK 3 abc" has the id in the third field.
			return l2[2];
		}

    /// <summary>
    /// Remove a message from server.
    /// Don't forget to disconnect to effect !
    /// </summary>
    public void RemoveMessageFromServer(string uidl)
    {
      int index = GetIndexFromUIDL(uidl);
      // A -1 from GetIndexFromUIDL reaches the throw branch instead of sending DELE.
      if (index >= 0)
        this.RemoveMessageFromServer(index);
      else
        throw new ConnectionException(uidl + " doesn't seem to exist on server? already deleted?");
    }

    public void RemoveMessageFromServer(int index)
    {
      this.SendCommand("DELE " + index);
      string l = ReceiveLine();
      if (l[0] != '+')
        throw new ConnectionException("Can't delete message " + index + " : " + l);        	
    }

    public int GetMessageSize(int number)
    {
      try
      {
        this.SendCommand("LIST " + number);
        string l = ReceiveLine();
        if (l[0] == '+')
        {
          string[] l2 = l.Split(' ');
          // For "+OK 3 1200" the size is the third field. A "-" reply or any exception gives -1.
          return int.Parse(l2[2]);
        }
        else return -1;
      }
      catch { return -1; }			
    }

    
		public string RetrieveMessage(int number, IProgressNotification notification)
		{
      try
      {
        Trace.WriteLine("Start retrieve message " + number);
        SendCommand("RETR " + number);
        string previousStatusText = string.Empty;
        if (notification != null)
          previousStatusText = notification.StatusText;

        DateTime start = DateTime.Now;

        string l = ReceiveLine();
        if (l[0] != '+')
          throw new ConnectionException("Error in RETR: " + l);
        if (notification != null)
          notification.CurrentValue += l.Length + 2;
        string result = this.ReceiveLinesUpTo(".", notification);
        if (notification != null)
          notification.StatusText = previousStatusText;         
        DateTime end = DateTime.Now;
        // The +1 keeps the division from being by zero. With 50000 characters in 100 ms, the trace
        // shows 500.
        int ms = (int)(end.TimeOfDay.TotalMilliseconds - start.TimeOfDay.TotalMilliseconds) + 1;
        Trace.WriteLine("Message retrieved: " + number + " size: " + result.Length + " speed: " + result.Length / ms + "Kb/sec");
        return result;
      }
      catch (SocketException sce)
      {
        if (RetryConnect())
          return RetrieveMessage(number, notification);
        else throw sce;
      }
		}
	}
}
