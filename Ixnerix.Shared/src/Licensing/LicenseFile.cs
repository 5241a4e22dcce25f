using System;

namespace Ixnerix.Shared.Licensing
{
	/// <summary>
	/// The licence data file of one program in SecureStorage's store. The genuine file holds the key
	/// of this machine and program, encrypted with the program's name.
	/// </summary>
	internal static class LicenseFile
	{
		/// <summary>Added to the machine name, so BuildProductKey always has its 25 letters.</summary>
		private const string KeySeed = "IxnerixDesktopSuiteLicence";

		internal static bool Exists(string program)
		{
			return SecureStorage.FileExists(program + ".license");
		}

		internal static bool IsGenuine(string program)
		{
			string genuine = SecureStorage.EncryptText(HardwareIdentifier.BuildProductKey(Environment.MachineName + program + KeySeed), program);
			return SecureStorage.ReadSecureFile(program + ".license") == genuine;
		}
	}
}
