/*
 * Edits one OperationalData record and its measurement rows in a WPF window, storing them in a
 * local SQLite database and posting them to a server API. The constructor copies selectedRow into
 * the text boxes and the OperationalDataMeasurement collection, and Save copies both back before
 * any write. btnSave_Click picks a path from Checker. SavetoServer then runs SaveLocally and, when
 * a connection is found, SendJsonDataAsync, and closes the window. SaveLocally chooses between
 * insert and update from OperationalDataId and Checker, taking each new SyncId as one above the
 * numeric maximum in its table.
 */
using Microsoft.Win32;
using static VelteVel.APIResponses.OperationalDataResponse;
using VelteVel.Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Runtime.Remoting.Contexts;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static System.Collections.Specialized.BitVector32;

namespace VelteVel.Forms
{
/// <summary>
/// Interaction logic for OperationalDataForm.xaml
/// </summary>
public partial class OperationalDataForm : Window
{
    /// <summary>
    /// The record the form edits, shared by every method: FetchData reads it, Save writes the
    /// controls into it, and SaveLocally and SendJsonDataAsync persist it. The constructor also
    /// makes it the window's DataContext.
    /// </summary>
    public OperationalData selectedRow;
    public bool isEditing = false;
    public bool isAdding = false;
    #region Data Properties
    public DataTable Well { get; set; }
    public DataTable PipeDetails { get; set; }
    /// <summary>
    /// Inspectors and ItemTypes are filled in the constructor through RetrieveValuesForCombo, so
    /// either may be null.
    /// </summary>
    public DataTable Inspectors { get; set; }
    public DataTable ItemTypes { get; set; }
    public DataTable PipeRanges { get; set; }
    /// <summary>
    /// Read by GetInspectorNameFromId to build its query. No method here assigns it.
    /// </summary>
    public int InspectorId { get; set; }

    public string InspectorName { get; set; }

    /// <summary>
    /// Rows shown in the measurement grid. FetchData fills it, and AddRowButton_Click and the
    /// delete handler change it. Save rebuilds selectedRow's list from the grid's Items, not from
    /// this collection.
    /// </summary>
    public ObservableCollection<OperationalDataMeasurement> OperationalDataMeasurement { get; set; }

    #endregion
    /// <summary>
    /// Chooses the save path in btnSave_Click: 0 saves without validation, 1 validates and stores
    /// the record as a new row, and any other value only shows an error. It is public and no method
    /// here assigns it, so it stays 0 unless set from outside the class.
    /// </summary>
    public int Checker = 0;
    /// <summary>
    /// Progress counters for the loading overlay. ShowLoading resets them and UpdateLoadingStep
    /// advances completedSteps.
    /// </summary>
    private int totalSteps = 0;
    private int completedSteps = 0;
    private string value = null;
    /// <summary>
    /// Loads two lookup tables and copies the record into the controls. Both lookups go through
    /// RetrieveValuesForCombo, so a query that returns no rows or fails leaves that table null.
    /// </summary>
    public OperationalDataForm(OperationalData MyselectedRow)
    {
        InitializeComponent();
        selectedRow = MyselectedRow;

        // Initialize ObservableCollection
        OperationalDataMeasurement = new ObservableCollection<OperationalDataMeasurement>();

        // Setup Comboboxes
        Inspectors = RetrieveValuesForCombo("Select * from Inspector");
        ItemTypes = RetrieveValuesForCombo("Select * from ItemType");

        // FetchData calls Clear on OperationalDataMeasurement, so the collection must be created
        // first. Without it, the call throws inside FetchData's empty catch and the grid stays
        // empty.
        FetchData();
        this.DataContext = selectedRow;
    }
    /// <summary>
    /// Appends a blank measurement and opens its second column for editing. Columns[1] requires the
    /// grid to have at least two columns, or the indexer throws. BeginEdit acts on the CurrentCell
    /// set just before it.
    /// </summary>
    private void AddRowButton_Click(object sender, RoutedEventArgs e)
    {
        // Adding a new row into the collection
        var newItem = new OperationalDataMeasurement();
        OperationalDataMeasurement.Add(newItem);

        // Scroll to the new row and set focus to the first column
        dgMeasurements.ScrollIntoView(newItem);

        // Set focus to the new cell and enter edit mode
        // Assuming the first editable column is the one to focus
        dgMeasurements.SelectedItem = newItem;
        dgMeasurements.CurrentCell = new DataGridCellInfo(newItem, dgMeasurements.Columns[1]);  // Column 1

        // Enter edit mode
        dgMeasurements.BeginEdit();
    }

    private void CancelBtn_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
    #region Loading
    /// <summary>
    /// Shows the overlay and resets the counters. SavetoServer calls it with one step.
    /// </summary>
    public void ShowLoading(int steps)
    {
        totalSteps = steps;
        completedSteps = 0;
        loadingGrid.Visibility = Visibility.Visible;
    }

    public void UpdateLoadingStep()
    {
        completedSteps++;
        // Percent done, truncated to an integer: with totalSteps 3 and 2 steps done, 2/3*100 is
        // 66.67 and the cast gives 66. The double cast keeps this from being integer division,
        // which would give 0.
        int progress = (int)((double)completedSteps / totalSteps * 100);
    }

    public void HideLoading()
    {
        loadingGrid.Visibility = Visibility.Collapsed;
    }
    #endregion

    /// <summary>
    /// Runs on Save. Checker 0 copies the form into selectedRow and saves at once. Checker 1 first
    /// checks the three required fields and the duplicate rules, then resets selectedRow so it is
    /// stored as a new row. SavetoServer catches its own exceptions, so this catch covers only the
    /// validation, Save and the SyncId lookup.
    /// </summary>
    private void btnSave_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // Adding
            if (Checker == 0)
            {
                Save();
                SavetoServer();
            }

            // Editing
            else if (Checker == 1)
            {
                // Validation checks
                if (string.IsNullOrEmpty(txtMaterial.Text))
                {
                    MyMessage.Show("Fill", "Please Enter the Material", "Error", 1);
                    return;
                }
                if (string.IsNullOrEmpty(txtJointEfficiency.Text))
                {
                    MyMessage.Show("Fill", "Please Enter the Joint Efficiency", "Error", 1);
                    return;
                }
                if (string.IsNullOrEmpty(txtTemperature.Text))
                {
                    MyMessage.Show("Fill", "Please Enter the Temparature", "Error", 1);
                    return;
                }
                // The material is trimmed for this check but not for the next one or for storage,
                // so typing " Steel " checks for "Steel" here. Any existing row with that material
                // stops the save before the seven-field match is tried.
                if (MaterialExists(txtMaterial.Text.Trim()))
                {
                    MyMessage.Show("Duplicate", "This material already exists!", "Warning", 1);
                    return;
                }
                // Matches all seven columns exactly, using the untrimmed text box values. The last
                // four fields are not required above and may be empty.
                if (OperationalDataExists(txtMaterial.Text, txtJointEfficiency.Text, txtTemperature.Text, txtTotalOperLife.Text, txtTAdmissive.Text, txtOperateTime.Text, txtPMTA.Text))
                {
                    MyMessage.Show("Duplicate", "Operational data already exists!", "Warning", 1);
                    return;
                }
                // Save must run before the reset below: it copies the text boxes and grid into
                // selectedRow, and SaveLocally and SendJsonDataAsync read only selectedRow.
                Save();
                string syncId = null;
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    connection.Open();
                    // SaveLocally runs the same MAX query again for its INSERT. Nothing in this
                    // flow writes to OperationalData in between, so both give the same value and
                    // the SyncId sent to the server matches the stored row.
                    syncId = GetNextSyncIdFromOD(connection); // Generate the SyncId
                }
                selectedRow.SyncId = syncId;
                // OperationalDataId 0 sends SaveLocally into its insert branch, where Checker 1
                // selects the INSERT. The new local id is not written back, so the server receives
                // OperationalDataId 0.
                selectedRow.OperationalDataId = 0;
                // Both user fields and both timestamps are set afresh because the row is stored as
                // a new one.
                selectedRow.CreatedBy = LoginModel.ID;
                selectedRow.ModifiedBy = LoginModel.ID;
                selectedRow.CreatedOn = DateTime.Now;
                selectedRow.ModifiedOn = DateTime.Now;
                SavetoServer();
            }
            else
            {
                // Reached for any Checker value other than 0 and 1.
                MyMessage.Show("Validation Error", "Resolve Errors Please", "Error", 1);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message);
        }
    }
    /// <summary>
    /// Returns the largest OperationalDataId, or 0 when the table is empty: MAX over no rows
    /// returns NULL, which arrives here as DBNull. SaveLocally adds 1, so the first record gets id
    /// 1 and a largest id of 41 gives 42.
    /// </summary>
    private int GetMaxOperationalDataId()
    {
        int maxId = 0;
        string query = "SELECT MAX(OperationalDataId) FROM OperationalData;";

        using (SQLiteConnection conn = new SQLiteConnection(DataAccess.Connection.ConnectionString))
        {
            conn.Open();
            using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
            {
                object result = cmd.ExecuteScalar();
                if (result != null && result != DBNull.Value)
                {
                    maxId = Convert.ToInt32(result);
                }
            }
        }
        return maxId;
    }

    /// <summary>
    /// True when a row matches all seven values exactly. All values are bound as strings.
    /// System.Data.SQLite returns COUNT(*) as a 64-bit integer, which the long cast expects.
    /// </summary>
    private bool OperationalDataExists(string material, string jointEfficiency, string temperature, string totalOperLife, string tAdmissive, string operateTime, string pmta)
    {
        using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
        {
            connection.Open();

            // Updated query to check all relevant fields
            string query = @"SELECT COUNT(*) FROM OperationalData 
                         WHERE Material = @Material 
                         AND JointEfficiency = @JointEfficiency 
                         AND Temperature = @Temperature 
                         AND TotalOperLife = @TotalOperLife 
                         AND TAdmissive = @TAdmissive
                         AND OperateTime = @OperateTime
                         AND PMTA = @PMTA";

            using (var command = new SQLiteCommand(query, connection))
            {
                command.Parameters.AddWithValue("@Material", material);
                command.Parameters.AddWithValue("@JointEfficiency", jointEfficiency);
                command.Parameters.AddWithValue("@Temperature", temperature);
                command.Parameters.AddWithValue("@TotalOperLife", totalOperLife);
                command.Parameters.AddWithValue("@TAdmissive", tAdmissive);
                command.Parameters.AddWithValue("@OperateTime", operateTime);
                command.Parameters.AddWithValue("@PMTA", pmta);

                long count = (long)command.ExecuteScalar();
                return count > 0; // If count > 0, a duplicate entry exists
            }
        }
    }

    /// <summary>
    /// True when any row has this exact material. Convert.ToInt32 accepts the 64-bit count that
    /// COUNT(1) returns.
    /// </summary>
    private bool MaterialExists(string materialName)
    {
        using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
        {
            connection.Open();

            string query = "SELECT COUNT(1) FROM OperationalData WHERE Material = @Material";

            using (var command = new SQLiteCommand(query, connection))
            {
                command.Parameters.AddWithValue("@Material", materialName);

                object result = command.ExecuteScalar();
                return Convert.ToInt32(result) > 0;
            }
        }
    }

    /// <summary>
    /// Returns the next OperationalData SyncId as text. SyncId is cast to INTEGER before MAX, so
    /// the order is numeric: for SyncIds "3" and "10" the text maximum would be "3", but the
    /// numeric one is 10 and the result is "11". An empty table gives NULL and the default "1", and
    /// a query error is written to the console and also yields "1". The caller owns the connection
    /// and must open it.
    /// </summary>
    private string GetNextSyncIdFromOD(SQLiteConnection connection)
    {
        string newSyncId = "1"; // Default value if table is empty

        try
        {
            string query = "SELECT MAX(CAST(SyncId AS INTEGER)) FROM OperationalData";
            using (var command = new SQLiteCommand(query, connection))
            {
                var result = command.ExecuteScalar();
                if (result != DBNull.Value && result != null && long.TryParse(result.ToString(), out long maxSyncId))
                {
                    newSyncId = (maxSyncId + 1).ToString(); // Increment the max value
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("Error getting next SyncId: " + ex.Message);
        }

        return newSyncId;
    }

    /// <summary>
    /// Copies the record's seven text fields into the text boxes and its measurement objects into
    /// the grid collection. Any exception, such as one from a null selectedRow, is swallowed, and
    /// the controls keep whatever was filled before it.
    /// </summary>
    public void FetchData()
    {
        try
        {
            txtMaterial.Text = selectedRow.Material;
            txtJointEfficiency.Text = selectedRow.JointEfficiency;
            txtTemperature.Text = selectedRow.Temperature;
            txtTotalOperLife.Text = selectedRow.TotalOperLife;
            txtTAdmissive.Text = selectedRow.TAdmissive;
            txtOperateTime.Text = selectedRow.OperateTime;
            txtPMTA.Text = selectedRow.PMTA;
            // Clear and repopulate the ObservableCollection
            OperationalDataMeasurement.Clear();
            // A record with no measurement list leaves the grid empty instead of failing.
            if (selectedRow.OperationalDataMeasurement != null)
            {
                foreach (var measurement in selectedRow.OperationalDataMeasurement)
                {
                    OperationalDataMeasurement.Add(measurement);
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Posts selectedRow to the server as a newly built object whose user fields come from
    /// LoginModel.ID and whose timestamps are set to now, whatever the record held. A new
    /// HttpClient is created on each call. On success it awaits
    /// ItemInspectionService.GetOperationalDataApi and then shows the message.
    /// </summary>
    public async Task SendJsonDataAsync()
    {
        try
        {
            HttpClient client = new HttpClient();
            // The IP setting forms the start of the URL, and the API path is appended after a
            // slash.
            string apiUrl = $"{Properties.Settings.Default.IP}/api/OperData/SaveOperData";

            var operationalData = new OperationalData
            {
                OperationalDataId = selectedRow.OperationalDataId,
                Material = selectedRow.Material,
                JointEfficiency = selectedRow.JointEfficiency,
                Temperature = selectedRow.Temperature,
                TotalOperLife = selectedRow.TotalOperLife,
                OperateTime = selectedRow.OperateTime,
                TAdmissive = selectedRow.TAdmissive,
                PMTA = selectedRow.PMTA,
                CreatedBy = LoginModel.ID,
                ModifiedBy = LoginModel.ID,
                CreatedOn = DateTime.Now,
                ModifiedOn = DateTime.Now,
                SyncId = selectedRow.SyncId,
                OperationalDataMeasurement = new ObservableCollection<OperationalDataMeasurement>()
            };

            // Each measurement is rebuilt with blank sizes sent as "0": an ExtDiameter of "" or "
            // " goes out as "0", while "12.5" is sent unchanged. Ids and SyncId pass through as
            // held by the grid item. The loop throws if selectedRow has no measurement list, but
            // Save always sets one before this runs.
            foreach (var measurement in selectedRow.OperationalDataMeasurement)
            {
                operationalData.OperationalDataMeasurement.Add(new OperationalDataMeasurement
                {
                    ODMId = measurement.ODMId,
                    OperationalDataId = measurement.OperationalDataId,
                    ExtDiameter = string.IsNullOrWhiteSpace(measurement.ExtDiameter) ? "0" : measurement.ExtDiameter,
                    TNominal = string.IsNullOrWhiteSpace(measurement.TNominal) ? "0" : measurement.TNominal,
                    TMinimum = string.IsNullOrWhiteSpace(measurement.TMinimum) ? "0" : measurement.TMinimum,
                    CreatedBy = LoginModel.ID,
                    ModifiedBy = LoginModel.ID,
                    CreatedOn = DateTime.Now,
                    ModifiedOn = DateTime.Now,
                    SyncId = measurement.SyncId
                });
            }

            // The server receives one record wrapped in a list, e.g. {"OperDataList":[{...}]}.
            var payload = new
            {
                OperDataList = new ObservableCollection<OperationalData> { operationalData }
            };
            string jsonPayload = JsonConvert.SerializeObject(payload);
            var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

            // A status code outside 2xx does not throw here. It takes the else branch instead.
            HttpResponseMessage response = await client.PostAsync(apiUrl, content);
            if (response.IsSuccessStatusCode)
            {
                // GetOperationalDataApi runs only on success and is awaited, so the message
                // appears after it finishes.
                await ItemInspectionService.GetOperationalDataApi();
                MyMessage.Show("Sent", "Data Sent to Server", "Done", 1);
            }
            else
            {
                // StatusCode prints as its enum name, so a 404 reads like "NotFound - Not Found".
                MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error", 1);
            }
        }
        catch (Exception ex)
        {
            // Exceptions are shown here; the caller cannot tell a failed send from a sent one, and
            // the record stays saved locally.
            Console.WriteLine("Exception: " + ex.Message);
            MyMessage.Show("Exception Error", ex.Message, "Error", 1);
        }
    }

    /// <summary>
    /// Writes selectedRow and its measurements to the local database, all with status NOT SYNCED
    /// and IsUpdated 1. With id 0 and Checker 1, it inserts a new record and all its measurements.
    /// With id 0 and Checker 0, it updates the record found by SyncId and writes only measurements
    /// whose OperationalDataId is 0. A non-zero id updates the record by OperationalDataId and
    /// writes every measurement. Exceptions are shown here, so SavetoServer goes on to send and
    /// close even after a failed write.
    /// </summary>
    public void SaveLocally()
    {
        try
        {
            // Adding
            if (selectedRow.OperationalDataId == 0)
            {
                string syncIdMeasurement = "1";
                string syncId = "1";
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    connection.Open();
                    // Both SyncIds are read once, before any insert. In these branches the
                    // measurement SyncId is then counted up per inserted row, since the table
                    // maximum is not read again.
                    syncIdMeasurement = GetNextSyncIdFromOperationalDataMeasurement(connection); // Generate the SyncId
                    syncId = GetNextSyncIdFromOperationalData(connection);
                }
                if (Checker == 1)
                {
                    string insertQuery = @"INSERT INTO OperationalData 
                                                 (Material,OperationalDataId, JointEfficiency, Temperature, TotalOperLife, TAdmissive, OperateTime, PMTA, 
                                                  CreatedOn, ModifiedOn, CreatedBy, ModifiedBy, SyncId, SyncStatus, IsUpdated, IsDeleted) 
                                                 VALUES 
                                                 (@Material,@OperationalDataId, @JointEfficiency, @Temperature, @TotalOperLife, @TAdmissive, @OperateTime, @PMTA, 
                                                  @CreatedOn, @ModifiedOn, @CreatedBy, @ModifiedBy, @SyncId, @SyncStatus, @IsUpdated, @IsDeleted);";
                    // The new local OperationalDataId is one above the current maximum. It is
                    // written to the row and used to look up LocalOperationalDataId, but
                    // selectedRow keeps 0.
                    int newOperationalDataId = GetMaxOperationalDataId() + 1;
                    // @IsDeleted uses the SQLiteParameter overload that takes a DbType, so it
                    // carries a type and no value. GetAllMeasurements counts a NULL IsDeleted as
                    // not deleted.
                    var parameters = new List<SQLiteParameter>
                    {
                        new SQLiteParameter("@Material",selectedRow.Material),
                        new SQLiteParameter("@OperationalDataId",newOperationalDataId),
                        new SQLiteParameter("@JointEfficiency", selectedRow.JointEfficiency),
                        new SQLiteParameter("@Temperature", selectedRow.Temperature),
                        new SQLiteParameter("@TotalOperLife", selectedRow.TotalOperLife),
                        new SQLiteParameter("@TAdmissive", selectedRow.TAdmissive),
                        new SQLiteParameter("@OperateTime", selectedRow.OperateTime),
                        new SQLiteParameter("@PMTA", selectedRow.PMTA),
                        new SQLiteParameter("@CreatedOn", selectedRow.CreatedOn),
                        new SQLiteParameter("@ModifiedOn", selectedRow.ModifiedOn),
                        new SQLiteParameter("@CreatedBy", selectedRow.CreatedBy),
                        new SQLiteParameter("@ModifiedBy", selectedRow.ModifiedBy),
                        new SQLiteParameter("@SyncId",syncId),
                        new SQLiteParameter("@SyncStatus", "NOT SYNCED"),
                        new SQLiteParameter("@IsUpdated", 1),
                        new SQLiteParameter("@IsDeleted", DbType.AnsiString)
                    };

                    DataAccess.ExecuteSQLParameterized(insertQuery, parameters);
                    // Reads back the LocalOperationalDataId of the row just inserted, matched by
                    // the new OperationalDataId. If no row is found or the query fails it is 0,
                    // and every measurement below is linked with that value.
                    int LocalODId = GetLocalOperationalDataId(newOperationalDataId);
                    // Every measurement is inserted, with consecutive SyncIds: if the table's
                    // largest measurement SyncId is 7, three rows get "8", "9" and "10".
                    foreach (var measurement in selectedRow.OperationalDataMeasurement)
                    {
                        var measurementParameters = new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@OperationalDataId",newOperationalDataId),
                            new SQLiteParameter("@LocalOperationalDataId",LocalODId),
                            new SQLiteParameter("@ExtDiameter",measurement.ExtDiameter),
                            new SQLiteParameter("@TNominal", measurement.TNominal),
                            new SQLiteParameter("@TMinimum", measurement.TMinimum),
                            new SQLiteParameter("@CreatedBy", measurement.CreatedBy),
                            new SQLiteParameter("@ModifiedBy", measurement.ModifiedBy),
                            new SQLiteParameter("@CreatedOn", DateTime.Now),
                            new SQLiteParameter("@ModifiedOn",DateTime.Now),
                            new SQLiteParameter("@SyncId",syncIdMeasurement),
                            new SQLiteParameter("@SyncStatus", "NOT SYNCED"),
                            new SQLiteParameter("@IsUpdated", 1),
                            new SQLiteParameter("@IsDeleted", DbType.AnsiString)
                        };
                        string insertMeasQuery = @"
                                                        INSERT INTO OperationalDataMeasurement 
                                                        (OperationalDataId,LocalOperationalDataId, ExtDiameter, TNominal,TMinimum,CreatedBy,ModifiedBy, CreatedOn, ModifiedOn, SyncId, SyncStatus, IsUpdated, IsDeleted)
                                                        VALUES
                                                        (@OperationalDataId,@LocalOperationalDataId, @ExtDiameter, @TNominal,@TMinimum, @CreatedBy, @ModifiedBy, @CreatedOn, @ModifiedOn, @SyncId, @SyncStatus, @IsUpdated, @IsDeleted);";
                        DataAccess.ExecuteSQLParameterized(insertMeasQuery, measurementParameters);
                        // The increment comes after the parameter list was built, so the row just
                        // written keeps the earlier value.
                        syncIdMeasurement = (long.Parse(syncIdMeasurement) + 1).ToString();
                    }
                }
                else if (Checker == 0)
                {
                    // The record is found by SyncId because its OperationalDataId is 0, and
                    // selectedRow.OperationalDataId is written back as that same 0.
                    string updateQuery = @"UPDATE OperationalData SET 
                                OperationalDataId = @OperationalDataId,
                                Material = @Material,
                                JointEfficiency = @JointEfficiency,
                                Temperature = @Temperature,
                                TotalOperLife = @TotalOperLife,
                                TAdmissive = @TAdmissive,
                                OperateTime = @OperateTime,
                                PMTA = @PMTA,
                                CreatedOn = @CreatedOn,
                                ModifiedOn = @ModifiedOn,
                                CreatedBy = @CreatedBy,
                                ModifiedBy = @ModifiedBy,
                                SyncStatus = @SyncStatus,
                                IsUpdated = @IsUpdated,
                                IsDeleted = @IsDeleted
                                WHERE  SyncId= @SyncId";
                    var parameters = new List<SQLiteParameter>
                {
                    new SQLiteParameter("@OperationalDataId", selectedRow.OperationalDataId),
                    new SQLiteParameter("@Material", selectedRow.Material),
                    new SQLiteParameter("@JointEfficiency", selectedRow.JointEfficiency),
                    new SQLiteParameter("@Temperature", selectedRow.Temperature),
                    new SQLiteParameter("@TotalOperLife", selectedRow.TotalOperLife),
                    new SQLiteParameter("@TAdmissive", selectedRow.TAdmissive),
                    new SQLiteParameter("@OperateTime", selectedRow.OperateTime),
                    new SQLiteParameter("@PMTA", selectedRow.PMTA),
                    new SQLiteParameter("@CreatedOn", selectedRow.CreatedOn),
                    new SQLiteParameter("@ModifiedOn", selectedRow.ModifiedOn),
                    new SQLiteParameter("@CreatedBy", selectedRow.CreatedBy),
                    new SQLiteParameter("@ModifiedBy", selectedRow.ModifiedBy),
                    new SQLiteParameter("@SyncStatus", "NOT SYNCED"),
                    new SQLiteParameter("@IsUpdated", 1),
                    new SQLiteParameter("@IsDeleted", DbType.AnsiString),
                    new SQLiteParameter("@SyncId", selectedRow.SyncId)
                };

                    DataAccess.ExecuteSQLParameterized(updateQuery, parameters);
                    // Loop through each measurement and update it in the database
                    foreach (OperationalDataMeasurement measurement in selectedRow.OperationalDataMeasurement.Where(m => m.OperationalDataId == 0 && !string.IsNullOrEmpty(selectedRow.SyncId)))
                    {
                        // The SyncId test in the loop reads the parent, not the item, so an empty
                        // parent SyncId skips every measurement. Only items with OperationalDataId
                        // 0 are visited. Each row is updated by its own LocalODMId; a new row
                        // (LocalODMId 0) is inserted under the next SyncId.
                        var measurementParameters = new List<SQLiteParameter>
                            {
                                new SQLiteParameter("@SyncId", measurement.LocalODMId == 0 ? syncIdMeasurement : measurement.SyncId),
                                new SQLiteParameter("@LocalODMId", measurement.LocalODMId),
                                new SQLiteParameter("@OperationalDataId", selectedRow.OperationalDataId),
                                new SQLiteParameter("@LocalOperationalDataId", selectedRow.LocalOperationalDataId),
                                new SQLiteParameter("@ExtDiameter", measurement.ExtDiameter),
                                new SQLiteParameter("@TNominal", measurement.TNominal),
                                new SQLiteParameter("@TMinimum", measurement.TMinimum),
                                new SQLiteParameter("@CreatedBy", measurement.CreatedBy),
                                new SQLiteParameter("@ModifiedBy", measurement.ModifiedBy),
                                new SQLiteParameter("@CreatedOn", DateTime.Now),
                                new SQLiteParameter("@ModifiedOn",DateTime.Now),
                                new SQLiteParameter("@SyncStatus", "NOT SYNCED"),
                                new SQLiteParameter("@IsUpdated", 1),
                                new SQLiteParameter("@IsDeleted", DbType.AnsiString)
                            };
                        string insertMeasQuery = @"
                                                    UPDATE OperationalDataMeasurement
                                                    SET ExtDiameter = @ExtDiameter,
                                                        TNominal = @TNominal,
                                                        TMinimum = @TMinimum,
                                                        CreatedBy = @CreatedBy,
                                                        ModifiedBy = @ModifiedBy,
                                                        CreatedOn = @CreatedOn,
                                                        ModifiedOn = @ModifiedOn,
                                                        SyncStatus = @SyncStatus,
                                                        IsUpdated = @IsUpdated,
                                                        IsDeleted = @IsDeleted,
                                                        SyncId = @SyncId
                                                    WHERE LocalODMId = @LocalODMId;";
                        // A row not yet stored locally (LocalODMId 0) switches the statement to an
                        // INSERT. Its SyncId parameter was already set from syncIdMeasurement
                        // above, and the counter moves on for the next new row: starting at "8",
                        // the first new row stores 8 and the second 9.
                        if (measurement.LocalODMId == 0)
                        {
                            insertMeasQuery = @"INSERT INTO OperationalDataMeasurement (OperationalDataId, LocalOperationalDataId, ExtDiameter, TNominal, TMinimum, CreatedBy, ModifiedBy, CreatedOn, ModifiedOn, SyncId, SyncStatus, IsUpdated, IsDeleted)
                                                    VALUES (@OperationalDataId, @LocalOperationalDataId, @ExtDiameter, @TNominal, @TMinimum, @CreatedBy, @ModifiedBy, @CreatedOn, @ModifiedOn, @SyncId, @SyncStatus, @IsUpdated, @IsDeleted);";
                            syncIdMeasurement = (long.Parse(syncIdMeasurement) + 1).ToString();
                        }
                        // Runs either the UPDATE by LocalODMId or the INSERT chosen above, both
                        // with the same parameter list.
                        DataAccess.ExecuteSQLParameterized(insertMeasQuery, measurementParameters);
                    }
                }
            }
            // Editing
            else
            {
                // Editing path: the record is matched by its non-zero OperationalDataId, and its
                // SyncId is left as stored.
                string updateOperationalDataQuery = @"UPDATE OperationalData SET 
                    Material = @Material,
                    JointEfficiency = @JointEfficiency,
                    Temperature = @Temperature,
                    TotalOperLife = @TotalOperLife,
                    TAdmissive = @TAdmissive,
                    OperateTime = @OperateTime,
                    PMTA = @PMTA,
                    CreatedOn = @CreatedOn,
                    ModifiedOn = @ModifiedOn,
                    CreatedBy = @CreatedBy,
                    ModifiedBy = @ModifiedBy,
                    SyncStatus = @SyncStatus,
                    IsUpdated = @IsUpdated,
                    IsDeleted = @IsDeleted
                    WHERE OperationalDataId = @OperationalDataId";

                var parameters = new List<SQLiteParameter>
                {
                    new SQLiteParameter("@Material", selectedRow.Material),
                    new SQLiteParameter("@JointEfficiency", selectedRow.JointEfficiency),
                    new SQLiteParameter("@Temperature", selectedRow.Temperature),
                    new SQLiteParameter("@TotalOperLife", selectedRow.TotalOperLife),
                    new SQLiteParameter("@TAdmissive", selectedRow.TAdmissive),
                    new SQLiteParameter("@OperateTime", selectedRow.OperateTime),
                    new SQLiteParameter("@PMTA", selectedRow.PMTA),
                    new SQLiteParameter("@CreatedOn", selectedRow.CreatedOn),
                    new SQLiteParameter("@ModifiedOn", selectedRow.ModifiedOn),
                    new SQLiteParameter("@CreatedBy", selectedRow.CreatedBy),
                    new SQLiteParameter("@ModifiedBy", selectedRow.ModifiedBy),
                    new SQLiteParameter("@SyncStatus", "NOT SYNCED"),
                    new SQLiteParameter("@IsUpdated", 1),
                    new SQLiteParameter("@IsDeleted", DbType.AnsiString),
                    new SQLiteParameter("@OperationalDataId", selectedRow.OperationalDataId)
                    };

                // The record update runs first. If it throws, the catch below skips every
                // measurement.
                DataAccess.ExecuteSQLParameterized(updateOperationalDataQuery, parameters);

                // Measurements are written when the parent has a server id.
                if (selectedRow.OperationalDataId != 0)
                {
                    // The SyncId is read from the table again for each measurement, so rows
                    // inserted earlier in this loop raise the maximum: with a largest SyncId of 7,
                    // two new rows get "8" and then "9". Updated rows ignore it and keep their
                    // SyncId, which the UPDATE does not set.
                    foreach (OperationalDataMeasurement measurement in selectedRow.OperationalDataMeasurement)
                    {
                        string syncId = "1";
                        using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            connection.Open();
                            syncId = GetNextSyncIdFromOperationalDataMeasurement(connection); // Generate the SyncId
                        }
                        // A row with either id set is updated in place, matched by LocalODMId. A
                        // row with both ids at 0 goes through the insert below.
                        if (measurement.LocalODMId != 0 || measurement.ODMId != 0)
                        {
                            string updateMeasQuery = @"
                                    UPDATE OperationalDataMeasurement
                                    SET ExtDiameter = @ExtDiameter,
                                        TNominal = @TNominal,
                                        TMinimum = @TMinimum,
                                        CreatedBy = @CreatedBy,
                                        ModifiedBy = @ModifiedBy,
                                        CreatedOn = @CreatedOn,
                                        ModifiedOn = @ModifiedOn,
                                        SyncStatus = @SyncStatus,
                                        IsUpdated = @IsUpdated,
                                        IsDeleted = @IsDeleted
                                    WHERE LocalODMId = @LocalODMId;";

                            var measurementParameters = new List<SQLiteParameter>
                                        {
                                            new SQLiteParameter("@OperationalDataId", selectedRow.OperationalDataId),
                                            new SQLiteParameter("@LocalOperationalDataId", selectedRow.LocalOperationalDataId),
                                            new SQLiteParameter("@ExtDiameter", measurement.ExtDiameter),
                                            new SQLiteParameter("@TNominal", measurement.TNominal),
                                            new SQLiteParameter("@TMinimum", measurement.TMinimum),
                                            new SQLiteParameter("@CreatedBy", measurement.CreatedBy),
                                            new SQLiteParameter("@ModifiedBy", measurement.ModifiedBy),
                                            new SQLiteParameter("@CreatedOn", DateTime.Now),
                                            new SQLiteParameter("@ModifiedOn",DateTime.Now),
                                            new SQLiteParameter("@LocalODMId", measurement.LocalODMId),
                                            new SQLiteParameter("@SyncStatus", "NOT SYNCED"),
                                            new SQLiteParameter("@IsUpdated", 1),
                                            new SQLiteParameter("@IsDeleted", DbType.AnsiString)
                                        };
                            DataAccess.ExecuteSQLParameterized(updateMeasQuery, measurementParameters);
                        }
                        else
                        {
                            string insertMeasQuery = @"
                                    INSERT INTO OperationalDataMeasurement 
                                    (OperationalDataId, LocalOperationalDataId, ExtDiameter, TNominal, TMinimum, CreatedBy, ModifiedBy, CreatedOn, ModifiedOn, SyncId, SyncStatus, IsUpdated, IsDeleted)
                                    VALUES
                                    (@OperationalDataId, @LocalOperationalDataId, @ExtDiameter, @TNominal, @TMinimum, @CreatedBy, @ModifiedBy, @CreatedOn, @ModifiedOn, @SyncId, @SyncStatus, @IsUpdated, @IsDeleted);";

                            var measurementParameters = new List<SQLiteParameter>
                                        {
                                            new SQLiteParameter("@OperationalDataId", selectedRow.OperationalDataId),
                                            new SQLiteParameter("@LocalOperationalDataId", selectedRow.LocalOperationalDataId),
                                            new SQLiteParameter("@ExtDiameter", measurement.ExtDiameter),
                                            new SQLiteParameter("@TNominal", measurement.TNominal),
                                            new SQLiteParameter("@TMinimum", measurement.TMinimum),
                                            new SQLiteParameter("@CreatedBy", measurement.CreatedBy),
                                            new SQLiteParameter("@ModifiedBy", measurement.ModifiedBy),
                                            new SQLiteParameter("@CreatedOn",DateTime.Now),
                                            new SQLiteParameter("@ModifiedOn",DateTime.Now),
                                            new SQLiteParameter("@SyncId", syncId),
                                            new SQLiteParameter("@SyncStatus", "NOT SYNCED"),
                                            new SQLiteParameter("@IsUpdated", 1),
                                            new SQLiteParameter("@IsDeleted", DbType.AnsiString)
                                        };

                            DataAccess.ExecuteSQLParameterized(insertMeasQuery, measurementParameters);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            MyMessage.Show("Exception Error", ex.Message, "Error", 1);
        }
    }

    /// <summary>
    /// Returns the LocalOperationalDataId of the first row with this OperationalDataId. It returns
    /// 0 when no row matches, the column is NULL or the query throws.
    /// </summary>
    public int GetLocalOperationalDataId(int operationalDataId)
    {
        try
        {
            string query = "SELECT LocalOperationalDataId FROM OperationalData WHERE OperationalDataId = @OperationalDataId";

            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                connection.Open();

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@OperationalDataId", operationalDataId);

                    object result = command.ExecuteScalar();
                    return result != null && result != DBNull.Value ? Convert.ToInt32(result) : 0;
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("Error fetching LocalOperationalDataId: " + ex.Message);
            return 0; // Return 0 if an error occurs
        }
    }

    /// <summary>
    /// Applies the numeric MAX-plus-one rule of GetNextSyncIdFromOD to OperationalDataMeasurement.
    /// An empty table or an error gives "1".
    /// </summary>
    private string GetNextSyncIdFromOperationalDataMeasurement(SQLiteConnection connection)
    {
        string newSyncId = "1"; // Default value if table is empty

        try
        {
            string query = "SELECT MAX(CAST(SyncId AS INTEGER)) FROM OperationalDataMeasurement";
            using (var command = new SQLiteCommand(query, connection))
            {
                var result = command.ExecuteScalar();
                if (result != DBNull.Value && result != null && long.TryParse(result.ToString(), out long maxSyncId))
                {
                    newSyncId = (maxSyncId + 1).ToString(); // Increment the max value
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("Error getting next SyncId: " + ex.Message);
        }

        return newSyncId;
    }
    /// <summary>
    /// Same query and result as GetNextSyncIdFromOD. SaveLocally calls this one and btnSave_Click
    /// the other, which is why the two values agree.
    /// </summary>
    private string GetNextSyncIdFromOperationalData(SQLiteConnection connection)
    {
        string newSyncId = "1"; // Default value if table is empty

        try
        {
            string query = "SELECT MAX(CAST(SyncId AS INTEGER)) FROM OperationalData";
            using (var command = new SQLiteCommand(query, connection))
            {
                var result = command.ExecuteScalar();
                if (result != DBNull.Value && result != null && long.TryParse(result.ToString(), out long maxSyncId))
                {
                    newSyncId = (maxSyncId + 1).ToString(); // Increment the max value
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("Error getting next SyncId: " + ex.Message);
        }

        return newSyncId;
    }
    /// <summary>
    /// Returns the InspectorId of the first row in the Login table, or 0 when the table is empty or
    /// the read fails. A failure is also shown to the user.
    /// </summary>
    private int GetInspectorIdFromLocalDatabase()
    {
        int inspectorId = 0;  // Default value in case of an error

        try
        {
            string query = "SELECT InspectorId FROM Login";
            DataTable resultTable = DataAccess.GetDataTable(query);

            if (resultTable.Rows.Count > 0)
            {
                inspectorId = Convert.ToInt32(resultTable.Rows[0]["InspectorId"]);
            }
        }
        catch (Exception ex)
        {
            MyMessage.Show("Exception Error", ex.Message, "Error", 1);
        }

        return inspectorId;
    }
    /// <summary>
    /// Returns the Role of the first Login row as text, or an empty string when there is no row or
    /// the read fails.
    /// </summary>
    private string GetUserRoleFromLocalDatabase()
    {
        string UserRole = "";  // Default value in case of an error

        try
        {
            string query = "SELECT Role FROM Login";
            DataTable resultTable = DataAccess.GetDataTable(query);

            if (resultTable.Rows.Count > 0)
            {
                UserRole = resultTable.Rows[0]["Role"].ToString();
            }
        }
        catch (Exception ex)
        {
            MyMessage.Show("Exception Error", ex.Message, "Error", 1);
        }

        return UserRole;
    }
    /// <summary>
    /// Looks up the name for the InspectorId property. The id is an int, so the concatenated SQL
    /// contains only its digits. Returns null when no inspector has that id or the query fails.
    /// </summary>
    public string GetInspectorNameFromId()
    {
        string Inspector = null;  // Default value in case of an error

        try
        {
            string query = "SELECT InspectorName FROM Inspector WHERE InspectorId =" + InspectorId.ToString();
            DataTable resultTable = DataAccess.GetDataTable(query);

            if (resultTable.Rows.Count > 0)
            {
                Inspector = resultTable.Rows[0]["InspectorName"].ToString();
            }
        }
        catch (Exception ex)
        {
            MyMessage.Show("Exception Error", ex.Message, "Error", 1);
        }

        return Inspector;
    }

    #region Combo Box Methods
    /// <summary>
    /// Returns the table only when it has rows. An empty result and any exception both give null,
    /// so callers must test for null rather than for zero rows.
    /// </summary>
    public DataTable RetrieveValuesForCombo(string query)
    {
        try
        {
            DataTable dt = DataAccess.GetDataTable(query);
            if (dt.Rows.Count > 0)
            {
                return dt;
            }
            return null;
        }
        catch
        {
            return null;
        }
    }

    #endregion
    /// <summary>
    /// Callers cannot await this async void method or see its outcome, so it shows its own errors.
    /// Connectivity is checked once at the start. When online, it shows the overlay, saves locally,
    /// sends, and closes the window after the send finishes, whether it succeeded or not. When
    /// offline, it saves locally and closes with a message.
    /// </summary>
    public async void SavetoServer()
    {
        try
        {
            if (InternetChecker.CheckForInternetConnection())
            {
                ShowLoading(1);
                SaveLocally();
                // SendJsonDataAsync catches and shows its own exceptions, so this await never throws
                // for a failed request. The spinner is hidden and the window closes either way.
                await SendJsonDataAsync();
                HideLoading();
                // Close runs only after the send completes, so the form stays open while the
                // request is in flight.
                Close();
            }
            else
            {
                SaveLocally();
                MyMessage.Show("No Internet", "Data Saved Locally, Internet Connection is not available - Try again ", "Error", 1);
                Close();
            }
        }
        catch (Exception Ex)
        {
            // MyMessageBox.Checker is set to 1 only around this error message and reset to 0 once
            // the call returns.
            MyMessageBox.Checker = 1;
            MyMessage.Show("Exception Error", Ex.Message, "Error", 1);
            MyMessageBox.Checker = 0;
        }
    }
    /// <summary>
    /// Copies the text boxes into selectedRow and replaces its measurement list with the grid's
    /// current items. Must run before SaveLocally or SendJsonDataAsync, which read only
    /// selectedRow.
    /// </summary>
    public void Save()
    {
        selectedRow.Material = txtMaterial.Text;
        selectedRow.JointEfficiency = txtJointEfficiency.Text;
        selectedRow.Temperature = txtTemperature.Text;
        selectedRow.TotalOperLife = txtTotalOperLife.Text;
        selectedRow.TAdmissive = txtTAdmissive.Text;
        selectedRow.OperateTime = txtOperateTime.Text;
        selectedRow.PMTA = txtPMTA.Text;

        var newCollection = new ObservableCollection<OperationalDataMeasurement>();

        // Only OperationalDataMeasurement items are kept, so any other object in the grid's Items,
        // such as a new-row placeholder, is skipped.
        foreach (var item in dgMeasurements.Items)
        {
            if (item is OperationalDataMeasurement measurement)
            {
                newCollection.Add(measurement);
            }
        }

        selectedRow.OperationalDataMeasurement = newCollection;
    }
    public void Add()
    {
    }

    private void TxtSerialN_TextChanged(object sender, TextChangedEventArgs e)
    {
    }

    /// <summary>
    /// Posts the ids in the form {"Ids":[{"ODMId":5}]} for a single id 5. EnsureSuccessStatusCode
    /// makes any non-2xx reply throw. Every failure is rethrown as a plain Exception with a
    /// prefixed message, so callers do not get the original exception type.
    /// </summary>
    private async Task DeleteRecordFromServer(List<int> inspectionIds)
    {
        try
        {
            using (HttpClient httpClient = new HttpClient())
            {
                string apiUrl = $"{Properties.Settings.Default.IP}/api/OperData/deleteOperDataMeasurement";
                var idsObject = new { Ids = inspectionIds.Select(id => new { ODMId = id }).ToList() };
                string jsonData = JsonConvert.SerializeObject(idsObject);
                var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);
                response.EnsureSuccessStatusCode();
            }
        }
        catch (Exception ex)
        {
            throw new Exception("Error deleting records from server: " + ex.Message);
        }
    }

    /// <summary>
    /// Removes rows outright by LocalODMId. The offline soft delete below is used instead when the
    /// server still holds the row.
    /// </summary>
    private async Task DeleteRecordFromDatabase(List<OperationalDataMeasurement> selectedOD)
    {
        try
        {
            // Errors are rethrown with a prefix, and the click handler shows them.
            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                // The ids are ints, so the list holds only digits, minus signs and commas. For
                // example, LocalODMIds 5 and 9 give "IN (5,9)".
                string operationalDataId = string.Join(",", selectedOD.Select(w => w.LocalODMId));
                string deleteQuery = $"DELETE FROM OperationalDataMeasurement WHERE LocalODMId IN ({operationalDataId})";
                using (SQLiteCommand command = new SQLiteCommand(deleteQuery, connection))
                {
                    await command.ExecuteNonQueryAsync();
                }
            }
        }
        catch (Exception ex)
        {
            throw new Exception("Error deleting records from database: " + ex.Message);
        }
    }

    /// <summary>
    /// Deletes one measurement after a Yes/No confirmation. When online, a row with a server id is
    /// deleted on the server first and then locally, so a failed server call leaves the database
    /// and the grid unchanged. When offline, such a row is only flagged as deleted. A row without a
    /// server id is removed locally in both cases. The grid row is removed only after the database
    /// step succeeds.
    /// </summary>
    private async void ODItemDeleteBtn_Click(object sender, RoutedEventArgs e)
    {
        if (sender is Button button)
        {
            // A button whose DataContext is not a measurement gets an error box, and nothing is
            // deleted.
            var dataContext = button.DataContext as OperationalDataMeasurement;

            if (dataContext == null)
            {
                MessageBox.Show("Invalid row selected for deletion.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Confirmation message box
            MessageBoxResult result = MessageBox.Show(
                "Are you sure you want to delete this measurement?",
                "Confirmation",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question
            );

            if (result != MessageBoxResult.Yes)
                return; // User clicked "No", so return without deletion

            try
            {
                // Connectivity is checked once, before any step. A connection lost during the
                // server call comes back as an exception from DeleteRecordFromServer.
                bool isOnline = Classes.InternetChecker.CheckForInternetConnection();

                if (isOnline)
                {
                    // Online mode
                    if (dataContext.ODMId > 0)
                    {
                        // Has server Id - delete from server and database
                        await DeleteRecordFromServer(new List<int> { dataContext.ODMId });
                        await DeleteRecordFromDatabase(new List<OperationalDataMeasurement> { dataContext });

                        MyMessage.Show("Success", "OD Measurement deleted successfully!", "Done", 1);
                    }
                    else
                    {
                        // No server Id - delete from local database only
                        await DeleteRecordFromDatabase(new List<OperationalDataMeasurement> { dataContext });
                        MyMessage.Show("Success", "Local OD Measurement deleted successfully!", "Done", 1);
                    }
                }
                else
                {
                    // Offline mode
                    if (dataContext.ODMId > 0)
                    {
                        // Has server Id - soft delete in database, will sync when online
                        await SoftDeleteODMeasurementInDatabase(dataContext);
                        MyMessage.Show("Info", "OD Measurement marked as deleted. It will sync later.", "Offline Mode", 1);
                    }
                    else
                    {
                        // No server Id - delete from local database only
                        await DeleteRecordFromDatabase(new List<OperationalDataMeasurement> { dataContext });
                        MyMessage.Show("Success", "Local OD Measurement deleted successfully (offline mode).", "Done", 1);
                    }
                }

                // Remove the deleted row from the OperationalDataMeasurement collection (UI update)
                if (OperationalDataMeasurement.Contains(dataContext))
                {
                    OperationalDataMeasurement.Remove(dataContext);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error deleting measurement: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }

    /// <summary>
    /// Flags the row as deleted instead of removing it, matched by either id, and records the
    /// current user and time with status NOT SYNCED. GetAllMeasurements leaves out rows with
    /// IsDeleted 1. Failures are rethrown with a prefix.
    /// </summary>
    private async Task SoftDeleteODMeasurementInDatabase(OperationalDataMeasurement measurement)
    {
        try
        {
            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string updateQuery = @"UPDATE OperationalDataMeasurement 
                                 SET IsDeleted = 1, 
                                     ModifiedOn = @ModifiedOn,
                                     ModifiedBy = @ModifiedBy,
                                     SyncStatus = 'NOT SYNCED'
                                 WHERE (ODMId = @ODMId OR LocalODMId = @LocalODMId)";

                using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                {
                    command.Parameters.AddWithValue("@ODMId", measurement.ODMId);
                    command.Parameters.AddWithValue("@LocalODMId", measurement.LocalODMId);
                    command.Parameters.AddWithValue("@ModifiedOn", DateTime.Now);
                    command.Parameters.AddWithValue("@ModifiedBy", LoginModel.ID);

                    await command.ExecuteNonQueryAsync();
                }
            }
        }
        catch (Exception ex)
        {
            throw new Exception("Error soft deleting Operational Data measurement in database: " + ex.Message);
        }
    }

    /// <summary>
    /// Reloads the record's live measurements from the local database, replaces selectedRow's list
    /// with them and returns that same list. The grid collection is not touched. Rows match on
    /// OperationalDataId, or on a LocalOperationalDataId equal to the record's SyncId. IsDeleted 0
    /// or NULL counts as live, so soft-deleted rows drop out.
    /// </summary>
    public ObservableCollection<OperationalDataMeasurement> GetAllMeasurements()
    {
        string query = "SELECT * FROM OperationalDataMeasurement WHERE (OperationalDataId = @OperationalDataId OR LocalOperationalDataId = @SyncId) AND (IsDeleted = 0 OR IsDeleted IS NULL)";
        DataTable localData = new DataTable();
        using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
        using (var command = new SQLiteCommand(query, connection))
        {
            command.Parameters.AddWithValue("@OperationalDataId", selectedRow.OperationalDataId);
            command.Parameters.AddWithValue("@SyncId", selectedRow.SyncId);
            // The adapter opens and closes the connection itself, so no Open call is needed.
            using (var adapter = new SQLiteDataAdapter(command))
            {
                adapter.Fill(localData);
            }
        }

        // Clear existing collection and populate with fresh data
        selectedRow.OperationalDataMeasurement = new ObservableCollection<OperationalDataMeasurement>();

        // A NULL LocalODMId or IsDeleted becomes 0, and NULL text columns read as empty strings.
        // ODMId, OperationalDataId, CreatedOn and ModifiedOn are converted without a check, so a
        // NULL in any of them throws and ends the load.
        foreach (DataRow row in localData.Rows)
        {
            selectedRow.OperationalDataMeasurement.Add(new OperationalDataMeasurement
            {
                ODMId = Convert.ToInt32(row["ODMId"]),
                LocalODMId = row["LocalODMId"] != DBNull.Value ? Convert.ToInt32(row["LocalODMId"]) : 0,
                OperationalDataId = Convert.ToInt32(row["OperationalDataId"]),
                ExtDiameter = Convert.ToString(row["ExtDiameter"]),
                TNominal = row["TNominal"].ToString(),
                TMinimum = row["TMinimum"].ToString(),
                CreatedBy = row["CreatedBy"].ToString(),
                ModifiedBy = row["ModifiedBy"].ToString(),
                CreatedOn = Convert.ToDateTime(row["CreatedOn"]),
                ModifiedOn = Convert.ToDateTime(row["ModifiedOn"]),
                SyncId = row["SyncId"].ToString(),
                IsDeleted = row["IsDeleted"] != DBNull.Value ? Convert.ToInt32(row["IsDeleted"]) : 0
            });
        }

        return selectedRow.OperationalDataMeasurement;
    }

    /// <summary>
    /// Blocks a keystroke unless the resulting text parses as a number. For "12" with the caret at
    /// the end, typing "." tests "12.0" and passes, while "a" tests "12a0" and is blocked.
    /// double.TryParse allows exponents and the current culture's thousands separator, so after "1"
    /// typing "e" tests "1e0" and passes.
    /// </summary>
    private void NumericOnly_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // The text as it reads after this keystroke, with a 0 after it so that a lone "-" or a
        // trailing "." still parses while typing.
        string text = sender is TextBox box ? box.Text.Remove(box.SelectionStart, box.SelectionLength).Insert(box.SelectionStart, e.Text) : e.Text;
        e.Handled = !IsTextNumeric(text + "0");
    }

    /// <summary>
    /// Checks the pasted text alone, not merged with what the box holds and with no 0 appended, so
    /// pasting "-" is refused even though typing it is allowed. Non-text data is always refused.
    /// </summary>
    private void NumericOnly_Pasting(object sender, DataObjectPastingEventArgs e)
    {
        if (e.DataObject.GetDataPresent(typeof(string)))
        {
            string pastedText = (string)e.DataObject.GetData(typeof(string));
            if (!IsTextNumeric(pastedText))
            {
                e.CancelCommand();
            }
        }
        else
        {
            e.CancelCommand();
        }
    }

    /// <summary>
    /// Uses double.TryParse with the current culture. Empty or all-whitespace text fails, while
    /// spaces around a number do not.
    /// </summary>
    private bool IsTextNumeric(string text)
    {
        // Allow only text that parses as a number
        return double.TryParse(text, out _);
    }

    /// <summary>
    /// Inserts a copy of the clicked row directly under it. The copy keeps the three sizes, sets
    /// both ids to 0 and SyncId to "0", leaves LocalODMId at its default, and records the current
    /// user and time. If the grid's ItemsSource is not an ObservableCollection of measurements,
    /// nothing happens.
    /// </summary>
    private void ODMeasurementCopyBtn_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            if (!(sender is System.Windows.Controls.Button button)) return;
            if (!(button.DataContext is OperationalDataMeasurement currentMeasurement)) return;

            // The grid is found from the button's place in the visual tree, not through the
            // dgMeasurements field.
            var dataGrid = FindParent<System.Windows.Controls.DataGrid>(button);
            if (dataGrid == null) return;

            // Force commit edit operations
            if (dataGrid.CommitEdit(DataGridEditingUnit.Cell, true))
                dataGrid.CommitEdit(DataGridEditingUnit.Row, true);

            if (!(dataGrid.ItemsSource is ObservableCollection<OperationalDataMeasurement> measurements)) return;

            // Create a copy with the original values
            var newMeasurement = new OperationalDataMeasurement
            {
                ODMId = 0,
                OperationalDataId = 0,
                ExtDiameter = currentMeasurement.ExtDiameter,
                TMinimum = currentMeasurement.TMinimum,
                TNominal = currentMeasurement.TNominal,
                SyncId = "0",
                CreatedOn = DateTime.Now,
                ModifiedOn = DateTime.Now,
                CreatedBy = LoginModel.ID,
                ModifiedBy = LoginModel.ID
            };

            // Insert directly below the current row
            int currentIndex = measurements.IndexOf(currentMeasurement);
            // IndexOf gives -1 when the row is not in the collection, and the copy then goes to
            // the top at index 0.
            measurements.Insert(currentIndex + 1, newMeasurement);
        }
        catch (Exception ex)
        {
            MyMessage.Show("Error", $"Error copying measurement: {ex.Message}", "OK", 1);
        }
    }

    /// <summary>
    /// Walks up the visual tree one parent at a time and returns the nearest ancestor of type T, or
    /// null once past the root. The child itself is never returned.
    /// </summary>
    public static T FindParent<T>(DependencyObject child) where T : DependencyObject
    {
        var parentObject = VisualTreeHelper.GetParent(child);
        if (parentObject == null) return null;

        if (parentObject is T parent)
            return parent;
        else
            return FindParent<T>(parentObject);
    }
}
}
