/*
 * Serves images and text from one embedded resource table in this assembly through static getters.
 * All of them share one ResourceManager, which is created on first use. Each lookup passes the
 * shared resourceCulture field, so a culture set through SetResourceCulture applies to every later
 * call. While that field is null, ResourceManager falls back to the thread's current UI culture.
 * Bitmap getters fetch a plain object and cast it, while string getters use GetString.
 */
using System.Runtime.CompilerServices;
using System.Diagnostics;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;
using System.Windows.Forms;
using System.Drawing;
using System.Management;
using Ixnerix.Cryptography;
using System.Deployment.Application;
using System.Resources;

using System.Globalization;

[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class LocalizedResources
{

	/// <summary>
	/// Holds the cached manager; it stays null until GetResourceManager first runs, and every
	/// getter reaches it only through that method.
	/// </summary>
	private static global::System.Resources.ResourceManager resourceMan;

	/// <summary>
	/// Culture used for every lookup; null means ResourceManager resolves values against the
	/// current thread's UI culture.
	/// </summary>
	private static global::System.Globalization.CultureInfo resourceCulture;

	[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
	internal static global::System.Resources.ResourceManager GetResourceManager()
	{
		// Builds the manager on the first call and reuses it afterwards, so the manifest lookup
		// setup happens once.
		if ((object.ReferenceEquals(resourceMan, null)))
		{
			// The base name must match the embedded resources name in this assembly; a mismatch
			// surfaces as MissingManifestResourceException on the first GetObject or GetString,
			// not here.
			global::System.Resources.ResourceManager resourceManager = new global::System.Resources.ResourceManager("ZalriLia.Licensing.Resources", typeof(LocalizedResources).Assembly);
			resourceMan = resourceManager;
		}
		return resourceMan;
	}

	[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
	internal static global::System.Globalization.CultureInfo GetResourceCulture()
	{
		return resourceCulture;
	}

	[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
	internal static void SetResourceCulture(global::System.Globalization.CultureInfo culture)
	{
		// Because the field is static and shared, the new culture applies to all later lookups on
		// every thread.
		resourceCulture = culture;
	}

	[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
	internal static global::System.Drawing.Bitmap GetBitmap1()
	{
		// GetObject returns null for a missing key, so the cast yields null; a stored value that
		// is not a Bitmap throws InvalidCastException instead.
		object obj = GetResourceManager().GetObject("logo_Page_1", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
	internal static string GetString1()
	{
		// Returns null when the key is absent, and GetString throws InvalidOperationException if
		// the stored value is not a string.
		return GetResourceManager().GetString("password_", resourceCulture);
	}

	[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
	internal static global::System.Drawing.Bitmap GetBitmap2()
	{
		object obj = GetResourceManager().GetObject("CL___", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
	internal static string GetString2()
	{
		return GetResourceManager().GetString("CL_DESCRIPTION", resourceCulture);
	}

	[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
	internal static string GetString3()
	{
		return GetResourceManager().GetString("machine_name_", resourceCulture);
	}

	[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
	internal static global::System.Drawing.Bitmap GetBitmap3()
	{
		object obj = GetResourceManager().GetObject("logo_Page_2", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
	internal static string GetString4()
	{
		return GetResourceManager().GetString("program_name_", resourceCulture);
	}

	[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
	internal static string GetString5()
	{
		return GetResourceManager().GetString("license_key_", resourceCulture);
	}

	[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
	internal static global::System.Drawing.Bitmap GetBitmap4()
	{
		// Behaves like the other bitmap getters: null for an absent key, a cast failure for a
		// non-bitmap value.
		object obj = GetResourceManager().GetObject("RE__", resourceCulture);
		return ((global::System.Drawing.Bitmap)(obj));
	}

	[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
	internal static string GetString6()
	{
		// Follows whatever culture SetResourceCulture last stored, falling back through the
		// neutral resources when no localized value exists.
		return GetResourceManager().GetString("RE_DESCRIPTION", resourceCulture);
	}
}
