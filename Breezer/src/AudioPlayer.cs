using System;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Ixnerix.Breezer.Decoders;
using Ixnerix.Breezer.Services;
using NAudio.CoreAudioApi;
using NAudio.Wave;

namespace Ixnerix.Breezer
{
    /// <summary>
    /// Plays one media file through the output that Settings.AudioDriver names: "WASPI",
    /// "DirectSound", an ASIO driver, or else the default wave out device.
    /// </summary>
    public class AudioPlayer
    {
        #region Private field/s

        private IWavePlayer output;
        private WaveStream reader;
        private DispatcherTimer positionTimer;
        private bool stopRequested;

        #endregion

        public AudioPlayer(string name)
        {
            Name = name;
        }

        #region Public property/ies

        public string Name { get; private set; }

        /// <summary>Start again from the beginning when the end is reached.</summary>
        public bool Loop { get; set; }

        public MediaFile CurrentFile { get; private set; }

        public bool IsPlaying
        {
            get { return output != null && output.PlaybackState == PlaybackState.Playing; }
        }

        public TimeSpan Length
        {
            get { return reader == null ? TimeSpan.Zero : reader.TotalTime; }
        }

        /// <summary>The playing position; setting it seeks.</summary>
        public TimeSpan Position
        {
            get { return reader == null ? TimeSpan.Zero : reader.CurrentTime; }
            set
            {
                if (reader == null)
                    return;
                reader.CurrentTime = value;
                OnPositionChanged();
            }
        }

        #endregion
        #region Public event/s

        public event EventHandler<PlayerEventArgs> PlaybackStarted;
        public event EventHandler<PlayerEventArgs> PlaybackStopped;

        /// <summary>Raised while playing, for the scrubbers and the other views of the position.</summary>
        public event EventHandler PositionChanged;

        #endregion
        #region Public method/s

        /// <summary>
        /// Starts the timer that tells the views the position while playing.
        /// </summary>
        public void InitializeVisualizationEngine()
        {
            positionTimer = new DispatcherTimer(DispatcherPriority.Render);
            positionTimer.Interval = TimeSpan.FromMilliseconds(50);
            positionTimer.Tick += delegate { OnPositionChanged(); };
        }

        /// <summary>
        /// Stops what plays and opens the file; null leaves the player empty.
        /// </summary>
        public void Load(MediaFile file, bool fromUI)
        {
            if (IsPlaying)
                Stop(fromUI);
            Close();

            CurrentFile = file;
            if (file == null)
                return;

            reader = OpenReader(file.FileName);
            output = CreateOutput();
            output.PlaybackStopped += output_PlaybackStopped;
            output.Init(reader);
            OnPositionChanged();
        }

        public void Play(bool fromUI)
        {
            if (output == null)
                return;

            if (reader.Position >= reader.Length)
                reader.Position = 0;
            output.Play();
            if (positionTimer != null)
                positionTimer.Start();

            EventHandler<PlayerEventArgs> handler = PlaybackStarted;
            if (handler != null) { handler(this, new PlayerEventArgs(fromUI)); }
        }

        /// <summary>
        /// Stops and goes back to the beginning.
        /// </summary>
        public void Stop(bool fromUI)
        {
            if (output == null)
                return;

            // The output tells its own stop later; it is not the end of the file.
            stopRequested = IsPlaying;
            output.Stop();
            reader.Position = 0;
            OnStopped(fromUI);
        }

        /// <summary>
        /// Opens a reader of the file by its extension.
        /// </summary>
        public static WaveStream OpenReader(string fileName)
        {
            switch (Path.GetExtension(fileName).ToLower())
            {
                case ".mp3": return new Mp3FileReader(fileName);
                case ".wav": return new WaveFileReader(fileName);
                case ".aif":
                case ".aiff": return new AiffFileReader(fileName);
                case ".flac": return new FLACFileReader(fileName);
                case ".rex":
                case ".rx2":
                case ".rx1":
                case ".rcy": return new REXFileReader(fileName);
                default: throw new NotSupportedException("The file type of '" + fileName + "' can not be played.");
            }
        }

        #endregion
        #region Private method/s

        private static IWavePlayer CreateOutput()
        {
            string driver = ServiceBase.Settings.AudioDriver;
            if (driver == "WASPI")
                return new WasapiOut(AudioClientShareMode.Shared, 200);
            if (driver == "DirectSound")
                return new DirectSoundOut();
            if (!string.IsNullOrEmpty(driver) && Context.AsioDrivers.Contains(driver))
                return new AsioOut(driver);
            return new WaveOutEvent();
        }

        /// <summary>
        /// Only the end of the file counts here: Stop has already told the handlers when the user
        /// or the program stopped.
        /// </summary>
        private void output_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            if (sender != output)
                return;
            if (stopRequested)
            {
                stopRequested = false;
                return;
            }

            if (Loop)
            {
                reader.Position = 0;
                output.Play();
                return;
            }

            OnStopped(false);
        }

        private void OnStopped(bool fromUI)
        {
            if (positionTimer != null)
                positionTimer.Stop();
            OnPositionChanged();

            EventHandler<PlayerEventArgs> handler = PlaybackStopped;
            if (handler != null) { handler(this, new PlayerEventArgs(fromUI)); }
        }

        private void OnPositionChanged()
        {
            EventHandler handler = PositionChanged;
            if (handler != null) { handler(this, EventArgs.Empty); }
        }

        private void Close()
        {
            if (output != null)
            {
                output.PlaybackStopped -= output_PlaybackStopped;
                output.Dispose();
                output = null;
            }
            // The detached output's own stop never arrives, so the next output starts with none pending.
            stopRequested = false;
            if (reader != null)
            {
                reader.Dispose();
                reader = null;
            }
        }

        #endregion
    }
}
