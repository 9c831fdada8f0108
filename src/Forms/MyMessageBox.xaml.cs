/*
 * Shows a notice or confirmation window pinned to the top centre of the primary screen, which
 * slides down and fades in once loaded, then slides up and fades out before it closes. It closes
 * through the Ok or Confirm button, which sets Result, or through a one-shot timer when
 * autoCloseSeconds is positive. Every close path goes through CloseWithFade, which calls Close
 * only when the fade finishes.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace VelteVel.Forms
{
    public partial class MyMessageBox : Window
    {
        public static int Checker = 0;
        public static int Confirmation = 0;
        public int AutoCloseSeconds { get; set; } = 1;

        public MyMessageBox(string title = "Notice", string message = "", bool isConfirmation = false, int autoCloseSeconds = 0)
        {
            InitializeComponent();

            WindowStartupLocation = WindowStartupLocation.Manual;
            Top = 0;
            // Centres the window horizontally using its Width; for example, a 400-wide window on a
            // 1920-wide screen gets Left 760.
            Left = (SystemParameters.PrimaryScreenWidth - this.Width) / 2;

            Title.Text = title;
            Message.Text = message;

            if (isConfirmation)
            {
                BtnConfirm.Visibility = Visibility.Visible;
                // In confirmation mode the Ok button reads Cancel but still sets Result to false.
                BtnOk.Content = "Cancel";
            }

            // Zero or a negative value starts no timer, so the window stays open until a button is
            // clicked.
            if (autoCloseSeconds > 0)
            {
                this.AutoCloseSeconds = autoCloseSeconds;
                StartAutoCloseTimer();
            }

            // Set initial opacity and position
            this.Opacity = 0;
            
            // Moves the container upward before Loaded so it does not show at its resting place
            // before the slide-in begins.
            if (MessageContainer.RenderTransform is System.Windows.Media.TranslateTransform transform)
                transform.Y = -300;

            this.Loaded += MyMessageBox_Loaded;
        }

        /// <summary>
        /// ActualHeight is known only after layout, which is why the slide starts here; it ends at
        /// 10, just below the top edge.
        /// </summary>
        private void MyMessageBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Fade in and bounce animation
            var bounceAnimation = new DoubleAnimation
            {
                From = -MessageContainer.ActualHeight,
                To = 10,
                Duration = TimeSpan.FromMilliseconds(400),
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut }
            };

            if (MessageContainer.RenderTransform is System.Windows.Media.TranslateTransform transform)
            {
                transform.BeginAnimation(System.Windows.Media.TranslateTransform.YProperty, bounceAnimation);
            }

            var fadeInAnimation = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromMilliseconds(400)
            };
            this.BeginAnimation(UIElement.OpacityProperty, fadeInAnimation);
        }

        private void StartAutoCloseTimer()
        {
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(AutoCloseSeconds);
            timer.Tick += (s, e) =>
            {
                // Stopping first makes the tick run once; otherwise it would call CloseWithFade
                // again every interval.
                timer.Stop();
                CloseWithFade();
            };
            timer.Start();
        }
        private void CloseWithFade()
        {
            var fadeOutAnimation = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(300));

            // With no From value, the slide starts from the container's current Y, wherever the
            // earlier animation left it.
            var slideUpAnimation = new DoubleAnimation()
            {
                To = -MessageContainer.ActualHeight,
                Duration = TimeSpan.FromMilliseconds(300),
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseIn }
            };

            // Close waits for the 300 ms fade, which runs as long as the slide.
            fadeOutAnimation.Completed += (s, e) => this.Close();

            if (MessageContainer.RenderTransform is System.Windows.Media.TranslateTransform transform)
            {
                transform.BeginAnimation(System.Windows.Media.TranslateTransform.YProperty, slideUpAnimation);
            }
            this.BeginAnimation(UIElement.OpacityProperty, fadeOutAnimation);
        }

        public void SetContent(string title, string body, string imageName = null)
        {
            Title.Text = title;
            Message.Text = body;
        }
        /// <summary>
        /// Stays null when the timer closes the window; it is false for Ok or Cancel and true for
        /// Confirm.
        /// </summary>
        public bool? Result { get; private set; }
        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            Result = false;
            CloseWithFade();
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            Result = true;
            CloseWithFade();
        }

    }
}
