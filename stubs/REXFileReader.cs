// Stand-in for Propellerhead's REX library, which can't be had here. It reads the REX2 container (IFF,
// big-endian): the format and length (SINF), the tempo (GLOB), the slices as cues (SLCE) and the
// creator texts (CREI, taken here as length-prefixed texts in the order name, copyright, URL, e-mail,
// free text). The audio (SDAT) is compressed by a codec this stand-in does not rebuild: it reads as
// silence.
using System;
using System.IO;
using System.Text;
using NAudio.Wave;

namespace Ixnerix.Breezer.Decoders
{
    public struct REXInfo
    {
        /// <summary>Tempo in beats per minute times 1000.</summary>
        public int fOriginalTempo;
    }

    public class REXCreatorInfo
    {
        public char[] fName = new char[0];
        public char[] fCopyright = new char[0];
        public char[] fURL = new char[0];
        public char[] fEmail = new char[0];
        public char[] fFreeText = new char[0];
    }

    public class REXFileReader : SilentWaveStream
    {
        private REXInfo rexInfo;
        private int channels = 2;
        private int sampleRate = 44100;
        private long frames;

        public REXFileReader(string fileName)
        {
            RexCreatorInfo = new REXCreatorInfo();
            Cues = new CueList();

            byte[] data = File.ReadAllBytes(fileName);
            ReadChunks(data, 0, data.Length);
            SetFormat(new WaveFormat(sampleRate, 16, channels), frames);
        }

        public REXInfo RexInfo
        {
            get { return rexInfo; }
        }

        public REXCreatorInfo RexCreatorInfo { get; private set; }

        /// <summary>The slices, at their offset in sample frames.</summary>
        public CueList Cues { get; private set; }

        /// <summary>
        /// Each chunk is a 4-byte tag, a 4-byte length, the data and a pad byte when the length is
        /// odd; a "CAT " chunk holds a 4-byte type and then chunks of its own.
        /// </summary>
        private void ReadChunks(byte[] data, int start, int end)
        {
            int offset = start;
            while (offset + 8 <= end)
            {
                string tag = Encoding.ASCII.GetString(data, offset, 4);
                int length = (int)ReadUInt32(data, offset + 4);
                int body = offset + 8;
                if (length < 0 || body + length > end)
                    throw new InvalidDataException("The REX chunk '" + tag + "' runs past its container.");

                switch (tag)
                {
                    case "CAT ":
                        ReadChunks(data, body + 4, body + length);
                        break;
                    case "GLOB":
                        rexInfo.fOriginalTempo = (int)ReadUInt32(data, body + 16);
                        break;
                    case "SINF":
                        channels = data[body];
                        sampleRate = (data[body + 4] << 8) | data[body + 5];
                        frames = ReadUInt32(data, body + 6);
                        break;
                    case "SLCE":
                        // A length of 1 marks a transient, not a slice.
                        if (ReadUInt32(data, body + 4) != 1)
                            Cues.Add(new Cue((int)ReadUInt32(data, body), "Slice " + (Cues.Count + 1)));
                        break;
                    case "CREI":
                        ReadCreatorTexts(data, body, body + length);
                        break;
                }
                offset = body + length + (length & 1);
            }
        }

        private void ReadCreatorTexts(byte[] data, int offset, int end)
        {
            char[][] texts = new char[5][];
            for (int i = 0; i < texts.Length; i++)
            {
                int length = offset + 4 <= end ? (int)ReadUInt32(data, offset) : 0;
                offset += 4;
                texts[i] = length > 0 && offset + length <= end ? Encoding.ASCII.GetChars(data, offset, length) : new char[0];
                offset += Math.Max(length, 0);
            }

            RexCreatorInfo.fName = texts[0];
            RexCreatorInfo.fCopyright = texts[1];
            RexCreatorInfo.fURL = texts[2];
            RexCreatorInfo.fEmail = texts[3];
            RexCreatorInfo.fFreeText = texts[4];
        }

        private static uint ReadUInt32(byte[] data, int offset)
        {
            return (uint)((data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3]);
        }
    }
}
