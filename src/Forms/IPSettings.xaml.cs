using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using VelteVel.Classes;
using Microsoft.Win32;

namespace VelteVel.Forms
{
    /// <summary>
    /// Interaction logic for IPSettings.xaml
    /// </summary>
    public partial class IPSettings : Window
    {
        private string settingsFolderPath;
        private string settingsFilePath;
        public IPSettings()
        {
            InitializeComponent();

            // Set settings file path
            settingsFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ValroNix");
            // This is the same ValroNix folder as the database, which App creates at start.
            settingsFilePath = Path.Combine(settingsFolderPath, "Settings.config");

            // Load IP address from settings file if available
            InitializeIPTextBox();
        }

        private void InitializeIPTextBox()
        {
            try
            {
                if (File.Exists(settingsFilePath))
                {
                    string fileContent = File.ReadAllText(settingsFilePath);
                    // Only a file containing the exact key text that SaveIPAddress writes is read.
                    // Anything else leaves the box empty.
                    if (ContainsIPAddress(fileContent))
                    {
                        string ipAddress = ExtractIPAddress(fileContent);
                        txtIP.Text = ipAddress;
                    }
                    else
                    {
                        txtIP.Text = ""; // Clear the IP text box if the file format is incorrect
                    }
                }
                else
                {
                    txtIP.Text = ""; // Clear the IP text box if the file does not exist
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading IP address: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private bool ContainsIPAddress(string content)
        {
            // Check if the content contains the correct format
            return content.Contains("<add key=\"IP\" ");
        }

        private string ExtractIPAddress(string content)
        {
            // Extract the IP address from the content
            int startIndex = content.IndexOf("value=\"") + "value=\"".Length;
            int endIndex = content.IndexOf("\"", startIndex);
            string ipAddress = content.Substring(startIndex, endIndex - startIndex);
            return ipAddress;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Cleaning runs before the empty check, so input made only of spaces or slashes counts
            // as empty.
            string ipAddress = CleanIPAddress(txtIP.Text);

            // Validate the entered IP address
            if (string.IsNullOrWhiteSpace(ipAddress))
            {
                MyMessage.Show("Warning", "Please enter an IP address with a port.", "OK", 1);
                return;
            }

            string ipPattern = @"^http:\/\/\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}:\d{1,5}$"; // Regex pattern for IP address with port

            // Check if the input matches the pattern
            if (!Regex.IsMatch(ipAddress, ipPattern))
            {
                MyMessage.Show("Warning", "Please enter a valid IP address with a port.", "OK", 1);
            }
            else
            {
                // Add format to IP address 
                string formattedIPAddress = FormatIPAddress(ipAddress);

                // Save the IP address to the text file
                SaveIPAddress(formattedIPAddress);
                MyMessage.Show("Success", "IP Address saved successfully.", "Ok", 1);
                Close();
            }
        }
        private string CleanIPAddress(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return string.Empty;

            // Trim whitespace
            string cleaned = input.Trim();

            // Remove only trailing slashes
            cleaned = cleaned.TrimEnd('/');

            if (cleaned.StartsWith("http://"))
            {
                cleaned = "http://" + cleaned.Substring(7).TrimStart('/');
            }
            else
            {
                // Remove all leading slashes
                cleaned = cleaned.TrimStart('/');
            }

            return cleaned;
        }

        private string FormatIPAddress(string ipAddress)
        {
            // Input given correct so no need to add format
            if (!ipAddress.StartsWith("http://"))
            {
                return "http://" + ipAddress;
            }
            else
                return ipAddress;

        }

        private void SaveIPAddress(string ipAddress)
        {
            try
            {
                // This layout must keep the key text with its trailing space, and the IP value as
                // the first value attribute, or ContainsIPAddress and ExtractIPAddress can no
                // longer read it back.
                string content = $"<configuration>\n\t<appSettings>\n\t\t<add key=\"IP\" value=\"{ipAddress}\"/>\n\t</appSettings>\n</configuration>";
                File.WriteAllText(settingsFilePath, content);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error saving IP address: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }



        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}
