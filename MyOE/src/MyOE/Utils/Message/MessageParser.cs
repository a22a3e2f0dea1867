/*
 * Parses a received message into header fields and body parts. Each constructor yields a header
 * and an optional body, and Parse reads the header first, keeps the undivided body in RawBody and
 * then picks a path for the rest. When IsMime() holds and MimeBoundary is non-empty, the body goes
 * to MIME parsing. Otherwise it is scanned for uuencoded blocks that become MimeEntries, and what
 * is left is kept as Content. The properties read header fields through the inherited indexer, and
 * GetMessageText turns either the parsed parts or the plain Content into displayable text.
 */
using System;
using System.IO;
using System.Net.Mail;
using System.Text;
using System.Collections.Generic;

namespace MyOE.Utils.Message
{
    public class MessageParser : Common, ICommon, IMessageParser
    {
        /// <summary>
        /// Parses a message or MIME entry in string form
        /// </summary>
        /// <param name="message">Text representation of message or MIME entry. If a header
        /// and body is given, it must be delimited by \r\n\r\n</param>
        public MessageParser(string message) :this(message,System.Text.Encoding.Default,null)
        {
        }

        TextStream _rawbody;

        public string GetHeaderText()
        {
            return Header.ReadToEnd();
        }

        /// <summary>
        /// Removes "Re:", "RE:", "FW:" and "Fw:" wherever they occur, not only at the start, and
        /// the match is case-sensitive, so "re:" stays. The two double-space passes collapse runs
        /// of up to four spaces into one. For example, "Re: Fw: Hello" becomes "  Hello", then "
        /// Hello", and Trim gives "Hello".
        /// </summary>
        public static string PurifySubject(string str)
        {
            str = str.Replace("Re:", "");
            str = str.Replace("RE:", "");
            str = str.Replace("FW:", "");
            str = str.Replace("Fw:", "");
            str = str.Replace("  "," ");
            str = str.Replace("  "," ");
            return str.Trim();
        }

        /// <summary>
        /// The message is split at its first blank line ("\r\n\r\n"). Text with no blank line is
        /// treated as header only and parsed with a null body.
        /// </summary>
        public MessageParser(string message, Encoding defaultEncoding,Encoding overrideEncoding)
        {
            _defaultEncoding = defaultEncoding;
            _encoding = overrideEncoding;

            var data = new TextStream(ref message);
            TextStream[] arr = data.SplitFirst("\r\n\r\n");
            if (arr.Length==1)
            {
                Parse(arr[0],null);
            }
            else
            {
                Parse(arr[0],arr[1]);
            }
        }

        public MessageParser(string header, string body):this(header,body,System.Text.Encoding.Default,null)
        {
        }
        public MessageParser(string header, string body,Encoding defaultEncoding,Encoding overrideEncoding)
        {
            _defaultEncoding = defaultEncoding;
            _encoding = overrideEncoding;

            Parse(new TextStream(ref header), new TextStream(ref body));
        }

        /// <summary>
        /// ParseHeader must run first, because every later check reads values that come from the
        /// header. A null or empty body leaves RawBody, Content and MimeEntries unset.
        /// </summary>
        void Parse(TextStream header, TextStream body)
        {
            ParseHeader(header);
            if (body != null && body.Length > 0)
            {
                // RawBody is taken from a clone before ParseMime or the decoder reads further
                // through body itself.
                RawBody = body.Clone() as TextStream;
                // MIME parsing needs all three conditions: IsMime(), a non-empty boundary, and at
                // least one readable character in RawBody (Peek returns -1 at the end).
                if (IsMime() && MimeBoundary != "" && RawBody.Peek() != -1)
                {
                    ParseMime(body);
                }
                else
                {
                    // FindEncodedBlock reads lines until one has the form "begin 666 name" and
                    // takes name as the file name. Each pass of the loop decodes one block into a
                    // new entry and ends when no further block is found.
                    var decoder = new UUDecoder();
                    TextReader tr = body;
                    while (decoder.FindEncodedBlock(tr) >= 0)
                    {
                        if (MimeEntries == null)
                        {
                            MimeEntries = new List<MimeEntry>();
                        }
                        Stream bs = new MemoryStream();
                        try
                        {
                            decoder.Decode(tr, bs);
                            bs.Position = 0;
                            MimeEntries.Add(MimeEntry.FromStream(decoder.FileName, bs));

                        }
                        catch
                        {
                            // A block that fails to decode still produces an entry, with its file
                            // name prefixed so it reads as invalid.
                            MimeEntries.Add(MimeEntry.FromStream("INVALID ATTACHMENT: " + decoder.FileName, bs));
                        }
                    }
                    // A non-MIME body whose header says attachment is stored whole as one
                    // MimeEntry, whose constructor splits body again at its first blank line.
                    // Content is then set to an empty stream so the same data is not also shown as
                    // message text.
                    if (ContentDisposition.IndexOf("attachment") >= 0)
                    {
                        var me = new MimeEntry(body, Encoding.Default);
                        me.ContentDisposition = ContentDisposition;
                        me.ContentTransferEncoding = ContentTransferEncoding;
                        me.ContentType = ContentType;
                        me.ContentDisposition = ContentDisposition;
                        if (MimeEntries == null)
                        {
                            MimeEntries = new List<MimeEntry>();
                        }
                        MimeEntries.Add(me);
                        string str = "";
                        Content = new TextStream(ref str);
                    }
                    else
                    {
                        Content = body;
                    }
                }
            }
        }


        public string References
        {
            get { return this["references"]; }
        }

        /// <summary>
        /// The header value is compared case-insensitively with "high" and "low". An absent, empty
        /// or any other value gives Normal.
        /// </summary>
        public MessageImportance Importance
        {
            get
            {
                if (string.IsNullOrEmpty(this["importance"])) return MessageImportance.Normal;
                if (this["importance"].ToLower() == "high") return MessageImportance.High;
                if (this["importance"].ToLower() == "low") return MessageImportance.Low;
                return MessageImportance.Normal;
            }
        }
        /// <summary>
        /// Gets the body of this message in a printable format
        /// </summary>
        /// <returns></returns>
        public string GetMessageText(bool html)
        {
            // Check if it is a MIME message - if all goes well, only one attachment
            // will be returned with the full message text
            if (IsMime() && MimeEntries != null && MimeEntries.Count > 0)
            {
                // First pass: the winner is the first entry whose text is non-empty and that
                // either has a ContentType or is the only entry. For HTML, each "cid:" reference
                // is prefixed with an http scheme before the text is returned.
                foreach (MimeEntry me in MimeEntries)
                {
                    string msg = me.GetMessageText(html);
                    if (msg != null && msg != "" && (me.ContentType != null || MimeEntries.Count == 1))
                    {
                        if (html)
                        {
                            msg = msg.Replace("cid:", "http://cid:");
                        }
                        return msg;
                    }
                }
                // The plain-text second pass drops the ContentType condition and returns any entry
                // with non-empty text. An HTML request gets null when the first pass found
                // nothing.
                if (!html)
                {
                    foreach (MimeEntry me in MimeEntries)
                    {
                        string body = me.GetMessageText(html);
                        if (body !=null && body.Length>0)
                        {
                            return body;
                        }
                    }
                }
                return null;
            }
            else
            {
                // Because && binds tighter than ||, plain text is always decoded here. HTML is
                // returned only when ContentType contains "text/html" and Content exists; any
                // other HTML request gets null.
                if (!html || ContentType!=null && ContentType.IndexOf("text/html")>=0 && Content!=null)
                {
                    // Transfer encodings are matched exactly and case-sensitively. Anything other
                    // than "quoted-printable" or "base64" is turned into bytes by
                    // Util.ByteFromStringZExtend and decoded with Charset, which is also the
                    // fallback when the base64 text is malformed.
                    Encoding enc = Charset;
                    if (ContentTransferEncoding == "quoted-printable")
                    {
                        return Common.QDecode(enc, Content.ReadToEnd());
                    }
                    else if (ContentTransferEncoding == "base64")
                    {
                        try
                        {
                            return enc.GetString(Convert.FromBase64String(Content.ReadToEnd()));
                        }
                        catch
                        {
                            // fallback method (error in input?)
                            return enc.GetString(Util.ByteFromStringZExtend(Content.ReadToEnd()));
                        }
                    }
                    else
                    {
                        return enc.GetString(Util.ByteFromStringZExtend(Content.ReadToEnd()));
                    }
                }
                else
                {
                    return null;
                }
            }
        }
        public string MessageID
        {
            get
            {
                return this["message-id"];
            }
        }
        public string Uid
        {
            get
            {
                return this["uid"];
            }
        }
        public System.DateTime Date
        {
            get
            {
                return Util.ParseDate(this["date"]);
            }
        }
        public string Subject
        {
            get
            {
                // Every underscore becomes a space, including underscores that were literal
                // characters in the subject.
                string str = this["subject"];
                str = str.Replace("_", " ");
                return str;
            }
        }

        public string Uidl
        {
            get
            {
                return this["x-uidl"];
            }
        }
        /// <summary>
        /// Reads the inherited _data table, where an absent entry gives 0. A present value must be
        /// an integer string, or int.Parse throws.
        /// </summary>
        public int HeaderSize
        {
            get
            {
                if (_data["header_size"] == null) return 0;
                return int.Parse((string) _data["header_size"]);
            }
        }

        /// <summary>
        /// Only the first element of the addresses parsed from the From field is returned.
        /// </summary>
        public MailAddress From
        {
            get
            {
                return (MailAddress.FromString(this["from"])[0]);
            }
        }
        public string FromStr
        {
            get
            {
                return this["from"];
            }
        }
        public string ToStr
        {
            get
            {
                return this["to"];
            }
        }
        public string CCStr
        {
            get
            {
                return this["cc"];
            }
        }
        public string BCCStr
        {
            get
            {
                return this["bcc"];
            }
        }
        public MailAddress[] To
        {
            get
            {
                return MailAddress.FromString(this["to"]);
            }
        }
        public MailAddress[] CC
        {
            get
            {
                return MailAddress.FromString(this["cc"]);
            }
        }
        public MailAddress[] BCC
        {
            get
            {
                return MailAddress.FromString(this["bcc"]);
            }
        }

        public TextStream RawBody
        {
            get
            {
                return _rawbody;
            }
            set
            {
                _rawbody = value;
            }
        }

        /// <summary>
        /// Sums Content.Length, which is the length of each entry's stored text and not of its
        /// decoded bytes. An entry filled through MimeEntry.Attachment holds base64, so 300 bytes
        /// count as 400. Entries whose FileName is exactly "" are skipped, but a null FileName is
        /// still counted.
        /// </summary>
        public int AttachmentsSize
        {
            get
            {
                int size = 0;
                if (MimeEntries == null)
                {
                    return 0;
                }
                foreach (MimeEntry m in MimeEntries)
                {
                    if (m.FileName != "")
                    {
                        size += m.Content.Length;
                    }
                }
                return size;
            }
        }
    }
}
