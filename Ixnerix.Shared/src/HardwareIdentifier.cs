/*
 * Builds a 25-character uppercase alphanumeric key from a seed string plus values read through WMI
 * queries, with each public static flag deciding whether one query's result is appended.
 * BuildProductKey appends the enabled components in a fixed order, strips everything but letters
 * and digits through StripNonAlphanumeric, and repeats on its own result until at least 25
 * characters remain. GetWmiValue runs a "select * from" query and returns a property from the
 * first object it yields, cut to five characters while truncateValues is set. The flags are shared
 * static state, so they must be set before BuildProductKey is called.
 */
using System;
using System.Management;
using System.Windows.Forms;

	internal static class HardwareIdentifier
	{
		/// <summary>
		/// When true, GetWmiValue keeps at most the first five characters of a value and falls back
		/// to the object's own string if reading the property throws; when false the raw property
		/// string is returned.
		/// </summary>
		private static bool truncateValues = true;
		/// <summary>
		/// Each Include flag enables one WMI component in BuildProductKey, where the order of
		/// appending does not follow this numbering.
		/// </summary>
		public static bool IncludeFirstComponent;
		public static bool IncludeSecondComponent;
		public static bool IncludeThirdComponent;
		public static bool IncludeFourthComponent;
		public static bool IncludeFifthComponent;
		public static bool IncludeSixthComponent;
		public static bool IncludeSeventhComponent;
		public static bool IncludeEighthComponent;
		public static bool IncludeNinthComponent;

        public static string BuildProductKey(string dataString)
        {
            // Components are appended as sixth, fourth, seventh, second, third, fifth, ninth,
            // first; reordering these blocks changes every key produced.
            if (HardwareIdentifier.IncludeSixthComponent)
            {
                dataString += HardwareIdentifier.GetWmiValue("", "");
            }
            if (HardwareIdentifier.IncludeFourthComponent)
            {
                dataString += HardwareIdentifier.GetWmiValue("", "");
            }
            if (HardwareIdentifier.IncludeSeventhComponent)
            {
                dataString += HardwareIdentifier.GetWmiValue("", "");
            }
            if (HardwareIdentifier.IncludeSecondComponent)
            {
                dataString += HardwareIdentifier.GetWmiValue("", "");
            }
            if (HardwareIdentifier.IncludeThirdComponent)
            {
                dataString += HardwareIdentifier.GetWmiValue("", "");
            }
            if (HardwareIdentifier.IncludeFifthComponent)
            {
                dataString += HardwareIdentifier.GetWmiValue("", "");
            }
            if (HardwareIdentifier.IncludeNinthComponent)
            {
                dataString += HardwareIdentifier.GetWmiValue("", "");
            }
            if (HardwareIdentifier.IncludeFirstComponent)
            {
                dataString += HardwareIdentifier.GetWmiValue("", "");
            }
            // Stripping runs before the length check, so spaces and punctuation never count toward
            // the 25 characters.
            dataString = HardwareIdentifier.StripNonAlphanumeric(dataString);
            // 0x19 is 25. A shorter result becomes the new seed and the enabled components are
            // appended again: a 12-character seed plus 10 component characters gives 22, and a
            // second pass reaches 32, which is then cut to 25.
            if (dataString.Length < 0x19)
            {
                return HardwareIdentifier.BuildProductKey(dataString);
            }
            // Letters kept by StripNonAlphanumeric may still be lowercase, so the upper-casing
            // here is what makes the key uppercase.
            string str = dataString.Substring(0, 0x19).ToUpper();
           
			return str;
        }

		private static string StripNonAlphanumeric(string s)
		{
			// Walking from the end means Remove(i, 1) only shifts characters that were already
			// checked.
			for (int i = s.Length - 1; i >= 0; i--)
			{
				// The test uses an upper-cased copy, so lowercase letters pass and stay in the
				// string unchanged.
				char ch = char.ToUpper(s[i]);
				if (((ch < 'A') || (ch > 'Z')) && ((ch < '0') || (ch > '9')))
				{
					s = s.Remove(i, 1);
				}
			}
			return s;
		}
        private static string GetWmiValue(string WMIClass, string VendorKey)
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from " + WMIClass);
            // Only the first object the query yields is used; a query yielding nothing gives an
            // empty string.
            foreach (ManagementBaseObject obj2 in searcher.Get())
            {
                try
                {
                    string str = string.Empty;
                    if (!truncateValues)
                    {
                        return obj2[VendorKey].ToString();
                    }
                    try
                    {
                        str = obj2[VendorKey].ToString();
                    }
                    catch
                    {
                        // When the property read fails, the object's own string stands in for the
                        // value.
                        str = obj2.ToString();
                    }
                    if (string.IsNullOrEmpty(str))
                    {
                        return string.Empty;
                    }
                    // Example: "ABCDEFG" becomes "ABCDE", while "AB" is returned whole.
                    if (str.Length < 5)
                    {
                        return str;
                    }
                    return str.Substring(0, 5);
                }
                catch (Exception exception)
                {
                    // The error is shown to the user and then rethrown, so the caller still
                    // receives the exception.
                    MessageBox.Show("Error While Retrieving Message String: " + exception.Message, "Error Retrieving System Info", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    throw;
                }
            }
            return string.Empty;
        }
    }
