using System;
using UnityEngine;
using System.IO;
using System.Security.Cryptography;
using System.Text;


namespace DalneLio.Magnetism
{
	public class EncryptModel
	{
		// Encryption key
		private static string encryptKey = "XXXX";

		/// <summary>
		/// Encrypt a string.
		/// </summary>
		/// <param name="str">String to be encrypted</param>
		/// <returns>Any Base64 encrypted string</returns>
		public static string Encrypt (string str)
		{
			DESCryptoServiceProvider DES = new DESCryptoServiceProvider ();

			byte[] key = Encoding.Unicode.GetBytes (encryptKey);
			byte[] data = Encoding.Unicode.GetBytes (str);

			MemoryStream MStream = new MemoryStream ();
			CryptoStream CStream = new CryptoStream (MStream, DES.CreateEncryptor (key, key), CryptoStreamMode.Write);

			// Write the encrypted data to a memory stream.
			CStream.Write (data, 0, data.Length);
			CStream.FlushFinalBlock ();

			return Convert.ToBase64String (MStream.ToArray ());
		}

		/// <summary>
		/// Decrypt an already encrypted string.
		/// </summary>
		/// <param name="str">Encrypted Base64 string</param>
		/// <returns>The original string</returns>
		public static string Decrypt (string str)
		{

			DESCryptoServiceProvider DES = new DESCryptoServiceProvider ();

			byte[] byteKey = Encoding.Unicode.GetBytes (encryptKey);
			byte[] byteStr = Convert.FromBase64String (str);


			MemoryStream MStream = new MemoryStream ();
			CryptoStream CStream = new CryptoStream (MStream, DES.CreateDecryptor (byteKey, byteKey), CryptoStreamMode.Write);
			
			// Write the encrypted data to a memory stream.
			CStream.Write (byteStr, 0, byteStr.Length);
			CStream.FlushFinalBlock ();
			
			return Encoding.Unicode.GetString (MStream.ToArray ());
		}
	}
}
