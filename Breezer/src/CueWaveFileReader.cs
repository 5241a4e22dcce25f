using System;
using System.Collections.Generic;
using System.Text;
using NAudio.Wave;

namespace Ixnerix.Breezer
{
    /// <summary>
    /// NAudio's reader of WAV files with cues, which also reads the LIST/INFO texts and the ACID
    /// tempo of the file.
    /// </summary>
    public class CueWaveFileReader : NAudio.Wave.CueWaveFileReader
    {
        #region Private field/s

        private static readonly Encoding textEncoding = Encoding.GetEncoding("ISO-8859-1");

        #endregion

        public CueWaveFileReader(string fileName)
            : base(fileName)
        {
            Tags = new Dictionary<string, string>();
            AcidMetadata = new Dictionary<string, object>();
            MumaMetadata = new Dictionary<string, object>();

            foreach (RiffChunk chunk in ExtraChunks)
            {
                if (chunk.IdentifierAsString == "LIST")
                {
                    ReadInfoTexts(GetChunkData(chunk));
                }
                else if (chunk.IdentifierAsString == "acid" && chunk.Length >= 24)
                {
                    // 24 bytes, little-endian; the tempo is the float at offset 20.
                    AcidMetadata["Tempo"] = BitConverter.ToSingle(GetChunkData(chunk), 20);
                }
            }
        }

        #region Public property/ies

        /// <summary>The LIST/INFO texts by their four-letter identifier (INAM, IART, ICMT...).</summary>
        public Dictionary<string, string> Tags { get; private set; }

        public Dictionary<string, object> AcidMetadata { get; private set; }

        public bool HasAcidMetadata
        {
            get { return AcidMetadata.Count > 0; }
        }

        /// <summary>
        /// The layout of the MUMA chunk is not known, so nothing is read from it: it stays empty.
        /// </summary>
        public Dictionary<string, object> MumaMetadata { get; private set; }

        public bool HasMumaMetadata
        {
            get { return MumaMetadata.Count > 0; }
        }

        #endregion
        #region Private method/s

        /// <summary>
        /// An INFO list is the type "INFO" and then chunks of a text each, zero-terminated and padded
        /// to an even length. Lists of another type (such as the cue labels) are passed over.
        /// </summary>
        private void ReadInfoTexts(byte[] data)
        {
            if (data.Length < 4 || Encoding.ASCII.GetString(data, 0, 4) != "INFO")
                return;

            int offset = 4;
            while (offset + 8 <= data.Length)
            {
                string identifier = Encoding.ASCII.GetString(data, offset, 4);
                int size = BitConverter.ToInt32(data, offset + 4);
                offset += 8;
                if (size < 0 || offset + size > data.Length)
                    break;

                Tags[identifier] = textEncoding.GetString(data, offset, size).TrimEnd('\0');
                offset += size + (size & 1);
            }
        }

        #endregion
    }
}
