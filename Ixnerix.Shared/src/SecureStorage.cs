/*
 * Keeps short strings in files of the machine-scoped isolated storage for this assembly, encrypted
 * with TripleDES under a key and IV fixed in the static constructor. WriteSecureFile ASCII-encodes
 * the data, appends a zero byte and writes it through an encrypting CryptoStream; ReadSecureFile
 * decrypts byte by byte until that zero byte. Each method opens the store through GetStore.
 * EncryptText hands its arguments to SSTCryptographer.Encrypt.
 */
using System;
using System.Text;
using System.IO;
using System.IO.IsolatedStorage;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Threading;
using global::Ixnerix.Shared.Licensing;
using Ixnerix.Cryptography;

	internal sealed class SecureStorage
	{
		
	/// <summary>
	/// The 24-byte key and 8-byte IV fit TripleDES's key and block sizes and are shared by reading
	/// and writing, so changing either makes existing files fail to decrypt.
	/// </summary>
	internal static byte[] EncryptionKey;
		private static byte[] InitializationVector;
		static SecureStorage()
		{
			byte[] numArray = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d, 0x0e, 0x0f, 0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18 };
			
			byte[] buffer2 = new byte[] { 6, 7, 0, 0xff, 0, 11, 20, 0x98 };
			
		EncryptionKey = numArray;
			InitializationVector = buffer2;
		}
		
	internal static string EncryptText(string s, string t) {
		return (SSTCryptographer.Encrypt(s, t));
	}

		internal static string ReadSecureFile(string s) {
			System.Security.Cryptography.TripleDESCryptoServiceProvider a;
			IsolatedStorageFile storeForAssembly = SecureStorage.GetStore();
			StringBuilder buffer = new StringBuilder();
			// A missing file gives an empty string without opening a stream.
			if (!SecureStorage.FileExists(s))
			{
				return string.Empty;
			}
			try
			{
				try
				{
					using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(s, System.IO.FileMode.Open, storeForAssembly))
					{
						if (stream.Length == 0L)
						{
							return string.Empty;
						}
						a = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
						CryptoStream stream2 = new System.Security.Cryptography.CryptoStream(stream, a.CreateDecryptor(SecureStorage.EncryptionKey, SecureStorage.InitializationVector), System.Security.Cryptography.CryptoStreamMode.Read);
						// Ciphertext is never shorter than the plaintext, so the length bound
						// leaves room for the whole text; the loop ends at the zero byte that
						// WriteSecureFile appends.
						for (int i = 0; i < stream.Length; i++)
						{
							int num = stream2.ReadByte();
							if (num == 0)
							{
								break;
							}
							// Each byte maps straight to a char, the reverse of the ASCII encoding
							// used when writing.
							buffer.Append(Convert.ToChar(num));
						}
						stream2.Close();
					}
				}
				catch (System.Security.Cryptography.CryptographicException)
				{
					storeForAssembly.Dispose();
					// A decryption failure asks the user whether to reset license data, then
					// aborts the current thread so the caller never receives a value.
					if (MessageBox.Show("Oops, please consult Ixnerix Support. Can't retrieve data, corrupt.\r\nDo you want to Reset your License data now?", "Ixnerix License Manager", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					{
						LicenseReset reset = new LicenseReset();
						reset.ShowDialog();
					}
					Thread thread = Thread.CurrentThread;
					thread.Abort();
				}
			}
			finally
			{
				storeForAssembly.Dispose();
			}
			return buffer.ToString();
		}

        internal static void WriteSecureFile(string fileName, string data)
        {
            IsolatedStorageFile storeForAssembly = SecureStorage.GetStore();
            try
            {
                using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(fileName, System.IO.FileMode.Create, storeForAssembly))
                {
                    System.Security.Cryptography.TripleDESCryptoServiceProvider a = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
                    CryptoStream stream2 = new System.Security.Cryptography.CryptoStream(stream, a.CreateEncryptor(SecureStorage.EncryptionKey, SecureStorage.InitializationVector), System.Security.Cryptography.CryptoStreamMode.Write);
                    // Encoding.ASCII turns characters outside ASCII into '?', so they do not
                    // survive a round trip.
                    byte[] bytes = Encoding.ASCII.GetBytes(data);
                    stream2.Write(bytes, 0, bytes.Length);
                    // The zero byte marks where the text ends ahead of any cipher padding.
                    stream2.WriteByte(0);
                    // Closing the CryptoStream writes the final padded block; without it the file
                    // would be cut short.
                    stream2.Close();
                }
            }
            finally
            {
                storeForAssembly.Dispose();
            }
        }

        internal static bool FileExists(string fileName)
        {
            IsolatedStorageFile storeForAssembly = SecureStorage.GetStore();
            // The name is used as a search pattern; the file counts as existing only when exactly
            // one name matches.
            if (storeForAssembly.GetFileNames(fileName).Length == 1)
            {
                return true;
            }
            return false;
        }

        internal static void DeleteSecureFile(string fileName)
        {
            IsolatedStorageFile storeForAssembly = SecureStorage.GetStore();
            if (SecureStorage.FileExists(fileName))
            {
                storeForAssembly.DeleteFile(fileName);
            }
        }

        internal static IsolatedStorageFile GetStore()
        {
            // Machine scope means every user on the machine shares these files for this assembly.
            return IsolatedStorageFile.GetMachineStoreForAssembly();
        }
    }
