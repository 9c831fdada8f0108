/*
 * Manages the well numbers for the rig chosen in FetchData's combo boxes, keeping a local SQLite
 * Well table and a server API in step. Loading runs through GetAll and GetAllWellsDetails. When
 * online, the server list replaces the local table and every row is stored as SYNCED; when
 * offline, the local table is shown instead. Adding and editing happen in a popup whose mode is
 * held in IsEditMode and WellId; each save posts the well to the server and then writes the local
 * row as NOT SYNCED. The sync button posts every NOT SYNCED row, lblSync's text and colour report
 * SYNCED rows against the total, and the search box filters the cached allWells list in memory.
 */
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;
using Newtonsoft.Json;
using VelteVel.APIResponses;
using static VelteVel.APIResponses.WellResponse;
using VelteVel.Classes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VelteVel.UserControls
{
    /// <summary>
    /// Interaction logic for WellDetails.xaml
    /// </summary>
    public partial class WellDetails : UserControl
    {
        /// <summary>
        /// GetAll is async void, so it returns at its first await. The colouring and count below
        /// therefore run against the table as it stands before the load finishes, and GetAll paints
        /// both again once a load succeeds.
        /// </summary>
        public WellDetails()
        {
            InitializeComponent();
            GetAll();
            syncLablColorChanged();
            // COUNT(SyncStatus) skips rows whose SyncStatus is NULL, so the total counts only rows
            // that have a status. Both queries alias the result as COUNT, the column SyncedCount
            // reads.
            lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from Well Where SyncStatus='SYNCED'") + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from Well");
        }
        /// <summary>
        /// Entry point for every reload. It colours the label from the current table, then loads
        /// the list. Because an async void method has no caller to catch its exceptions, any
        /// exception from the load is turned into an error popup here.
        /// </summary>
        private async void GetAll()

        {
            syncLablColorChanged();

            try
            {
                await GetAllWellsDetails();
            }
            catch (Exception ex)
            {
                MyMessage.Show("Error", ex.Message, "Error");
            }
        }
        /// <summary>
        /// Id of the well chosen for editing. wellEditBtn_Click sets it, and saveWellBtn_Click
        /// reads it to look up that row's SyncId.
        /// </summary>
        public int WellId { get; set; }
        /// <summary>
        /// Chooses update (true) or insert (false) in saveWellBtn_Click. The add button clears it
        /// and the edit button sets it.
        /// </summary>
        public bool IsEditMode { get; set; }
        int Number = 0;


        /// <summary>
        /// Last list loaded into the grid, from the server or the local table. The search box
        /// filters this list and restores it when cleared; it is null until a load has assigned it.
        /// </summary>
        IEnumerable<WellList> allWells;
        /// <summary>
        /// Trimmed search text from the previous TextChanged event, compared with the new text to
        /// tell whether text is being removed.
        /// </summary>
        private string _previousSearchText = "";

        private async Task GetAllWellsDetails()
        {
            FetchData fetchData = new FetchData();
            // Convert.ToInt32 returns 0 for a null SelectedValue, so with no rig selected the
            // request asks for rigId=0.
            int rigId = Convert.ToInt32(fetchData.CmboRig.SelectedValue);
            int ClientId = Convert.ToInt32(fetchData.CmboClient.SelectedValue);
            if (InternetChecker.CheckForInternetConnection())
            {
                // The whole local table is replaced by the server list for the selected rig, and
                // every row written below is marked SYNCED, so local NOT SYNCED rows do not
                // survive an online refresh.
                // Only the rig id goes to the server; the client selection is used just to fill
                // the ClientName column.
                string apiUrl = Properties.Settings.Default.IP + "/api/Well/getwellForMobile?rigId=" + rigId;
                Number = 0;
                using (HttpClient httpClient = new HttpClient())
                {
                    HttpResponseMessage response = await httpClient.GetAsync(apiUrl);

                    if (response.IsSuccessStatusCode)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                        var WellsData = JsonConvert.DeserializeObject<APIResponses.WellResponse.Root>(responseContent);

                       

                        // A null body or a missing WellList is treated as a bad response and
                        // leaves the local table alone.
                        if (WellsData != null && WellsData.WellList != null)
                        {
                            // This is the same list object that is bound below, so the RigName and
                            // ClientName set in the loop also show up in the cache used by the
                            // search.
                            allWells = WellsData.WellList;
                            // Emptied before the loop so the inserts rebuild it exactly from the
                            // server list, one row per item.
                            ClearDataBase.DeleteTable("Well");

                            // This connection serves only the name lookups. Each insert goes
                            // through DataAccess.ExecuteSQLParameterized on its own.
                            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                            {
                                await connection.OpenAsync();
                                foreach (var WellDetail in WellsData.WellList)
                                {
                                    // The same rig and client ids are looked up for every row, so
                                    // every well gets the names of the current selections. Each
                                    // lookup also writes the name into txtblockRigName and
                                    // txtblockClientName.
                                    WellDetail.RigName = await FetchRigNameFromDatabase(rigId, connection);
                                    WellDetail.ClientName = await FetchClientNameFromDatabase(ClientId, connection);
                                    List<SQLiteParameter> paramlist = new List<SQLiteParameter>();
                                    
                                    // RigName and ClientName are not stored; only the listed
                                    // columns are. The offline loader therefore has to look the
                                    // names up again.
                                    string insertQuery = "INSERT INTO Well (WellId,WellNUmber, RigId, CreatedOn, ModifiedOn, CreatedBy, ModifiedBy, SyncId,SyncStatus) VALUES (@WellId,@WellNUmber, @RigId, @CreatedOn, @ModifiedOn, @CreatedBy, @ModifiedBy, @SyncId,@SyncStatus)";
                                    paramlist.Add(new SQLiteParameter("@WellId", WellDetail.WellId));
                                    paramlist.Add(new SQLiteParameter("@WellNUmber", WellDetail.WellNUmber));
                                    paramlist.Add(new SQLiteParameter("@RigId", WellDetail.RigId));
                                    paramlist.Add(new SQLiteParameter("@CreatedOn", WellDetail.CreatedOn));
                                    paramlist.Add(new SQLiteParameter("@ModifiedOn", WellDetail.ModifiedOn));
                                    paramlist.Add(new SQLiteParameter("@CreatedBy", WellDetail.CreatedBy));
                                    paramlist.Add(new SQLiteParameter("@ModifiedBy", WellDetail.ModifiedBy));
                                    paramlist.Add(new SQLiteParameter("@SyncId", WellDetail.SyncId));
                                    paramlist.Add(new SQLiteParameter("@SyncStatus", "SYNCED"));



                                    int RowsAffected = DataAccess.ExecuteSQLParameterized(insertQuery, paramlist);



                                }
                            }

                            // Both counts are taken after the rebuild, and every inserted row is
                            // SYNCED, so the two numbers come out equal here.
                            lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from Well Where SyncStatus='SYNCED'") + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from Well"); ;
                            // The grid binds the server list directly, so WellsCount matches the
                            // number of wells returned.
                            wellsDataGrid.ItemsSource = WellsData.WellList;
                            WellsCount.Text = wellsDataGrid.Items.Count.ToString();
                            syncLablColorChanged();
                        }
                        else
                        {
                            MyMessage.Show("Error", "Failed to deserialize JSON response or unexpected JSON structure.", "Error");
                        }
                    }
                    else
                    {
                        // The local table is cleared only after a successful, parsable response,
                        // so a failed request leaves the stored rows as they were.
                        MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                    }
                }
            }
            else
            {
                // Offline, the grid shows whatever the local table holds, including NOT SYNCED
                // rows.
                allWells = await GetWellsFromLocalDatabaseAsync(rigId);
                wellsDataGrid.ItemsSource = allWells;
                WellsCount.Text = wellsDataGrid.Items.Count.ToString();
                lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from Well Where SyncStatus='SYNCED'") + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from Well");
                syncLablColorChanged();
            }
        }

        /// <summary>
        /// Paints the label red when at least one local row is NOT SYNCED and green otherwise. A
        /// failed check returns false, so it also paints green.
        /// </summary>
        public void syncLablColorChanged()
        {
            var sync = CheckForNotSyncedRecords();
            if (sync == true)
            {
                lblSync.Foreground = new SolidColorBrush(Colors.Red);
            }
            else
            {
                lblSync.Foreground = new SolidColorBrush(Colors.Green);
            }
        }

   
        /// <summary>
        /// Reads every row of the Well table with no rig filter and builds the list shown offline.
        /// Rig and client ids come from a fresh FetchData instance rather than from the rows, so
        /// each well gets the names of the current selections.
        /// </summary>
        private async Task<ObservableCollection<WellList>> GetWellsFromLocalDatabaseAsync(int rigId)
        {
            ObservableCollection<WellList> wells = new ObservableCollection<WellList>();
            FetchData fetchData = new FetchData();
            int rigId1 = Convert.ToInt32(fetchData.CmboRig.SelectedValue);
            int clientId = Convert.ToInt32(fetchData.CmboClient.SelectedValue);
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string query = "SELECT * FROM Well";
                    SQLiteCommand command = new SQLiteCommand(query, connection);

                    SQLiteDataReader reader = await command.ExecuteReaderAsync() as SQLiteDataReader;

                    while (await reader.ReadAsync())
                    {
                        // Columns are read by position, so this relies on the table's column order
                        // matching the INSERT statements: WellId at 0, WellNUmber at 1, and SyncId
                        // at 7 after RigId, CreatedOn, ModifiedOn, CreatedBy and ModifiedBy. RigId
                        // and the dates are not filled and stay at their defaults.
                        WellList well = new WellList
                        {
                            WellId = reader.GetInt32(0),
                            WellNUmber = reader.GetString(1),
                            SyncId = reader.GetString(7),
                            RigName = await FetchRigNameFromDatabase(rigId1, connection),
                            ClientName = await FetchClientNameFromDatabase(clientId,connection)
                        };

                        wells.Add(well);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any read error is shown, and the rows read so far are still returned. A failure
                // part-way through the table therefore gives a partial list rather than an
                // exception.
                MyMessage.Show("Error", ex.Message, "Error");
            }

            return wells;
        }


        /// <summary>
        /// Runs a count query and reads the column aliased COUNT from its first row. It returns 0
        /// when there are no rows or when the query fails, after showing the error.
        /// </summary>
        public int SyncedCount(string query)
        {
            int count = 0;
            try
            {
                DataTable dt = DataAccess.GetDataTable(query);
                if (dt.Rows.Count > 0)
                {
                    count = Convert.ToInt32(dt.Rows[0]["COUNT"]);
                    return count;
                }
                else
                {
                    return count;
                }
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception Error", ex.Message, "Error");
                return count;
            }
        }

        /// <summary>
        /// Reloads the list before counting, which means a full server fetch and table rebuild when
        /// online. The result is the size of allWells as that load left it.
        /// </summary>
        public async Task<int> GetTotalWellsCountAsync()
        {
            await GetAllWellsDetails();
            return allWells.Count();
        }

        /// <summary>
        /// Runs synchronously on the calling thread, unlike the other database helpers.
        /// </summary>
        private bool CheckForNotSyncedRecords()
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    connection.Open();

                    string query = "SELECT COUNT(*) FROM Well WHERE SyncStatus = 'NOT SYNCED'";

                    using (SQLiteCommand command = new SQLiteCommand(query, connection))
                    {
                        // SQLite returns COUNT(*) as a 64-bit integer, so the boxed result is
                        // unboxed as long.
                        long count = (long)command.ExecuteScalar();
                        return count > 0; // True if there are 'NOT SYNCED' records, false otherwise
                    }
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show("An error occurred while checking for 'NOT SYNCED' records: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Looks up one rig name on the caller's already-open connection and does not close it.
        /// Besides returning the name, it writes it into txtblockRigName. It returns an empty
        /// string when no row matches or the query fails, and failures go only to the console.
        /// </summary>
        private async Task<string> FetchRigNameFromDatabase(int rigId, SQLiteConnection connection)
        {
            string rigName = string.Empty;

            try
            {
                // Retrieve rig name from the database based on rig ID
                string query = "SELECT RigName FROM Rigs WHERE RigId = @RigId";
                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@RigId", rigId);
                    object result = await command.ExecuteScalarAsync();

                    // If the query returned a result, set the rig name
                    if (result != null && result != DBNull.Value)
                    {
                        rigName = result.ToString();
                        txtblockRigName.Text = rigName;
                    }
                }
            }
            catch (Exception ex)
            {
                // Handle any exceptions
                Console.WriteLine("Error fetching RigName from database: " + ex.Message);
            }

            return rigName;
        }

        /// <summary>
        /// Same pattern as the rig lookup, for the Clients table. It uses the caller's open
        /// connection, writes a found name into txtblockClientName, and returns an empty string on
        /// no match or error.
        /// </summary>
        private async Task<string> FetchClientNameFromDatabase(int clientId, SQLiteConnection connection)
        {
            string clientName = string.Empty;

            try
            {
                // Retrieve client name from the database based on client ID
                string query = "SELECT ClientName FROM Clients WHERE ClientId = @ClientId";
                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@ClientId", clientId);
                    object result = await command.ExecuteScalarAsync();

                    // If the query returned a result, set the client name
                    if (result != null && result != DBNull.Value)
                    {
                        clientName = result.ToString();
                        txtblockClientName.Text = clientName;
                    }
                }
            }
            catch (Exception ex)
            {
                // Handle any exceptions
                Console.WriteLine("Error fetching ClientName from database: " + ex.Message);
            }

            return clientName;
        }

        /// <summary>
        /// Opens the popup in add mode. Clearing IsEditMode makes saveWellBtn_Click insert rather
        /// than update.
        /// </summary>
        private void addwellBtn_Click(object sender, RoutedEventArgs e)
        {
            AddNewellPopup.IsOpen = true;
            IsEditMode = false;
            txtBoxSaveWell.Text = "";
            saveWellBtn.Content = "Save Well";
            txtBoxSaveWell.Focus();
            headingTextblock.Text = "Add New Well Number";
        }

        /// <summary>
        /// Clears only the well number box; IsEditMode and WellId are left as they are.
        /// </summary>
        private void clearAll()
        {
            txtBoxSaveWell.Text = "";

        }

        /// <summary>
        /// Deletion runs only online, because each selected well is removed both locally and
        /// through the server API. The local delete runs first. If any selected well appears in the
        /// inspection list, both steps skip the whole selection.
        /// </summary>
        private async void wellDeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (InternetChecker.CheckForInternetConnection())
            {
                if (wellsDataGrid.SelectedItem != null)
                {
                    // Get the selected wells
                    var selectedWells = wellsDataGrid.SelectedItems.Cast<APIResponses.WellResponse.WellList>().ToList();

                    // Get the well ids
                    var wellIdsToDelete = selectedWells.Select(w => w.WellId).ToList();

                    MessageBoxResult result = MessageBox.Show("Are you sure you want to delete selected records?",
                                                              "Confirmation",
                                                              MessageBoxButton.YesNo,
                                                              MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        try
                        {
                            // Delete from database
                            await DeleteRecordFromDatabase(selectedWells);

                            // Delete from the server via API
                            await DeleteRecordFromServer(wellIdsToDelete);

                            // Update the UI or perform other actions
                            WellsCount.Text = wellsDataGrid.Items.Count.ToString();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Error deleting records: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }

                    // Runs whether or not the user confirmed, so even a cancelled delete triggers
                    // a reload.
                    GetAll();
                }

                else
                {
                    MessageBox.Show("Please select a record to delete.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else
            {
                MyMessage.Show("No Internet", "Please connect to internet to delete record", "Ok");
            }
        }

        /// <summary>
        /// Deletes the selected wells from the local table in one statement. If any of them is in
        /// use, nothing is deleted and nothing is reported here; the message comes from
        /// DeleteRecordFromServer, which repeats the check.
        /// </summary>
        private async Task DeleteRecordFromDatabase(List<APIResponses.WellResponse.WellList> selectedWells)
        {
            try
            {
                var wellsToDelete = selectedWells.Where(well => IsWellInComboBoxes(well.WellId));

                if (wellsToDelete.Any())
                {
                    return; // Exit the method if any well is found in comboboxes
                }

                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    // Build a comma-separated list of well ID parameters
                    string wellIds = string.Join(",", selectedWells.Select((w, i) => "@id" + i));

                    // Delete all selected wells using the well IDs in a single SQL statement
                    string deleteQuery = $"DELETE FROM Well WHERE WellId IN ({wellIds})";
                    // For three selected wells the placeholders are @id0,@id1,@id2, giving DELETE
                    // FROM Well WHERE WellId IN (@id0,@id1,@id2). The loop binds each placeholder
                    // to the WellId at the same index of selectedWells.
                    using (SQLiteCommand command = new SQLiteCommand(deleteQuery, connection))
                    {
                        for (int i = 0; i < selectedWells.Count; i++)
                        {
                            command.Parameters.AddWithValue("@id" + i, selectedWells[i].WellId);
                        }
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrown as a plain Exception with a prefixed message, which wellDeleteBtn_Click
                // catches and shows. The server delete is then never attempted.
                throw new Exception("Error deleting records from database: " + ex.Message);
            }
        }

        /// <summary>
        /// Repeats the in-use check, which here shows the error, then posts the ids to the delete
        /// endpoint. Only a success status produces a message; any other status returns without
        /// one. Exceptions come back with a prefixed message.
        /// </summary>
        private async Task DeleteRecordFromServer(List<int> wellIds)
        {
            try
            {
                // Find the wells that are used by pipe item inspections
                var wellsToDelete = wellIds.Where(id => IsWellInComboBoxes(id));

                // Check if any of the wells are in use
                if (wellsToDelete.Any())
                {
                    // Display error message if any of the wells are in comboboxes
                    string errorMessage = "Cannot delete well as it is associated with PipeItemInspections.";
                    MyMessage.Show("Error", errorMessage, "Error");
                    return; // Exit the method if any well is found in comboboxes
                }

                using (HttpClient httpClient = new HttpClient())
                {
                    string apiUrl = Properties.Settings.Default.IP + "/api/Well/deleteWellForMobile";

                    // Serialize the list of well IDs into a JSON object
                    var idsObject = new
                    {
                        Ids = wellIds.Select(id => new { Id = id }).ToList()
                    };
                    // For ids 5 and 9 the body is {"Ids":[{"Id":5},{"Id":9}]}.
                    var jsonData = JsonConvert.SerializeObject(idsObject);

                    // Create the content to be sent to the server
                    var content = new StringContent(jsonData, Encoding.UTF8, "application/json");

                    // Make a POST request to the API endpoint
                    HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        MyMessage.Show("Success", "Well Deleted Successfully!", "Done");
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error deleting records from server: " + ex.Message);
            }
        }


        /// <summary>
        /// Creates a new PipeItemInspection instance on every call and tests whether its
        /// InspectionList holds an item with this WellId. The delete checks call it up to once per
        /// selected well.
        /// </summary>
        private bool IsWellInComboBoxes(int wellId)
        {
            PipeItemInspection inspection = new PipeItemInspection();
            return inspection.InspectionList.Any(item => item.WellId == wellId);
        }

        /// <summary>
        /// The clicked button's DataContext is the grid row's WellList. Its id and number seed the
        /// popup, and setting IsEditMode makes the save handler update instead of insert.
        /// </summary>
        private void wellEditBtn_Click(object sender, RoutedEventArgs e)
        {
            // Get the selected WellList object from the button's DataContext
            WellList selectedWellList = (sender as Button).DataContext as WellList;


            WellId = selectedWellList.WellId;
            txtBoxSaveWell.Text = selectedWellList.WellNUmber;
            IsEditMode = true;
            headingTextblock.Text = "Update Well Number";
            saveWellBtn.Content = "Update";
            AddNewellPopup.IsOpen = true;
        }

        /// <summary>
        /// Saves the popup's well number, online only. Both modes first reject a number that
        /// already exists locally, ignoring spaces. An update posts the well with its stored
        /// SyncId; an insert posts it with a new SyncId and WellId 0. In both modes the local row
        /// is then written as NOT SYNCED whatever the server answered, and GetAll reloads.
        /// </summary>
        private async void saveWellBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FetchData fetchData = new FetchData();
                // Passes only when client, rig and job are all selected.
                if (!(fetchData.CmboClient.SelectedItem != null && fetchData.CmboRig.SelectedItem != null) || fetchData.CmboJob.SelectedItem == null)
                {
                    MyMessage.Show("Warning", "Please select client, rig, and job!", "Ok");
                    return;
                }

                if (string.IsNullOrWhiteSpace(txtBoxSaveWell.Text))
                {
                    MyMessage.Show("Warning", "Please enter a valid well number!", "Ok");
                    return;
                }

                // Retrieve selected client ID and rig ID
                int rigId = Convert.ToInt32(fetchData.CmboRig.SelectedValue);
                int clientId = Convert.ToInt32(fetchData.CmboClient.SelectedValue);

                // Retrieve well number from the text input
                string newWellNumber = txtBoxSaveWell.Text;

                // The same local time and current user id fill both the created and the modified
                // fields.
                DateTime currentDateTime = DateTime.Now;
                string userId = LoginModel.ID;
                // Check if there is an internet connection
                if (InternetChecker.CheckForInternetConnection())
                {
                    // The duplicate check covers every row, including the one being edited. Saving
                    // a well with its current number unchanged is therefore reported as existing.
                    if (IsEditMode)
                    {

                        // Check if the well already exists
                        if (await WellExistsAsync(newWellNumber))
                        {
                            MyMessage.Show("Warning", "This well number already exists!", "Ok");
                            return;
                        }

                        // Get the existing SyncId for the well being edited
                        string existingSyncId = await GetSyncIdForWellIdAsync(WellId);
                        headingTextblock.Text = "Update Well Number";

                        // Send the updated well to the server
                        loadingGrid.Visibility = Visibility.Visible;
                        // WellId is the edited well's id and SyncId is its stored one. If no row
                        // has that id, an empty SyncId is sent.
                        var wellList = new List<WellList>
                        {
                        new WellList
                        {
                            WellId= WellId,
                            WellNUmber = newWellNumber,
                            RigId = rigId,
                            ClientID = clientId,
                           CreatedBy =userId,
                           CreatedOn = currentDateTime,
                           ModifiedBy = userId,
                           ModifiedOn = currentDateTime,
                           SyncId = existingSyncId.ToString()
                        }
                    };

                        var wellData = new
                        {
                            Wells = wellList
                        };

                        
                            // Sent as {"Wells":[...]}, the same shape the insert and the sync
                            // button post to the same endpoint.
                            string jsonData = JsonConvert.SerializeObject(wellData);

                            // Send the JSON data to the server
                            using (HttpClient httpClient = new HttpClient())
                            {
                                string apiUrl = Properties.Settings.Default.IP + "/api/Well/saveWellForMobile";
                                var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                                HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);

                                if (response.IsSuccessStatusCode)
                                {
                                MyMessage.Show("Updated", $"Well Updated Successfully", "Ok");
                            }
                                else
                                {
                                    // A failed post only shows the status; the local update below
                                    // still runs.
                                    MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                                }
                            }
                        // Update the well in the local database
                        List<SQLiteParameter> paramlist = new List<SQLiteParameter>();

                        // Update the existing well with the provided SyncId
                        string updateQuery = @"
                                  UPDATE Well SET 
                                  WellNUmber = @WellNUmber, 
                                  SyncStatus = @SyncStatus 
                                  WHERE SyncId = @SyncId";
                        // The row is matched by SyncId rather than WellId. It is marked NOT SYNCED
                        // even after a successful post; the reload that follows rebuilds the table
                        // from the server when online.
                        paramlist.Add(new SQLiteParameter("@SyncId", existingSyncId));
                        paramlist.Add(new SQLiteParameter("@WellNUmber", newWellNumber));
                        paramlist.Add(new SQLiteParameter("@SyncStatus", "NOT SYNCED"));

                        int RowsAffected = DataAccess.ExecuteSQLParameterized(updateQuery, paramlist);

                        // Clear fields and close popup
                        clearAll();
                        AddNewellPopup.IsOpen = false;
                        loadingGrid.Visibility = Visibility.Hidden;
                        // Refresh data grid
                        GetAll();
                        syncLablColorChanged();
                    }
                    else
                    {
                        // Insert new well
                        // Check if the well already exists
                        if (await WellExistsAsync(newWellNumber))
                        {
                            MyMessage.Show("Warning", "This well number already exists!", "Ok");
                            return;
                        }

                        // Taken from the local table before the post, so the server and the local
                        // insert share this SyncId.
                        int newSyncId = await GetNextSyncIdAsync();

                        // If the well doesn't exist, insert it
                        loadingGrid.Visibility = Visibility.Visible;
                        var wellData = new
                        {
                            Wells = new List<WellList>
                        {
                            new WellList
                            {
                                // Sent with WellId 0; the id the server assigns comes back as
                                // EntityId in the response.
                                WellId = 0,
                                WellNUmber = newWellNumber,
                                RigId = rigId,
                                ClientID = clientId,
                                CreatedOn = currentDateTime,
                                ModifiedOn = currentDateTime,
                                CreatedBy = userId,
                                ModifiedBy = userId,
                                SyncId = newSyncId.ToString()
                            }
                        }
                        };
                        SyncResponse savedWell = null;
                        using (HttpClient httpClient = new HttpClient())
                        {

                            string jsonData = JsonConvert.SerializeObject(wellData);
                            string apiUrl = Properties.Settings.Default.IP + "/api/Well/saveWellForMobile";

                            var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                            HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);
                             
                            if (response.IsSuccessStatusCode)
                            {
                                string responseContent = await response.Content.ReadAsStringAsync();
                                // The response is a list, and only its first element is kept. Its
                                // SyncId and EntityId are used below to give the local row the
                                // server's id.
                                var responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                                // Store the server's EntityId as the local WellId
                                if (responseObject.Count > 0)
                                {
                                    SyncResponse well = responseObject[0];
                                    savedWell = well;
                                }
                                MyMessage.Show("Success", "New Well Added Successfully!", "Ok");
                            }
                            else
                            {
                                MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                            }
                        }
                        // Insert the new well into the local database
                        using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            await connection.OpenAsync();
                            // Inserted whether or not the post succeeded, with WellId 0 and NOT
                            // SYNCED, until the WellId update below changes the id.
                            string insertQuery = "INSERT INTO Well (WellId,WellNUmber, RigId, CreatedOn, ModifiedOn, CreatedBy, ModifiedBy, SyncId,SyncStatus) VALUES (@WellId,@WellNUmber, @RigId, @CreatedOn, @ModifiedOn, @CreatedBy, @ModifiedBy, @SyncId,@SyncStatus)";

                            using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                            {
                                command.Parameters.AddWithValue("@WellId", 0);
                                command.Parameters.AddWithValue("@WellNUmber", newWellNumber);
                                command.Parameters.AddWithValue("@RigId", rigId);
                                command.Parameters.AddWithValue("@CreatedOn", currentDateTime);
                                command.Parameters.AddWithValue("@ModifiedOn", currentDateTime);
                                command.Parameters.AddWithValue("@CreatedBy", userId);
                                command.Parameters.AddWithValue("@ModifiedBy", userId);
                                command.Parameters.AddWithValue("@SyncId", newSyncId);
                                command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");

                                await command.ExecuteNonQueryAsync();
                            }
                        }
                        // UpdateWellIdInDatabase is async void and not awaited, so the lines below
                        // run before it finishes. It sets WellId to the server's EntityId on the
                        // row with this SyncId.
                        if (savedWell != null) UpdateWellIdInDatabase(savedWell.SyncId, savedWell.EntityId);

                        // Clear fields and close popup
                        clearAll();
                        AddNewellPopup.IsOpen = false;
                        loadingGrid.Visibility = Visibility.Hidden;
                        // Refresh data grid
                        GetAll();
                        WellsCount.Text = wellsDataGrid.Items.Count.ToString();
                        syncLablColorChanged();
                    }

                }
                else
                {
                    MyMessage.Show("Warning", "Please connect to internet to insert and update well!!", "OK");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Removes every space on both sides before comparing, so "AB 12" and "AB12" count as the
        /// same well. Other whitespace, such as tabs, is kept.
        /// </summary>
        private async Task<bool> WellExistsAsync(string wellNumber)
        {
            String trimmedWellNumber = wellNumber.Replace(" ", "");
            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                string query = "SELECT COUNT(*) FROM Well WHERE REPLACE(WellNUmber, ' ', '') = @WellNUmber";

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@WellNUmber", trimmedWellNumber);
                    long count = (long)await command.ExecuteScalarAsync();
                    return count > 0;
                }
            }
        }

        // Method to retrieve the SyncId for a specific WellId from the database
        private async Task<string> GetSyncIdForWellIdAsync(int wellId)
        {
            // Returns an empty string when no row has this WellId or its SyncId is NULL. If
            // several rows share the id, the first row the query returns wins.
            string syncId = string.Empty;

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                string query = "SELECT SyncId FROM Well WHERE WellId = @WellId";

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@WellId", wellId);
                    object result = await command.ExecuteScalarAsync();

                    // Check if the result is not null and not DBNull.Value
                    if (result != DBNull.Value && result != null)
                    {
                        syncId = result.ToString();
                    }

                }
            }

            return syncId;
        }

        /// <summary>
        /// Takes the numeric maximum of the stored SyncIds and adds one. The cast matters because
        /// SyncId may be text: for "3", "10" and "7" a text MAX would give "7", while the cast
        /// gives 10, so the result is 11. An empty table yields NULL, so the first id is 1. A
        /// maximum too large for int fails TryParse and also gives 1.
        /// </summary>
        private async Task<int> GetNextSyncIdAsync()
        {
            int maxSyncId = 0;

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM Well";

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    object result = await command.ExecuteScalarAsync();

                    if (result != DBNull.Value && result != null)
                    {
                        // Attempt to parse the SyncId string to an integer
                        string syncIdString = result.ToString();
                        if (int.TryParse(syncIdString, out int parsedSyncId))
                        {
                            maxSyncId = parsedSyncId;
                        }
                    }
                }
            }

            return maxSyncId + 1;
        }

        /// <summary>
        /// Gives the local row with this SyncId the server's id by rewriting its WellId, and shows
        /// a message box on error. Because it is async void, callers cannot await it or see its
        /// exceptions.
        /// </summary>
        private async void UpdateWellIdInDatabase(int syncid, int entityId)
        {
            PipeItemInspection pipeItemInspection = new PipeItemInspection();
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE Well SET WellId = @entityId WHERE SyncId = @syncid";
                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error updating WellId in database: " + ex.Message);
            }
        }
        /// <summary>
        /// Closes the popup without clearing the text box or IsEditMode. The add and edit buttons
        /// reset both when the popup is opened again.
        /// </summary>
        private void wellcancelBtn_Click(object sender, RoutedEventArgs e)
        {
            AddNewellPopup.IsOpen = false;
        }

        /// <summary>
        /// Filters allWells in memory on every keystroke. It never queries the database or the
        /// server, so results reflect the last load.
        /// </summary>
        private void txtSerachBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Get the search text from the text box
            string searchText = txtSerachBox.Text.Trim();

            // Whitespace-only input trims to empty and restores the full cached list.
            if (string.IsNullOrWhiteSpace(searchText))
            {
                // If the search text is empty, refresh the data grid with all records
                wellsDataGrid.ItemsSource = allWells;
                WellsCount.Text = wellsDataGrid.Items.Count.ToString();
            }

            else
            {
                // Check if the search text is being deleted
                if (searchText.Length < _previousSearchText.Length)
                {
                    // If text is being deleted, clear the current items in the data grid
                    wellsDataGrid.ItemsSource = null;
                }

                // Filter the well list based on the search text using a regular expression
                var filteredWellNumbers = (allWells ?? Enumerable.Empty<WellList>()).Where(well =>
                    Regex.IsMatch(well.WellNUmber, Regex.Escape(searchText), RegexOptions.IgnoreCase) // Perform case-insensitive match
                );

                // Update the data grid with the filtered results
                wellsDataGrid.ItemsSource = filteredWellNumbers;
                // The filter is lazy, so both the grid and this Count() run it. Regex.Escape makes
                // the search a literal, case-insensitive substring match, so "a-1" finds "WA-12".
                WellsCount.Text = filteredWellNumbers.Count().ToString();
            }

            // Store the current search text for comparison in the next TextChanged event
            _previousSearchText = searchText;
        }

        /// <summary>
        /// Same as the cancel button: closes the popup and leaves its fields as they are.
        /// </summary>
        private void closePopupLink_Click(object sender, RoutedEventArgs e)
        {
            AddNewellPopup.IsOpen = false;
        }

        /// <summary>
        /// Pushes local NOT SYNCED rows to the server, online only. The label is recoloured before
        /// GetAll reloads. Because GetAll is not awaited, the loading overlay is hidden as soon as
        /// the reload starts.
        /// </summary>
        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (InternetChecker.CheckForInternetConnection())
                {
                    loadingGrid.Visibility = Visibility.Visible;
                    await SyncNotSyncedData();
                    syncLablColorChanged();
                    GetAll();
                    loadingGrid.Visibility = Visibility.Hidden;
                }
                else
                {
                    MyMessage.Show("No Internet", "Please connect to internet to Sync Data!", "Ok");
                }
            }
            catch (Exception ex)
            {
                // Any failure in the sync, including a rejected post, lands here. The overlay is
                // hidden and no reload happens.
                loadingGrid.Visibility = Visibility.Hidden;
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Only forwards to SyncNotSyncedData.
        /// </summary>
        private async Task sendJsonData()
        {
            await SyncNotSyncedData();
        }

        /// <summary>
        /// Collects every NOT SYNCED row and posts them all in one request. The rows' SyncStatus is
        /// not changed here; they stop counting as NOT SYNCED only when a later online reload
        /// rebuilds the table from the server list.
        /// </summary>
        private async Task SyncNotSyncedData()
        {
            try
            {
                // Retrieve not synced well data from the database
                List<WellList> notSyncedWells = new List<WellList>();
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string selectQuery = "SELECT * FROM Well WHERE SyncStatus = 'NOT SYNCED'";
                    using (SQLiteCommand command = new SQLiteCommand(selectQuery, connection))
                    using (SQLiteDataReader reader = await command.ExecuteReaderAsync() as SQLiteDataReader)
                    {
                        while (await reader.ReadAsync())
                        {
                            // Columns are read by name here. The dates are read as text and parsed
                            // with DateTime.Parse, and SyncId, CreatedBy and ModifiedBy are also
                            // read as text, so a NULL in any read column throws and stops the
                            // whole sync.
                            var well = new WellList
                            {
                                WellId = reader.GetInt32(reader.GetOrdinal("WellId")),
                                WellNUmber = reader.GetString(reader.GetOrdinal("WellNUmber")),
                                RigId = reader.GetInt32(reader.GetOrdinal("RigId")),
                                SyncId = reader.GetString(reader.GetOrdinal("SyncId")),
                                CreatedOn = DateTime.Parse(reader.GetString(reader.GetOrdinal("CreatedOn"))),
                                ModifiedOn = DateTime.Parse(reader.GetString(reader.GetOrdinal("ModifiedOn"))),
                                CreatedBy = reader.GetString(reader.GetOrdinal("CreatedBy")),
                                ModifiedBy = reader.GetString(reader.GetOrdinal("ModifiedBy"))
                            };

                            notSyncedWells.Add(well);
                        }
                    }
                }

                // Prepare the data to send to the server
                if (notSyncedWells.Any())
                {
                    // Same {"Wells":[...]} body as a single save, so the endpoint receives every
                    // pending well in one call.
                    var wellData = new { Wells = notSyncedWells };

                    // Synchronize with the server
                    await SyncDataWithServer(wellData);
                }
                else
                {
                    // With nothing pending, no request is made.
                    MyMessage.Show("Success", "No data to sync!", "Ok");
                }
            }
            catch (Exception ex)
            {
                // Errors are written to the console and rethrown, so the button handler skips the refresh.
                Console.WriteLine("Error syncing data: " + ex.Message);
                throw;
            }
        }


        /// <summary>
        /// Posts the serialized body to the save endpoint. A non-success status becomes an
        /// HttpRequestException carrying the status and reason, which SyncNotSyncedData rethrows to
        /// btnSave_Click.
        /// </summary>
        private async Task SyncDataWithServer(object wellData)
        {
            using (HttpClient httpClient = new HttpClient())
            {
                string jsonData = JsonConvert.SerializeObject(wellData);
                string apiUrl = Properties.Settings.Default.IP + "/api/Well/saveWellForMobile";

                var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);

                if (response.IsSuccessStatusCode)
                {
                    MyMessage.Show("Success", "Data synced successfully!", "Ok");
                }
                else
                {
                    throw new HttpRequestException($"{response.StatusCode} - {response.ReasonPhrase}");
                }
            }
        }
    }
}
