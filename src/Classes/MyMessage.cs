/*
 * Shows modal messages through MyMessageBox. Show displays a plain message that can close itself
 * after a given number of seconds. ShowWithConfirmation adds a confirm button and returns the
 * box's Result.
 */
using VelteVel.Forms;
using System.Windows;

namespace VelteVel.Classes
{
    internal static class MyMessage
    {
        // Seconds the box stays open (0 waits for OK), passed as autoCloseSeconds.
        public static class MessageType
        {
            public const int error = 0;
            public const int warning = 0;
            public const int info = 3;
            public const int success = 3;
        }

        public static void Show(string Title, string Body, string Image, int autoCloseSeconds = 0)
        {
            MyMessageBox objM = new MyMessageBox(Title, Body, false, autoCloseSeconds);
            objM.SetContent(Title, Body, Image);
            objM.ShowDialog();
        }

        public static bool? ShowWithConfirmation(
            string title,
            string body,
            string image = null)
        {
            // SetContent supplies the real title and body, and the OK button is relabelled Cancel
            // so that it serves as the declining choice.
            var message = new MyMessageBox("Notice", "", false, 0);
            message.SetContent(title, body, image);
            message.BtnConfirm.Visibility = Visibility.Visible;
            message.BtnOk.Content = "Cancel";
            message.ShowDialog();

            return message.Result;
        }
    }
}
