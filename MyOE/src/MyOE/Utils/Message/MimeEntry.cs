/*
 * Represents one MIME part, either parsed from text or built from a file, buffer, string or URL,
 * and it can hold nested parts in MimeEntries. Raw data enters through the Attachment setter,
 * which stores it base64-encoded in Content and sets a generic type, so the factory methods set
 * ContentType and ContentDisposition after it. On output, FileName derives a display name from the
 * headers, and Attachment decodes Content according to its transfer encoding. GetMessageText finds
 * text in this part or its children, and GetMimeEntryText serializes the part and, recursively,
 * its children under their own boundary.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI;
using Microsoft.Win32;
using anmar.SharpMimeTools;

namespace MyOE.Utils.Message
{
	public class MimeEntry : Common, IMimeEntry, ICommon, IAttachment
	{
        /// <summary>
        /// Returns true for every entry.
        /// </summary>
        public bool IsTemporary
        {
            get
            {
                return true;
            }
        }

        public string FullFilename
        {
            set
            {
                _fullFileName = value;
            }
            get
            {
                return _fullFileName;
            }
        }
        private string _fullFileName = "";
        public int AttachmentLength
        {
            get
            {
                return Attachment.Length;
            }
        }
        /// <summary>
        /// Computed once and cached: the temp directory plus FileName. While that path exists, a
        /// counter is inserted before the extension, and each try is built from the first name, so
        /// after "a.txt" the next tries are "a(2).txt", then "a(3).txt". FromFile sets the cache to
        /// the source path, so no temp name is made for those entries.
        /// </summary>
        private string _localFileName;
        public string LocalFileName
        {
            get
            {
                if (_localFileName != null)
                {
                    return _localFileName;
                }
                _localFileName = Path.GetTempPath() + Path.GetFileName(FileName);
                int i = 2;
                FileInfo fi = new FileInfo(_localFileName);
                while (File.Exists(_localFileName))
                {
                    _localFileName = fi.FullName.Substring(0,fi.FullName.Length-fi.Extension.Length) + "(" + i.ToString() + ")" + fi.Extension;
                    i++;
                }
                return _localFileName;
            }
        }
        /// <summary>
        /// Quoted-printable-decodes the raw name, then replaces every character that is not a
        /// letter, digit, punctuation, separator, symbol or whitespace with a space. Replace swaps
        /// all copies of that character at once. A "winmail.dat" part that has child entries
        /// returns null, so it is not listed as a file itself.
        /// </summary>
        public string FileName
        {
            get{
                string fn = Common.QDecode(Encoding.Default,_FileName);
                for (int i = 0; i < fn.Length; i++)
                {
                    if (!char.IsLetterOrDigit(fn[i]) && !char.IsPunctuation(fn[i]) && !char.IsSeparator(fn[i]) && !char.IsSymbol(fn[i]) && !char.IsWhiteSpace(fn[i]))
                    {
                        fn = fn.Replace(fn[i], ' ');
                    }
                }
                if (fn == "winmail.dat")
                {
                    if (MimeEntries != null && MimeEntries.Count > 0)
                    {
                        return null;
                    }
                }
                return fn;
            }
        }

        string _filename = null;
        /// <summary>
        /// Precedence runs as follows: delivery-status and rfc822 types get fixed names, then a
        /// filename= parameter in Content-Disposition, then a name= parameter in Content-Type. The
        /// regexes capture up to a quote or CR, so filename="a b.pdf" gives a b.pdf. Results are
        /// cached in _filename, except the two empty returns in the Content-Type branch, which are
        /// recomputed on each read.
        /// </summary>
        private string _FileName
        {
            get
            {
                if (_filename != null)
                {
                    return _filename;
                }
                if (this.ContentType != null)
                {
                    if (this.ContentType.IndexOf("message/delivery-status") >= 0)
                    {
                        _filename = "DeliveryStatus.txt";
                        return _filename;
                    }
                    if (this.ContentType.IndexOf("message/rfc822") >= 0)
                    {
                        _filename = "Attached message";
                        return _filename;
                    }
                }
                if (this.ContentDisposition != null && ContentDisposition.IndexOf("filename") !=-1)
                {
                    Regex re = new Regex("filename=[\\\"]?([^\\r\\\"]+)");
                    Match ma = re.Match(this.ContentDisposition);
                    if (ma.Success)
                    {
                        _filename = ma.Groups[1].ToString();
                        return _filename;
                    }
                    else
                    {
                        // This branch is reached when Content-Disposition mentions filename but
                        // not as "filename=", for example "filename*=". A part with a content ID
                        // is then named as inline image content; otherwise it is named as an
                        // inline message or left empty.
                        if (ContentID != "")
                        {
                            _filename = "Attached Inline Content.jpg";
                            return _filename;
                        }
                        if (ContentType != null && ContentType.ToLower(CultureInfo.InvariantCulture).IndexOf("message/rfc822") >= 0)
                        {
                            _filename = "Attached Inline Message.txt";
                            return _filename;
                        }
                        _filename = string.Empty;
                        return _filename;
                    }
                }
                else
                {
                    if (ContentType == null) return string.Empty;
                    Regex re = new Regex("name=[\\\"]?([^\\r\\\"]+)");
                    Match ma = re.Match(this.ContentType);
                    if (ma.Success)
                    {
                        _filename = ma.Groups[1].ToString();
                        return _filename;
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Angle brackets are trimmed from both ends on read. The setter stores the value as given,
        /// and GetMimeEntryText adds the brackets back.
        /// </summary>
        public string ContentID
        {
            get
            {
                return this["content-id"].Trim(new char[] { '<', '>' });
            }
            set
            {
                this["content-id"] = value;
            }
        }
        /// <summary>
        /// Returns null when the part has neither a file name nor a content ID, or when decoding
        /// throws, and empty Content gives an empty array. For quoted-printable, soft line breaks
        /// ("=" at a line end) are removed before QDecode.
        /// </summary>
        public byte[] Attachment
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(FileName) && string.IsNullOrEmpty(ContentID))
                    {
                        return null;
                    }
                    if (this.Content.Length == 0)
                    {
                        return new byte[0];
                    }
                    if (ContentTransferEncoding == "base64")
                    {
                        return Convert.FromBase64String(this.Content.ReadToEnd());
                    }
                    else if (ContentTransferEncoding == "quoted-printable")
                    {
                        string str = this.Content.ReadToEnd().Replace("=\r\n","");
                        return Util.ByteFromString(Common.QDecode(Encoding.Default, str));
                    }
                    return Util.ByteFromString(this.Content.ReadToEnd());
                }
                catch
                {
                    return null;
                }
            }
            // Always stores base64 and overwrites ContentType with application/octet-stream, so
            // callers must set ContentType afterwards, as the factories do.
            set
            {
                this.ContentTransferEncoding = "base64";
                this.ContentType = "application/octet-stream";
                string str = Convert.ToBase64String(value);
                this.Content = new TextStream(ref str);
            }
        }

        private MimeEntry()
		{
		}

        /// <summary>
        /// Splits at the first blank line and parses the second piece as MIME, so the text must
        /// contain "\r\n\r\n". For a "winmail.dat" part, the decoded bytes are parsed with
        /// SharpTnefMessage, and each contained attachment with a non-null ContentType becomes a
        /// child. If any child was found, the disposition, content ID and type of this part are
        /// cleared.
        /// </summary>
        public MimeEntry(TextStream reader, Encoding enc)
        {
            TextStream[] arr = reader.SplitFirst("\r\n\r\n");
            ParseHeader(arr[0]);
            ParseMime(arr[1]);
            if (FileName == "winmail.dat")
            {
                SharpTnefMessage sharpTnef = new SharpTnefMessage(new MemoryStream(Attachment));
                sharpTnef.Parse();
                if (MimeEntries == null) { MimeEntries = new List<MimeEntry>(); }
                foreach (SharpAttachment sa in sharpTnef.Attachments)
                {
                    sa.Stream.Position = 0;
                    MimeEntry me = MimeEntry.FromStream(sa.Name, sa.Stream);
                    if (me.ContentType != null)
                    {
                        MimeEntries.Add(me);
                    }
                }
                if (MimeEntries.Count > 0)
                {
                    ContentDisposition = null;
                    ContentID = null;
                    ContentType = null;
                }
            }
        }

        /// <summary>
        /// Looks up the extension under HKEY_CLASSES_ROOT and returns its "Content Type" value, or
        /// "application/unknown" when the key has none. With no key at all, Mono (detected by the
        /// Mono.Runtime type) falls back to MimeMapping, and elsewhere the result is null.
        /// </summary>
        public static string GetContentType(string path)
        {
            string result = null;
            string extension = Path.GetExtension(path);
            try
            {
                RegistryKey classesRoot = Registry.ClassesRoot;
                RegistryKey registryKey = classesRoot.OpenSubKey(extension);
                if (registryKey == null)
                {
                    return Type.GetType("Mono.Runtime") == null ? result : System.Web.MimeMapping.GetMimeMapping(path);
                }
                result = registryKey.GetValue("Content Type", "application/unknown").ToString();
                registryKey = null;
                classesRoot = null;
            }
            catch
            {
                throw;
            }
            return result;
        }

        public static MimeEntry FromBuffer(string filename, byte[] data)
        {
            MimeEntry me = new MimeEntry();
            me.Attachment = data;
            me.ContentDisposition = "attachment;\r\n\tfilename=\"" + Path.GetFileName(filename) + "\"";
            me.ContentType = GetContentType(filename);
            return me;
        }

        /// <summary>
        /// Reads fs.Length bytes in one Read call starting at the current position, so callers
        /// rewind the stream first, as Parse and the constructor's attachment loop do.
        /// </summary>
        public static MimeEntry FromStream(string filename, Stream fs)
        {
            MimeEntry me = new MimeEntry();
            byte[] data = new byte[fs.Length]; 
            fs.Read(data, 0, (int)fs.Length);
            me.Attachment = data;
            me.ContentDisposition = "attachment;\r\n\tfilename=\"" + Path.GetFileName(filename) + "\"";
            me.ContentType = GetContentType(filename);
            return me;
        }

        /// <summary>
        /// EncodeAuto picks an encoding and its bytes pass through the Attachment setter. Content
        /// and ContentTransferEncoding are then replaced with the quoted-printable text, so what
        /// remains from that step is ContentEncoding, which HtmlPart and TextPart write as the
        /// charset.
        /// </summary>
        public static MimeEntry FromString(string filename, string content)
        {
            MimeEntry me = new MimeEntry();
            me.FullFilename = filename;
            try
            {
                Encoding enc;
                me.Attachment = Common.EncodeAuto(content, out enc);
                me.ContentEncoding = enc;
                string str = Common.QEncode(content);
                me.Content = new TextStream(ref str);
                me.ContentTransferEncoding = "quoted-printable";
                me.ContentDisposition = "attachment;\r\n\tfilename=\"" + Path.GetFileName(filename) + "\"";
                me.ContentType = GetContentType(filename);
                return me;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike the other factories, this one Q-encodes the file name in Content-Disposition. The
        /// file is opened with FileShare.ReadWrite, so a file another process has open for writing
        /// can still be read.
        /// </summary>
        public static MimeEntry FromFile(string filename)
        {
            MimeEntry me = new MimeEntry();
            me.FullFilename = filename;
            me._localFileName = filename;
            try
            {
                FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                byte[] data = new byte[fs.Length]; 
                fs.Read(data, 0, (int)fs.Length);
                me.Attachment = data;
                me.ContentDisposition = "attachment;\r\n\tfilename=\"" + Common.QEncode(Path.GetFileName(filename)) + "\"";
                me.ContentType = GetContentType(filename);
                fs.Close();
                return me;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Downloads the URL with WebClient, takes the type from the URL's extension, and marks the
        /// part inline rather than attachment.
        /// </summary>
        public static MimeEntry FromImage(string url)
        {
            MimeEntry me = new MimeEntry();
            try
            {
                WebClient wc = new WebClient();
                Stream st = wc.OpenRead(url);
                // A network stream has no Length: it is read to its end.
                byte[] data = MyOE.Net.Proxy.AutoProxy.ReadFully(st, -1, null);
                st.Close();
                me.Attachment = data;
                me.ContentType = GetContentType(url);
                me.FullFilename = url;
                me.ContentDisposition = "inline;\r\n\tfilename=\"" + Path.GetFileName(url) + "\"";
                return me;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Since &amp;&amp; binds tighter than ||, a part with no ContentType is decoded as text
        /// whatever html asks, and text/plain is returned only when html is false. That leaves
        /// ContentType non-null in the text/html test. A part matching neither searches its
        /// children in order and returns the first non-null result.
        /// </summary>
        public string GetMessageText(bool html)
        {
            Encoding enc = this.Charset;
            string text = this.Content.ReadToEnd();
            if ((this.ContentType == null) || (this.ContentType.ToLower(CultureInfo.InvariantCulture).IndexOf("text/plain") >= 0) && !html)
            {
                if (this.ContentTransferEncoding == "quoted-printable")
                {
                    return Common.QDecode(enc, text);
                }
                if (this.ContentTransferEncoding == "base64")
                {
                    return enc.GetString(Convert.FromBase64String(text));
                }
                return enc.GetString(Util.ByteFromStringZExtend(this.Content.ReadToEnd()));
            }
            if ((this.ContentType.ToLower(CultureInfo.InvariantCulture).IndexOf("text/html") >= 0) && html)
            {
                if (this.ContentTransferEncoding == "quoted-printable")
                {
                    return Common.QDecode(enc, text);
                }
                if (this.ContentTransferEncoding == "base64")
                {
                    return enc.GetString(Convert.FromBase64String(text));
                }
                return enc.GetString(Util.ByteFromStringZExtend(text));
            }
            if (MimeEntries == null) return null;
            foreach (MimeEntry m in MimeEntries)
            {
                string mtext = m.GetMessageText(html);
                if (mtext != null)
                {
                    return mtext;
                }
            }
            return null;
        }

        private string _boundary = null;
        Encoding ContentEncoding;
        /// <summary>
        /// This boundary separates this part's children, and it is created once per entry. It
        /// differs from the boundary passed to GetMimeEntryText, which belongs to the parent.
        /// </summary>
        private string BoundaryString
        {
            get
            {
                if (_boundary == null)
                {
                    _boundary = "-----MimeBoundary" + Guid.NewGuid().ToString().ToUpper();
                }
                return _boundary;
            }
        }

        /// <summary>
        /// Writes this part's delimiter line using the parent's boundary, then its headers, a blank
        /// line, the body and any children. Content-Transfer-Encoding and Content-ID are omitted
        /// when empty, and Content-Disposition is omitted only when it is exactly "".
        /// </summary>
        public string GetMimeEntryText(string boundary)
        {
            StringBuilder sbMe = new StringBuilder();
            sbMe.Append("\r\n--" + boundary + "\r\n");
            if (MimeEntries != null && MimeEntries.Count > 0)
            {
                sbMe.Append("Content-Type: " + this.ContentType + ";\r\n");
                sbMe.Append("\tboundary=\"" + BoundaryString + "\"\r\n");
            }
            else
            {
                sbMe.Append("Content-Type: " + this.ContentType + "\r\n");
            }
            if (!string.IsNullOrEmpty(this.ContentTransferEncoding))
            {
                sbMe.Append("Content-Transfer-Encoding: " + this.ContentTransferEncoding + "\r\n");
            }
            if (ContentID != null && ContentID.Trim().Length > 0)
            {
                sbMe.Append("Content-ID: <" + ContentID + ">\r\n");
            }
            if (this.ContentDisposition != "")
            {
                sbMe.Append("Content-Disposition: " + this.ContentDisposition + "\r\n");
            }
            sbMe.Append("\r\n");

            if (this.Content != null)
            {
                if (this.ContentTransferEncoding == "quoted-printable")
                {
                    sbMe.Append(this.Content.ReadToEnd());
                }
                else
                {
                    // Content that is not quoted-printable is rewrapped at 72 characters per CRLF
                    // line. A 150-character line becomes lines of 72, 72 and 6, and empty lines
                    // produce no output.
                    string content = this.Content.ReadToEnd().Replace("\r\n", "\n");
                    int c = 72;
                    foreach (string s in content.Split(new char[] { '\n' }))
                    {
                        int pos = 0;
                        while (pos < s.Length)
                        {
                            sbMe.Append(s.Substring(pos, Math.Min(c, s.Length - pos)) + "\r\n");
                            pos += c;
                        }
                    }
                    
                }
                sbMe.Append("\r\n");
            }
			// Children are written under this part's own boundary, followed by its closing
			// delimiter.
			if (this.MimeEntries != null && this.MimeEntries.Count > 0)
			{
				foreach (MimeEntry m in this.MimeEntries )
				{
					sbMe.Append(m.GetMimeEntryText(BoundaryString));
				}
				sbMe.Append("\r\n");
				sbMe.Append("--" + BoundaryString + "--\r\n\r\n");
			}
			return sbMe.ToString();
		}
        /// <summary>
        /// Creates an empty container for nested parts. Clearing the disposition and transfer
        /// encoding makes GetMimeEntryText omit those two headers.
        /// </summary>
        public static MimeEntry MultipartAlternative()
        {
            MimeEntry me = MimeEntry.FromString("", "");
            me.MimeEntries = new List<MimeEntry>();
            me.ContentType = "multipart/alternative";
            me.ContentDisposition = "";
            me.ContentTransferEncoding = "";
            return me;
        }
        public static MimeEntry MultipartRelated()
        {
            MimeEntry me = MimeEntry.FromString("", "");
            me.MimeEntries = new List<MimeEntry>();
            me.ContentType = "multipart/related";
            me.ContentDisposition = "";
            me.ContentTransferEncoding = "";
            return me;
        }
        /// <summary>
        /// The charset is the encoding EncodeAuto chose in FromString, with iso-8859-15 when none
        /// was set. The empty disposition drops the Content-Disposition header from the output.
        /// </summary>
        public static MimeEntry HtmlPart(string p)
        {
            MimeEntry me = MimeEntry.FromString("", p);
            if (me.ContentEncoding != null)
            {
                me.ContentType = "text/html;\r\n\tcharset=\"" + me.ContentEncoding.HeaderName + "\"";
            }
            else
            {
                me.ContentType = "text/html;\r\n\tcharset=\"iso-8859-15\"";
            }
            me.ContentDisposition = "";
            return me;
        }

        /// <summary>
        /// The type is chosen by a case-sensitive suffix check, so "X.JPG" keeps the registry type
        /// set by FromFile. The quoted file name is then appended as an extra parameter, so
        /// "logo.png" gives image/png followed by a semicolon, CRLF, a tab and "logo.png".
        /// </summary>
        public static MimeEntry InlineImage(string img_src,int contentid)
        {
            MimeEntry m2 = MimeEntry.FromFile(img_src);
            m2.ContentID = contentid.ToString();
            if (img_src.EndsWith("jpg") || img_src.EndsWith("jpeg"))
            {
                m2.ContentType = "image/jpeg";
            }
            else if (img_src.EndsWith("png"))
            {
                m2.ContentType = "image/png";
            }
            else if (img_src.EndsWith("gif"))
            {
                m2.ContentType = "image/gif";
            }
            m2.ContentType += ";\r\n\t\"" + Path.GetFileName(img_src) + "\"";
            m2.ContentDisposition = "";
            return m2;
        }
        /// <summary>
        /// Appends .gif, .jpg or .png to the name from Path.GetTempFileName when ContentType
        /// contains the matching image type; other types get no extension. ContentType must not be
        /// null.
        /// </summary>
        public string GetTempFilename()
        {
            string filename = Path.GetTempFileName();
            if (ContentType.IndexOf("image/gif") >= 0)
            {
                filename = filename + ".gif";
            }
            if (ContentType.IndexOf("image/jpeg") >= 0)
            {
                filename = filename + ".jpg";
            }
            if (ContentType.IndexOf("image/png") >= 0)
            {
                filename = filename + ".png";
            }
            return filename;
        }
        public static MimeEntry TextPart(string p)
        {
            MimeEntry me = MimeEntry.FromString("", p);
            if (me.ContentEncoding != null)
            {
                me.ContentType = "text/plain;\r\n\tcharset=\"" + me.ContentEncoding.HeaderName + "\"";
            }
            else
            {
                me.ContentType = "text/plain;\r\n\tcharset=\"us-ascii\"";
            }
            me.ContentDisposition = "";
            return me;
        }
        static string[] _allowedContentTypeForImages = new string[] { "image/gif","image/jpeg","image/jpg","image/bmp","image/png"};
        /// <summary>
        /// True only when a content ID exists and ContentType starts, case-sensitively, with one of
        /// the listed image types.
        /// </summary>
        public bool IsInlineImage()
        {
            if (string.IsNullOrEmpty(ContentID)) return false;
            foreach (string s in _allowedContentTypeForImages)
            {
                if (ContentType.StartsWith(s)) return true;
            }
            return false;
        }
    }
}
