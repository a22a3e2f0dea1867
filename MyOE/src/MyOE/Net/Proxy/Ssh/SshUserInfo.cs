namespace MyOE.Net.Proxy.Ssh
{
  /// <summary>
  /// Answers the SSH session for the proxy server: its stored password, and yes to its host key.
  /// </summary>
  public class SshUserInfo : Tamir.SharpSsh.jsch.UserInfo
  {
    string _password;

    public SshUserInfo(string user, string password)
    {
      _password = password;
    }

    public string getPassword()
    {
      return _password;
    }

    public bool promptYesNo(string message)
    {
      return true;
    }
  }
}
