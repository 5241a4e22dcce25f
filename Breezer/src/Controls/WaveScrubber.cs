/*
 * Draws a 400-column peak waveform of the chosen file, with orange lines for its cue points and a
 * red line for the Workspace player's position, and seeks that player on a left click. A change of
 * Media clears the old peaks and reads new ones on a worker task. The continuation runs back on
 * the UI thread and keeps the result only if Media still holds the same file. Each PositionChanged
 * of the player redraws the control, so the position line moves.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using NAudio.Wave;

namespace Ixnerix.Breezer.Controls
{
    /// <summary>
    /// The waveform of the chosen file, with its cue points and the playing position; a click
    /// seeks there.
    /// </summary>
    public class WaveScrubber : FrameworkElement
    {
        #region Private field/s

        /// <summary>
        /// The number of peak values read and drawn, whatever the control's width.
        /// </summary>
        private const int Columns = 400;
        private static readonly Pen wavePen = new Pen(Brushes.SteelBlue, 1);
        private static readonly Pen cuePen = new Pen(Brushes.Orange, 1);
        private static readonly Pen positionPen = new Pen(Brushes.Red, 1);
        private float[] peaks;

        #endregion

        public static readonly DependencyProperty MediaProperty =
            DependencyProperty.Register("Media", typeof(MediaFile), typeof(WaveScrubber), new UIPropertyMetadata(null, new PropertyChangedCallback(MediaChangedCallback)));

        public WaveScrubber()
        {
            Height = 60;
            Loaded += WaveScrubber_Loaded;
        }

        public MediaFile Media
        {
            get { return (MediaFile)GetValue(MediaProperty); }
            set { SetValue(MediaProperty, value); }
        }

        private void WaveScrubber_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= WaveScrubber_Loaded;
            if (DesignerDetector.IsDesignMode)
                return;

            // Read once at load, so a later change of the setting does not hide or show an already
            // loaded control.
            Visibility = Services.ServiceBase.Settings.ShowWaveScrubber ? Visibility.Visible : Visibility.Collapsed;
            Workspace.Player.PositionChanged += delegate { InvalidateVisual(); };
        }

        /// <summary>
        /// The peaks are read on a worker thread; a result for a file that is no longer chosen is
        /// dropped.
        /// </summary>
        private static void MediaChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            WaveScrubber scrubber = (WaveScrubber)sender;
            MediaFile media = scrubber.Media;
            // Cleared at once, so the previous file's waveform is not drawn while the new one is
            // read.
            scrubber.peaks = null;
            scrubber.InvalidateVisual();
            if (media == null)
                return;

            // FromCurrentSynchronizationContext captures the UI thread's context because this
            // callback runs on that thread, so peaks is only written there. A faulted read is
            // dropped and the waveform stays empty.
            Task.Factory.StartNew(() => ReadPeaks(media.FileName)).ContinueWith(task =>
            {
                if (scrubber.Media == media && !task.IsFaulted)
                {
                    scrubber.peaks = task.Result;
                    scrubber.InvalidateVisual();
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// The largest sample of each of the columns the file is cut into.
        /// </summary>
        private static float[] ReadPeaks(string fileName)
        {
            using (WaveStream reader = AudioPlayer.OpenReader(fileName))
            {
                ISampleProvider samples = reader.ToSampleProvider();
                // Counts the samples of all channels: bytes divided by bytes per frame, times
                // channels. A 10 s, 44.1 kHz, 16-bit stereo file has 1,764,000 bytes and a
                // BlockAlign of 4, so 441,000 frames and 882,000 samples. That gives 2,205 samples
                // per column.
                long total = reader.Length / reader.WaveFormat.BlockAlign * reader.WaveFormat.Channels;
                // At least one, so a file shorter than 400 samples still reads one sample per
                // column.
                float[] buffer = new float[Math.Max(1, total / Columns)];
                float[] result = new float[Columns];

                for (int column = 0; column < Columns; column++)
                {
                    int read = samples.Read(buffer, 0, buffer.Length);
                    // Columns past the end of the data keep a peak of 0.
                    if (read == 0)
                        break;
                    for (int i = 0; i < read; i++)
                        result[column] = Math.Max(result[column], Math.Abs(buffer[i]));
                }
                return result;
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            double width = ActualWidth, height = ActualHeight, middle = height / 2;
            drawingContext.DrawRectangle(Brushes.Black, null, new Rect(0, 0, width, height));
            if (peaks == null || Media == null)
                return;

            for (int column = 0; column < Columns; column++)
            {
                double x = column * width / Columns;
                // Each column is a vertical line centred on the middle; with a height of 60, a
                // peak of 0.5 spans y 15 to 45.
                drawingContext.DrawLine(wavePen, new Point(x, middle - peaks[column] * middle), new Point(x, middle + peaks[column] * middle));
            }

            AudioPlayer player = Workspace.Player;
            // Both checks keep the divisions below away from zero.
            if (Media.SamplesPerSecond > 0 && player.Length > TimeSpan.Zero)
            {
                foreach (CuePoint cue in Media.Cues)
                {
                    // Converts the cue from samples to seconds, then to a fraction of the player's
                    // length. A cue at 220,500 samples and 44,100 Hz is at 5 s, which on a 10 s
                    // length and a width of 400 lands at x 200.
                    double x = cue.Position / (double)Media.SamplesPerSecond / player.Length.TotalSeconds * width;
                    drawingContext.DrawLine(cuePen, new Point(x, 0), new Point(x, height));
                }
            }

            // Only the file the player holds gets a position line.
            if (player.CurrentFile == Media && player.Length > TimeSpan.Zero)
            {
                double x = player.Position.TotalSeconds / player.Length.TotalSeconds * width;
                drawingContext.DrawLine(positionPen, new Point(x, 0), new Point(x, height));
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            AudioPlayer player = Workspace.Player;
            if (player.CurrentFile == Media && ActualWidth > 0)
                player.Position = TimeSpan.FromSeconds(e.GetPosition(this).X / ActualWidth * player.Length.TotalSeconds);
        }
    }
}
