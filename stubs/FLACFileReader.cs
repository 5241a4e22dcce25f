// Stand-in for a FLAC decoder, which no served package gives: it reads the format and the length from
// the STREAMINFO block; the audio is not decoded and reads as silence.
using System;
using System.IO;
using NAudio.Wave;

namespace Ixnerix.Breezer.Decoders
{
    public class FLACFileReader : SilentWaveStream
    {
        public FLACFileReader(string fileName)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(fileName)))
            {
                if (new string(reader.ReadChars(4)) != "fLaC")
                    throw new InvalidDataException("Not a FLAC file.");

                // Metadata blocks: 1 bit last-block, 7 bits type, 24 bits length, big-endian.
                bool last = false;
                while (!last)
                {
                    byte header = reader.ReadByte();
                    byte[] size = reader.ReadBytes(3);
                    last = (header & 0x80) != 0;
                    int length = (size[0] << 16) | (size[1] << 8) | size[2];
                    byte[] block = reader.ReadBytes(length);
                    if ((header & 0x7F) == 0)
                    {
                        ReadStreamInfo(block);
                        return;
                    }
                }
                throw new InvalidDataException("The FLAC file has no STREAMINFO block.");
            }
        }

        /// <summary>
        /// After 10 bytes of block and frame sizes: sample rate 20 bits, channels - 1 in 3 bits,
        /// bits per sample - 1 in 5 bits, total samples 36 bits.
        /// </summary>
        private void ReadStreamInfo(byte[] block)
        {
            ulong bits = 0;
            for (int i = 10; i < 18; i++)
                bits = (bits << 8) | block[i];

            int sampleRate = (int)(bits >> 44);
            int channels = (int)((bits >> 41) & 0x7) + 1;
            int bitsPerSample = (int)((bits >> 36) & 0x1F) + 1;
            long totalSamples = (long)(bits & 0xFFFFFFFFFUL);

            SetFormat(new WaveFormat(sampleRate, bitsPerSample, channels), totalSamples);
        }
    }
}
