using System;
using System.IO;
using System.Text;

namespace MyOE.Utils.Message
{
	/// <summary>
	/// Decoder of UUEncoded attachments
	/// </summary>
	public class UUDecoder
	{
        public UUDecoder()
        {
            _ascii = new ASCIIEncoding();
            _filename = "unknown";
        }

        private string _filename;
        public string FileName
        {
            get
            {
                return _filename;
            }
            set
            {
                _filename = value;
            }
        }
		public static int MaxOutLine = 45;

		private int DecodeByte(int b)
		{
			// A backtick (0x60) stands for zero, and other characters lose 0x20. Example: 'M'
			// (0x4D) decodes to 45, the full line length in MaxOutLine.
			return (b==0x60) ? 0 : (b-0x20);
		}

		/// <summary>
		/// Locates the next encoded block at the reader position.
		/// </summary>
		/// <returns></returns>
		public int FindEncodedBlock(TextReader reader)
		{
			int c=0; string line = "";
			while(true)
			{
				// Counts characters consumed, assuming CRLF line ends. Example: after the line
				// "abc", a following begin line returns 5, its start offset.
				c += line.Length+2;
				line = reader.ReadLine();
				if (line==null) return -1;
				if (line.StartsWith("begin"))
				{
                    string[] t = line.Split(new char[] { ' ' }, 3);
					if (t.Length==3)
					{
                        // Only begin lines with exactly three fields and the mode field "666" are
                        // recognised. Others are skipped.
                        if (t[1] == "666")
						{
                            _filename = t[2];
                            return c - 2;
						}
					}
				}
			}
		}
        private ASCIIEncoding _ascii;
		/// <summary>
		/// Decodes data read from the TextReader writing to stream
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="ostream"></param>
		public void Decode(TextReader reader, Stream ostream)
		{
			string ln = "";
			while(true)
			{
				ln = reader.ReadLine();
				if (ln==null) break;
				// An empty line, "end" in any case, or the end of input stops decoding.
				if (ln.Length==0) return;
                if (ln.ToLower().Equals("end")) return;
                byte[] line = _ascii.GetBytes(ln + "\n");
				int outcount = DecodeByte(line[0]);
				int index = 1;						//offset in encoded data
				int final = outcount;				//total decoded data remaining
				// Each group of four characters yields three bytes. With a count of 2, one group
				// is read and only two bytes are written.
				while(final>0)
				{
					byte[] ol = new byte[4];
                    if (line[index] == 0 || line[index + 1] == 0 || line[index + 2] == 0 || line[index + 3] == 0)
                    {
                        throw new Exception("Error in the encoded block.");
                    }
					ol[0] = (byte)DecodeByte(line[index]);
					ol[1] = (byte)DecodeByte(line[index+1]);
					
					// Compound shifts on a byte drop the bits above eight, which keeps only the
					// low bits each output byte needs.
					ol[0] <<= 2;
					ol[0] |= (byte)((ol[1]>>4) & 0x03);		//byte 0 is saved
					
					ol[1] <<= 4;

					ol[2] = (byte)DecodeByte(line[index+2]);
					ol[1] |= (byte)((ol[2]>>2) & 0x0F);		//byte 1 is saved
					
					ol[2] <<= 6;
					ol[2] |= (byte)(DecodeByte(line[index+3]) & 0x3F);	//byte 2 is saved

                    ostream.Write(ol, 0, (final>3?3:final));	//writing final bytes (required not to write NULL)
					final-=3;
					index+=4;
				}
			}
		}
	}
}
