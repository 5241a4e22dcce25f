/*
 * Tests the wave reader that reports cues, INFO tags and acid metadata, and also tests path
 * truncation. The main test writes a one-second wave file with two cues through the writer. It
 * then splices raw RIFF chunks in ahead of the writer's own chunks and checks what the reader
 * reports. The helpers build those chunks as byte arrays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Ixnerix.Breezer;
using NAudio.Wave;
using Xunit;

namespace Ixnerix.Tests
{
	public class CueWaveFileReaderTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test and calls Dispose after it, so the new GUID
		/// gives each test its own temp file.
		/// </summary>
		private readonly string fileName = Path.Combine(Path.GetTempPath(), "Ixnerix.Tests." + Guid.NewGuid().ToString("N") + ".wav");

		public void Dispose()
		{
			File.Delete(fileName);
		}

		[Fact]
		public void ReadsCuesInfoTagsAndAcidTempo()
		{
			using (CueWaveFileWriter writer = new CueWaveFileWriter(fileName, new WaveFormat(44100, 16, 1)))
			{
				// 44100 * 2 bytes is one second of 16-bit mono audio, so the cue at sample 22050
				// falls halfway.
				writer.Write(new byte[44100 * 2], 0, 44100 * 2);
				writer.AddCue(0, "Start");
				writer.AddCue(22050, "Half");
			}
			// Each INFO value ends in a zero byte. The acid data holds the tempo as a 32-bit float
			// after 20 zero bytes.
			InsertChunks(
				Chunk("LIST", Concat(Encoding.ASCII.GetBytes("INFO"), Chunk("INAM", Encoding.ASCII.GetBytes("Kick\0")), Chunk("IART", Encoding.ASCII.GetBytes("Ixnerix\0")))),
				Chunk("acid", Concat(new byte[20], BitConverter.GetBytes(128f))));

			using (Ixnerix.Breezer.CueWaveFileReader reader = new Ixnerix.Breezer.CueWaveFileReader(fileName))
			{
				Assert.Equal(2, reader.Cues.Count);
				Assert.Equal(22050, reader.Cues[1].Position);
				Assert.Equal("Half", reader.Cues[1].Label);
				Assert.Equal(new Dictionary<string, string>() { { "INAM", "Kick" }, { "IART", "Ixnerix" } }, reader.Tags);
				Assert.True(reader.HasAcidMetadata);
				Assert.Equal(128, Convert.ToInt32(reader.AcidMetadata["Tempo"]));
				Assert.False(reader.HasMumaMetadata);
			}
		}

		[Fact]
		public void AWaveWithoutMetadataGivesNone()
		{
			using (WaveFileWriter writer = new WaveFileWriter(fileName, new WaveFormat(44100, 16, 1)))
			{
				writer.Write(new byte[100], 0, 100);
			}

			using (Ixnerix.Breezer.CueWaveFileReader reader = new Ixnerix.Breezer.CueWaveFileReader(fileName))
			{
				// With no cue chunk the reader leaves Cues null rather than an empty list.
				Assert.Null(reader.Cues);
				Assert.Empty(reader.Tags);
				Assert.False(reader.HasAcidMetadata);
			}
		}

		/// <summary>
		/// A RIFF chunk: identifier, little-endian size, data and a pad byte for an odd size.
		/// </summary>
		private static byte[] Chunk(string identifier, byte[] data)
		{
			// data.Length & 1 is 1 only for an odd length, so the 5-byte name value becomes a
			// 14-byte chunk: 4 identifier, 4 size, 5 data, 1 pad.
			return Concat(Encoding.ASCII.GetBytes(identifier), BitConverter.GetBytes(data.Length), data, new byte[data.Length & 1]);
		}

		private static byte[] Slice(byte[] data, int offset, int count)
		{
			byte[] part = new byte[count];
			Array.Copy(data, offset, part, 0, count);
			return part;
		}

		private static byte[] Concat(params byte[][] parts)
		{
			MemoryStream stream = new MemoryStream();
			foreach (byte[] part in parts)
				stream.Write(part, 0, part.Length);
			return stream.ToArray();
		}

		/// <summary>
		/// Puts the chunks first in the RIFF body and corrects the RIFF size. (NAudio takes the cue
		/// labels from the last LIST chunk, which stays the writer's.)
		/// </summary>
		private void InsertChunks(params byte[][] chunks)
		{
			byte[] original = File.ReadAllBytes(fileName);
			byte[] file = Concat(Slice(original, 0, 12), Concat(chunks), Slice(original, 12, original.Length - 12));
			// The RIFF size counts everything after its own 8-byte header, so it is the new length
			// minus 8.
			BitConverter.GetBytes(file.Length - 8).CopyTo(file, 4);
			File.WriteAllBytes(fileName, file);
		}
	}

	public class BreezerSharedFunctionsTests
	{
		[Fact]
		public void TruncatePathKeepsTheEndOfALongPath()
		{
			// A path exactly at the limit stays whole. A 22-character path cut to 19 keeps its
			// last 16 characters after three dots.
			Assert.Equal(@"C:\Samples\Kicks", SharedFunctions.TruncatePath(@"C:\Samples\Kicks", 16));
			Assert.Equal(@"...ples\Drums\Kicks", SharedFunctions.TruncatePath(@"C:\Samples\Drums\Kicks", 19));
		}
	}
}
