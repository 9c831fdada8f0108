/*
 * Shows the locally stored operational data records in a WPF grid and keeps them in step with a
 * remote API, working against a SQLite database with or without a connection. The screen actions
 * follow a common cycle: read or change rows in SQLite, open OperationalDataForm modally for add,
 * edit or copy, then reload the static DisplayList from the database and rebind the grid and the
 * "Synced Items" label. Rows carry a SyncStatus of 'NOT SYNCED' or 'SYNCED' and an IsDeleted flag.
 * Offline deletes of server-known rows only set that flag; SendJsonDataAsync later sends the
 * server deletes, posts the unsynced rows, writes the returned server ids back by SyncId and marks
 * the rows synced. A record is keyed by a local numeric SyncId string until the server assigns its
 * OperationalDataId, so many lookups choose between the two ids.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Clipboard = System.Windows.Clipboard;
using DataFormats = System.Windows.DataFormats;
using DataObject = System.Windows.DataObject;
using MessageBox = System.Windows.MessageBox;
using VelteVel.Classes;
using VelteVel.Forms;

namespace VelteVel.UserControls
{
    /// <summary>
    /// Interaction logic for OperationalData.xaml
    /// </summary> 

    public partial class OperationalData : UserControl
    {
        /// <summary>
        /// Filled once, in the constructor, from the non-deleted rows; the refresh paths below
        /// reload DisplayList and leave this collection as it was first loaded.
        /// </summary>
        public ObservableCollection<VelteVel.APIResponses.OperationalDataResponse.OperationalData> OperDataList { get; set; }
        /// <summary>
        /// Static, so every instance of this control shares one list and each new instance
        /// overwrites it in its constructor. It is the grid's source, the base the search box
        /// filters, the list Save writes back, and the range used offline to pick the next SyncId
        /// for paste and copy.
        /// </summary>
        public static ObservableCollection<VelteVel.APIResponses.OperationalDataResponse.OperationalData> DisplayList { get; set; }
        /// <summary>
        /// Shared current record, set by a left click on a cell, by Ctrl+C, by double-click and by
        /// the Edit button, and read by PasteSelectedRow and UpdateProperty. It refers to the
        /// grid's own object rather than a copy, so assigning through it changes the grid item.
        /// </summary>
        public VelteVel.APIResponses.OperationalDataResponse.OperationalData selectedRow;
        /// <summary>
        /// Inspector rows used for lookups; RetrieveValuesForCombo leaves this null, not an empty
        /// table, when the Inspector table has no rows or the query fails.
        /// </summary>
        public DataTable Inspectors { get; set; }
        /// <summary>
        /// Set by btnAddNew_Click from the Login table; GetInspectorNameFromId reads this property
        /// instead of taking a parameter, so it must be assigned first.
        /// </summary>
        public int InspectorId { get; set; }
        public string InspectorName { get; set; }
        /// <summary>
        /// Remembers that Ctrl is down across PreviewKeyDown events, because Ctrl and the letter
        /// key arrive as separate key presses.
        /// </summary>
        public bool isCtrlPressed = false;

        public OperationalData()
        {
            InitializeComponent();

            // OperDataList and DisplayList are filled by two separate queries, so they hold
            // distinct objects; only DisplayList is bound to the grid.
            OperDataList = FetchDataFromSQLiteForGrid();
            Inspectors = RetrieveValuesForCombo("Select DISTINCT * from Inspector");
            DisplayList = FetchDataFromSQLiteForGrid();
            MyDataGrid.ItemsSource = DisplayList;
            // DataContext points at this control so bindings can reach its public properties; the
            // forms opened below are handed the same DataContext.
            this.DataContext = this;

            // COUNT(SyncStatus) skips NULL values and neither query filters IsDeleted, so both
            // numbers include soft-deleted rows and the total covers only rows that have a status.
            // Example: 5 rows with 3 'SYNCED', 1 'NOT SYNCED' and 1 NULL give "Synced Items : 3 of
            // 4".
            lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from OperationalData Where SyncStatus='SYNCED'").ToString() + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from OperationalData").ToString();
            syncLablColorChanged();
            LblUser.Content = LoginModel.Username;
            // ValueRetrieve reads a column named Value, so each of these queries aliases its
            // column AS Value; the ids come from the static selections held in Validations.
            LblRig.Content = ValueRetrieve("Select RigName as Value from Rigs where RigID=" + Validations.ComboRigID.ToString());
            LblJob.Content = ValueRetrieve("Select JobNumber as Value from JobInfo where JobNo=" + Validations.ComboJobID.ToString());
            LblClient.Content = ValueRetrieve("Select ClientName as Value from Clients where ClientID=" + Validations.ClientID.ToString());
            // Shows every inspector name, comma separated, not only the logged-in inspector.
            lblInspector1.Content = GetAllInspectors();
        }

        /// <summary>
        /// Runs a count query whose result column must be aliased COUNT and returns the first row's
        /// value. With no rows it returns 0, and a failed query also returns 0 after showing the
        /// error, so the label shows 0 instead of failing.
        /// </summary>
        public int SyncedCount(string query)
        {
            int value = 0;
            try
            {
                DataTable SyncedCountTable = DataAccess.GetDataTable(query);
                if (SyncedCountTable.Rows.Count > 0)
                {
                    value = Convert.ToInt32(SyncedCountTable.Rows[0]["COUNT"]);
                    return value;
                }
                return value;
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception Error", ex.Message, "Error");
                return value;
            }
        }

        /// <summary>
        /// Joins every InspectorName in table order with ", "; two rows A and B give "A, B". An
        /// empty table gives an empty string, and so does a failure after its error message.
        /// </summary>
        public string GetAllInspectors()
        {
            try
            {
                string query = "SELECT InspectorName FROM Inspector";
                DataTable dataTable = DataAccess.GetDataTable(query);
                List<string> inspectorNames = new List<string>();
                foreach (DataRow row in dataTable.Rows)
                {
                    string inspectorName = row["InspectorName"].ToString();
                    inspectorNames.Add(inspectorName);
                }
                string result = string.Join(", ", inspectorNames);
                return result;
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception Error", ex.Message, "Error");
                return string.Empty;
            }
        }
        /// <summary>
        /// Returns the first row's Value column as text, or null when the query yields no rows or
        /// fails; a Label whose Content is null shows nothing.
        /// </summary>
        public string ValueRetrieve(string query)
        {
            string value = null;
            try
            {
                DataTable ComboTable = DataAccess.GetDataTable(query);
                if (ComboTable.Rows.Count > 0)
                {
                    value = ComboTable.Rows[0]["Value"].ToString();
                    return value;
                }
                return value;
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception Error", ex.Message, "Error");
                return value;
            }
        }

        /// <summary>
        /// Looks up the name for the current InspectorId property; the result is null when no
        /// inspector has that id or the query fails.
        /// </summary>
        public string GetInspectorNameFromId()
        {
            string inspectorName = null;
            try
            {
                string query = "SELECT InspectorName FROM Inspector WHERE InspectorId =" + InspectorId.ToString();
                DataTable dataTable = DataAccess.GetDataTable(query);
                if (dataTable.Rows.Count > 0)
                {
                    inspectorName = dataTable.Rows[0]["InspectorName"].ToString();
                }
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception Error", ex.Message, "Error");
            }
            return inspectorName;
        }

        /// <summary>
        /// Red when any row is still 'NOT SYNCED', green otherwise. CheckForNotSyncedRecords
        /// returns false after a failed query, so an error also paints the label green.
        /// </summary>
        public void syncLablColorChanged()
        {
            bool SyncedStatus = CheckForNotSyncedRecords();
            if (SyncedStatus)
            {
                lblSync.Foreground = new SolidColorBrush(Colors.Red);
            }
            else
            {
                lblSync.Foreground = new SolidColorBrush(Colors.Green);
            }
        }

        /// <summary>
        /// Counts 'NOT SYNCED' rows with no IsDeleted filter, so soft-deleted rows waiting to be
        /// sent count as pending too; that keeps the label red and makes the online edit, copy and
        /// double-click paths ask for a sync first. After an error it shows a message box and
        /// returns false.
        /// </summary>
        private bool CheckForNotSyncedRecords()
        {
            try
            {
                // Opens its own connection instead of going through DataAccess and reads the
                // single COUNT(*) value, which SQLite returns as a 64-bit integer, hence
                // Convert.ToInt64.
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    connection.Open();

                    string query = "SELECT COUNT(*) FROM OperationalData WHERE SyncStatus = 'NOT SYNCED'";
                    using (var command = new SQLiteCommand(query, connection))
                    {
                        var result = command.ExecuteScalar();
                        return Convert.ToInt64(result) > 0;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred while checking for 'NOT SYNCED' records: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }



        /// <summary>
        /// Reads InspectorId from the first Login row only; 0 when the table is empty or the read
        /// fails.
        /// </summary>
        private int GetInspectorIdFromLocalDatabase()
        {
            int inspectorId = 0;
            try
            {
                string query = "SELECT InspectorId FROM Login";
                DataTable dataTable = DataAccess.GetDataTable(query);
                if (dataTable.Rows.Count > 0)
                {
                    inspectorId = Convert.ToInt32(dataTable.Rows[0]["InspectorId"]);
                }
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception Error", ex.Message, "Error");
            }
            return inspectorId;
        }

        /// <summary>
        /// Role text from the first Login row, or an empty string when there is none or the read
        /// fails; btnAddNew_Click compares it with "Inspector".
        /// </summary>
        private string GetUserRoleFromLocalDatabase()
        {
            string role = "";
            try
            {
                string query = "SELECT Role FROM Login";
                DataTable dataTable = DataAccess.GetDataTable(query);
                if (dataTable.Rows.Count > 0)
                {
                    role = dataTable.Rows[0]["Role"].ToString();
                }
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception Error", ex.Message, "Error");
            }

            return role;
        }

        /// <summary>
        /// Loads every non-deleted record and measurement, treating NULL IsDeleted as not deleted,
        /// and lets MapDataTableToRoot combine the two tables into the grid's collection. There is
        /// no try/catch, so a database error reaches the caller.
        /// </summary>
        public ObservableCollection<VelteVel.APIResponses.OperationalDataResponse.OperationalData> FetchDataFromSQLiteForGrid()
        {
            DataTable OperationalDataTable = DataAccess.GetDataTable("SELECT * FROM OperationalData WHERE IsDeleted = 0 OR IsDeleted IS NULL");
            DataTable OperationalDataMeasurementDataTable = DataAccess.GetDataTable("SELECT * FROM OperationalDataMeasurement WHERE IsDeleted = 0 OR IsDeleted IS NULL");
            ObservableCollection<VelteVel.APIResponses.OperationalDataResponse.OperationalData> operDataList = APIResponses.OperationalDataResponse.MapDataTableToRoot(OperationalDataTable, OperationalDataMeasurementDataTable).OperDataList;
            return operDataList;
        }

        /// <summary>
        /// Returns the table only when it has rows; an empty result and any exception both return
        /// null, so callers cannot tell them apart.
        /// </summary>
        public DataTable RetrieveValuesForCombo(string query)
        {
            try
            {
                DataTable ComboTable = DataAccess.GetDataTable(query);
                if (ComboTable.Rows.Count > 0)
                {
                    return ComboTable;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Stores a reference to the selected record, not a snapshot; the JSON copy is made only at
        /// paste time, so changes to that record between Ctrl+C and Ctrl+V are carried into the
        /// pasted copy. A later cell click overwrites selectedRow and so changes what Ctrl+V
        /// pastes.
        /// </summary>
        private void CopySelectedRow()
        {
            try
            {
                selectedRow = MyDataGrid.SelectedItem as VelteVel.APIResponses.OperationalDataResponse.OperationalData;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The form stores the copy as a new record, as the Copy button opens it, and the grid is
        /// reloaded. OperationalDataId 0 marks it as never synced.
        /// </summary>
        private void PasteSelectedRow()
        {
            try
            {
                if (selectedRow != null)
                {
                    // The new SyncId is the largest numeric SyncId in DisplayList plus one, and
                    // DisplayList holds only non-deleted rows. Example: visible SyncIds "3", "7"
                    // and "12" give "13". long.Parse throws on a null or non-numeric SyncId and
                    // Max throws on an empty list; the empty catch then drops the paste without a
                    // message.
                    long MaxSyncId = DisplayList.Max(item => long.Parse(item.SyncId));
                    string newSyncId = (MaxSyncId + 1).ToString();
                    // Serializing and deserializing through JSON makes a deep copy, so setting the
                    // new SyncId and id below leaves the grid row that selectedRow points to
                    // unchanged.
                    string jsonString = JsonConvert.SerializeObject(selectedRow);
                    var rw = JsonConvert.DeserializeObject<VelteVel.APIResponses.OperationalDataResponse.OperationalData>(jsonString);
                    rw.SyncId = newSyncId;
                    rw.OperationalDataId = 0;
                    // Only the system clipboard is cleared; the copied record itself is held in
                    // selectedRow, not on the clipboard.
                    Clipboard.Clear();
                    // isAdding true and Checker 1 match the add and copy paths; the form is never
                    // shown here, and SaveLocally is called directly without user input.
                    OperationalDataForm opFrom = new OperationalDataForm(rw);
                    opFrom.isAdding = true;
                    opFrom.Checker = 1;
                    opFrom.SaveLocally();
                    // Reloading from SQLite instead of adding rw to the list makes the grid show
                    // the rows as stored.
                    DisplayList = FetchDataFromSQLiteForGrid();
                    MyDataGrid.ItemsSource = DisplayList;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Walks up the visual tree one parent at a time and returns the nearest ancestor of type
        /// T, or null once the root is passed. The starting element itself is never returned, even
        /// when it is a T.
        /// </summary>
        public static T FindParent<T>(DependencyObject current) where T : DependencyObject
        {
            DependencyObject _parent = VisualTreeHelper.GetParent(current);

            if (_parent == null)
                return null;
            else if (_parent is T)
                return (T)_parent;
            else
                return FindParent<T>(_parent);
        }



        /// <summary>
        /// Sets a property of selectedRow by name through reflection; ("Material", "Steel") sets
        /// selectedRow.Material. Only string properties can take the string value: a non-string
        /// property, a null selectedRow or any other failure throws and is swallowed, and an
        /// unknown name changes nothing.
        /// </summary>
        public void UpdateProperty(string PropertyName, string PropertyValue)
        {
            try
            {
                Type type = selectedRow.GetType();
                PropertyInfo prop = type.GetProperty(PropertyName);
                if (prop != null)
                {
                    prop.SetValue(selectedRow, PropertyValue);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Depth-first search: each child is tested before its own descendants, and those
        /// descendants before the next sibling, so the first T found in that order is returned;
        /// null when the subtree holds none.
        /// </summary>
        private T FindVisualChild<T>(DependencyObject visual) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(visual, i);
                if (child != null && child is T)
                {
                    return (T)child;
                }
                else
                {
                    T childOfChild = FindVisualChild<T>(child);
                    if (childOfChild != null)
                    {
                        return childOfChild;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the cell at columnIndex only if it contains a TextBox. A DataGridTextColumn
        /// shows a TextBlock until the cell enters edit mode, so for such columns the result is
        /// null unless the cell is being edited, and PreviewKeyDown then skips validation.
        /// </summary>
        private DataGridCell GetCell(DataGridRow row, int columnIndex)
        {
            if (row != null)
            {
                var presenter = FindVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(row);
                if (presenter != null)
                {
                    // ContainerFromIndex gives null for a cell that has not been generated, and
                    // the method then returns null.
                    var cell = presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridCell;
                    if (cell != null)
                    {
                        var textbox = FindVisualChild<TextBox>(cell);
                        if (textbox != null)
                        {
                            return cell;
                        }
                    }
                }
            }
            return null;
        }

       

        /// <summary>
        /// Full sync in a fixed order: server deletes for soft-deleted measurements, then for
        /// soft-deleted records, then one POST of all unsynced records. Local changes follow only a
        /// successful POST: server ids written back, rows marked SYNCED, soft-deleted rows removed,
        /// and fresh data pulled through ItemInspectionService. Any step that throws ends the sync
        /// with a Sync Error message and leaves the later steps undone.
        /// </summary>
        public async Task SendJsonDataAsync()
        {
            try
            {
                HttpClient client = new HttpClient();

                // Measurement deletes go first; DeleteSoftDeletedODMeasurementsFromServer
                // rethrows, so a failed request stops the sync before anything is posted. The
                // local rows stay until the POST below succeeds.
                List<VelteVel.APIResponses.OperationalDataResponse.OperationalDataMeasurement> softDeletedMeasurements = await GetSoftDeletedODMeasurementsFromDatabase();
                if (softDeletedMeasurements.Any())
                {
                    await DeleteSoftDeletedODMeasurementsFromServer(softDeletedMeasurements);
                }

                // Each successful record delete also shows its own success message and reloads
                // server data inside DeleteRecordFromServer, before the main POST is sent.
                List<VelteVel.APIResponses.OperationalDataResponse.OperationalData> softDeletedItems = await GetSoftDeletedItemsFromDatabase();
                if (softDeletedItems.Any())
                {
                    await DeleteSoftDeletedRecordsFromServer(softDeletedItems);
                }

                // The API base address comes from the IP application setting, with the endpoint
                // path appended.
                string apiUrl = Properties.Settings.Default.IP + "/api/OperData/SaveOperData";

                // Only 'NOT SYNCED' records that are not soft-deleted are posted; the list is kept
                // in itemsToSync so the same records can be marked synced afterwards.
                ObservableCollection<VelteVel.APIResponses.OperationalDataResponse.OperationalData> unsyncedData = FetchUnsyncedDataFromSQLite();

                List<VelteVel.APIResponses.OperationalDataResponse.OperationalData> itemsToSync = unsyncedData.ToList();

                ObservableCollection<VelteVel.APIResponses.OperationalDataResponse.OperationalData> operDataList = new ObservableCollection<VelteVel.APIResponses.OperationalDataResponse.OperationalData>();
                foreach (var item in itemsToSync)
                {
                    // Each record is rebuilt for the payload with OperationalDataId 0, and the
                    // reply is matched back to local rows by SyncId. CreatedBy keeps the stored
                    // creator or falls back to the logged-in ID; ModifiedBy and ModifiedOn are
                    // stamped with the current user and time.
                    var operationalData = new VelteVel.APIResponses.OperationalDataResponse.OperationalData
                    {
                        OperationalDataId = 0,
                        Material = item.Material,
                        JointEfficiency = item.JointEfficiency,
                        Temperature = item.Temperature,
                        TotalOperLife = item.TotalOperLife,
                        OperateTime = item.OperateTime,
                        TAdmissive = item.TAdmissive,
                        PMTA = item.PMTA,
                        CreatedBy = item.CreatedBy ?? LoginModel.ID,
                        ModifiedBy = LoginModel.ID,
                        CreatedOn = item.CreatedOn,
                        ModifiedOn = DateTime.Now,
                        SyncId = item.SyncId,
                        OperationalDataMeasurement = new ObservableCollection<VelteVel.APIResponses.OperationalDataResponse.OperationalDataMeasurement>()
                    };

                    // Measurements flagged IsDeleted 1 are left out; the rest keep their ODMId and
                    // OperationalDataId, so measurements that already exist on the server are sent
                    // with their server ids.
                    if (item.OperationalDataMeasurement != null)
                    {
                        foreach (var measurement in item.OperationalDataMeasurement.Where(m => m.IsDeleted != 1))
                        {
                            operationalData.OperationalDataMeasurement.Add(new VelteVel.APIResponses.OperationalDataResponse.OperationalDataMeasurement
                            {
                                ODMId = measurement.ODMId,
                                OperationalDataId = measurement.OperationalDataId,
                                ExtDiameter = measurement.ExtDiameter,
                                TNominal = measurement.TNominal,
                                TMinimum = measurement.TMinimum,
                                CreatedBy = measurement.CreatedBy ?? LoginModel.ID,
                                ModifiedBy = LoginModel.ID,
                                CreatedOn = measurement.CreatedOn,
                                ModifiedOn = DateTime.Now,
                                SyncId = measurement.SyncId
                            });
                        }
                    }

                    operDataList.Add(operationalData);
                }

                // The JSON body is an object with a single OperData array holding the rebuilt
                // records.
                var payload = new { OperData = operDataList };

                string jsonPayload = JsonConvert.SerializeObject(payload);
                StringContent content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();

                    // The reply is read as a list of SyncResponse entries, each pairing a local
                    // SyncId with the server's EntityId; a null or empty list skips the id
                    // write-back, but the later steps still run.
                    var responseObject = JsonConvert.DeserializeObject<List<VelteVel.APIResponses.SyncResponse>>(responseContent);

                    if (responseObject != null && responseObject.Count > 0)
                    {
                        foreach (var syncResponse in responseObject)
                        {
                            // SyncResponse.SyncId is also passed to the int parameter of
                            // UpdateExItemIdInDatabase, so this call binds to the int overload of
                            // UpdateOperationalIdInDatabaseAsync. That overload also writes the
                            // new id into the record's own OperationalDataMeasurement rows.
                            await UpdateOperationalIdInDatabaseAsync(syncResponse.SyncId, syncResponse.EntityId);

                            // A new connection per response marks that record 'SYNCED' by SyncId;
                            // UpdateSyncStatusForSyncedItems below marks the whole batch again and
                            // also stamps the measurements.
                            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                            {
                                await connection.OpenAsync();

                                string updateQuery = @"UPDATE OperationalData
                        SET SyncStatus = 'SYNCED'                                                  
                        WHERE SyncId = @SyncId";

                                using (var command = new SQLiteCommand(updateQuery, connection))
                                {
                                    command.Parameters.AddWithValue("@SyncId", syncResponse.SyncId);
                                    await command.ExecuteNonQueryAsync();
                                }
                            }
                        }
                    }

                    // Local removal of soft-deleted rows waits for a successful POST; if the POST
                    // fails they stay flagged, and the next sync sends the same delete requests
                    // again.
                    if (softDeletedMeasurements.Any())
                    {
                        await RemoveSoftDeletedODMeasurementsFromLocalDB(softDeletedMeasurements);
                    }
                    if (softDeletedItems.Any())
                    {
                        await RemoveSoftDeletedRecordsFromLocalDB(softDeletedItems);
                    }

                    // Uses the records captured before the POST; it rethrows, so a failure here
                    // reports a Sync Error even though the server has accepted the data.
                    await UpdateSyncStatusForSyncedItems(itemsToSync);
                    syncLablColorChanged();

                    // Pulls the server's data back through ItemInspectionService once the local
                    // rows have been updated.
                    await ItemInspectionService.GetOperationalDataApi();
                    MyMessage.Show("Success", "Data synced successfully with server!", "Done");
                }
                else
                {
                    // A non-success status leaves every local row unchanged, including the
                    // soft-deleted ones whose server deletes were already sent.
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                MyMessage.Show("Sync Error", "Error during sync: " + ex.Message, "Error");
            }
        }


        /// <summary>
        /// Writes server measurement ids into local rows, keyed by each measurement's local SyncId;
        /// {"21": 305} sets ODMId 305 on the row whose SyncId is "21". All updates share one
        /// connection; an error stops the loop and is only written to the console.
        /// </summary>
        private async Task UpdateMeasurementIdsInDatabaseAsync(Dictionary<string, int> measurementIds)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    foreach (var measurementIdPair in measurementIds)
                    {
                        string localSyncId = measurementIdPair.Key;
                        int serverEntityId = measurementIdPair.Value;

                        string updateQuery = $@"UPDATE OperationalDataMeasurement 
                                    SET ODMId = @ODMId 
                                    WHERE SyncId = @SyncId";

                        using (var command = new SQLiteCommand(updateQuery, connection))
                        {
                            command.Parameters.AddWithValue("@ODMId", serverEntityId);
                            command.Parameters.AddWithValue("@SyncId", localSyncId);
                            await command.ExecuteNonQueryAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error updating Measurement IDs in database: " + ex.Message);
            }
        }
        /// <summary>
        /// Writes the server id onto the record with the given SyncId only; unlike the int
        /// overload, the measurement rows are left as they are. Errors go only to the console.
        /// </summary>
        private async Task UpdateOperationalIdInDatabaseAsync(string syncId, int entityId)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE OperationalData SET OperationalDataId = @entityId WHERE SyncId = @syncId";
                    using (var command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncId", syncId);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error updating OperationalDataId in database: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes the server id onto the record and then onto its measurements, found through the
        /// record's LocalOperationalDataId looked up by SyncId; the first update does not change
        /// SyncId, so statement order does not affect the match. If no record has that SyncId the
        /// subquery yields NULL and no measurement matches. Errors show a message box and are
        /// swallowed, so the sync carries on.
        /// </summary>
        private async Task UpdateOperationalIdInDatabaseAsync(int syncid, int entityId)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE OperationalData SET OperationalDataId = @entityId WHERE SyncId = @syncid";
                    using (var command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                    string updateMeasurementQuery = "UPDATE OperationalDataMeasurement SET OperationalDataId = @entityId WHERE LocalOperationalDataId = (SELECT LocalOperationalDataId FROM OperationalData WHERE SyncId = @syncid)";
                    using (var command = new SQLiteCommand(updateMeasurementQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error updating ExPictureId in database: " + ex.Message);
            }
        }

        /// <summary>
        /// Unsynced, non-deleted records plus the non-deleted measurements of any 'NOT SYNCED'
        /// record, joined either by server id or by LocalOperationalDataId. A measurement's own
        /// SyncStatus is not checked, so every live measurement of a pending record is sent with
        /// it.
        /// </summary>
        public ObservableCollection<VelteVel.APIResponses.OperationalDataResponse.OperationalData> FetchUnsyncedDataFromSQLite()
        {
            DataTable OperationalDataTable = DataAccess.GetDataTable("SELECT * FROM OperationalData WHERE SyncStatus = 'NOT SYNCED' AND (IsDeleted = 0 OR IsDeleted IS NULL)");
            string measurementQuery = @"
        SELECT m.* 
        FROM OperationalDataMeasurement m
        INNER JOIN OperationalData o ON m.OperationalDataId = o.OperationalDataId 
                                    OR m.LocalOperationalDataId = o.LocalOperationalDataId
        WHERE o.SyncStatus = 'NOT SYNCED' 
        AND (m.IsDeleted = 0 OR m.IsDeleted IS NULL)";
            DataTable OperationalDataMeasurementDataTable = DataAccess.GetDataTable(measurementQuery);
            ObservableCollection<VelteVel.APIResponses.OperationalDataResponse.OperationalData> operDataList = APIResponses.OperationalDataResponse.MapDataTableToRoot(OperationalDataTable, OperationalDataMeasurementDataTable).OperDataList;

            return operDataList;
        }

        /// <summary>
        /// Same records as FetchUnsyncedDataFromSQLite, but measurements are chosen by their own
        /// 'NOT SYNCED' status instead of through their record, so already synced measurements of a
        /// pending record are left out.
        /// </summary>
        public ObservableCollection<VelteVel.APIResponses.OperationalDataResponse.OperationalData> FetchUnsyncedDataFromSQLiteOffline()
        {
            DataTable OperationalDataTable = DataAccess.GetDataTable("SELECT * FROM OperationalData WHERE SyncStatus = 'NOT SYNCED' AND (IsDeleted = 0 OR IsDeleted IS NULL)");
            string measurementQuery = @"
        SELECT * FROM OperationalDataMeasurement WHERE SyncStatus = 'NOT SYNCED' AND (IsDeleted = 0 OR IsDeleted IS NULL)";
            DataTable OperationalDataMeasurementDataTable = DataAccess.GetDataTable(measurementQuery);
            ObservableCollection<VelteVel.APIResponses.OperationalDataResponse.OperationalData> operDataList = APIResponses.OperationalDataResponse.MapDataTableToRoot(OperationalDataTable, OperationalDataMeasurementDataTable).OperDataList;

            return operDataList;
        }

        /// <summary>
        /// Marks each record and its measurements 'SYNCED' and stamps ModifiedOn and ModifiedBy.
        /// Measurements are matched by the LocalOperationalDataId or OperationalDataId held in the
        /// in-memory item, which are the values read before the POST. Errors are logged and
        /// rethrown to the caller.
        /// </summary>
        private async Task UpdateSyncStatusForSyncedItems(List<VelteVel.APIResponses.OperationalDataResponse.OperationalData> syncedItems)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    foreach (var item in syncedItems)
                    {
                        string updateQuery = @"UPDATE OperationalData 
                             SET SyncStatus = 'SYNCED', 
                                 ModifiedOn = @ModifiedOn,
                                 ModifiedBy = @ModifiedBy
                             WHERE SyncId = @SyncId";

                        using (var command = new SQLiteCommand(updateQuery, connection))
                        {
                            command.Parameters.AddWithValue("@SyncId", item.SyncId);
                            command.Parameters.AddWithValue("@ModifiedOn", DateTime.Now);
                            command.Parameters.AddWithValue("@ModifiedBy", LoginModel.ID);
                            await command.ExecuteNonQueryAsync();
                        }

                        string updateMeasurementsQuery = @"UPDATE OperationalDataMeasurement 
                                          SET SyncStatus = 'SYNCED',
                                              ModifiedOn = @ModifiedOn,
                                              ModifiedBy = @ModifiedBy
                                          WHERE LocalOperationalDataId = @LocalOperationalDataId 
                                             OR OperationalDataId = @OperationalDataId";

                        using (var command = new SQLiteCommand(updateMeasurementsQuery, connection))
                        {
                            command.Parameters.AddWithValue("@LocalOperationalDataId", item.LocalOperationalDataId);
                            command.Parameters.AddWithValue("@OperationalDataId", item.OperationalDataId);
                            command.Parameters.AddWithValue("@ModifiedOn", DateTime.Now);
                            command.Parameters.AddWithValue("@ModifiedBy", LoginModel.ID);
                            await command.ExecuteNonQueryAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error updating sync status: " + ex.Message);
                throw;
            }

        }

        #region // Delete OperationalData Item from Device - using VelteVel.APIResponses.OperationalDataResponse.OperationalDataMeasurement
        /// <summary>
        /// Returns soft-deleted, unsynced measurements whose record is still live or has no
        /// matching record; measurements of a soft-deleted record are excluded here. The join
        /// accepts either the server id or a LocalOperationalDataId equal to the record's SyncId.
        /// There is no await, so the method runs synchronously; an error is logged and the list
        /// built so far is returned.
        /// </summary>
        private async Task<List<VelteVel.APIResponses.OperationalDataResponse.OperationalDataMeasurement>> GetSoftDeletedODMeasurementsFromDatabase()
        {
            List<VelteVel.APIResponses.OperationalDataResponse.OperationalDataMeasurement> softDeletedMeasurements = new List<VelteVel.APIResponses.OperationalDataResponse.OperationalDataMeasurement>();

            try
            {
                string query = @"SELECT m.*, o.SyncId as OperationalDataSyncId, o.OperationalDataId 
                        FROM OperationalDataMeasurement m
                        LEFT JOIN OperationalData o ON m.OperationalDataId = o.OperationalDataId OR m.LocalOperationalDataId = o.SyncId
                        WHERE m.IsDeleted = 1 AND m.SyncStatus = 'NOT SYNCED' 
                        AND (o.IsDeleted = 0 OR o.IsDeleted IS NULL)";

                DataTable dataTable = DataAccess.GetDataTable(query);

                foreach (DataRow row in dataTable.Rows)
                {
                    // DBNull ids become 0, DBNull dates become DateTime.MinValue and DBNull text
                    // becomes an empty string, since DBNull.ToString() is empty; IsDeleted is set
                    // to 1 because the query returns only such rows.
                    var measurement = new VelteVel.APIResponses.OperationalDataResponse.OperationalDataMeasurement
                    {
                        ODMId = row["ODMId"] != DBNull.Value ? Convert.ToInt32(row["ODMId"]) : 0,
                        LocalODMId = row["LocalODMId"] != DBNull.Value ? Convert.ToInt32(row["LocalODMId"]) : 0,
                        OperationalDataId = row["OperationalDataId"] != DBNull.Value ? Convert.ToInt32(row["OperationalDataId"]) : 0,
                        ExtDiameter = row["ExtDiameter"]?.ToString(),
                        TNominal = row["TNominal"]?.ToString(),
                        TMinimum = row["TMinimum"]?.ToString(),
                        CreatedBy = row["CreatedBy"]?.ToString(),
                        ModifiedBy = row["ModifiedBy"]?.ToString(),
                        CreatedOn = row["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(row["CreatedOn"]) : DateTime.MinValue,
                        ModifiedOn = row["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(row["ModifiedOn"]) : DateTime.MinValue,
                        SyncId = row["SyncId"]?.ToString(),
                        IsDeleted = 1
                    };

                    softDeletedMeasurements.Add(measurement);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error getting soft-deleted Operational Data measurements: " + ex.Message);
            }

            return softDeletedMeasurements;
        }

        /// <summary>
        /// Sends one delete request per measurement that has a server ODMId; measurements created
        /// offline have ODMId 0, never reached the server, and are only removed locally later. A
        /// false result does not stop the loop; an exception is logged and rethrown.
        /// </summary>
        private async Task DeleteSoftDeletedODMeasurementsFromServer(List<VelteVel.APIResponses.OperationalDataResponse.OperationalDataMeasurement> softDeletedMeasurements)
        {
            try
            {
                var measurementsToDeleteFromServer = softDeletedMeasurements
                    .Where(measurement => measurement.ODMId > 0)
                    .ToList();

                if (measurementsToDeleteFromServer.Any())
                {
                    foreach (var measurement in measurementsToDeleteFromServer)
                    {
                        List<int> measurementIds = new List<int> { measurement.ODMId };
                        await DeleteODMeasurementFromServer(measurementIds);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error deleting soft-deleted Operational Data measurements from server: " + ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Posts the ids in a body shaped {"OdmId":[{"OdmId":5}]} and returns true for a success
        /// status, false otherwise. Any exception, including a network failure, is rethrown as a
        /// new Exception carrying only the original message.
        /// </summary>
        private async Task<bool> DeleteODMeasurementFromServer(List<int> measurementIds)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    // Define the API endpoint URL for deletion of measurements
                    string apiUrl = Properties.Settings.Default.IP + "/api/OperData/deleteOperDataMeasurement";

                    // Prepare the request payload with measurement IDs
                    var idsObject = new { OdmId = measurementIds.Select(id => new { OdmId = id }).ToList() };

                    // Serialize the payload to JSON
                    string jsonData = JsonConvert.SerializeObject(idsObject);
                    StringContent content = new StringContent(jsonData, Encoding.UTF8, "application/json");

                    // Send the deletion request to the server
                    HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);

                    // Check response status code
                    if (response.IsSuccessStatusCode)
                    {
                        // Deletion successful
                        Console.WriteLine($"Successfully deleted {measurementIds.Count} Operational Data measurements from server");
                        return true;
                    }
                    else
                    {
                        // Handle scenario where deletion request returns an error
                        Console.WriteLine($"Server returned {response.StatusCode} for Operational Data measurement deletion");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error deleting Operational Data measurements from server: " + ex.Message);
            }
        }

        /// <summary>
        /// Deletes each measurement by server id or local id on one connection; the IsDeleted = 1
        /// condition keeps the statement away from a live row that shares either id. Errors are
        /// logged and rethrown.
        /// </summary>
        private async Task RemoveSoftDeletedODMeasurementsFromLocalDB(List<VelteVel.APIResponses.OperationalDataResponse.OperationalDataMeasurement> softDeletedMeasurements)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    foreach (var measurement in softDeletedMeasurements)
                    {
                        // Prepare the SQL delete command for local DB
                        string deleteQuery = @"DELETE FROM OperationalDataMeasurement 
                                     WHERE (ODMId = @ODMId OR LocalODMId = @LocalODMId) 
                                     AND IsDeleted = 1";

                        using (var command = new SQLiteCommand(deleteQuery, connection))
                        {
                            command.Parameters.AddWithValue("@ODMId", measurement.ODMId);
                            command.Parameters.AddWithValue("@LocalODMId", measurement.LocalODMId);

                            await command.ExecuteNonQueryAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error removing soft-deleted Operational Data measurements from local DB: " + ex.Message);
                throw;
            }
        }
#endregion

        /// <summary>
        /// True only when the stored IsDeleted is exactly 1; a missing row reads as 0, not deleted.
        /// </summary>
        private bool IsItemSoftDeleted(VelteVel.APIResponses.OperationalDataResponse.OperationalData item)
        {
            return GetIsDeletedStatusFromDatabase(item.SyncId) == 1;
        }

        /// <summary>
        /// Reads IsDeleted for a SyncId with a parameterized query; a missing row, a NULL value or
        /// a failed query all give 0.
        /// </summary>
        private int GetIsDeletedStatusFromDatabase(string syncId)
        {
            try
            {
                string query = "SELECT IsDeleted FROM OperationalData WHERE SyncId = @SyncId";
                List<SQLiteParameter> parameters = new List<SQLiteParameter>
        {
            new SQLiteParameter("@SyncId", syncId)
        };

                DataTable dataTable = DataAccess.GetDataTableParameterized(query, parameters);

                if (dataTable.Rows.Count > 0)
                {
                    object isDeletedValue = dataTable.Rows[0]["IsDeleted"];
                    if (isDeletedValue != DBNull.Value && isDeletedValue != null)
                    {
                        return Convert.ToInt32(isDeletedValue);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error getting IsDeleted status: " + ex.Message);
            }

            return 0; // Default to active
        }

        /// <summary>
        /// Loads soft-deleted records still marked 'NOT SYNCED', together with soft-deleted
        /// measurements, and maps them through MapDataTableToRoot. An error is logged and gives an
        /// empty list, which makes the sync skip the record deletes.
        /// </summary>
        private async Task<List<VelteVel.APIResponses.OperationalDataResponse.OperationalData>> GetSoftDeletedItemsFromDatabase()
        {
            List<VelteVel.APIResponses.OperationalDataResponse.OperationalData> softDeletedItems = new List<VelteVel.APIResponses.OperationalDataResponse.OperationalData>();

            try
            {
                string query = "SELECT * FROM OperationalData WHERE IsDeleted = 1 AND SyncStatus = 'NOT SYNCED'";

                DataTable dataTable = DataAccess.GetDataTable(query);

                DataTable ODMdataTable = DataAccess.GetDataTable("SELECT * FROM OperationalDataMeasurement where IsDeleted = 1 AND  SyncStatus = 'NOT SYNCED'");
                var root = VelteVel.APIResponses.OperationalDataResponse.MapDataTableToRoot(dataTable, ODMdataTable);
                softDeletedItems = root.OperDataList.ToList(); // Convert observable collection to list
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error getting soft-deleted items: " + ex.Message);
            }

            return softDeletedItems;
        }

        /// <summary>
        /// Only rows that carry a server id are sent, one request per row. A refused delete throws,
        /// which aborts the sync.
        /// </summary>
        private async Task DeleteSoftDeletedRecordsFromServer(List<VelteVel.APIResponses.OperationalDataResponse.OperationalData> softDeletedItems)
        {
            try
            {
                var itemsToDeleteFromServer = softDeletedItems
                    .Where(item => item.OperationalDataId > 0)
                    .ToList();

                if (itemsToDeleteFromServer.Any())
                {
                    foreach (var item in itemsToDeleteFromServer)
                    {
                        List<int> inspectionIds = new List<int> { item.OperationalDataId };
                        // DeleteRecordFromServer shows a success message and reloads server data
                        // for each record it deletes, so deleting N records produces N messages.
                        if (!await DeleteRecordFromServer(inspectionIds))
                            throw new Exception("Error deleting records from server: the server refused to delete Operational Data " + item.OperationalDataId);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error deleting soft-deleted records from server: " + ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Removes the local record rows by SyncId after the server POST has succeeded; only rows
        /// still flagged IsDeleted = 1 are removed, and measurement rows are handled by
        /// RemoveSoftDeletedODMeasurementsFromLocalDB. Errors are logged and rethrown.
        /// </summary>
        private async Task RemoveSoftDeletedRecordsFromLocalDB(List<VelteVel.APIResponses.OperationalDataResponse.OperationalData> softDeletedItems)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    foreach (var item in softDeletedItems)
                    {
                        string deleteQuery = "DELETE FROM OperationalData WHERE SyncId = @SyncId AND IsDeleted = 1";

                        using (var command = new SQLiteCommand(deleteQuery, connection))
                        {
                            command.Parameters.AddWithValue("@SyncId", item.SyncId);
                            await command.ExecuteNonQueryAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error removing soft-deleted records from local DB: " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Online, grid edits are written locally first and each data set is then sent through
        /// ItemInspectionService in turn, operational data before the UTG, piping visual and pipe
        /// item sets, followed by a UTG inspection fetch, each awaited before the next. Offline,
        /// only the local write happens and the user is told to sync later. Any exception hides the
        /// loading overlay and shows its message.
        /// </summary>
        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool IsInternetConnected = InternetChecker.CheckForInternetConnection();
                if (IsInternetConnected)
                {
                    loadingGrid.Visibility = Visibility.Visible;

                    SaveEditedRowsToLocalDatabase();
                    await ItemInspectionService.SendJsonDataAsyncOperationalData();
                    await ItemInspectionService.SendJsonDataAsyncUTGInspection();
                    await ItemInspectionService.SendJsonDataAsyncPipingVisual();
                    await ItemInspectionService.SendUnsyncedDataAsyncForPipeItem();
                    await ItemInspectionService.UTG_Item_InspectionsApi();
                    // InventoryItemInspections contains no await, so this call finishes
                    // synchronously and the main window's content is already a new instance of
                    // this control when the next line runs.
                    RefreshInventoryData();
                    syncLablColorChanged();
                    loadingGrid.Visibility = Visibility.Collapsed;
                }
                else
                {
                    SaveEditedRowsToLocalDatabase();
                    MyMessage.Show("No Internet", "Data Updated Locally, Sync after Internet Connected! ", "Error");
                }
            }
            catch (Exception ex)
            {
                loadingGrid.Visibility = Visibility.Collapsed;
                MyMessage.Show("Exception", ex.Message, "Error");
            }
        }

        /// <summary>
        /// Rewrites every row in DisplayList, changed or not, as 'NOT SYNCED' with IsUpdated 1, so
        /// after Save every visible row is pending until the next sync. A row with
        /// OperationalDataId 0 is matched by SyncId, and skipped when its SyncId is blank since it
        /// then has no key; otherwise the server id is the key. Example: id 0 with SyncId "9"
        /// updates WHERE SyncId = '9'; id 42 updates WHERE OperationalDataId = 42.
        /// </summary>
        private void SaveEditedRowsToLocalDatabase()
        {
            foreach (var item in DisplayList)
            {
                if (item.OperationalDataId == 0 && string.IsNullOrWhiteSpace(item.SyncId))
                    continue;

                string query;
                // IsDeleted is written as 0 on every matched row, and CreatedOn and ModifiedOn are
                // written back as held in the grid object.
                List<SQLiteParameter> parameters = new List<SQLiteParameter>
        {
            new SQLiteParameter("@Material", item.Material),
            new SQLiteParameter("@JointEfficiency", item.JointEfficiency),
            new SQLiteParameter("@Temperature", item.Temperature),
            new SQLiteParameter("@TotalOperLife", item.TotalOperLife),
            new SQLiteParameter("@TAdmissive", item.TAdmissive),
            new SQLiteParameter("@OperateTime", item.OperateTime),
            new SQLiteParameter("@PMTA", item.PMTA),
            new SQLiteParameter("@CreatedOn", item.CreatedOn),
            new SQLiteParameter("@ModifiedOn", item.ModifiedOn),
            new SQLiteParameter("@CreatedBy", item.CreatedBy),
            new SQLiteParameter("@ModifiedBy", item.ModifiedBy),
            new SQLiteParameter("@SyncStatus", "NOT SYNCED"),
            new SQLiteParameter("@IsUpdated", 1),
            new SQLiteParameter("@IsDeleted", 0)
        };

                if (item.OperationalDataId == 0)
                {
                    // Update using SyncId
                    query = "UPDATE OperationalData SET " +
                "Material = @Material," +
                "JointEfficiency = @JointEfficiency," +
                "Temperature = @Temperature," +
                "TotalOperLife = @TotalOperLife," +
                "TAdmissive = @TAdmissive," +
                "OperateTime = @OperateTime," +
                "PMTA = @PMTA," +
                "CreatedOn = @CreatedOn," +
                "ModifiedOn = @ModifiedOn," +
                "CreatedBy = @CreatedBy," +
                "ModifiedBy = @ModifiedBy," +
                "SyncStatus = @SyncStatus," +
                "IsUpdated = @IsUpdated," +
                "IsDeleted = @IsDeleted " +
                "WHERE SyncId = @SyncId";
                    parameters.Add(new SQLiteParameter("@SyncId", item.SyncId));
                }
                else
                {
                    // Update using OperationalDataId
                    query = "UPDATE OperationalData SET " +
                "Material = @Material," +
                "JointEfficiency = @JointEfficiency," +
                "Temperature = @Temperature," +
                "TotalOperLife = @TotalOperLife," +
                "TAdmissive = @TAdmissive," +
                "OperateTime = @OperateTime," +
                "PMTA = @PMTA," +
                "CreatedOn = @CreatedOn," +
                "ModifiedOn = @ModifiedOn," +
                "CreatedBy = @CreatedBy," +
                "ModifiedBy = @ModifiedBy," +
                "SyncStatus = @SyncStatus," +
                "IsUpdated = @IsUpdated," +
                "IsDeleted = @IsDeleted " +
                "WHERE OperationalDataId = @OperationalDataId";
                    parameters.Add(new SQLiteParameter("@OperationalDataId", item.OperationalDataId));
                }

                // One statement runs per row with no surrounding transaction, so a failure part
                // way leaves the earlier rows updated and the exception reaches btnSave_Click.
                DataAccess.ExecuteSQLParameterized(query, parameters);
            }
        }

        /// <summary>
        /// The flag is cleared by any key pressed while Control is not held, and that happens
        /// before the C and V checks. Example: pressing Ctrl sets it; C with Ctrl still held
        /// copies; C after releasing Ctrl first clears the flag and then goes to validation.
        /// </summary>
        private void MyDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                isCtrlPressed = true;
            }
            else if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
            {
                isCtrlPressed = false;
            }
            // Copy and paste take precedence; the validation path runs only for keys that are
            // neither Ctrl+C nor Ctrl+V.
            if (isCtrlPressed && e.Key == Key.C)
            {
                CopySelectedRow();
            }
            else if (isCtrlPressed && e.Key == Key.V)
            {
                PasteSelectedRow();
            }
            else
            {
                // Other keys go to Validations.KeyDown with the current cell's TextBox, but only
                // when GetCell finds an editing TextBox and the column is not headed Serial Number
                // or Comments, whose text is not validated here.
                DataGridCellInfo dgc = MyDataGrid.CurrentCell;
                bool IsAlphaNumeric = true;
                // ContainerFromItem gives null for a row that is not realized, and GetCell then
                // returns null, which skips validation.
                DataGridRow row = (DataGridRow)MyDataGrid.ItemContainerGenerator.ContainerFromItem(dgc.Item);
                DataGridCell c = GetCell(row, MyDataGrid.Columns.IndexOf(dgc.Column));
                if (c != null)
                {
                    if (!string.Equals(c.Column.Header.ToString(), "Serial Number", StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(c.Column.Header.ToString(), "Comments", StringComparison.OrdinalIgnoreCase))
                    {
                        TextBox txt = FindVisualChild<TextBox>(c);
                        Validations.KeyDown(e, txt);
                    }

                }


            }
        }
        /// <summary>
        /// Online, the record opens only when no row is 'NOT SYNCED', counting soft-deleted rows;
        /// offline it always opens. After the modal form closes the grid and the count label are
        /// reloaded from SQLite. Exceptions are swallowed.
        /// </summary>
        private void MyDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            bool IsUnsyedData = CheckForNotSyncedRecords();

            bool isInternet = InternetChecker.CheckForInternetConnection();
            if (isInternet)
            {
                if (IsUnsyedData == false)
                {
                    try
                    {
                        if (MyDataGrid.SelectedItem != null)
                        {
                            // The form receives the grid's own object, and Checker is not set
                            // here, unlike the add (1), copy (1) and edit (0) paths.
                            selectedRow = MyDataGrid.SelectedItem as VelteVel.APIResponses.OperationalDataResponse.OperationalData;
                            OperationalDataForm pipeForm = new OperationalDataForm(selectedRow);
                            pipeForm.DataContext = DataContext;
                            pipeForm.ShowDialog();
                            DisplayList = FetchDataFromSQLiteForGrid();
                            MyDataGrid.ItemsSource = DisplayList;
                            lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from OperationalData Where SyncStatus='SYNCED'").ToString() + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from OperationalData").ToString();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    MyMessage.Show("Warning", "Please Sync Data First!!", "OK");
                }
            }
            else
            {
                try
                {
                    if (MyDataGrid.SelectedItem != null)
                    {
                        selectedRow = MyDataGrid.SelectedItem as VelteVel.APIResponses.OperationalDataResponse.OperationalData;
                        OperationalDataForm pipeForm = new OperationalDataForm(selectedRow);
                        pipeForm.DataContext = DataContext;
                        pipeForm.ShowDialog();
                        DisplayList = FetchDataFromSQLiteForGrid();
                        MyDataGrid.ItemsSource = DisplayList;
                        lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from OperationalData Where SyncStatus='SYNCED'").ToString() + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from OperationalData").ToString();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Walks up from the clicked element to its DataGridCell; clicks outside any cell, such as
        /// on a header or empty space, change nothing. A cell click selects that row's item, stores
        /// it in selectedRow and makes the grid editable.
        /// </summary>
        private void MyDataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var originalSource = e.OriginalSource as DependencyObject;
            while (originalSource != null && !(originalSource is DataGridCell))
                originalSource = VisualTreeHelper.GetParent(originalSource);

            if (originalSource is DataGridCell clickedCell)
            {
                MyDataGrid.SelectedItem = clickedCell.DataContext;
                selectedRow = MyDataGrid.SelectedItem as VelteVel.APIResponses.OperationalDataResponse.OperationalData;
                string columnHeader = clickedCell.Column.Header.ToString(); // Get the header of the clicked cell's column
                // This code only ever sets IsReadOnly to false, on a cell click.
                MyDataGrid.IsReadOnly = false;
            }
        }

        /// <summary>
        /// Opens the form on an empty record and, after the modal form closes, recolors the label
        /// and reloads the grid; exceptions are swallowed.
        /// </summary>
        private void btnAddNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OperationalDataForm datasheetForm = new OperationalDataForm(new VelteVel.APIResponses.OperationalDataResponse.OperationalData());
                datasheetForm.DataContext = DataContext;
                // Checker 1 is the value the add and copy paths use; the Edit button passes 0.
                datasheetForm.Checker = 1;
                string role = GetUserRoleFromLocalDatabase();
                InspectorId = GetInspectorIdFromLocalDatabase();
                InspectorName = GetInspectorNameFromId();
                // Only the exact role text "Inspector" runs the lookup, which is case-sensitive
                // and stops at the first row whose InspectorId matches; comboBoxIndex stays -1
                // when none does.
                if (role == "Inspector")
                {
                    int comboBoxIndex = -1;
                    for (int i = 0; i < Inspectors.Rows.Count; i++)
                    {
                        if (Convert.ToInt32(Inspectors.Rows[i]["InspectorId"]) == InspectorId)
                        {
                            comboBoxIndex = i;
                            break;
                        }
                    }
                }
                // The count label is refreshed before the dialog opens; the color and the grid are
                // refreshed after it closes.
                lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from OperationalData Where SyncStatus='SYNCED'").ToString() + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from OperationalData").ToString();
                datasheetForm.ShowDialog();
                syncLablColorChanged();
                DisplayList = FetchDataFromSQLiteForGrid();
                MyDataGrid.ItemsSource = DisplayList;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Context-menu paste, using the same selectedRow reference as Ctrl+V.
        /// </summary>
        private void PsatePipeItem_menu_Click(object sender, RoutedEventArgs e)
        {
            PasteSelectedRow();
        }

        /// <summary>
        /// Posts the record ids to deleteOperData in the same {"OdmId":[{"OdmId":id}]} body shape
        /// as the measurement delete. On a success status it reloads server data through
        /// ItemInspectionService and shows a success message before returning true; any other
        /// status returns false without a message. Exceptions come back as a new Exception carrying
        /// the original message.
        /// </summary>
        private async Task<bool> DeleteRecordFromServer(List<int> inspectionIds)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    string apiUrl = Properties.Settings.Default.IP + "/api/OperData/deleteOperData";

                    var idsObject = new { OdmId = inspectionIds.Select(id => new { OdmId = id }).ToList() };

                    string jsonData = JsonConvert.SerializeObject(idsObject);
                    StringContent content = new StringContent(jsonData, Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        await ItemInspectionService.GetOperationalDataApi();
                        MyMessage.Show("Success", "Operational Data Item Deleted Successfully!", "Done");
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error deleting records from server: " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Reloads the record's live measurements from SQLite into the grid object itself, then
        /// opens it in the form with Checker 0. Online, editing is refused while any row is 'NOT
        /// SYNCED'. Any exception shows a message box.
        /// </summary>
        private void PipeItemEditBtn_Click(object sender, RoutedEventArgs e)
        {

            try
            {

                bool IsUnsyedData = CheckForNotSyncedRecords();

                bool isInternet = InternetChecker.CheckForInternetConnection();
                if (isInternet)
                {
                    if (IsUnsyedData == false)
                    {
                        if (MyDataGrid.SelectedItem != null)
                        {
                            selectedRow = MyDataGrid.SelectedItem as APIResponses.OperationalDataResponse.OperationalData;

                            // A record with a server id is matched by OperationalDataId, a
                            // local-only one by LocalOperationalDataId equal to its SyncId.
                            // Example: id 0 and SyncId "15" loads the measurements whose
                            // LocalOperationalDataId is '15'.
                            string query = selectedRow.OperationalDataId != 0
                                ? $"SELECT * FROM OperationalDataMeasurement WHERE OperationalDataId = {selectedRow.OperationalDataId} AND (IsDeleted = 0 OR IsDeleted IS NULL)"
                                : "SELECT * FROM OperationalDataMeasurement WHERE LocalOperationalDataId = @SyncId AND (IsDeleted = 0 OR IsDeleted IS NULL)";

                            // Only the local-only branch is parameterized; the server id is an int
                            // formatted into the SQL text.
                            DataTable dataTable = selectedRow.OperationalDataId != 0
                                ? DataAccess.GetDataTable(query)
                                : DataAccess.GetDataTableParameterized(query, new List<SQLiteParameter> { new SQLiteParameter("@SyncId", selectedRow.SyncId) });

                            // Reset the measurement collection before reloading it
                            selectedRow.OperationalDataMeasurement = new ObservableCollection<APIResponses.OperationalDataResponse.OperationalDataMeasurement>();

                            // Iterate through each row of the DataTable
                            foreach (DataRow row in dataTable.Rows)
                            {
                                // Create an OperationalDataMeasurement object and map the DataRow to it
                                var measurement = new APIResponses.OperationalDataResponse.OperationalDataMeasurement()
                                {
                                    LocalODMId = row["LocalODMId"] != DBNull.Value ? Convert.ToInt32(row["LocalODMId"]) : 0,
                                    ODMId = row["ODMId"] != DBNull.Value ? Convert.ToInt32(row["ODMId"]) : 0,
                                    OperationalDataId = row["OperationalDataId"] != DBNull.Value ? Convert.ToInt32(row["OperationalDataId"]) : 0,
                                    ExtDiameter = row["ExtDiameter"]?.ToString(),
                                    TNominal = row["TNominal"]?.ToString(),
                                    TMinimum = row["TMinimum"]?.ToString(),                                   
                                    CreatedBy = row["CreatedBy"]?.ToString(),
                                    ModifiedBy = row["ModifiedBy"]?.ToString(),
                                    CreatedOn = row["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(row["CreatedOn"]) : DateTime.MinValue,
                                    ModifiedOn = row["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(row["ModifiedOn"]) : DateTime.MinValue,
                                    SyncId = row["SyncId"]?.ToString()
                                };

                                selectedRow.OperationalDataMeasurement.Add(measurement);
                            }

                            // Now pass the model to the form
                            OperationalDataForm datasheetForm = new OperationalDataForm(selectedRow);
                            datasheetForm.Checker = 0;
                            datasheetForm.DataContext = DataContext;
                            datasheetForm.ShowDialog();
                            // The grid is reloaded from SQLite once the form closes, replacing the
                            // object whose measurements were just swapped.
                            DisplayList = FetchDataFromSQLiteForGrid();
                            MyDataGrid.ItemsSource = DisplayList;
                        }
                    }
                    else
                    {
                        MyMessage.Show("Warning", "Please Sync data first", "OK");
                    }
                }
                else // No internet connection
                {
                    if (MyDataGrid.SelectedItem != null)
                    {

                        // Offline the query choice differs: the server id is used when any loaded
                        // measurement already has one or the record itself has none, otherwise the
                        // record's LocalOperationalDataId. Example: a record with id 42 whose
                        // measurements all show OperationalDataId 0 is looked up by
                        // LocalOperationalDataId.
                        selectedRow = MyDataGrid.SelectedItem as APIResponses.OperationalDataResponse.OperationalData;

                        string query;

                        // Check whether any measurement has an OperationalDataId or the item itself has none
                        if (selectedRow.OperationalDataMeasurement.Any(m => m.OperationalDataId != 0) || selectedRow.OperationalDataId == 0)
                        {
                            // Query using OperationalDataId
                            query = $"SELECT * FROM OperationalDataMeasurement WHERE OperationalDataId = {selectedRow.OperationalDataId} AND (IsDeleted = 0 OR IsDeleted IS NULL)";
                        }
                        else
                        {
                            // Query using LocalOperationalDataId
                            query = $"SELECT * FROM OperationalDataMeasurement WHERE LocalOperationalDataId = {selectedRow.LocalOperationalDataId} AND (IsDeleted = 0 OR IsDeleted IS NULL)";
                        }

                        DataTable dataTable = DataAccess.GetDataTable(query);

                        // Reset the measurement collection before reloading it
                        selectedRow.OperationalDataMeasurement = new ObservableCollection<APIResponses.OperationalDataResponse.OperationalDataMeasurement>();

                        // Iterate through each row of the DataTable
                        foreach (DataRow row in dataTable.Rows)
                        {
                            // Create an OperationalDataMeasurement object and map the DataRow to it
                            var measurement = new APIResponses.OperationalDataResponse.OperationalDataMeasurement()
                            {
                                LocalODMId = row["LocalODMId"] != DBNull.Value ? Convert.ToInt32(row["LocalODMId"]) : 0,
                                ODMId = row["ODMId"] != DBNull.Value ? Convert.ToInt32(row["ODMId"]) : 0,
                                OperationalDataId = row["OperationalDataId"] != DBNull.Value ? Convert.ToInt32(row["OperationalDataId"]) : 0,
                                ExtDiameter = row["ExtDiameter"]?.ToString(),
                                TNominal = row["TNominal"]?.ToString(),
                                TMinimum = row["TMinimum"]?.ToString(),                                
                                CreatedBy = row["CreatedBy"]?.ToString(),
                                ModifiedBy = row["ModifiedBy"]?.ToString(),
                                CreatedOn = row["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(row["CreatedOn"]) : DateTime.MinValue,
                                ModifiedOn = row["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(row["ModifiedOn"]) : DateTime.MinValue,
                                SyncId = row["SyncId"]?.ToString()
                            };

                            selectedRow.OperationalDataMeasurement.Add(measurement);
                        }

                        // Now pass the model to the form
                        OperationalDataForm datasheetForm = new OperationalDataForm(selectedRow);
                        datasheetForm.Checker = 0;
                        datasheetForm.DataContext = DataContext;
                        datasheetForm.ShowDialog();
                        DisplayList = FetchDataFromSQLiteForGrid();
                        MyDataGrid.ItemsSource = DisplayList;

                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }


        }

        /// <summary>
        /// Builds a new record from the selected one: a JSON deep copy, measurements reloaded from
        /// SQLite as new rows, a fresh SyncId, OperationalDataId 0 and an empty Material, then
        /// opens it in the form in add mode. Online, copying is refused while any row is 'NOT
        /// SYNCED'. The two branches differ in how the next SyncId is found and in that check.
        /// </summary>
        private void PipeItemCopyBtn_Click(object sender, RoutedEventArgs e)
        {
            bool IsUnsyedData = CheckForNotSyncedRecords();

            bool isInternet = InternetChecker.CheckForInternetConnection();
            if (isInternet)
            {
                if (IsUnsyedData)
                {
                    MyMessage.Show("Warning", "Please Sync data first", "OK");
                }
                else if (MyDataGrid.SelectedItem != null)
                {
                    VelteVel.APIResponses.OperationalDataResponse.OperationalData opData = MyDataGrid.SelectedItem as VelteVel.APIResponses.OperationalDataResponse.OperationalData;

                    string jsonString = JsonConvert.SerializeObject(opData);
                    var OPD = JsonConvert.DeserializeObject<VelteVel.APIResponses.OperationalDataResponse.OperationalData>(jsonString);



                    // Measurements are looked up with the same rule as the offline edit path: the
                    // server id when a measurement already has one or the record has none,
                    // otherwise LocalOperationalDataId.
                    string query = opData.OperationalDataMeasurement.Any(m => m.OperationalDataId != 0) || opData.OperationalDataId == 0
                    ? $"SELECT * FROM OperationalDataMeasurement WHERE OperationalDataId = {opData.OperationalDataId} AND (IsDeleted = 0 OR IsDeleted IS NULL)"
                    : $"SELECT * FROM OperationalDataMeasurement WHERE LocalOperationalDataId = {opData.LocalOperationalDataId} AND (IsDeleted = 0 OR IsDeleted IS NULL)";
                    DataTable dataTable = DataAccess.GetDataTable(query);
                    OPD.OperationalDataMeasurement = new ObservableCollection<APIResponses.OperationalDataResponse.OperationalDataMeasurement>();


                    foreach (DataRow row in dataTable.Rows)
                    {
                        // Each copied measurement gets ODMId 0 and OperationalDataId 0 so it is
                        // new to the server, takes the source record's LocalOperationalDataId, and
                        // keeps the source measurement's SyncId.
                        OPD.OperationalDataMeasurement.Add(new APIResponses.OperationalDataResponse.OperationalDataMeasurement
                        {
                            ODMId = 0,
                            OperationalDataId = 0,
                            LocalOperationalDataId = opData.LocalOperationalDataId,
                            ExtDiameter = row["ExtDiameter"].ToString(),
                            TNominal = row["TNominal"].ToString(),
                            TMinimum = row["TMinimum"].ToString(),                           
                            CreatedBy = row["CreatedBy"].ToString(),
                            ModifiedBy = row["ModifiedBy"].ToString(),
                            CreatedOn = Convert.ToDateTime(row["CreatedOn"]),
                            ModifiedOn = Convert.ToDateTime(row["ModifiedOn"]),
                            SyncId = row["SyncId"].ToString()


                        });
                    }



                    // Online the next SyncId comes from SQL over every stored record, soft-deleted
                    // ones included, on a connection this block opens and closes. Example: SyncIds
                    // "4", "9" and "abc" give MAX 9, since SQLite casts "abc" to 0, so the copy
                    // gets "10"; an empty table gives "1".
                    string MaxSyncId = "1";
                    using (SQLiteConnection conn = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                    {
                        conn.Open();
                        MaxSyncId = GetNextSyncIdFromOperationalData(conn);
                    }
                    OPD.SyncId = MaxSyncId;
                    OPD.OperationalDataId = 0;
                    // Material starts empty in the copy; the other record fields are carried over
                    // from the source.
                    OPD.Material = string.Empty;
                    OperationalDataForm opFrom = new OperationalDataForm(OPD);
                    opFrom.isEditing = false;
                    opFrom.isAdding = true;
                    opFrom.Checker = 1;
                    opFrom.DataContext = DataContext;
                    opFrom.ShowDialog();
                    DisplayList = FetchDataFromSQLiteForGrid();
                    MyDataGrid.ItemsSource = DisplayList;

                    lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from OperationalData Where SyncStatus='SYNCED'").ToString() + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from OperationalData").ToString();
                    syncLablColorChanged();
                }
            }
            else
            {
                // Offline there is no unsynced-data check before copying.
                if (MyDataGrid.SelectedItem != null)
                {
                    VelteVel.APIResponses.OperationalDataResponse.OperationalData row = MyDataGrid.SelectedItem as VelteVel.APIResponses.OperationalDataResponse.OperationalData;

                    string jsonString = JsonConvert.SerializeObject(row);
                    var opData = JsonConvert.DeserializeObject<VelteVel.APIResponses.OperationalDataResponse.OperationalData>(jsonString);

                    string query = row.OperationalDataMeasurement.Any(m => m.OperationalDataId != 0) || row.OperationalDataId == 0
                    ? $"SELECT * FROM OperationalDataMeasurement WHERE OperationalDataId = {row.OperationalDataId} AND (IsDeleted = 0 OR IsDeleted IS NULL)"
                    : $"SELECT * FROM OperationalDataMeasurement WHERE LocalOperationalDataId = {row.LocalOperationalDataId} AND (IsDeleted = 0 OR IsDeleted IS NULL)";
                    DataTable dataTable = DataAccess.GetDataTable(query);
                    opData.OperationalDataMeasurement = new ObservableCollection<APIResponses.OperationalDataResponse.OperationalDataMeasurement>();


                    foreach (DataRow datarow in dataTable.Rows)
                    {
                        opData.OperationalDataMeasurement.Add(new APIResponses.OperationalDataResponse.OperationalDataMeasurement
                        {
                            ODMId = 0,
                            OperationalDataId = 0,
                            LocalOperationalDataId = row.LocalOperationalDataId,
                            ExtDiameter = datarow["ExtDiameter"].ToString(),
                            TNominal = datarow["TNominal"].ToString(),
                            TMinimum = datarow["TMinimum"].ToString(),                            
                            CreatedBy = datarow["CreatedBy"].ToString(),
                            ModifiedBy = datarow["ModifiedBy"].ToString(),
                            CreatedOn = Convert.ToDateTime(datarow["CreatedOn"]),
                            ModifiedOn = Convert.ToDateTime(datarow["ModifiedOn"]),
                            SyncId = datarow["SyncId"].ToString()


                        });
                    }

                    // Offline the next SyncId comes from the visible DisplayList instead, skipping
                    // values that are not numbers. Example: "3", "8" and "x" give 8, so the copy
                    // gets "9". With no numeric SyncId in the list, Max throws
                    // InvalidOperationException.
                    long maxSyncId = DisplayList
                    .Where(item => long.TryParse(item.SyncId, out _))
                    .Max(item => long.Parse(item.SyncId));

                    string newSyncId = (maxSyncId + 1).ToString();



                    opData.SyncId = newSyncId;
                    opData.OperationalDataId = 0;
                    opData.Material = string.Empty;

                    // Same add-mode flags as the online branch: not editing, adding, Checker 1.
                    OperationalDataForm opFrom = new OperationalDataForm(opData);
                    opFrom.isEditing = false;
                    opFrom.isAdding = true;
                    opFrom.Checker = 1;
                    opFrom.DataContext = DataContext;
                    opFrom.ShowDialog();
                    DisplayList = FetchDataFromSQLiteForGrid();
                    MyDataGrid.ItemsSource = DisplayList;
                    lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from OperationalData Where SyncStatus='SYNCED'").ToString() + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from OperationalData").ToString();
                    syncLablColorChanged();
                }
            }
        }

        /// <summary>
        /// Returns MAX(CAST(SyncId AS INTEGER)) + 1 as a string, using the caller's already open
        /// connection. An empty table gives NULL and a failed query is logged; both leave the
        /// default "1". SQLite casts text that does not start with digits to 0, so such SyncIds do
        /// not raise the maximum.
        /// </summary>
        private string GetNextSyncIdFromOperationalData(SQLiteConnection connection)
        {
            string nextSyncId = "1";
            try
            {
                using (var command = new SQLiteCommand(
                    "SELECT MAX(CAST(SyncId AS INTEGER)) FROM OperationalData", connection))
                {
                    // System.Data.SQLite returns the aggregate as a 64-bit integer or DBNull, so
                    // the value is parsed as a long after the null checks.
                    var result = command.ExecuteScalar();
                    if (result != DBNull.Value && result != null && long.TryParse(result.ToString(), out long maxSyncId))
                    {
                        nextSyncId = (maxSyncId + 1).ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error getting next SyncId: " + ex.Message);
            }
            return nextSyncId;
        }
        /// <summary>
        /// Replaces the main window's content with a brand-new instance of this control, whose
        /// constructor reloads the grid, the labels and the static DisplayList. Every branch
        /// performs the same replacement, and nothing is replaced when the host window is not a
        /// MainMenu. There is no await, so the method completes synchronously.
        /// </summary>
        public async Task InventoryItemInspections()
        {
            try
            {
                // Created before the queries run, so its constructor reads the database even when
                // no MainMenu is found.
                OperationalData itemInventory = new OperationalData();
                string query = "Select * from OperationalData";
                int count = DataAccess.DataChecker(query);
                if (count == 1)
                {
                    DataTable dt = DataAccess.GetDataTable(query);
                    if (dt.Rows.Count > 0)
                    {
                        var mainMenu = Window.GetWindow(this) as MainMenu;
                        if (mainMenu != null)
                        {
                            mainMenu.contentControl.Content = itemInventory;
                        }
                    }
                    else
                    {
                        var mainMenu = Window.GetWindow(this) as MainMenu;
                        if (mainMenu != null)
                        {
                            mainMenu.contentControl.Content = itemInventory;
                        }
                    }
                }
                else
                {
                    var mainMenu = Window.GetWindow(this) as MainMenu;
                    if (mainMenu != null)
                    {
                        mainMenu.contentControl.Content = itemInventory;
                    }
                }
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception", ex.Message, "Error");
            }
        }


        /// <summary>
        /// async void, so callers cannot await it, and its own empty catch swallows exceptions.
        /// After the content swap it recolors and recounts the label of this instance.
        /// </summary>
        private async void RefreshInventoryData()
        {
            try
            {
                await InventoryItemInspections();
                syncLablColorChanged();
                lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from OperationalData Where SyncStatus ='SYNCED'").ToString() + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from OperationalData").ToString();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// A separate sync path that posts every 'NOT SYNCED' record as stored, soft-deleted ones
        /// and their server ids included, to the same SaveOperData endpoint. On success it writes
        /// the returned ids back and marks each posted record 'SYNCED'; measurement status is not
        /// changed. Failures go only to the console, except a non-success status, which shows a
        /// message.
        /// </summary>
        public async Task SendUnsyncedDataAsync()
        {
            try
            {
                HttpClient client = new HttpClient();
                string apiUrl = Properties.Settings.Default.IP + "/api/OperData/SaveOperData";

                string selectQuery = "SELECT * FROM OperationalData WHERE SyncStatus = 'NOT SYNCED'";
                DataTable unsyncedDataTable = ExecuteSelectQuery(selectQuery);

                if (unsyncedDataTable.Rows.Count > 0)
                {
                    List<VelteVel.APIResponses.OperationalDataResponse.OperationalData> unsyncedInspections = new List<VelteVel.APIResponses.OperationalDataResponse.OperationalData>();

                    foreach (DataRow row in unsyncedDataTable.Rows)
                    {
                        var inspection = new VelteVel.APIResponses.OperationalDataResponse.OperationalData()
                        {
                            OperationalDataId = row["OperationalDataId"] != DBNull.Value ? Convert.ToInt32(row["OperationalDataId"]) : 0,
                            Material = row["Material"]?.ToString(),
                            JointEfficiency = row["JointEfficiency"]?.ToString(),
                            Temperature = row["Temperature"]?.ToString(),
                            TotalOperLife = row["TotalOperLife"]?.ToString(),
                            TAdmissive = row["TAdmissive"]?.ToString(),
                            OperateTime = row["OperateTime"]?.ToString(),
                            PMTA = row["PMTA"]?.ToString(),
                            CreatedBy = row["CreatedBy"]?.ToString(),
                            ModifiedBy = row["ModifiedBy"]?.ToString(),                                                    
                            CreatedOn = row["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(row["CreatedOn"]) : DateTime.MinValue,
                            ModifiedOn = row["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(row["ModifiedOn"]) : DateTime.MinValue,                         
                            SyncId = row["SyncId"]?.ToString(),
                            OperationalDataMeasurement = new ObservableCollection<VelteVel.APIResponses.OperationalDataResponse.OperationalDataMeasurement>()
                        };

                        // Measurements are chosen only by the record's server OperationalDataId;
                        // for a record with no server id yet this is 0, so the lookup matches
                        // measurements whose OperationalDataId is 0.
                        string measurementQuery = "SELECT * FROM OperationalDataMeasurement WHERE OperationalDataId = @OperationalDataId";
                        List<SQLiteParameter> measurementParams = new List<SQLiteParameter>
                {
                    new SQLiteParameter("@OperationalDataId", inspection.OperationalDataId)
                };
                        DataTable measurementTable = DataAccess.ExecuteSelectQuery(measurementQuery, measurementParams);
                        foreach (DataRow mRow in measurementTable.Rows)
                        {
                            var measurement = new VelteVel.APIResponses.OperationalDataResponse.OperationalDataMeasurement()
                            {
                                LocalODMId = mRow["LocalODMId"] != DBNull.Value ? Convert.ToInt32(mRow["LocalODMId"]) : 0,
                                ODMId = mRow["ODMId"] != DBNull.Value ? Convert.ToInt32(mRow["ODMId"]) : 0,
                                OperationalDataId = mRow["OperationalDataId"] != DBNull.Value ? Convert.ToInt32(mRow["OperationalDataId"]) : 0,
                                ExtDiameter = mRow["ExtDiameter"]?.ToString(),
                                TNominal = mRow["TNominal"]?.ToString(),
                                TMinimum = mRow["TMinimum"]?.ToString(),                                
                                CreatedBy = mRow["CreatedBy"]?.ToString(),
                                ModifiedBy = mRow["ModifiedBy"]?.ToString(),
                                CreatedOn = mRow["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(mRow["CreatedOn"]) : DateTime.MinValue,
                                ModifiedOn = mRow["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(mRow["ModifiedOn"]) : DateTime.MinValue,
                                SyncId = mRow["SyncId"]?.ToString()
                            };
                            inspection.OperationalDataMeasurement.Add(measurement);
                        }

                        unsyncedInspections.Add(inspection);
                    }

                    var payload = new { OperData = unsyncedInspections };
                    string jsonPayload = JsonConvert.SerializeObject(payload);
                    StringContent content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();

                        var responseObject = JsonConvert.DeserializeObject<List<VelteVel.APIResponses.SyncResponse>>(responseContent);

                        if (responseObject != null && responseObject.Count > 0)
                        {
                            foreach (var syncResponse in responseObject)
                            {
                                // UpdateExItemIdInDatabase is async void and is not awaited; each
                                // call runs up to its first await and the loop moves on, and its
                                // errors surface only in its own message box.
                                UpdateExItemIdInDatabase(syncResponse.SyncId, syncResponse.EntityId); // Update the main record with the new ID
                            }

                            // Records are marked by the SyncIds that were posted, not by the
                            // entries in the reply.
                            foreach (var inspection in unsyncedInspections)
                            {
                                string updateQuery = "UPDATE OperationalData SET SyncStatus = 'SYNCED' WHERE SyncId = @SyncId";
                                List<SQLiteParameter> updateParams = new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@SyncId", inspection.SyncId)
                        };
                                DataAccess.ExecuteSQLParameterized(updateQuery, updateParams);
                            }
                        }
                    }
                    else
                    {
                        MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes the server id for one SyncId into three places: the record, its measurements
        /// matched by LocalOperationalDataId equal to that SyncId, and UTGInspections rows that
        /// refer to the record through OperationalDataSyncId. Example: syncid 15 and entityId 300
        /// set OperationalDataId 300 in all three where the local key is 15. Being async void, it
        /// cannot be awaited; errors show a message box.
        /// </summary>
        public async void UpdateExItemIdInDatabase(int syncid, int entityId)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE OperationalData SET OperationalDataId = @entityId WHERE SyncId = @syncid";
                    using (var command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }


                    string updatePicturesQuery = "UPDATE OperationalDataMeasurement SET OperationalDataId = @entityId WHERE LocalOperationalDataId = @syncid";
                    using (var command = new SQLiteCommand(updatePicturesQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }

                    string updateODIDQuery = "UPDATE UTGInspections SET OperationalDataId = @entityId WHERE OperationalDataSyncId = @syncid";
                    using (var command = new SQLiteCommand(updateODIDQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error updating ExItemInspectionId in database: " + ex.Message);
            }
        }


        /// <summary>
        /// Static helper that fills a DataTable on its own connection; unlike the DataAccess calls
        /// it has no error handling, so failures reach the caller.
        /// </summary>
        public static DataTable ExecuteSelectQuery(string query)
        {
            DataTable dataTable = new DataTable();
            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    connection.Open();
                    using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(command))
                    {
                        adapter.Fill(dataTable);
                    }
                }
            }
            return dataTable;
        }

        /// <summary>
        /// True when the list built by a new UTGInspectionItems has an inspection with that
        /// OperationalDataId. A record with id 0 therefore counts as in use whenever any listed
        /// inspection has OperationalDataId 0.
        /// </summary>
        private bool IsODInComboBoxes(int wellId)
        {
            UTGInspectionItems utgItems = new UTGInspectionItems();

            return utgItems.UTG_Item_InspectionsList.Any(item => item.OperationalDataId == wellId);
        }

        /// <summary>
        /// Last trimmed search text, compared with the new text to spot deletions.
        /// </summary>
        private string _previousSearchText = "";
        private int Number = 0;

        /// <summary>
        /// Filters DisplayList on each change with a case-insensitive literal substring match over
        /// six fields; TotalOperLife is not searched. Regex.Escape makes symbols literal, so "1.5"
        /// matches "1.5" but not "105". Each filter starts from the full DisplayList, so deleting
        /// characters widens the result. The grid then shows a plain List, which does not follow
        /// later changes to DisplayList.
        /// </summary>
        private void txtSerachBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            string searchText = txtSerachBox.Text.Trim();
            if (string.IsNullOrWhiteSpace(searchText))
            {
                MyDataGrid.ItemsSource = DisplayList;
            }
            else
            {
                // If the current search text is shorter than the previous text, it means the user deleted some text, 
                // so we need to repopulate the list with the original data before filtering
                if (searchText.Length < _previousSearchText.Length)
                {
                    MyDataGrid.ItemsSource = null;
                }

                string escapedSearchText = Regex.Escape(searchText);

                var result = DisplayList.Where(item =>
                    Regex.IsMatch(item.Material ?? "", escapedSearchText, RegexOptions.IgnoreCase) ||
                    Regex.IsMatch(item.JointEfficiency ?? "", escapedSearchText, RegexOptions.IgnoreCase) ||
                    Regex.IsMatch(item.Temperature ?? "", escapedSearchText, RegexOptions.IgnoreCase) ||
                    Regex.IsMatch(item.TAdmissive ?? "", escapedSearchText, RegexOptions.IgnoreCase) ||
                    Regex.IsMatch(item.OperateTime ?? "", escapedSearchText, RegexOptions.IgnoreCase) ||
                    Regex.IsMatch(item.PMTA ?? "", escapedSearchText, RegexOptions.IgnoreCase)).ToList();

                MyDataGrid.ItemsSource = result;

            }

            _previousSearchText = searchText;
        }

        /// <summary>
        /// Reads every record, soft-deleted ones included, without measurements. Convert.ToInt32
        /// and Convert.ToDateTime throw on a NULL id or date, so one such row makes the whole call
        /// fail.
        /// </summary>
        public ObservableCollection<VelteVel.APIResponses.OperationalDataResponse.OperationalData> GetAllOperationalData()
        {
            string query = "SELECT * FROM OperationalData";
            DataTable dataTable = DataAccess.GetDataTable(query);
            ObservableCollection<VelteVel.APIResponses.OperationalDataResponse.OperationalData> operationalDataList = new ObservableCollection<VelteVel.APIResponses.OperationalDataResponse.OperationalData>();
            foreach (DataRow row in dataTable.Rows)
            {
                operationalDataList.Add(new VelteVel.APIResponses.OperationalDataResponse.OperationalData
                {
                    OperationalDataId = Convert.ToInt32(row["OperationalDataId"]),
                    Material = row["Material"].ToString(),
                    JointEfficiency = row["JointEfficiency"].ToString(),
                    Temperature = row["Temperature"].ToString(),
                    TotalOperLife = row["TotalOperLife"].ToString(),
                    TAdmissive = row["TAdmissive"].ToString(),
                    OperateTime = row["OperateTime"].ToString(),
                    PMTA = row["PMTA"].ToString(),
                    CreatedBy = row["CreatedBy"].ToString(),
                    ModifiedBy = row["ModifiedBy"].ToString(),
                    CreatedOn = Convert.ToDateTime(row["CreatedOn"]),
                    ModifiedOn = Convert.ToDateTime(row["ModifiedOn"]),
                    SyncId = row["SyncId"].ToString()
                });
            }
            return operationalDataList;
        }

        /// <summary>
        /// Deletes the selected records after confirmation. If any selected record is tied to an
        /// inspection, the whole request is refused and nothing is deleted. Online, server-known
        /// records are deleted on the server and then hard-deleted locally only when the server
        /// agreed, and local-only records are hard-deleted at once; offline, server-known records
        /// are soft-deleted for the next sync and local-only ones hard-deleted.
        /// </summary>
        private async void PipeItemDeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (MyDataGrid.SelectedItem == null)
            {
                MessageBox.Show("Please select a record to delete.", "Information",
                              MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // SelectedItems is used, so a multi-row selection is handled together; the null check
            // above looks only at SelectedItem.
            List<VelteVel.APIResponses.OperationalDataResponse.OperationalData> selectedItems =  MyDataGrid.SelectedItems.Cast<VelteVel.APIResponses.OperationalDataResponse.OperationalData>().ToList();

            var result = MessageBox.Show("Are you sure you want to delete selected records?", "Confirmation",
                MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result != MessageBoxResult.Yes) return;

            try
            {
                // Check for items in comboboxes
                List<VelteVel.APIResponses.OperationalDataResponse.OperationalData> itemsInUse =  selectedItems.Where(item => IsODInComboBoxes(item.OperationalDataId)).ToList();

                List<VelteVel.APIResponses.OperationalDataResponse.OperationalData> itemsAllowedToDelete =  selectedItems.Except(itemsInUse).ToList();

                // The in-use check runs before any delete, so a selection that mixes free and
                // linked records deletes nothing.
                if (itemsInUse.Any())
                {
                    string message = $"This OD is associated with inspections and cannot be deleted";
                    MyMessage.Show("Warning", message, "");
                    return;
                }


                // Process deletions
                // Items with IDs > 0 (already synced)
                List<VelteVel.APIResponses.OperationalDataResponse.OperationalData> itemsToSoftDelete =
                    itemsAllowedToDelete.Where(i => i.OperationalDataId > 0).ToList();

                // Items with ID = 0 (not synced) - hard delete from local DB
                List<VelteVel.APIResponses.OperationalDataResponse.OperationalData> itemsToHardDelete =
                    itemsAllowedToDelete.Where(i => i.OperationalDataId == 0 && GetSyncStatusFromDatabase(i.SyncId) == "NOT SYNCED").ToList();

                // For items with IDs > 0, check internet and server
                if (InternetChecker.CheckForInternetConnection())
                {
                    // Items are handled one at a time, so a throw part way leaves the earlier
                    // items deleted and skips the rest; the catch then reloads the grid.
                    foreach (var item in itemsAllowedToDelete)
                    {
                        if (item.OperationalDataId > 0)
                        {
                            // Each successful server delete shows its own success message; a
                            // refusal leaves the local row in place without any message.
                            bool success = await DeleteRecordFromServer(new List<int> { item.OperationalDataId });
                            if (success)
                                await HardDeleteFromDatabase(new List<VelteVel.APIResponses.OperationalDataResponse.OperationalData> { item });
                        }
                        else
                        {
                            // Hard delete local NOT SYNCED item
                            await HardDeleteFromDatabase(new List<VelteVel.APIResponses.OperationalDataResponse.OperationalData> { item });
                        }
                    }
                }
                else
                {
                    // Offline mode
                    foreach (var item in itemsAllowedToDelete)
                    {
                        if (item.OperationalDataId > 0)
                        {
                            // SOFT DELETE: Synced items - mark as deleted
                            await SoftDeleteInDatabase(new List<VelteVel.APIResponses.OperationalDataResponse.OperationalData> { item });
                        }
                        else
                        {
                            // HARD DELETE: Not synced items - permanent delete
                            await HardDeleteFromDatabase(new List<VelteVel.APIResponses.OperationalDataResponse.OperationalData> { item });
                        }
                    }
                    MyMessage.Show("Info", "Records processed locally. Sync with server when online.", "Offline Mode");
                }

                // Remove from UI
                foreach (var item in itemsAllowedToDelete)
                    DisplayList.Remove(item);
                  // Reloading after the removal makes the grid show what SQLite now holds,
                  // including rows the server refused to delete.
                  DisplayList = FetchDataFromSQLiteForGrid();
                    MyDataGrid.ItemsSource = DisplayList;

                lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from OperationalData Where SyncStatus='SYNCED'") + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from OperationalData");
                syncLablColorChanged();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error deleting records: {ex.Message}", "Error",
                              MessageBoxButton.OK, MessageBoxImage.Error);
               
                DisplayList = FetchDataFromSQLiteForGrid();
                    MyDataGrid.ItemsSource = DisplayList;
            }
        }
        /// <summary>
        /// SyncStatus text for a SyncId, or an empty string when the row is missing, the value is
        /// NULL or the query fails.
        /// </summary>
        private string GetSyncStatusFromDatabase(string syncId)
        {
            try
            {
                string query = "SELECT SyncStatus FROM OperationalData WHERE SyncId = @SyncId";
                List<SQLiteParameter> parameters = new List<SQLiteParameter>
        {
            new SQLiteParameter("@SyncId", syncId)
        };

                DataTable dataTable = DataAccess.GetDataTableParameterized(query, parameters);

                if (dataTable.Rows.Count > 0)
                    return dataTable.Rows[0]["SyncStatus"]?.ToString() ?? "";
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error getting SyncStatus: " + ex.Message);
            }
            return "";
        }


        /// <summary>
        /// Deletes each record's measurements before the record, all in one transaction that
        /// commits after the last item; an exception before Commit disposes the transaction
        /// uncommitted, so the whole batch is rolled back. Measurements are matched by local or
        /// server id, the record by SyncId.
        /// </summary>
        private async Task HardDeleteFromDatabase(List<VelteVel.APIResponses.OperationalDataResponse.OperationalData> itemsToDelete)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    using (var transaction = connection.BeginTransaction())
                    {
                        foreach (var item in itemsToDelete)
                        {
                            // First delete the measurements
                            string deleteMeasurementsQuery = @"
                        DELETE FROM OperationalDataMeasurement 
                        WHERE LocalOperationalDataId = @LocalOperationalDataId 
                           OR OperationalDataId = @OperationalDataId";

                            using (var command = new SQLiteCommand(deleteMeasurementsQuery, connection, transaction))
                            {
                                command.Parameters.AddWithValue("@LocalOperationalDataId", item.LocalOperationalDataId);
                                command.Parameters.AddWithValue("@OperationalDataId", item.OperationalDataId);
                                await command.ExecuteNonQueryAsync();
                            }

                            // Then delete the main record
                            string deleteQuery = "DELETE FROM OperationalData WHERE SyncId = @SyncId";
                            using (var command = new SQLiteCommand(deleteQuery, connection, transaction))
                            {
                                command.Parameters.AddWithValue("@SyncId", item.SyncId);
                                await command.ExecuteNonQueryAsync();
                            }
                        }

                        transaction.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error hard deleting records from database: " + ex.Message);
            }
        }


        /// <summary>
        /// Deletes record rows only, by server id when it is non-zero, otherwise by SyncId; rows
        /// with neither are skipped and measurements are left as they are. One transaction covers
        /// the batch.
        /// </summary>
        private async Task DeleteRecordFromDatabase(List<VelteVel.APIResponses.OperationalDataResponse.OperationalData> selectedWells)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    using (var transaction = connection.BeginTransaction())
                    {
                        foreach (var well in selectedWells)
                        {
                            string deleteQuery = string.Empty;

                            if (well.OperationalDataId != 0)
                            {
                                deleteQuery = "DELETE FROM OperationalData WHERE OperationalDataId = @OperationalDataId";
                                using (var command = new SQLiteCommand(deleteQuery, connection, transaction))
                                {
                                    command.Parameters.AddWithValue("@OperationalDataId", well.OperationalDataId);
                                    await command.ExecuteNonQueryAsync();
                                }
                            }
                            else if (!string.IsNullOrEmpty(well.SyncId))
                            {
                                deleteQuery = "DELETE FROM OperationalData WHERE SyncId = @SyncId";
                                using (var command = new SQLiteCommand(deleteQuery, connection, transaction))
                                {
                                    command.Parameters.AddWithValue("@SyncId", well.SyncId);
                                    await command.ExecuteNonQueryAsync();
                                }
                            }
                        }

                        transaction.Commit();
                        
                        
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error deleting records from database: " + ex.Message);
            }
        }

        /// <summary>
        /// Flags each record and its measurements IsDeleted 1 and 'NOT SYNCED', which is what
        /// GetSoftDeletedItemsFromDatabase looks for at the next sync. The record is matched by
        /// server id or SyncId. ModifiedOn is stored as DateTime.Now.ToString() text in the current
        /// culture's format, whereas UpdateSyncStatusForSyncedItems passes a DateTime.
        /// </summary>
        private async Task SoftDeleteInDatabase(List<VelteVel.APIResponses.OperationalDataResponse.OperationalData> itemsToSoftDelete)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    foreach (var item in itemsToSoftDelete)
                    {
                        // Soft delete the main record
                        string updateQuery = @"UPDATE OperationalData 
                             SET IsDeleted = 1, 
                                 ModifiedOn = @ModifiedOn,
                                 ModifiedBy = @ModifiedBy,
                                 SyncStatus = 'NOT SYNCED'
                             WHERE (OperationalDataId = @OperationalDataId OR SyncId = @SyncId)";

                        using (var command = new SQLiteCommand(updateQuery, connection))
                        {
                            command.Parameters.AddWithValue("@OperationalDataId", item.OperationalDataId);
                            command.Parameters.AddWithValue("@SyncId", item.SyncId);
                            command.Parameters.AddWithValue("@ModifiedOn", DateTime.Now.ToString());
                            command.Parameters.AddWithValue("@ModifiedBy", LoginModel.ID);
                            await command.ExecuteNonQueryAsync();
                        }

                        // Soft delete associated measurements
                        string updateMeasurementsQuery = @"UPDATE OperationalDataMeasurement 
                                          SET IsDeleted = 1,
                                              ModifiedOn = @ModifiedOn,
                                              ModifiedBy = @ModifiedBy,
                                              SyncStatus = 'NOT SYNCED'
                                          WHERE (OperationalDataId = @OperationalDataId OR LocalOperationalDataId = @LocalOperationalDataId)";

                        using (var command = new SQLiteCommand(updateMeasurementsQuery, connection))
                        {
                            command.Parameters.AddWithValue("@OperationalDataId", item.OperationalDataId);
                            command.Parameters.AddWithValue("@LocalOperationalDataId", item.LocalOperationalDataId);
                            command.Parameters.AddWithValue("@ModifiedOn", DateTime.Now.ToString());
                            command.Parameters.AddWithValue("@ModifiedBy", LoginModel.ID);
                            await command.ExecuteNonQueryAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error soft deleting records in database: " + ex.Message);
            }
        }

        /// <summary>
        /// Recolors and recounts the sync label, the same refresh the handlers perform inline.
        /// </summary>
        private void GetAll()
        {
            syncLablColorChanged();
            lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from OperationalData Where SyncStatus='SYNCED'").ToString() + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from OperationalData").ToString();
        }
    }
}
