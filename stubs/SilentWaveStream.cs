// Stand-in part shared by the REX and FLAC stand-ins: a wave stream of the decoded format and length
// that reads as silence, since the codecs of those formats are not rebuilt here.
using System;
using NAudio.Wave;

namespace Ixnerix.Breezer.Decoders
{
    public abstract class SilentWaveStream : WaveStream
    {
        private WaveFormat waveFormat = new WaveFormat();
        private long length;
        private long position;

        public override WaveFormat WaveFormat
        {
            get { return waveFormat; }
        }

        public override long Length
        {
            get { return length; }
        }

        public override long Position
        {
            get { return position; }
            set { position = Math.Max(0, Math.Min(value, length)); }
        }

        /// <summary>
        /// Sets the format and the length in sample frames that the file header tells.
        /// </summary>
        protected void SetFormat(WaveFormat format, long frames)
        {
            waveFormat = format;
            length = frames * format.BlockAlign;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int read = (int)Math.Min(count, length - position);
            Array.Clear(buffer, offset, read);
            position += read;
            return read;
        }
    }
}
