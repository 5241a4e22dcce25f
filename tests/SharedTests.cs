/*
 * Tests secure storage, licence files, product-key building and the string encryptor. The storage
 * and licence tests write under fixed names through SecureStorage, so each deletes its file in a
 * finally block that runs even when an assert fails.
 */
using Ixnerix.Cryptography;
using Ixnerix.Shared.Licensing;
using Xunit;

namespace Ixnerix.Tests
{
	public class SecureStorageTests
	{
		private const string FileName = "Ixnerix.Tests.secure";

		[Fact]
		public void WritesReadsFindsAndDeletesAFile()
		{
			try
			{
				SecureStorage.WriteSecureFile(FileName, "2026-12-14|licence data");

				Assert.True(SecureStorage.FileExists(FileName));
				Assert.Equal("2026-12-14|licence data", SecureStorage.ReadSecureFile(FileName));

				SecureStorage.DeleteSecureFile(FileName);
				Assert.False(SecureStorage.FileExists(FileName));
			}
			finally
			{
				SecureStorage.DeleteSecureFile(FileName);
			}
		}

		[Fact]
		public void ReadsAnAbsentFileAsEmpty()
		{
			SecureStorage.DeleteSecureFile(FileName);

			// A missing file reads as an empty string, not an exception.
			Assert.Equal(string.Empty, SecureStorage.ReadSecureFile(FileName));
		}
	}

	public class LicenseFileTests
	{
		private const string Program = "Ixnerix.Tests";

		[Fact]
		public void ALicenseFileThatIsNotThisMachinesIsNotGenuine()
		{
			try
			{
				// This holds only if no licence file is left over from an earlier run.
				Assert.False(LicenseFile.Exists(Program));

				SecureStorage.WriteSecureFile(Program + ".license", "copied from another computer");

				Assert.True(LicenseFile.Exists(Program));
				// The file exists, but content not written for this machine is not genuine.
				Assert.False(LicenseFile.IsGenuine(Program));
			}
			finally
			{
				SecureStorage.DeleteSecureFile(Program + ".license");
			}
		}
	}

	public class HardwareIdentifierTests
	{
		[Fact]
		public void BuildProductKeyKeepsLettersAndDigitsUpperCasedCutTo25()
		{
			// Only letters and digits remain, upper-cased. Of the 27 left, the first 25 are kept,
			// dropping the final two.
			Assert.Equal("ABCDEFGHIJ0123456789KLMNO", HardwareIdentifier.BuildProductKey("abc-def ghij_0123.456789/klmnopq"));
		}
	}

	public class SSTCryptographerTests
	{
		[Fact]
		public void GivesTheSameTextForTheSameInputAndAnotherForAnotherKey()
		{
			string first = SSTCryptographer.Encrypt("licence", "key one");

			// Encryption is deterministic for a given key and text, yet the output differs from
			// the input and changes with the key.
			Assert.Equal(first, SSTCryptographer.Encrypt("licence", "key one"));
			Assert.NotEqual(first, SSTCryptographer.Encrypt("licence", "key two"));
			Assert.NotEqual("licence", first);
		}
	}
}
