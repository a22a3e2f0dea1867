/*
 * Parses MIME text, bytes or a stream into parts through the inherited ParseMime. MimeBoundary is
 * set first, either from the argument or, when that is null, from the text's first line.
 */
using System.IO;
using System.Net.Mail;

namespace MyOE.Utils.Message
{
	public class MimeParser : Common
	{
        public MimeParser(string str, string mimeboundary)
        {
            Parse(str, mimeboundary);
        }

        internal void Parse(string str, string mimeboundary)
        {
            if (mimeboundary != null)
            {
                MimeBoundary = mimeboundary;
            }
            else
            {
                using (StringReader sr = new StringReader(str))
                {
                    MimeBoundary = sr.ReadLine();
                }
            }
            ParseMime(new TextStream(ref str));
		}
        public MimeParser(byte[] data, string mimeboundary)
            : this(Util.StringFromByte(data), mimeboundary)
        {
        }
        public MimeParser(Stream stream)
            : this(stream, null)
        {
        }
		/// <summary>
		/// Reads stream.Length bytes from the current position in a single Read call.
		/// </summary>
		public MimeParser(Stream stream, string mimeboundary)
		{
			byte[] data = new byte[stream.Length]; 
			stream.Read(data,0,(int) stream.Length);
			string str = Util.StringFromByte(data);
            Parse(str, mimeboundary);
		}
    }
}
