/*
 * Hosts the main window, where a collapsible sidebar swaps inspection, setup and detail views into
 * one content control, and a toggle button reopens the sidebar. On construction it copies the job,
 * rig and client IDs from FetchDataParam into Validations. It then opens the pipe item inspection
 * view when DataAccess.DataChecker returns 1 for the inspection table. The Checker field records
 * whether that routine runs at startup or from a click, which decides what appears when that check
 * fails. Signing out returns to a Login window, while closing this window shuts down the
 * application.
 */
using VelteVel.Classes;
using VelteVel.Properties;
using VelteVel.UserControls;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace VelteVel.Forms
{
    /// <summary>
    /// Interaction logic for MainMenu.xaml
    /// </summary>
    public partial class MainMenu : Window
    {
        /// <summary>
        /// Holds "OnLoad" during construction and "OnClick" after the drill pipe inspection button
        /// is used. DrillPipeInspection compares it as an exact string.
        /// </summary>
        public string Checker = null;
        public Login login = new Login();
        public MainMenu()
        {
            InitializeComponent();
           // Must be set before DrillPipeInspection runs, so that a startup without inspection
           // data only shows lblmsg and leaves the content area alone.
           Checker = "OnLoad";
            DrillPipeInspection();


            this.MouseDown += Window_MouseDown;
        }
        public void StartFadeInAnimation(UIElement element)
        {
            // Access the fade-in animation defined in XAML resources
            var fadeInStoryboard = this.FindResource("FadeInStoryboard") as Storyboard;

            // Set the target element to animate
            if (fadeInStoryboard != null)
            {
                // The one shared storyboard is retargeted on each call, so it animates the last
                // element passed. FindResource throws when the key is missing, so the null check
                // only covers a resource that is not a Storyboard.
                Storyboard.SetTarget(fadeInStoryboard, element);

                // Start the animation
                fadeInStoryboard.Begin();
            }
        }

        /// <summary>
        /// Reads only row 0 of FetchDataParam, and an empty table keeps the previous IDs. If a
        /// column fails Convert.ToInt32 (DBNull, for example), the IDs assigned before it remain
        /// changed and MyMessage reports the error.
        /// </summary>
        public void RetrieveIDs()
        {
            try
            {
                string query = "Select * from FetchDataParam";
                DataTable dtbl = DataAccess.GetDataTable(query);
                if(dtbl.Rows.Count>0)
                {
                    // Example: a jobNo of "17" stored as text becomes ComboJobID 17.
                    Validations.ComboJobID = Convert.ToInt32(dtbl.Rows[0]["jobNo"]);
                    Validations.ComboRigID = Convert.ToInt32(dtbl.Rows[0]["rigId"]);
                    Validations.ClientID = Convert.ToInt32(dtbl.Rows[0]["clientId"]);
                }

            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception", ex.Message, "Error", MyMessage.MessageType.error);
            }
        }
        /// <summary>
        /// Refreshes the IDs first, so views opened afterwards see the current job, rig and client.
        /// Any result from DataChecker other than 1 shows lblmsg, and the inspection view still
        /// opens in that case only when Checker is "OnClick".
        /// </summary>
        public void DrillPipeInspection()
        {
            try
            {
                RetrieveIDs();
                string query = $@"Select * from Pipe_Item_Inspections";

                if (DataAccess.DataChecker(query) == 1)
                {
                    lblmsg.Visibility = Visibility.Hidden;
                    DataTable dtbl = DataAccess.GetDataTable(query);
                    PipeItemInspection drillPipeInspection = new PipeItemInspection();
                    // Content is replaced only when the lookup casts to a MainMenu, so a null
                    // result leaves the content area unchanged without any error.
                    MainMenu mainMenuWindow = Window.GetWindow(this) as MainMenu;
                    if (mainMenuWindow != null) // Check if the window exists
                    {
                        mainMenuWindow.contentControl.Content = drillPipeInspection;
                    }
                }
                else
                {
                    // With Checker at "OnLoad", an empty result leaves the content area as it was,
                    // and only the label appears.
                    if (Checker == "OnClick")
                    {
                        PipeItemInspection drillPipeInspection = new PipeItemInspection();
                        MainMenu mainMenuWindow = Window.GetWindow(this) as MainMenu;
                        if (mainMenuWindow != null) // Check if the window exists
                        {
                            mainMenuWindow.contentControl.Content = drillPipeInspection;
                        }
                    }
                    lblmsg.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception", ex.Message, "Error", MyMessage.MessageType.error);
            }
        }
        private void BtnRigs_Click(object sender, RoutedEventArgs e)
        {
            contentControl.Content = new UserControls.Rigs();
            StartFadeInAnimation(contentControl);
        }

        private void BtnSignOut_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs before the window switch, so a failure here skips the switch and only shows
                // the error box.
                ClearDataBase.DeleteAllNew();
                Forms.Login login = new Forms.Login();
                // Saved credentials are cleared only when the remember-me setting is off.
                // Otherwise they are left as stored.
                if (Properties.Settings.Default.RemembermeChk == false)
                {
                    login.ClearCredentials();
                }

                // Hidden rather than closed, because Window_Closing shuts the whole application
                // down, which would also end the new login window.
                this.Hide();
                login.Show();
            }
            catch (Exception ex)
            {
                // Handle any exceptions that may occur during the process
                MessageBox.Show("Error signing out: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void BtnFetchData_Click(object sender, RoutedEventArgs e)
        {
            contentControl.Content = new FetchData();
            StartFadeInAnimation(contentControl);
            HideSidebarMenu();
            MenuToggleButton.Visibility = Visibility.Visible;
        }

        private void BtnDrillPipeInspection_Click(object sender, RoutedEventArgs e)
        {
            SidebarMenu.Visibility = Visibility.Collapsed;
            MenuToggleButton.Visibility = Visibility.Visible;
            try
            {
                // Puts DrillPipeInspection into click mode, so the inspection view opens even when
                // DataChecker does not return 1.
                Checker = "OnClick";
                DrillPipeInspection();
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception", ex.Message, "Error", MyMessage.MessageType.error);
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Ends the process even while other windows, such as a Login shown at sign-out, are
            // still open.
            System.Windows.Application.Current.Shutdown();
        }

        private void MenuToggleButton_Click(object sender, RoutedEventArgs e)
        {
           if (SidebarMenu.Visibility == Visibility.Collapsed)
            {
                ShowSidebarMenu();
            }
            else
            {
                HideSidebarMenu();
            }
        }


        private void ShowSidebarMenu()
        {
            // Show the SidebarMenu
            SidebarMenu.Visibility = Visibility.Visible;
            MenuToggleButton.Visibility = Visibility.Collapsed;
            // HideSidebarMenu does not restore the toggle, so callers that need it back set
            // MenuToggleButton visible themselves, as BtnFetchData_Click does.
            SidebarMenu.Focus(); // Ensure focus is set on SidebarMenu to capture clicks elsewhere
        }
        private void HideSidebarMenu()
        {
            SidebarMenu.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The detail views open without the FetchData selection check that the inspection buttons
        /// apply, and each one closes the sidebar.
        /// </summary>
        private void wellDetailsBtn_Click(object sender, RoutedEventArgs e)
        {
           
            WellDetails wellDetails = new WellDetails();
            // Set the content of the contentControl to the instance of WellDetails
            contentControl.Content = wellDetails;
            SidebarMenu.Visibility = Visibility.Collapsed;
            MenuToggleButton.Visibility = Visibility.Visible;
        }

        private void pipeInspectionDetailsBtn_Click(object sender, RoutedEventArgs e)
        {
            PipeInspectionTools pipeInspectionTools = new PipeInspectionTools();
            // Set the content of the contentControl to the instance of PipeInspectionTools
            contentControl.Content = pipeInspectionTools;
            SidebarMenu.Visibility = Visibility.Collapsed;
            MenuToggleButton.Visibility = Visibility.Visible;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            SidebarMenu.Visibility = Visibility.Collapsed;
            MenuToggleButton.Visibility = Visibility.Visible;
        }
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A press anywhere outside the sidebar, including the content area, collapses it and
            // brings the toggle back.
            if (!SidebarMenu.IsMouseOver)
            {
                SidebarMenu.Visibility = Visibility.Collapsed;
                MenuToggleButton.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Opens the inspection view only when a newly built FetchData already has a client, rig
        /// and job selected, and otherwise places lblmsg in the content area. The check reads that
        /// new instance, not any FetchData currently on screen, so the result depends on what
        /// FetchData selects when it is constructed.
        /// </summary>
        private void dasboardLink_Click(object sender, RoutedEventArgs e)
        {

            PipeItemInspection drillPipeInspection = new PipeItemInspection();
            FetchData fetchdata = new FetchData();
            if (fetchdata.CmboClient.SelectedItem != null && fetchdata.CmboRig.SelectedItem != null &&fetchdata.CmboJob.SelectedItem != null)
            {
                contentControl.Content = drillPipeInspection;
                SidebarMenu.Visibility = Visibility.Collapsed;
                MenuToggleButton.Visibility = Visibility.Visible;
            }
            else
            {
                contentControl.Content = lblmsg;
                SidebarMenu.Visibility = Visibility.Collapsed;
                MenuToggleButton.Visibility = Visibility.Visible;
            }
        }

        private void btnBackup_Click(object sender, RoutedEventArgs e)
        {
            BackupForm backupForm = new BackupForm();
            // ShowDialog blocks here until the backup window closes, and the main window stays
            // inactive meanwhile.
            backupForm.ShowDialog();
        }

        private void btnUTGInspection_Click(object sender, RoutedEventArgs e)
        {
            UTGInspectionItems utgInspectionItems = new UTGInspectionItems();
            FetchData fetchdata= new FetchData();
            // Applies the same new-FetchData selection gate as dasboardLink_Click, here for the
            // UTG inspection view.
            if (fetchdata.CmboClient.SelectedItem != null && fetchdata.CmboRig.SelectedItem != null && fetchdata.CmboJob.SelectedItem != null)
            {
                contentControl.Content = utgInspectionItems;
                SidebarMenu.Visibility = Visibility.Collapsed;
                MenuToggleButton.Visibility = Visibility.Visible;
            }
            else
            {
                contentControl.Content = lblmsg;
                SidebarMenu.Visibility = Visibility.Collapsed;
                MenuToggleButton.Visibility = Visibility.Visible;
            }
          
        }

        private void opertaionalDataDetailBtn_Click(object sender, RoutedEventArgs e)
        {
            OperationalData operationalData = new OperationalData();
            contentControl.Content = operationalData;
            SidebarMenu.Visibility = Visibility.Collapsed;
            MenuToggleButton.Visibility = Visibility.Visible;
        }

        private void pipevisualDatadetailBtn_Click(object sender, RoutedEventArgs e)
        {
            PipeVisualInspection pipeVisualInspection = new PipeVisualInspection();
            contentControl.Content = pipeVisualInspection;
            SidebarMenu.Visibility = Visibility.Collapsed;
            MenuToggleButton.Visibility = Visibility.Visible;
        }

        private void utgInspectionDetailBtn_Click(object sender, RoutedEventArgs e)
        {
            UTGInspectionItems utgInspectionItems = new UTGInspectionItems();
            contentControl.Content = utgInspectionItems;
            SidebarMenu.Visibility = Visibility.Collapsed;
            MenuToggleButton.Visibility = Visibility.Visible;
        }

        private void btnPipeVisualnspection_Click(object sender, RoutedEventArgs e)
        {
            PipeVisualInspection pipeVisualInspection = new PipeVisualInspection();
            FetchData fetchdata = new FetchData();
            // Applies the same gate for the pipe visual inspection view. Without all three
            // selections, lblmsg is shown instead.
            if (fetchdata.CmboClient.SelectedItem != null && fetchdata.CmboRig.SelectedItem != null && fetchdata.CmboJob.SelectedItem != null)
            {
                contentControl.Content = pipeVisualInspection;
                SidebarMenu.Visibility = Visibility.Collapsed;
                MenuToggleButton.Visibility = Visibility.Visible;
            }
            else
            {
                contentControl.Content = lblmsg;
                SidebarMenu.Visibility = Visibility.Collapsed;
                MenuToggleButton.Visibility = Visibility.Visible;
            }
          
        }

        private void DrillPipeBtn_Click(object sender, RoutedEventArgs e)
        {
            PipeItemInspection drillPipeInspection = new PipeItemInspection();
            FetchData f1 = new FetchData();
            // Repeats the dasboardLink_Click gate for the pipe item inspection view.
            if (f1.CmboClient.SelectedItem != null && f1.CmboRig.SelectedItem != null && f1.CmboJob.SelectedItem != null)
            {
                contentControl.Content = drillPipeInspection;
                SidebarMenu.Visibility = Visibility.Collapsed;
                MenuToggleButton.Visibility = Visibility.Visible;
            }
            else
            {
                contentControl.Content = lblmsg;
                SidebarMenu.Visibility = Visibility.Collapsed;
                MenuToggleButton.Visibility = Visibility.Visible;
            }
        }
    }
}
