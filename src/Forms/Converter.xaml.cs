/*
 * Lets the user build a feet-and-inches length from three combo boxes and returns it through the
 * public Value field after the window closes. The constructor fills the feet and middle combos
 * with 0 to 99, adding an apostrophe or hyphen to each, and fills the inches combo with
 * sixty-fourths of an inch from InchesCollection. OK joins the three selections, so 5' plus 3-
 * plus 1/2" gives 5'3-1/2". The link sets Value to "Input" instead, and closing the window any
 * other way leaves Value null.
 */
using VelteVel.Classes;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace VelteVel.Forms
{
    /// <summary>
    /// Interaction logic for Converter.xaml
    /// </summary>
    public partial class Converter : Window
    {
        /// <summary>
        /// Stays null unless OK succeeds or the link is clicked; the caller reads it only after the
        /// window has closed.
        /// </summary>
        public string Value = null;
        public Converter()
        {
            InitializeComponent();
            GetComboValues();
        }
        public void GetComboValues()
        {
            try
            {
                // The bound of 100 gives feet and middle values from 0 through 99.
                for (int i = 0; i < 100; i++)
                {
                    CmboFeet.Items.Add(i.ToString() + "'");
                    CmboMid.Items.Add(i.ToString() + "-");
                }
                // The inches combo is bound through ItemsSource rather than filled with Items.Add,
                // so its items are the list InchesCollection returns.
                CmboInches.ItemsSource = InchesCollection();
            }
            catch (Exception ex)
            { MyMessage.Show("Exception", ex.Message, "Error", 0); }
        }

        public static List<string> InchesCollection()
        {
            List<string> tmpcol = new List<string>();
            // Some entries start with a space, and that space stays in the text the OK button
            // joins into Value.
            string[] arr = new string[] {
                  "0",
                    "1/64\""
   ,
                    "1/32\""
   ,
                    "3/64\""
   ,
                    "1/16\""
   ,
                    "5/64\""
   ,
                    "3/32\""
   ,
                    "7/64\""
   ,
                    "1/8\""
   ,
                    "9/64\""
   ,
                    "5/32\""
   ,
                    "11/64\""
   ,
                    "3/16\""
   ,
                    "13/64\""
   ,
                    " 7/32\""
   ,
                    " 15/64\""
   ,
                    " 1/4\""
   ,
                    " 17/64\""
   ,
                    " 9/32\""
   ,
                    " 19/64\""
   ,
                    "5/16\""
   ,
                    "21/64\""
   ,
                    "11/32\""
   ,
                    "23/64\""
   ,
                    " 3/8\""
   ,
                    " 25/64\""
   ,
                    " 13/32\""
   ,
                    " 27/64\""
   ,
                    " 7/16\""
   ,
                    " 29/64\""
   ,
                    " 15/32\""
   ,
                    "31/64\""
   ,
                    "1/2\""
   ,
                    "33/64\""
   ,
                    " 17/32\""
   ,
                    " 35/64\""
   ,
                    " 9/16\""
   ,
                    " 37/64\""
    ,
                    " 19/32\""
   ,
                    " 39/64\""
   ,
                    " 5/8\""
   ,
                    "41/64\""
   ,
                    "21/32\""
   ,
                    "43/64\""
   ,
                    " 11/16\""
   ,
                    " 45/64\""
   ,
                    " 23/32\""
   ,
                    " 47/64\""
   ,
                    " 3/4\""

   ,
                    " 49/64\""
   ,
                    " 25/32\""
   ,
                    "51/64\""
   ,
                    "13/16\""
   ,
                    "53/64\""
   ,
                    " 27/32\""
   ,
                    " 55/64\""
   ,
                    " 7/8\""
   ,
                    " 57/64\""
   ,
                    " 29/32\""
   ,
                    " 59/64\""
   ,
                    " 15/16\""
   ,
                    " 61/64\""
   ,
                    " 31/32\""
   ,
                    " 63/64\""

                };

            // Copies the entries in order, so index 0 is "0" and index 32 is 1/2".
            for (int i = 0; i < arr.Length; i++)
            {
                tmpcol.Add(arr[i]);
            }
            return tmpcol;
        }

        private void MyLink_Click(object sender, RoutedEventArgs e)
        {
            // "Input" lets the caller tell a link click apart from a measurement chosen with OK.
            Value = "Input";
            Close();
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // All three combos must have non-empty Text; if any is empty a message is shown, the
            // window stays open and Value is left unchanged.
            if (CmboFeet.Text != string.Empty && CmboInches.Text != string.Empty && CmboMid.Text != string.Empty)
            {
                Value = CmboFeet.Text + CmboMid.Text + CmboInches.Text;
                Close();
            }
            else
                MyMessage.Show("Select", "Select all the 3 Values", "Error", 1);
        }
    }

}
