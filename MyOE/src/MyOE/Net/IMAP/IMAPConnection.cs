/*
 * Runs an IMAP session over the base Connection. Connect reads the greeting, sends CAPABILITY,
 * records the advertised auth mechanisms and, when a login is set and PLAIN is offered, logs in
 * with LOGIN. Every command goes through SendCommand, which stamps a new tag and stores it in
 * LastTag. Each reader then calls ReceiveLine until a line starting with that tag arrives.
 * Selecting a folder parses its counts, and RetrieveAllMessageInfo turns each FETCH line into an
 * ImapMessageInfo. RetrieveFullMessage later splits that object's FullUid (uid@folder) to reselect
 * the folder and fetch the whole message.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text.RegularExpressions;
using System.Net.Sockets;
using MyOE.Utils;
using MyOE.Net.Helper;
namespace MyOE.Net.IMAP
{  
  public class IMAPConnection : Connection
  {
    /// <summary>
    /// Set true only at the end of a successful Connect, and reset by Disconnect or by a failed
    /// auth-mode check.
    /// </summary>
    bool m_Connected = false;
    /// <summary>
    /// Only AuthPlain sets this true, so GetFolders refuses to run unless a LOGIN has succeeded.
    /// </summary>
    bool m_Authenticated = false;

    /// <summary>
    /// Filled by ParseServiceExtensions from the "* CAPABILITY" lines; Connect looks in it for
    /// "PLAIN" before logging in.
    /// </summary>
    ArrayList imapAuths = new ArrayList();
    public IMAPConnection() {}

    string _selectedFolder = null;
    public string SelectedFolder
    {
      get
      {
        return _selectedFolder;
      }
      set
      {
        // The folder name is sent in IMAP modified UTF-7 inside double quotes.
        SendCommand("SELECT \"" + EncodingHelper.Encode_UTF7(value) + "\"");
        // Untagged lines are read until the line carrying this SELECT's tag, so the stream is left
        // ready for the next command.
        for (string l = ReceiveLine(); !l.StartsWith(LastTag); l = ReceiveLine())
        {
          if (l.Contains("EXIST"))
            _currentFolderCount = int.Parse(l.Substring(2, l.IndexOf("EXIST") - 2));
          if (l.Contains("RECENT"))
            _currentFolderRecentCount = int.Parse( l.Substring(2, l.IndexOf("RECENT") - 2));
          if (l.Contains("UNSEEN"))
          {
            // For "* OK [UNSEEN 12] ...", adding 7 skips "UNSEEN " and the end is the first "]",
            // so "12" is parsed.
            int start = l.IndexOf("UNSEEN") + 7;
            int end = l.IndexOf("]");
            _currentFolderUnseen = int.Parse( l.Substring(start, end - start));
          }
          if (l.Contains("UIDVALIDITY"))
          {
            // Adding 12 skips "UIDVALIDITY " in the same way, reading the number up to the first
            // "]".
            int start = l.IndexOf("UIDVALIDITY") + 12;
            int end = l.IndexOf("]");
            _currentFolderUidValidaty = int.Parse(l.Substring(start, end - start));
          }
        }
        // The name is stored only after the responses are read, so the count getters and
        // RetrieveAllMessageInfo see the new folder.
        _selectedFolder = value;
      }
    }
    public List<ImapMessageInfo> RetrieveAllMessageInfo()
    {
      // The server returns one untagged FETCH line per message, and each line is parsed against
      // the currently selected folder.
      SendCommand("UID FETCH 1:* (FLAGS RFC822.SIZE)");
      string l = ReceiveLine();
      List<ImapMessageInfo> messages = new List<ImapMessageInfo>();
      for (; !l.StartsWith(LastTag); l = ReceiveLine())
      { 
        ImapMessageInfo info = new ImapMessageInfo(l, SelectedFolder);
        messages.Add(info);
      }
      return messages;
    }

    /// <summary>
    /// All four stay -1 until a SELECT reply supplies them.
    /// </summary>
    int _currentFolderCount = -1;
    int _currentFolderRecentCount = -1;
    int _currentFolderUnseen = -1;
    int _currentFolderUidValidaty = -1;
    public int SelectedFolderCount
    {
      get
      {
        // Both count getters throw while no folder is selected, so SelectedFolder must be set
        // first.
        if (_selectedFolder == null || _selectedFolder == string.Empty)
          throw new ConnectionException("Trying to get folder count before selecting one");
        return _currentFolderCount;
      }
    }
    public int SelectedFolderRecentCount
    {
      get 
      {
        if (_selectedFolder == null || _selectedFolder == string.Empty)
          throw new ConnectionException("Trying to get folder count before selecting one");
        return _currentFolderRecentCount;
      }
    }
    public override void Connect()
    {
      if (!m_Connected)
      {
        base.Connect();
        string l;
        // The greeting line is kept so that it can be put into the exception when CAPABILITY
        // fails.
        l = ReceiveLine();
        SendCommand("CAPABILITY");
        if (ParseServiceExtensions())
        {
          if (Login != null && Login != "")
          {
            // AuthPlain actually sends a LOGIN command; it runs only when the server advertised
            // AUTH=PLAIN. Otherwise the exception lists every mechanism the server offered.
            if (imapAuths.Contains("PLAIN"))
              AuthPlain();
            else
            {
              string modes = string.Empty;
              foreach (string s in imapAuths)
                modes += " " + s;
              m_Connected = false;
              throw new ConnectionException("Unsupported Auth mode:" + modes);
            }
          }
        }
        else
        {
          m_Connected = false;
          throw new ConnectionException("Error from IMAP server:" + l);
        }
        m_Connected = true;
      }
    }

    int commandid = 0;
    public override void SendCommand(string sCommand)
    {
      // The third command gets the tag "A3 ". The trailing space keeps "A1 " from matching a reply
      // tagged "A10".
      commandid++;
      LastTag = "A" + commandid.ToString() + " ";
      base.SendCommand(LastTag + sCommand);
    }
    string _lastTag = null;
    public string LastTag
    {
      get 
      {
        return _lastTag;
      }
      set 
      {
        _lastTag = value;
      }
    }
    public override void Disconnect()
    {
      // Errors from LOGOUT are swallowed, so the socket is still closed and both flags are reset
      // even when the link is already dead.
      try
      {
        SendCommand("LOGOUT");
        ReceiveLine();
      }
      catch (Exception)
      {
      }
      base.Disconnect();
      m_Connected = false;
      m_Authenticated = false;
    }

    /// <summary>
    /// Return a list of folders.
    /// </summary>
    public string[] GetFolders()
    {
      if (!m_Connected)
        throw new Exception("You must connect first!");
      if (!m_Authenticated)
        throw new Exception("You must authenticate first!");

      ArrayList folders = new ArrayList();

      // LIST "" "*" asks for every mailbox. Untagged lines start with "*", and the first line that
      // doesn't is the tagged result.
      SendCommand("LIST \"\" \"*\"");
      string l = ReceiveLine();
      while (l.StartsWith("*"))
      {
        if (l.ToLower().IndexOf("\\noselect") == -1)
        {
          // For `* LIST (\HasNoChildren) "/" "INBOX"`, cutting after ")" and then after the first
          // space leaves `"INBOX"`. The quoted branch strips one character at each end, giving
          // INBOX.
          l = l.Substring(l.IndexOf(")") + 1).Trim();
          l = l.Substring(l.IndexOf(" ")).Trim();
          if (l.IndexOf("\"") > -1)
            folders.Add(EncodingHelper.Decode_UTF7(l.Substring(l.IndexOf("\"") + 1, l.Length - l.IndexOf("\"") - 2)));
          else
            folders.Add(EncodingHelper.Decode_UTF7(l.Trim()));
        }
        l = ReceiveLine();
      }
      // The tagged line "A5 OK LIST completed" becomes "OK LIST completed" once the tag is cut
      // off.
      l = l.Substring(l.IndexOf(" ")).Trim();
      if (!l.ToUpper().StartsWith("OK"))
        throw new Exception("Server returned:" + l);
      
      string[] result = new string[folders.Count];
      folders.CopyTo(result);
      return result;
    }

    bool ParseServiceExtensions()
    {
      bool result = true;
      string l = ReceiveLine();
      // Lines are read until the tagged OK or BAD for CAPABILITY.
      while (!(l.StartsWith(LastTag + "OK") || l.StartsWith(LastTag + "BAD")))
      {
        if (l.StartsWith("* CAPABILITY "))
        {
          // Only one of DIGEST-MD5 or CRAM-MD5 is recorded per line, with DIGEST-MD5 taking
          // precedence; PLAIN is checked on its own.
          if (l.Contains("AUTH=DIGEST-MD5"))
            imapAuths.Add("DIGEST-MD5");
          else if (l.Contains("AUTH=CRAM-MD5"))
            imapAuths.Add("CRAM-MD5");
          if (l.Contains("AUTH=PLAIN"))
            imapAuths.Add("PLAIN");
        }
        l = ReceiveLine();
      }
      // True only for the tagged OK. A BAD makes Connect throw with the greeting text.
      result = l.StartsWith(LastTag + "OK");
      return result;
    }

    void AuthDigestMd5()
    {
      m_Authenticated = false;
    }

    void AuthCramMd5()
    {
      m_Authenticated = false;
    }

    void AuthPlain()
    {
      // Login and password are sent as quoted strings on the LOGIN line. After any untagged lines
      // (dovecot's * CAPABILITY), the reply line must be the tagged OK.
      SendCommand("LOGIN " + Quote(Login) + " " + Quote(Password));
      string l = ReceiveLine();
      while (l.StartsWith("* ")) l = ReceiveLine();
      if (!l.StartsWith(LastTag + "OK"))
      {
        m_Authenticated = false;
        throw new ConnectionException("PLAIN authentication failed");
      }
      m_Authenticated = true;
    }

    /// <summary>
    /// An IMAP quoted string: a backslash or a double quote is escaped with a backslash.
    /// </summary>
    static string Quote(string s)
    {
      // Backslashes are doubled before quotes are escaped, so the added escapes are not doubled
      // again. For example, a"b\c becomes "a\"b\\c".
      return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
    }


    /// <summary>
    /// Retrieve the header of a given message.
    /// </summary>
    public string RetrieveMessageHeader(ImapMessageInfo info)
    {
      // The first ReceiveLine consumes the "* n FETCH (... {size}" line. The header is then
      // collected with ")" as the end marker, and the last ReceiveLine takes the tagged
      // completion.
      SendCommand("UID FETCH " + info.Uid + " BODY[HEADER]");
      ReceiveLine();
      string result = ReceiveLinesUpTo(")", null);
      ReceiveLine();
      return result;
    }

    public string RetrieveFullMessage(string fulluid, IProgressNotification notification)
    {
      // "35@INBOX" splits at the first "@" into uid "35" and folder "INBOX", so a folder name that
      // itself contains "@" still comes through whole.
      string uid = fulluid.Substring(0, fulluid.IndexOf("@"));
      string folder = fulluid.Substring(uid.Length + 1);
      // SELECT is sent only when the message lives in a different folder from the one already
      // selected.
      if (SelectedFolder != folder)
        SelectedFolder = folder;

      SendCommand("UID FETCH " + uid + " BODY[]");
      string l = ReceiveLine();

      //* 28 FETCH (UID 35b BODY[] {3883}[CRLF]
      int start = l.IndexOf("{") + 1;
      // The literal size between the braces ({3883} gives 3883) becomes the progress maximum.
      // notification is used without a null check here, so callers must pass one.
      int length = int.Parse(l.Substring(start, l.IndexOf("}") - start));

      notification.Maximum = length;
      string result = ReceiveLinesUpTo(")", notification);
      l = ReceiveLine(); // Empty line
      return result;
    }

    public class ImapMessageInfo
    {
      string _uid;
      string _mailbox;
      bool _seen;
      int _size;
      private string Extract(string str, string tag)
      {
        int start = str.IndexOf(tag);
        if (start == -1)
          return null;
        else
          return tag;
      }

      public String MailBox
      {
        get
        {
          return _mailbox;
        }
        set
        {
          _mailbox = value;
        }
      }

      public string FullUid
      {
        get
        {
          return Uid + "@" + MailBox;
        }
      } 

      public ImapMessageInfo(string info, string mailbox)
      {
        // For "* 1 FETCH (UID 35 FLAGS (\Seen) RFC822.SIZE 3883)", everything up to "FETCH (" is
        // dropped and the trailing ")" is trimmed.
        info = info.Substring(info.IndexOf("FETCH (") + "FETCH (".Length);
        info = info.Trim(')');
        const string FetchRegexString = "\\s\\((.*)\\)\\s|\\s";
        // The pattern splits on single spaces, but a parenthesised group surrounded by spaces is
        // kept as its captured contents. The example becomes UID, 35, FLAGS, \Seen, RFC822.SIZE,
        // 3883.
        string[] tokenList = Regex.Split(info, FetchRegexString);
        for (int i = 0; i < tokenList.Length; i++)
        {
          if (tokenList[i] == "FLAGS")
          {
            // The pre-increment consumes the value token, so the loop resumes on the next keyword.
            // An empty flag list "()" yields an empty token and Seen stays false.
            if (tokenList[++i].IndexOf("\\Seen") >= 0)
              Seen = true;
            else
              Seen = false;
          }
          if (tokenList[i] == "RFC822.SIZE")
            Size = int.Parse(tokenList[++i]);
          if (tokenList[i] == "UID")
            Uid = tokenList[++i];
        }
        MailBox = mailbox;
      }
      public string Uid
      {
        get
        {
          return _uid;
        }
        set
        {
          _uid = value;
        }
      }
      public bool Seen
      {
        get
        {
          return _seen;
        }
        set
        {
          _seen = value;
        }
      }
      public int Size
      {
        get
        {
          return _size;
        }
        set
        {
          _size = value;
        }
      }
    }
  }
}
