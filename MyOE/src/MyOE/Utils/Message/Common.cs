using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace MyOE.Utils.Message
{
    /// <summary>
    /// Base of a parsed message or MIME part: the header table (names in lower case), the content
    /// and the child parts, with the RFC 2045/2047 encoders and decoders.
    /// </summary>
    public abstract class Common
    {
        protected Hashtable _data = new Hashtable();
        protected System.Text.Encoding _defaultEncoding = System.Text.Encoding.Default;
        protected System.Text.Encoding _encoding;
        TextStream _header, _content;

        public string this[string name]
        {
            get { return _data[name.ToLower()] as string ?? ""; }
            set { _data[name.ToLower()] = value; }
        }

        public TextStream Header
        {
            get { _header?.Reset(); return _header; }
        }

        public TextStream Content
        {
            get { _content?.Reset(); return _content; }
            set { _content = value; }
        }

        public string ContentType
        {
            get { return _data["content-type"] as string; }
            set { _data["content-type"] = value; }
        }

        public string ContentTransferEncoding
        {
            get { return this["content-transfer-encoding"].Trim().ToLower(); }
            set { this["content-transfer-encoding"] = value; }
        }

        public string ContentDisposition
        {
            get { return this["content-disposition"]; }
            set { this["content-disposition"] = value; }
        }

        /// <summary>The delimiter line of the parts: "--" and the boundary, or "".</summary>
        public string MimeBoundary { get; protected set; } = "";

        public List<MimeEntry> MimeEntries { get; set; }

        public System.Text.Encoding Charset
        {
            get
            {
                if (_encoding != null) return _encoding;
                Match m = Regex.Match(ContentType ?? "", "charset=\"?([^\";\\s]+)", RegexOptions.IgnoreCase);
                try
                {
                    if (m.Success) return System.Text.Encoding.GetEncoding(m.Groups[1].Value);
                }
                catch (ArgumentException) { }
                return _defaultEncoding;
            }
        }

        public bool IsMime()
        {
            return this["mime-version"] != "";
        }

        public List<MimeEntry> AllMimeEntries
        {
            get
            {
                List<MimeEntry> all = new List<MimeEntry>();
                if (MimeEntries != null)
                    foreach (MimeEntry m in MimeEntries)
                    {
                        all.Add(m);
                        all.AddRange(m.AllMimeEntries);
                    }
                return all;
            }
        }

        /// <summary>Parts at any depth that carry a file name or a Content-ID.</summary>
        public List<IAttachment> Attachments
        {
            get { return new List<IAttachment>(AllMimeEntries.FindAll(m => !string.IsNullOrEmpty(m.FileName) || m.ContentID != "")); }
        }

        public string PGPSignature
        {
            get
            {
                MimeEntry m = AllMimeEntries.Find(e => e.ContentType != null && e.ContentType.IndexOf("pgp-signature") >= 0);
                return m == null ? null : m.Content.ReadToEnd();
            }
        }

        /// <summary>
        /// Reads the header lines; folded lines are joined and encoded words decoded.
        /// </summary>
        public void ParseHeader(TextStream header)
        {
            _header = header;
            _data["header_size"] = header.Length.ToString();
            string line, name = null;
            while ((line = header.ReadLine()) != null)
            {
                int i = line.IndexOf(':');
                if (name != null && (line.StartsWith(" ") || line.StartsWith("\t")))
                    _data[name] += line;
                else if (i > 0)
                    _data[name = line.Substring(0, i).Trim().ToLower()] = line.Substring(i + 1).Trim();
            }
            foreach (string key in new ArrayList(_data.Keys))
                _data[key] = Regex.Replace(Regex.Replace((string)_data[key], @"\?=\s+=\?", "?==?"), @"=\?([^?]+)\?([QqBb])\?([^?]*)\?=", DecodeWord);
            Match b = Regex.Match(ContentType ?? "", "boundary=\"?([^\";]+)", RegexOptions.IgnoreCase);
            if (b.Success) MimeBoundary = "--" + b.Groups[1].Value.Trim();
        }

        static string DecodeWord(Match m)
        {
            System.Text.Encoding enc;
            try
            {
                enc = System.Text.Encoding.GetEncoding(m.Groups[1].Value);
            }
            catch (ArgumentException)
            {
                return m.Value;
            }
            if (m.Groups[2].Value.ToUpper() == "B")
                return enc.GetString(Convert.FromBase64String(m.Groups[3].Value));
            return QDecode(enc, m.Groups[3].Value.Replace('_', ' '));
        }

        /// <summary>
        /// Splits a body on MimeBoundary into MimeEntries (the text before the first part becomes
        /// Content); without a boundary the whole body is the Content. A body that starts with the
        /// blank line ending its header has that line dropped.
        /// </summary>
        public void ParseMime(TextStream body)
        {
            string s = body.ToString(), b = "\r\n" + MimeBoundary;
            int min = body.MinimumPosition, off = s.StartsWith("\r\n\r\n") ? 4 : 0;
            if (MimeBoundary == "")
            {
                Content = body.Extract(min + off, s.Length - off);
                return;
            }
            if (MimeEntries == null) MimeEntries = new List<MimeEntry>();
            int i = s.StartsWith(MimeBoundary) ? -2 : s.IndexOf(b);
            Content = body.Extract(min, i == -1 ? s.Length : Math.Max(i, 0));
            while (i != -1 && !s.Substring(i + b.Length).StartsWith("--"))
            {
                int start = s.IndexOf('\n', i + b.Length) - 1;
                if (start < 0) break;
                i = s.IndexOf(b, start);
                // A part starts with the line end of its delimiter, so a part without header
                // lines still has the blank line before its body.
                MimeEntries.Add(new MimeEntry(body.Extract(min + start, (i == -1 ? s.Length : i) - start), _defaultEncoding));
            }
        }

        /// <summary>
        /// Quoted-printable decoding: soft line breaks are dropped, =XX gives the byte XX and
        /// other characters stand for their own byte; the bytes are read with enc.
        /// </summary>
        public static string QDecode(System.Text.Encoding enc, string str)
        {
            MemoryStream ms = new MemoryStream();
            str = Regex.Replace(str, "=\r?\n", "");
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == '=' && i + 2 < str.Length && Uri.IsHexDigit(str[i + 1]) && Uri.IsHexDigit(str[i + 2]))
                {
                    ms.WriteByte(Convert.ToByte(str.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else if (str[i] < 256)
                    ms.WriteByte((byte)str[i]);
                else
                {
                    byte[] c = enc.GetBytes(str[i].ToString());
                    ms.Write(c, 0, c.Length);
                }
            }
            return enc.GetString(ms.ToArray());
        }

        /// <summary>
        /// Quoted-printable text of the bytes EncodeAuto gives, in lines of at most 76 characters.
        /// </summary>
        public static string QEncode(string str)
        {
            System.Text.Encoding enc;
            byte[] b = EncodeAuto(str, out enc);
            StringBuilder sb = new StringBuilder();
            int col = 0;
            for (int i = 0; i < b.Length; i++)
            {
                if (b[i] == '\r' && i + 1 < b.Length && b[i + 1] == '\n')
                {
                    sb.Append("\r\n");
                    col = 0;
                    i++;
                    continue;
                }
                bool plain = b[i] > 32 && b[i] < 127 && b[i] != '=' || b[i] == ' ' && i + 1 < b.Length && b[i + 1] != '\r';
                string c = plain ? ((char)b[i]).ToString() : "=" + b[i].ToString("X2");
                if (col + c.Length > 75)
                {
                    sb.Append("=\r\n");
                    col = 0;
                }
                sb.Append(c);
                col += c.Length;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Header text: printable ASCII stays as it is (in quotes when quote is set); anything
        /// else becomes base64 encoded words in enc (EncodeAuto's choice when null), the first
        /// line at most first characters, the folded ones at most max.
        /// </summary>
        public static string CEncode(string str, System.Text.Encoding enc, int first, int max, bool quote = true)
        {
            if (Regex.IsMatch(str, "^[ -~]*$")) return quote ? "\"" + str + "\"" : str;
            System.Text.Encoding auto;
            EncodeAuto(str, out auto);
            enc = enc ?? auto;
            string pre = "=?" + enc.HeaderName + "?B?", res = "", part = "";
            foreach (char c in str)
            {
                if (part.Length > 0 && (pre + Convert.ToBase64String(enc.GetBytes(part + c)) + "?=").Length > first)
                {
                    res += pre + Convert.ToBase64String(enc.GetBytes(part)) + "?=\r\n\t";
                    part = "";
                    first = max - 1;
                }
                part += c;
            }
            return res + pre + Convert.ToBase64String(enc.GetBytes(part)) + "?=";
        }

        /// <summary>The bytes of str in iso-8859-15 when it holds them all, else in UTF-8.</summary>
        public static byte[] EncodeAuto(string str, out System.Text.Encoding enc)
        {
            enc = System.Text.Encoding.GetEncoding("iso-8859-15");
            byte[] b = enc.GetBytes(str);
            if (enc.GetString(b) != str)
            {
                enc = System.Text.Encoding.UTF8;
                b = enc.GetBytes(str);
            }
            return b;
        }
    }
}
