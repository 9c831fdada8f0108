/*
 * Filters keystrokes for a numeric-style text box. KeyDown marks disallowed keys as handled so
 * they never reach the box, and it blocks a second period, slash or quote character. Three static
 * ids are kept alongside it for shared use.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace VelteVel.Classes
{
    public static class Validations
    {
        public static void KeyDown(KeyEventArgs e, TextBox MyText)
        {
            //Shift Key is Pressed
            bool shiftpressed = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

            // Rejects any shifted key except Oem7, and any key other than the main and numpad
            // digits, period, slash, quote, the arrow keys and Backspace; Tab, with or without
            // Shift, is never rejected.
            if ((shiftpressed && e.Key != Key.Oem7) ||
                (e.Key != Key.NumPad9 && e.Key != Key.NumPad8 && e.Key != Key.NumPad7 &&
               e.Key != Key.NumPad6 && e.Key != Key.NumPad5 && e.Key != Key.NumPad4 &&
               e.Key != Key.NumPad3 && e.Key != Key.NumPad2 &&
               e.Key != Key.NumPad1 && e.Key != Key.NumPad0 && e.Key != Key.D0 &&
               e.Key != Key.D9 && e.Key != Key.D8 && e.Key != Key.D7 && e.Key != Key.D6 &&
               e.Key != Key.D5 && e.Key != Key.D4 && e.Key != Key.D3 && e.Key != Key.D2 &&
               e.Key != Key.D1 && e.Key != Key.OemPeriod && e.Key != Key.Oem2 && e.Key != Key.LeftShift &&
               e.Key != Key.Oem7 && e.Key != Key.Right && e.Key != Key.Left && e.Key != Key.Back) && e.Key != Key.Tab)
            {
                e.Handled = true;
            }
            else
            {

                // Oem7 maps to a double quote when Shift is held and to a single quote otherwise,
                // so each quote character can appear once. Only the Oem7 branch reads this value.
                string keyPressed = (e.Key == Key.Oem7 ? (shiftpressed ? "\"" : "'") : e.Key.ToString());
                if (e.Key == Key.OemPeriod && MyText.Text.Contains("."))
                {
                    e.Handled = true;
                }
                else if (e.Key == Key.Oem7 && MyText.Text.Contains(keyPressed))
                {
                    e.Handled = true;
                }
                else if (e.Key == Key.Oem2 && MyText.Text.Contains("/"))
                {
                    e.Handled = true;
                }

            }
        }

        public static int ComboRigID { get; set; }
        public static int ComboJobID { get; set; }
        public static int ClientID { get; set; }
    }
}
