/*
 * Computes an HMAC-MD5 tag of text under key in the constructor; digest returns the stored 16-byte
 * result.
 */
using System;
using System.Security.Cryptography;

/* implementation of keyed hash function
 */

namespace com.soltetia.janus
{
    public class HMACMD5
    {
        private byte[] result;

        public HMACMD5(byte[] key, byte[] text)
        {
            // The key XOR 0x36 fills a 64-byte block; positions past the key keep 0x36, as if the
            // key were zero-padded, and key bytes past the 64th are not used.
            byte[] i_key_pad = new byte[64];
            int i;
            for (i = 0; i < 64;i++ )
            {
                if (i < key.Length)
                {
                    i_key_pad[i] = (byte)(key[i] ^ 0x36);
                }
                else
                {
                    i_key_pad[i] = (byte)0x36;
                }
            }
            byte[] tmp = new byte[text.Length + 64];
            Array.Copy(i_key_pad, 0, tmp, 0, 64);
            Array.Copy(text, 0, tmp, 64, text.Length);
            MD5 m = MD5.Create();
            m.Initialize();
            // Inner hash: MD5 of the padded key block followed by text.
            byte[] dbytes = m.ComputeHash(tmp, 0, tmp.Length);
            m.Clear();

            // The outer pass repeats this with 0x5c and hashes that block followed by the inner
            // digest.
            for (i = 0; i < 64; i++)
            {
                if (i < key.Length)
                {
                    i_key_pad[i] = (byte)(key[i] ^ 0x5c);
                }
                else
                {
                    i_key_pad[i] = 0x5c;
                }
            }
            tmp = new byte[dbytes.Length + 64];
            Array.Copy(i_key_pad, 0, tmp, 0, 64);
            Array.Copy(dbytes, 0, tmp, 64, dbytes.Length);
            m = MD5.Create();
            m.Initialize();
            result = m.ComputeHash(tmp, 0, tmp.Length);
            m.Clear();
        }

        public byte[] digest()
        {
            // Returns the same array on every call, not a copy.
            return result;
        }
    }
}
