/*
 * Tests the email check and attachment saving. One theory feeds single well-formed addresses that
 * must pass; the other feeds empty, malformed or multiple addresses that must fail. Each test gets
 * its own temp folder, created in the constructor and removed with its contents in Dispose.
 */
using System;
using System.IO;
using Ixnerix.reView;
using Ixnerix.Shared;
using Xunit;

namespace Ixnerix.Tests
{
	public class ReViewSharedFunctionsTests : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), "Ixnerix.Tests." + Guid.NewGuid().ToString("N"));

		public ReViewSharedFunctionsTests()
		{
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		[Theory]
		[InlineData("someone@vendor.example")]
		[InlineData("first.last+tag@mail.vendor.example")]
		public void IsValidEmailAcceptsAddresses(string address)
		{
			Assert.True(SharedFunctions.IsValidEmail(address));
		}

		[Theory]
		[InlineData(null)]
		[InlineData("")]
		[InlineData("Someone Else")]
		[InlineData("someone@")]
		[InlineData("someone@vendor")]
		[InlineData("a@b@vendor.example")]
		[InlineData("one@vendor.example; two@vendor.example")]
		public void IsValidEmailRejectsWhatIsNoAddress(string address)
		{
			Assert.False(SharedFunctions.IsValidEmail(address));
		}

		[Fact]
		public void SaveAttachmentWritesWhereItIsTold()
		{
			string path = Path.Combine(folder, "report.pdf");

			// The attachment's own file name is ignored. The bytes land at the given path, which
			// is also returned.
			string written = SharedFunctions.SaveAttachment(new OutlookStorage.Attachment("original.pdf", new byte[] { 1, 2, 3 }), path);

			Assert.Equal(path, written);
			Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(path));
		}
	}
}
