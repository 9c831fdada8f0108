/*
 * Edits one UTG inspection held in selectedRow, with its thickness measurements and pictures, and
 * stores it in the local SQLite database and on the server. The constructor loads lookup lists
 * from SQLite, and FetchData copies the record into the controls. On save, Save copies the
 * controls back into selectedRow, SaveLocally writes it locally as NOT SYNCED, SendJsonDataAsync
 * posts it and records the server id, and UploadImagesAsync then posts the pictures under that id.
 * Rows in different tables are linked by SyncId values taken as MAX+1 of each table, and deletes
 * choose hard or soft removal by connectivity and by whether a row already has a server id.
 */
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;
using Newtonsoft.Json;
using VelteVel.APIResponses;
using static VelteVel.APIResponses.OperationalDataResponse;
using VelteVel.Classes;
using VelteVel.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static VelteVel.APIResponses.UTG_Item_InspectionsResponse;
using static VelteVel.APIResponses.UTG_ItemTypes_Response;
using static VelteVel.APIResponses.UTG_Manufacturer_Response;
using static VelteVel.APIResponses.UTG_Standards_Response;

namespace VelteVel.Forms {
    /// <summary>
    /// Interaction logic for UTGItemInspectionEdit.xaml
    /// </summary>
    public partial class UTGItemInspectionEdit : Window {
        /// <summary>
        /// The inspection being edited and the state the save, send and picture methods share.
        /// FetchData reads it into the controls, Save writes the controls back into it, and
        /// SaveLocally, SendJsonDataAsync and the picture methods take their ids and field values
        /// from it. It is also the window's DataContext.
        /// </summary>
        public UTG_Item_Inspections selectedRow;
        /// <summary>
        /// Holds the Base64 text of the image most recently read by InsertImageToDatabaseAsync.
        /// Each new file overwrites it, so after a multi-file upload it holds only the last file's
        /// text.
        /// </summary>
        public string base64img { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public DataTable Well { get; set; }
        public DataTable PipeDetails { get; set; }
        /// <summary>
        /// Null when the Inspector table has no rows or the query fails, because
        /// RetrieveValuesForCombo returns null in both cases; code that reads Rows from it has to
        /// check for null first.
        /// </summary>
        public DataTable Inspectors { get; set; }
        /// <summary>
        /// Manufactures and Standards are loaded once in the constructor. PopulateManufacturers and
        /// PopulateStandards clear their rows when an item type is chosen, and from then on the two
        /// combos are fed from separate lists filtered by item type.
        /// </summary>
        public DataTable Manufactures { get; set; }
        public DataTable Standards { get; set; }
        public DataTable PipeRanges { get; set; }

        /// <summary>
        /// Read by GetInspectorNameFromId, which puts this number into its lookup query.
        /// </summary>
        public int InspectorId { get; set; }
        public string InspectorName { get; set; }
        /// <summary>
        /// Measurement rows for the grid. FetchData replaces it with a new collection holding the
        /// same row objects as selectedRow.UTGMeasurements, AddUTGRowButton_Click appends to it and
        /// UTGItemDeleteBtn_Click removes from it. SaveLocally and SendJsonDataAsync read
        /// selectedRow.UTGMeasurements instead, which Save rebuilds from the grid's items.
        /// </summary>
        public ObservableCollection<UTGMeasurement> UTGMeasurements { get; set; }
        /// <summary>
        /// Filled once by GetItemTypes in the constructor. An ItemType table with no rows, or a
        /// failed query, leaves it empty rather than null, because GetItemTypes checks for the null
        /// that RetrieveValuesForCombo returns.
        /// </summary>
        public ObservableCollection<UTG_ItemTypes> ItemTypes { get; set; }
        /// <summary>
        /// Filled once by GetODs in the constructor. Save reads the selected entry from
        /// cmbooperationalData and copies both its id and its SyncId into selectedRow.
        /// </summary>
        public ObservableCollection<OperationalData> ODs { get; set; }
        /// <summary>
        /// Filled once in the constructor through ConvertDataTableToInternalRigLoactions, which
        /// turns an empty or failed query into an empty collection.
        /// </summary>
        public ObservableCollection<APIResponses.InternalRigLocationResponse.LocationList> Locations { get; set; }
        private ObservableCollection<UTG_InspectionItems_Pictures> SelectedImages = new ObservableCollection<UTG_InspectionItems_Pictures>();
        /// <summary>
        /// Pictures shown in ImagesPanel, which the constructor binds to this collection. New
        /// uploads are added here before their database insert, DeleteImage_Click removes entries,
        /// and UploadImagesAsync posts or marks every entry in it, so this collection is the set of
        /// pictures a save sends.
        /// </summary>
        public ObservableCollection<UTG_InspectionItems_Pictures> SelectedImagesPanel { get; set; } = new ObservableCollection<UTG_InspectionItems_Pictures>();
        /// <summary>
        /// Server id of the inspection as returned by SendJsonDataAsync; it is 0 until a send
        /// succeeds in this window. The picture code uses it whenever selectedRow.UTGInspectionId
        /// is still 0, which is the case for a record being added.
        /// </summary>
        public int ItemIdforImage = 0;
        /// <summary>
        /// isEditing and isAdding choose the branch in SaveLocally while
        /// selectedRow.UTGInspectionId is 0, and the branch in InsertImageToDatabaseAsync. With
        /// both false and an id of 0, SaveLocally writes nothing and an uploaded picture is neither
        /// shown nor stored.
        /// </summary>
        public bool isEditing = false;
        public bool isAdding = false;
        /// <summary>
        /// Selects the btnSave_Click path: 0 saves and sends without field checks, 1 validates
        /// every lookup and the serial number and gives the record a fresh SyncId before saving,
        /// and any other value only shows a validation message.
        /// </summary>
        public int Checker = 0;

        string value = null;
        public UTGItemInspectionEdit(UTG_Item_Inspections MyselectedRow) {
            InitializeComponent();
            selectedRow = MyselectedRow;
            UTGMeasurements = new ObservableCollection<UTGMeasurement>();
            // Replaces the collection made by the field initializer, so the instance bound to
            // ImagesPanel at the end of the constructor is this one.
            SelectedImagesPanel = new ObservableCollection<UTG_InspectionItems_Pictures>();

            // Every lookup table is read synchronously on the UI thread while the window is built,
            // one query per table.
            Inspectors = RetrieveValuesForCombo("Select * from Inspector");
            ODs = GetODs();
            ItemTypes = GetItemTypes();
            var LocationsTable = RetrieveValuesForCombo("Select * from InternalRigLocations");
            Locations = ConvertDataTableToInternalRigLoactions(LocationsTable);
            Manufactures = RetrieveValuesForCombo("Select * from Manufacturer");
            Standards = RetrieveValuesForCombo("Select * from Standard");

            // FetchData runs before DataContext is set and writes control values directly instead
            // of through bindings. It swallows every exception, so a failure leaves the later
            // controls unset without stopping the window from opening.
            FetchData();
            // Bindings that have no source of their own resolve against the inspection object, not
            // against this window's properties.
            this.DataContext = selectedRow;
            ImagesPanel.ItemsSource = SelectedImagesPanel;
        }

        /// <summary>
        /// Maps each ItemType row to a UTG_ItemTypes, replacing database NULLs with 0, empty
        /// strings or DateTime.MinValue. It returns an empty collection when the table has no rows
        /// or the query fails, since RetrieveValuesForCombo reports both as null.
        /// </summary>
        public ObservableCollection<UTG_ItemTypes> GetItemTypes() {
            ObservableCollection<UTG_ItemTypes> itemTypes = new ObservableCollection<UTG_ItemTypes>();
            var ItemTypeTable = RetrieveValuesForCombo("SELECT * FROM ItemType");
            if (ItemTypeTable != null) {
                foreach (DataRow row in ItemTypeTable.Rows) {
                    itemTypes.Add(new UTG_ItemTypes {
                        ItemTypeID = row["ItemTypeID"] != DBNull.Value ? Convert.ToInt32(row["ItemTypeID"]) : 0,
                        Name = row["Name"] != DBNull.Value ? Convert.ToString(row["Name"]) : string.Empty,
                        CreatedOn = row["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(row["CreatedOn"]) : DateTime.MinValue,
                        ModifiedOn = row["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(row["ModifiedOn"]) : DateTime.MinValue,
                        CreatedBy = row["CreatedBy"] != DBNull.Value ? Convert.ToString(row["CreatedBy"]) : string.Empty,
                        ModifiedBy = row["ModifiedBy"] != DBNull.Value ? Convert.ToString(row["ModifiedBy"]) : string.Empty,
                        SyncId = row["SyncId"] != DBNull.Value ? Convert.ToString(row["SyncId"]) : string.Empty,
                        CategoryTypeId = row["CategoryTypeId"] != DBNull.Value ? Convert.ToInt32(row["CategoryTypeId"]) : 0,
                    });
                }
            }
            return itemTypes;
        }
        /// <summary>
        /// Unlike the other mappers, a NULL Id stays null because id is an int?. NULL Name and
        /// SyncId become empty strings, and a null table gives an empty collection.
        /// </summary>
        private ObservableCollection<APIResponses.InternalRigLocationResponse.LocationList> ConvertDataTableToInternalRigLoactions(DataTable table) {
            var internalRigLocation = new ObservableCollection<APIResponses.InternalRigLocationResponse.LocationList>();
            if (table == null) {
                return internalRigLocation;
            }
            foreach (DataRow row in table.Rows) {
                var wellMaster = new APIResponses.InternalRigLocationResponse.LocationList() {
                    id = row["Id"] == DBNull.Value ? (int?)null : Convert.ToInt32(row["Id"]),
                    name = row["Name"] == DBNull.Value ? string.Empty : row["Name"].ToString(),
                    syncId = row["SyncId"] == DBNull.Value ? string.Empty : row["SyncId"].ToString()
                };

                internalRigLocation.Add(wellMaster);
            }

            return internalRigLocation;
        }
        /// <summary>
        /// Same mapping as GetItemTypes, applied to the OperationalData table. JointEfficiency is
        /// read as text, and a row with a NULL OperationalDataId gets 0; Save then stores that 0
        /// together with the row's SyncId, so the link still holds.
        /// </summary>
        public ObservableCollection<OperationalData> GetODs() {
            ObservableCollection<OperationalData> itemTypes = new ObservableCollection<OperationalData>();
            var ItemTypeTable = RetrieveValuesForCombo("SELECT * FROM OperationalData");
            if (ItemTypeTable != null) {
                foreach (DataRow row in ItemTypeTable.Rows) {
                    itemTypes.Add(new OperationalData {
                        OperationalDataId = row["OperationalDataId"] != DBNull.Value ? Convert.ToInt32(row["OperationalDataId"]) : 0,
                        Material = row["Material"] != DBNull.Value ? Convert.ToString(row["Material"]) : string.Empty,
                        JointEfficiency = row["JointEfficiency"] != DBNull.Value ? Convert.ToString(row["JointEfficiency"]) : string.Empty,

                        CreatedOn = row["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(row["CreatedOn"]) : DateTime.MinValue,
                        ModifiedOn = row["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(row["ModifiedOn"]) : DateTime.MinValue,
                        CreatedBy = row["CreatedBy"] != DBNull.Value ? Convert.ToString(row["CreatedBy"]) : string.Empty,
                        ModifiedBy = row["ModifiedBy"] != DBNull.Value ? Convert.ToString(row["ModifiedBy"]) : string.Empty,
                        SyncId = row["SyncId"] != DBNull.Value ? Convert.ToString(row["SyncId"]) : string.Empty,
                    });
                }
            }
            return itemTypes;
        }

        /// <summary>
        /// SavetoServer is async void and is started without awaiting, so this handler returns once
        /// the send begins. Errors after that point are reported by SavetoServer's own catch, not
        /// by the catch here.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e) {
            try {
                // Path for an existing record: the controls are copied into selectedRow and sent
                // as they are, with no field checks and no new SyncId.
                if (Checker == 0) {
                    Save();
                    SavetoServer();

                } else if (Checker == 1) {
                    // These checks run in order and stop at the first failure. The (int) casts
                    // need SelectedValue to be a boxed int; any other type throws
                    // InvalidCastException, which the outer catch shows as a plain message box.
                    if (ItemTypeComboBox.SelectedValue == null || (int)ItemTypeComboBox.SelectedValue == 0) {
                        MyMessage.Show("Fill", "Please Select Item Type", "Error", 1);
                        return;
                    }
                    // The inspector uses Convert.ToInt32 rather than a cast, so a SelectedValue of
                    // another numeric type, or a numeric string, is accepted here.
                    if (CmboInspector.SelectedValue == null || Convert.ToInt32(CmboInspector.SelectedValue) == 0) {
                        MyMessage.Show("Fill", "Please Select Inspector", "Error", 1);
                        return;
                    }
                    if (cmboManufacturer.SelectedValue == null || (int)cmboManufacturer.SelectedValue == 0) {
                        MyMessage.Show("Fill", "Please Select Manufacture", "Error", 1);
                        return;
                    }

                    if (cmboStandard.SelectedValue == null || (int)cmboStandard.SelectedValue == 0) {
                        MyMessage.Show("Fill", "Please Select Standard", "Error", 1);
                        return;
                    }
                    if (CombLocations.SelectedValue == null || (int)CombLocations.SelectedValue == 0) {
                        MyMessage.Show("Fill", "Please Select Location", "Error", 1);
                        return;
                    }
                    // The operational data entry is checked by its SyncId, not by its id, because
                    // Save links the record through OperationalDataSyncId and an entry not yet on
                    // the server has OperationalDataId 0.
                    var selectedItem = cmbooperationalData.SelectedItem as OperationalData;
                    if (selectedItem == null || string.IsNullOrEmpty(selectedItem.SyncId)) {
                        MyMessage.Show("Fill", "Please Select OperationalData", "Error", 1);
                        return;
                    }

                    // The duplicate check runs against the local UTGInspections table only and
                    // compares the serial number as typed.
                    if(SerialNumberExists(txtSerialNumber.Text)) {
                        MyMessage.Show("Invalid Serial Number", $"Serial Number Alrady Exist.", "Error", 1);
                        return;
                    }
                    // Save runs before the new SyncId is set, so the fields assigned below
                    // overwrite whatever Save or the incoming row held for them.
                    if (!string.IsNullOrEmpty(txtSerialNumber.Text)) {
                        Save();
                        // The SyncId is the highest numeric SyncId in UTGInspections plus one:
                        // with rows 40 and 41 stored, the new record gets "42". An empty table
                        // yields "1".
                        string nextSyncId = "1";
                        using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString)) {
                            connection.Open();
                            nextSyncId = GetNextSyncIdFromUTGInspections(connection);
                        }

                        // SaveLocally's insert writes this value, and InsertImageToDatabaseAsync
                        // used the same MAX+1 rule for pictures added before saving, so those
                        // pictures point at this SyncId.
                        selectedRow.SyncId = nextSyncId;
                        // An id of 0 marks the record as not yet on the server. This sends
                        // SaveLocally down its insert or update-by-SyncId path instead of the
                        // update-by-UTGInspectionId path.
                        selectedRow.UTGInspectionId = 0;
                      
                        selectedRow.CreatedBy = LoginModel.ID;
                        selectedRow.ModifiedBy = LoginModel.ID;
                        // The subcategory is fixed at 71 for every record created on this path,
                        // and the job number comes from Validations.ComboJobID.
                        selectedRow.SubcategoryId = Convert.ToInt32(71);
                        selectedRow.JobNo = Convert.ToInt32(Validations.ComboJobID);
                        SavetoServer();
                    } else {
                        MyMessage.Show("Fill", "Please Enter Serial Number.", "Error", 1);
                    }

                } else
                    MyMessage.Show("Validation Error", "Resolve Errors Please", "Error", 1);


            } catch (Exception ex) {
                // Catches what fails before SavetoServer starts awaiting: the casts and checks
                // above, Save, and the SyncId lookup.
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Counts rows with this serial number in the local UTGInspections table; any count above
        /// zero means the number is taken. Open or query failures are not caught here and reach
        /// btnSave_Click's catch.
        /// </summary>
        private bool SerialNumberExists(string serialNumber) {
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString)) {
                connection.Open();
                string query = "SELECT COUNT(1) FROM UTGInspections WHERE SerialNumber = @SerialNumber";
                using (var command = new SQLiteCommand(query, connection)) {
                    command.Parameters.AddWithValue("@SerialNumber", serialNumber);
                    object result = command.ExecuteScalar();
                    return Convert.ToInt32(result) > 0;
                }
            }
        }
        /// <summary>
        /// The cast makes MAX compare SyncIds as numbers even when they are stored as text, where
        /// "9" would sort above "10". MAX over no rows returns NULL, which arrives as DBNull and
        /// leaves the default. A query failure is written to the console and also gives "1".
        /// </summary>
        private string GetNextSyncIdFromUTGInspections(SQLiteConnection connection) {
            string nextSyncId = "1"; // Default to "1" as a string

            try {
                using (var command = new SQLiteCommand("SELECT MAX(CAST(SyncId AS INTEGER)) FROM UTGInspections", connection)) {
                    object result = command.ExecuteScalar();
                    if (result != DBNull.Value && result != null) {
                        // Try to parse the result as it may come as a string
                        if (long.TryParse(result.ToString(), out long maxSyncId)) {
                            nextSyncId = (maxSyncId + 1).ToString();
                        }
                    }
                }
            }
            catch (Exception ex) {
                Console.WriteLine("Error getting next SyncId: " + ex.Message);
            }

            return nextSyncId;
        }

        /// <summary>
        /// Copies selectedRow into the controls one by one. Every exception is swallowed, so a
        /// failure stops the copy at that field, leaves later controls at their defaults and shows
        /// no message.
        /// </summary>
        public void FetchData() {
            try {
                txtSerialNumber.Text = selectedRow.SerialNumber;
                TypeandTagTextbox.Text = selectedRow.TypeAndTag;
                txtTransducer.Text = selectedRow.Transducer;
                
                txtCalibrationBlock.Text = selectedRow.CalibrationBlock;
                txtCalibrationValidity.Text = selectedRow.CalibrationValidity;
                txtRevision.Text = selectedRow.Revision;
                txtWO.Text = selectedRow.Wo;
                txtReasonofReview.Text = selectedRow.RevisionReason;
                txtRevisionReviewNo.Text = selectedRow.RevisionReviewNo;
                txtExecutedService.Text = selectedRow.ExecutedService;
                txtInspectLineSys.Text = selectedRow.InspectLineSys;

                // A null date and DateTime.MinValue both clear the picker, so a date that the data
                // layer filled with MinValue shows as empty rather than as the year 0001.
                dateRevision.SelectedDate = selectedRow.RevisionDate == null || selectedRow.RevisionDate == DateTime.MinValue ? null : selectedRow.RevisionDate;
                dateCalibration.SelectedDate = selectedRow.CalibrationDate == null || selectedRow.CalibrationDate == DateTime.MinValue ? null : selectedRow.CalibrationDate;
                insp_Date.SelectedDate = selectedRow.Insp_Date == null || selectedRow.Insp_Date == DateTime.MinValue ? null : selectedRow.Insp_Date;
                next_insp_Date.SelectedDate = selectedRow.Next_Insp_Date == null || selectedRow.Next_Insp_Date == DateTime.MinValue ? null : selectedRow.Next_Insp_Date;
                insp_start_Date.SelectedDate = selectedRow.Insp_Start_Date == null || selectedRow.Insp_Start_Date == DateTime.MinValue ? null : selectedRow.Insp_Start_Date;
                insp_end_Date.SelectedDate = selectedRow.Insp_End_Date == null || selectedRow.Insp_End_Date == DateTime.MinValue ? null : selectedRow.Insp_End_Date;

                txtComments.Text = selectedRow.Comments;

                // The result is a new collection holding the same row objects as
                // selectedRow.UTGMeasurements, so edits to a row object are seen through both. A
                // null source gives an empty collection.
                UTGMeasurements = new ObservableCollection<UTGMeasurement>(selectedRow.UTGMeasurements ?? new ObservableCollection<UTGMeasurement>());
                UTGMeasurements.Clear();
                if (selectedRow.UTGMeasurements != null) {
                    foreach (var row in selectedRow.UTGMeasurements)
                        UTGMeasurements.Add(row);
                }

                // The item type is set before the manufacturer and standard because
                // ItemTypeComboBox_SelectionChanged replaces those two combos' lists with the
                // entries for the chosen item type. An id that is not in a combo's list leaves
                // that combo with no selection.
                CmboInspector.SelectedValue = selectedRow.InspectorId;
                ItemTypeComboBox.SelectedValue = selectedRow.ItemtypeId;
                cmboManufacturer.SelectedValue = selectedRow.ManufacturerId;
                cmboStandard.SelectedValue = selectedRow.StandardId;
                CombLocations.SelectedValue = selectedRow.LocationId;
                cmbooperationalData.SelectedValue = selectedRow.OperationalDataId;
            }
            catch (Exception) {
            }
        }
        /// <summary>
        /// Stores the server id on the local UTGInspections row that has the given SyncId. Errors
        /// are shown in a message box and not thrown, so SendJsonDataAsync carries on to its next
        /// update.
        /// </summary>
        private async Task UpdateInspectionIdInDatabaseAsync(int syncid, int entityId) {
            try {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString)) {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE UTGInspections SET UTGInspectionId = @entityId WHERE SyncId = @syncid";

                    using (var command = new SQLiteCommand(updateQuery, connection)) {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);

                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex) {
                MessageBox.Show("Error updating ExPictureId in database: " + ex.Message);
            }
        }

        /// <summary>
        /// Posts the inspection and its measurements and, on success, reads the first SyncResponse:
        /// its EntityId becomes ItemIdforImage and the local row's UTGInspectionId, and its
        /// AutoNumber becomes CertId. A non-success status, an empty or null response list, or a
        /// null UTGMeasurements collection ends in an exception.
        /// </summary>
        public async Task SendJsonDataAsync() {
            try {
                var client = new HttpClient();
                var apiUrl = Settings.Default.IP + "/api/UTGItemInspections/saveUTGItemInspections";

                // A fresh object is built instead of serializing selectedRow, so CreatedBy and
                // ModifiedBy are set to the logged-in user, both timestamps are set to now, and
                // UTGItemPictures is sent empty. Pictures go separately through UploadImagesAsync.
                var utgInspection = new UTG_Item_Inspections {
                    UTGInspectionId = selectedRow.UTGInspectionId,
                    CertId = selectedRow.CertId,
                    SerialNumber = selectedRow.SerialNumber,
                    JobNo = selectedRow.JobNo,
                    InspectorId = selectedRow.InspectorId,
                    ItemtypeId = selectedRow.ItemtypeId,
                    StandardId = selectedRow.StandardId,
                    LocationId = selectedRow.LocationId,
                    SubcategoryId = selectedRow.SubcategoryId,
                    ManufacturerId = selectedRow.ManufacturerId,
                    TypeAndTag = selectedRow.TypeAndTag,
                    Transducer = selectedRow.Transducer,

                    CalibrationDate = selectedRow.CalibrationDate,
                    Insp_Date = selectedRow.Insp_Date,
                    Next_Insp_Date = selectedRow.Next_Insp_Date,
                    Insp_Start_Date = selectedRow.Insp_Start_Date,
                    Insp_End_Date = selectedRow.Insp_End_Date,
                    CalibrationBlock = selectedRow.CalibrationBlock,
                    CalibrationValidity = selectedRow.CalibrationValidity,
                    RevisionDate = selectedRow.RevisionDate,
                    RevisionReason = selectedRow.RevisionReason,
                    RevisionReviewNo = selectedRow.RevisionReviewNo,
                    Comments = selectedRow.Comments,
                    OperationalDataId = selectedRow.OperationalDataId,
                    Revision = selectedRow.Revision,
                    ExecutedService = selectedRow.ExecutedService,
                    InspectLineSys = selectedRow.InspectLineSys,
                    Wo = selectedRow.Wo,
                    Scope = selectedRow.Scope,
                    TestExamExecuted = selectedRow.TestExamExecuted,
                    Results = selectedRow.Results,
                    CreatedBy = LoginModel.ID,
                    ModifiedBy = LoginModel.ID,
                    CreatedOn = DateTime.Now,
                    ModifiedOn = DateTime.Now,
                    SyncId = selectedRow.SyncId,
                    UTGMeasurements = new ObservableCollection<UTGMeasurement>(),
                    UTGItemPictures = new ObservableCollection<UTG_InspectionItems_Pictures>()
                };

                // Blank or whitespace measurement fields are sent as "0"; a row with TNominal
                // "6.35" and an empty MinThickness is sent with MinThickness "0". Only the copy
                // sent to the server changes, and the local rows keep their blanks.
                foreach (var measurement in selectedRow.UTGMeasurements) {
                    utgInspection.UTGMeasurements.Add(new UTGMeasurement
                    {
                        UTGMeasurementId = measurement.UTGMeasurementId,
                        PointNPosition = string.IsNullOrWhiteSpace(measurement.PointNPosition) ? "0" : measurement.PointNPosition,
                        Drawing = string.IsNullOrWhiteSpace(measurement.Drawing) ? "0" : measurement.Drawing,
                        CorrosionLoop = string.IsNullOrWhiteSpace(measurement.CorrosionLoop) ? "0" : measurement.CorrosionLoop,
                        Piping = string.IsNullOrWhiteSpace(measurement.Piping) ? "0" : measurement.Piping,
                        TNominal = string.IsNullOrWhiteSpace(measurement.TNominal) ? "0" : measurement.TNominal,
                        LastThickness = string.IsNullOrWhiteSpace(measurement.LastThickness) ? "0" : measurement.LastThickness,
                        CurrentThickness = string.IsNullOrWhiteSpace(measurement.CurrentThickness) ? "0" : measurement.CurrentThickness,
                        MinThickness = string.IsNullOrWhiteSpace(measurement.MinThickness) ? "0" : measurement.MinThickness,
                        Difference = string.IsNullOrWhiteSpace(measurement.Difference) ? "0" : measurement.Difference,
                        CorrosionRate = string.IsNullOrWhiteSpace(measurement.CorrosionRate) ? "0" : measurement.CorrosionRate,
                        RemainingLife = string.IsNullOrWhiteSpace(measurement.RemainingLife) ? "0" : measurement.RemainingLife,
                        CreatedBy = LoginModel.ID,
                        ModifiedBy = LoginModel.ID,
                        CreatedOn = DateTime.Now,
                        ModifiedOn = DateTime.Now,
                        SyncId = measurement.SyncId
                    });

                }
                // Wraps the record in a one-item list under the key inspections, so the JSON has
                // the shape {"inspections":[{...}]}.
                var payload = new { inspections = new List<UTG_Item_Inspections> { utgInspection } };
                var jsonPayload = JsonConvert.SerializeObject(payload);
                var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                var response = await client.PostAsync(apiUrl, content);

                if (response.IsSuccessStatusCode) {
                    var responseContent = await response.Content.ReadAsStringAsync();
                    var responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);
                    // Only the first SyncResponse is read, which matches the single record sent.
                    if (responseObject != null && responseObject.Count > 0) {
                        SyncResponse well = responseObject.FirstOrDefault();
                        // Example: for a reply with SyncId 42, EntityId 512 and AutoNumber 90,
                        // ItemIdforImage becomes 512 and the local row with SyncId 42 ends up with
                        // UTGInspectionId 512, CertId 90 and SyncStatus SYNCED.
                        int entityId = well.EntityId;

                        ItemIdforImage = entityId;
                        int? certId = well.AutoNumber;
                        await UpdateInspectionIdInDatabaseAsync(well.SyncId, entityId);

                        // This update sets UTGInspectionId again together with SyncStatus and
                        // CertId. It matches on the SyncId the server returned, not on
                        // selectedRow.SyncId.
                        using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString)) {
                            await connection.OpenAsync();
                            string updateQuery = @"UPDATE UTGInspections
                       SET SyncStatus = 'SYNCED',
                           UTGInspectionId = @UTGInspectionId,
                           CertId = @CertId
                       WHERE SyncId = @SyncId";

                            using (var command = new SQLiteCommand(updateQuery, connection)) {
                                command.Parameters.AddWithValue("@SyncId", well.SyncId);
                                command.Parameters.AddWithValue("@UTGInspectionId", entityId);
                                command.Parameters.AddWithValue("@CertId", certId);
                                await command.ExecuteNonQueryAsync();
                            }
                        }
                    }
                    else {
                        // A success status with an empty list is treated like a failed request.
                        throw new Exception(response.StatusCode + " - " + response.ReasonPhrase);
                    }
                }
                else {

                    throw new Exception(response.StatusCode + " - " + response.ReasonPhrase);
                }
            }
            catch (Exception ex) {
                // Rethrown, so SavetoServer shows the error and skips the images and "Data Sent";
                // the record stays saved locally as NOT SYNCED.
                Console.WriteLine("Exception: " + ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Same numeric MAX-plus-one rule as GetNextSyncIdFromUTGInspections, applied to the
        /// UTGMeasurement table. It returns "1" for an empty table or on error.
        /// </summary>
        private string GetNextSyncIdFromOperationalDataMeasurement(SQLiteConnection connection) {
            string nextSyncId = "1"; // Default to "1" as a string

            try {
                using (var command = new SQLiteCommand("SELECT MAX(CAST(SyncId AS INTEGER)) FROM UTGMeasurement", connection)) {
                    object result = command.ExecuteScalar();
                    if (result != DBNull.Value && result != null) {
                        // Try to parse the result as it may come as a string
                        if (long.TryParse(result.ToString(), out long maxSyncId)) {
                            nextSyncId = (maxSyncId + 1).ToString();
                        }
                    }
                }
            }
            catch (Exception ex) {
                Console.WriteLine("Error getting next SyncId: " + ex.Message);
            }

            return nextSyncId;
        }
        /// <summary>
        /// Writes selectedRow to UTGInspections with SyncStatus NOT SYNCED and writes its
        /// measurements to UTGMeasurement. Id 0 with isAdding inserts, id 0 with isEditing updates
        /// by SyncId, and a non-zero id updates by UTGInspectionId whatever the flags say. Errors
        /// are shown with MyMessage and not thrown, so the caller continues after a failed write.
        /// </summary>
        public void SaveLocally() {
            try {
                long nextSyncId = 1;
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString)) {
                    connection.Open();
                    // This is read once per call, and each measurement insert below that writes a
                    // SyncId takes the next value. Example: if the highest existing SyncId is 17,
                    // three new rows get "18", "19" and "20".
                    nextSyncId = long.Parse(GetNextSyncIdFromOperationalDataMeasurement(connection));
                }
                // A UTGInspectionId of 0 means the server has not returned an id for this record
                // yet, so the local row can only be found by SyncId.
                if (selectedRow.UTGInspectionId == 0) {
                    // Insert path for a new record. The inspection row is written first, then one
                    // UTGMeasurement row per measurement; each is linked through
                    // LocalUTGInspectionId = selectedRow.SyncId because no server id exists yet.
                    if (isAdding) {
                        // Three dates have different property and column names: Insp_Date,
                        // Insp_Start_Date and Insp_End_Date are stored in Inspect_Date,
                        // Inspect_Start_Date and Inspect_End_Date, while Next_Insp_Date keeps its
                        // name. The same mapping holds in both updates below.
                        string query = @"
INSERT INTO UTGInspections 
(SerialNumber, JobNo, InspectorId, ItemtypeId, StandardId, LocationId, SubcategoryId, CreatedOn, ModifiedOn, CreatedBy, ModifiedBy, SyncId, 
 ManufacturerId, Revision, ExecutedService, InspectLineSys, Wo, Scope, TestExamExecuted, Results, RevisionDate, 
 RevisionReason, RevisionReviewNo, Comments, OperationalDataId, OperationalDataSyncId, TypeAndTag, Transducer, CalibrationDate, Inspect_Date, Next_Insp_Date, Inspect_Start_Date, Inspect_End_Date, 
 CalibrationBlock, CalibrationValidity, SyncStatus) 
VALUES 
(@SerialNumber, @JobNo, @InspectorId, @ItemtypeId, @StandardId,@LocationId, @SubcategoryId, @CreatedOn, @ModifiedOn, @CreatedBy, @ModifiedBy, @SyncId, 
 @ManufacturerId, @Revision, @ExecutedService, @InspectLineSys, @Wo, @Scope, @TestExamExecuted, @Results, @RevisionDate, 
 @RevisionReason, @RevisionReviewNo, @Comments, @OperationalDataId, @OperationalDataSyncId, @TypeAndTag, @Transducer, @CalibrationDate,@Inspect_Date,@Next_Insp_Date,@Inspect_Start_Date,@Inspect_End_Date, 
 @CalibrationBlock, @CalibrationValidity, @SyncStatus);";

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
                            new SQLiteParameter("@Scope", selectedRow.Scope),
                            new SQLiteParameter("@TestExamExecuted", selectedRow.TestExamExecuted),
                            new SQLiteParameter("@Results", selectedRow.Results),
                            new SQLiteParameter("@RevisionDate", selectedRow.RevisionDate),
                            new SQLiteParameter("@RevisionReason", selectedRow.RevisionReason),
                            new SQLiteParameter("@RevisionReviewNo", selectedRow.RevisionReviewNo),
                            new SQLiteParameter("@Comments", selectedRow.Comments),
                            new SQLiteParameter("@OperationalDataId", selectedRow.OperationalDataId),
                            new SQLiteParameter("@OperationalDataSyncId", selectedRow.OperationalDataSyncId),
                            new SQLiteParameter("@TypeAndTag", selectedRow.TypeAndTag),
                            new SQLiteParameter("@Transducer", selectedRow.Transducer),
                            new SQLiteParameter("@CalibrationDate", selectedRow.CalibrationDate),
                            new SQLiteParameter("@Inspect_Date", selectedRow.Insp_Date),
                            new SQLiteParameter("@Next_Insp_Date", selectedRow.Next_Insp_Date),
                            new SQLiteParameter("@Inspect_Start_Date", selectedRow.Insp_Start_Date),
                            new SQLiteParameter("@Inspect_End_Date", selectedRow.Insp_End_Date),
                            new SQLiteParameter("@CalibrationBlock", selectedRow.CalibrationBlock),
                            new SQLiteParameter("@CalibrationValidity", selectedRow.CalibrationValidity),
                            new SQLiteParameter("@SyncStatus", "NOT SYNCED"),
                        };

                        // A failing insert here or in the loop stops the method and is reported by
                        // the catch at the end. Rows written before it are not undone here.
                        DataAccess.ExecuteSQLParameterized(query, parameters);
                        // Insert measurements
                        foreach (var measurement in selectedRow.UTGMeasurements) {
                            var measurementParams = new List<SQLiteParameter>
                            {
                                new SQLiteParameter("@UTGInspectionId", measurement.UTGInspectionId), // This will be 0 now
                                new SQLiteParameter("@LocalUTGInspectionId", selectedRow.SyncId),
                                new SQLiteParameter("@PointNPosition", measurement.PointNPosition),
                                new SQLiteParameter("@Drawing", measurement.Drawing),
                                new SQLiteParameter("@CorrosionLoop", measurement.CorrosionLoop),
                                new SQLiteParameter("@Piping", measurement.Piping),
                                new SQLiteParameter("@TNominal", measurement.TNominal),
                                new SQLiteParameter("@LastThickness", measurement.LastThickness),
                                new SQLiteParameter("@CurrentThickness", measurement.CurrentThickness),
                                new SQLiteParameter("@MinThickness", measurement.MinThickness),
                                new SQLiteParameter("@Difference", measurement.Difference),
                                new SQLiteParameter("@CorrosionRate", measurement.CorrosionRate),
                                new SQLiteParameter("@RemainingLife", measurement.RemainingLife),
                                new SQLiteParameter("@CreatedOn", measurement.CreatedOn),
                                new SQLiteParameter("@ModifiedOn", measurement.ModifiedOn),
                                new SQLiteParameter("@CreatedBy", measurement.CreatedBy),
                                new SQLiteParameter("@ModifiedBy", measurement.ModifiedBy),
                                new SQLiteParameter("@SyncId", nextSyncId),
                            };

                            string measurementQuery = @"
INSERT INTO UTGMeasurement 
(UTGInspectionId,LocalUTGInspectionId, PointNPosition, Drawing, CorrosionLoop, Piping, TNominal, LastThickness, CurrentThickness, 
 MinThickness, Difference, CorrosionRate, RemainingLife, CreatedOn, ModifiedOn, CreatedBy, ModifiedBy) 
VALUES 
(@UTGInspectionId,@LocalUTGInspectionId, @PointNPosition, @Drawing, @CorrosionLoop, @Piping, @TNominal, @LastThickness, @CurrentThickness, 
 @MinThickness, @Difference, @CorrosionRate, @RemainingLife, @CreatedOn, @ModifiedOn, @CreatedBy, @ModifiedBy);";

                            DataAccess.ExecuteSQLParameterized(measurementQuery, measurementParams);
                        }
                    }
                    else if (isEditing) {
                        // Update UTGInspection first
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
    Scope = @Scope,
    TestExamExecuted = @TestExamExecuted,
    Results = @Results,
    RevisionDate = @RevisionDate,
    RevisionReason = @RevisionReason,
    RevisionReviewNo = @RevisionReviewNo,
    Comments = @Comments,
    OperationalDataId = @OperationalDataId,
    OperationalDataSyncId = @OperationalDataSyncId,
    TypeAndTag = @TypeAndTag,
    Transducer = @Transducer,
    CalibrationDate = @CalibrationDate,
    Inspect_Date = @Inspect_Date,
    Next_Insp_Date = @Next_Insp_Date,
    Inspect_Start_Date = @Inspect_Start_Date,
    Inspect_End_Date = @Inspect_End_Date,
    CalibrationBlock = @CalibrationBlock,
    CalibrationValidity = @CalibrationValidity,
    SyncStatus = @SyncStatus
WHERE SyncId = @SyncId";

                        // The row is matched by SyncId because the record has no server id yet.
                        // UTGInspectionId is written from selectedRow and is 0 in this branch.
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
                            new SQLiteParameter("@Scope", selectedRow.Scope),
                            new SQLiteParameter("@TestExamExecuted", selectedRow.TestExamExecuted),
                            new SQLiteParameter("@Results", selectedRow.Results),
                            new SQLiteParameter("@RevisionDate", selectedRow.RevisionDate),
                            new SQLiteParameter("@RevisionReason", selectedRow.RevisionReason),
                            new SQLiteParameter("@RevisionReviewNo", selectedRow.RevisionReviewNo),
                            new SQLiteParameter("@Comments", selectedRow.Comments),
                            new SQLiteParameter("@OperationalDataId", selectedRow.OperationalDataId),
                            new SQLiteParameter("@OperationalDataSyncId", selectedRow.OperationalDataSyncId),
                            new SQLiteParameter("@TypeAndTag", selectedRow.TypeAndTag),
                            new SQLiteParameter("@Transducer", selectedRow.Transducer),
                            new SQLiteParameter("@CalibrationDate", selectedRow.CalibrationDate),
                            new SQLiteParameter("@Inspect_Date", selectedRow.Insp_Date),
                            new SQLiteParameter("@Next_Insp_Date", selectedRow.Next_Insp_Date),
                            new SQLiteParameter("@Inspect_Start_Date", selectedRow.Insp_Start_Date),
                            new SQLiteParameter("@Inspect_End_Date", selectedRow.Insp_End_Date),
                            new SQLiteParameter("@CalibrationBlock", selectedRow.CalibrationBlock),
                            new SQLiteParameter("@CalibrationValidity", selectedRow.CalibrationValidity),
                            new SQLiteParameter("@SyncStatus", "NOT SYNCED"),
                            new SQLiteParameter("@IsUpdated", 1),
                            new SQLiteParameter("@IsDeleted", DbType.AnsiString),
                            new SQLiteParameter("@UTGInspectionId", selectedRow.UTGInspectionId)
                        };

                        DataAccess.ExecuteSQLParameterized(query, parameters);
                        // Now insert/update measurements
                        foreach (var measurement in selectedRow.UTGMeasurements) {
                            // A row with both ids at 0 has never been stored, for example one made
                            // by UTGMeasurementCopyBtn_Click, and is inserted. Any other row is
                            // updated by its LocalUTGMeasurementId.
                            if (measurement.UTGMeasurementId == 0 && measurement.LocalUTGMeasurementId == 0)
                            {
                                // INSERT new measurement locally
                                string insertMeasurementQuery = @"
            INSERT INTO UTGMeasurement 
            (UTGInspectionId, LocalUTGInspectionId, PointNPosition, Drawing, CorrosionLoop, Piping, TNominal, LastThickness, CurrentThickness, 
             MinThickness, Difference, CorrosionRate, RemainingLife, CreatedOn, ModifiedOn, CreatedBy, ModifiedBy, SyncId) 
            VALUES 
            (@UTGInspectionId, @LocalUTGInspectionId, @PointNPosition, @Drawing, @CorrosionLoop, @Piping, @TNominal, @LastThickness, @CurrentThickness, 
             @MinThickness, @Difference, @CorrosionRate, @RemainingLife, @CreatedOn, @ModifiedOn, @CreatedBy, @ModifiedBy, @SyncId);";

                                // New rows take the inspection's current UTGInspectionId, which is
                                // 0 here, and are linked by SyncId through LocalUTGInspectionId.
                                var measurementInsertParameters = new List<SQLiteParameter>
                                {
                                    new SQLiteParameter("@UTGInspectionId", selectedRow.UTGInspectionId),
                                    new SQLiteParameter("@LocalUTGInspectionId", selectedRow.SyncId),
                                    new SQLiteParameter("@PointNPosition", measurement.PointNPosition),
                                    new SQLiteParameter("@Drawing", measurement.Drawing),
                                    new SQLiteParameter("@CorrosionLoop", measurement.CorrosionLoop),
                                    new SQLiteParameter("@Piping", measurement.Piping),
                                    new SQLiteParameter("@TNominal", measurement.TNominal),
                                    new SQLiteParameter("@LastThickness", measurement.LastThickness),
                                    new SQLiteParameter("@CurrentThickness", measurement.CurrentThickness),
                                    new SQLiteParameter("@MinThickness", measurement.MinThickness),
                                    new SQLiteParameter("@Difference", measurement.Difference),
                                    new SQLiteParameter("@CorrosionRate", measurement.CorrosionRate),
                                    new SQLiteParameter("@RemainingLife", measurement.RemainingLife),
                                    new SQLiteParameter("@CreatedOn", measurement.CreatedOn),
                                    new SQLiteParameter("@ModifiedOn", measurement.ModifiedOn),
                                    new SQLiteParameter("@CreatedBy", measurement.CreatedBy),
                                    new SQLiteParameter("@ModifiedBy", measurement.ModifiedBy),
                                    new SQLiteParameter("@SyncId", (nextSyncId++).ToString())
                                };

                                DataAccess.ExecuteSQLParameterized(insertMeasurementQuery, measurementInsertParameters);
                            }
                            else {
                                string measurementQuery = @"
            UPDATE UTGMeasurement
            SET
                UTGInspectionId = @UTGInspectionId,
                PointNPosition = @PointNPosition,
                Drawing = @Drawing,
                CorrosionLoop = @CorrosionLoop,
                Piping = @Piping,
                TNominal = @TNominal,
                LastThickness = @LastThickness,
                CurrentThickness = @CurrentThickness,
                MinThickness = @MinThickness,
                Difference = @Difference,
                CorrosionRate = @CorrosionRate,
                RemainingLife = @RemainingLife,
                CreatedOn = @CreatedOn,
                ModifiedOn = @ModifiedOn,
                CreatedBy = @CreatedBy,
                ModifiedBy = @ModifiedBy,
                LocalUTGInspectionId = @LocalUTGInspectionId
                WHERE LocalUTGMeasurementId = @LocalUTGMeasurementId;";

                                // The update keeps each measurement's own UTGInspectionId rather
                                // than the inspection's, unlike the insert above.
                                List<SQLiteParameter> measurementParameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@LocalUTGMeasurementId", measurement.LocalUTGMeasurementId),
                new SQLiteParameter("@UTGInspectionId", measurement.UTGInspectionId),
                new SQLiteParameter("@LocalUTGInspectionId", selectedRow.SyncId),
                new SQLiteParameter("@PointNPosition", measurement.PointNPosition),
                new SQLiteParameter("@Drawing", measurement.Drawing),
                new SQLiteParameter("@CorrosionLoop", measurement.CorrosionLoop),
                new SQLiteParameter("@Piping", measurement.Piping),
                new SQLiteParameter("@TNominal", measurement.TNominal),
                new SQLiteParameter("@LastThickness", measurement.LastThickness),
                new SQLiteParameter("@CurrentThickness", measurement.CurrentThickness),
                new SQLiteParameter("@MinThickness", measurement.MinThickness),
                new SQLiteParameter("@Difference", measurement.Difference),
                new SQLiteParameter("@CorrosionRate", measurement.CorrosionRate),
                new SQLiteParameter("@RemainingLife", measurement.RemainingLife),
                new SQLiteParameter("@CreatedOn", measurement.CreatedOn),
                new SQLiteParameter("@ModifiedOn", measurement.ModifiedOn),
                new SQLiteParameter("@CreatedBy", measurement.CreatedBy),
                new SQLiteParameter("@ModifiedBy", measurement.ModifiedBy),
                new SQLiteParameter("@UTGMeasurementId", measurement.UTGMeasurementId),
            };
                                DataAccess.ExecuteSQLParameterized(measurementQuery, measurementParameters);
                            }
                        }
                    }
                } else {
                    // Record already known to the server: the row is matched by UTGInspectionId,
                    // and SyncId is rewritten from selectedRow, so the local link key follows the
                    // in-memory value.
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
    Scope = @Scope,
    TestExamExecuted = @TestExamExecuted,
    Results = @Results,
    RevisionDate = @RevisionDate,
    RevisionReason = @RevisionReason,
    RevisionReviewNo = @RevisionReviewNo,
    Comments = @Comments,
    OperationalDataId = @OperationalDataId,
    OperationalDataSyncId = @OperationalDataSyncId,
    TypeAndTag = @TypeAndTag,
    Transducer = @Transducer,
    CalibrationDate = @CalibrationDate,
    Inspect_Date = @Inspect_Date,
    Next_Insp_Date = @Next_Insp_Date,
    Inspect_Start_Date = @Inspect_Start_Date,
    Inspect_End_Date = @Inspect_End_Date,
    CalibrationBlock = @CalibrationBlock,
    CalibrationValidity = @CalibrationValidity,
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
                        new SQLiteParameter("@Scope", selectedRow.Scope),
                        new SQLiteParameter("@TestExamExecuted", selectedRow.TestExamExecuted),
                        new SQLiteParameter("@Results", selectedRow.Results),
                        new SQLiteParameter("@RevisionDate", selectedRow.RevisionDate),
                        new SQLiteParameter("@RevisionReason", selectedRow.RevisionReason),
                        new SQLiteParameter("@RevisionReviewNo", selectedRow.RevisionReviewNo),
                        new SQLiteParameter("@Comments", selectedRow.Comments),
                        new SQLiteParameter("@OperationalDataId", selectedRow.OperationalDataId),
                        new SQLiteParameter("@OperationalDataSyncId", selectedRow.OperationalDataSyncId),
                        new SQLiteParameter("@TypeAndTag", selectedRow.TypeAndTag),
                        new SQLiteParameter("@Transducer", selectedRow.Transducer),
                        new SQLiteParameter("@CalibrationDate", selectedRow.CalibrationDate),
                        new SQLiteParameter("@Inspect_Date", selectedRow.Insp_Date),
                        new SQLiteParameter("@Next_Insp_Date", selectedRow.Next_Insp_Date),
                        new SQLiteParameter("@Inspect_Start_Date", selectedRow.Insp_Start_Date),
                        new SQLiteParameter("@Inspect_End_Date", selectedRow.Insp_End_Date),
                        new SQLiteParameter("@CalibrationBlock", selectedRow.CalibrationBlock),
                        new SQLiteParameter("@CalibrationValidity", selectedRow.CalibrationValidity),
                        new SQLiteParameter("@SyncStatus", "NOT SYNCED"),
                        new SQLiteParameter("@IsUpdated", 1),
                        new SQLiteParameter("@IsDeleted", DbType.AnsiString),
                        new SQLiteParameter("@UTGInspectionId", selectedRow.UTGInspectionId),
                    };

                    DataAccess.ExecuteSQLParameterized(query, parameters);

                    // As in the branch above, a row with either id set is updated, matched by
                    // LocalUTGMeasurementId, and a row with both ids at 0 is inserted with its own
                    // next SyncId.
                    if (selectedRow.UTGInspectionId != 0) {

                        // Unlike the other branches, the inspection's server id is known here, so
                        // both updates and inserts below can store it on the measurement rows.
                        foreach (var measurement in selectedRow.UTGMeasurements) {
                            if (measurement.LocalUTGMeasurementId != 0 || measurement.UTGMeasurementId != 0) {
                                string updateMeasurementQuery = @"
                                    UPDATE UTGMeasurement
                                    SET
                                        UTGInspectionId = @UTGInspectionId,
                                        PointNPosition = @PointNPosition,
                                        Drawing = @Drawing,
                                        CorrosionLoop = @CorrosionLoop,
                                        Piping = @Piping,
                                        TNominal = @TNominal,
                                        LastThickness = @LastThickness,
                                        CurrentThickness = @CurrentThickness,
                                        MinThickness = @MinThickness,
                                        Difference = @Difference,
                                        CorrosionRate = @CorrosionRate,
                                        RemainingLife = @RemainingLife,
                                        CreatedOn = @CreatedOn,
                                        ModifiedOn = @ModifiedOn,
                                        CreatedBy = @CreatedBy,
                                        ModifiedBy = @ModifiedBy
                                    WHERE LocalUTGMeasurementId = @LocalUTGMeasurementId;";

                                // Updates give every measurement the inspection's UTGInspectionId,
                                // so measurements first stored with UTGInspectionId 0 receive the
                                // server id here.
                                List<SQLiteParameter> updateParameters = new List<SQLiteParameter>
                                {
                    new SQLiteParameter("@UTGInspectionId", selectedRow.UTGInspectionId),                    
                    new SQLiteParameter("@PointNPosition", measurement.PointNPosition),
                    new SQLiteParameter("@Drawing", measurement.Drawing),
                    new SQLiteParameter("@CorrosionLoop", measurement.CorrosionLoop),
                    new SQLiteParameter("@Piping", measurement.Piping),
                    new SQLiteParameter("@TNominal", measurement.TNominal),
                    new SQLiteParameter("@LastThickness", measurement.LastThickness),
                    new SQLiteParameter("@CurrentThickness", measurement.CurrentThickness),
                    new SQLiteParameter("@MinThickness", measurement.MinThickness),
                    new SQLiteParameter("@Difference", measurement.Difference),
                    new SQLiteParameter("@CorrosionRate", measurement.CorrosionRate),
                    new SQLiteParameter("@RemainingLife", measurement.RemainingLife),
                    new SQLiteParameter("@CreatedOn", measurement.CreatedOn),
                    new SQLiteParameter("@ModifiedOn", measurement.ModifiedOn),
                    new SQLiteParameter("@CreatedBy", measurement.CreatedBy),
                    new SQLiteParameter("@ModifiedBy", measurement.ModifiedBy),
                    new SQLiteParameter("@LocalUTGMeasurementId", measurement.LocalUTGMeasurementId),
                };

                                DataAccess.ExecuteSQLParameterized(updateMeasurementQuery, updateParameters);

                            }
                            else {
                                string insertMeasurementQuery = @"
            INSERT INTO UTGMeasurement 
            (UTGInspectionId, LocalUTGInspectionId, PointNPosition, Drawing, CorrosionLoop, Piping, TNominal, LastThickness, CurrentThickness, 
             MinThickness, Difference, CorrosionRate, RemainingLife, CreatedOn, ModifiedOn, CreatedBy, ModifiedBy, SyncId) 
            VALUES 
            (@UTGInspectionId, @LocalUTGInspectionId, @PointNPosition, @Drawing, @CorrosionLoop, @Piping, @TNominal, @LastThickness, @CurrentThickness, 
             @MinThickness, @Difference, @CorrosionRate, @RemainingLife, @CreatedOn, @ModifiedOn, @CreatedBy, @ModifiedBy, @SyncId);";

                                // LocalUTGInspectionId still receives the SyncId, so a new row can
                                // be found by either key in GetAllMeasurements.
                                var measurementInsertParameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@UTGInspectionId", selectedRow.UTGInspectionId),
                new SQLiteParameter("@LocalUTGInspectionId", selectedRow.SyncId),
                new SQLiteParameter("@PointNPosition", measurement.PointNPosition),
                new SQLiteParameter("@Drawing", measurement.Drawing),
                new SQLiteParameter("@CorrosionLoop", measurement.CorrosionLoop),
                new SQLiteParameter("@Piping", measurement.Piping),
                new SQLiteParameter("@TNominal", measurement.TNominal),
                new SQLiteParameter("@LastThickness", measurement.LastThickness),
                new SQLiteParameter("@CurrentThickness", measurement.CurrentThickness),
                new SQLiteParameter("@MinThickness", measurement.MinThickness),
                new SQLiteParameter("@Difference", measurement.Difference),
                new SQLiteParameter("@CorrosionRate", measurement.CorrosionRate),
                new SQLiteParameter("@RemainingLife", measurement.RemainingLife),
                new SQLiteParameter("@CreatedOn", measurement.CreatedOn),
                new SQLiteParameter("@ModifiedOn", measurement.ModifiedOn),
                new SQLiteParameter("@CreatedBy", measurement.CreatedBy),
                new SQLiteParameter("@ModifiedBy", measurement.ModifiedBy),
                new SQLiteParameter("@SyncId", (nextSyncId++).ToString())
            };

                                DataAccess.ExecuteSQLParameterized(insertMeasurementQuery, measurementInsertParameters);

                            }
                        }
                    }
                }
            }
            catch (Exception ex) {

                MyMessage.Show("Exception Error", ex.Message, "Error", 1);
            }
        }
        /// <summary>
        /// Reads InspectorId from the first row of the Login table. It returns 0 when the table is
        /// empty or the read fails, after showing the error; a NULL InspectorId makes
        /// Convert.ToInt32 throw, which also lands in the catch and gives 0.
        /// </summary>
        private int GetInspectorIdFromLocalDatabase() {
            int inspectorId = 0;

            try {
                var selectQuery = "SELECT InspectorId FROM Login";
                var dataTable = DataAccess.GetDataTable(selectQuery);

                if (dataTable.Rows.Count > 0) {
                    inspectorId = Convert.ToInt32(dataTable.Rows[0]["InspectorId"]);
                }

            }
            catch (Exception ex) {
                MyMessage.Show("Exception Error", ex.Message, "Error", 1);
            }

            return inspectorId;
        }
        /// <summary>
        /// Same first-row rule for the Role column. It returns an empty string when there is no row
        /// or the read fails, and a NULL Role also gives an empty string, since DBNull.ToString()
        /// returns one.
        /// </summary>
        private string GetUserRoleFromLocalDatabase() {
            string userRole = "";

            try {
                var selectQuery = "SELECT Role FROM Login";
                var dataTable = DataAccess.GetDataTable(selectQuery);

                if (dataTable.Rows.Count > 0) {
                    userRole = dataTable.Rows[0]["Role"].ToString();
                }
            }
            catch (Exception ex) {
                MyMessage.Show("Exception Error", ex.Message, "Error", 1);
            }

            return userRole;
        }
        /// <summary>
        /// Looks up the name for the InspectorId property. The local InspectorName hides the
        /// property of the same name, so the property itself is left unchanged. Because InspectorId
        /// is an int, the concatenated query only ever holds digits and an optional minus sign; no
        /// match returns null.
        /// </summary>
        public string GetInspectorNameFromId() {
            string InspectorName = null;

            try {
                var selectQuery = "SELECT InspectorName FROM Inspector WHERE InspectorId =" + InspectorId.ToString();
                var dataTable = DataAccess.GetDataTable(selectQuery);

                if (dataTable.Rows.Count > 0) {
                    InspectorName = dataTable.Rows[0]["InspectorName"].ToString();
                }

            }
            catch (Exception ex) {
                MyMessage.Show("Exception Error", ex.Message, "Error", 1);
            }

            return InspectorName;
        }
        /// <summary>
        /// Returns the table only when it has at least one row. An empty result and any exception
        /// both come back as null, so a caller cannot tell them apart and must check for null
        /// before using Rows.
        /// </summary>
        public DataTable RetrieveValuesForCombo(string query) {
            try {
                DataTable dataTable = DataAccess.GetDataTable(query);

                if (dataTable.Rows.Count > 0) {
                    return dataTable;
                }
                else {
                    return null;
                }
            }
            catch (Exception ex) {
                return null;
            }
        }

        /// <summary>
        /// The online order matters: SaveLocally writes the row as NOT SYNCED, SendJsonDataAsync
        /// then sets ItemIdforImage from the server reply, and only then are the pictures uploaded,
        /// so a new record's pictures carry its server id. The window closes on every path,
        /// including after an error.
        /// </summary>
        public async void SavetoServer() {
            try {
                // Connectivity is checked once here and again inside UploadImagesAsync, so if the
                // connection drops between the two checks, the pictures are only marked NOT
                // SYNCED.
                if (InternetChecker.CheckForInternetConnection()) {
                    loadingGrid.Visibility = Visibility.Visible;

                    SaveLocally();
                    await SendJsonDataAsync();
                    // ItemIdforImage is preferred because, for a new record,
                    // selectedRow.UTGInspectionId is still 0 after the send; only the database row
                    // was given the server id.
                    await UploadImagesAsync(ItemIdforImage != 0 ? ItemIdforImage : selectedRow.UTGInspectionId);

                    MyMessage.Show("Sent", "Data Sent to Server", "Done", 1);

                    // A failure in this call skips the lines below and goes to the catch, which
                    // still hides the loading grid and closes the window.
                    await ItemInspectionService.UTG_Item_InspectionsApi();

                    loadingGrid.Visibility = Visibility.Collapsed;
                    Close();
                }
                else {
                    SaveLocally();
                    // Offline, the upload call takes its offline branch and only marks the panel's
                    // pictures NOT SYNCED; nothing is sent.
                    await UploadImagesAsync(ItemIdforImage != 0 ? ItemIdforImage : selectedRow.UTGInspectionId);
                    MyMessage.Show("No Internet", "Data Saved Locally, Internet Connection is not available - Try again ", "Error", 1);
                    Close();
                }
            }
            catch (Exception Ex) {
                // MyMessageBox.Checker is set to 1 only while this error message is shown and is
                // set back to 0 right after.
                MyMessageBox.Checker = 1;
                MyMessage.Show("Exception Error", Ex.Message, "Error", 1);
                MyMessageBox.Checker = 0;
                loadingGrid.Visibility = Visibility.Collapsed;
                Close();
            }
        }
        /// <summary>
        /// Copies the form back into selectedRow. A combo with no selection leaves the stored id as
        /// it was instead of zeroing it. Text boxes and date pickers are always copied, so a
        /// cleared picker stores null.
        /// </summary>
        public void Save() {
            if (CmboInspector.SelectedValue != null) selectedRow.InspectorId = Convert.ToInt32(CmboInspector.SelectedValue);
            if (ItemTypeComboBox.SelectedValue != null) selectedRow.ItemtypeId = Convert.ToInt32(ItemTypeComboBox.SelectedValue);
            if (cmboManufacturer.SelectedValue != null) selectedRow.ManufacturerId = Convert.ToInt32(cmboManufacturer.SelectedValue);
            if (cmboStandard.SelectedValue != null) selectedRow.StandardId = Convert.ToInt32(cmboStandard.SelectedValue);
            if (CombLocations.SelectedValue != null) selectedRow.LocationId = Convert.ToInt32(CombLocations.SelectedValue);

            // Both branches store the entry's id and SyncId. An entry with id 0 keeps
            // OperationalDataId at 0 and is linked through OperationalDataSyncId alone, and with
            // no selected entry neither field changes.
            var selectedItem = cmbooperationalData.SelectedItem as OperationalData;
            if (selectedItem != null) {
                if (selectedItem.OperationalDataId == 0) {
                    selectedRow.OperationalDataId = 0;
                    selectedRow.OperationalDataSyncId = selectedItem.SyncId;
                }
                else {
                    selectedRow.OperationalDataId = selectedItem.OperationalDataId;
                    selectedRow.OperationalDataSyncId = selectedItem.SyncId;
                }

            }
            selectedRow.SerialNumber = txtSerialNumber.Text;
            selectedRow.TypeAndTag = TypeandTagTextbox.Text;

            selectedRow.Transducer = txtTransducer.Text;
            selectedRow.CalibrationBlock = txtCalibrationBlock.Text;
            selectedRow.CalibrationValidity = txtCalibrationValidity.Text;
            selectedRow.Revision = txtRevision.Text;
            selectedRow.ExecutedService = txtExecutedService.Text;
            selectedRow.InspectLineSys = txtInspectLineSys.Text;

            selectedRow.Wo = txtWO.Text;
            selectedRow.RevisionReviewNo = txtRevisionReviewNo.Text;
            selectedRow.RevisionReason = txtReasonofReview.Text;
            selectedRow.Comments = txtComments.Text;


            selectedRow.RevisionDate = dateRevision.SelectedDate;
            selectedRow.CalibrationDate = dateCalibration.SelectedDate;
            selectedRow.Insp_Date = insp_Date.SelectedDate;
            selectedRow.Next_Insp_Date = next_insp_Date.SelectedDate;
            selectedRow.Insp_Start_Date = insp_start_Date.SelectedDate;
            selectedRow.Insp_End_Date = insp_end_Date.SelectedDate;


            var measurements = new ObservableCollection<UTGMeasurement>();
            // Reading dgUTGMeasurements.Items takes the rows in the grid's current order. The type
            // test drops any item that is not a UTGMeasurement, such as the placeholder row a
            // DataGrid shows for adding rows.
            foreach (var item in dgUTGMeasurements.Items) {
                // Check if the item is null or not of the correct type
                var measurement = item as UTGMeasurement;
                if (measurement != null) {
                    measurements.Add(measurement);
                }
            }
            // A new collection is assigned, so rows added to or removed from the grid afterwards
            // are not seen in selectedRow until Save runs again.
            selectedRow.UTGMeasurements = measurements;
        }
        public void Add() {

        }
        private void TxtSerialN_TextChanged(object sender, TextChangedEventArgs e) {
            if (!string.IsNullOrEmpty(txtSerialNumber.Text)) {
                var cleaned = string.Concat(txtSerialNumber.Text);
                if (cleaned != txtSerialNumber.Text) {
                    txtSerialNumber.Text = cleaned;
                    txtSerialNumber.CaretIndex = cleaned.Length;
                }
            }
        }
        /// <summary>
        /// True when every character is a Unicode letter or digit. An empty string also returns
        /// true because All holds for a sequence with no elements, and a null input throws
        /// ArgumentNullException.
        /// </summary>
        private bool IsValidSerialNumber(string input) {
            return input.All(char.IsLetterOrDigit);
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            Close();
        }
        /// <summary>
        /// The limit counts pictures already in the panel: with 6 shown, picking 2 files is allowed
        /// and picking 3 is refused as a whole, with no file added. Files are inserted one at a
        /// time and awaited, so each insert is stored before the next MAX(SyncId) read and the
        /// pictures get consecutive SyncIds.
        /// </summary>
        private async void UploadImage_Click(object sender, RoutedEventArgs e) {
            OpenFileDialog openFileDialog = new OpenFileDialog {
                Filter = "Image files (*.png;*.jpeg;*.jpg)|*.png;*.jpeg;*.jpg",
                Multiselect = true
            };

            if (openFileDialog.ShowDialog() == true) {
                int existing = SelectedImagesPanel.Count;
                var selectedFiles = openFileDialog.FileNames;

                if (existing + selectedFiles.Length > 8) {
                    ImageLimitMessage.Text = "Maximum 8 images are allowed.";
                    ImageLimitMessage.Visibility = Visibility.Visible;
                    return;
                }

                ImageLimitMessage.Visibility = Visibility.Collapsed;

                foreach (var fileName in selectedFiles) {
                    await InsertImageToDatabaseAsync(fileName);
                }

                RefreshImagesPanel();
            }
        }
        /// <summary>
        /// Setting ItemsSource to null and back makes ImagesPanel rebuild its items from
        /// SelectedImagesPanel.
        /// </summary>
        private void RefreshImagesPanel() {
            // Clear and re-bind to force UI refresh
            ImagesPanel.ItemsSource = null;
            ImagesPanel.ItemsSource = SelectedImagesPanel;
        }

        /// <summary>
        /// Reads the file as Base64, adds the picture to SelectedImagesPanel and inserts it into
        /// UTG_InspectionItem_Pictures as NOT SYNCED. The two branches differ only in
        /// UTGItemMasterId, the key RetrievePicturesForInspections uses when an inspection has no
        /// server id yet. With neither flag set, the file is ignored.
        /// </summary>
        private async Task InsertImageToDatabaseAsync(string fileName) {
            if (isAdding) {
                // The picture SyncId is MAX+1 over the pictures table, so an empty table gives 1.
                int newSyncId = await GetNextSyncIdAsyncPicture();
                // For a new record the picture is tied to the SyncId the inspection will get,
                // because btnSave_Click later also assigns MAX+1 of UTGInspections. If the highest
                // stored SyncId is 41, the picture's UTGItemMasterId and the saved record's SyncId
                // are both 42, provided no other inspection is inserted in between.
                int ItemInspectionSyncId = await GetNextSyncIdAsync();

                // A read failure gives null here; the picture is still added and stored, but with
                // no Base64 text.
                var imgByteArray = await ConvertImageToBase64(fileName);
                base64img = imgByteArray;

                // ItemIdforImage is 0 until SendJsonDataAsync has succeeded in this window, so a
                // picture added before the first send is stored with UTGInspectionId 0 and is
                // found by UTGItemMasterId instead.
                var imageDetails = new UTG_InspectionItems_Pictures {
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


                    UTGItemMasterId = Convert.ToInt32(ItemInspectionSyncId),
                };

                // The picture is added to the panel before the database write, so
                // UploadImagesAsync includes it on the next save.
                SelectedImagesPanel.Add(imageDetails);
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString)) {
                    await connection.OpenAsync();

                    string insertQuery = @"INSERT INTO UTG_InspectionItem_Pictures(
        SyncId, PictureId, PicturePath, Picture, UTGInspectionId,
        ImageBase64, CreatedOn, ModifiedOn, ThumbnailPath,
        CreatedById, ModifiedById, SyncStatus, UTGItemMasterId)
    VALUES (
        @SyncId, @PictureId, @PicturePath, @Picture, @UTGInspectionId,
        @ImageBase64, @CreatedOn, @ModifiedOn, @ThumbnailPath,
        @CreatedById, @ModifiedById, @SyncStatus, @UTGItemMasterId)";

                    using (var command = new SQLiteCommand(insertQuery, connection)) {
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
                        command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");

                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            else if (isEditing) {
                // For an existing record UTGItemMasterId is the record's current SyncId.
                // Convert.ToInt32 turns a null SyncId into 0 and throws FormatException for text
                // that is not a whole number.
                int newSyncId = await GetNextSyncIdAsyncPicture();
                var imgByteArray = await ConvertImageToBase64(fileName);
                base64img = imgByteArray;

                var imageDetails = new UTG_InspectionItems_Pictures {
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


                    UTGItemMasterId = Convert.ToInt32(selectedRow.SyncId),
                };

                SelectedImagesPanel.Add(imageDetails);
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString)) {
                    await connection.OpenAsync();

                    string insertQuery = @"INSERT INTO UTG_InspectionItem_Pictures(
        SyncId, PictureId, PicturePath, Picture, UTGInspectionId,
        ImageBase64, CreatedOn, ModifiedOn, ThumbnailPath,
        CreatedById, ModifiedById, SyncStatus, UTGItemMasterId)
    VALUES (
        @SyncId, @PictureId, @PicturePath, @Picture, @UTGInspectionId,
        @ImageBase64, @CreatedOn, @ModifiedOn, @ThumbnailPath,
        @CreatedById, @ModifiedById, @SyncStatus, @UTGItemMasterId)";

                    using (var command = new SQLiteCommand(insertQuery, connection)) {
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
                        command.Parameters.AddWithValue("@UTGItemMasterId", imageDetails.UTGItemMasterId);

                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
        }
        /// <summary>
        /// Offline, the picture is only marked deleted (IsDeleted = 1, NOT SYNCED) through
        /// SoftDeletePictureAsync; online, it is removed through HardDeletePictureAsync. The panel
        /// entry is removed only when the chosen delete reports success, and answering No changes
        /// nothing.
        /// </summary>
        private async void DeleteImage_Click(object sender, RoutedEventArgs e) {
            if (sender is Button button && button.Tag is UTG_InspectionItems_Pictures imageItem) {
                try {
                    bool success = false;
                    bool isonline = InternetChecker.CheckForInternetConnection();
                    if (!isonline) {
                        var confirmResult1 = MessageBox.Show(
                        "Are you sure you want to permanently delete this image? This action cannot be undone.",
                        "Confirm Hard Delete",
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Warning);

                        if (confirmResult1 == MessageBoxResult.Yes) {
                            // Perform soft delete
                            success = await SoftDeletePictureAsync(imageItem);
                            if (success) {
                                SelectedImagesPanel.Remove(imageItem);
                                MyMessage.Show("Success", "Image soft deleted successfully", "Done", 2);
                            }
                        }
                        // The return keeps the offline case from also reaching the second prompt
                        // and the hard delete below.
                        return;

                    }


                    var confirmResult = MessageBox.Show(
                        "Are you sure you want to permanently delete this image? This action cannot be undone.",
                        "Confirm Hard Delete",
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Warning);

                    if (confirmResult == MessageBoxResult.Yes) {
                        // Perform hard delete
                        success = await HardDeletePictureAsync(imageItem);
                        if (success) {
                            SelectedImagesPanel.Remove(imageItem);
                            MyMessage.Show("Success", "Image permanently deleted", "Done", 2);
                        }
                    }
                }
                catch (Exception ex) {
                    MessageBox.Show("Error removing image: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        /// <summary>
        /// Deletes by PicturePath, so every stored picture row picked from the same file path is
        /// removed, not just one.
        /// </summary>
        private async Task DeleteImageFromDatabaseAsync(string filePath) {
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString)) {
                await connection.OpenAsync();

                string deleteQuery = "DELETE FROM UTG_InspectionItem_Pictures WHERE PicturePath = @PicturePath";

                using (var command = new SQLiteCommand(deleteQuery, connection)) {
                    command.Parameters.AddWithValue("@PicturePath", filePath);
                    await command.ExecuteNonQueryAsync();
                }
            }
        }
        /// <summary>
        /// Numeric MAX of the pictures' SyncIds plus one, parsed as int; an empty table or a result
        /// that does not parse gives 1. The value is not reserved, so each picture must be inserted
        /// before the next one asks.
        /// </summary>
        private async Task<int> GetNextSyncIdAsyncPicture() {
            int maxSyncId = 0;

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString)) {
                await connection.OpenAsync();
                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM UTG_InspectionItem_Pictures";

                using (var command = new SQLiteCommand(query, connection)) {
                    var result = await command.ExecuteScalarAsync();
                    if (result != DBNull.Value && result != null) {
                        string syncIdString = result.ToString();
                        if (int.TryParse(syncIdString, out int parsedSyncId)) {
                            maxSyncId = parsedSyncId;
                        }
                    }
                }
            }

            return maxSyncId + 1;
        }
        /// <summary>
        /// Same MAX-plus-one rule over UTGInspections. InsertImageToDatabaseAsync uses it to
        /// predict the SyncId a new inspection will receive.
        /// </summary>
        private async Task<int> GetNextSyncIdAsync() {
            int maxSyncId = 0;

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString)) {
                await connection.OpenAsync();
                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM UTGInspections";

                using (var command = new SQLiteCommand(query, connection)) {
                    var result = await command.ExecuteScalarAsync();
                    if (result != DBNull.Value && result != null) {
                        string syncIdString = result.ToString();
                        if (int.TryParse(syncIdString, out int parsedSyncId)) {
                            maxSyncId = parsedSyncId;
                        }
                    }
                }
            }

            return maxSyncId + 1;
        }
        /// <summary>
        /// Writes the server's PictureId onto the local picture row with the given SyncId. Errors
        /// are shown and not thrown, so UploadImagesAsync still runs its SyncStatus update
        /// afterwards.
        /// </summary>
        private async Task UpdatePictureIdInDatabaseAsync(int syncid, int entityId) {
            try {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString)) {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE UTG_InspectionItem_Pictures SET PictureId = @entityId WHERE SyncId = @syncid";

                    using (var command = new SQLiteCommand(updateQuery, connection)) {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);

                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex) {
                MessageBox.Show("Error updating ExPictureId in database: " + ex.Message);
            }
        }
        /// <summary>
        /// Loads the whole file into one buffer sized to the file length and returns it as Base64,
        /// which takes 4 characters for every 3 bytes, rounded up; a 1,000,000-byte file gives
        /// 1,333,336 characters. Any I/O error is written to the console and returns null.
        /// </summary>
        private async Task<string> ConvertImageToBase64(string imagePath) {
            try {
                using (var fileStream = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, true)) {
                    var buffer = new byte[fileStream.Length];
                    await fileStream.ReadAsync(buffer, 0, buffer.Length);
                    return Convert.ToBase64String(buffer);
                }
            }
            catch (Exception ex) {
                Console.WriteLine("Error converting image to Base64: " + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Replaces the panel contents with the pictures stored for an inspection. Retrieval runs
        /// before Clear, so an error while reading leaves the panel as it was. The IsDeleted filter
        /// repeats the query's own condition.
        /// </summary>
        public void LoadImages(int inspectionId, string syncId) {
            try {
                ObservableCollection<UTG_InspectionItems_Pictures> images = RetrievePicturesForInspections(inspectionId, syncId);

                SelectedImagesPanel.Clear();
                foreach (var image in images.Where(p => p.IsDeleted == 0 || p.IsDeleted == null))
                {
                    SelectedImagesPanel.Add(image);
                }
            }
            catch (Exception ex) {
                MessageBox.Show("Error loading images: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// A non-zero inspectionId selects pictures by server inspection id. 0 selects them by
        /// UTGItemMasterId instead, the SyncId link set when the picture was added. Soft-deleted
        /// rows are excluded in both cases.
        /// </summary>
        public static ObservableCollection<UTG_InspectionItems_Pictures> RetrievePicturesForInspections(int inspectionId, string syncId) {
            var pictures = new ObservableCollection<UTG_InspectionItems_Pictures>();

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString)) {
                connection.Open();
                string query;
                var command = new SQLiteCommand();
                command.Connection = connection;
                if (inspectionId != 0) {
                    query = @"SELECT SyncId, PictureId, PicturePath, Picture, UTGInspectionId, 
                             ImageBase64, CreatedOn, ModifiedOn, ThumbnailPath, 
                             CreatedById, ModifiedById, IsDeleted 
                      FROM UTG_InspectionItem_Pictures 
                      WHERE UTGInspectionId = @InspectionId AND (IsDeleted = 0 OR IsDeleted IS NULL)";
                    command.CommandText = query;
                    command.Parameters.AddWithValue("@InspectionId", inspectionId);

                }
                else {
                    query = @"SELECT SyncId, PictureId, PicturePath, Picture, UTGInspectionId, 
                             ImageBase64, CreatedOn, ModifiedOn, ThumbnailPath, 
                             CreatedById, ModifiedById, IsDeleted
                      FROM UTG_InspectionItem_Pictures 
                      WHERE UTGItemMasterId = @UTGItemMasterId AND (IsDeleted = 0 OR IsDeleted IS NULL)";
                    command.CommandText = query;
                    command.Parameters.AddWithValue("@UTGItemMasterId", syncId);
                }
                var reader = command.ExecuteReader();

                while (reader.Read()) {
                    // The preview BitmapImage is loaded from the file path the picture was picked
                    // from, not from ImageBase64. PicturePath must be an absolute path or URI;
                    // empty or relative text throws UriFormatException, which ends the whole read.
                    var picture = new UTG_InspectionItems_Pictures {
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
                        IsDeleted = reader["IsDeleted"] != DBNull.Value ? Convert.ToInt32(reader["IsDeleted"]) : 0,
                    };

                    pictures.Add(picture);
                }
            }

            return pictures;
        }
        /// <summary>
        /// Online, it posts the picture to the server and, on success, deletes the local row by
        /// SyncId when it has no PictureId or by PictureId otherwise; a failed request shows an
        /// error and keeps the row. Offline, only a picture with PictureId 0 can be deleted, by
        /// SyncId.
        /// </summary>
        private async Task<bool> DeleteImageAsync(UTG_InspectionItems_Pictures picture) {
            if (InternetChecker.CheckForInternetConnection()) {
                var client = new HttpClient();
                var apiUrl = Settings.Default.IP + "/api/UTGItemPictures/DeleteUTGItemImage";

                // The anonymous object uses the picture's property names as JSON keys, so the body
                // has the shape {"pictures":[{"SyncId":...,"PictureId":...,...}]}.
                var requestPayload = new {
                    pictures = new List<object>
        {
            new
            {
                picture.SyncId,
                picture.PictureId,
                picture.PicturePath,
                picture.Picture,
                picture.UTGInspectionId,
                picture.ImageBase64,
                picture.CreatedOn,
                picture.ModifiedOn,
                picture.ThumbnailPath,
                picture.CreatedById,
                picture.ModifiedById
            }
        }
                };

                var jsonPayload = JsonConvert.SerializeObject(requestPayload);
                var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                try {
                    var response = await client.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode) {
                        using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString)) {
                            connection.Open();

                            if (picture.PictureId == 0) {
                                var deleteCmd = new SQLiteCommand("DELETE FROM UTG_InspectionItem_Pictures WHERE SyncId = @SyncId", connection);
                                deleteCmd.Parameters.AddWithValue("@SyncId", picture.SyncId);
                                deleteCmd.ExecuteNonQuery();
                            }
                            else {
                                var deleteCmd = new SQLiteCommand("DELETE FROM UTG_InspectionItem_Pictures WHERE PictureId = @PictureId", connection);
                                deleteCmd.Parameters.AddWithValue("@PictureId", picture.PictureId);
                                deleteCmd.ExecuteNonQuery();
                            }
                        }
                        return true;
                    }
                    else {
                        MessageBox.Show($"Error deleting image: {response.StatusCode} - {response.ReasonPhrase}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
                catch (Exception ex) {
                    MessageBox.Show("Exception: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }
            else {
                // Offline mode - handle local deletion
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString)) {
                    connection.Open();

                    if (picture.PictureId == 0) {
                        // Local-only picture, safe to delete from DB
                        var deleteCmd = new SQLiteCommand("DELETE FROM UTG_InspectionItem_Pictures WHERE SyncId = @SyncId", connection);
                        deleteCmd.Parameters.AddWithValue("@SyncId", picture.SyncId);
                        deleteCmd.ExecuteNonQuery();
                        return true;
                    }
                    else {
                        // Picture exists on server, cannot delete offline
                        MessageBox.Show("Cannot delete picture offline because it is saved on the server.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                }
            }
        }
        /// <summary>
        /// Online, it posts each panel picture as its own one-item request; for each success it
        /// stores the returned PictureId and marks the row SYNCED under the inspection id. A failed
        /// request shows its status and moves on to the next picture. Offline, it only sets every
        /// panel picture to NOT SYNCED. Every panel entry is sent, including pictures loaded from
        /// the database.
        /// </summary>
        public async Task UploadImagesAsync(int ItemId) {
            if (InternetChecker.CheckForInternetConnection()) {
                foreach (var imageDetails in SelectedImagesPanel) {
                    // The inspection id sent comes from selectedRow, or from ItemIdforImage while
                    // the record has no id yet, which is why SavetoServer calls this only after
                    // SendJsonDataAsync.
                    var payload = new {
                        pictures = new ObservableCollection<UTG_InspectionItems_Pictures>
                        {
                            new UTG_InspectionItems_Pictures {
                                SyncId = imageDetails.SyncId,
                                PictureId = imageDetails.PictureId,
                                PicturePath = imageDetails.PicturePath,
                                Picture = imageDetails.Picture,
                                UTGInspectionId = (selectedRow.UTGInspectionId == 0) ? ItemIdforImage : selectedRow.UTGInspectionId,
                                ImageBase64 = imageDetails.ImageBase64,
                                CreatedOn = imageDetails.CreatedOn,
                                ModifiedOn = imageDetails.ModifiedOn,
                                ThumbnailPath = imageDetails.ThumbnailPath,
                                CreatedById = imageDetails.CreatedById,
                                ModifiedById = imageDetails.ModifiedById
                            }
                        }
                    };

                    using (var httpClient = new HttpClient()) {
                        var jsonData = JsonConvert.SerializeObject(payload);
                        var apiUrl = Settings.Default.IP + "/api/UTGItemPictures/saveUTG_itemPictures";

                        var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                        var response = await httpClient.PostAsync(apiUrl, content);

                        if (response.IsSuccessStatusCode) {
                            var responseContent = await response.Content.ReadAsStringAsync();
                            var responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                            if (responseObject != null && responseObject.Count > 0) {
                                var well = responseObject.FirstOrDefault();
                                int entityId = well.EntityId;

                                // The PictureId update matches on the SyncId the server echoes
                                // back, while the SyncStatus update below matches on the panel
                                // entry's SyncId.
                                await UpdatePictureIdInDatabaseAsync(well.SyncId, entityId);

                                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString)) {
                                    await connection.OpenAsync();

                                    string updateQuery = @"UPDATE UTG_InspectionItem_Pictures
                                                   SET SyncStatus = 'SYNCED',
                                                    UTGInspectionId = @UTGInspectionId
                                                   WHERE SyncId = @SyncId";

                                    using (var command = new SQLiteCommand(updateQuery, connection)) {
                                        command.Parameters.AddWithValue("@SyncId", imageDetails.SyncId);
                                        // This also rewrites UTGInspectionId, moving pictures
                                        // stored with 0 before the first send onto the server id.
                                        command.Parameters.AddWithValue("@UTGInspectionId", selectedRow.UTGInspectionId == 0 ? ItemIdforImage : selectedRow.UTGInspectionId);
                                        await command.ExecuteNonQueryAsync();
                                    }
                                }
                            }
                        }
                        else {
                            MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                        }
                    }
                }
            }
            else {
                foreach (var imageDetails in SelectedImagesPanel) {
                    using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString)) {
                        await connection.OpenAsync();

                        string updateQuery = @"UPDATE UTG_InspectionItem_Pictures
                                       SET SyncStatus = 'NOT SYNCED'
                                       WHERE SyncId = @SyncId";

                        using (var command = new SQLiteCommand(updateQuery, connection)) {
                            command.Parameters.AddWithValue("@SyncId", imageDetails.SyncId);
                            await command.ExecuteNonQueryAsync();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Appends a blank measurement, selects it and opens its second column for editing;
        /// Columns[1] must exist, so the grid needs at least two columns. The row reaches
        /// selectedRow only when Save next copies dgUTGMeasurements.Items.
        /// </summary>
        private void AddUTGRowButton_Click(object sender, RoutedEventArgs e) {
            // Create a new measurement object
            var newMeasurement = new UTGMeasurement();

            // Add to ObservableCollection (UI source)
            UTGMeasurements.Add(newMeasurement);

            // Focus the newly added row
            dgUTGMeasurements.ScrollIntoView(newMeasurement);
            dgUTGMeasurements.SelectedItem = newMeasurement;
            dgUTGMeasurements.CurrentCell = new DataGridCellInfo(newMeasurement, dgUTGMeasurements.Columns[1]);

            // Begin edit mode so the user can modify the inserted row
            dgUTGMeasurements.BeginEdit();
        }
        /// <summary>
        /// Marks the picture IsDeleted = 1 locally and returns true on every path that does not
        /// throw. It is SYNCED when the server accepted the soft delete and NOT SYNCED when the
        /// server refused or there is no connection. Only an exception, from the request or the
        /// local update, returns false.
        /// </summary>
        private async Task<bool> SoftDeletePictureAsync(UTG_InspectionItems_Pictures picture) {
            try {
                if (InternetChecker.CheckForInternetConnection()) {
                    var client = new HttpClient();
                    var apiUrl = Settings.Default.IP + "/api/UTGItemPictures/softDeleteUTGItemImage";

                    var requestPayload = new {
                        pictures = new List<object>
                        {
                            new
                            {
                                // The deletion time and user are sent to the server but not stored
                                // locally; the local update records only ModifiedOn and
                                // ModifiedById.
                                SyncId = picture.SyncId,
                                PictureId = picture.PictureId,
                                IsDeleted = 1,
                                ModifiedOn = DateTime.Now,
                                ModifiedById = LoginModel.ID,
                                DeletedOn = DateTime.Now,
                                DeletedById = LoginModel.ID
                            }
                        }
                    };

                    var jsonPayload = JsonConvert.SerializeObject(requestPayload);
                    var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                    var response = await client.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode) {
                        await UpdatePictureSoftDeleteStatus(picture, 1, "SYNCED");
                        return true;
                    }
                    else {
                        await UpdatePictureSoftDeleteStatus(picture, 1, "NOT SYNCED");
                        MessageBox.Show($"Error soft deleting image from server: {response.StatusCode}. Marked as deleted locally.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return true;
                    }
                }
                else {
                    await UpdatePictureSoftDeleteStatus(picture, 1, "NOT SYNCED");
                    return true;
                }
            }
            catch (Exception ex) {
                MessageBox.Show("Error soft deleting picture: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

        }
        /// <summary>
        /// Sets the delete flag, modifier, modification time and sync status on the picture row
        /// with the given SyncId. With no matching row it changes nothing and raises no error.
        /// </summary>
        private async Task UpdatePictureSoftDeleteStatus(UTG_InspectionItems_Pictures picture, int isDeleted, string syncStatus) {
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString)) {
                await connection.OpenAsync();

                string updateQuery = @"UPDATE UTG_InspectionItem_Pictures 
                              SET IsDeleted = @IsDeleted,                                 
                                  ModifiedOn = @ModifiedOn,
                                  ModifiedById = @ModifiedById,
                                  SyncStatus = @SyncStatus
                              WHERE SyncId = @SyncId";

                using (var command = new SQLiteCommand(updateQuery, connection)) {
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
        /// Online, a picture with a positive PictureId is deleted on the server first and locally
        /// only if that succeeds, while one without a PictureId is deleted locally at once.
        /// Offline, only a picture with PictureId 0 or a local status of NOT SYNCED is deleted;
        /// others are refused with a message.
        /// </summary>
        private async Task<bool> HardDeletePictureAsync(UTG_InspectionItems_Pictures picture) {
            try {
                // Check if picture is synced or not
                string syncStatus = await GetPictureSyncStatusFromDatabase(picture.SyncId);

                // syncStatus, read above, is used only in the offline branch. A failed lookup or a
                // missing row reports NOT SYNCED and so allows an offline delete, while a row
                // whose SyncStatus is NULL reports an empty string and counts as synced.
                if (InternetChecker.CheckForInternetConnection()) {
                    // Online: Delete from server first
                    if (picture.PictureId > 0) // Only delete from server if it has a PictureId
                    {
                        var client = new HttpClient();
                        var apiUrl = Settings.Default.IP + "/api/UTGItemPictures/deleteUTGItemImage";

                        var requestPayload = new {
                            pictures = new List<object>
                            {
                                new
                                {
                                    SyncId = picture.SyncId,
                                    PictureId = picture.PictureId
                                }
                            }
                        };

                        var jsonPayload = JsonConvert.SerializeObject(requestPayload);
                        var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                        var response = await client.PostAsync(apiUrl, content);

                        if (response.IsSuccessStatusCode) {
                            // Server deletion successful, now delete from local database
                            await DeletePictureFromLocalDatabase(picture);
                            return true;
                        }
                        else {
                            MessageBox.Show($"Error deleting image from server: {response.StatusCode}",
                                          "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            return false;
                        }
                    }
                    else {
                        // Picture not synced to server yet, just delete locally
                        await DeletePictureFromLocalDatabase(picture);
                        return true;
                    }
                }
                else {
                    // Offline: Only delete if picture is NOT synced (PictureId = 0 or SyncStatus = "NOT SYNCED")
                    if (picture.PictureId == 0 || syncStatus == "NOT SYNCED") {
                        await DeletePictureFromLocalDatabase(picture);
                        return true;
                    }
                    else {
                        MessageBox.Show("Cannot delete picture offline because it is saved on the server. Use soft delete instead.",
                                      "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                }
            }
            catch (Exception ex) {
                MessageBox.Show("Error hard deleting picture: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }
        private async Task<string> GetPictureSyncStatusFromDatabase(string syncId) {
            try {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString)) {
                    await connection.OpenAsync();
                    string query = "SELECT SyncStatus FROM UTG_InspectionItem_Pictures WHERE SyncId = @SyncId";

                    using (var command = new SQLiteCommand(query, connection)) {
                        command.Parameters.AddWithValue("@SyncId", syncId);
                        var result = await command.ExecuteScalarAsync();
                        return result?.ToString() ?? "NOT SYNCED";
                    }
                }
            }
            catch (Exception ex) {
                Console.WriteLine("Error getting SyncStatus from database: " + ex.Message);
                return "NOT SYNCED"; // Default to not synced if we can't determine status
            }
        }
        /// <summary>
        /// Removes the local picture row by SyncId; the caller removes the panel entry.
        /// </summary>
        private async Task DeletePictureFromLocalDatabase(UTG_InspectionItems_Pictures picture) {
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString)) {
                await connection.OpenAsync();

                string deleteQuery = "DELETE FROM UTG_InspectionItem_Pictures WHERE SyncId = @SyncId";

                using (var command = new SQLiteCommand(deleteQuery, connection)) {
                    command.Parameters.AddWithValue("@SyncId", picture.SyncId);
                    await command.ExecuteNonQueryAsync();
                }
            }
        }
        /// <summary>
        /// Returns false for a non-success status. A transport failure is rethrown as a new
        /// Exception that carries only the caught exception's message.
        /// </summary>
        private async Task<bool> DeleteRecordFromServer(List<int> measurementIds) {
            try {
                using (var httpClient = new HttpClient()) {
                    var apiUrl = Settings.Default.IP + $"/api/UTGItemInspections/deleteUTGMeasurement";
                    // Each id becomes its own object, so the list [5, 9] is posted as
                    // {"ids":[{"id":5},{"id":9}]}.
                    var idsObject = new { ids = measurementIds.Select(id => new { id }).ToList() };

                    var jsonData = JsonConvert.SerializeObject(idsObject);
                    var content = new StringContent(jsonData, Encoding.UTF8, "application/json");

                    var response = await httpClient.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode) {
                        Console.WriteLine($"Successfully deleted {measurementIds.Count} UTG measurements from server");
                        return true;
                    }
                    else {
                        Console.WriteLine($"Server returned {response.StatusCode} for UTG measurement deletion");
                        return false;
                    }
                }
            }
            catch (Exception ex) {
                throw new Exception("Error deleting records from server: " + ex.Message);
            }
        }
        /// <summary>
        /// Deletes each measurement by LocalUTGMeasurementId inside one transaction. If any delete
        /// throws, the transaction is disposed without Commit and none of the listed rows are
        /// removed. The error is rethrown with a prefix for UTGItemDeleteBtn_Click to show.
        /// </summary>
        private async Task HardDeleteFromDatabase(List<UTGMeasurement> measurementsToDelete) {
            try {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString)) {
                    await connection.OpenAsync();

                    using (var transaction = connection.BeginTransaction()) {
                        foreach (var measurement in measurementsToDelete) {
                            string deleteQuery = "DELETE FROM UTGMeasurement WHERE LocalUTGMeasurementId = @LocalUTGMeasurementId";
                            using (var command = new SQLiteCommand(deleteQuery, connection, transaction)) {
                                command.Parameters.AddWithValue("@LocalUTGMeasurementId", measurement.LocalUTGMeasurementId);
                                await command.ExecuteNonQueryAsync();
                            }
                        }
                        transaction.Commit();
                    }
                }
            }
            catch (Exception ex) {
                throw new Exception("Error hard deleting UTG measurements from database: " + ex.Message);
            }
        }
        /// <summary>
        /// Marks each measurement IsDeleted = 1 and NOT SYNCED, matching by server id or local id.
        /// UTGItemDeleteBtn_Click reaches this only for rows with UTGMeasurementId above 0.
        /// ModifiedOn is written as text in the current culture's format, whereas
        /// SoftDeleteMeasurementInDatabase binds a DateTime.
        /// </summary>
        private async Task SoftDeleteInDatabase(List<UTGMeasurement> measurementsToSoftDelete) {
            try {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString)) {
                    await connection.OpenAsync();

                    foreach (var measurement in measurementsToSoftDelete) {
                        string updateQuery = @"UPDATE UTGMeasurement 
                                     SET IsDeleted = 1, 
                                         ModifiedOn = @ModifiedOn,
                                         ModifiedBy = @ModifiedBy,
                                         SyncStatus = 'NOT SYNCED'
                                     WHERE (UTGMeasurementId = @UTGMeasurementId OR LocalUTGMeasurementId = @LocalUTGMeasurementId)";

                        using (var command = new SQLiteCommand(updateQuery, connection)) {
                            command.Parameters.AddWithValue("@UTGMeasurementId", measurement.UTGMeasurementId);
                            command.Parameters.AddWithValue("@LocalUTGMeasurementId", measurement.LocalUTGMeasurementId);
                            command.Parameters.AddWithValue("@ModifiedOn", DateTime.Now.ToString());
                            command.Parameters.AddWithValue("@ModifiedBy", LoginModel.ID);
                            await command.ExecuteNonQueryAsync();
                        }
                    }
                }
            }
            catch (Exception ex) {
                throw new Exception("Error soft deleting UTG measurements in database: " + ex.Message);
            }
        }
        /// <summary>
        /// The argument is compared with LocalUTGMeasurementId. The method returns the stored
        /// SyncStatus, or an empty string when no row matches, the column is NULL or the query
        /// fails.
        /// </summary>
        private string GetSyncStatusFromDatabase(string syncId) {
            try {
                string query = "SELECT SyncStatus FROM UTGMeasurement WHERE LocalUTGMeasurementId = @LocalUTGMeasurementId";
                var parameters = new List<SQLiteParameter>
        {
            new SQLiteParameter("@LocalUTGMeasurementId", syncId),
        };

                DataTable result = DataAccess.GetDataTableParameterized(query, parameters);

                if (result.Rows.Count > 0) {
                    return result.Rows[0]["SyncStatus"]?.ToString() ?? "";
                }
            }
            catch (Exception ex) {
                Console.WriteLine("Error getting SyncStatus: " + ex.Message);
            }
            return "";
        }
        /// <summary>
        /// Passes the measurement's SyncId to GetMeasurementIsDeletedStatusFromDatabase, which
        /// compares it with LocalUTGMeasurementId. The result is true only when the stored
        /// IsDeleted is exactly 1.
        /// </summary>
        private bool IsMeasurementSoftDeleted(UTGMeasurement measurement) {
            return GetMeasurementIsDeletedStatusFromDatabase(measurement.SyncId) == 1;
        }
        /// <summary>
        /// Returns the stored IsDeleted value, or 0 when no row matches, the value is NULL or the
        /// query fails.
        /// </summary>
        private int GetMeasurementIsDeletedStatusFromDatabase(string syncId) {
            try {
                string query = "SELECT IsDeleted FROM UTGMeasurement WHERE LocalUTGMeasurementId = @LocalUTGMeasurementId";
                var parameters = new List<SQLiteParameter>
        {
            new SQLiteParameter("@LocalUTGMeasurementId", syncId),
        };
               

                DataTable result = DataAccess.GetDataTableParameterized(query, parameters);

                if (result.Rows.Count > 0) {
                    object isDeleted = result.Rows[0]["IsDeleted"];
                    if (isDeleted != DBNull.Value && isDeleted != null) {
                        return Convert.ToInt32(isDeleted);
                    }
                }
            }
            catch (Exception ex) {
                Console.WriteLine("Error getting IsDeleted status: " + ex.Message);
            }
            return 0; // Default to not deleted
        }
        /// <summary>
        /// Picks the delete by connectivity and server id. Online with a server id, the server
        /// delete is tried first, and the local row is then hard-deleted on success or soft-deleted
        /// on failure. Offline with a server id, the row is soft-deleted. A row with no server id
        /// is hard-deleted in both cases. The row leaves UTGMeasurements whenever the local step
        /// succeeds.
        /// </summary>
        private async void UTGItemDeleteBtn_Click(object sender, RoutedEventArgs e) {
            var deleteButton = sender as Button;
            if (deleteButton == null) return;

            // Inside a DataGrid row, the button inherits the row's item as its DataContext, so
            // this is the measurement on that row.
            var rowToDelete = deleteButton.DataContext as UTGMeasurement;
            if (rowToDelete == null) {
                MessageBox.Show("Invalid row selected for deletion.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var result = MessageBox.Show("Are you sure you want to delete this measurement?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes) return;

            try {
                if (InternetChecker.CheckForInternetConnection()) {
                    if (rowToDelete.UTGMeasurementId > 0) // Has server ID
                    {
                        // Attempt server deletion first
                        bool deletedFromServer = await DeleteRecordFromServer(new List<int> { rowToDelete.UTGMeasurementId });

                        // A false result, from a non-success status, leads to the soft delete
                        // below. A thrown error skips both deletes and only shows a message.
                        if (deletedFromServer) {
                            // Server deletion successful → do local hard delete
                            await HardDeleteFromDatabase(new List<UTGMeasurement> { rowToDelete });
                            UTGMeasurements.Remove(rowToDelete);
                            MyMessage.Show("Success", "Measurement deleted from server and local database.", "Done", 2);
                        }
                        else {
                            // Server deletion failed → soft delete locally for later sync
                            await SoftDeleteInDatabase(new List<UTGMeasurement> { rowToDelete });
                            UTGMeasurements.Remove(rowToDelete);
                            MyMessage.Show("Info", "Server deletion failed. Measurement marked for deletion.", "Pending", 2);
                        }
                    }
                    else {
                        // Local only record → straightforward hard delete
                        await HardDeleteFromDatabase(new List<UTGMeasurement> { rowToDelete });
                        UTGMeasurements.Remove(rowToDelete);
                        MyMessage.Show("Success", "Local measurement permanently deleted.", "Done", 2);
                    }
                }
                else {
                    // Offline → handle local deletion
                    if (rowToDelete.UTGMeasurementId > 0) {
                        // Synced record but offline → soft delete for later sync
                        await SoftDeleteInDatabase(new List<UTGMeasurement> { rowToDelete });
                        UTGMeasurements.Remove(rowToDelete);
                        MyMessage.Show("Info", "Measurement marked for deletion. It will sync once online.", "Offline Mode", 2);
                    }
                    else {
                        // Local only record → safe hard delete even offline
                        await HardDeleteFromDatabase(new List<UTGMeasurement> { rowToDelete });
                        UTGMeasurements.Remove(rowToDelete);
                        MyMessage.Show("Success", "Local measurement permanently deleted (offline).", "Done", 2);
                    }
                }
            }
            catch (Exception ex) {
                MessageBox.Show("Error deleting measurement: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Single-row form of SoftDeleteInDatabase, except that ModifiedOn is bound as a DateTime
        /// value.
        /// </summary>
        private async Task SoftDeleteMeasurementInDatabase(UTGMeasurement measurement) {
            try {
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString)) {
                    await connection.OpenAsync();

                    string updateQuery = @"UPDATE UTGMeasurement 
                                 SET IsDeleted = 1, 
                                     ModifiedOn = @ModifiedOn,
                                     ModifiedBy = @ModifiedBy,
                                     SyncStatus = 'NOT SYNCED'
                                 WHERE (UTGMeasurementId = @UTGMeasurementId OR LocalUTGMeasurementId = @LocalUTGMeasurementId)";

                    using (var command = new SQLiteCommand(updateQuery, connection)) {
                        command.Parameters.AddWithValue("@UTGMeasurementId", measurement.UTGMeasurementId);
                        command.Parameters.AddWithValue("@LocalUTGMeasurementId", measurement.LocalUTGMeasurementId);
                        command.Parameters.AddWithValue("@ModifiedOn", DateTime.Now);
                        command.Parameters.AddWithValue("@ModifiedBy", LoginModel.ID);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex) {
                throw new Exception("Error soft deleting measurement in database: " + ex.Message);
            }
        }
        /// <summary>
        /// Loads the inspection's measurements that are not deleted, matching either the server id
        /// or the local SyncId link. It replaces selectedRow.UTGMeasurements with them and returns
        /// that same collection. A null SyncId is bound as an empty string.
        /// </summary>
        public ObservableCollection<UTGMeasurement> GetAllMeasurements() {
            string query = "SELECT * FROM UTGMeasurement WHERE (UTGInspectionId = @UTGInspectionId OR LocalUTGInspectionId = @LocalUTGInspectionId) AND (IsDeleted = 0 OR IsDeleted IS NULL)";
            var parameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@UTGInspectionId", selectedRow.UTGInspectionId),
                new SQLiteParameter("@LocalUTGInspectionId", selectedRow.SyncId ?? string.Empty),
            };
            var locationDataTable = DataAccess.GetDataTableParameterized(query, parameters);
            selectedRow.UTGMeasurements = new ObservableCollection<UTGMeasurement>();

            foreach (DataRow row in locationDataTable.Rows) {
                // The ?. guards only against null. A database NULL is DBNull, whose ToString()
                // gives an empty string, so NULL text columns become "".
                selectedRow.UTGMeasurements.Add(new UTGMeasurement {
                    UTGMeasurementId = row["UTGMeasurementId"] != DBNull.Value ? Convert.ToInt32(row["UTGMeasurementId"]) : 0,
                    LocalUTGMeasurementId = row["LocalUTGMeasurementId"] != DBNull.Value ? Convert.ToInt32(row["LocalUTGMeasurementId"]) : 0,
                    PointNPosition = row["PointNPosition"]?.ToString(),
                    Drawing = row["Drawing"]?.ToString(),
                    CorrosionLoop = row["CorrosionLoop"]?.ToString(),
                    Piping = row["Piping"]?.ToString(),
                    TNominal = row["TNominal"]?.ToString(),
                    LastThickness = row["LastThickness"]?.ToString(),
                    CurrentThickness = row["CurrentThickness"]?.ToString(),
                    MinThickness = row["MinThickness"]?.ToString(),
                    Difference = row["Difference"]?.ToString(),
                    CorrosionRate = row["CorrosionRate"]?.ToString(),
                    RemainingLife = row["RemainingLife"]?.ToString(),
                    CreatedBy = row["CreatedBy"]?.ToString(),
                    ModifiedBy = row["ModifiedBy"]?.ToString(),
                    CreatedOn = row["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(row["CreatedOn"]) : DateTime.MinValue,
                    ModifiedOn = row["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(row["ModifiedOn"]) : DateTime.MinValue,
                    SyncId = row["SyncId"]?.ToString(),
                    SyncStatus = row["SyncStatus"]?.ToString(),
                    IsDeleted = row["IsDeleted"] != DBNull.Value ? Convert.ToInt32(row["IsDeleted"]) : 0,
                });
            }

            return selectedRow.UTGMeasurements;
        }
        /// <summary>
        /// For a TextBox sender, an empty or whitespace-only value shows a warning naming the box
        /// by its Tag and moves focus back to it. Other senders are ignored.
        /// </summary>
        private void ValidateNotNull(object sender, RoutedEventArgs e) {
            var control = sender as TextBox;
            if (control != null && string.IsNullOrWhiteSpace(control.Text)) {
                MessageBox.Show($"'{control.Tag}' cannot be empty.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                control.Focus();
            }
        }
        /// <summary>
        /// Reloads the manufacturer and standard choices for the chosen item type. When the
        /// selection is null or not a UTG_ItemTypes, the Manufactures table is emptied and a
        /// message is shown, and the standard list is left as it was.
        /// </summary>
        private void ItemTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            var selectedValue = ItemTypeComboBox.SelectedItem as UTG_ItemTypes;
            if (selectedValue != null) {
                int itemTypeId = selectedValue.ItemTypeID;
                PopulateManufacturers(itemTypeId);
                PopulateStandards(itemTypeId);
            }
            else {
                // Handle scenario where selected item is null or not of the correct type
                Manufactures?.Clear();
                MessageBox.Show("Selected item is null or of incorrect type.");
            }
        }
        /// <summary>
        /// Clears the rows of the Manufactures table loaded in the constructor, then points
        /// cmboManufacturer at a list filtered by item type, selecting by ManufactureId and showing
        /// ManufactureName.
        /// </summary>
        public void PopulateManufacturers(int itemTypeId) {
            Manufactures?.Clear();

            var manufacturers = GetManufacturersForItemType(itemTypeId);

            cmboManufacturer.ItemsSource = manufacturers;
            cmboManufacturer.SelectedValuePath = "ManufactureId";
            cmboManufacturer.DisplayMemberPath = "ManufactureName";
        }
        /// <summary>
        /// Same pattern for standards: it clears the Standards table and lists the Standard rows
        /// for the item type, selecting by StandardID and showing Name.
        /// </summary>
        public void PopulateStandards(int itemTypeId) {
            Standards?.Clear();
            var standards = GetStandardsForItemType(itemTypeId);
            cmboStandard.ItemsSource = standards;
            cmboStandard.SelectedValuePath = "StandardID";
            cmboStandard.DisplayMemberPath = "Name";
        }
        /// <summary>
        /// Reads ItemTypeManufacturer rows for the item type. The id is interpolated into the SQL,
        /// which only ever adds digits and an optional minus sign because it is an int; an empty or
        /// failed query gives an empty list.
        /// </summary>
        private List<UTG_Manufactures> GetManufacturersForItemType(int itemTypeId) {
            List<UTG_Manufactures> manufacturers = new List<UTG_Manufactures>();
            var ItemTypeTable = RetrieveValuesForCombo($"SELECT * FROM ItemTypeManufacturer WHERE ItemtypeId = {itemTypeId}");
            if (ItemTypeTable != null) {
                foreach (DataRow row in ItemTypeTable.Rows) {
                    manufacturers.Add(new UTG_Manufactures {
                        ManufactureId = row["ManufactureId"] != DBNull.Value ? Convert.ToInt32(row["ManufactureId"]) : 0,
                        ManufactureName = row["ManufactureName"] != DBNull.Value ? Convert.ToString(row["ManufactureName"]) : string.Empty,
                        SyncId = row["SyncId"] != DBNull.Value ? Convert.ToString(row["SyncId"]) : string.Empty,
                        ItemtypeId = row["ItemtypeId"] != DBNull.Value ? Convert.ToInt32(row["ItemtypeId"]) : 0,

                    });
                }
            }
            return manufacturers;

        }
        /// <summary>
        /// Reads Standard rows whose ItemtypeID matches, with the same int interpolation and the
        /// same empty-list result as GetManufacturersForItemType.
        /// </summary>
        private List<UTG_Standards> GetStandardsForItemType(int itemTypeId) {
            List<UTG_Standards> standards = new List<UTG_Standards>();
            var ItemTypeTable = RetrieveValuesForCombo($"SELECT * FROM Standard WHERE ItemtypeID = {itemTypeId}");
            if (ItemTypeTable != null) {
                foreach (DataRow row in ItemTypeTable.Rows) {
                    standards.Add(new UTG_Standards {
                        StandardID = row["StandardID"] != DBNull.Value ? Convert.ToInt32(row["StandardID"]) : 0,
                        Standardtypeid = row["Standardtypeid"] != DBNull.Value ? Convert.ToInt32(row["Standardtypeid"]) : 0,
                        SyncId = row["SyncId"] != DBNull.Value ? Convert.ToString(row["SyncId"]) : string.Empty,
                        Name = row["Name"] != DBNull.Value ? Convert.ToString(row["Name"]) : string.Empty,
                        ItemtypeID = row["ItemtypeId"] != DBNull.Value ? Convert.ToInt32(row["ItemtypeId"]) : 0,

                    });
                }
            }
            return standards;
        }
        /// <summary>
        /// Only the newly typed text is tested, not the box's full content: a digit passes, while a
        /// lone '-' does not parse and is blocked.
        /// </summary>
        private void NumericOnly_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e) {
            e.Handled = !IsTextNumeric(e.Text);
        }
        /// <summary>
        /// A paste is allowed only when the whole pasted string parses as a double in the current
        /// culture. "12.5" passes where '.' is the decimal separator, "12a" is cancelled, and data
        /// that is not text is always cancelled.
        /// </summary>
        private void NumericOnly_Pasting(object sender, DataObjectPastingEventArgs e) {
            if (e.DataObject.GetDataPresent(typeof(String))) {
                String pastedText = (String)e.DataObject.GetData(typeof(String));
                if (!IsTextNumeric(pastedText)) {
                    e.CancelCommand();
                }
            }
            else {
                e.CancelCommand();
            }
        }
        /// <summary>
        /// double.TryParse with the current culture also accepts leading or trailing spaces, a
        /// leading sign, group separators and an exponent such as "1e3".
        /// </summary>
        private bool IsTextNumeric(string text) {
            return double.TryParse(text, out _);
        }
        /// <summary>
        /// Inserts a copy of the clicked row directly below it, so a copy of the row at index 2
        /// goes to index 3. The copy keeps every measured value but has all ids set to 0 and SyncId
        /// "0", so SaveLocally treats it as a new row.
        /// </summary>
        private void UTGMeasurementCopyBtn_Click(object sender, RoutedEventArgs e) {
            try {
                Button btn = sender as Button;
                if (btn == null) return;

                var rowToCopy = btn.DataContext as UTGMeasurement;
                if (rowToCopy == null) return;

                DataGrid grid = FindParent<DataGrid>(btn);
                if (grid == null) return;

                // Pending cell and row edits are committed first so the copy includes a value
                // still being typed. The row commit runs only when the cell commit succeeds.
                if (grid.CommitEdit(DataGridEditingUnit.Cell, true))
                    grid.CommitEdit(DataGridEditingUnit.Row, true);

                // The copy works only when the grid's ItemsSource is an
                // ObservableCollection<UTGMeasurement>; otherwise the click does nothing.
                var collection = grid.ItemsSource as ObservableCollection<UTGMeasurement>;
                if (collection == null) return;

                var newRow = new UTGMeasurement {
                    UTGMeasurementId = 0,
                    LocalUTGMeasurementId = 0,
                    UTGInspectionId = 0,
                    LocalUTGInspectionId = 0,
                    SyncId = "0",

                    CreatedOn = DateTime.Now,
                    ModifiedOn = DateTime.Now,
                    CreatedBy = LoginModel.ID,
                    ModifiedBy = LoginModel.ID,

                    // copied from source row
                    PointNPosition = rowToCopy.PointNPosition,
                    Drawing = rowToCopy.Drawing,
                    CorrosionLoop = rowToCopy.CorrosionLoop,
                    Piping = rowToCopy.Piping,
                    TNominal = rowToCopy.TNominal,
                    LastThickness = rowToCopy.LastThickness,
                    CurrentThickness = rowToCopy.CurrentThickness,
                    MinThickness = rowToCopy.MinThickness,
                    Difference = rowToCopy.Difference,
                    CorrosionRate = rowToCopy.CorrosionRate,
                    RemainingLife = rowToCopy.RemainingLife,
                };

                // If the row is not found, IndexOf returns -1 and the copy is inserted at position
                // 0.
                int index = collection.IndexOf(rowToCopy);
                collection.Insert(index + 1, newRow);
            }
            catch (Exception ex) {
                MyMessage.Show("Error", "Error copying measurement: " + ex.Message, "OK", 1);
            }
        }

        /// <summary>
        /// Walks up the visual tree from the child and returns the nearest ancestor of type T,
        /// never the child itself. Reaching the root without a match returns null.
        /// </summary>
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject {
            var parentObject = VisualTreeHelper.GetParent(child);

            if (parentObject == null) return null;

            if (parentObject is T parent)
                return parent;

            return FindParent<T>(parentObject);
        }

    }
}
