// Stand-in for the TNEF (winmail.dat) reader of anmar.SharpMimeTools, which no package registry serves.
// Only the members that MyOE calls; the TNEF stream is read by MimeKit's TNEF support.
using System.Collections.Generic;
using System.IO;
using MimeKit;
using MimeKit.Tnef;

namespace anmar.SharpMimeTools
{
    public class SharpAttachment
    {
        public string Name { get; set; }
        public Stream Stream { get; set; }
    }

    public class SharpTnefMessage
    {
        Stream _stream;

        public SharpTnefMessage(Stream stream)
        {
            _stream = stream;
        }

        /// <summary>The files carried in the TNEF stream, filled by Parse.</summary>
        public List<SharpAttachment> Attachments { get; } = new List<SharpAttachment>();

        public void Parse()
        {
            TnefPart tnef = new TnefPart { Content = new MimeContent(_stream) };
            foreach (MimeEntity e in tnef.ExtractAttachments())
            {
                MimePart part = e as MimePart;
                if (part == null || part.FileName == null) continue;
                MemoryStream data = new MemoryStream();
                part.Content.DecodeTo(data);
                Attachments.Add(new SharpAttachment { Name = part.FileName, Stream = data });
            }
        }
    }
}
