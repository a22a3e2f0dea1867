using System;
using System.Text;
using System.Text.RegularExpressions;

namespace MyOE.Net.Helper
{
  /// <summary>
  /// IMAP mailbox names in modified UTF-7 (RFC 3501 5.1.3): printable ASCII stands for itself,
  /// "&amp;" becomes "&amp;-", any other run becomes "&amp;", its UTF-16BE in base64 with "," for
  /// "/" and no padding, then "-". "Envoyés" is "Envoy&amp;AOk-s".
  /// </summary>
  public static class EncodingHelper
  {
    public static string Encode_UTF7(string s)
    {
      return Regex.Replace(s, "&|[^\x20-\x7e]+", m => "&" + (m.Value == "&" ? "" :
        Convert.ToBase64String(Encoding.BigEndianUnicode.GetBytes(m.Value)).TrimEnd('=').Replace('/', ',')) + "-");
    }

    public static string Decode_UTF7(string s)
    {
      return Regex.Replace(s, "&([^-]*)-", m =>
      {
        string b = m.Groups[1].Value.Replace(',', '/');
        return b == "" ? "&" : Encoding.BigEndianUnicode.GetString(Convert.FromBase64String(b.PadRight((b.Length + 3) / 4 * 4, '=')));
      });
    }
  }
}
