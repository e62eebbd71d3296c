using System;
using System.Windows;
using System.Windows.Media;
using Timer = System.Windows.Forms.Timer;

namespace Telvonex.QRManager.Tasks
{
    /// <summary>
    /// Interaction logic for NotificationWindow.xaml
    /// </summary>
    public partial class NotificationWindow : Window, IDisposable
    {
        private readonly Timer timer = new Timer();
        private float counter;
        private TimeSpan fadeTime = new TimeSpan(0, 0, 2);

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationWindow"/> class.
        /// </summary>
        /// <param name="windowLocation">the location of the window.</param>
        /// <param name="timeToFade">the time to fade.</param>
        public NotificationWindow(Point windowLocation, TimeSpan timeToFade = default)
        {
            ShowInTaskbar = false;
            InitializeComponent();
            // This uses the XAML size, 200 by 40, because SetText runs later and does not move the
            // window.
            Left = windowLocation.X - Width + 150;
            Top = windowLocation.Y - Height - 20;
            
            timer.Start();
            timer.Interval = 100;
            timer.Tick += Timer_Tick;

            AnimationFrames1.KeyFrames[0].KeyTime = new TimeSpan(0, 0, 0, 0);
            AnimationFrames1.KeyFrames[1].KeyTime = new TimeSpan(0, 0, 0, 0, 500);

            // A zero TimeSpan is the default value, so passing zero keeps the two-second fade.
            if (timeToFade != default)
            {
                fadeTime = timeToFade;
            }

            // The fade-out holds full opacity until one second before fadeTime, then reaches zero
            // at fadeTime.
            AnimationFrames2.KeyFrames[0].KeyTime = fadeTime - new TimeSpan(0, 0, 0, 1);
            AnimationFrames2.KeyFrames[1].KeyTime = fadeTime;
            Topmost = true;
        }

        /// <summary>
        /// Set the text.
        /// </summary>
        /// <param name="textToSet">the text to set.</param>
        /// <param name="useMultipleLines">uses multiple lines.</param>
        public void SetText(string textToSet, bool useMultipleLines = false)
        {
            double blockWidth;
            Width = blockWidth = MeasureString(textToSet).Width + 75;

            if (useMultipleLines)
            {
                // Example: a 425-wide measurement gives blockWidth 500, so multiplyValue is 2,
                // making the window 80 high and 250 wide.
                int multiplyValue = (int)blockWidth / 200;
                // Short text gives 0 here; clamping to 1 leaves the size unchanged and keeps the
                // division below from dividing by zero.
                if (multiplyValue < 1)
                {
                    multiplyValue = 1;
                }

                Height *= multiplyValue;
                Width /= multiplyValue;
            }

            NotificationText.Text = textToSet;
        }

        /// <summary>
        /// Call and dispose.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose the timer.
        /// </summary>
        /// <param name="disposing">disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer.Dispose();
            }
        }

        /// <summary>
        /// Timer tick for fade out.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="e">the e.</param>
        private void Timer_Tick(object sender, EventArgs e)
        {
            counter += 0.1f;
            // Each tick adds 0.1, so with the two-second default the window closes once counter
            // passes 3, about three seconds after opening.
            if (counter > fadeTime.TotalSeconds + 1)
            {
                timer.Stop();
                timer.Dispose();
                Close();
            }
        }

        /// <summary>
        /// Measure string on NotificationWindow notification.
        /// </summary>
        /// <param name="candidate">The candidate.</param>
        /// <returns>size.</returns>
        private Size MeasureString(string candidate)
        {
            FormattedText formattedText = new FormattedText(
                candidate,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(NotificationText.FontFamily, NotificationText.FontStyle, NotificationText.FontWeight, NotificationText.FontStretch),
                NotificationText.FontSize,
                Brushes.Black,
                new NumberSubstitution(), 
                1);

            return new Size(formattedText.Width, formattedText.Height);
        }
    }
}
