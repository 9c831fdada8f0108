using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using VelteVel.Classes;
using System.Linq;

namespace VelteVel.Forms
{
    public partial class BackupForm : Window
    {
        /// <summary>
        /// This is the same Documents\ValroNix folder that IPSettings uses for Settings.config.
        /// Backup reads this file and restore overwrites it.
        /// </summary>
        private readonly string dbFilePath = string.Concat(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "\\ValroNix\\LiftingGearDB.db");

        public BackupForm()
        {
            InitializeComponent();
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            // Open folder browser dialog to select a folder to save the backup
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                System.Windows.Forms.DialogResult result = dialog.ShowDialog();

                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    FolderPathTextBox.Text = dialog.SelectedPath;
                }
            }
        }

        private void btnTakeBackup_Click(object sender, RoutedEventArgs e)
        {
            // The box is read-only, so only the folder dialog fills it. Empty means no folder has
            // been chosen yet.
            if (string.IsNullOrEmpty(FolderPathTextBox.Text))
            {
                MessageBox.Show("Please select a folder to save the backup.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Backup names carry the time to the minute (yyyyMMdd_HHmm). Two backups into the same
            // folder within one minute get the same name, and the later copy replaces the earlier
            // one.
            try
            {
                // Create the backup file path (append timestamp to the backup file name)
                string backupFilePath = System.IO.Path.Combine(FolderPathTextBox.Text, "backup_" + DateTime.Now.ToString("yyyyMMdd_HHmm") + ".dat");


                // This check runs before copying, so a missing database gives a clear message
                // instead of the copy exception text.
                if (!System.IO.File.Exists(dbFilePath))
                {
                    System.Windows.MessageBox.Show("Database file not found.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Copy the database file to the backup folder
                System.IO.File.Copy(dbFilePath, backupFilePath, true);

                // Show success message
                System.Windows.MessageBox.Show("Backup completed successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                // Handle any errors and show an error message
                System.Windows.MessageBox.Show("Error while taking backup: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void BrowseRestoreButton_Click(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog())
            {
                dialog.Filter = "Backup Files (*.dat)|*.dat|All Files (*.*)|*.*";
                dialog.Title = "Select Backup File";
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    BackupFilePathTextBox.Text = dialog.FileName;
                   
                }
            }
        }

        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            // As with backup, the path comes only from the file dialog. That dialog also offers
            // All Files, so any file type can be chosen and copied over the database as is.
            if (string.IsNullOrEmpty(BackupFilePathTextBox.Text))
            {
                System.Windows.MessageBox.Show("Please select a backup file to restore.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            try
            {
                string backupFilePath = BackupFilePathTextBox.Text;

                if (!System.IO.File.Exists(backupFilePath))
                {
                    System.Windows.MessageBox.Show("Selected backup file not found.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Determine destination directory
                string destinationDir = Path.GetDirectoryName(dbFilePath);
                // File.Copy does not create missing folders, so the ValroNix folder is created
                // first when restoring onto a machine that has none.
                if (!Directory.Exists(destinationDir))
                {
                    Directory.CreateDirectory(destinationDir);
                }

                // Overwrite the database file with the backup
                System.IO.File.Copy(backupFilePath, dbFilePath, true);

                System.Windows.MessageBox.Show("Database restored successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                // Handle any errors and show an error message
                System.Windows.MessageBox.Show("Error while restoring backup: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
