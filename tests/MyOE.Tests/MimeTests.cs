/*
 * Round-trips messages through MessageWriter and MessageParser: accented headers, text and HTML
 * alternatives, a binary file, and a TNEF winmail.dat whose inner file must be listed in its
 * place. Also checks that XMLParam serialisation reads back and that TextStream.SplitFirst
 * searches only within an extracted part.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MyOE.Utils;
using MyOE.Utils.Message;
using Xunit;

namespace MyOE.Tests
{
    public class MimeTests
    {
        [Fact]
        public void ComposedMessageWithAttachmentReadsBack()
        {
            // All 256 byte values, so any encoding step that loses or alters a byte fails the
            // comparison.
            byte[] bytes = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
            string file = Path.Combine(Path.GetTempPath(), "report.bin");
            File.WriteAllBytes(file, bytes);
            // Built as ComposeMessageDialog.GenerateMessage does.
            MessageWriter writer = new MessageWriter();
            writer.From = new MailAddress("Ann <ann@example.org>");
            writer.To = new MailAddress[] { new MailAddress("bob@example.org") };
            writer.Subject = "Café crème à l'été";
            writer.Content = "";
            MimeEntry alternative = MimeEntry.MultipartAlternative();
            alternative.MimeEntries.Add(MimeEntry.TextPart("Hello Bob"));
            alternative.MimeEntries.Add(MimeEntry.HtmlPart("<p>Hello Bob</p>"));
            MimeEntry related = MimeEntry.MultipartRelated();
            related.MimeEntries.Add(alternative);
            // The related part holds the message text; only the file counts as an attachment when
            // read back.
            writer.Attachments = new List<MimeEntry> { related, MimeEntry.FromFile(file) };

            MessageParser parser = new MessageParser(writer.FullMessage);
            Assert.Equal("Café crème à l'été", parser.Subject);
            Assert.Equal("ann@example.org", parser.From.Mail);
            Assert.Equal("bob@example.org", parser.To[0].Mail);
            // The text part may come back with a trailing line break, hence TrimEnd.
            Assert.Equal("Hello Bob", parser.GetMessageText(false).TrimEnd());
            Assert.Contains("<p>Hello Bob</p>", parser.GetMessageText(true));
            IAttachment attachment = Assert.Single(parser.Attachments);
            Assert.Equal("report.bin", attachment.FileName);
            Assert.Equal(bytes, attachment.Attachment);
        }

        [Fact]
        public void WinmailDatListsTheFilesItCarries()
        {
            string message = "MIME-Version: 1.0\r\nSubject: tnef\r\nContent-Type: multipart/mixed; boundary=\"b1\"\r\n\r\n"
                + "--b1\r\nContent-Type: text/plain\r\n\r\nsee attached\r\n"
                + "--b1\r\nContent-Type: application/ms-tnef; name=\"winmail.dat\"\r\nContent-Transfer-Encoding: base64\r\n"
                + "Content-Disposition: attachment; filename=\"winmail.dat\"\r\n\r\n"
                + Convert.ToBase64String(Tnef("plan.doc", Encoding.ASCII.GetBytes("the plan"))) + "\r\n--b1--\r\n";

            // The text part is not an attachment, and the winmail.dat entry is replaced by the
            // file it carries.
            IAttachment attachment = Assert.Single(new MessageParser(message).Attachments);
            Assert.Equal("plan.doc", attachment.FileName);
            Assert.Equal("the plan", Encoding.ASCII.GetString(attachment.Attachment));
        }

        // A TNEF stream holding one file: signature, key, then attributes (level, tag, length,
        // data, checksum).
        static byte[] Tnef(string name, byte[] data)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            // BinaryWriter writes little-endian, so the 32-bit signature is followed by the 16-bit
            // key in that byte order.
            w.Write(0x223E9F78);
            w.Write((ushort)1);
            void Attribute(byte level, int tag, byte[] value)
            {
                w.Write(level);
                w.Write(tag);
                w.Write(value.Length);
                w.Write(value);
                // The checksum is the sum of the value's bytes cut to 16 bits; for "the plan" it
                // is 780.
                w.Write((ushort)value.Sum(b => b));
            }
            Attribute(1, 0x00089006, BitConverter.GetBytes(0x00010000));
            Attribute(2, 0x00069002, new byte[] { 1, 0, 255, 255, 255, 255, 0, 0, 0, 0, 0, 0, 0, 0 });
            // The file name is written with a closing NUL; the next attribute carries the file's
            // raw bytes.
            Attribute(2, 0x00018010, Encoding.ASCII.GetBytes(name + "\0"));
            Attribute(2, 0x0006800F, data);
            return ms.ToArray();
        }

        [Fact]
        public void XMLParamReadsBackItsXml()
        {
            XMLParam param = new XMLParam();
            // XML special characters and CRLF must come back unchanged, and the list is stored as
            // an object.
            param["spam-info"] = "a <b> & \"c\"\r\nSpam result: 0.5";
            param.SetObject("sharedwithpeople", new ArrayList { "ann@example.org", "bob@example.org" });

            XMLParam read = new XMLParam(param.ToString());
            Assert.Equal("a <b> & \"c\"\r\nSpam result: 0.5", read["spam-info"]);
            Assert.Equal(new object[] { "ann@example.org", "bob@example.org" }, ((ArrayList)read.GetObject("sharedwithpeople")).ToArray());
            // A key that was never set reads as an empty string.
            Assert.Equal("", read["ordering"]);
        }

        [Fact]
        public void PartWhoseBlankLineLiesOnlyPastItsEndStaysWhole()
        {
            string text = "Subject: x\r\nbody\r\n\r\nmore";
            // Extract(0, 16) keeps "Subject: x\r\nbody" (10 + 2 + 4 characters). The blank line at
            // offsets 16 to 19 lies outside the part, so SplitFirst finds no separator and returns
            // the part whole.
            TextStream part = new TextStream(ref text).Extract(0, 16);
            Assert.Equal("Subject: x\r\nbody", Assert.Single(part.SplitFirst("\r\n\r\n")).ToString());
        }

        [Fact]
        public void PlainTextPartKeepsAccentsWhenReadBack()
        {
            MessageWriter writer = new MessageWriter();
            writer.From = new MailAddress("ann@example.org");
            writer.To = new MailAddress[] { new MailAddress("bob@example.org") };
            writer.Subject = "menu";
            MimeEntry alternative = MimeEntry.MultipartAlternative();
            alternative.MimeEntries.Add(MimeEntry.TextPart("Café crème"));
            writer.Attachments = new List<MimeEntry> { alternative };

            // With only a text part and no HTML, GetMessageText(false) reads that part, and the
            // accented letters must survive its transfer encoding.
            Assert.Equal("Café crème", new MessageParser(writer.FullMessage).GetMessageText(false).TrimEnd());
        }
    }
}
