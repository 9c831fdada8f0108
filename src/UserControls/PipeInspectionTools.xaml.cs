/*
 * Shows pipe inspection tools in a grid, with the local SQLite table DrillPipeInspectionTools as
 * the offline copy and the server's PipeInspectionTools API as the source of the synced rows. The
 * constructor first fills the grid from the local table. LoadInspectionDetails then either swaps
 * the local SYNCED rows for the server's list (online) or re-reads the whole table (offline). Adds
 * and edits are POSTed when online and written as NOT SYNCED rows when offline; the Sync button
 * later posts those rows and marks them SYNCED. The sync label counts synced rows against all rows
 * and turns red while any NOT SYNCED row remains.
 */
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json;
using VelteVel.APIResponses;
using VelteVel.Classes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static System.Net.WebRequestMethods;
using Color = System.Windows.Media.Color;
using MessageBox = System.Windows.MessageBox;

namespace VelteVel.UserControls
{
    /// <summary>
    /// Interaction logic for PipeInspectionTools.xaml
    /// </summary>
    public partial class PipeInspectionTools : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Copied from the row being edited; the online edit sends it as InspectionToolId, while
        /// the offline edit finds the local row by SyncId instead.
        /// </summary>
        public int inspectionId { get; set; }
        public string inspectionSyncId { get; set; }

        /// <summary>
        /// Chooses between the update branch and the insert branch of saveInspectionBtn_Click; the
        /// Add button sets it false and the row Edit button sets it true, and clearAll does not
        /// reset it.
        /// </summary>
        public bool IsEditMode { get; set; }

       /// <summary>
       /// Backs the grid only until the first reload or search, since those assign other lists to
       /// ItemsSource directly.
       /// </summary>
       public ObservableCollection<PipeInspectionToolsResponse.InspectionList> InspectionTools { get; private set; }
        /// <summary>
        /// Full, unfiltered list that the search box filters and restores. It comes from the local
        /// table at start-up and on offline loads, and from the server's list on online loads.
        /// </summary>
        private IEnumerable<PipeInspectionToolsResponse.InspectionList> allInspectionList;
        
        /// <summary>
        /// Last trimmed search text; when the new text is shorter, the grid source is cleared
        /// before it is filtered again.
        /// </summary>
        private string _previousSearchText = "";
        private IEnumerable<PipeInspectionTools> allInspectionTools;
        private int Number=0;
        public PipeInspectionTools()
        {
            // Must run before anything below touches the named controls such as lblSync and the
            // grid.
            InitializeComponent();
            InspectionTools = new ObservableCollection<PipeInspectionToolsResponse.InspectionList>();
            // Colours the label from the local table before any rows are loaded, so a stale NOT
            // SYNCED row shows red straight away.
            syncLablColorChanged();
            pipeInspectionToolsDataGrid.ItemsSource = InspectionTools;
            this.DataContext = this;
            // Async void and not awaited: the constructor carries on as soon as that method
            // reaches an await that does not finish at once, so the count on the next line shows
            // only the rows added by then.
            LoadInspectionToolsAsync();
            inspectionsCount.Text = pipeInspectionToolsDataGrid.Items.Count.ToString();
            // Both queries alias the count as COUNT because SyncedCount reads that column, e.g. 3
            // SYNCED rows out of 5 gives "Synced Items : 3 of 5"; COUNT(SyncStatus) skips rows
            // whose SyncStatus is NULL.
            lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from DrillPipeInspectionTools Where SyncStatus='SYNCED'") + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from DrillPipeInspectionTools");
        }

        /// <summary>
        /// Red while at least one row has SyncStatus exactly 'NOT SYNCED', green otherwise; a
        /// failed check also gives green, because CheckForNotSyncedRecords then returns false.
        /// </summary>
        public void syncLablColorChanged()
        {
            bool CheckForNotSyncedRecodsAvailable = this.CheckForNotSyncedRecords();
            if (CheckForNotSyncedRecodsAvailable)
            {
                lblSync.Foreground = new SolidColorBrush(Colors.Red);
            }
            else
            {
                lblSync.Foreground = new SolidColorBrush(Colors.Green);
            }
        }
        private bool CheckForNotSyncedRecords()
        {
            try
            {
                using (var connection = new System.Data.SQLite.SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    connection.Open();
                    string query = "SELECT COUNT(*) FROM DrillPipeInspectionTools WHERE SyncStatus = 'NOT SYNCED'";
                    using (var command = new System.Data.SQLite.SQLiteCommand(query, connection))
                    {
                        // SQLite returns COUNT(*) as a 64-bit integer, which is why the scalar is
                        // cast to long and not int.
                        long count = (long)command.ExecuteScalar();
                        return count > 0;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any error is reported and treated as "nothing pending".
                MessageBox.Show("An error occurred while checking for 'NOT SYNCED' records: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }
        private async Task GetAllPipeInspectionToolsDetails()
        {
            string userName = LoginModel.ID;


            // This check picks the source of the whole reload: the server path rebuilds the SYNCED
            // rows, while the offline path only re-reads the table.
            if (InternetChecker.CheckForInternetConnection())
            {
                // The SYNCED rows are replaced only once the response parses, so a failed request
                // keeps the table, and rows still marked NOT SYNCED stay until the Sync button
                // pushes them. Every save or sync path ends in LoadInspectionDetails.


                string apiUrl = Properties.Settings.Default.IP + "/api/PipeInspectionTools/GetPipeInspectionToolsForMobile";
                using (HttpClient httpClient = new HttpClient())
                {
                    // Network and DNS failures throw here and reach the catch in
                    // LoadInspectionDetails; a non-success status instead goes to the message in
                    // the else branch.
                    HttpResponseMessage response = await httpClient.GetAsync(apiUrl);

                    if (response.IsSuccessStatusCode)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                        PipeInspectionToolsResponse.Root InspectionData = JsonConvert.DeserializeObject<PipeInspectionToolsResponse.Root>(responseContent);

                        // A null body or a missing PipeInspectionToolList leaves the table as it was.
                        if (InspectionData != null && InspectionData.PipeInspectionToolList != null)
                        {
                            // From here the grid and the search box work on the server's list, so
                            // local NOT SYNCED rows stay in the table but are not listed until a
                            // load runs offline.
                            allInspectionList = InspectionData.PipeInspectionToolList;
                            // Only SYNCED rows are removed, so rows added or edited offline (NOT
                            // SYNCED) survive the refresh and keep their pending changes.
                            DataAccess.ExecuteSQLParameterized("DELETE FROM DrillPipeInspectionTools WHERE SyncStatus = @SyncStatus", new List<System.Data.SQLite.SQLiteParameter> { new System.Data.SQLite.SQLiteParameter("@SyncStatus", "SYNCED") });

                            using (var connection = new System.Data.SQLite.SQLiteConnection(DataAccess.Connection.ConnectionString))
                            {
                                await connection.OpenAsync();

                                // Each server row is inserted with its own InspectionToolId and
                                // SyncId, keeping the keys the server assigned.
                                foreach (var inspectionDetails in InspectionData.PipeInspectionToolList)
                                {
                                    var paramlist = new List<System.Data.SQLite.SQLiteParameter>();
                                    var insertQuery = @"INSERT INTO DrillPipeInspectionTools (InspectionToolId,Name, SerialNumber,Model, CreatedBy, ModifiedBy, CreatedOn, ModifiedOn, SyncId,SyncStatus) VALUES (@InspectionToolId,@Name, @SerialNumber, @Model,@CreatedBy, @ModifiedBy, @CreatedOn, @ModifiedOn, @SyncId,@SyncStatus)";

                                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@InspectionToolId", inspectionDetails.InspectionToolId));
                                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@Name", inspectionDetails.Name));
                                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@SerialNumber", inspectionDetails.SerialNumber));
                                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@Model", inspectionDetails.Model));
                                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@CreatedBy", inspectionDetails.CreatedBy));
                                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@ModifiedBy", inspectionDetails.ModifiedBy));
                                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@CreatedOn", inspectionDetails.CreatedOn));
                                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@ModifiedOn", inspectionDetails.ModifiedOn));
                                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@SyncId", inspectionDetails.SyncId));
                                    // Marked SYNCED so that the next online load deletes and
                                    // replaces it again.
                                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@SyncStatus", "SYNCED"));

                                    DataAccess.ExecuteSQLParameterized(insertQuery,paramlist);

                                    
                                }
                            }

                            // The grid is rebound to the deserialized list itself, not re-read
                            // from the table just written.
                            pipeInspectionToolsDataGrid.ItemsSource = InspectionData.PipeInspectionToolList;
                            inspectionsCount.Text = pipeInspectionToolsDataGrid.Items.Count.ToString();
                            lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from DrillPipeInspectionTools Where SyncStatus='SYNCED'") + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from DrillPipeInspectionTools");
      
                            // Recoloured after the inserts, since only the NOT SYNCED rows decide
                            // the colour.
                            syncLablColorChanged();
                        }
                        else
                        {
                            VelteVel.Classes.MyMessage.Show("Error", "Failed to deserialize JSON response or unexpected JSON structure.", "Error", MyMessage.MessageType.error);
                        }
                    }
                    else
                    {
                        VelteVel.Classes.MyMessage.Show("Error", $"{response.StatusCode} - {response.ReasonPhrase}", "Error", MyMessage.MessageType.error);
                    }
                }
            }
            else
            {
                // Offline, the grid lists every local row, NOT SYNCED rows included, and search
                // then works on that list.
                allInspectionList = await GetInspectionToolsFromLocalDatabaseAsync();
                pipeInspectionToolsDataGrid.ItemsSource = allInspectionList;
                inspectionsCount.Text = pipeInspectionToolsDataGrid.Items.Count.ToString();
                lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from DrillPipeInspectionTools Where SyncStatus='SYNCED'") + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from DrillPipeInspectionTools");
                syncLablColorChanged();
            }
        }

        /// <summary>
        /// Async void wrapper so handlers can start a reload without awaiting it. Callers resume as
        /// soon as the fetch reaches its first pending await, so code after the call still sees the
        /// old grid. Every exception from the fetch ends in the message below.
        /// </summary>
        public async void LoadInspectionDetails()
        {
            // Recolours from the current table before the fetch, which may take a while online.
            syncLablColorChanged();
            try
            {
                await GetAllPipeInspectionToolsDetails();
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception Error", ex.Message, "Error", MyMessage.MessageType.error);
            }
        }

        /// <summary>
        /// Runs the given SQL through DataAccess.GetDataTable and reads column "COUNT" from the
        /// first row, so any query passed in must alias its count that way. It returns 0 when there
        /// are no rows or when the query fails (after showing the error).
        /// </summary>
        public int SyncedCount(string query)
        {
            int returnvalue = 0;
            try
            {
                DataTable data = DataAccess.GetDataTable(query);
                if (data.Rows.Count > 0)
                {
                    // COUNT comes back as a long; Convert.ToInt32 narrows it for the label.
                    returnvalue = Convert.ToInt32(data.Rows[0]["COUNT"]);
                    return returnvalue;
                }
                return returnvalue;
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception Error", ex.Message, "Error", MyMessage.MessageType.error);
                return returnvalue;
            }
        }
        /// <summary>
        /// Start-up load: fills the bound InspectionTools collection and allInspectionList from the
        /// local table, so the grid has content before any server call.
        /// </summary>
        private async void LoadInspectionToolsAsync()
        {
            var tools = await GetInspectionToolsFromLocalDatabaseAsync();
            // Set to the same rows so search works on the start-up data.
            allInspectionList = tools;
            foreach (var tool in tools)
            {
                // Recolours for every row; with an empty table the label keeps the colour set in
                // the constructor.
                syncLablColorChanged();
                InspectionTools.Add(tool);
            }
        }
        /// <summary>
        /// Reads every local row into display objects, taking only id, name, serial number, model
        /// and SyncId. On any error the message is shown and the rows read so far (possibly none)
        /// are returned.
        /// </summary>
        private async Task<ObservableCollection<PipeInspectionToolsResponse.InspectionList>> GetInspectionToolsFromLocalDatabaseAsync()
        {
            var inspectiontools = new ObservableCollection<PipeInspectionToolsResponse.InspectionList>();

            try
            {
                using (var connection = new System.Data.SQLite.SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    // With SELECT *, the reads below take columns by position (0, 1, 2, 3 and 7),
                    // so the table's column order decides which value lands in each property; a
                    // NULL in any of them throws and ends the read early.
                    string query = "SELECT * FROM DrillPipeInspectionTools";

                    var command = new System.Data.SQLite.SQLiteCommand(query, connection);

                    var reader = await command.ExecuteReaderAsync() as System.Data.SQLite.SQLiteDataReader;
                    while (await reader.ReadAsync())
                    {
                        var inspection = new PipeInspectionToolsResponse.InspectionList
                        {
                            InspectionToolId = reader.GetInt32(0),
                            Name = reader.GetString(1),
                            SerialNumber = reader.GetString(2),
                            Model = reader.GetString(3),
                            SyncId = reader.GetString(7)
                        };
                        inspectiontools.Add(inspection);
                    }
                }
            }
            catch (Exception ex)
            {
                MyMessage.Show("Error", ex.Message, "Error", MyMessage.MessageType.error);
            }

            return inspectiontools;
        }

        //Update the edited inspection into local database
        private async Task UpdateInspectionInDatabase(PipeInspectionToolsResponse.InspectionList inspection)
        {
            try
            {
                using (var connection = new System.Data.SQLite.SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE DrillPipeInspectionTools SET Name = @Name, SerialNumber = @SerialNumber, Model = @Model WHERE InspectionToolId = @InspectionToolId";

                    using (var command = new System.Data.SQLite.SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@InspectionToolId", inspection.InspectionToolId);
                        command.Parameters.AddWithValue("@Name", inspection.Name);
                        command.Parameters.AddWithValue("@SerialNumber", inspection.SerialNumber);
                        command.Parameters.AddWithValue("@Model", inspection.Model);
                        

                        await command.ExecuteNonQueryAsync();
                        LoadInspectionDetails();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error updating well in database: " + ex.Message);
            }
        }

        //Update the edited inspection into server
        private async Task SendUpdatedInspectionToServer(PipeInspectionToolsResponse.InspectionList inspection)

        {
            
            DateTime currentDate = DateTime.Now;
            string userId = LoginModel.ID;
            var updatedInspectionData = new
            {
                InspectionData = new List<PipeInspectionToolsResponse.InspectionList>
                {
                    new PipeInspectionToolsResponse.InspectionList
                    {
                         InspectionToolId = inspection.InspectionToolId,
                        Name = inspection.Name,
                        SerialNumber = inspection.SerialNumber,
                        Model = inspection.Model,
                        CreatedBy = userId,
                        ModifiedBy  = userId,
                        CreatedOn = currentDate,
                        ModifiedOn = currentDate,
                        SyncId = inspection.SyncId

                    }
                }
            };

            
            string jsonData = JsonConvert.SerializeObject(updatedInspectionData);
            using (HttpClient httpClient = new HttpClient())
            {
                string apiUrl = Properties.Settings.Default.IP + "/api/PipeInspectionTools/SavePipeInspectionToolsForMobile";

                
                    var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                    HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {

                        MessageBox.Show("Inspection Details updated successfully!");
                        LoadInspectionDetails();
                    }
                    else
                    {
                        MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                    }
                
            }
        }
        //Delete the Inspection in tools
        private async void InspectionToolDeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            // Delete removes rows locally and on the server in one action, so it is refused
            // entirely when offline.
            if (InternetChecker.CheckForInternetConnection())
            {

                // SelectedItem only tests that something is selected; the whole multi-selection is
                // processed below.
                if (pipeInspectionToolsDataGrid.SelectedItem != null)
                {
                    var selectedInspection = pipeInspectionToolsDataGrid.SelectedItems.Cast<PipeInspectionToolsResponse.InspectionList>().ToList();

                    // Check if any of the selected items have an empty SyncId or a SyncId equal to 0
                    bool anyInvalidSyncId = selectedInspection.Any(w => string.IsNullOrEmpty(w.SyncId) || w.SyncId == "0");

                    // A single such row blocks the whole selection, and nothing is deleted locally
                    // or on the server.
                    if (anyInvalidSyncId)
                    {
                        MyMessage.Show("Warning", "Can't delete the record because it is associated with a pipe item", "OK", MyMessage.MessageType.warning);
                        return;
                    }

                    MessageBoxResult result = MessageBox.Show("Are you sure you want to delete selected records?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        // Ids are taken before the local delete so the server request names the
                        // same rows.
                        var inspectionIdsToDelete = selectedInspection.Select(w => w.InspectionToolId).ToList();
                        try
                        {
                            // The local delete runs first and is not undone if the server call
                            // then fails; an online reload afterwards brings back any SYNCED rows
                            // the server still holds.
                            int recordsDeletedFromDatabase = await DeleteRecordFromDatabase(selectedInspection);

                            // Delete inspection tools from server
                            int recordsDeletedFromServer = await DeleteRecordFromServer(inspectionIdsToDelete);

                            // Success needs both counts to equal the selection size. For example,
                            // with 3 rows selected, 3 local deletions and a success status give
                            // "deleted"; a non-success server status returns 0 and gives the
                            // warning. Rows saved offline all have InspectionToolId 0, so IN (0)
                            // can delete more rows than were selected and also lead to the
                            // warning.
                            if (recordsDeletedFromDatabase == selectedInspection.Count && recordsDeletedFromServer == selectedInspection.Count)
                            {
                                MyMessage.Show("Success", "Data deleted successfully!", "OK", MyMessage.MessageType.success);
                            }
                            else
                            {
                                MyMessage.Show("Warning", "Some records are associated with pipe items and cannot be deleted.", "OK", MyMessage.MessageType.warning);
                            }
                            // Reloads after either outcome so the grid matches what the table and
                            // server now hold; an exception skips the reload.
                            LoadInspectionDetails();
                        }
                        catch (Exception ex)
                        {
                           MessageBox.Show("Error deleting records: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Please select a record to delete.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else
            {
                MyMessage.Show("No Internet", "Please connect to the internet to delete data!! ", "OK", MyMessage.MessageType.error);
                return;
            }
        }
        /// <summary>
        /// Posts the ids and returns the full count on any success status, 0 otherwise. The
        /// response body is not read, so partial deletions on the server are not visible here, and
        /// exceptions are rethrown with only their message kept.
        /// </summary>
        private async Task<int> DeleteRecordFromServer(List<int> inspectionIdsToDelete)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    // Send delete request to the server
                    string apiUrl = Properties.Settings.Default.IP + "/api/PipeInspectionTools/deletePipeInspectionToolsForMobile";
                    // For ids 5 and 9 this serializes to
                    // {"inspectionIdsToDelete":[{"InspectionToolId":5},{"InspectionToolId":9}]}.
                    var idsObject = new { inspectionIdsToDelete = inspectionIdsToDelete.Select(id => new { InspectionToolId = id }).ToList() };
                    string jsonData = JsonConvert.SerializeObject(idsObject);
                    var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                    HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        return inspectionIdsToDelete.Count;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error deleting records from the server: " + ex.Message);
            }
        }
        /// <summary>
        /// Deletes by InspectionToolId and returns the rows affected, which the click handler
        /// compares with the selection size.
        /// </summary>
        private async Task<int> DeleteRecordFromDatabase(List<PipeInspectionToolsResponse.InspectionList> selectedInspection)
        {
            try
            {
                using (var connection = new System.Data.SQLite.SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    // The ids are ints, so the list holds only digits, commas and minus signs,
                    // e.g. ids 4 and 7 give "IN (4,7)".
                    string inspectionIds = string.Join(",", selectedInspection.Select(w => w.InspectionToolId));
                    string deleteQuery = "DELETE FROM DrillPipeInspectionTools WHERE InspectionToolId IN (" + inspectionIds + ")";

                    using (var command = new System.Data.SQLite.SQLiteCommand(deleteQuery, connection))
                    {
                        int recordsDeleted = await command.ExecuteNonQueryAsync();
                        return recordsDeleted;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error deleting records from the database: " + ex.Message);
            }
        }

        //Add New Inspection by clicking 'Add Inspection' button
        private void InspectionToolAddBtn_Click(object sender, RoutedEventArgs e)
        {

            // Opens the shared popup in add mode; IsEditMode must be false so that Save takes the
            // insert branch with a fresh SyncId.
            AddNewInspectionPopup.IsOpen = true;
            txtInspectionName.Text = "";
            txtSerialNumber.Text = "";
            txtModel.Text = "";
            IsEditMode = false;
            saveInspectionBtn.Content = "Save";
            txtInspectionName.Focus();
            headingTextBlock.Text = "Add New Pipe Inspection Tool";
        }

        //Edit the Inspection by clicking 'Edit Btn'
        private void InspectionToolEditBtn_Click(object sender, RoutedEventArgs e)
        {
            // The button's DataContext is the row's item, taken from the cell template. The id
            // and SyncId are kept in inspectionId and inspectionSyncId for saveInspectionBtn_Click.
            var editInspection = ((Button)sender).DataContext as PipeInspectionToolsResponse.InspectionList;
            // The id and SyncId must be copied before the popup opens, because the text boxes hold
            // only the editable values.
            inspectionId = editInspection.InspectionToolId;
            inspectionSyncId = editInspection.SyncId;
            txtInspectionName.Text = editInspection.Name;
            txtSerialNumber.Text = editInspection.SerialNumber;
            txtModel.Text = editInspection.Model;
            // Switches Save to the update branch; the button caption and heading are changed to
            // match.
            IsEditMode = true;

            headingTextBlock.Text = "Update Pipe Inspection Tool";
            saveInspectionBtn.Content = "Update";
            AddNewInspectionPopup.IsOpen = true;
        }

        //Save Inspection to local database and server
        private async void saveInspectionBtn_Click(object sender, RoutedEventArgs e)
        {
            // Any exception in either branch, including a network failure on the POST, ends in the
            // message box below, with the popup left open.
            try
            {
                
                
                // All three fields are required; whitespace-only entries count as empty.
                if (string.IsNullOrWhiteSpace(txtInspectionName.Text) || string.IsNullOrWhiteSpace(txtModel.Text) || string.IsNullOrWhiteSpace(txtSerialNumber.Text))
                {
                    VelteVel.Classes.MyMessage.Show("Warning", "Please enter a valid inspection detail number.", "Ok", VelteVel.Classes.MyMessage.MessageType.warning);
                    return;
                }

                
                // Values are stored as typed, untrimmed; only the duplicate check below ignores
                // spaces.
                string newInspectionName = txtInspectionName.Text;
                string newInspectionSerialNumber = txtSerialNumber.Text;
                string newInspectionModel = txtModel.Text;
                // One timestamp serves as both CreatedOn and ModifiedOn, so an online edit also
                // sends the current time as CreatedOn.
                DateTime currentDate = DateTime.Now;
                string userId = LoginModel.ID;

                if (IsEditMode)
                {
                    // Check for duplicates
                    if (await InspectionExistsAsync(newInspectionName, newInspectionSerialNumber, newInspectionModel))
                    {
                        // The check covers every row, the one being edited included, so an edit
                        // that changes nothing (or only spaces) is rejected as a duplicate.
                        VelteVel.Classes.MyMessage.Show("Warning", "This inspection already exists!", "Ok", VelteVel.Classes.MyMessage.MessageType.warning);
                        return;
                    }

                    // SyncId of the row chosen with the Edit button, which keys the local update
                    // in both branches.
                    var existingSyncId = inspectionSyncId;

                    // When online the edit is only POSTed and the local row marked SYNCED. It is
                    // rewritten by the LoadInspectionDetails reload further down, which replaces the
                    // SYNCED rows with the server's list.
                    if (InternetChecker.CheckForInternetConnection())
                    {
                        // Wrapped as {"InspectionData":[...]}, the same shape the add and Sync
                        // paths post to the same endpoint; an edit sends the row's own id, while
                        // an add sends 0.
                        var InspectionData = new
                        {
                            InspectionData = new List<PipeInspectionToolsResponse.InspectionList>
                            {
                                new PipeInspectionToolsResponse.InspectionList
                                {
                                    InspectionToolId = inspectionId,
                                    Name = newInspectionName,
                                    SerialNumber = newInspectionSerialNumber,
                                    Model = newInspectionModel,
                                    CreatedOn = currentDate,
                                    ModifiedOn = currentDate,
                                    CreatedBy = userId,
                                    ModifiedBy = userId,
                                    SyncId = existingSyncId.ToString()
                                }
                            }
                        };

                        string jsonData = JsonConvert.SerializeObject(InspectionData);

                        using (HttpClient httpClient = new HttpClient())
                        {
                            string apiUrl = Properties.Settings.Default.IP + "/api/PipeInspectionTools/SavePipeInspectionToolsForMobile";
                            var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                            HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);

                            if (response.IsSuccessStatusCode)
                            {
                                DataAccess.ExecuteSQLParameterized("UPDATE DrillPipeInspectionTools SET SyncStatus = @SyncStatus WHERE SyncId = @SyncId", new List<System.Data.SQLite.SQLiteParameter> { new System.Data.SQLite.SQLiteParameter("@SyncStatus", "SYNCED"), new System.Data.SQLite.SQLiteParameter("@SyncId", existingSyncId) });
                                syncLablColorChanged();
                                MyMessage.Show("Success", "Inspection Updated Successfully!", "Ok", VelteVel.Classes.MyMessage.MessageType.success);
                            }
                            else
                            {
                                // A failed post only shows the status; the local row keeps its old
                                // values, yet the code below still clears and closes the popup.
                                MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                            }
                        }
                    }
                    else
                    {
                        // Offline, the new values are written locally and the row is set to NOT
                        // SYNCED, so the label turns red and the Sync button will post it.
                        var paramlist = new List<System.Data.SQLite.SQLiteParameter>();
                        var updateQuery = @"
                                  UPDATE DrillPipeInspectionTools SET 
                                  Name = @Name,
                                  SerialNumber = @SerialNumber, 
                                  Model = @Model, 
                                  SyncStatus = @SyncStatus 
                                  WHERE SyncId = @SyncId";
                        
                        // Matches by SyncId, not InspectionToolId, because rows saved offline all
                        // share id 0.
                        paramlist.Add(new System.Data.SQLite.SQLiteParameter("@SyncId", existingSyncId));
                        paramlist.Add(new System.Data.SQLite.SQLiteParameter("@Name", newInspectionName));
                        paramlist.Add(new System.Data.SQLite.SQLiteParameter("@SerialNumber", newInspectionSerialNumber));
                        paramlist.Add(new System.Data.SQLite.SQLiteParameter("@Model", newInspectionModel));
                        paramlist.Add(new System.Data.SQLite.SQLiteParameter("@SyncStatus","NOT SYNCED"));

                        DataAccess.ExecuteSQLParameterized(updateQuery, paramlist);
                        syncLablColorChanged();
                        MyMessage.Show("Success", "Data Updated Locally Successfully", "OK", MyMessage.MessageType.success);
                    }

                    // Shared tail of both edit branches: clears the fields, closes the popup and
                    // reloads from the server or from the table.
                    clearAll();
                    AddNewInspectionPopup.IsOpen = false;
                    LoadInspectionDetails();
                    
                }
                else
                {
                    // Check for duplicates
                    if (await InspectionExistsAsync(newInspectionName, newInspectionSerialNumber, newInspectionModel))
                    {
                        VelteVel.Classes.MyMessage.Show("Warning", "This inspection already exists!", "Ok", VelteVel.Classes.MyMessage.MessageType.warning);
                        return;
                    }

                    // Get new SyncId
                    int newSyncId = await GetNextSyncIdAsync();

                    // Proceed with save operation if no duplicates
                    if (InternetChecker.CheckForInternetConnection())
                    {
                        // New tools go out with InspectionToolId 0 and the next local SyncId; the
                        // server's reply carries the id it assigned.
                        var InspectionData = new
                        {
                            InspectionData = new List<PipeInspectionToolsResponse.InspectionList>
                    {
                        new PipeInspectionToolsResponse.InspectionList
                        {
                            InspectionToolId = 0,
                            Name = newInspectionName,
                            SerialNumber = newInspectionSerialNumber,
                            Model = newInspectionModel,
                            CreatedOn = currentDate,
                            ModifiedOn = currentDate,
                            CreatedBy = userId,
                            ModifiedBy = userId,
                            SyncId = newSyncId.ToString()
                        }
                    }
                        };

                        string jsonData = JsonConvert.SerializeObject(InspectionData);

                        using (HttpClient httpClient = new HttpClient())
                        {
                            string apiUrl = Properties.Settings.Default.IP + "/api/PipeInspectionTools/SavePipeInspectionToolsForMobile";
                            var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                            HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);

                            if (response.IsSuccessStatusCode)
                            {
                                string responseContent = await response.Content.ReadAsStringAsync();

                                // The reply is read as a list of SyncResponse; only the first
                                // entry is used, and an empty list skips the id update.
                                var responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                                if (responseObject.Count > 0)
                                {
                                    var inspectionTool = responseObject[0];
                                    int entityId = inspectionTool.EntityId;

                                    // Async void and not awaited, so the handler moves on to the
                                    // reload while this update may still be running; it catches
                                    // and reports its own errors.
                                    UpdateInspectionToolIdInDatabase(inspectionTool.SyncId, entityId);
                                }

                                syncLablColorChanged();
                                // The reload replaces the SYNCED rows with the server's list,
                                // which now includes the new tool.
                                LoadInspectionDetails();
                                // May still count the previous list, because the reload has not
                                // finished yet; the reload sets the count again when it completes.
                                inspectionsCount.Text = pipeInspectionToolsDataGrid.Items.Count.ToString();
                                MyMessage.Show("Success", "New Inspection Saved Successfully!", "Ok", VelteVel.Classes.MyMessage.MessageType.success);
                            }
                            else
                            {
                                MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                            }
                        }
                    }
                    else
                    {
                        // Offline add: the row is inserted as NOT SYNCED, so the label turns red
                        // and the Sync button will send it later.
                        using (var connection = new System.Data.SQLite.SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            await connection.OpenAsync();

                            var insertQuery = @"INSERT INTO DrillPipeInspectionTools (InspectionToolId,Name, SerialNumber,Model, CreatedBy, ModifiedBy, CreatedOn, ModifiedOn, SyncId,SyncStatus) VALUES (@InspectionToolId,@Name, @SerialNumber, @Model,@CreatedBy, @ModifiedBy, @CreatedOn, @ModifiedOn, @SyncId, @SyncStatus)";

                            using (var command = new System.Data.SQLite.SQLiteCommand(insertQuery, connection))
                            {
                                // The placeholder id 0 is shared by every row saved offline;
                                // SyncId is what tells such rows apart.
                                command.Parameters.AddWithValue("@InspectionToolId", 0);
                                command.Parameters.AddWithValue("@Name", newInspectionName);
                                command.Parameters.AddWithValue("@SerialNumber", newInspectionSerialNumber);
                                command.Parameters.AddWithValue("@Model", newInspectionModel);
                                command.Parameters.AddWithValue("@CreatedBy", userId);
                                command.Parameters.AddWithValue("@ModifiedBy", userId);
                                command.Parameters.AddWithValue("@CreatedOn", currentDate);
                                command.Parameters.AddWithValue("@ModifiedOn", currentDate);
                                command.Parameters.AddWithValue("@SyncId", newSyncId);
                                command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");
                                await command.ExecuteNonQueryAsync();

                                syncLablColorChanged();
                                MyMessage.Show("Success", "New InspectionTool Saved Locally!", "Ok", VelteVel.Classes.MyMessage.MessageType.success);
                            }
                        }
                    }
                    // Reached after both branches, including a failed post, so the entered values
                    // are cleared in every case.
                    clearAll();
                    AddNewInspectionPopup.IsOpen = false;
                    LoadInspectionDetails();
                    inspectionsCount.Text = pipeInspectionToolsDataGrid.Items.Count.ToString();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }


        // Check if inspection already exists
        private async Task<bool> InspectionExistsAsync(string name,string serialNumber, string model)
        {
            
            // Only space characters are removed, not tabs or other whitespace, e.g. "Gauge A" and
            // "GaugeA" are treated as the same name.
            string trimmedName = name.Replace(" ", "");
            string trimmedSerialNumber = serialNumber.Replace(" ", "");
            string trimmedModel = model.Replace(" ", "");

            using (var connection = new System.Data.SQLite.SQLiteConnection(DataAccess.Connection.ConnectionString))

            {
                await connection.OpenAsync();
                // REPLACE is applied to the stored columns too, so spaces are ignored on both
                // sides of each comparison; all three fields must match for a duplicate.
                string query = "SELECT COUNT(*) FROM DrillPipeInspectionTools WHERE REPLACE(Name, ' ', '') = @Name AND REPLACE(SerialNumber, ' ', '') = @SerialNumber AND REPLACE(Model, ' ', '') = @Model";

                using (var command = new System.Data.SQLite.SQLiteCommand(query, connection))
                {
                    
                    command.Parameters.AddWithValue("@Name", trimmedName);
                    command.Parameters.AddWithValue("@SerialNumber", trimmedSerialNumber);
                    command.Parameters.AddWithValue("@Model", trimmedModel);

                    long count = (long)await command.ExecuteScalarAsync();
                    return count > 0;
                }
            }
        }

        //Get Inspection Sync Id
        private async Task<string> GetSyncIdForInspectionIdAsync(int inspectionId)
        {
            string syncId = string.Empty;

            using (var connection = new System.Data.SQLite.SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                string query = "SELECT SyncId FROM DrillPipeInspectionTools WHERE InspectionToolId = @InspectionToolId";

                using (var command = new System.Data.SQLite.SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@InspectionToolId", inspectionId);

                    object result = await command.ExecuteScalarAsync();

                    if (result != DBNull.Value && result != null)
                    {
                        syncId = result.ToString();
                    }
                }
            }

            return syncId;
        }

        //Get New SynceId
        private async Task<int> GetNextSyncIdAsync()
        {
            // Returns one more than the largest SyncId in the table, synced or not; an empty table
            // yields NULL, which leaves the base at 0 and returns 1.
            int maxSyncId = 0;

            using (var connection = new System.Data.SQLite.SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                // The CAST compares SyncIds as numbers: for "3", "10" and "7" the maximum is 10
                // and the next id is 11, whereas a text comparison would pick "7".
                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM DrillPipeInspectionTools";

                using (var command = new System.Data.SQLite.SQLiteCommand(query, connection))
                {
                    object result = await command.ExecuteScalarAsync();

                    if (result != DBNull.Value && result != null)
                    {
                        string syncIdString = result.ToString();
                        // SQLite returns the maximum as a long; a value outside the int range
                        // fails to parse, shows the error and leaves the base at 0.
                        if (Int32.TryParse(syncIdString, out int parsedSyncId))
                        {
                            maxSyncId = parsedSyncId;
                        }
                        else
                        {
                            MyMessage.Show("Error", "Error while parsing the syncID!", "Ok", MyMessage.MessageType.error);
                        }
                    }
                }
            }

            return maxSyncId + 1;
        }

        private void clearAll()
        {
            // Clears only the popup's text boxes; IsEditMode and the stored id and SyncId keep
            // their values.
            txtInspectionName.Text = "";
            txtSerialNumber.Text = "";
            txtModel.Text = "";
        }

        //Update InspectionToolId from server to local db
        private async void UpdateInspectionToolIdInDatabase(int syncId, int entityId)
        {
            try
            {
                using (var connection = new System.Data.SQLite.SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    // Puts the server-assigned id onto every local row with this SyncId, replacing
                    // the placeholder 0.
                    string updateQuery = "UPDATE DrillPipeInspectionTools SET InspectionToolId = @entityId WHERE SyncId = @syncId";

                    using (var command = new System.Data.SQLite.SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncId", syncId);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error updating InspectionToolId in database: " + ex.Message);
            }
        }

        //Cancel the Popup window
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without clearing; the Add button clears the fields on its next open, and Edit
            // overwrites them.
            AddNewInspectionPopup.IsOpen = false;
        }
      
        //Search Box to filter the Pipe Inspection Tools by Inspection Name
        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {

            var searchText = txtSearch.Text.Trim();

            // Empty or whitespace-only text restores the full list and its count.
            if (string.IsNullOrWhiteSpace(searchText))
            {

                pipeInspectionToolsDataGrid.ItemsSource = allInspectionList;
                inspectionsCount.Text = pipeInspectionToolsDataGrid.Items.Count.ToString();
            }
            else
            {

                if (searchText.Length < _previousSearchText.Length)
                {
                    // Clear the previous search results
                    pipeInspectionToolsDataGrid.ItemsSource = null;
                }


                // Regex.Escape makes the search text literal, so this is a case-insensitive
                // substring test on Name, e.g. "gauge" matches "Pipe Gauge 2". The query is
                // deferred and runs again for each enumeration.
                var filteredInspectionTools = allInspectionList.Where(inspection => System.Text.RegularExpressions.Regex.IsMatch(inspection.Name, System.Text.RegularExpressions.Regex.Escape(searchText), System.Text.RegularExpressions.RegexOptions.IgnoreCase));
                pipeInspectionToolsDataGrid.ItemsSource = filteredInspectionTools;
                // Count() runs the filter once more, separately from the grid's own pass over the
                // same query.
                inspectionsCount.Text = filteredInspectionTools.Count().ToString();
            }

            // Store the current search text
            _previousSearchText = searchText;
        }

        //Close the Popup window
        private void closePopupLink_Click(object sender, RoutedEventArgs e)
        {
            AddNewInspectionPopup.IsOpen = false;
        }

        /// <summary>
        /// Collects every NOT SYNCED row and posts them together. Any failure while reading or
        /// posting is reported by the catch below, and the rows stay NOT SYNCED for the next
        /// attempt.
        /// </summary>
        private async Task SyncNotSyncedData()
        {
            try
            {
                var notSyncedInspectionTools = new List<PipeInspectionToolsResponse.InspectionList>();

                using (var connection = new System.Data.SQLite.SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string selectQuery = "SELECT * FROM DrillPipeInspectionTools WHERE SyncStatus = 'NOT SYNCED'";

                    using (var command = new System.Data.SQLite.SQLiteCommand(selectQuery, connection))
                    using (var reader = await command.ExecuteReaderAsync() as System.Data.SQLite.SQLiteDataReader)
                    {
                        while (await reader.ReadAsync())
                        {
                            var inspectionTool = new PipeInspectionToolsResponse.InspectionList
                            {
                                InspectionToolId = reader.GetInt32(reader.GetOrdinal("InspectionToolId")),
                                Name = reader.GetString(reader.GetOrdinal("Name")),
                                SerialNumber = reader.GetString(reader.GetOrdinal("SerialNumber")),
                                Model = reader.GetString(reader.GetOrdinal("Model")),
                                SyncId = reader.GetString(reader.GetOrdinal("SyncId")),
                                CreatedOn = DateTime.Parse(reader.GetString(reader.GetOrdinal("CreatedOn"))),
                                ModifiedOn = DateTime.Parse(reader.GetString(reader.GetOrdinal("ModifiedOn"))),
                                CreatedBy = reader.GetString(reader.GetOrdinal("CreatedBy")),
                                ModifiedBy = reader.GetString(reader.GetOrdinal("ModifiedBy"))
                            };
                            notSyncedInspectionTools.Add(inspectionTool);
                        }
                    }
                }

                // With no pending rows nothing is posted and only the notice is shown.
                if (notSyncedInspectionTools.Any())
                {

                    var InspectionToolData = new
                    {
                        InspectionData = notSyncedInspectionTools
                    };
                    // A successful post marks the rows SYNCED, and the reload after the sync then
                    // replaces them with the server's list.
                    await SyncDataWithServer(InspectionToolData);
                    
                    // The label is recoloured again, since SyncDataWithServer changes statuses
                    // only on success.
                    syncLablColorChanged();
                }
                else
                {
                    VelteVel.Classes.MyMessage.Show("Success", "No data to sync!", "Ok", VelteVel.Classes.MyMessage.MessageType.success);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error syncing data: " + ex.Message);
                MyMessage.Show("Exception Error", "Error syncing data: " + ex.Message, "Error", MyMessage.MessageType.error);
            }
        }

        /// <summary>
        /// Serializes whatever wrapper it is given and posts it to the save endpoint; exceptions
        /// from the request reach the caller's catch.
        /// </summary>
        private async Task SyncDataWithServer(object InspectionToolData)
        {

            using (HttpClient httpClient = new HttpClient())
            {
                string jsonData = JsonConvert.SerializeObject(InspectionToolData);

                string apiUrl = Properties.Settings.Default.IP + "/api/PipeInspectionTools/SavePipeInspectionToolsForMobile"; 

                var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);

                if (response.IsSuccessStatusCode)
                {
                    // On success every row whose status is NOT SYNCED is set to SYNCED; this
                    // matches on status, not on the rows that were posted.
                    DataAccess.ExecuteSQLParameterized("UPDATE DrillPipeInspectionTools SET SyncStatus = @SyncStatus WHERE SyncStatus = @NotSynced", new List<System.Data.SQLite.SQLiteParameter> { new System.Data.SQLite.SQLiteParameter("@SyncStatus", "SYNCED"), new System.Data.SQLite.SQLiteParameter("@NotSynced", "NOT SYNCED") });
                    syncLablColorChanged();
                    VelteVel.Classes.MyMessage.Show("Success", "Data synced successfully!", "Ok", VelteVel.Classes.MyMessage.MessageType.success);
                }
                else
                {
                    // On failure the statuses stay NOT SYNCED, so a later press posts the same
                    // rows again.
                    MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                }
            }
        }

        //To Manually Sync the PipeInspectionTools with server
        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Without a connection nothing is read or posted, and only the notice is shown.
                if (InternetChecker.CheckForInternetConnection())
                {
                    // The overlay covers the control while pending rows are posted.
                    loadingGrid.Visibility = Visibility.Visible;
                    syncLablColorChanged();

                    await SyncNotSyncedData();
                    // Not awaited, so the overlay is hidden straight after the sync while the
                    // reload from the server continues in the background.
                    LoadInspectionDetails();
                    loadingGrid.Visibility = Visibility.Collapsed;
                }
                else
                {
                    MyMessage.Show("No Internet", "Please connect to internet to Sync Data!", "Ok", MyMessage.MessageType.info);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }


    }
}
