/*
 * Carries one audio file's file-system facts, format, tempo, metadata flags, cue points and tags,
 * with each scalar stored through the base class's SetValue. FileName is the base Path.
 * SizeAsString is derived from Size, which is why the Size setter also announces a SizeAsString
 * change.
 */
using System;
using System.Collections.Generic;

namespace Ixnerix.Breezer
{
    /// <summary>
    /// An audio file of the list, with what the scan read from it.
    /// </summary>
    public class MediaFile : FileSystemItem
    {
        private long size;
        private DateTime created;
        private DateTime modified;
        private int tempo;
        private bool hasAcidMetadata;
        private bool hasMumaMetadata;
        private string chunkData;
        private int bitsPerSample;
        private int bitsPerSecond;
        private int samplesPerSecond;
        private int channels;
        private TimeSpan length;
        private string format;
        private string type;

        public MediaFile(string path)
            : base(path)
        {
            // Both collections are created here and have private setters, so they are never null
            // and callers fill them rather than replace them.
            Cues = new CuePointCollection();
            // Uses the default comparer, so tag keys are case-sensitive.
            Tags = new Dictionary<string, string>();
        }

        public MediaFile(string folder, string fileName)
            : this(System.IO.Path.Combine(folder, fileName))
        {
        }

        /// <summary>The full name of the file, as readers open it.</summary>
        public string FileName
        {
            get { return Path; }
        }

        public CuePointCollection Cues { get; private set; }
        public Dictionary<string, string> Tags { get; private set; }

        public long Size
        {
            get { return size; }
            // SizeAsString has no field of its own, so its change is raised by hand after the size
            // is stored.
            set { SetValue(ref size, value); OnPropertyChanged("SizeAsString"); }
        }

        /// <summary>The size in bytes, KB or MB, as the list shows it.</summary>
        public string SizeAsString
        {
            get
            {
                // Uses binary units and current-culture formatting. 500 gives "500 bytes" and 1536
                // gives "1.5 KB"; the "0.#" pattern drops a trailing zero, so 1024 gives "1 KB".
                // 2,621,440 gives "2.5 MB".
                if (size < 1024) return size + " bytes";
                if (size < 1024 * 1024) return (size / 1024.0).ToString("0.#") + " KB";
                return (size / (1024.0 * 1024.0)).ToString("0.##") + " MB";
            }
        }

        public DateTime Created
        {
            get { return created; }
            set { SetValue(ref created, value); }
        }

        public DateTime Modified
        {
            get { return modified; }
            set { SetValue(ref modified, value); }
        }

        /// <summary>Beats per minute; 0 when the file tells none.</summary>
        public int Tempo
        {
            get { return tempo; }
            set { SetValue(ref tempo, value); }
        }

        public bool HasAcidMetadata
        {
            get { return hasAcidMetadata; }
            set { SetValue(ref hasAcidMetadata, value); }
        }

        public bool HasMumaMetadata
        {
            get { return hasMumaMetadata; }
            set { SetValue(ref hasMumaMetadata, value); }
        }

        /// <summary>The description of the format and chunks that the scan read.</summary>
        public string ChunkData
        {
            get { return chunkData; }
            set { SetValue(ref chunkData, value); }
        }

        public int BitsPerSample
        {
            get { return bitsPerSample; }
            set { SetValue(ref bitsPerSample, value); }
        }

        public int BitsPerSecond
        {
            get { return bitsPerSecond; }
            set { SetValue(ref bitsPerSecond, value); }
        }

        /// <summary>
        /// WaveScrubber divides cue positions in samples by this to place them in time.
        /// </summary>
        public int SamplesPerSecond
        {
            get { return samplesPerSecond; }
            set { SetValue(ref samplesPerSecond, value); }
        }

        public int Channels
        {
            get { return channels; }
            set { SetValue(ref channels, value); }
        }

        public TimeSpan Length
        {
            get { return length; }
            set { SetValue(ref length, value); }
        }

        public string Format
        {
            get { return format; }
            set { SetValue(ref format, value); }
        }

        public string Type
        {
            get { return type; }
            set { SetValue(ref type, value); }
        }
    }
}
