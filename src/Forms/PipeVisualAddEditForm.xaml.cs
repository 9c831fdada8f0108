/*
 * Drives a WPF window that creates or edits a pipe visual inspection, stores it locally in SQLite
 * and posts it and its pictures to a web API. The constructor loads lookup lists and fills the
 * controls from the passed record; Save copies the controls back into selectedRow, which every
 * later step reads. Saving writes the row as NOT SYNCED, posts it, keeps the returned server id in
 * ItemIdforImage and posts each picture under it, marking rows SYNCED. Pictures are written
 * locally when picked. The opener must set isAdding or isEditing and Checker, which choose the
 * insert, update and validation paths.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using VelteVel.APIResponses;
using static VelteVel.APIResponses.InternalRigLocationResponse;
using static VelteVel.APIResponses.PipeVisual_Inspection_Response;
using static VelteVel.APIResponses.UTG_ItemTypes_Response;
using static VelteVel.APIResponses.UTG_Manufacturer_Response;
using static VelteVel.APIResponses.UTG_Standards_Response;
using VelteVel.Classes;
using VelteVel.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace VelteVel.Forms
{
    /// <summary>
    /// Interaction logic for PipeVisualAddEditForm.xaml
    /// </summary>
    public partial class PipeVisualAddEditForm : Window
    {
        /// <summary>
        /// The record being created or edited. FetchData reads it into the controls and Save writes
        /// the controls back into it. SaveLocally, SendJsonDataAsync and the picture code all read
        /// from it rather than from the controls, so Save must run before any of them.
        /// </summary>
        public Pipe_Visual_Inspections selectedRow;
        /// <summary>
        /// Holds the Base64 text of the most recently picked picture; InsertImageToDatabaseAsync
        /// overwrites it for each file, and each picture also keeps its own copy in ImageBase64.
        /// </summary>
        public string base64img { get; set; }
    
        public DataTable Well { get; set; }
        public DataTable PipeDetails { get; set; }
        /// <summary>
        /// Lookup tables loaded once in the constructor. RetrieveValuesForCombo returns null for an
        /// empty table or a failed query, so each of these may be null rather than empty.
        /// </summary>
        public DataTable Inspectors { get; set; }
        /// <summary>
        /// Built by GetItemTypes. Selecting one fires ItemTypeComboBox_SelectionChanged, which
        /// refills the manufacturer and standard combos with the entries for that item type.
        /// </summary>
        public ObservableCollection<UTG_ItemTypes> ItemTypes { get; set; }
        /// <summary>
        /// Cleared by PopulateManufacturers and when the item type selection is not a
        /// UTG_ItemTypes; the ?. guards cover the null left by an empty Manufacturer table.
        /// </summary>
        public DataTable Manufactures { get; set; }
        public DataTable Standards { get; set; }
        public DataTable PipeRanges { get; set; }
        /// <summary>
        /// Used by GetInspectorNameFromId as the id to look up; it starts at 0, which finds a name
        /// only if an Inspector row has that id.
        /// </summary>
        public int InspectorId { get; set;}
        public string InspectorName { get; set; }


        /// <summary>
        /// Rig locations for the location combo, converted from the InternalRigLocations table; an
        /// empty collection when that table is empty or unreadable.
        /// </summary>
        public ObservableCollection<LocationList> Locations { get; set; }

        private ObservableCollection<UTG_InspectionItems_Pictures> SelectedImages = new ObservableCollection<UTG_InspectionItems_Pictures>();

        /// <summary>
        /// Pictures shown in ImagesPanel for this inspection. Picking a file adds to it, the delete
        /// handlers remove from it, and UploadImagesAsync walks it on every save, so its contents
        /// are exactly what gets posted or re-marked NOT SYNCED.
        /// </summary>
        public ObservableCollection<UTG_InspectionItems_Pictures> SelectedImagesPanel { get; set; } = new ObservableCollection<UTG_InspectionItems_Pictures>();

        /// <summary>
        /// Server id returned for the inspection by SendJsonDataAsync during this session. While
        /// selectedRow.UTGInspectionId is still 0, picture rows and uploads use this value instead;
        /// it stays 0 until the server answers.
        /// </summary>
        public int ItemIdforImage = 0;

        string value = null;
        /// <summary>
        /// Set by the opener to pick the mode. SaveLocally inserts only when isAdding and the
        /// record has no server id, and updates by SyncId when isEditing;
        /// InsertImageToDatabaseAsync writes nothing if both are false.
        /// </summary>
        public bool isEditing = false;
        public bool isAdding = false;
        /// <summary>
        /// Chooses btnSave_Click's path: 0 saves with no field checks, 1 validates every combo and
        /// the serial number as a new record, and any other value only shows a validation error.
        /// </summary>
        public int Checker = 0;


        /// <summary>
        /// The lookups and FetchData run before DataContext is set, so bindings to Inspectors,
        /// ItemTypes and the other lists read properties that are already filled; these plain
        /// auto-properties raise no change notification, so values assigned after this point would
        /// not reach the view.
        /// </summary>
        public PipeVisualAddEditForm(Pipe_Visual_Inspections MyselectedRow)
        {
            InitializeComponent();
            selectedRow = MyselectedRow;
            SelectedImagesPanel = new ObservableCollection<UTG_InspectionItems_Pictures>();
           
            // Each lookup runs its own query through DataAccess; an empty table or a failure
            // leaves the property null instead of throwing.
            Inspectors = RetrieveValuesForCombo("Select * from Inspector");
            ItemTypes = GetItemTypes();
            Manufactures = RetrieveValuesForCombo("Select * from Manufacturer");
            Standards = RetrieveValuesForCombo("Select * from Standard");
            DataTable locationTable = RetrieveValuesForCombo("Select * from InternalRigLocations");
            Locations = ConvertDataTableToInternalRigLoactions(locationTable);
            FetchData();


          


            this.DataContext = this;
            // ImagesPanel is bound to this exact collection instance, so later code clears and
            // refills SelectedImagesPanel rather than assigning a new one.
            ImagesPanel.ItemsSource = SelectedImagesPanel;
        }
        /// <summary>
        /// Maps each InternalRigLocations row to a LocationList, turning a NULL Id into a null id
        /// and NULL Name or SyncId into empty strings. A null table yields an empty collection, so
        /// the combo always gets a non-null source.
        /// </summary>
        private ObservableCollection<LocationList> ConvertDataTableToInternalRigLoactions(DataTable table)
        {
            ObservableCollection<LocationList> items = new ObservableCollection<LocationList>();
            if (table == null)
                return items;

            foreach (DataRow row in table.Rows)
            {
                LocationList item = new LocationList
                {
                    id = row["Id"] != DBNull.Value ? Convert.ToInt32(row["Id"]) : (int?)null,


                    name = row["Name"] != DBNull.Value ? row["Name"].ToString() : string.Empty,
                    syncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty,

                };

                items.Add(item);
            }

          


            return items;
        }

        /// <summary>
        /// Reads every ItemType row into UTG_ItemTypes objects, replacing NULL ids with 0, NULL
        /// text with empty strings and NULL dates with DateTime.MinValue. Because
        /// RetrieveValuesForCombo returns null for an empty table, that case and a failed query
        /// both give an empty collection. Convert.ToInt32 and Convert.ToDateTime still throw on
        /// values they cannot convert, and nothing here catches that.
        /// </summary>
        public ObservableCollection<UTG_ItemTypes> GetItemTypes()
        {
            ObservableCollection<UTG_ItemTypes> items = new ObservableCollection<UTG_ItemTypes>();

            // Fetch data from the ItemTypes table
            DataTable itemTypeDataTable = RetrieveValuesForCombo("SELECT * FROM ItemType");

            if (itemTypeDataTable != null)
            {
                foreach (DataRow row in itemTypeDataTable.Rows)
                {
                    items.Add(new UTG_ItemTypes
                    {
                        ItemTypeID = row["ItemTypeID"] != DBNull.Value ? Convert.ToInt32(row["ItemTypeID"]) : 0,
                        Name = row["Name"] != DBNull.Value ? Convert.ToString(row["Name"]) : string.Empty,
                        CreatedOn = row["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(row["CreatedOn"]) : DateTime.MinValue,
                        ModifiedOn = row["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(row["ModifiedOn"]) : DateTime.MinValue,
                        CreatedBy = row["CreatedBy"] != DBNull.Value ? Convert.ToString(row["CreatedBy"]) : string.Empty,
                        ModifiedBy = row["ModifiedBy"] != DBNull.Value ? Convert.ToString(row["ModifiedBy"]) : string.Empty,
                        SyncId = row["SyncId"] != DBNull.Value ? Convert.ToString(row["SyncId"]) : string.Empty,
                        CategoryTypeId = row["CategoryTypeId"] != DBNull.Value ? Convert.ToInt32(row["CategoryTypeId"]) : 0
                    });
                }
            }


         
            return items;
        }

        /// <summary>
        /// Save button handler. Field validation runs only for new records; both paths call Save
        /// before SavetoServer, because SavetoServer and everything after it read selectedRow, not
        /// the controls. The catch below covers the validation casts, Save and the database
        /// lookups, while SavetoServer handles its own errors.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // Update path: no field checks run, so an empty combo leaves the record's previous
                // id in place (Save skips null selections) and the serial number is not checked
                // for duplicates.
                if (Checker == 0) // Update
                {
                    Save();
                    SavetoServer();
                }
                else if (Checker == 1) // Adding
                {
                    // The (int) casts unbox SelectedValue and throw InvalidCastException if it
                    // holds anything but a boxed int, which the catch below reports; the inspector
                    // check converts instead, as Save does. A location id set from an int? boxes
                    // as a plain int, so its cast works too.
                    if (ItemTypeComboBox.SelectedValue == null || (int)ItemTypeComboBox.SelectedValue == 0)
                    {
                        MyMessage.Show("Fill", "Please Select Item Type", "Error", 1);
                        return;
                    }
                    if (CmboInspector.SelectedValue == null || Convert.ToInt32(CmboInspector.SelectedValue) == 0)
                    {
                        MyMessage.Show("Fill", "Please Select Inspector", "Error", 1);
                        return;
                    }
                    if (cmboManufacturer.SelectedValue == null || (int)cmboManufacturer.SelectedValue == 0)
                    {
                        MyMessage.Show("Fill", "Please Select Manufacture", "Error", 1);
                        return;
                    }
                    if (cmboStandard.SelectedValue == null || (int)cmboStandard.SelectedValue == 0)
                    {
                        MyMessage.Show("Fill", "Please Select Standard", "Error", 1);
                        return;
                    }

                    // Check Location ComboBox
                    if (CombLocations.SelectedValue == null || (int)CombLocations.SelectedValue == 0)
                    {
                        MyMessage.Show("Fill", "Please Select Location", "Error", 1);
                        return;
                    }


                    



                    // Check for unique serial number
                    if (SerialNumberExists(txtSerialNumber.Text))
                    {
                        MyMessage.Show("Invalid Serial Number", "Serial Number Alrady Exist.", "Error", 1);
                        return;
                    }



                    // Emptiness is checked after uniqueness, so a blank serial number is first
                    // looked up by SerialNumberExists; if some row already has an empty
                    // SerialNumber, the user sees the duplicate message instead of this one.
                    if (!string.IsNullOrEmpty(txtSerialNumber.Text) && !string.IsNullOrWhiteSpace(txtSerialNumber.Text))
                    {
                        // Copies the controls into selectedRow; the identity and audit fields
                        // below are then set on top, since Save does not touch them.
                        Save();


                        // The next SyncId is MAX(SyncId)+1 over UTGInspections: existing 40 and 41
                        // give "42", an empty table gives "1". InsertImageToDatabaseAsync computed
                        // the same MAX+1 when pictures were picked, which is how those pictures'
                        // UTGItemMasterId matches this SyncId, provided no other inspection row
                        // was added in between.
                        string SyncID = "1";

                        // A short-lived connection is opened just for the SyncId lookup, because
                        // GetNextSyncIdFromUTGInspections expects an already open connection.
                        using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            connection.Open();

                            SyncID = GetNextSyncIdFromUTGInspections(connection);
                        }

                        selectedRow.SyncId = SyncID;


                        // Forcing the id to 0 sends SaveLocally down its insert branch (together
                        // with isAdding) and posts the record to the server without an existing
                        // id.
                        selectedRow.UTGInspectionId = 0;
                        selectedRow.CreatedBy = LoginModel.ID;
                        selectedRow.ModifiedBy = LoginModel.ID;
                        selectedRow.CreatedOn = DateTime.Now;
                        selectedRow.ModifiedOn = DateTime.Now;
                        selectedRow.SubcategoryId = Convert.ToInt32(73); // Pipe_Visual_Inspection
                        // JobNo is taken from Validations.ComboJobID; a value Convert.ToInt32
                        // cannot handle throws here, before anything is written, and the catch
                        // below shows it.
                        selectedRow.JobNo = Convert.ToInt32(Validations.ComboJobID);

                        SavetoServer();
                    }
                    else
                    {
                        MyMessage.Show("Fill", "Please Enter Serial Number", "Error", 1);
                        return;
                    }
                }
                else // validation error
                {
                    MyMessage.Show("Validation Error", "Resolve Errors Please", "Error", 1);
                }
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message);
            }
        }
        /// <summary>
        /// Counts UTGInspections rows with exactly this serial number through its own connection;
        /// any count above zero means the serial is taken. Only the local table is consulted.
        /// </summary>
        private bool SerialNumberExists(string serialNumber)
        {
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                connection.Open();
                string query = "SELECT COUNT(1) FROM UTGInspections WHERE SerialNumber = @SerialNumber";
                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@SerialNumber", serialNumber);
                    var result = command.ExecuteScalar();
                    return Convert.ToInt32(result) > 0;
                }
            }
        }



        /// <summary>
        /// Uses the caller's open connection. CAST turns each stored SyncId text into an integer,
        /// so "9" and "10" compare numerically and the maximum is 10, not the text maximum "9". A
        /// NULL result from an empty table or any exception leaves the default "1", and the error
        /// is only written to the console.
        /// </summary>
        private string GetNextSyncIdFromUTGInspections(SQLiteConnection connection)
        {
            string nextSyncId = "1"; // Default to "1" if no records are found

            try
            {


                using (SQLiteCommand command = new SQLiteCommand("SELECT MAX(CAST(SyncId AS INTEGER)) FROM UTGInspections", connection))
                {
                    object result = command.ExecuteScalar();
                    // ExecuteScalar yields DBNull when the table is empty; parsing as long keeps
                    // values beyond int range, so a maximum of 3000000000 still yields
                    // "3000000001".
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
        /// Copies selectedRow into the controls. Dates stored as null or DateTime.MinValue show as
        /// an empty picker, so a MinValue placeholder never appears as year 1. Any exception,
        /// including one from a null selectedRow, is swallowed and leaves the remaining controls at
        /// their defaults.
        /// </summary>
        public void FetchData()
        {
            try
            {
                // Assuming selectedRow contains the selected inspection details for editing

                txtSerialNumber.Text = selectedRow.SerialNumber;
               

                // Assign properties of selectedRow to UI elements

                txtRevision.Text = selectedRow.Revision;
                txtWO.Text = selectedRow.Wo;
                txtExecutedService.Text = selectedRow.ExecutedService;
                txtInspectLineSys.Text = selectedRow.InspectLineSys;
                txtScope.Text = selectedRow.Scope;
                txtResult.Text = selectedRow.Results;
                txtTestExamExecuted.Text= selectedRow.TestExamExecuted;
                TypeandTagTextbox.Text = selectedRow.TypeAndTag;
                insp_Date.SelectedDate = selectedRow.Insp_Date == null || selectedRow.Insp_Date == DateTime.MinValue ? (DateTime?)null : selectedRow.Insp_Date;
                next_insp_Date.SelectedDate = selectedRow.Next_Insp_Date == null || selectedRow.Next_Insp_Date == DateTime.MinValue ? (DateTime?)null : selectedRow.Next_Insp_Date;
                insp_start_Date.SelectedDate = selectedRow.Insp_Start_Date == null || selectedRow.Insp_Start_Date == DateTime.MinValue ? (DateTime?)null : selectedRow.Insp_Start_Date;
                insp_end_Date.SelectedDate = selectedRow.Insp_End_Date == null || selectedRow.Insp_End_Date == DateTime.MinValue ? (DateTime?)null : selectedRow.Insp_End_Date;

                // Setting SelectedValue selects the combo item whose value matches; an id with no
                // matching item leaves the combo with no selection.
                CmboInspector.SelectedValue = selectedRow.InspectorId;
                // Item type is set before manufacturer and standard: if this changes the
                // selection, ItemTypeComboBox_SelectionChanged replaces those two combos' item
                // lists with the ones for this type, and the values set on the next lines are then
                // matched against those lists.
                ItemTypeComboBox.SelectedValue = selectedRow.ItemtypeId;
                cmboManufacturer.SelectedValue = selectedRow.ManufacturerId;
                cmboStandard.SelectedValue = selectedRow.StandardId;
                CombLocations.SelectedValue = selectedRow.LocationId;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Posts selectedRow to the inspections API and, on a usable reply, writes the server's id
        /// back to the local row. The body is an object whose Inspections list holds this one
        /// record; CreatedBy and ModifiedBy come from the logged-in user, measurements are null and
        /// the picture list is empty, since pictures are posted separately by UploadImagesAsync.
        /// </summary>
        public async Task SendJsonDataAsync()
        {
            try
            {
                HttpClient client = new HttpClient();
                // This client has no BaseAddress, so Settings.Default.IP joined with the fixed
                // path must form an absolute URL, otherwise PostAsync throws.
                string apiUrl = Settings.Default.IP + "/api/UTGItemInspections/saveUTGItemInspections";

                Pipe_Visual_Inspections utgInspection = new Pipe_Visual_Inspections
                {
                    UTGInspectionId = selectedRow.UTGInspectionId,
                    SerialNumber = selectedRow.SerialNumber,
                    JobNo = selectedRow.JobNo,
                    InspectorId = selectedRow.InspectorId,
                 
                    ItemtypeId = selectedRow.ItemtypeId,
                    StandardId = selectedRow.StandardId,
                    LocationId = selectedRow.LocationId,
                    SubcategoryId = selectedRow.SubcategoryId,             
                  
                    ManufacturerId = selectedRow.ManufacturerId,
                    OperationalDataId = selectedRow.OperationalDataId,
                    Revision = selectedRow.Revision,
                    ExecutedService = selectedRow.ExecutedService,
                    InspectLineSys = selectedRow.InspectLineSys,
                    Insp_Date = selectedRow.Insp_Date,
                    Next_Insp_Date = selectedRow.Next_Insp_Date,
                    Insp_Start_Date = selectedRow.Insp_Start_Date,               
                    Insp_End_Date = selectedRow.Insp_End_Date,
                    Wo = selectedRow.Wo,               
                    TypeAndTag = selectedRow.TypeAndTag,
                    Scope= selectedRow.Scope,
                    TestExamExecuted=selectedRow.TestExamExecuted,
                    Results=selectedRow.Results,
                    CreatedBy = LoginModel.ID,
                    ModifiedBy = LoginModel.ID,                   
                    SyncId = selectedRow.SyncId,                   

                    UTGMeasurements = null,
                    UTGItemPictures = new ObservableCollection<UTG_InspectionItems_Pictures>()
                };

                var payload = new { Inspections = new List<Pipe_Visual_Inspections> { utgInspection } };

                string jsonPayload = JsonConvert.SerializeObject(payload);
                StringContent content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                // A non-success status or an empty reply is thrown, and exceptions, including
                // network failures, are rethrown, so SavetoServer shows the error and skips the
                // picture upload; the record stays saved locally as NOT SYNCED.
                var response = await client.PostAsync(apiUrl, content);
             
                if (response.IsSuccessStatusCode)
                {

                    string responseContent = await response.Content.ReadAsStringAsync();
                    // The reply is read as a list of SyncResponse and only its first element is
                    // used. Its SyncId is the key that finds the local row, so it must echo the
                    // SyncId that SaveLocally wrote.
                    var responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                    if (responseObject != null && responseObject.Count > 0)
                    {
                        var well = responseObject[0];

                        // Kept on the form so SavetoServer and the picture code can attach
                        // pictures to the new server id; selectedRow.UTGInspectionId itself stays
                        // unchanged in memory.
                        ItemIdforImage = well.EntityId;


                        // UpdateInspectionIdInDatabaseAsync shows and swallows its own errors, so
                        // the SYNCED update below still runs if it failed; that update writes
                        // UTGInspectionId again for the same SyncId.
                        await UpdateInspectionIdInDatabaseAsync(well.SyncId, ItemIdforImage);

                       
                        using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            await connection.OpenAsync();

                            // The row becomes SYNCED only here, after the server has accepted it;
                            // every local save before this point left it NOT SYNCED.
                            string updateQuery = @"UPDATE UTGInspections
                                                   SET SyncStatus = 'SYNCED',
                                                    UTGInspectionId = @UTGInspectionId
                                                   WHERE SyncId = @SyncId";

                            using (var command = new SQLiteCommand(updateQuery, connection))
                            {
                                command.Parameters.AddWithValue("@SyncId", well.SyncId);                            
                                command.Parameters.AddWithValue("@UTGInspectionId", ItemIdforImage);
                                await command.ExecuteNonQueryAsync();
                            }                          


                        }

                    }
                    else
                    {
                        throw new Exception($"{response.StatusCode} - {response.ReasonPhrase}");
                       
                    }
                }
                else
                {
                    throw new Exception($"{response.StatusCode} - {response.ReasonPhrase}");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Exception: {ex.Message}");
                throw;
            }
        }




        /// <summary>
        /// Writes selectedRow to UTGInspections and always marks the row NOT SYNCED;
        /// SendJsonDataAsync flips it to SYNCED after a successful post. No server id with isAdding
        /// inserts a new row; no server id with isEditing updates the row found by SyncId; a server
        /// id updates the row found by UTGInspectionId. With no server id and neither flag set,
        /// nothing is written. Errors are shown and swallowed, so SavetoServer goes on to post
        /// anyway.
        /// </summary>
        public void SaveLocally()
        {
            try
            {

                //Save Locally
                if (selectedRow.UTGInspectionId == 0)
                {
                    if (isAdding)
                    {

                        // The table's Inspect_Date, Inspect_Start_Date and Inspect_End_Date
                        // columns are fed from the record's Insp_Date, Insp_Start_Date and
                        // Insp_End_Date properties.
                        string queryRig = @"
INSERT INTO UTGInspections 
(SerialNumber, JobNo, InspectorId, ItemtypeId, StandardId,LocationId, SubcategoryId, CreatedBy, ModifiedBy,CreatedOn, ModifiedOn, SyncId, 
 ManufacturerId, Revision, ExecutedService, InspectLineSys, Wo , Inspect_Date, Next_Insp_Date, 
Inspect_Start_Date, Inspect_End_Date, TypeAndTag, Scope, Results,TestExamExecuted,OperationalDataId, SyncStatus) 
VALUES 
(@SerialNumber, @JobNo, @InspectorId, @ItemtypeId, @StandardId,@LocationId, @SubcategoryId, @CreatedBy, @ModifiedBy,@CreatedOn, @ModifiedOn, @SyncId, 
 @ManufacturerId, @Revision, @ExecutedService, @InspectLineSys, @Wo, @Inspect_Date,@Next_Insp_Date,@Inspect_Start_Date,@Inspect_End_Date, @TypeAndTag, @Scope, @Results,@TestExamExecuted, @OperationalDataId, @SyncStatus);";


                        // SQLite binds these by name, so their order is free, but each name must
                        // match a placeholder in the statement exactly.
                        var parameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@SerialNumber", selectedRow.SerialNumber),
                new SQLiteParameter("@JobNo", selectedRow.JobNo),
                new SQLiteParameter("@InspectorId", selectedRow.InspectorId),              
                new SQLiteParameter("@ItemtypeId", selectedRow.ItemtypeId),
                new SQLiteParameter("@StandardId", selectedRow.StandardId),
                new SQLiteParameter("@LocationId", selectedRow.LocationId),
                new SQLiteParameter("@SubcategoryId", selectedRow.SubcategoryId),               
                new SQLiteParameter("@CreatedOn", selectedRow.CreatedOn),
                new SQLiteParameter("@ModifiedOn", selectedRow.ModifiedOn),
                new SQLiteParameter("@CreatedBy", selectedRow.CreatedBy),
                new SQLiteParameter("@ModifiedBy", selectedRow.ModifiedBy),
                new SQLiteParameter("@SyncId", selectedRow.SyncId),
                new SQLiteParameter("@ManufacturerId", selectedRow.ManufacturerId),
                new SQLiteParameter("@Revision", selectedRow.Revision),
                new SQLiteParameter("@ExecutedService", selectedRow.ExecutedService),
                new SQLiteParameter("@InspectLineSys", selectedRow.InspectLineSys),
                new SQLiteParameter("@Wo", selectedRow.Wo),
                new SQLiteParameter("@Inspect_Date", selectedRow.Insp_Date),
                new SQLiteParameter("@Next_Insp_Date", selectedRow.Next_Insp_Date),               
                new SQLiteParameter("@Inspect_Start_Date", selectedRow.Insp_Start_Date),
                new SQLiteParameter("@Inspect_End_Date", selectedRow.Insp_End_Date),                             
                new SQLiteParameter("@TypeAndTag", selectedRow.TypeAndTag),
                new SQLiteParameter("@Scope", selectedRow.Scope),
                new SQLiteParameter("@Results", selectedRow.Results),
                new SQLiteParameter("@TestExamExecuted", selectedRow.TestExamExecuted),
                new SQLiteParameter("@OperationalDataId", selectedRow.OperationalDataId),
                new SQLiteParameter("@SyncStatus", "NOT SYNCED")


            };

                        // Any exception from DataAccess.ExecuteSQLParameterized lands in the catch
                        // at the end of this method.
                        DataAccess.ExecuteSQLParameterized(queryRig, parameters);

                    }
                    else if (isEditing)
                    {
                        // A record that was never synced has no server id, so its row is found by
                        // SyncId. UTGInspectionId is written back as 0 here, and OperationalDataId
                        // is not in this statement, so it keeps whatever the row already holds.
                        string query = @"
                        UPDATE UTGInspections SET
                            UTGInspectionId = @UTGInspectionId,
                            SerialNumber = @SerialNumber,
                            JobNo = @JobNo,
                            InspectorId = @InspectorId,
                            ItemtypeId = @ItemtypeId,
                            StandardId = @StandardId,
                            LocationId = @LocationId,
                            SubcategoryId = @SubcategoryId,
                            CreatedOn = @CreatedOn,
                            ModifiedOn = @ModifiedOn,
                            CreatedBy = @CreatedBy,
                            ModifiedBy = @ModifiedBy,                           
                            ManufacturerId = @ManufacturerId,
                            Revision = @Revision,
                            ExecutedService = @ExecutedService,
                            InspectLineSys = @InspectLineSys,
                            Wo = @Wo,
                            Inspect_Date = @Inspect_Date,
                            Next_Insp_Date = @Next_Insp_Date,
                            Inspect_Start_Date = @Inspect_Start_Date,
                            Inspect_End_Date = @Inspect_End_Date,
                            TypeAndTag = @TypeAndTag,
                            Scope = @Scope,
                            TestExamExecuted = @TestExamExecuted,
                            Results = @Results,
                            SyncStatus = @SyncStatus
                        WHERE SyncId = @SyncId";



                        var parameters = new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@SerialNumber", selectedRow.SerialNumber),
                            new SQLiteParameter("@JobNo", selectedRow.JobNo),
                            new SQLiteParameter("@InspectorId", selectedRow.InspectorId),
                         
                            new SQLiteParameter("@ItemtypeId", selectedRow.ItemtypeId),
                            new SQLiteParameter("@StandardId", selectedRow.StandardId),
                            new SQLiteParameter("@LocationId", selectedRow.LocationId),
                            new SQLiteParameter("@SubcategoryId", selectedRow.SubcategoryId),                         
                            new SQLiteParameter("@CreatedOn", selectedRow.CreatedOn),
                            new SQLiteParameter("@ModifiedOn", selectedRow.ModifiedOn),
                            new SQLiteParameter("@CreatedBy", selectedRow.CreatedBy),
                            new SQLiteParameter("@ModifiedBy", selectedRow.ModifiedBy),
                            new SQLiteParameter("@SyncId", selectedRow.SyncId),
                            new SQLiteParameter("@ManufacturerId", selectedRow.ManufacturerId),
                            new SQLiteParameter("@Revision", selectedRow.Revision),
                            new SQLiteParameter("@ExecutedService", selectedRow.ExecutedService),
                            new SQLiteParameter("@InspectLineSys", selectedRow.InspectLineSys),
                            new SQLiteParameter("@Wo", selectedRow.Wo),
                            new SQLiteParameter("@Inspect_Date", selectedRow.Insp_Date),
                            new SQLiteParameter("@Next_Insp_Date", selectedRow.Next_Insp_Date),
                            new SQLiteParameter("@Inspect_Start_Date", selectedRow.Insp_Start_Date),
                            new SQLiteParameter("@Inspect_End_Date", selectedRow.Insp_End_Date),
                            new SQLiteParameter("@TypeAndTag", selectedRow.TypeAndTag),
                            new SQLiteParameter("@Scope", selectedRow.Scope),
                            new SQLiteParameter("@TestExamExecuted", selectedRow.TestExamExecuted),
                            new SQLiteParameter("@Results", selectedRow.Results),
                            new SQLiteParameter("@SyncStatus", "NOT SYNCED"),
                            new SQLiteParameter("@UTGInspectionId", selectedRow.UTGInspectionId)
                        };

                        DataAccess.ExecuteSQLParameterized(query, parameters);
                    }
                }
                else if (selectedRow.UTGInspectionId != 0)
                {



                    // Once a server id exists it is the key, and SyncId becomes an ordinary column
                    // rewritten from selectedRow rather than a selector. OperationalDataId is
                    // again left as stored.
                    string query = @"
UPDATE UTGInspections SET
    SerialNumber = @SerialNumber,
    JobNo = @JobNo,
    InspectorId = @InspectorId,
    ItemtypeId = @ItemtypeId,
    StandardId = @StandardId,
    LocationId = @LocationId,
    SubcategoryId = @SubcategoryId,
    CreatedOn = @CreatedOn,
    ModifiedOn = @ModifiedOn,
    CreatedBy = @CreatedBy,
    ModifiedBy = @ModifiedBy,
    SyncId = @SyncId,
    ManufacturerId = @ManufacturerId,
    Revision = @Revision,
    ExecutedService = @ExecutedService,
    InspectLineSys = @InspectLineSys,
    Wo = @Wo,
    Inspect_Date = @Inspect_Date,
    Next_Insp_Date = @Next_Insp_Date,
    Inspect_Start_Date = @Inspect_Start_Date,
    Inspect_End_Date = @Inspect_End_Date,
    TypeAndTag = @TypeAndTag,
    Scope = @Scope,
    TestExamExecuted = @TestExamExecuted,
    Results = @Results,
    SyncStatus = @SyncStatus
WHERE UTGInspectionId = @UTGInspectionId";

                    var parameters = new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@SerialNumber", selectedRow.SerialNumber),
                            new SQLiteParameter("@JobNo", selectedRow.JobNo),
                            new SQLiteParameter("@InspectorId", selectedRow.InspectorId),
                      
                            new SQLiteParameter("@ItemtypeId", selectedRow.ItemtypeId),
                            new SQLiteParameter("@StandardId", selectedRow.StandardId),
                            new SQLiteParameter("@LocationId", selectedRow.LocationId),
                            new SQLiteParameter("@SubcategoryId", selectedRow.SubcategoryId),                      
                            new SQLiteParameter("@CreatedOn", selectedRow.CreatedOn),
                            new SQLiteParameter("@ModifiedOn", selectedRow.ModifiedOn),
                            new SQLiteParameter("@CreatedBy", selectedRow.CreatedBy),
                            new SQLiteParameter("@ModifiedBy", selectedRow.ModifiedBy),
                            new SQLiteParameter("@SyncId", selectedRow.SyncId),
                            new SQLiteParameter("@ManufacturerId", selectedRow.ManufacturerId),
                            new SQLiteParameter("@Revision", selectedRow.Revision),
                            new SQLiteParameter("@ExecutedService", selectedRow.ExecutedService),
                            new SQLiteParameter("@InspectLineSys", selectedRow.InspectLineSys),
                            new SQLiteParameter("@Wo", selectedRow.Wo),
                            new SQLiteParameter("@Inspect_Date", selectedRow.Insp_Date),
                            new SQLiteParameter("@Next_Insp_Date", selectedRow.Next_Insp_Date),
                            new SQLiteParameter("@Inspect_Start_Date", selectedRow.Insp_Start_Date),
                            new SQLiteParameter("@Inspect_End_Date", selectedRow.Insp_End_Date),
                            new SQLiteParameter("@TypeAndTag", selectedRow.TypeAndTag),
                            new SQLiteParameter("@Scope", selectedRow.Scope),
                            new SQLiteParameter("@TestExamExecuted", selectedRow.TestExamExecuted),
                            new SQLiteParameter("@Results", selectedRow.Results),
                            new SQLiteParameter("@SyncStatus", "NOT SYNCED"),
                            new SQLiteParameter("@UTGInspectionId", selectedRow.UTGInspectionId)
                        };

                    DataAccess.ExecuteSQLParameterized(query, parameters);


                }



            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception Error", ex.Message, "Error", 1);
            }
        }


        /// <summary>
        /// Returns the InspectorId of the first Login row, or 0 when the table is empty or the
        /// query fails. A NULL in that column makes Convert.ToInt32 throw, which also ends in 0
        /// after the error message.
        /// </summary>
        private int GetInspectorIdFromLocalDatabase()
        {
            int InspectorId = 0;
            try
            {

                string Query = "SELECT InspectorId FROM Login";
                DataTable dt = DataAccess.GetDataTable(Query);

                if (dt.Rows.Count > 0)
                {
                    // Get the InspectorId from the result
                    InspectorId = Convert.ToInt32(dt.Rows[0]["InspectorId"]);
                }
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception Error", ex.Message, "Error", 1);
            }
            return InspectorId;
        }

        /// <summary>
        /// Same pattern for the role: the first Login row is used, and an empty table or an error
        /// yields an empty string. A NULL Role also gives an empty string, since DBNull converts to
        /// empty text.
        /// </summary>
        private string GetUserRoleFromLocalDatabase()
        {
            string userRole = "";
            try
            {

                string Query = "SELECT Role FROM Login";
                DataTable dt = DataAccess.GetDataTable(Query);

                if (dt.Rows.Count > 0)
                {
                    // Get the Role from the result
                    userRole = dt.Rows[0]["Role"].ToString();
                }
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception Error", ex.Message, "Error", 1);
            }
            return userRole;
        }

        /// <summary>
        /// Looks up the name for the form's InspectorId property, not the combo's current
        /// selection. Returns null when no inspector matches or the query fails; the local
        /// InspectorName variable shadows the property of the same name, so the property is not set
        /// here.
        /// </summary>
        public string GetInspectorNameFromId()
        {
            string InspectorName = null;
            try
            {

                string Query = "SELECT InspectorName FROM Inspector WHERE InspectorId = @InspectorId";
                DataTable dt = GetDataTableParameterized(Query, "@InspectorId", InspectorId);

                if (dt.Rows.Count > 0)
                {
                    // Get the InspectorName from the result
                    InspectorName = dt.Rows[0]["InspectorName"].ToString();
                }
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception Error", ex.Message, "Error", 1);
            }
            return InspectorName;
        }

        /// <summary>
        /// Runs an unparameterized query and returns its table only when it has rows. An empty
        /// result and any exception both come back as null, so callers cannot tell them apart and
        /// must check for null.
        /// </summary>
        public DataTable RetrieveValuesForCombo(string query)
        {
            try
            {

                var dataTable = DataAccess.GetDataTable(query);
                if (dataTable.Rows.Count > 0)
                {
                    return dataTable;
                  
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Same contract as the public overload, but with one bound parameter, which keeps the item
        /// type id out of the SQL text.
        /// </summary>
        private DataTable RetrieveValuesForCombo(string query, string parameterName, object parameterValue)
        {
            try
            {
                var dataTable = GetDataTableParameterized(query, parameterName, parameterValue);
                if (dataTable.Rows.Count > 0)
                {
                    return dataTable;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Binds a single named parameter and fills a new DataTable. The data adapter opens the
        /// closed connection for the fill and closes it afterwards, so no explicit Open is needed;
        /// the using blocks dispose the command and connection.
        /// </summary>
        private static DataTable GetDataTableParameterized(string query, string parameterName, object parameterValue)
        {
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            using (var command = new SQLiteCommand(query, connection))
            {
                command.Parameters.AddWithValue(parameterName, parameterValue);
                var dataTable = new DataTable();
                using (var adapter = new SQLiteDataAdapter(command))
                {
                    adapter.Fill(dataTable);
                }
                return dataTable;
            }
        }

        /// <summary>
        /// The caller cannot await this method, and the form closes from here once saving finishes.
        /// Exceptions are caught below and shown, and the form closes too.
        /// </summary>
        public async void SavetoServer()
        {
            try
            {


                // Connectivity is checked once here; if the link drops afterwards, the failing
                // post throws into the catch below and the local row stays NOT SYNCED.
                if (InternetChecker.CheckForInternetConnection())
                {
                    //Show Loading
                    loadingGrid.Visibility = Visibility.Visible;


                    // The order is fixed: the local row must exist before SendJsonDataAsync so the
                    // reply can find it by SyncId, and the inspection must be posted before the
                    // pictures so ItemIdforImage holds the server id they attach to.
                    SaveLocally();
                    await SendJsonDataAsync();
                    // Passes the fresh server id when one came back, else the record's own id;
                    // UploadImagesAsync makes the same choice again for each picture.
                    await UploadImagesAsync(ItemIdforImage != 0 ? ItemIdforImage : selectedRow.UTGInspectionId);



                    MyMessage.Show("Sent", "Data Sent to Server", "Done", 1);

                    // Refreshes inspection data through ItemInspectionService after the success
                    // message, so a failure here still reaches the catch even though the user was
                    // already told the data was sent.
                    await ItemInspectionService.UTG_Item_InspectionsApi();

                  


                    //Hide Loading
                    loadingGrid.Visibility = Visibility.Hidden;
                    Close();
                }
                else
                {

                    // Offline, the row is saved NOT SYNCED and UploadImagesAsync takes its offline
                    // branch, which only re-marks each panel picture NOT SYNCED and stores its
                    // comment.
                    SaveLocally();
                    await UploadImagesAsync(ItemIdforImage != 0 ? ItemIdforImage : selectedRow.UTGInspectionId);
                    MyMessage.Show("No Internet", "Data Saved Locally, Internet Connection is not available - Try again ", "Error", 1);


                    Close();

                }
            }
            catch (Exception Ex)
            {
                // MyMessageBox.Checker is set to 1 only while this message is shown and reset to 0
                // afterwards. The overlay is hidden and the form closes even after a failure, so
                // the user must reopen the record to retry.
                MyMessageBox.Checker = 1;
                MyMessage.Show("Exception Error", Ex.Message, "Error", 1);
                MyMessageBox.Checker = 0;
                loadingGrid.Visibility = Visibility.Hidden;
                Close();
            }
        }

        /// <summary>
        /// Copies controls into selectedRow. Combo ids are written only when a selection exists, so
        /// a cleared combo keeps the id already in the record; text boxes and dates are always
        /// copied, so an empty box becomes an empty string.
        /// </summary>
        public void Save()
        {

            // The value is a long when picked from the Inspector table, or the record's int
            // InspectorId as FetchData set it, so it is converted rather than unboxed.
            if (CmboInspector.SelectedValue != null)
                selectedRow.InspectorId = Convert.ToInt32(CmboInspector.SelectedValue);

        


            // Unboxes directly, so this throws if the item type value is not a boxed int.
            if (ItemTypeComboBox.SelectedValue != null)
                selectedRow.ItemtypeId = (int)ItemTypeComboBox.SelectedValue;


           

            // Unboxing a boxed int to int? succeeds, so these casts accept the ManufactureId and
            // StandardID values the filtered lists provide.
            if (cmboManufacturer.SelectedValue != null)
                selectedRow.ManufacturerId = (int?)cmboManufacturer.SelectedValue;

            if (cmboStandard.SelectedValue != null)
                selectedRow.StandardId = (int?)cmboStandard.SelectedValue;

            // Convert.ToInt32 accepts the location id whether it arrives as an int or another
            // numeric type.
            if (CombLocations.SelectedValue != null)
                selectedRow.LocationId = Convert.ToInt32(CombLocations.SelectedValue);


            selectedRow.SerialNumber = txtSerialNumber.Text;
            selectedRow.Revision = txtRevision.Text;
            selectedRow.ExecutedService = txtExecutedService.Text;
            selectedRow.InspectLineSys = txtInspectLineSys.Text;
            selectedRow.Wo = txtWO.Text;
            selectedRow.Results = txtResult.Text;
            selectedRow.Scope = txtScope.Text;
            selectedRow.TestExamExecuted = txtTestExamExecuted.Text;
            selectedRow.TypeAndTag = TypeandTagTextbox.Text;

            // A cleared picker stores null here rather than DateTime.MinValue, even for a record
            // that was loaded with MinValue.
            selectedRow.Insp_Date = insp_Date.SelectedDate ?? (DateTime?)null;
            selectedRow.Next_Insp_Date = next_insp_Date.SelectedDate ?? (DateTime?)null;

            selectedRow.Insp_Start_Date = insp_start_Date.SelectedDate ?? (DateTime?)null;
            selectedRow.Insp_End_Date = insp_end_Date.SelectedDate ?? (DateTime?)null;
        }

        public void Add()
        {
        }

        private void TxtSerialN_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(txtSerialNumber.Text))
            {
                string filteredText = txtSerialNumber.Text;

                // Update the TextBox text if it has changed
                if (filteredText != txtSerialNumber.Text)
                {
                    txtSerialNumber.Text = filteredText;
                    txtSerialNumber.CaretIndex = filteredText.Length; // Keep the caret at the end
                }
            }

        }

        /// <summary>
        /// All over an empty string returns true, so an empty input counts as valid; "AB12" passes
        /// and "AB-12" fails on the hyphen. char.IsLetterOrDigit accepts any Unicode letter or
        /// digit, not only ASCII.
        /// </summary>
        private bool IsValidSerialNumber(string input)
        {
            // Check if the input contains only alphabetic and numeric characters
            return input.All(char.IsLetterOrDigit);
        }


        /// <summary>
        /// Sets UTGInspectionId on every row whose SyncId equals the one the server echoed. Errors
        /// are shown in a message box and not rethrown.
        /// </summary>
        private async Task UpdateInspectionIdInDatabaseAsync(int syncid, int entityId)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE UTGInspections SET UTGInspectionId = @entityId WHERE SyncId = @syncid";

                    using (var command = new SQLiteCommand(updateQuery, connection))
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

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }


        //Pictures
        private async void UploadImage_Click(object sender, RoutedEventArgs e)
        {
            // Lets the user pick several images. The limit counts pictures already in the panel:
            // with 6 shown, picking 3 makes 9 and all three are refused, while picking 2 reaches
            // exactly 8 and is allowed.
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "Image files (*.png;*.jpeg;*.jpg)|*.png;*.jpeg;*.jpg",
                Multiselect = true
            };

            if (openFileDialog.ShowDialog() == true)
            {
                int existingImagesCount = SelectedImagesPanel.Count;
                string[] selectedFileNames = openFileDialog.FileNames;

                if (existingImagesCount + selectedFileNames.Length > 8)
                {
                    ImageLimitMessage.Text = "Maximum 8 images are allowed.";
                    ImageLimitMessage.Visibility = Visibility.Visible;
                    return;
                }

                ImageLimitMessage.Visibility = Visibility.Collapsed;

                // Files are inserted one at a time and awaited; each insert takes MAX+1 over the
                // picture table as its SyncId, so running them together could give two pictures
                // the same SyncId. A path already in the panel is skipped, and the file name
                // without extension becomes the initial comment.
                foreach (string fileName in selectedFileNames)
                {
                    string comment = Path.GetFileNameWithoutExtension(fileName);

                    if (SelectedImagesPanel.Any(x => x.PicturePath == fileName))
                        continue;

                    await InsertImageToDatabaseAsync(fileName, comment);
                }
            }
        }
        /// <summary>
        /// Builds a picture record, shows it in the panel and inserts it into
        /// UTG_InspectionItem_Pictures as NOT SYNCED at once rather than on save. The two branches
        /// differ only in UTGItemMasterId: adding uses the SyncId the new inspection will receive,
        /// editing uses the record's current SyncId. With neither flag set nothing happens.
        /// </summary>
        private async Task InsertImageToDatabaseAsync(string fileName, string comment)
        {
            if (isAdding)
            {
                // Example: a picture table maximum SyncId of 17 and an inspection maximum of 41
                // give this picture SyncId 18 and UTGItemMasterId 42, the SyncId btnSave_Click
                // later assigns the new inspection.
                int newSyncId = await GetNextSyncIdAsyncPicture();
                var ItemInspectionSyncId = await GetNextSyncIdAsync();

             
                // ConvertImageToBase64 returns null on a read error, and that null is stored as
                // the picture data without stopping the insert.
                string imgByteArray = await ConvertImageToBase64(fileName);
                base64img = imgByteArray;

                // For a new record UTGInspectionId is ItemIdforImage, which is 0 until
                // SendJsonDataAsync succeeds, so pictures picked before the first save are stored
                // with 0 and linked only by UTGItemMasterId until the upload writes the server id.
                UTG_InspectionItems_Pictures imageDetails = new UTG_InspectionItems_Pictures
                {
                    SyncId = newSyncId.ToString(),
                    PictureId = 0,
                    PicturePath = fileName,
                    Picture = Path.GetFileName(fileName),
                    UTGInspectionId = (selectedRow.UTGInspectionId == 0) ? ItemIdforImage : selectedRow.UTGInspectionId,
                    ImageBase64 = imgByteArray,
                    CreatedOn = DateTime.Now,
                    ModifiedOn = DateTime.Now,
                    ThumbnailPath = "",
                    CreatedById = LoginModel.ID,
                    ModifiedById = LoginModel.ID,
                    Comments = comment,
                    UTGItemMasterId = Convert.ToInt32(ItemInspectionSyncId),
                };
                // The panel is updated before the row is written, so if the insert throws, the
                // picture is visible without a local row.
                SelectedImagesPanel.Add(imageDetails);

                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string insertQuery = @"INSERT INTO UTG_InspectionItem_Pictures(
        SyncId, PictureId, PicturePath, Picture, UTGInspectionId,
        ImageBase64, CreatedOn, ModifiedOn, ThumbnailPath,
        CreatedById, ModifiedById, SyncStatus,Comments, UTGItemMasterId)
    VALUES (
        @SyncId, @PictureId, @PicturePath, @Picture, @UTGInspectionId,
        @ImageBase64, @CreatedOn, @ModifiedOn, @ThumbnailPath,
        @CreatedById, @ModifiedById, @SyncStatus,@Comments, @UTGItemMasterId)";

                    using (var command = new SQLiteCommand(insertQuery, connection))
                    {
                        command.Parameters.AddWithValue("@SyncId", imageDetails.SyncId);
                        command.Parameters.AddWithValue("@PictureId", imageDetails.PictureId);
                        command.Parameters.AddWithValue("@PicturePath", imageDetails.PicturePath);
                        command.Parameters.AddWithValue("@Picture", imageDetails.Picture);
                        command.Parameters.AddWithValue("@UTGInspectionId", imageDetails.UTGInspectionId);
                        command.Parameters.AddWithValue("@ImageBase64", imageDetails.ImageBase64);
                        command.Parameters.AddWithValue("@CreatedOn", imageDetails.CreatedOn);
                        command.Parameters.AddWithValue("@ModifiedOn", imageDetails.ModifiedOn);
                        command.Parameters.AddWithValue("@ThumbnailPath", imageDetails.ThumbnailPath);
                        command.Parameters.AddWithValue("@CreatedById", imageDetails.CreatedById);
                        command.Parameters.AddWithValue("@ModifiedById", imageDetails.ModifiedById);
                        command.Parameters.AddWithValue("@UTGItemMasterId", imageDetails.UTGItemMasterId);
                        command.Parameters.AddWithValue("@Comments", imageDetails.Comments);
                        command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");

                        await command.ExecuteNonQueryAsync();

                    }

                }


            }
            else if (isEditing)
            {
                // Editing ties the picture to the record's current SyncId; Convert.ToInt32 gives 0
                // for a null SyncId and throws for a non-numeric one.
                int newSyncId = await GetNextSyncIdAsyncPicture();


                string imgByteArray = await ConvertImageToBase64(fileName);
                base64img = imgByteArray;

                UTG_InspectionItems_Pictures imageDetails = new UTG_InspectionItems_Pictures
                {
                    SyncId = newSyncId.ToString(),
                    PictureId = 0,
                    PicturePath = fileName,
                    Picture = Path.GetFileName(fileName),
                    UTGInspectionId = (selectedRow.UTGInspectionId == 0) ? ItemIdforImage : selectedRow.UTGInspectionId,
                    ImageBase64 = imgByteArray,
                    CreatedOn = DateTime.Now,
                    ModifiedOn = DateTime.Now,
                    ThumbnailPath = "",
                    CreatedById = LoginModel.ID,
                    ModifiedById = LoginModel.ID,
                    Comments = comment,
                    UTGItemMasterId = Convert.ToInt32(selectedRow.SyncId),
                };
                SelectedImagesPanel.Add(imageDetails);

                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string insertQuery = @"INSERT INTO UTG_InspectionItem_Pictures(
        SyncId, PictureId, PicturePath, Picture, UTGInspectionId,
        ImageBase64, CreatedOn, ModifiedOn, ThumbnailPath,
        CreatedById, ModifiedById, SyncStatus,Comments, UTGItemMasterId)
    VALUES (
        @SyncId, @PictureId, @PicturePath, @Picture, @UTGInspectionId,
        @ImageBase64, @CreatedOn, @ModifiedOn, @ThumbnailPath,
        @CreatedById, @ModifiedById, @SyncStatus,@Comments, @UTGItemMasterId)";

                    using (var command = new SQLiteCommand(insertQuery, connection))
                    {
                        command.Parameters.AddWithValue("@SyncId", imageDetails.SyncId);
                        command.Parameters.AddWithValue("@PictureId", imageDetails.PictureId);
                        command.Parameters.AddWithValue("@PicturePath", imageDetails.PicturePath);
                        command.Parameters.AddWithValue("@Picture", imageDetails.Picture);
                        command.Parameters.AddWithValue("@UTGInspectionId", imageDetails.UTGInspectionId);
                        command.Parameters.AddWithValue("@ImageBase64", imageDetails.ImageBase64);
                        command.Parameters.AddWithValue("@CreatedOn", imageDetails.CreatedOn);
                        command.Parameters.AddWithValue("@ModifiedOn", imageDetails.ModifiedOn);
                        command.Parameters.AddWithValue("@ThumbnailPath", imageDetails.ThumbnailPath);
                        command.Parameters.AddWithValue("@CreatedById", imageDetails.CreatedById);
                        command.Parameters.AddWithValue("@ModifiedById", imageDetails.ModifiedById);
                        command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");
                        command.Parameters.AddWithValue("@Comments", imageDetails.Comments);
                        command.Parameters.AddWithValue("@UTGItemMasterId", imageDetails.UTGItemMasterId);
                        await command.ExecuteNonQueryAsync();
                    }

                }



            }



        }

        /// <summary>
        /// Deletes every picture row with this exact path, across all inspections, since the path
        /// is the only filter.
        /// </summary>
        private async Task DeleteImageFromDatabaseAsync(string filePath)
        {
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string deleteQuery = "DELETE FROM UTG_InspectionItem_Pictures WHERE PicturePath = @PicturePath";

                using (var command = new SQLiteCommand(deleteQuery, connection))
                {
                    command.Parameters.AddWithValue("@PicturePath", filePath);

                    await command.ExecuteNonQueryAsync();
                }
            }
        }



        /// <summary>
        /// Next picture SyncId as MAX+1, with CAST making the comparison numeric. If the maximum
        /// does not fit in an int, int.TryParse fails and the result falls back to 1.
        /// </summary>
        private async Task<int> GetNextSyncIdAsyncPicture()
        {
            int maxSyncId = 0;

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM UTG_InspectionItem_Pictures";

                using (var command = new SQLiteCommand(query, connection))
                {
                    object result = await command.ExecuteScalarAsync();

                    // A NULL maximum from an empty table skips parsing and leaves 0, so the first
                    // SyncId handed out is 1.
                    if (result != DBNull.Value && result != null)
                    {
                        string syncIdString = result.ToString();


                        // Try to convert to int
                        if (int.TryParse(syncIdString, out int parsedSyncId))
                        {
                            maxSyncId = parsedSyncId;
                        }
                    }
                }
            }

            return maxSyncId + 1; // Return the next SyncId
        }

        /// <summary>
        /// Same MAX+1 rule over UTGInspections, returned as an int; it matches the string
        /// GetNextSyncIdFromUTGInspections produces as long as the maximum fits in an int.
        /// </summary>
        private async Task<int> GetNextSyncIdAsync()
        {
            int maxSyncId = 0;

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM UTGInspections";

                using (var command = new SQLiteCommand(query, connection))
                {
                    object result = await command.ExecuteScalarAsync();

                    if (result != DBNull.Value && result != null)
                    {
                        string syncIdString = result.ToString();


                        // Try to convert to int
                        if (int.TryParse(syncIdString, out int parsedSyncId))
                        {
                            maxSyncId = parsedSyncId;
                        }
                    }
                }
            }

            return maxSyncId + 1; // Return the next SyncId
        }

        /// <summary>
        /// Stores the server's PictureId on the row found by SyncId. Errors are shown and not
        /// rethrown, so UploadImagesAsync continues to its SYNCED update.
        /// </summary>
        private async Task UpdatePictureIdInDatabaseAsync(int syncid, int entityId)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE UTG_InspectionItem_Pictures SET PictureId = @entityId WHERE SyncId = @syncid";

                    using (var command = new SQLiteCommand(updateQuery, connection))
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
        /// Reads the whole file into a buffer sized to its length and returns it Base64-encoded at
        /// four characters per three bytes, so a 3,000-byte image becomes 4,000 characters. Any
        /// failure, such as a missing or locked file, returns null after a console message.
        /// </summary>
        private async Task<string> ConvertImageToBase64(string imagePath)
        {
            try
            {

                using (var fileStream = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.Read, bufferSize: 4096, useAsync: true))
                {
                    byte[] imageBytes = new byte[fileStream.Length];
                    await fileStream.ReadAsync(imageBytes, 0, imageBytes.Length);
                    return Convert.ToBase64String(imageBytes);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error converting image to Base64: " + ex.Message);
                return null;
            }
        }


        /// <summary>
        /// Fires both on a user choice and when FetchData sets the item type. A UTG_ItemTypes
        /// selection refills both dependent combos; anything else, including a cleared selection,
        /// empties Manufactures and shows a message.
        /// </summary>
        private void ItemTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (ItemTypeComboBox.SelectedItem is UTG_ItemTypes selectedItem)
            {
                int itemTypeId = selectedItem.ItemTypeID;

                // Populate Manufacturer and Standard based on the selected ItemTypeId
                PopulateManufacturers(itemTypeId);
                PopulateStandards(itemTypeId);
            }
            else
            {
                Manufactures?.Clear();

                // Handle the case where the item is not of expected type
                MessageBox.Show("Selected item is null or of incorrect type.");
            }
        }

        /// <summary>
        /// Clears the constructor-loaded Manufactures table, then assigns the filtered list
        /// straight to ItemsSource, so from the first item type selection on the combo offers only
        /// manufacturers linked to that type. SelectedValuePath makes SelectedValue the
        /// ManufactureId that btnSave_Click and Save cast.
        /// </summary>
        public void PopulateManufacturers(int itemTypeId)
        {
            // Clear existing manufacturers
            Manufactures?.Clear();

            // Fetch manufacturers from the database for the given ItemTypeId
            List<UTG_Manufactures> manufacturersForItemType = GetManufacturersForItemType(itemTypeId);

            // Populate Manufacturer ComboBox
            cmboManufacturer.ItemsSource = manufacturersForItemType;
            cmboManufacturer.SelectedValuePath = "ManufactureId"; // Set the property you want as value
            cmboManufacturer.DisplayMemberPath = "ManufactureName"; // Set the property you want to be displayed

        }

        /// <summary>
        /// Same pattern for standards: the filtered list replaces ItemsSource and SelectedValue
        /// becomes the StandardID.
        /// </summary>
        public void PopulateStandards(int itemTypeId)
        {
            // Clear existing standards
            Standards?.Clear();

            // Fetch standards from the database for the given ItemTypeId
            List<UTG_Standards> standardsForItemType = GetStandardsForItemType(itemTypeId);

            // Populate Standard ComboBox
            cmboStandard.ItemsSource = standardsForItemType;
            cmboStandard.SelectedValuePath = "StandardID"; // Set the property you want as value
            cmboStandard.DisplayMemberPath = "Name"; // Set the property you want to be displayed
        }

        /// <summary>
        /// Reads ItemTypeManufacturer rows for the item type. Because the helper returns null for
        /// no rows, an item type with no manufacturers gives an empty list and an empty combo.
        /// </summary>
        private List<UTG_Manufactures> GetManufacturersForItemType(int itemTypeId)
        {
            // Initialize an empty list
            List<UTG_Manufactures> manufacturers = new List<UTG_Manufactures>();

            // Fetch data from the ItemTypeManufacturer table where ItemTypeId matches the given itemTypeId
            DataTable manufacturerDataTable = RetrieveValuesForCombo("SELECT * FROM ItemTypeManufacturer WHERE ItemtypeId = @ItemtypeId", "@ItemtypeId", itemTypeId);

            if (manufacturerDataTable != null)
            {
                foreach (DataRow row in manufacturerDataTable.Rows)
                {
                    manufacturers.Add(new UTG_Manufactures
                    {
                        ManufactureId = row["ManufactureId"] != DBNull.Value ? Convert.ToInt32(row["ManufactureId"]) : 0,
                        ManufactureName = row["ManufactureName"] != DBNull.Value ? Convert.ToString(row["ManufactureName"]) : string.Empty,
                        SyncId = row["SyncId"] != DBNull.Value ? Convert.ToString(row["SyncId"]) : string.Empty,
                        ItemtypeId = row["ItemtypeId"] != DBNull.Value ? Convert.ToInt32(row["ItemtypeId"]) : 0
                    });
                }
            }

            return manufacturers;
        }
     


        /// <summary>
        /// Reads Standard rows for the item type with the same null handling; NULL numeric columns
        /// become 0 and NULL text becomes empty.
        /// </summary>
        private List<UTG_Standards> GetStandardsForItemType(int itemTypeId)
        {
            // Initialize an empty list
            List<UTG_Standards> standards = new List<UTG_Standards>();

            // Fetch data from the Standard table where ItemTypeId matches the given itemTypeId
            DataTable standardsDataTable = RetrieveValuesForCombo("SELECT * FROM Standard WHERE ItemtypeID = @ItemtypeID", "@ItemtypeID", itemTypeId);

            if (standardsDataTable != null)
            {
                foreach (DataRow row in standardsDataTable.Rows)
                {
                    standards.Add(new UTG_Standards
                    {
                        StandardID = row["StandardID"] != DBNull.Value ? Convert.ToInt32(row["StandardID"]) : 0,
                        Standardtypeid = row["Standardtypeid"] != DBNull.Value ? Convert.ToInt32(row["Standardtypeid"]) : 0,                      
                        SyncId = row["SyncId"] != DBNull.Value ? Convert.ToString(row["SyncId"]) : string.Empty,
                        Name = row["Name"] != DBNull.Value ? Convert.ToString(row["Name"]) : string.Empty,
                        ItemtypeID = row["ItemtypeId"] != DBNull.Value ? Convert.ToInt32(row["ItemtypeId"]) : 0
                    });
                }
            }

            return standards;
        }


        /// <summary>
        /// Replaces the panel contents with this inspection's pictures. The collection is cleared
        /// and refilled rather than replaced, because ImagesPanel is bound to this instance; the
        /// IsDeleted filter repeats the query's own condition.
        /// </summary>
        public void LoadImages(int inspectionId, string syncId)
        {
            try
            {
                var images = RetrievePicturesForInspections(inspectionId, syncId);
                SelectedImagesPanel.Clear();

                foreach (var image in images.Where(p => p.IsDeleted == 0 || p.IsDeleted == null))
                {
                    SelectedImagesPanel.Add(image);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading images: " + ex.Message, "Error",
                               MessageBoxButton.OK, MessageBoxImage.Error);
            }



        }


        /// <summary>
        /// Chooses the key by what the record has: a server id selects pictures by UTGInspectionId,
        /// otherwise the inspection's SyncId is matched against UTGItemMasterId, the link
        /// InsertImageToDatabaseAsync writes for records without a server id. Soft-deleted rows are
        /// excluded either way.
        /// </summary>
        public static ObservableCollection<UTG_InspectionItems_Pictures> RetrievePicturesForInspections(int inspectionId, string syncId)
        {
            ObservableCollection<UTG_InspectionItems_Pictures> pictures = new ObservableCollection<UTG_InspectionItems_Pictures>();

            using (SQLiteConnection con = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                con.Open();


                string query;
                var command = new SQLiteCommand();
                command.Connection = con;


                if (inspectionId != 0)
                {
                    query = @"SELECT SyncId, PictureId, PicturePath, Picture, UTGInspectionId, ImageBase64, CreatedOn, ModifiedOn, ThumbnailPath, CreatedById, ModifiedById, Comments, IsDeleted FROM UTG_InspectionItem_Pictures WHERE UTGInspectionId = @InspectionId AND (IsDeleted = 0 OR IsDeleted IS NULL)";
                    command.CommandText = query;
                    command.Parameters.AddWithValue("@InspectionId", inspectionId);
                }
                else
                {                
                    query = @"SELECT SyncId, PictureId, PicturePath, Picture, UTGInspectionId, ImageBase64, CreatedOn, ModifiedOn, ThumbnailPath, CreatedById, ModifiedById, Comments, IsDeleted FROM UTG_InspectionItem_Pictures WHERE UTGItemMasterId = @UTGItemMasterId AND (IsDeleted = 0 OR IsDeleted IS NULL)";
                    command.CommandText = query;                   
                    command.Parameters.AddWithValue("@UTGItemMasterId", syncId);
                }


               

                // Each row's PicturePath is loaded as an absolute file URI into a BitmapImage; a
                // relative or malformed path throws, which stops the remaining rows and is
                // reported by LoadImages.
                SQLiteDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    UTG_InspectionItems_Pictures picture = new UTG_InspectionItems_Pictures
                    {

                        SyncId = reader["SyncId"] != DBNull.Value ? reader["SyncId"].ToString() : string.Empty,
                        PictureId = reader["PictureId"] != DBNull.Value ? Convert.ToInt32(reader["PictureId"]) : 0,
                        PicturePath = reader["PicturePath"] != DBNull.Value ? reader["PicturePath"].ToString() : string.Empty,
                        BitmapImage = reader["PicturePath"] != DBNull.Value ? new BitmapImage(new Uri(reader["PicturePath"].ToString(), UriKind.Absolute)) : null,
                        Picture = reader["Picture"] != DBNull.Value ? reader["Picture"].ToString() : string.Empty,
                        UTGInspectionId = reader["UTGInspectionId"] != DBNull.Value ? Convert.ToInt32(reader["UTGInspectionId"]) : 0,
                        ImageBase64 = reader["ImageBase64"] != DBNull.Value ? reader["ImageBase64"].ToString() : string.Empty,
                        CreatedOn = reader["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(reader["CreatedOn"]) : DateTime.MinValue,
                        ModifiedOn = reader["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(reader["ModifiedOn"]) : DateTime.MinValue,
                        ThumbnailPath = reader["ThumbnailPath"] != DBNull.Value ? reader["ThumbnailPath"].ToString() : string.Empty,
                        CreatedById = reader["CreatedById"] != DBNull.Value ? reader["CreatedById"].ToString() : string.Empty,
                        ModifiedById = reader["ModifiedById"] != DBNull.Value ? reader["ModifiedById"].ToString() : string.Empty,
                        Comments = reader["Comments"] != DBNull.Value ? reader["Comments"].ToString() : string.Empty,
                        IsDeleted = reader["IsDeleted"] != DBNull.Value ? Convert.ToInt32(reader["IsDeleted"]) : 0,
                    };
                    pictures.Add(picture);
                }
            }

            return pictures;
        }

        /// <summary>
        /// When online, posts the full picture, data included, to the delete endpoint and deletes
        /// the local row only after a success status. Offline, only a picture with PictureId 0 is
        /// removed; one known to the server is refused with a warning.
        /// </summary>
        private async Task<bool> DeleteImageAsync(UTG_InspectionItems_Pictures picture)
        {


            // Check network connection
            bool isOnline = InternetChecker.CheckForInternetConnection();

            if (isOnline)
            {
                // If online, call the delete API
                HttpClient client = new HttpClient();
                string apiUrl = Settings.Default.IP + "/api/UTGItemPictures/DeleteUTGItemImage";

                // Create payload with the picture details
                var requestPayload = new
                {
                    Pictures = new List<object>
                    {
                        new
                        {
                            SyncId = picture.SyncId,
                            PictureId = picture.PictureId,
                            PicturePath = picture.PicturePath,
                            Picture = picture.Picture,
                            UTGInspectionId = picture.UTGInspectionId,
                            ImageBase64 = picture.ImageBase64,
                            CreatedOn = picture.CreatedOn,
                            ModifiedOn = picture.ModifiedOn,
                            ThumbnailPath = picture.ThumbnailPath,
                            CreatedById = picture.CreatedById,
                            ModifiedById = picture.ModifiedById,
                            Comments = picture.Comments
                        }
                    }
                };

                string jsonPayload = JsonConvert.SerializeObject(requestPayload);
                StringContent content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                try
                {
                    HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {


                        // Now delete from local database
                        using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                        {
                            connection.Open();

                            // A PictureId of 0 means the server never assigned one, so only the
                            // SyncId identifies the local row.
                            if (picture.PictureId == 0)
                            {
                                SQLiteCommand command = new SQLiteCommand("DELETE FROM UTG_InspectionItem_Pictures WHERE SyncId = @SyncId", connection);
                                command.Parameters.AddWithValue("@SyncId", picture.SyncId);
                                command.ExecuteNonQuery();
                            }
                            else
                            {
                                SQLiteCommand command = new SQLiteCommand("DELETE FROM UTG_InspectionItem_Pictures WHERE PictureId = @PictureId", connection);
                                command.Parameters.AddWithValue("@PictureId", picture.PictureId);
                                command.ExecuteNonQuery();
                            }

                        }                       

                        return true; // Success
                    }
                    else
                    {
                        MessageBox.Show($"Error deleting image: {response.StatusCode} - {response.ReasonPhrase}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false; // API call failed
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Exception: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }
            else
            {
                // If offline
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    connection.Open();

                    if (picture.PictureId == 0)
                    {
                        // This is a new image that was only saved locally
                        // We can hard delete it immediately
                        SQLiteCommand command = new SQLiteCommand("DELETE FROM UTG_InspectionItem_Pictures WHERE SyncId = @SyncId", connection);
                        command.Parameters.AddWithValue("@SyncId", picture.SyncId);
                        command.ExecuteNonQuery();
                        return true;
                    }
                    else
                    {
                        // This image exists on the server
                        // We can't hard delete it while offline, so inform the user
                        MessageBox.Show("Cannot delete picture offline because it is saved on the server.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                }
            }
        }
        /// <summary>
        /// Online, posts each picture in the panel as its own request with a one-element Pictures
        /// list, attached to the server inspection id, and on a usable reply stores the returned
        /// PictureId and marks the row SYNCED. A failure status only shows a message and moves to
        /// the next picture; a thrown exception leaves the loop and reaches SavetoServer's catch.
        /// Offline, each panel picture is re-marked NOT SYNCED and its comment saved.
        /// </summary>
        public async Task UploadImagesAsync(int ItemId)
        {
           
            if (InternetChecker.CheckForInternetConnection())
            {

                foreach (var imageDetails in SelectedImagesPanel)
                {

                    var payload = new
                    {
                        Pictures = new ObservableCollection<UTG_InspectionItems_Pictures>
        {
            new UTG_InspectionItems_Pictures
            {
                SyncId = imageDetails.SyncId,
               
                PictureId = imageDetails.PictureId,
                PicturePath = imageDetails.PicturePath,
                Picture = imageDetails.Picture,
                UTGInspectionId =(selectedRow.UTGInspectionId==0)? ItemIdforImage: selectedRow.UTGInspectionId,
                ImageBase64 = imageDetails.ImageBase64,
                CreatedOn = imageDetails.CreatedOn,
                ModifiedOn = imageDetails.ModifiedOn,
                ThumbnailPath = imageDetails.ThumbnailPath,
                CreatedById = imageDetails.CreatedById,
                ModifiedById = imageDetails.ModifiedById,
                Comments = imageDetails.Comments,
            }
        }
                    };

                    using (HttpClient httpClient = new HttpClient())
                    {
                        string jsonData = JsonConvert.SerializeObject(payload);
                        string apiUrl = Settings.Default.IP + "/api/UTGItemPictures/saveUTG_itemPictures";

                        StringContent content = new StringContent(jsonData, Encoding.UTF8, "application/json");

                        HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);

                        if (response.IsSuccessStatusCode)
                        {
                            string responseContent = await response.Content.ReadAsStringAsync();
                            var responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                            if (responseObject != null && responseObject.Count > 0)
                            {
                                // The server's SyncId locates the row for the PictureId update,
                                // while the SYNCED update below uses the local picture's SyncId;
                                // both reach the same row only when the server echoes the SyncId
                                // it was sent.
                                var well = responseObject[0];
                                int entityId = well.EntityId;

                                await UpdatePictureIdInDatabaseAsync(well.SyncId, entityId);
                                // Save images to the DB

                                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                                {
                                    await connection.OpenAsync();

                                    string updateQuery = @"UPDATE UTG_InspectionItem_Pictures
                                                   SET SyncStatus = 'SYNCED',
                                                       UTGInspectionId = @UTGInspectionId
                                                   WHERE SyncId = @SyncId";

                                    using (var command = new SQLiteCommand(updateQuery, connection))
                                    {
                                        command.Parameters.AddWithValue("@SyncId", imageDetails.SyncId);
                                        // Writes the inspection's server id onto the picture row
                                        // as well, replacing the 0 that pictures of a new record
                                        // were stored with.
                                        command.Parameters.AddWithValue("@UTGInspectionId", (selectedRow.UTGInspectionId == 0) ? ItemIdforImage : selectedRow.UTGInspectionId);
                                      
                                        await command.ExecuteNonQueryAsync();
                                    }

                                }

                            }
                        }
                        else
                        {
                            MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                        }
                    }


                }
            }
            else
            {
                foreach (var imageDetails in SelectedImagesPanel)
                {
                
                    using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                    {
                        await connection.OpenAsync();

                        string updateQuery = @"UPDATE UTG_InspectionItem_Pictures
                                       SET SyncStatus = 'NOT SYNCED',
                                           Comments = @Comments
                                       WHERE SyncId = @SyncId";

                        using (var command = new SQLiteCommand(updateQuery, connection))
                        {
                            command.Parameters.AddWithValue("@Comments", imageDetails.Comments);
                            command.Parameters.AddWithValue("@SyncId", imageDetails.SyncId);
                            await command.ExecuteNonQueryAsync();
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Marks a picture deleted. Online it calls the soft delete endpoint and records SYNCED on
        /// success; a failure status still marks it deleted locally as NOT SYNCED and returns true.
        /// Offline it marks it locally. Only a thrown exception, such as a network error during the
        /// post, returns false with no local change.
        /// </summary>
        private async Task<bool> SoftDeletePictureAsync(UTG_InspectionItems_Pictures picture)
        {
            try
            {
                // Check if we're online
                bool isOnline = InternetChecker.CheckForInternetConnection();

                if (isOnline)
                {
                    // If online, call the soft delete API endpoint
                    HttpClient client = new HttpClient();
                    string apiUrl = Settings.Default.IP + "/api/UTGItemPictures/softDeleteUTGItemImage";

                    // Create payload with the picture details
                    var requestPayload = new
                    {
                        Pictures = new List<object>
                        {
                            new
                            {
                                // The soft delete payload carries only identity, the deletion flag
                                // and audit values, not the image data.
                                SyncId = picture.SyncId,
                                PictureId = picture.PictureId,
                                IsDeleted = 1,
                                DeletedDate = DateTime.Now,
                                DeletedById = LoginModel.ID,
                                ModifiedOn = DateTime.Now,
                                ModifiedById = LoginModel.ID
                            }
                        }
                    };

                    string jsonPayload = JsonConvert.SerializeObject(requestPayload);
                    StringContent content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        // Update local database to mark as deleted
                        await UpdatePictureSoftDeleteStatus(picture, 1, "SYNCED");
                        return true;
                    }
                    else
                    {
                        // Fall back to updating local database if API call fails
                        await UpdatePictureSoftDeleteStatus(picture, 1, "NOT SYNCED");
                        MessageBox.Show($"Error soft deleting image from server: {response.StatusCode}. Marked as deleted locally.",
                            "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return true; // Still return true as we've updated locally
                    }
                }
                else
                {
                    // If offline, update local database
                    await UpdatePictureSoftDeleteStatus(picture, 1, "NOT SYNCED");
                    return true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error soft deleting picture: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }
        /// <summary>
        /// Updates IsDeleted, the modification stamp and SyncStatus on the row with the picture's
        /// SyncId; with no matching row nothing changes and no error is raised.
        /// </summary>
        private async Task UpdatePictureSoftDeleteStatus(UTG_InspectionItems_Pictures picture, int isDeleted, string syncStatus)
        {
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string updateQuery = @"UPDATE UTG_InspectionItem_Pictures 
                              SET IsDeleted = @IsDeleted,                                 
                                  ModifiedOn = @ModifiedOn,
                                  ModifiedById = @ModifiedById,
                                  SyncStatus = @SyncStatus
                              WHERE SyncId = @SyncId";

                using (var command = new SQLiteCommand(updateQuery, connection))
                {
                    command.Parameters.AddWithValue("@IsDeleted", isDeleted);
                    command.Parameters.AddWithValue("@ModifiedOn", DateTime.Now);
                    command.Parameters.AddWithValue("@ModifiedById", LoginModel.ID);
                    command.Parameters.AddWithValue("@SyncStatus", syncStatus);
                    command.Parameters.AddWithValue("@SyncId", picture.SyncId);


                    await command.ExecuteNonQueryAsync();
                }
            }
        }

        /// <summary>
        /// Permanently removes a picture. The stored SyncStatus is read first but matters only
        /// offline. Online, a picture with a server id is deleted through the API and then locally,
        /// and one without is deleted locally only. Offline, a picture with PictureId 0 or status
        /// NOT SYNCED is deleted locally, so a server-known picture re-marked NOT SYNCED by an
        /// offline save or soft delete is removed from the local table; any other is refused.
        /// </summary>
        private async Task<bool> HardDeletePictureAsync(UTG_InspectionItems_Pictures picture)
        {
            try
            {
                // First, get the SyncStatus from the database
                string syncStatus = await GetPictureSyncStatusFromDatabase(picture.SyncId);

                // Check if we're online
                bool isOnline = InternetChecker.CheckForInternetConnection();

                if (isOnline)
                {
                    // Only call API if the picture has been synced to server
                    if (picture.PictureId > 0)
                    {
                        // If online, call the delete API
                        HttpClient client = new HttpClient();
                        string apiUrl = Settings.Default.IP + "/api/UTGItemPictures/deleteUTGItemImage";

                        // Create payload with the picture details
                        var requestPayload = new
                        {
                            Pictures = new List<object>
                            {
                                new
                                {
                                    SyncId = picture.SyncId,
                                    PictureId = picture.PictureId
                                }
                            }
                        };

                        string jsonPayload = JsonConvert.SerializeObject(requestPayload);
                        StringContent content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                        HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                        if (response.IsSuccessStatusCode)
                        {
                            // Delete from local database
                            await DeletePictureFromLocalDatabase(picture);
                            return true;
                        }
                        else
                        {
                            MessageBox.Show($"Error deleting image from server: {response.StatusCode}",
                                "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            return false;
                        }
                    }
                    else
                    {
                        // Picture not synced to server yet, just delete locally
                        await DeletePictureFromLocalDatabase(picture);
                        return true;
                    }
                }
                else
                {
                    // If offline, only allow hard delete for unsynced pictures
                    if (picture.PictureId == 0 || syncStatus == "NOT SYNCED")
                    {
                        // This is a new image that was only saved locally
                        await DeletePictureFromLocalDatabase(picture);
                        return true;
                    }
                    else
                    {
                        // This picture exists on the server
                        // We can't hard delete it while offline
                        MessageBox.Show("Cannot delete picture offline because it is saved on the server. Use soft delete instead.",
                            "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error hard deleting picture: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }
        /// <summary>
        /// Returns the row's SyncStatus. No matching row gives null and so NOT SYNCED, and an error
        /// also gives NOT SYNCED; a row whose SyncStatus is NULL comes back as an empty string,
        /// because DBNull converts to empty text, and then it does not count as NOT SYNCED.
        /// </summary>
        private async Task<string> GetPictureSyncStatusFromDatabase(string syncId)
        {
            try
            {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string query = "SELECT SyncStatus FROM UTG_InspectionItem_Pictures WHERE SyncId = @SyncId";

                    using (var command = new SQLiteCommand(query, connection))
                    {
                        command.Parameters.AddWithValue("@SyncId", syncId);
                        object result = await command.ExecuteScalarAsync();

                        return result?.ToString() ?? "NOT SYNCED";
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error getting SyncStatus from database: " + ex.Message);
                return "NOT SYNCED"; // Default to NOT SYNCED if an error occurs
            }
        }
        /// <summary>
        /// Deletes by SyncId alone, so every row sharing that SyncId is removed.
        /// </summary>
        private async Task DeletePictureFromLocalDatabase(UTG_InspectionItems_Pictures picture)
        {
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string deleteQuery = "DELETE FROM UTG_InspectionItem_Pictures WHERE SyncId = @SyncId";

                using (var command = new SQLiteCommand(deleteQuery, connection))
                {
                    command.Parameters.AddWithValue("@SyncId", picture.SyncId);
                    await command.ExecuteNonQueryAsync();
                }
            }
        }
        /// <summary>
        /// Connectivity picks the delete kind: online a Yes runs HardDeletePictureAsync, offline a
        /// Yes runs SoftDeletePictureAsync, which keeps the row with IsDeleted set. The clicked
        /// button's Tag must hold the picture, and the picture leaves the panel only when the
        /// chosen delete reports success.
        /// </summary>
        private async void DeleteImage_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button && button.Tag is UTG_InspectionItems_Pictures imageItem)
            {
                try
                {
                    // Get user confirmation before deleting
                    bool success = false;
                    bool isonline = InternetChecker.CheckForInternetConnection();

                    if (isonline)
                    {
                        MessageBoxResult confirmResult = MessageBox.Show(
                          "Are you sure you want to permanently delete this image? This action cannot be undone.",
                          "Confirm Hard Delete", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                        if (confirmResult == MessageBoxResult.Yes)
                        {
                            // Call API and/or remove from local database
                            success = await HardDeletePictureAsync(imageItem);

                            if (success)
                            {
                                // Remove from UI
                                SelectedImagesPanel.Remove(imageItem);

                                MyMessage.Show("Success", "Image permanently deleted", "Done", 2);
                            }

                        }
                    }
                    else
                    {
                        MessageBoxResult confirmResult = MessageBox.Show(
                       "Are you sure you want to permanently delete this image? This action cannot be undone.",
                       "Confirm Hard Delete", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                        if (confirmResult == MessageBoxResult.Yes)
                        {
                            // Mark as deleted locally and/or on the server
                            success = await SoftDeletePictureAsync(imageItem);

                            if (success)
                            {
                                // Remove from UI
                                SelectedImagesPanel.Remove(imageItem);
                                MyMessage.Show("Success", "Image soft deleted successfully", "Done", 2);
                            }

                        }
                    }
          
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error removing image: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Lets the user choose: Yes soft-deletes, No asks again and then hard-deletes, and Cancel
        /// or closing the box does nothing. A button whose Tag is not a picture is ignored, and the
        /// panel changes only on a reported success.
        /// </summary>
        private async void DeleteImage_Ba_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button && button.Tag is UTG_InspectionItems_Pictures imageItem)
            {
                try
                {
                    // Get user choice for delete type
                    MessageBoxResult result = MessageBox.Show(
                        "Choose delete type:\n\nYes - Soft Delete (Can be recovered)\nNo - Hard Delete (Permanent)\nCancel - Don't delete",
                        "Delete Image", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                    bool success = false;

                    switch (result)
                    {
                        case MessageBoxResult.Yes:
                            // Soft delete
                            success = await SoftDeletePictureAsync(imageItem);
                            if (success)
                            {
                                // Remove from UI
                                SelectedImagesPanel.Remove(imageItem);
                                MyMessage.Show("Success", "Image soft deleted successfully", "Done", 2);
                            }
                            break;

                        case MessageBoxResult.No:
                            // Confirm hard delete
                            MessageBoxResult confirmResult = MessageBox.Show(
                                "Are you sure you want to permanently delete this image? This action cannot be undone.",
                                "Confirm Hard Delete", MessageBoxButton.YesNo, MessageBoxImage.Warning);

                            if (confirmResult == MessageBoxResult.Yes)
                            {
                                // Hard delete
                                success = await HardDeletePictureAsync(imageItem);
                                if (success)
                                {
                                    // Remove from UI
                                    SelectedImagesPanel.Remove(imageItem);
                                    MyMessage.Show("Success", "Image permanently deleted", "Done", 2);
                                }
                            }
                            break;

                        case MessageBoxResult.Cancel:
                            // Don't delete
                            break;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error removing image: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }







    }
}
