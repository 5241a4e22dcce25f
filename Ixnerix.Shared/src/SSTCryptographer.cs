using System;
using System.Security.Cryptography;
using System.Text;

namespace Ixnerix.Cryptography
{
	/// <summary>
	/// Symmetric text encryption keyed by a pass phrase. The cipher runs without a chaining vector,
	/// so the same text and key always give the same Base64 output.
	/// </summary>
	internal static class SSTCryptographer
	{
		internal static string Encrypt(string text, string key)
		{
			using (MD5CryptoServiceProvider hash = new MD5CryptoServiceProvider())
			using (TripleDESCryptoServiceProvider cipher = new TripleDESCryptoServiceProvider())
			{
				// The 16-byte digest of the pass phrase is a two-key Triple DES key.
				cipher.Key = hash.ComputeHash(Encoding.UTF8.GetBytes(key));
				cipher.Mode = CipherMode.ECB;
				cipher.Padding = PaddingMode.PKCS7;

				byte[] data = Encoding.UTF8.GetBytes(text);
				using (ICryptoTransform encryptor = cipher.CreateEncryptor())
				{
					return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
				}
			}
		}
	}
}
