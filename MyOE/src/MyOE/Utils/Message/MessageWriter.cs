/*
 * Assembles an outgoing message as text: FullMessage joins Header, a blank-line separator and
 * Body. Header and Body both branch on whether Attachments is non-empty. With attachments, the
 * header declares MIME with ContentType and a boundary, and Body writes an optional text part
 * followed by each attachment's own serialized part. Without attachments, the header declares
 * 8-bit text/plain in ContentEncoding, and Body is just the encoded Content. Addresses, subject,
 * reference and importance are plain state that the caller sets before reading these properties.
 */
using System;
using System.Text;
using System.Net.Mail;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Web.UI;

namespace MyOE.Utils.Message
{
    public class MessageWriter
    {
        /// <summary>
        /// This is the charset of the text body: Header and Body write its BodyName, and
        /// GetEncodedString encodes Content with it.
        /// </summary>
        System.Text.Encoding _contentEncoding = System.Text.Encoding.GetEncoding("iso-8859-15");

        string subject;

        public System.Text.Encoding ContentEncoding
        {
            get
            {
                return _contentEncoding;
            }
            private set
            {
                _contentEncoding = value;
            }
        }

        public string Subject
        {
            set
            {
                subject = value;
            }
            get
            {
                return subject;
            }
        }
        public MailAddress From
        {
            get
            {
                return this.from;
            }
            set
            {
                this.from = value;
            }
        }
        public MailAddress ReplyTo
        {
            get
            {
                return this.replyto;
            }
            set
            {
                this.replyto = value;
            }
        }
        public string Reference
        {
            get
            {
                return this.reference;
            }
            set
            {
                this.reference = value;
            }
        }
        private string messageid;
        public string MessageID
        {
            get
            {
                return this.messageid;
            }
            set
            {
                this.messageid = value;
            }
        }
        /// <summary>
        /// Used only when Attachments is non-empty; otherwise Header writes text/plain.
        /// </summary>
        string contenttype = "multipart/mixed";
        public string ContentType
        {
            get
            {
                return this.contenttype;
            }
            set
            {
                contenttype = value;
            }
        }
        MessageImportance _importance = MessageImportance.Normal;
        public MessageImportance Importance
        {
            get
            {
                return _importance;
            }
            set
            {
                _importance = value;
            }
        }
        /// <summary>
        /// Rebuilt on every read, so Date is the time of that read. From must be set, since its
        /// FullID is read unconditionally. BCC never appears in the header.
        /// </summary>
        public string Header
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Subject: " + Common.CEncode(this.Subject,null,65,76,false) + "\r\n");
                sb.Append("To: " + MailAddress.ArrayToString(this.To) + "\r\n");
                if (CC.Length>0)
                {
                    sb.Append("CC: " + MailAddress.ArrayToString(this.CC) + "\r\n");
                }
                // "zz" gives the signed two-digit hour offset and the literal "00" fills the
                // minutes, so a zone at UTC+2 gives "+0200".
                string rfctime = DateTime.Now.ToString("dd MMM yyyy HH:mm:ss zz00",DateTimeFormatInfo.InvariantInfo);

                sb.Append("Date: " + rfctime + "\r\n");
                sb.Append("From: " + From.FullID + "\r\n");
                
                if (this.ReplyTo != null)
                {
                    sb.Append("Reply-to: " + this.ReplyTo.FullID + "\r\n");
                }
                if (this.MessageID != null && MessageID.Length > 0)
                {
                    sb.Append("Message-ID: " + MessageID + "\r\n");
                }
                sb.Append("X-Mailer: MyOE.NET (http://mailer.example)\r\n");
                if (Importance == MessageImportance.Low)
                {
                    sb.Append("Importance: Low\r\n");
                }
                else if (Importance == MessageImportance.High)
                {
                    sb.Append("Importance: High\r\n");
                }
                if (XHeader != null)
                {
                    sb.Append("X-MyOE-Header: " + XHeader + "\r\n");
                }
                if (this.Reference != null && this.Reference.Length > 0)
                {
                    sb.Append("References: " + this.Reference + "\r\n");
                }
                // The boundary comes from the cached BoundaryString, so Body later writes the same
                // value.
                if (this.Attachments != null && this.Attachments.Count > 0)
                {
                    sb.Append("MIME-Version: 1.0\r\n");
                    sb.Append("Content-Type: " + this.ContentType + ";\r\n");
                    sb.Append("\tboundary=\"" + this.BoundaryString + "\"\r\n");
                }
                else
                {
                    sb.Append("Content-Type: text/plain;\r\n");
                    sb.Append("\tcharset=\"" + this.ContentEncoding.BodyName + "\"\r\n");
                    sb.Append("Content-Transfer-Encoding: 8bit\r\n");
                }

                return sb.ToString();
            }
        }
        public string Body
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // The text part is written only when Content is non-empty. Each attachment writes
                // its own opening delimiter line. The closing delimiter is the boundary followed
                // by two dashes.
                if (this.Attachments != null && this.Attachments.Count > 0)
                {
                    sb.Append("This is a multi-part message in MIME format.\r\n");
                    if (!string.IsNullOrEmpty(this.Content))
                    {
                        sb.Append("--" + BoundaryString + "\r\n");
                        sb.Append("Content-Type: text/plain;\r\n");
                        sb.Append("\tcharset=\"" + this.ContentEncoding.BodyName + "\"\r\n");
                        sb.Append("Content-Transfer-Encoding: 8bit\r\n");
                        sb.Append("\r\n");
                        string content = this.GetEncodedString(this.Content);
                        sb.Append(content);
                    }
                    foreach (MimeEntry m in this.Attachments)
                    {
                        sb.Append(m.GetMimeEntryText(BoundaryString));
                    }
                    sb.Append("\r\n");
                    sb.Append("--" + BoundaryString + "--\r\n\r\n");
                }
                else
                {
                    string str = this.GetEncodedString(this.Content);
                    sb.Append(str);
                }
                return sb.ToString();
            }
        }
        string content = "";
        public string Content
        {
            set
            {
                this.content = value;
            }
            get
            {
                return this.content;
            }
        }
        public string FullMessage
        {
            get
            {
                return this.Header + "\r\n\r\n" + this.Body;
            }
        }
        public List<MimeEntry> Attachments
        {
            get
            {
                return _attachments;
            }
            set
            {
                _attachments = value;
            }
        }
        public MailAddress[] To
        {
            get
            {
                return this.to;
            }
            set
            {
                this.to = value;
            }
        }
        /// <summary>
        /// A null value is replaced by an empty array on read, so Header can test CC.Length without
        /// a null check; BCC does the same.
        /// </summary>
        public MailAddress[] CC
        {
            get
            {
                if (cc == null)
                {
                    cc = new MailAddress[] { };
                }
                return this.cc;
            }
            set
            {
                this.cc = value;
            }
        }
        public MailAddress[] BCC
        {
            get
            {
                if (bcc == null)
                {
                    bcc = new MailAddress[] { };
                }
                return this.bcc;
            }
            set
            {
                this.bcc = value;
            }
        }
        MailAddress from;
        MailAddress replyto;
        string reference;
        List<MimeEntry> _attachments;
        MailAddress[] to;
        MailAddress[] cc;
        MailAddress[] bcc;
        string xheader;

        private string XHeader
        {
            get
            {
                return xheader;
            }
            set
            {
                xheader = value;
            }
        }

        /// <summary>
        /// Built once per writer from a new upper-case GUID and then reused, so Header and Body
        /// always agree on the boundary.
        /// </summary>
        private string _boundary = null;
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
        Hashtable _contentid = new Hashtable();
        /// <summary>
        /// Encodes the text with ContentEncoding and passes the bytes to
        /// Util.StringFromByteZExtend, so the returned string is built from the encoded bytes. The
        /// EncodeAuto branch, which also records the encoding it chose, runs only when
        /// ContentEncoding is null.
        /// </summary>
        private string GetEncodedString(string original)
        {
            byte[] data;
            if (ContentEncoding == null)
            {
                Encoding enc;
                data = Common.EncodeAuto(original, out enc);
                ContentEncoding = enc;
            }
            else
            {
                data = ContentEncoding.GetBytes(original);
            }
            return Util.StringFromByteZExtend(data);
        }

        /// <summary>
        /// Returns one GUID string per key. It is created on the first request and kept in
        /// _contentid, so repeated calls with the same key give the same ID.
        /// </summary>
        private string GetContentID(string key)
        {
            if (_contentid[key] != null)
            {
                return (string)_contentid[key];
            }
            string id = Guid.NewGuid().ToString();
            _contentid.Add(key, id);
            return id;
        }
    }
}
