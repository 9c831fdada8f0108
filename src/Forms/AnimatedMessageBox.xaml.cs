/*
 * Shows a message in a topmost window at the top of the screen and closes it once its fade
 * animation ends. The static ShowAnimatedMessageBox creates the window at opacity 0, positions it
 * and shows it without blocking. The Loaded handler then runs the FadeInOutStoryboard resource,
 * and its Completed handler closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace VelteVel.Forms
{
    /// <summary>
    /// Interaction logic for AnimatedMessageBox.xaml
    /// </summary>
    public partial class AnimatedMessageBox : Window
    {
        public AnimatedMessageBox(string message)
        {
            InitializeComponent();
            MessageTextBlock.Text = message;
            Loaded += AnimatedMessageBox_Loaded;
        }

        private void AnimatedMessageBox_Loaded(object sender, RoutedEventArgs e)
        {
            var storyboard = (Storyboard)Resources["FadeInOutStoryboard"];
            // Closing on Completed means the window lasts only as long as the storyboard runs.
            storyboard.Completed += FadeInOutStoryboard_Completed;
            storyboard.Begin(this);
        }

        private void FadeInOutStoryboard_Completed(object sender, EventArgs e)
        {
            Close();
        }

        public static void ShowAnimatedMessageBox(string message)
        {
            var messageBox = new AnimatedMessageBox(message)
            {
                Topmost = true,
                Opacity = 0
            };

            // Position at the top
            var workingArea = SystemParameters.WorkArea;
            // Centres the window horizontally: a 1920-wide work area and a 400-wide window give
            // Left = 760.
            messageBox.Left = (workingArea.Width - messageBox.Width) / 2;
            messageBox.Top = 0;

            messageBox.Show();
        }
    }
}
