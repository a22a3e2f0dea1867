/*
 * Encrypts and decrypts strings with DES under a fixed key and IV, returning Base64 text.
 * EncryptPass and DecryptPass pass the same constant key, so output from one round-trips through
 * the other. Decrypt returns its input unchanged on any failure, so a value that was never
 * encrypted passes through as is.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace MyOE.Utils
{
	public class PassCrypter
	{
		public PassCrypter()
		{
		}

		public static string EncryptPass(string pass)
		{
			return Encrypt(pass, "CHANGE_ME");
		}

		public static string DecryptPass(string pass)
		{
			return Decrypt(pass, "CHANGE_ME");
		}

        /// <summary>
        /// Encrpyts a String
        /// </summary>
        private static string Encrypt(String strText, String strEncrKey)
        {
            byte[] byKey = { };
            byte[] IV ={ 0x12, 0x34, 0x56, 0x78, 0x90, 0xab, 0xcd, 0xef };

            // Only the first 8 characters of the key string are used; DES needs exactly 8 key
            // bytes, so a shorter key, or non-ASCII characters that widen in UTF-8, make this
            // method throw.
            byKey = System.Text.Encoding.UTF8.GetBytes(strEncrKey.Substring(0, 8));
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            byte[] inputByteArray = Encoding.UTF8.GetBytes(strText);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(byKey, IV), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            // FlushFinalBlock writes the padded last block; without it the final block would be
            // missing from ms.
            cs.FlushFinalBlock();
            return Convert.ToBase64String(ms.ToArray());
        }

        /// <summary>
        /// Decrypts a string
        /// </summary>
        private static string Decrypt(String strText, String strEncrKey)
        {
           try
           {
            byte[] byKey = { };
            byte[] IV ={ 0x12, 0x34, 0x56, 0x78, 0x90, 0xab, 0xcd, 0xef };

            byKey = System.Text.Encoding.UTF8.GetBytes(strEncrKey.Substring(0, 8));
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            // Expects the Base64 form that Encrypt produces; other text throws and lands in the
            // catch.
            byte[] inputByteArray = Convert.FromBase64String(strText);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(byKey, IV), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
            System.Text.Encoding encoding = System.Text.Encoding.UTF8;
            return encoding.GetString(ms.ToArray());
            }
            catch
           {
               // Any failure, such as bad Base64, a wrong key or bad padding, yields the input
               // string itself.
               return strText;
           }
        }


    }
}
