namespace MyOE.Net.FTP
{
  /// <summary>
  /// A bare connection that speaks no protocol: the data channel of a passive FTP transfer, and
  /// the reachability check of ServerHelper.TryPing.
  /// </summary>
  public class FtpPassiveConnection : Connection
  {
  }
}
