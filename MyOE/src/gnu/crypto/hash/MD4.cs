/*
 * Computes an MD4 digest incrementally. update collects bytes in a 64-byte buffer and runs
 * transform on each full block, while count tracks the total bytes. digest appends the padding and
 * bit length through the same update path, writes out a, b, c and d, and resets so the object can
 * be reused. clone copies the whole state so that a partial hash can be branched.
 */
using System;

namespace gnu.crypto.hash
{
	public class MD4 
	{
	
		/// <summary>
		/// Result length
		/// </summary>	
		private const int  DIGEST_LENGTH = 16;

		/// <summary>
		/// Block length
		/// </summary>
		private const int  BLOCK_LENGTH = 64;
		
		/// <summary>
		/// final digest contributor
		/// </summary>
		private const uint A = 0x67452301;

		/// <summary>
		/// final digest contributor
		/// </summary>
		private const uint B = 0xefcdab89;

		/// <summary>
		/// final digest contributor
		/// </summary>
		private const uint C = 0x98badcfe;

		/// <summary>
		/// final digest contributor
		/// </summary>
		private const uint D = 0x10325476;		

		/// <summary>
		/// processing buffer
		/// </summary>
		protected byte[] buffer;

		/// <summary>
		/// Number of bytes processed
		/// </summary>
		protected long count;

		/// <summary>
		/// our test vectors
		/// </summary>
		private const string DIGEST0 = "31D6CFE0D16AE931B73C59D7E0C089C0";
		//private state variables
		private uint 
			a, 
			b, 
			c, 
			d;

		/// <summary>
		/// Default no-args constructor
		/// </summary>
		public MD4() 
		{
			// The buffer holds the count % 64 bytes of the current partial block.
			buffer = new byte[BLOCK_LENGTH];
			// Loads the initial state; count starts at 0 by default.
			resetContext();
		}

		/// <summary>
		/// Private cloning constructor
		/// </summary>
		/// <param name="that"></param>
		private MD4 (MD4 that) 
		{				
			this.a = that.a;
			this.b = that.b;
			this.c = that.c;
			this.d = that.d;
			this.count = that.count;
			// The buffer is copied so the clone and the original can be updated independently.
			this.buffer = (byte[]) that.buffer.Clone();			
		}

		/// <summary>
		/// Cloning method. clones the state of underlying context.
		/// </summary>
		public object clone() 
		{
			return new MD4(this);
		}

		/// <summary>
		/// get the hash value
		/// </summary>
		/// <returns>byte[]</returns>
		protected byte[] getResult() 
		{			
			// Each state word is written least significant byte first; for example, a = 0x67452301
			// gives 01 23 45 67.
			byte[] result = new byte[DIGEST_LENGTH];
			result[0] = (byte) a;
			result[1] = (byte) (a >> 8);
			result[2] = (byte) (a >> 16);
			result[3] = (byte) (a >> 24);
			result[4] = (byte) b;
			result[5] = (byte) (b >> 8);
			result[6] = (byte) (b >> 16);
			result[7] = (byte) (b >> 24);
			result[8] = (byte) c;
			result[9] = (byte) (c >> 8);
			result[10] = (byte) (c >> 16);
			result[11] = (byte) (c >> 24);
			result[12] = (byte) d;
			result[13] = (byte) (d >> 8);
			result[14] = (byte) (d >> 16);
			result[15] = (byte) (d >> 24);
			return result;
		}

		/// <summary>
		/// Reset the Message-Digest context
		/// </summary>
		protected void resetContext() 
		{
			// Restores the initial chaining values; reset also clears count and buffer, which this
			// method leaves alone.
			a = A;
			b = B;
			c = C;
			d = D;
		}

		/// <summary>
		/// Digests the supplied buffer
		/// </summary>
		public byte[] digest() 
		{
			
			// The padding is computed from count before update changes it, so the encoded length
			// is the length of the message alone.
			byte[] padding = padBuffer();
			update(padding, 0, padding.Length);		
			byte[] result = getResult();
			// The object is reset after each digest, so the next update starts a new message.
			reset();
			return result;
		}

		/// <summary>
		/// Continue an MD4 message-digest using the input byte
		/// </summary>
		/// <param name="b"></param>
		public void update(byte b) 
		{
			// i is the slot for this byte in the partial block; when it is the last slot, the
			// block is complete and gets hashed.
			int i = (int) (count % BLOCK_LENGTH);
			count ++;
			buffer[i] = (byte) b;
			if (i == (BLOCK_LENGTH - 1)) 
			{
				transform(buffer, 0);
			}
		}

		/// <summary>
		/// Continue an MD4 message-digest using the buffer of size len from offset.
		/// </summary>
		/// <param name="b"></param>
		/// <param name="offset"></param>
		/// <param name="len"></param>
		public void update(byte[] b, int offset, int len) 
		{
			// i is the number of bytes already buffered, and partLen is the room left in the
			// block.
			int i = (int) (count % BLOCK_LENGTH);
			count += len;
			int partLen = BLOCK_LENGTH - i;
			int j = 0;
			if (len >= partLen) 
			{
				// Completes the buffered block, then hashes whole blocks straight from b without
				// copying them.
				Array.Copy(b, offset, buffer, i, partLen);
				transform(buffer, 0) ;
				// Example: count 10 and len 200 give partLen 54; blocks are hashed from offsets 54
				// and 118, and j stops at 182.
				for (j = partLen; (j + BLOCK_LENGTH - 1) < len; j += BLOCK_LENGTH) 
					transform(b, offset+j);
				i = 0;
			}
			if (j < len)
			{
				// The tail goes to the buffer: 18 bytes in that example, matching 210 % 64. When
				// len is below partLen, j stays 0 and all bytes are appended at i.
				Array.Copy(b, offset+j, buffer, i, len-j);
			}
		}

		/// <summary>
		/// Reset the byte buffer
		/// </summary>
		public void reset() 
		{
			// Clears the count and buffer and restores the initial state.
			count = 0L;
			for (int i = 0; i < BLOCK_LENGTH;) 
			{
				buffer[i++] = 0;
			}
			resetContext();
		}

		/// <summary>
		/// Computes the padding required to process the input up to the amount specified
		/// @return the padding corresponding to count number of bytes
		/// </summary>
		protected byte[] padBuffer() 
		{
			// Pads so that count plus padding ends 8 bytes short of a block boundary, then appends
			// 8 length bytes.
			int n = (int) (count % BLOCK_LENGTH);
			// Example: n = 3 gives 53 padding bytes and a 61-byte result, reaching 64; n = 60
			// gives 60 and 68, reaching 128.
			int padding = (n < 56) ? (56 - n) : (120 - n);
			byte[] result = new byte[padding + 8];
			// padding is always binary 1 followed by binary 0s
			result[0] = (byte) 128;
			// save number of bits
			long bits = count << 3;
			// The message length in bits is stored little-endian in the last 8 bytes.
			result[padding++] = (byte) bits;
			result[padding++] = (byte) (bits >> 8);
			result[padding++] = (byte) (bits >> 16);
			result[padding++] = (byte) (bits >> 24);
			result[padding++] = (byte) (bits >> 32);
			result[padding++] = (byte) (bits >> 40);
			result[padding++] = (byte) (bits >> 48);
			result[padding  ] = (byte) (bits >> 56);
			return result;
		}

		/// <summary>
		/// Runs one 64-byte block at offset i through three rounds and adds the result into a, b, c
		/// and d.
		/// </summary>
		protected void transform(byte[] inArray, int i) 
		{
			// Reads the block as sixteen 32-bit words, each least significant byte first.
			int 
				x0  =  (inArray[i++]       & 0xff) | 
				((inArray[i++] & 0xff) <<  8) | 
				((inArray[i++] & 0xff) << 16) | 
				(inArray[i++]       << 24),
			
				x1  =  (inArray[i++]       & 0xff) | 
				((inArray[i++] & 0xff) <<  8) | 
				((inArray[i++] & 0xff) << 16) | 
				(inArray[i++]       << 24),

				x2  =  (inArray[i++]       & 0xff) | 
				((inArray[i++] & 0xff) <<  8) | 
				((inArray[i++] & 0xff) << 16) | 
				(inArray[i++]       << 24),

				x3  =  (inArray[i++]       & 0xff) | 
				((inArray[i++] & 0xff) <<  8) | 
				((inArray[i++] & 0xff) << 16) | 
				(inArray[i++]       << 24),

				x4  =  (inArray[i++]       & 0xff) | 
				((inArray[i++] & 0xff) <<  8) | 
				((inArray[i++] & 0xff) << 16) | 
				(inArray[i++]       << 24),

				x5  =  (inArray[i++]       & 0xff) | 
				((inArray[i++] & 0xff) <<  8) | 
				((inArray[i++] & 0xff) << 16) | 
				(inArray[i++]       << 24),

				x6  =  (inArray[i++]       & 0xff) | 
				((inArray[i++] & 0xff) <<  8) | 
				((inArray[i++] & 0xff) << 16) | 
				(inArray[i++]       << 24),

				x7  =  (inArray[i++]       & 0xff) | 
				((inArray[i++] & 0xff) <<  8) | 
				((inArray[i++] & 0xff) << 16) | 
				(inArray[i++]       << 24),

				x8  =  (inArray[i++]       & 0xff) | 
				((inArray[i++] & 0xff) <<  8) | 
				((inArray[i++] & 0xff) << 16) | 
				(inArray[i++]       << 24),

				x9  =  (inArray[i++]       & 0xff) | 
				((inArray[i++] & 0xff) <<  8) | 
				((inArray[i++] & 0xff) << 16) | 
				(inArray[i++]       << 24),

				x10 =  (inArray[i++]       & 0xff) | 
				((inArray[i++] & 0xff) <<  8) | 
				((inArray[i++] & 0xff) << 16) | 
				(inArray[i++]       << 24),

				x11 =  (inArray[i++]       & 0xff) | 
				((inArray[i++] & 0xff) <<  8) | 
				((inArray[i++] & 0xff) << 16) | 
				(inArray[i++]       << 24),

				x12 =  (inArray[i++]       & 0xff) | 
				((inArray[i++] & 0xff) <<  8) | 
				((inArray[i++] & 0xff) << 16) | 
				(inArray[i++]       << 24),

				x13 =  (inArray[i++]       & 0xff) | 
				((inArray[i++] & 0xff) <<  8) | 
				((inArray[i++] & 0xff) << 16) | 
				(inArray[i++]       << 24),

				x14 =  (inArray[i++]       & 0xff) | 
				((inArray[i++] & 0xff) <<  8) | 
				((inArray[i++] & 0xff) << 16) | 
				(inArray[i++]       << 24),

				x15 =  (inArray[i++]       & 0xff) |
				((inArray[i++] & 0xff) <<  8) |
				((inArray[i++] & 0xff) << 16) |
				(inArray[i]       << 24);

			// save current hash value
			uint aa = a;
			// Working copies; the rounds change only these until they are added back at the end.
			uint bb = b;
			uint cc = c;
			uint dd = d;
		
			// round 1
			aa += (uint) ((bb & cc | ~bb & dd) + x0);
			// Round 1 uses the selection function, where each bit of the first argument chooses
			// between the other two. It adds the words in order 0 to 15, with rotations of 3, 7,
			// 11 and 19.
			aa = aa << 3 | aa >> 29;

			// The function result plus an int word is cast to uint, so every addition wraps modulo
			// 2^32.
			dd += (uint) ((aa & bb | ~aa & cc) + x1);
			dd = dd << 7 | dd >> 25;

			cc += (uint) ((dd & aa | ~dd & bb) + x2);
			cc = cc << 11 | cc >> 21;

			bb += (uint) ((cc & dd | ~cc & aa) + x3);
			bb = bb << 19 | bb >> 13;

			aa += (uint) ((bb & cc | ~bb & dd) + x4);
			aa = aa << 3 | aa >> 29;

			dd += (uint) ((aa & bb | ~aa & cc) + x5);
			dd = dd << 7 | dd >> 25;

			cc += (uint) ((dd & aa | ~dd & bb) + x6);
			cc = cc << 11 | cc >> 21;

			bb += (uint) ((cc & dd | ~cc & aa) + x7);
			bb = bb << 19 | bb >> 13;

			aa += (uint) ((bb & cc | ~bb & dd) + x8);
			aa = aa << 3 | aa >> 29;

			dd += (uint) ((aa & bb | ~aa & cc) + x9);
			dd = dd << 7 | dd >> 25;

			cc += (uint) ((dd & aa | ~dd & bb) + x10);
			cc = cc << 11 | cc >> 21;

			bb += (uint) ((cc & dd | ~cc & aa) + x11);
			bb = bb << 19 | bb >> 13;

			aa += (uint) ((bb & cc | ~bb & dd) + x12);
			aa = aa << 3 | aa >> 29;

			dd += (uint) ((aa & bb | ~aa & cc) + x13);
			dd = dd << 7 | dd >> 25;

			cc += (uint) ((dd & aa | ~dd & bb) + x14);
			cc = cc << 11 | cc >> 21;

			bb += (uint) ((cc & dd | ~cc & aa) + x15);
			bb = bb << 19 | bb >> 13;

			// round 2
			
			aa += (uint) ((bb & (cc|dd) | cc&dd) + x0  + 0x5a827999);
			// Round 2 uses the majority function plus a fixed constant. It takes words by columns
			// (0, 4, 8, 12, then 1, 5, 9, 13 and so on), with rotations of 3, 5, 9 and 13.
			aa = aa << 3 | aa >> 29;

			dd += (uint) ((aa & (bb|cc) | bb&cc) + x4  + 0x5a827999);
			dd = dd << 5 | dd >> 27;

			cc += (uint) ((dd & (aa|bb) | aa&bb) + x8  + 0x5a827999);
			cc = cc << 9 | cc >> 23;

			bb += (uint) ((cc & (dd|aa) | dd&aa) + x12 + 0x5a827999);
			bb = bb << 13 | bb >> 19;

			aa += (uint) ((bb & (cc|dd) | cc&dd) + x1  + 0x5a827999);
			aa = aa << 3 | aa >> 29;

			dd += (uint) ((aa & (bb|cc) | bb&cc) + x5  + 0x5a827999);
			dd = dd << 5 | dd >> 27;

			cc += (uint) ((dd & (aa|bb) | aa&bb) + x9  + 0x5a827999);
			cc = cc << 9 | cc >> 23;

			bb += (uint) ((cc & (dd|aa) | dd&aa) + x13 + 0x5a827999);
			bb = bb << 13 | bb >> 19;

			aa += (uint) ((bb & (cc|dd) | cc&dd) + x2  + 0x5a827999);
			aa = aa << 3 | aa >> 29;

			dd += (uint) ((aa & (bb|cc) | bb&cc) + x6  + 0x5a827999);
			dd = dd << 5 | dd >> 27;

			cc += (uint) ((dd & (aa|bb) | aa&bb) + x10 + 0x5a827999);
			cc = cc << 9 | cc >> 23;

			bb += (uint) ((cc & (dd|aa) | dd&aa) + x14 + 0x5a827999);
			bb = bb << 13 | bb >> 19;

			aa += (uint) ((bb & (cc|dd) | cc&dd) + x3  + 0x5a827999);
			aa = aa << 3 | aa >> 29;

			dd += (uint) ((aa & (bb|cc) | bb&cc) + x7  + 0x5a827999);
			dd = dd << 5 | dd >> 27;

			cc += (uint) ((dd & (aa|bb) | aa&bb) + x11 + 0x5a827999);
			cc = cc << 9 | cc >> 23;

			bb += (uint) ((cc & (dd|aa) | dd&aa) + x15 + 0x5a827999);
			bb = bb << 13 | bb >> 19;

			// round 3	
			aa += (uint) ((bb ^ cc ^ dd) + x0  + 0x6ed9eba1);
			// Round 3 uses the XOR of the three values plus another constant, in word order 0, 8,
			// 4, 12, 2, 10, 6, 14, 1, 9, 5, 13, 3, 11, 7, 15, with rotations of 3, 9, 11 and 15.
			aa = aa << 3 | aa >> 29;

			dd += (uint) ((aa ^ bb ^ cc) + x8  + 0x6ed9eba1);
			dd = dd << 9 | dd >> 23;

			cc += (uint) ((dd ^ aa ^ bb) + x4  + 0x6ed9eba1);
			cc = cc << 11 | cc >> 21;

			bb += (uint) ((cc ^ dd ^ aa) + x12 + 0x6ed9eba1);
			bb = bb << 15 | bb >> 17;

			aa += (uint) ((bb ^ cc ^ dd) + x2  + 0x6ed9eba1);
			aa = aa << 3 | aa >> 29;

			dd += (uint) ((aa ^ bb ^ cc) + x10 + 0x6ed9eba1);
			dd = dd << 9 | dd >> 23;

			cc += (uint) ((dd ^ aa ^ bb) + x6  + 0x6ed9eba1);
			cc = cc << 11 | cc >> 21;

			bb += (uint) ((cc ^ dd ^ aa) + x14 + 0x6ed9eba1);
			bb = bb << 15 | bb >> 17;

			aa += (uint) ((bb ^ cc ^ dd) + x1  + 0x6ed9eba1);
			aa = aa << 3 | aa >> 29;

			dd += (uint) ((aa ^ bb ^ cc) + x9  + 0x6ed9eba1);
			dd = dd << 9 | dd >> 23;

			cc += (uint) ((dd ^ aa ^ bb) + x5  + 0x6ed9eba1);
			cc = cc << 11 | cc >> 21;

			bb += (uint) ((cc ^ dd ^ aa) + x13 + 0x6ed9eba1);
			bb = bb << 15 | bb >> 17;

			aa += (uint) ((bb ^ cc ^ dd) + x3  + 0x6ed9eba1);
			aa = aa << 3 | aa >> 29;

			dd += (uint) ((aa ^ bb ^ cc) + x11 + 0x6ed9eba1);
			dd = dd << 9 | dd >> 23;

			cc += (uint) ((dd ^ aa ^ bb) + x7  + 0x6ed9eba1);
			cc = cc << 11 | cc >> 21;

			bb += (uint) ((cc ^ dd ^ aa) + x15 + 0x6ed9eba1);
			bb = bb << 15 | bb >> 17;
		
			// update hash value
			a += aa;
			// Adding the working copies into the state carries each block's result into the next
			// block.
			b += bb;
			c += cc;
			d += dd;
		}
	}
}
