/*
 * Shows the UTG inspection rows (rows of UTGInspections with SubCategoryId 71) in a WPF data grid,
 * reading them from a local SQLite database and keeping them in step with a remote HTTP API. The
 * constructor loads the rows with their measurements and pictures, fills lookup tables and per-row
 * manufacturer and standard lists, then sets the header labels. After that, the grid handlers, the
 * search box and the buttons all read or replace the shared DisplayList. Edits and deletions go to
 * SQLite first, marked 'NOT SYNCED' or flagged IsDeleted. The sync path pushes deletions of
 * measurements, pictures and inspections, then posts the active rows and the unsynced pictures.
 * Only when that post succeeds does it remove the flagged rows locally and download fresh data.
 * selectedRow holds the row last picked in the grid and is shared by copy, paste, edit and
 * UpdateProperty.
 */
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json;
using VelteVel.APIResponses;
using VelteVel.Classes;
using VelteVel.Forms;
using VelteVel.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace VelteVel.UserControls
{
    /// <summary>
    /// Interaction logic for UTGInspectionItems.xaml
    /// </summary>
    public partial class UTGInspectionItems : UserControl
    {
        /// <summary>
        /// Static, so one list is shared by every instance of this control, and each new instance's
        /// constructor replaces it. This includes the instance InventoryItemInspections builds.
        /// Save, search, delete and sync all read it. Code that assigns a new list here must also
        /// reset MyDataGrid.ItemsSource, or the grid keeps showing the old collection.
        /// </summary>
        public static ObservableCollection<UTG_Item_InspectionsResponse.UTG_Item_Inspections> DisplayList { get; set; }
        /// <summary>
        /// Set by grid clicks, Ctrl+C, double-click and the Edit button, and read by paste and
        /// UpdateProperty. It stays null until a row is picked, and PasteSelectedRow does nothing
        /// while it is null.
        /// </summary>
        public UTG_Item_InspectionsResponse.UTG_Item_Inspections selectedRow;
        /// <summary>
        /// Filled once in the constructor by its own FetchDataFromSQLiteForGrid call. It therefore
        /// holds objects separate from DisplayList and is not refreshed when DisplayList is
        /// reloaded.
        /// </summary>
        public ObservableCollection<UTG_Item_InspectionsResponse.UTG_Item_Inspections> UTG_Item_InspectionsList { get; set; }
        public ObservableCollection<OperationalDataResponse.OperationalData> ODs { get; set; }
        /// <summary>
        /// Comes from RetrieveValuesForCombo, which returns null when the query finds no rows or
        /// fails. An empty Inspector table therefore leaves this null.
        /// </summary>
        public DataTable Inspectors { get; set; }
        public DataTable ItemTypes { get; set; }
        public DataTable Manufactures { get; set; }
        public DataTable Standards { get; set; }
        /// <summary>
        /// btnAddNew_Click fills this from the Login table before it calls GetInspectorNameFromId.
        /// That method builds its query from this value, so the value has to be set first.
        /// </summary>
        public int InspectorId { get; set; }
        public string InspectorName { get; set; }

        /// <summary>
        /// Holds the last trimmed search text. txtSerachBox_TextChanged compares its length with
        /// the new text to tell when the search got shorter.
        /// </summary>
        private string _previousSearchText = "";
        private int Number = 0;
        /// <summary>
        /// Set when either Ctrl key goes down. It is cleared by any later key pressed while the
        /// Control modifier is no longer held, and PreviewKeyDown reads it to decide on Ctrl+C and
        /// Ctrl+V.
        /// </summary>
        public bool isCtrlPressed = false;

        /// <summary>
        /// The order matters here. InitializeComponent must run first because MyDataGrid and the
        /// labels exist only after it. DisplayList must be loaded before the per-row lists are
        /// filtered. DataContext is set to this so XAML bindings can reach Inspectors, ItemTypes
        /// and ODs.
        /// </summary>
        public UTGInspectionItems()
        {
            InitializeComponent();
            // A separate load from DisplayList below, so the two collections share no row objects.
            UTG_Item_InspectionsList = FetchDataFromSQLiteForGrid();
            // DISTINCT * removes only rows that are identical in every column. The result is null
            // when the table is empty or the query throws.
            Inspectors = RetrieveValuesForCombo("Select DISTINCT * from Inspector");
            ItemTypes = RetrieveValuesForCombo("Select * from ItemType");
            DisplayList = FetchDataFromSQLiteForGrid();
            // Both lookup tables are read in full once and then filtered in memory for each row,
            // so no query runs per row.
            var allManufacturers = GetAllManufacturers();
            var allStandards = GetAllStandards();

            foreach (var item in DisplayList)
            {
                // Rows whose ItemtypeId is zero or negative keep whatever FilteredManufacturers
                // and FilteredStandards the mapper gave them.
                if (item.ItemtypeId > 0)
                {
                    // For example, a row with ItemtypeId 3 gets only the manufacturers whose
                    // ItemtypeId is 3. Every row gets its own new collection, so
                    // ComboBox_SelectionChanged can clear and refill one row's list without
                    // touching the others.
                    item.FilteredManufacturers = new ObservableCollection<UTG_Manufacturer_Response.UTG_Manufactures>(
                        allManufacturers.Where(m => m.ItemtypeId == item.ItemtypeId));

                    // Filters standards with the same rule; here the match is on the standard's
                    // ItemtypeID field.
                    item.FilteredStandards = new ObservableCollection<UTG_Standards_Response.UTG_Standards>(
                        allStandards.Where(s => s.ItemtypeID == item.ItemtypeId));
                }
            }

            // GetODs returns an empty collection, not null, when OperationalData has no rows.
            ODs = GetODs();
            // The grid is bound straight to DisplayList here as well as through DataContext. Later
            // code swaps ItemsSource rather than relying on the binding.
            MyDataGrid.ItemsSource = DisplayList;
            this.DataContext = this;

            // The label reads "Synced Items : X of Y". X counts rows marked SYNCED and Y counts
            // every row of SubCategoryId 71; Y has no IsDeleted filter, so soft-deleted rows count
            // too. For example, 3 synced rows out of 5 show "3 of 5". SyncedCount returns 0 for
            // either count if its query fails.
            lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId= 71 AND SyncStatus='SYNCED'").ToString() + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId= 71").ToString();
            // Colours the label red when any 'NOT SYNCED' row exists and green otherwise.
            syncLablColorChanged();
            LblUser.Content = LoginModel.Username;
            // The ids from Validations are joined straight into the SQL text. Each query aliases
            // its column as Value because ValueRetrieve reads that name. A missing row returns
            // null, which leaves the label blank.
            LblRig.Content = ValueRetrieve("Select RigName as Value from Rigs where RigID=" + Validations.ComboRigID);
            LblJob.Content = ValueRetrieve("Select JobNumber as Value from JobInfo where JobNo=" + Validations.ComboJobID);
            LblClient.Content = ValueRetrieve("Select ClientName as Value from Clients where ClientID=" + Validations.ClientID);
            // Shows every inspector in the table, joined with commas, not only the logged-in user.
            lblInspector1.Content = GetAllInspectors();
        }
        /// <summary>
        /// Opens its own connection and reads every row of ItemTypeManufacturer. There is no catch
        /// here, so a NULL in any of the three columns makes GetInt32 or GetString throw, and the
        /// exception reaches the constructor.
        /// </summary>
        public List<UTG_Manufacturer_Response.UTG_Manufactures> GetAllManufacturers()
        {
            var manufacturers = new List<UTG_Manufacturer_Response.UTG_Manufactures>();

            using (var conn = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                conn.Open();

                // Query to get all manufacturers with their ItemTypeId
                string query = "SELECT ManufactureId, ManufactureName, ItemTypeId FROM ItemTypeManufacturer";

                // The nested using blocks dispose the reader and the command before the connection
                // closes.
                using (var cmd = new SQLiteCommand(query, conn))
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // GetOrdinal looks each column up by name on every row, so the order of
                        // columns in the SELECT does not matter.
                        var manufacturer = new UTG_Manufacturer_Response.UTG_Manufactures
                        {
                            ManufactureId = reader.GetInt32(reader.GetOrdinal("ManufactureId")),
                            ManufactureName = reader.GetString(reader.GetOrdinal("ManufactureName")),
                            ItemtypeId = reader.GetInt32(reader.GetOrdinal("ItemTypeId"))
                        };

                        manufacturers.Add(manufacturer);
                    }
                }
            }

            return manufacturers;
        }
        /// <summary>
        /// Works the same way as GetAllManufacturers, over the Standard table. A NULL in
        /// StandardID, Name or ItemtypeID throws out to the caller.
        /// </summary>
        public List<UTG_Standards_Response.UTG_Standards> GetAllStandards()
        {
            var standards = new List<UTG_Standards_Response.UTG_Standards>();

            using (var conn = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                conn.Open();

                // Query to get all standards with their ItemTypeId
                string query = "SELECT StandardID, Name, ItemtypeID FROM Standard";

                using (var cmd = new SQLiteCommand(query, conn))
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var standard = new UTG_Standards_Response.UTG_Standards
                        {
                            StandardID = reader.GetInt32(reader.GetOrdinal("StandardID")),
                            Name = reader.GetString(reader.GetOrdinal("Name")),
                            ItemtypeID = reader.GetInt32(reader.GetOrdinal("ItemtypeID"))
                        };

                        standards.Add(standard);
                    }
                }
            }

            return standards;
        }

        /// <summary>
        /// Maps each OperationalData row field by field. A DBNull becomes 0 for the id, an empty
        /// string for text, and DateTime.MinValue for dates.
        /// </summary>
        public ObservableCollection<OperationalDataResponse.OperationalData> GetODs()
        {
            var operationalDataList = new ObservableCollection<OperationalDataResponse.OperationalData>();

            // RetrieveValuesForCombo returns null both for an empty table and for a failed query.
            // The null check below turns either case into an empty collection.
            DataTable dataTable = RetrieveValuesForCombo("SELECT * FROM OperationalData");

            if (dataTable != null)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    OperationalDataResponse.OperationalData operationalData = new OperationalDataResponse.OperationalData
                    {
                        OperationalDataId = row["OperationalDataId"] != DBNull.Value ? Convert.ToInt32(row["OperationalDataId"]) : 0,
                        Material = row["Material"] != DBNull.Value ? Convert.ToString(row["Material"]) : string.Empty,
                        JointEfficiency = row["JointEfficiency"] != DBNull.Value ? Convert.ToString(row["JointEfficiency"]) : string.Empty,
                        CreatedOn = row["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(row["CreatedOn"]) : DateTime.MinValue,
                        ModifiedOn = row["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(row["ModifiedOn"]) : DateTime.MinValue,
                        CreatedBy = row["CreatedBy"] != DBNull.Value ? Convert.ToString(row["CreatedBy"]) : string.Empty,
                        ModifiedBy = row["ModifiedBy"] != DBNull.Value ? Convert.ToString(row["ModifiedBy"]) : string.Empty,
                        SyncId = row["SyncId"] != DBNull.Value ? Convert.ToString(row["SyncId"]) : string.Empty
                    };

                    operationalDataList.Add(operationalData);
                }
            }

            return operationalDataList;
        }

        /// <summary>
        /// The query passed in must alias its count as COUNT, and only the first row is read. An
        /// empty result or an exception returns 0; the exception also shows a message first.
        /// </summary>
        public int SyncedCount(string query)
        {
            int records = 0;



            try
            {
                DataTable dataTable = DataAccess.GetDataTable(query);

                if (dataTable.Rows.Count > 0)
                {
                    // A COUNT query always returns one row, so in practice this branch supplies
                    // the number.
                    records = Convert.ToInt32(dataTable.Rows[0]["COUNT"]);
                    return records;
                }

                return records;
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception Error", ex.Message, "Error", 1);
                return (records);
            }
        }

        /// <summary>
        /// For example, inspectors "A" and "B" give "A, B", and an empty table gives an empty
        /// string. A failed query shows a message and also returns an empty string.
        /// </summary>
        public string GetAllInspectors()
        {
            try
            {
                string query = "SELECT InspectorName FROM Inspector";
                DataTable inspectorsTable = DataAccess.GetDataTable(query);

                List<string> inspectorNames = new List<string>();
                foreach (DataRow row in inspectorsTable.Rows)
                {
                    string inspectorName = row["InspectorName"].ToString();
                    inspectorNames.Add(inspectorName);
                }

                string result = string.Join(", ", inspectorNames);
                return result;
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception Error", ex.Message, "Error", 1);
                return string.Empty;
            }
        }

        /// <summary>
        /// The query must name its column Value. An empty result returns null. A DBNull in the
        /// first row becomes an empty string through ToString.
        /// </summary>
        public string ValueRetrieve(string query)
        {
            string records = null;

            try
            {
                DataTable dataTable = DataAccess.GetDataTable(query);

                if (dataTable.Rows.Count > 0)
                {
                    records = dataTable.Rows[0]["Value"].ToString();
                    return records;
                }

                return records;
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception Error", ex.Message, "Error", 1);
                return (records);
            }
        }

        /// <summary>
        /// No await is reached, so this runs to the end on the caller's thread. It sets the label
        /// colour first, then rebuilds the same count text the constructor uses.
        /// </summary>
        public async void GetAll()
        {
            syncLablColorChanged();
            lblSync.Content =   "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId= 71 AND SyncStatus='SYNCED'").ToString() + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId= 71").ToString();
        }


        /// <summary>
        /// Builds its query from the InspectorId property, so callers must set that first. It
        /// returns null when no inspector matches or when the query fails.
        /// </summary>
        public string GetInspectorNameFromId()
        {
            string inspectorName = null;

            try
            {
                string query = "SELECT InspectorName FROM Inspector WHERE InspectorId =" + InspectorId;
                DataTable tank = DataAccess.GetDataTable(query);
                if (tank.Rows.Count > 0)
                {
                    inspectorName = tank.Rows[0]["InspectorName"].ToString();
                }
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception Error", ex.Message, "Error", 1);
            }

            return inspectorName;
        }

        /// <summary>
        /// Red means at least one 'NOT SYNCED' row exists. Because CheckForNotSyncedRecords returns
        /// false on error, a failed check shows green.
        /// </summary>
        public void syncLablColorChanged()
        {
            bool hasNotSyncedRecords = CheckForNotSyncedRecords();

            if (hasNotSyncedRecords)
            {
                lblSync.Foreground = new SolidColorBrush(Colors.Red);
            }
            else
            {
                lblSync.Foreground = new SolidColorBrush(Colors.Green);
            }
        }

        /// <summary>
        /// The edit and copy paths also use this as a gate: true blocks them while online.
        /// </summary>
        private bool CheckForNotSyncedRecords()
        {
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    conn.Open();

                    string query = "SELECT COUNT(*) FROM UTGInspections WHERE SubCategoryId = 71 AND SyncStatus = 'NOT SYNCED'";

                    using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                    {
                        // SQLite returns COUNT(*) as a 64-bit integer, so the boxed result is
                        // unboxed as long.
                        long result = (long)cmd.ExecuteScalar();
                        return result > 0;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred while checking for 'NOT SYNCED' records: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                // Returning false on failure lets callers proceed as though every row were synced.
                return false;
            }
        }

        /// <summary>
        /// Reads only the first row of Login. It returns 0 when the table is empty or the query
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
                MyMessage.Show("Exception Error", ex.Message, "Error", 1);
            }

            return inspectorId;
        }

        /// <summary>
        /// Reads only the first row of Login. It returns an empty string when the table is empty or
        /// the query fails, and btnAddNew_Click compares the result with "Inspector".
        /// </summary>
        private string GetUserRoleFromLocalDatabase()
        {
            string userRole = "";

            try
            {
                string query = "SELECT Role FROM Login";
                DataTable dataTable = DataAccess.GetDataTable(query);
                if (dataTable.Rows.Count > 0)
                {
                    userRole = dataTable.Rows[0]["Role"].ToString();
                }
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception Error", ex.Message, "Error", 1);
            }

            return userRole;
        }

        /// <summary>
        /// Reads three whole tables and leaves out soft-deleted rows in each. A NULL IsDeleted
        /// counts as not deleted. MapDataTableToRoot attaches the measurements and pictures to
        /// their inspections. Each call returns a new collection, so any caller still holding an
        /// earlier one holds stale row objects.
        /// </summary>
        public ObservableCollection<UTG_Item_InspectionsResponse.UTG_Item_Inspections> FetchDataFromSQLiteForGrid()
        {
            DataTable dataTable = DataAccess.GetDataTable("SELECT * FROM UTGInspections where SubCategoryId=71 AND (IsDeleted = 0 OR IsDeleted IS NULL)");
            DataTable MdataTable = DataAccess.GetDataTable("SELECT * FROM UTGMeasurement where IsDeleted = 0 OR IsDeleted IS NULL");
            DataTable PicturesdataTable = DataAccess.GetDataTable("SELECT * FROM UTG_InspectionItem_Pictures where IsDeleted = 0 OR IsDeleted IS NULL");
            var Lists = UTG_Item_InspectionsResponse.MapDataTableToRoot(dataTable, MdataTable, PicturesdataTable).UTG_Item_InspectionsList;
            return Lists;
        }

        /// <summary>
        /// Returns null both when the query finds no rows and when it throws, and shows no message.
        /// Callers cannot tell an empty table from a failure.
        /// </summary>
        public DataTable RetrieveValuesForCombo(string query)
        {
            try
            {
                DataTable dataTable = DataAccess.GetDataTable(query);
                if (dataTable.Rows.Count > 0)
                {
                    return dataTable;
                }

                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Stores only a reference; the cloning happens at paste time. Any change made to the row
        /// between Ctrl+C and Ctrl+V therefore appears in the pasted copy.
        /// </summary>
        private void CopySelectedRow()
        {
            try
            {
                // The as cast yields null for anything that is not an inspection row. That leaves
                // selectedRow null, and a later paste then does nothing.
                selectedRow = MyDataGrid.SelectedItem as APIResponses.UTG_Item_InspectionsResponse.UTG_Item_Inspections;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// The clone is deep, made by a JSON round trip, so the pasted row shares no objects with
        /// the copied one. As with the Copy button, its SyncId is the next one in the whole table,
        /// and the edit form stores it as a new record; the grid is then reloaded.
        /// </summary>
        private void PasteSelectedRow()
        {
            try
            {
                if (selectedRow != null)
                {
                    // This starting value is always overwritten, because
                    // GetNextSyncIdFromUTGInspections returns "1" itself when the table is empty
                    // or the query fails.
                    string newSyncId = "1";
                    using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                    {
                        connection.Open();
                        // The maximum is taken over the whole UTGInspections table, not only
                        // SubCategoryId 71. For example, a highest numeric SyncId of 41 gives
                        // "42". The connection is closed as soon as the id is read.
                        newSyncId = GetNextSyncIdFromUTGInspections(connection);
                    }

                    string json = JsonConvert.SerializeObject(selectedRow);
                    var NewRow = JsonConvert.DeserializeObject<APIResponses.UTG_Item_InspectionsResponse.UTG_Item_Inspections>(json);
                    NewRow.SyncId = newSyncId;
                    // UTGInspectionId 0 marks a row with no server id. Both the save and the
                    // delete paths use this to choose between local-only and server-known
                    // handling.
                    NewRow.UTGInspectionId = 0;
                    NewRow.SerialNumber = string.Empty;
                    // Clears the Windows clipboard. The copied row itself lives in selectedRow,
                    // which stays set, so the same row can be pasted again.
                    Clipboard.Clear();
                    // The form is built but never shown. isAdding and Checker are set before
                    // SaveLocally so the save runs in adding mode.
                    var edit = new Forms.UTGItemInspectionEdit(NewRow);
                    edit.isAdding = true;
                    edit.Checker = 1;
                    edit.SaveLocally();
                    // Reloads from SQLite so the newly saved row shows up in the grid.
                    RefreshDataGrid();
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Climbs the visual tree one parent at a time and returns the nearest ancestor of type T.
        /// The starting element itself is never returned, and the result is null once the root is
        /// passed.
        /// </summary>
        public static T FindParent<T>(DependencyObject current) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(current);
            if (parent == null) return null;

            T result = parent as T;
            return result ?? FindParent<T>(parent);
        }

        /// <summary>
        /// Uses reflection to set a property by name on selectedRow. An unknown name does nothing.
        /// Passing a string to a property of another type throws, and so does a null selectedRow;
        /// the empty catch swallows both.
        /// </summary>
        public void UpdateProperty(string PropertyName, string PropertyValue)
        {
            try
            {
                Type type = selectedRow.GetType();
                var prop = type.GetProperty(PropertyName);

                if (prop != null)
                {
                    prop.SetValue(selectedRow, PropertyValue);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Searches depth first: each child is tested, and if it does not match, its whole subtree
        /// is searched before the next sibling. The first match found is returned, and null means
        /// there is none.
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
        /// Returns the cell only when it contains a TextBox, which is typically when the cell is
        /// being edited. A null row (not realized) gives null, as does a presenter that cannot be
        /// found or a cell without a TextBox.
        /// </summary>
        private DataGridCell GetCell(DataGridRow row, int columnIndex)
        {
            if (row != null)
            {
                var presenter = FindVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(row);

                if (presenter != null)
                {
                    // ContainerFromIndex returns null for a column whose cell has not been
                    // generated, and the null check then ends the search.
                    var cell = presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridCell;
                    if (cell != null)
                    {
                        TextBox textBox = FindVisualChild<TextBox>(cell);
                        if (textBox != null)
                        {
                            return cell;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Runs in order: read the flagged pictures, delete them on the server, then remove them
        /// locally. If the server step throws, the local removal is skipped and the rows stay for
        /// the next sync. All errors end in the console log and never reach the caller.
        /// </summary>
        public async Task SyncSoftDeletedPicturesAsyncUTG()
        {
            try
            {
                var softDeletedPictures = await GetSoftDeletedPicturesFromDatabaseUTG();

                if (softDeletedPictures.Any())
                {
                    await DeleteSoftDeletedPicturesFromServerUTG(softDeletedPictures);
                    await RemoveSoftDeletedPicturesFromLocalDBUTG(softDeletedPictures);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error syncing soft-deleted pictures: {ex.Message}");
            }
        }

        /// <summary>
        /// Selects pictures flagged IsDeleted that are still 'NOT SYNCED'. Any error is logged and
        /// returns the list as built so far, which may be empty or partial. ThumbnailPath,
        /// CreatedById and ModifiedById are not read, so they stay null in the later payload.
        /// </summary>
        private async Task<List<APIResponses.UTG_InspectionItems_Pictures>> GetSoftDeletedPicturesFromDatabaseUTG()
        {
            var softDeletedPictures = new List<APIResponses.UTG_InspectionItems_Pictures>();

            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string query = @"SELECT * FROM UTG_InspectionItem_Pictures 
                            WHERE IsDeleted = 1 AND SyncStatus = 'NOT SYNCED'";

                    using (var command = new SQLiteCommand(query, connection))
                    using (var reader = await command.ExecuteReaderAsync())
                    {
                        while (await reader.ReadAsync())
                        {
                            // Reading a NULL column returns DBNull, whose ToString gives an empty
                            // string. The ?. guard therefore only matters for a null object, and
                            // text fields come through as empty strings.
                            var picture = new APIResponses.UTG_InspectionItems_Pictures
                            {
                                SyncId = reader["SyncId"]?.ToString(),
                                PictureId = reader["PictureId"] != DBNull.Value ? Convert.ToInt32(reader["PictureId"]) : 0,
                                PicturePath = reader["PicturePath"]?.ToString(),
                                Picture = reader["Picture"]?.ToString(),
                                UTGInspectionId = reader["UTGInspectionId"] != DBNull.Value ? Convert.ToInt32(reader["UTGInspectionId"]) : 0,
                                UTGItemMasterId = reader["UTGItemMasterId"] != DBNull.Value ? Convert.ToInt32(reader["UTGItemMasterId"]) : 0,
                                ImageBase64 = reader["ImageBase64"]?.ToString(),
                                CreatedOn = reader["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(reader["CreatedOn"]) : DateTime.MinValue,
                                ModifiedOn = reader["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(reader["ModifiedOn"]) : DateTime.MinValue,
                                IsDeleted = 1
                            };

                            softDeletedPictures.Add(picture);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error getting soft-deleted pictures: {ex.Message}");
            }

            return softDeletedPictures;
        }

        /// <summary>
        /// Only pictures with a PictureId above 0 have a server record. Local-only pictures are
        /// left out of the request but are still removed locally afterwards. All eligible pictures
        /// go out in one request, and a false result is turned into an exception so the caller
        /// skips the local removal.
        /// </summary>
        private async Task DeleteSoftDeletedPicturesFromServerUTG(List<APIResponses.UTG_InspectionItems_Pictures> softDeletedPictures)
        {
            try
            {
                var picturesToDeleteFromServer = softDeletedPictures.Where(picture => picture.PictureId > 0).ToList();

                if (picturesToDeleteFromServer.Any())
                {
                    bool success = await DeletePictureFromServerUTG(picturesToDeleteFromServer);

                    if (!success)
                    {
                        throw new Exception("Failed to delete soft-deleted pictures from server");
                    }

                    Console.WriteLine($"Successfully processed {picturesToDeleteFromServer.Count} soft-deleted pictures on server");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error deleting soft-deleted pictures from server: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Sends one POST with every picture and returns false for a non-success status. Any
        /// exception, including a network failure, is rethrown as a new Exception that carries only
        /// the original message.
        /// </summary>
        private async Task<bool> DeletePictureFromServerUTG(List<APIResponses.UTG_InspectionItems_Pictures> pictures)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    // The server base address comes from the IP application setting, with the
                    // endpoint path appended.
                    string apiUrl = Settings.Default.IP + "/api/UTGItemPictures/deleteUTGItemImage";

                    // The wrapper property UTG_inspectionitems_pictures becomes the top-level key
                    // of the JSON body, and each picture is serialized with the listed fields.
                    var requestPayload = new
                    {
                        UTG_inspectionitems_pictures = pictures.Select(picture => new
                        {
                            SyncId = picture.SyncId,
                            PictureId = picture.PictureId,
                            PicturePath = picture.PicturePath,
                            Picture = picture.Picture,
                            UTGInspectionId = picture.UTGInspectionId,
                            UTGItemMasterId = picture.UTGItemMasterId,
                            ImageBase64 = picture.ImageBase64,
                            CreatedOn = picture.CreatedOn,
                            ModifiedOn = picture.ModifiedOn,
                            ThumbnailPath = picture.ThumbnailPath,
                            CreatedById = picture.CreatedById,
                            ModifiedById = picture.ModifiedById,
                            IsDeleted = picture.IsDeleted
                        }).ToList()
                    };

                    string jsonData = JsonConvert.SerializeObject(requestPayload);
                    var content = new StringContent(jsonData, System.Text.Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        Console.WriteLine($"Successfully deleted {pictures.Count} UTG pictures from server");
                        return true;
                    }
                    else
                    {
                        Console.WriteLine($"Server returned {response.StatusCode} for UTG picture deletion");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Error deleting pictures from server: {ex.Message}");
            }
        }

        /// <summary>
        /// All deletes share one connection, with no transaction, so rows already deleted stay
        /// deleted if a later delete throws. The exception is logged and rethrown.
        /// </summary>
        private async Task RemoveSoftDeletedPicturesFromLocalDBUTG(List<APIResponses.UTG_InspectionItems_Pictures> softDeletedPictures)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    foreach (var picture in softDeletedPictures)
                    {
                        // Local-only pictures all carry PictureId 0, so the PictureId test matches
                        // every soft-deleted local-only picture at once. The IsDeleted = 1 test
                        // keeps live rows from being matched.
                        string deleteQuery = @"DELETE FROM UTG_InspectionItem_Pictures 
                                     WHERE (PictureId = @PictureId OR SyncId = @SyncId) 
                                     AND IsDeleted = 1";

                        using (var command = new SQLiteCommand(deleteQuery, connection))
                        {
                            command.Parameters.AddWithValue("@PictureId", picture.PictureId);
                            command.Parameters.AddWithValue("@SyncId", picture.SyncId);
                            await command.ExecuteNonQueryAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error removing soft-deleted pictures from local DB: {ex.Message}");
                throw;
            }
        }
        /// <summary>
        /// Sync order: delete flagged measurements on the server, fully sync flagged pictures,
        /// delete flagged inspections on the server, post the active rows, upload unsynced
        /// pictures, remove flagged measurements and inspections locally, then download fresh data.
        /// The local removals run only after the post succeeds, so a failed post leaves the flags
        /// in place to try again. Exceptions are only written to the console.
        /// </summary>
        public async Task SendJsonDataAsyncUTGInspection()
        {
            try
            {
                HttpClient client = new HttpClient();

                //get soft-deleted measurements 
                var softDeletedMeasurements = await GetSoftDeletedMeasurementsFromDatabaseUTG();

                if (softDeletedMeasurements.Any())
                {
                    // A thrown error here jumps to the outer catch, and the rest of the sync is
                    // skipped.
                    await DeleteSoftDeletedMeasurementsFromServerUTG(softDeletedMeasurements);
                }

                // The picture deletions are handled completely here, local removal included,
                // whether or not the later post succeeds.
                await SyncSoftDeletedPicturesAsyncUTG();

                // Step 2: Get soft-deleted items from local database
                var softDeletedItems = await GetSoftDeletedItemsFromDatabaseUTG();

                // Step 3: If there are soft-deleted items, send hard delete request
                if (softDeletedItems.Any())
                {
                    // Rows with no server id are skipped inside this call. It shows a message and
                    // re-downloads once for each row the server accepts.
                    await DeleteSoftDeletedRecordsFromServerUTG(softDeletedItems);
                }

                // Step 4: Proceed with existing logic for CREATE/UPDATE operations
                string apiUrl = Settings.Default.IP + "/api/UTGItemInspections/saveUTGItemInspections";

                // Filter out soft-deleted items from the active DisplayList
                var activeItems = DisplayList.Where(item => !IsItemSoftDeletedUTG(item)).ToList();

                foreach (var item in activeItems)
                {
                    if (item.UTGMeasurements != null)
                    {
                        // Removes the measurements from the live collections on the DisplayList
                        // row objects, not from copies, so the grid's rows lose them too. Flagged
                        // measurements reach the server through the delete endpoint instead.
                        var measurementsToRemove = item.UTGMeasurements.Where(m => m.IsDeleted == 1).ToList();
                        foreach (var measurement in measurementsToRemove)
                        {
                            item.UTGMeasurements.Remove(measurement);
                        }
                    }
                }

                // The anonymous object's property name becomes the JSON key
                // UTG_Item_InspectionsList.
                var payload = new
                {
                    UTG_Item_InspectionsList = activeItems
                };

                string jsonPayload = JsonConvert.SerializeObject(payload);
                var content = new StringContent(jsonPayload, System.Text.Encoding.UTF8, "application/json");

                // Every active row goes out in one request, along with whatever measurements and
                // pictures are still attached to it.
                HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                if (response.IsSuccessStatusCode)
                {
                    // Pictures are uploaded only after the inspection post succeeds. Its query
                    // joins pictures to inspections by SyncId.
                    await SendUnsyncedImagesAsyncUTG();

                    // Clean up soft-deleted records after successful operations
                    if (softDeletedMeasurements.Any())
                    {
                        // Local removal happens only now, after the server has accepted the post.
                        await RemoveSoftDeletedMeasurementsFromLocalDBUTG(softDeletedMeasurements);
                    }

                    if (softDeletedItems.Any())
                    {
                        await RemoveSoftDeletedRecordsFromLocalDBUTG(softDeletedItems);
                    }

                    // Downloads the server's copy of the data once the local flags have been
                    // cleared.
                    await ItemInspectionService.UTG_Item_InspectionsApi();
                }
                else
                {
                    // Nothing is removed locally on this path. Measurements already deleted on the
                    // server stay flagged locally and are sent again on the next sync.
                    MyMessage.Show("Error", response.StatusCode.ToString() + " - " + response.ReasonPhrase, "Error", 1);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// The LEFT JOIN matches a parent by server id or by local SyncId. The WHERE clause leaves
        /// out measurements whose parent is itself flagged, while one with no matching parent has a
        /// NULL i.IsDeleted and passes. A measurement matched to two different parents appears once
        /// per match. No await runs, so the query completes synchronously.
        /// </summary>
        private async Task<List<APIResponses.UTG_Item_InspectionsResponse.UTGMeasurement>> GetSoftDeletedMeasurementsFromDatabaseUTG()
        {
            var softDeletedMeasurements = new List<APIResponses.UTG_Item_InspectionsResponse.UTGMeasurement>();
            try
            {
                string query = @"SELECT m.*, i.SyncId as InspectionSyncId, i.UTGInspectionId 
                        FROM UTGMeasurement m
                        LEFT JOIN UTGInspections i ON m.UTGInspectionId = i.UTGInspectionId OR m.LocalUTGInspectionId = i.SyncId
                        WHERE m.IsDeleted = 1 AND m.SyncStatus = 'NOT SYNCED' 
                        AND (i.IsDeleted = 0 OR i.IsDeleted IS NULL)";

                DataTable dataTable = DataAccess.GetDataTable(query);

                foreach (DataRow row in dataTable.Rows)
                {
                    var measurement = new APIResponses.UTG_Item_InspectionsResponse.UTGMeasurement
                    {
                        UTGMeasurementId = row["UTGMeasurementId"] != DBNull.Value ? Convert.ToInt32(row["UTGMeasurementId"]) : 0,
                        LocalUTGMeasurementId = row["LocalUTGMeasurementId"] != DBNull.Value ? Convert.ToInt32(row["LocalUTGMeasurementId"]) : 0,
                        UTGInspectionId = row["UTGInspectionId"] != DBNull.Value ? Convert.ToInt32(row["UTGInspectionId"]) : 0,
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
                        IsDeleted = 1
                    };

                    softDeletedMeasurements.Add(measurement);
                }
            }
            catch (Exception ex)
            {
                // On error, the list built so far is returned, so the sync continues with fewer or
                // no measurement deletions.
                Console.WriteLine($"Error getting soft-deleted measurements: {ex.Message}");
            }

            return softDeletedMeasurements;
        }
        /// <summary>
        /// Sends one request per measurement rather than a batch, skipping any with no server id.
        /// The bool result of each call is not checked, so a rejected delete does not stop the
        /// loop; only a thrown exception does, and that is rethrown to abort the sync.
        /// </summary>
        private async Task DeleteSoftDeletedMeasurementsFromServerUTG(List<APIResponses.UTG_Item_InspectionsResponse.UTGMeasurement> softDeletedMeasurements)
        {
            try
            {
                var measurementsToDeleteFromServer = softDeletedMeasurements.Where(measurement => measurement.UTGMeasurementId > 0).ToList();

                if (measurementsToDeleteFromServer.Any())
                {
                    foreach (var measurement in measurementsToDeleteFromServer)
                    {
                        // The list always holds a single id here, which matches the batch-shaped
                        // request body.
                        var measurementIds = new List<int> { measurement.UTGMeasurementId };
                        await DeleteMeasurementFromServerUTG(measurementIds);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error deleting soft-deleted measurements from server: {ex.Message}");
                throw;
            }
        }
        /// <summary>
        /// The body looks like {"UTGMeasurementIds":[{"Id":5}]}. A non-success status returns
        /// false, and a thrown error is rewrapped with only its message.
        /// </summary>
        private async Task<bool> DeleteMeasurementFromServerUTG(List<int> measurementIds)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    string apiUrl = Settings.Default.IP + "/api/UTGItemInspections/deleteUTGMeasurement";

                    var idsObject = new
                    {
                        UTGMeasurementIds = measurementIds.Select(id => new { Id = id }).ToList()
                    };

                    string jsonData = JsonConvert.SerializeObject(idsObject);
                    var content = new StringContent(jsonData, System.Text.Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        Console.WriteLine($"Successfully deleted {measurementIds.Count} UTG measurements from server");
                        return true;
                    }
                    else
                    {
                        Console.WriteLine($"Server returned {response.StatusCode} for UTG measurement deletion");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Error deleting measurements from server: {ex.Message}");
            }
        }

        /// <summary>
        /// Deletes by server id or by local id, with no transaction. IsDeleted = 1 ensures a live
        /// measurement that shares either id is never removed.
        /// </summary>
        private async Task RemoveSoftDeletedMeasurementsFromLocalDBUTG(List<APIResponses.UTG_Item_InspectionsResponse.UTGMeasurement> softDeletedMeasurements)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    foreach (var measurement in softDeletedMeasurements)
                    {
                        string deleteQuery = @"DELETE FROM UTGMeasurement 
                                     WHERE (UTGMeasurementId = @UTGMeasurementId OR LocalUTGMeasurementId = @LocalUTGMeasurementId) 
                                     AND IsDeleted = 1";

                        using (var command = new SQLiteCommand(deleteQuery, connection))
                        {
                            command.Parameters.AddWithValue("@UTGMeasurementId", measurement.UTGMeasurementId);
                            command.Parameters.AddWithValue("@LocalUTGMeasurementId", measurement.LocalUTGMeasurementId);
                            await command.ExecuteNonQueryAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error removing soft-deleted measurements from local DB: {ex.Message}");
                throw;
            }
        }
        //Helper method to check if an item is soft-deleted
        private bool IsItemSoftDeletedUTG(APIResponses.UTG_Item_InspectionsResponse.UTG_Item_Inspections item)
        {
            return GetIsDeletedStatusFromDatabaseUTG(item.SyncId) == 1;
        }

        //Get IsDeleted status from database
        private int GetIsDeletedStatusFromDatabaseUTG(string syncId)
        {
            try
            {
                string query = "SELECT IsDeleted FROM UTGInspections WHERE SyncId = @SyncId AND SubCategoryId = 71";
                var parameters = new List<SQLiteParameter>
        {
            new SQLiteParameter("@SyncId", syncId)
        };

                DataTable dataTable = DataAccess.GetDataTableParameterized(query, parameters);

                if (dataTable.Rows.Count > 0)
                {
                    var isDeletedValue = dataTable.Rows[0]["IsDeleted"];
                    if (isDeletedValue != DBNull.Value && isDeletedValue != null)
                    {
                        return Convert.ToInt32(isDeletedValue);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error getting IsDeleted status: {ex.Message}");
            }

            return 0; // Default to active
        }

        /// <summary>
        /// Picks flagged inspections that are still 'NOT SYNCED'. The measurement and picture
        /// tables are read without an IsDeleted filter, so children attach whatever their own flag
        /// is. No await runs, and an error returns the list as built so far.
        /// </summary>
        private async Task<List<APIResponses.UTG_Item_InspectionsResponse.UTG_Item_Inspections>> GetSoftDeletedItemsFromDatabaseUTG()
        {
            var softDeletedItems = new List<APIResponses.UTG_Item_InspectionsResponse.UTG_Item_Inspections>();

            try
            {
                string query = "SELECT * FROM UTGInspections WHERE IsDeleted = 1 AND SyncStatus = 'NOT SYNCED' AND SubCategoryId = 71";

                DataTable dataTable = DataAccess.GetDataTable(query);

                DataTable MdataTable = DataAccess.GetDataTable("SELECT * FROM UTGMeasurement");

                DataTable PicturesdataTable = DataAccess.GetDataTable("SELECT * FROM UTG_InspectionItem_Pictures");

                var root = UTG_Item_InspectionsResponse.MapDataTableToRoot(dataTable, MdataTable, PicturesdataTable);

                // Convert the root items to the format needed for soft deletion
                softDeletedItems = root.UTG_Item_InspectionsList.ToList();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error getting soft-deleted items: {ex.Message}");
            }

            return softDeletedItems;
        }

        /// <summary>
        /// Skips rows with UTGInspectionId 0, since those never reached the server, and sends one
        /// request per remaining row. Only an exception stops the loop, and it is rethrown to abort
        /// the sync.
        /// </summary>
        private async Task DeleteSoftDeletedRecordsFromServerUTG(List<APIResponses.UTG_Item_InspectionsResponse.UTG_Item_Inspections> softDeletedItems)
        {
            try
            {
                var itemsToDeleteFromServer = softDeletedItems.Where(item => item.UTGInspectionId > 0).ToList();

                if (itemsToDeleteFromServer.Any())
                {
                    foreach (var item in itemsToDeleteFromServer)
                    {
                        var inspectionIds = new List<int> { item.UTGInspectionId };
                        await DeleteRecordFromServerUTG(inspectionIds);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error deleting soft-deleted records from server: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Deletes flagged inspection rows by SyncId only, with no transaction. Their measurement
        /// and picture rows are not touched here.
        /// </summary>
        private async Task RemoveSoftDeletedRecordsFromLocalDBUTG(List<APIResponses.UTG_Item_InspectionsResponse.UTG_Item_Inspections> softDeletedItems)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    foreach (var item in softDeletedItems)
                    {
                        // Remove the completely deleted items from UTGInspections table
                        string deleteQuery = "DELETE FROM UTGInspections WHERE SyncId = @SyncId AND IsDeleted = 1 AND SubCategoryId = 71";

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
                Console.WriteLine($"Error removing soft-deleted records from local DB: {ex.Message}");
                throw;
            }
        }


        /// <summary>
        /// Edits are written to SQLite first, so they survive if a network call fails. The uploads
        /// then run in sequence, followed by a fresh download and a refresh. loadingGrid is hidden
        /// at the end of the online path, or by the catch when a call throws.
        /// </summary>
        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // On the online path, loadingGrid is shown before any work starts, and the catch below
            // hides it again.
            try
            {
                if (InternetChecker.CheckForInternetConnection())
                {
                    loadingGrid.Visibility = Visibility.Visible;
                    SaveEditedRowsToLocalDatabase();

                    // These calls go to ItemInspectionService and are awaited one at a time, so
                    // each upload finishes before the next begins.
                    await ItemInspectionService.SendJsonDataAsyncOperationalData();
                    await ItemInspectionService.SendJsonDataAsyncUTGInspection();
                    await ItemInspectionService.SendJsonDataAsyncPipingVisual();
                    await ItemInspectionService.SendUnsyncedDataAsyncForPipeItem();
                    await ItemInspectionService.UTG_Item_InspectionsApi();
                    // Builds a new instance of this control and places it in the main window's
                    // content area. Because the constructor replaces the static DisplayList, the
                    // view reloads from SQLite.
                    RefreshInventoryData();
                    syncLablColorChanged();
                    loadingGrid.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // Offline, the rows are still written as 'NOT SYNCED', so the next online save
                    // uploads them.
                    SaveEditedRowsToLocalDatabase();
                    MyMessage.Show("No Internet", "Data Updated Locally, Sync after Internet Connected! ", "Error", 1);
                }
            }
            catch (Exception ex)
            {
                loadingGrid.Visibility = Visibility.Collapsed;
                MyMessage.Show("Exception", ex.Message, "Error", 1);
            }
        }

        /// <summary>
        /// Writes every row in DisplayList, not only the edited ones, and marks each one 'NOT
        /// SYNCED'. After a save the label therefore turns red until the next upload succeeds. Each
        /// row is its own statement, with no shared transaction.
        /// </summary>
        private void SaveEditedRowsToLocalDatabase()
        {
            foreach (UTG_Item_InspectionsResponse.UTG_Item_Inspections rowData in DisplayList)
            {
                // Skip processing if both UTGInspectionId and Syncid are zero or empty
                if (rowData.UTGInspectionId == 0 && string.IsNullOrWhiteSpace(rowData.SyncId))
                {
                    continue;
                }

                string query;
                var parameters = new List<SQLiteParameter>
        {
            new SQLiteParameter("@SerialNumber", rowData.SerialNumber),
            new SQLiteParameter("@JobNo", rowData.JobNo),
            new SQLiteParameter("@InspectorId", rowData.InspectorId),
            new SQLiteParameter("@ItemtypeId", rowData.ItemtypeId),
            new SQLiteParameter("@StandardId", rowData.StandardId),
            new SQLiteParameter("@SubcategoryId", rowData.SubcategoryId),
            new SQLiteParameter("@CreatedOn", rowData.CreatedOn),
            new SQLiteParameter("@ModifiedOn", rowData.ModifiedOn),
            new SQLiteParameter("@CreatedBy", rowData.CreatedBy),
            new SQLiteParameter("@ModifiedBy", rowData.ModifiedBy),
            new SQLiteParameter("@SyncId", rowData.SyncId),
            new SQLiteParameter("@ManufacturerId", rowData.ManufacturerId),
            new SQLiteParameter("@Revision", rowData.Revision),
            new SQLiteParameter("@ExecutedService", rowData.ExecutedService),
            new SQLiteParameter("@InspectLineSys", rowData.InspectLineSys),
            new SQLiteParameter("@Wo", rowData.Wo),
            new SQLiteParameter("@Scope", rowData.Scope),
            new SQLiteParameter("@TestExamExecuted", rowData.TestExamExecuted),
            new SQLiteParameter("@Results", rowData.Results),
            new SQLiteParameter("@RevisionDate", rowData.RevisionDate),
            new SQLiteParameter("@Inspect_Date", rowData.Insp_Date),
            new SQLiteParameter("@Next_Insp_Date", rowData.Next_Insp_Date),
            new SQLiteParameter("@Inspect_Start_Date", rowData.Insp_Start_Date),
            new SQLiteParameter("@Inspect_End_Date", rowData.Insp_End_Date),
            new SQLiteParameter("@RevisionReason", rowData.RevisionReason),
            new SQLiteParameter("@RevisionReviewNo", rowData.RevisionReviewNo),
            new SQLiteParameter("@Comments", rowData.Comments),
            new SQLiteParameter("@OperationalDataId", rowData.OperationalDataId),
            new SQLiteParameter("@TypeAndTag", rowData.TypeAndTag),
            new SQLiteParameter("@Transducer", rowData.Transducer),
            new SQLiteParameter("@CalibrationDate", rowData.CalibrationDate),
            new SQLiteParameter("@CalibrationBlock", rowData.CalibrationBlock),
            new SQLiteParameter("@CalibrationValidity", rowData.CalibrationValidity),
            new SQLiteParameter("@SyncStatus", "NOT SYNCED")
        };

                // Rows without a server id are matched by SyncId. Rows with a server id are
                // matched by UTGInspectionId in the else branch.
                if (rowData.UTGInspectionId == 0)
                {
                    query = @"
UPDATE UTGInspections SET
    SerialNumber = @SerialNumber,
    JobNo = @JobNo,
    InspectorId = @InspectorId,
    ItemtypeId = @ItemtypeId,
    StandardId = @StandardId,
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
    Inspect_Date = @Inspect_Date,
    Next_Insp_Date = @Next_Insp_Date,
    Inspect_Start_Date = @Inspect_Start_Date,
    Inspect_End_Date = @Inspect_End_Date,
    RevisionReason = @RevisionReason,
    RevisionReviewNo = @RevisionReviewNo,
    Comments = @Comments,
    OperationalDataId = @OperationalDataId,
    TypeAndTag = @TypeAndTag,
    Transducer = @Transducer,
    CalibrationDate = @CalibrationDate,
    CalibrationBlock = @CalibrationBlock,
    CalibrationValidity = @CalibrationValidity,
    SyncStatus = @SyncStatus
WHERE SyncId = @SyncId";

                    parameters.Add(new SQLiteParameter("@SyncId", rowData.SyncId));
                }
                else
                {
                    query = @"
UPDATE UTGInspections SET
    SerialNumber = @SerialNumber,
    JobNo = @JobNo,
    InspectorId = @InspectorId,
    ItemtypeId = @ItemtypeId,
    StandardId = @StandardId,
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
    Inspect_Date = @Inspect_Date,
    Next_Insp_Date = @Next_Insp_Date,
    Inspect_Start_Date = @Inspect_Start_Date,
    Inspect_End_Date = @Inspect_End_Date,
    RevisionReason = @RevisionReason,
    RevisionReviewNo = @RevisionReviewNo,
    Comments = @Comments,
    OperationalDataId = @OperationalDataId,
    TypeAndTag = @TypeAndTag,
    Transducer = @Transducer,
    CalibrationDate = @CalibrationDate,
    CalibrationBlock = @CalibrationBlock,
    CalibrationValidity = @CalibrationValidity,
    SyncStatus = @SyncStatus
WHERE UTGInspectionId = @UTGInspectionId";

                    parameters.Add(new SQLiteParameter("@UTGInspectionId", rowData.UTGInspectionId));
                }

                // Runs the update with every bound parameter. The row's SyncStatus is set to the
                // literal 'NOT SYNCED' from the parameter list.
                DataAccess.ExecuteSQLParameterized(query, parameters);
            }
        }
        /// <summary>
        /// Tracks the Ctrl key and runs copy or paste on C or V. Every other key goes to
        /// Validations.KeyDown with the current cell's TextBox, except in the Serial Number and
        /// Comments columns. This handler never sets e.Handled itself.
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
                DataGridCellInfo currentCellInfo = MyDataGrid.CurrentCell;

                // ContainerFromItem returns null when the row is not realized, and GetCell returns
                // null for a null row.
                DataGridRow currentRow = (DataGridRow)MyDataGrid.ItemContainerGenerator.ContainerFromItem(currentCellInfo.Item);
                DataGridCell currentCell = GetCell(currentRow, MyDataGrid.Columns.IndexOf(currentCellInfo.Column));

                // The header text is compared ignoring case, so "comments" and "COMMENTS" are also
                // excluded.
                if (currentCell != null &&
                    !string.Equals(currentCell.Column.Header.ToString(), "Serial Number", StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(currentCell.Column.Header.ToString(), "Comments", StringComparison.OrdinalIgnoreCase))
                {
                    TextBox textBox = FindVisualChild<TextBox>(currentCell);
                    Validations.KeyDown(e, textBox);
                }
            }
        }

        /// <summary>
        /// While online, editing is blocked if any 'NOT SYNCED' row exists; offline it is always
        /// allowed. IsSyncedCompleted holds CheckForNotSyncedRecords, which is true when unsynced
        /// rows exist. After the dialog closes, the grid and counts are reloaded but the label
        /// colour is not. Errors are swallowed.
        /// </summary>
        private void MyDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            bool IsSyncedCompleted = CheckForNotSyncedRecords();

            if (InternetChecker.CheckForInternetConnection())
            {
                if (IsSyncedCompleted == false)
                {
                    try
                    {
                        if (MyDataGrid.SelectedItem != null)
                        {
                            selectedRow = MyDataGrid.SelectedItem as APIResponses.UTG_Item_InspectionsResponse.UTG_Item_Inspections;
                            // Unlike the Edit button, this path does not reload measurements or
                            // call LoadImages. The form gets the row as it was mapped when the
                            // grid loaded.
                            var edit = new Forms.UTGItemInspectionEdit(selectedRow);
                            edit.isEditing = true;
                            edit.DataContext = this.DataContext;
                            edit.ShowDialog();
                            DisplayList = FetchDataFromSQLiteForGrid();
                            MyDataGrid.ItemsSource = DisplayList;
                            lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId= 71 AND SyncStatus='SYNCED'").ToString() + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId= 71").ToString();
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
                else
                {
                    MyMessage.Show("Warning", "Please Sync Data First!!", "OK", 1);
                }
            }
            else
            {
                try
                {
                    if (MyDataGrid.SelectedItem != null)
                    {
                        selectedRow = MyDataGrid.SelectedItem as APIResponses.UTG_Item_InspectionsResponse.UTG_Item_Inspections;
                        var edit = new Forms.UTGItemInspectionEdit(selectedRow);
                        edit.isEditing = true;
                        edit.DataContext = this.DataContext;
                        edit.ShowDialog();
                        DisplayList = FetchDataFromSQLiteForGrid();
                        MyDataGrid.ItemsSource = DisplayList;
                        lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId= 71 AND SyncStatus='SYNCED'").ToString() + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId= 71").ToString();
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Walks up from the clicked element to its DataGridCell. This sets the row under the mouse
        /// as selected before the grid's own handling runs. Clicks outside any cell, such as
        /// headers or the scroll bar, leave the selection unchanged.
        /// </summary>
        private void MyDataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var originalSource = (DependencyObject)e.OriginalSource;

            while (originalSource != null && !(originalSource is DataGridCell))
            {
                originalSource = VisualTreeHelper.GetParent(originalSource);
            }

            var cell = originalSource as DataGridCell;

            if (cell != null)
            {
                // A cell's DataContext is its row object, so selecting it updates selectedRow
                // below.
                MyDataGrid.SelectedItem = cell.DataContext;
                selectedRow = MyDataGrid.SelectedItem as APIResponses.UTG_Item_InspectionsResponse.UTG_Item_Inspections;
                string columnHeader = cell.Column.Header.ToString();

                // Turns the grid editable on every cell click.
                MyDataGrid.IsReadOnly = false;
            }
        }

        /// <summary>
        /// Opens the form in adding mode on an empty row, with Checker 1. It reads the user's role
        /// and inspector from the Login table first. The count label is set before the dialog; the
        /// colour and the grid are refreshed after it closes. Errors are swallowed.
        /// </summary>
        private void btnAddNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {          
                var edit = new Forms.UTGItemInspectionEdit(new APIResponses.UTG_Item_InspectionsResponse.UTG_Item_Inspections());
                edit.DataContext = this.DataContext;

                edit.Checker = 1;
                edit.isAdding = true;
                edit.isEditing = false;

                string role = GetUserRoleFromLocalDatabase();
                // InspectorId must be assigned before GetInspectorNameFromId, because that method
                // reads it to build its query.
                InspectorId = GetInspectorIdFromLocalDatabase();
                InspectorName = GetInspectorNameFromId();

                if (role == "Inspector")
                {
                    int index = -1;
                    // Finds the row in Inspectors whose InspectorId matches the logged-in
                    // inspector. If Inspectors is null because the table is empty, this throws
                    // into the empty catch and the dialog does not open.
                    for (int i = 0; i < Inspectors.Rows.Count; i++)
                    {
                        if (Convert.ToInt32(Inspectors.Rows[i]["InspectorId"]) == InspectorId)
                        {
                            index = i;
                            break;
                        }
                    }                 
                }
                lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId = 71 AND SyncStatus='SYNCED'").ToString() + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId = 71").ToString();
                edit.ShowDialog();
                syncLablColorChanged();
                RefreshDataGrid();
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Detaches the grid before reloading from SQLite. Label text is updated here but not its
        /// colour, so callers call syncLablColorChanged themselves.
        /// </summary>
        private void RefreshDataGrid()
        {
            MyDataGrid.ItemsSource = null;
            // Forces a full collection and waits for finalizers, blocking the UI thread until both
            // finish.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            DisplayList = FetchDataFromSQLiteForGrid();
            MyDataGrid.ItemsSource = DisplayList;
            lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId = 71 AND SyncStatus='SYNCED'").ToString() + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId = 71").ToString();
        }
        /// <summary>
        /// The context-menu paste runs the same path as Ctrl+V.
        /// </summary>
        private void PsatePipeItem_menu_Click(object sender, RoutedEventArgs e)
        {
            PasteSelectedRow();
        }
        /// <summary>
        /// Posts {"UTGMeasurementIds":[{"Id":n}]} with inspection ids to the inspection delete
        /// endpoint. On success it shows a message and re-downloads through ItemInspectionService,
        /// once per call. A non-success status returns false silently, and a thrown error is
        /// rewrapped with only its message.
        /// </summary>
        private async Task<bool> DeleteRecordFromServerUTG(List<int> inspectionIds)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    // Create the request body according to the API format (array of objects with Id property)
                    var idsObject = new
                    {
                        UTGMeasurementIds = inspectionIds.Select(id => new { Id = id }).ToList()
                    };

                    string jsonData = JsonConvert.SerializeObject(idsObject);
                    var content = new StringContent(jsonData, System.Text.Encoding.UTF8, "application/json");

                    string apiUrl = Settings.Default.IP + "/api/UTGItemInspections/deleteUTGItemInspections";

                    HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        MyMessage.Show("Success", "UTG Inspection Item Deleted Successfully!", "Done", 1);
                        await ItemInspectionService.UTG_Item_InspectionsApi();
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Error deleting records from server: {ex.Message}");
            }

            return false;
        }
        // Local database deletion
        private async Task DeleteRecordFromDatabase(List<APIResponses.UTG_Item_InspectionsResponse.UTG_Item_Inspections> selectedWells)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    using (var transaction = connection.BeginTransaction())
                    {
                        foreach (var well in selectedWells)
                        {
                            string deleteQuery = string.Empty;

                            // Use UTGInspectionId if available, otherwise use SyncId
                            if (well.UTGInspectionId != 0)
                            {
                                deleteQuery = "DELETE FROM UTGInspections WHERE UTGInspectionId = @UTGInspectionId";
                                using (var command = new SQLiteCommand(deleteQuery, connection, transaction))
                                {
                                    command.Parameters.AddWithValue("@UTGInspectionId", well.UTGInspectionId);
                                    await command.ExecuteNonQueryAsync();
                                }
                            }
                            else if (!string.IsNullOrEmpty(well.SyncId))
                            {
                                deleteQuery = "DELETE FROM UTGInspections WHERE SyncId = @SyncId";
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
                throw new Exception($"Error deleting records from database: {ex.Message}");
            }
        }
        /// <summary>
        /// Filters DisplayList case-insensitively on eleven text fields and binds the result to the
        /// grid. Empty or whitespace text restores the full list.
        /// </summary>
        private void txtSerachBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            string searchText = txtSerachBox.Text.Trim();

            if (string.IsNullOrWhiteSpace(searchText))
            {
                MyDataGrid.ItemsSource = DisplayList;
                _previousSearchText = searchText;
                return;
            }

            // When the text gets shorter, ItemsSource is cleared before the wider result is
            // assigned below.
            if (searchText.Length < _previousSearchText.Length)
            {
                MyDataGrid.ItemsSource = null;
            }

            // Escaping makes regex symbols match literally. For example, "A.1" matches only a real
            // dot, not any character, so each test is a plain substring search.
            string escapedSearchText = System.Text.RegularExpressions.Regex.Escape(searchText);

            // A null field is searched as an empty string, so it never matches and never throws.
            var filteredList = DisplayList.Where(item =>
                System.Text.RegularExpressions.Regex.IsMatch(item.SerialNumber ?? "", escapedSearchText, System.Text.RegularExpressions.RegexOptions.IgnoreCase) ||
                System.Text.RegularExpressions.Regex.IsMatch(item.TypeAndTag ?? "", escapedSearchText, System.Text.RegularExpressions.RegexOptions.IgnoreCase) ||
                System.Text.RegularExpressions.Regex.IsMatch(item.Transducer ?? "", escapedSearchText, System.Text.RegularExpressions.RegexOptions.IgnoreCase) ||
                System.Text.RegularExpressions.Regex.IsMatch(item.CalibrationBlock ?? "", escapedSearchText, System.Text.RegularExpressions.RegexOptions.IgnoreCase) ||
                System.Text.RegularExpressions.Regex.IsMatch(item.CalibrationValidity ?? "", escapedSearchText, System.Text.RegularExpressions.RegexOptions.IgnoreCase) ||
                System.Text.RegularExpressions.Regex.IsMatch(item.ExecutedService ?? "", escapedSearchText, System.Text.RegularExpressions.RegexOptions.IgnoreCase) ||
                System.Text.RegularExpressions.Regex.IsMatch(item.Revision ?? "", escapedSearchText, System.Text.RegularExpressions.RegexOptions.IgnoreCase) ||
                System.Text.RegularExpressions.Regex.IsMatch(item.InspectLineSys ?? "", escapedSearchText, System.Text.RegularExpressions.RegexOptions.IgnoreCase) ||
                System.Text.RegularExpressions.Regex.IsMatch(item.Wo ?? "", escapedSearchText, System.Text.RegularExpressions.RegexOptions.IgnoreCase) ||
                System.Text.RegularExpressions.Regex.IsMatch(item.Scope ?? "", escapedSearchText, System.Text.RegularExpressions.RegexOptions.IgnoreCase) ||
                System.Text.RegularExpressions.Regex.IsMatch(item.Comments ?? "", escapedSearchText, System.Text.RegularExpressions.RegexOptions.IgnoreCase)
            ).ToList();

            // filteredList is a new list of the same row objects. Edits made in the grid reach
            // DisplayList rows, but the grid is no longer bound to DisplayList itself.
            MyDataGrid.ItemsSource = filteredList;

            _previousSearchText = searchText;
        }

        /// <summary>
        /// Splits the selection into two groups. Rows with a server id are flagged (soft-deleted).
        /// Local-only rows whose stored status is 'NOT SYNCED' are removed outright (hard-deleted).
        /// A local-only row with any other status falls into neither group: it leaves the grid but
        /// stays in SQLite and returns on the next reload.
        /// </summary>
        private async void PipeItemDeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (MyDataGrid.SelectedItem != null)
            {
                // Get all selected items
                var selectedItems = MyDataGrid.SelectedItems.Cast<APIResponses.UTG_Item_InspectionsResponse.UTG_Item_Inspections>().ToList();

                MessageBoxResult result = MessageBox.Show("Are you sure you want to delete selected records?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    try
                    {
                        // For example, if ids 12 and 0 are selected and the 0 row is 'NOT SYNCED',
                        // row 12 is flagged and the other row is removed.
                        var itemsToSoftDelete = selectedItems.Where(item => item.UTGInspectionId > 0).ToList();
                        var itemsToHardDelete = selectedItems.Where(item => item.UTGInspectionId == 0 &&
                            GetSyncStatusFromDatabase(item.SyncId) == "NOT SYNCED").ToList();

                        if (InternetChecker.CheckForInternetConnection())
                        {
                            // Has internet: soft delete existing items on server and get from server
                            if (itemsToSoftDelete.Any())
                            {
                                var inspectionIdsToDelete = itemsToSoftDelete.Select(item => item.UTGInspectionId).ToList();
                                // The bool result is not checked. The row is flagged locally
                                // either way, and a rejected delete is retried by the next sync
                                // because the flag stays 'NOT SYNCED'.
                                await DeleteRecordFromServerUTG(inspectionIdsToDelete);
                            }

                            // Hard delete unsynced items locally
                            if (itemsToHardDelete.Any())
                            {
                                await HardDeleteFromDatabase(itemsToHardDelete);
                            }

                            // Soft delete existing items locally as well
                            if (itemsToSoftDelete.Any())
                            {
                                // When online, the local flag is set after the server call.
                                await SoftDeleteInDatabase(itemsToSoftDelete);
                            }
                        }
                        else
                        {
                            // No internet: hard delete unsynced items, soft delete existing items locally
                            if (itemsToHardDelete.Any())
                            {
                                await HardDeleteFromDatabase(itemsToHardDelete);
                            }

                            if (itemsToSoftDelete.Any())
                            {
                                await SoftDeleteInDatabase(itemsToSoftDelete);
                            }

                            // Offline, the flags are left for SendJsonDataAsyncUTGInspection to
                            // push later.
                            MyMessage.Show("Info", "Records processed locally. Sync with server when online.", "OK", 1);
                        }

                        // Remove from display list
                        foreach (var item in selectedItems)
                        {
                            // Removes the rows from the in-memory DisplayList, so the grid drops
                            // them without a reload.
                            DisplayList.Remove(item);
                        }

                        // Refresh the data grid
                        MyDataGrid.Items.Refresh();

                        // Update sync status
                        lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId= 71 AND SyncStatus='SYNCED'").ToString() + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId= 71").ToString();
                        syncLablColorChanged();
                    }
                    catch (Exception ex)
                    {
                        // Any failure reloads from SQLite so the grid matches what was actually
                        // stored.
                        MessageBox.Show("Error deleting records: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        // Refresh data if deletion failed
                        DisplayList = FetchDataFromSQLiteForGrid();
                        MyDataGrid.ItemsSource = DisplayList;
                    }
                }
            }
            else
            {
                MessageBox.Show("Please select a record to delete.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        /// <summary>
        /// Returns an empty string when no row matches or the query fails. Such rows do not count
        /// as 'NOT SYNCED' and so are never hard-deleted.
        /// </summary>
        private string GetSyncStatusFromDatabase(string syncId)
        {
            try
            {
                string query = "SELECT SyncStatus FROM UTGInspections WHERE SyncId = @SyncId AND SubCategoryId = 71";
                var parameters = new List<SQLiteParameter>
        {
            new SQLiteParameter("@SyncId", syncId)
        };

                DataTable dataTable = DataAccess.GetDataTableParameterized(query, parameters);

                if (dataTable.Rows.Count > 0)
                {
                    return dataTable.Rows[0]["SyncStatus"]?.ToString() ?? "";
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error getting SyncStatus: {ex.Message}");
            }

            return ""; // Default if can't determine
        }


        /// <summary>
        /// Uses one transaction per call: children first, then the inspection. Pictures are matched
        /// by UTGItemMasterId, measurements by LocalUTGInspectionId, and the inspection by SyncId.
        /// A failure before Commit undoes every row and is rethrown with only its message.
        /// </summary>
        private async Task HardDeleteFromDatabase(List<APIResponses.UTG_Item_InspectionsResponse.UTG_Item_Inspections> itemsToDelete)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    using (var transaction = connection.BeginTransaction())
                    {
                        foreach (var item in itemsToDelete)
                        {
                            // First delete related images from UTG_InspectionItem_Pictures table
                            string deleteImagesQuery = "DELETE FROM UTG_InspectionItem_Pictures WHERE UTGItemMasterId = @SyncId";
                            using (var command = new SQLiteCommand(deleteImagesQuery, connection, transaction))
                            {
                                command.Parameters.AddWithValue("@SyncId", item.SyncId);
                                await command.ExecuteNonQueryAsync();
                            }

                            // Then delete related measurements
                            string deleteMeasurementsQuery = "DELETE FROM UTGMeasurement WHERE LocalUTGInspectionId = @SyncId";
                            using (var command = new SQLiteCommand(deleteMeasurementsQuery, connection, transaction))
                            {
                                command.Parameters.AddWithValue("@SyncId", item.SyncId);
                                await command.ExecuteNonQueryAsync();
                            }

                            // Then delete the inspection record
                            string deleteQuery = "DELETE FROM UTGInspections WHERE SyncId = @SyncId AND SubCategoryId = 71";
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
                throw new Exception($"Error hard deleting records from database: {ex.Message}");
            }
        }
        /// <summary>
        /// There is no transaction, so each update commits on its own and rows flagged before a
        /// failure stay flagged. The inspection is matched by server id or SyncId, its pictures by
        /// server id only, and ModifiedBy takes LoginModel.ID.
        /// </summary>
        private async Task SoftDeleteInDatabase(List<APIResponses.UTG_Item_InspectionsResponse.UTG_Item_Inspections> itemsToSoftDelete)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    foreach (var item in itemsToSoftDelete)
                    {
                        // Setting SyncStatus to 'NOT SYNCED' is what lets the sync find this row
                        // and send the server delete.
                        string updateQuery = @"UPDATE UTGInspections 
                                     SET IsDeleted = 1, 
                                         ModifiedOn = @ModifiedOn,
                                         ModifiedBy = @ModifiedBy,
                                         SyncStatus = 'NOT SYNCED'
                                     WHERE (UTGInspectionId = @UTGInspectionId OR SyncId = @SyncId) AND SubCategoryId = 71";

                        using (var command = new SQLiteCommand(updateQuery, connection))
                        {
                            command.Parameters.AddWithValue("@UTGInspectionId", item.UTGInspectionId);
                            command.Parameters.AddWithValue("@SyncId", item.SyncId);
                            command.Parameters.AddWithValue("@ModifiedOn", DateTime.Now);
                            command.Parameters.AddWithValue("@ModifiedBy", VelteVel.Classes.LoginModel.ID);
                            await command.ExecuteNonQueryAsync();
                        }

                        // Also soft delete associated images
                        string updatePicQuery = @"UPDATE UTG_InspectionItem_Pictures 
                                     SET IsDeleted = 1, 
                                         ModifiedOn = @ModifiedOn,
                                         ModifiedById = @ModifiedBy                                       
                                     WHERE (UTGInspectionId = @UTGInspectionId)";

                        using (var command = new SQLiteCommand(updatePicQuery, connection))
                        {
                            command.Parameters.AddWithValue("@UTGInspectionId", item.UTGInspectionId);
                            command.Parameters.AddWithValue("@ModifiedOn", DateTime.Now);
                            command.Parameters.AddWithValue("@ModifiedBy", VelteVel.Classes.LoginModel.ID);
                            await command.ExecuteNonQueryAsync();
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Error soft deleting records in database: {ex.Message}");
            }
        }
        /// <summary>
        /// Deletes every picture of one inspection: by UTGItemMasterId when the inspection id is 0,
        /// otherwise by server id. There is no catch, so errors reach the caller.
        /// </summary>
        private async Task DeleteImageFromDatabaseAsync(int utgInspectionId, int utgItemMasterId)
        {
            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                string deleteQuery;

                if (utgInspectionId == 0)
                {
                    deleteQuery = "DELETE FROM UTG_InspectionItem_Pictures WHERE UTGItemMasterId = @UTGItemMasterId";
                }
                else
                {
                    deleteQuery = "DELETE FROM UTG_InspectionItem_Pictures WHERE UTGInspectionId = @UTGInspectionId";
                }

                using (var command = new SQLiteCommand(deleteQuery, connection))
                {
                    if (utgInspectionId == 0)
                        command.Parameters.AddWithValue("@UTGItemMasterId", utgItemMasterId);
                    else
                        command.Parameters.AddWithValue("@UTGInspectionId", utgInspectionId);

                    await command.ExecuteNonQueryAsync();
                }
            }
        }
        /// <summary>
        /// Before the form opens, the measurements are reloaded from SQLite into selectedRow. They
        /// are loaded by server id, or by the local SyncId when no server id exists. Measurements
        /// flagged IsDeleted are left out. DBNull text columns become empty strings.
        /// </summary>
        private void PipeItemEditBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // True means 'NOT SYNCED' rows exist. While online, that stops the edit and shows
                // a warning.
                bool IsSyncedCompleted = CheckForNotSyncedRecords();

                if (InternetChecker.CheckForInternetConnection())
                {
                    if (IsSyncedCompleted == false)
                    {                       
                       
                        if (MyDataGrid.SelectedItem != null)
                        {
                            selectedRow = MyDataGrid.SelectedItem as APIResponses.UTG_Item_InspectionsResponse.UTG_Item_Inspections;

                            //fetch a selected item measurement info
                            string measurementQuery = selectedRow.UTGInspectionId != 0 ? "SELECT * FROM UTGMeasurement WHERE UTGInspectionId = @Id AND (IsDeleted = 0 OR IsDeleted IS NULL)" : "SELECT * FROM UTGMeasurement WHERE LocalUTGInspectionId = @Id AND (IsDeleted = 0 OR IsDeleted IS NULL)";
                            // The parameter is typed object so it can carry either the int server
                            // id or the string SyncId.
                            var measurementParams = new List<SQLiteParameter> { new SQLiteParameter("@Id", selectedRow.UTGInspectionId != 0 ? (object)selectedRow.UTGInspectionId : selectedRow.SyncId) };
                            DataTable dataTable = DataAccess.GetDataTableParameterized(measurementQuery, measurementParams);

                           
                            // A new collection is put on the grid's own row object, so that row
                            // keeps the reloaded measurements even if the dialog is cancelled.
                            selectedRow.UTGMeasurements = new ObservableCollection<APIResponses.UTG_Item_InspectionsResponse.UTGMeasurement>();

                            foreach (DataRow row in dataTable.Rows)
                            {
                                selectedRow.UTGMeasurements.Add(new APIResponses.UTG_Item_InspectionsResponse.UTGMeasurement
                                {                                    
                                    LocalUTGMeasurementId= row["LocalUTGMeasurementId"] != DBNull.Value ? Convert.ToInt32(row["LocalUTGMeasurementId"]) : 0,
                                    SyncId = row["SyncId"]?.ToString(),
                                    UTGMeasurementId = row["UTGMeasurementId"] != DBNull.Value ? Convert.ToInt32(row["UTGMeasurementId"]) : 0,
                                    UTGInspectionId = row["UTGInspectionId"] != DBNull.Value ? Convert.ToInt32(row["UTGInspectionId"]) : 0,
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
                                    ModifiedOn = row["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(row["ModifiedOn"]) : DateTime.MinValue
                                });
                            }
                            var edit = new Forms.UTGItemInspectionEdit(selectedRow);
                            edit.isEditing = true;
                            edit.isAdding = false;
                            // Both ids are passed so the form can find pictures whether or not the
                            // row has reached the server.
                            edit.LoadImages(selectedRow.UTGInspectionId, selectedRow.SyncId);

                            edit.DataContext = this.DataContext;
                            edit.ShowDialog();

                            // Only the online path refreshes the label colour; the offline path
                            // below refreshes just the grid.
                            syncLablColorChanged();
                            RefreshDataGrid();
                        }
                    }
                    else
                    {
                        MyMessage.Show("Warning", "Please Sync data first", "OK", 1);
                    }
                }
                else
                {
                    if (MyDataGrid.SelectedItem != null)
                    {
                        selectedRow = MyDataGrid.SelectedItem as APIResponses.UTG_Item_InspectionsResponse.UTG_Item_Inspections;

                        
                        //fetch a selected item measurement info
                        string measurementQuery = selectedRow.UTGInspectionId != 0 ? "SELECT * FROM UTGMeasurement WHERE UTGInspectionId = @Id AND (IsDeleted = 0 OR IsDeleted IS NULL)" : "SELECT * FROM UTGMeasurement WHERE LocalUTGInspectionId = @Id AND (IsDeleted = 0 OR IsDeleted IS NULL)";
                        var measurementParams = new List<SQLiteParameter> { new SQLiteParameter("@Id", selectedRow.UTGInspectionId != 0 ? (object)selectedRow.UTGInspectionId : selectedRow.SyncId) };
                        DataTable dataTable = DataAccess.GetDataTableParameterized(measurementQuery, measurementParams);


                        selectedRow.UTGMeasurements = new ObservableCollection<APIResponses.UTG_Item_InspectionsResponse.UTGMeasurement>();

                        foreach (DataRow row in dataTable.Rows)
                        {
                            selectedRow.UTGMeasurements.Add(new APIResponses.UTG_Item_InspectionsResponse.UTGMeasurement
                            {
                                LocalUTGMeasurementId = row["LocalUTGMeasurementId"] != DBNull.Value ? Convert.ToInt32(row["LocalUTGMeasurementId"]) : 0,
                                SyncId = row["SyncId"]?.ToString(),
                                UTGMeasurementId = row["UTGMeasurementId"] != DBNull.Value ? Convert.ToInt32(row["UTGMeasurementId"]) : 0,
                                UTGInspectionId = row["UTGInspectionId"] != DBNull.Value ? Convert.ToInt32(row["UTGInspectionId"]) : 0,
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
                                ModifiedOn = row["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(row["ModifiedOn"]) : DateTime.MinValue
                            });
                        }
                        var edit = new Forms.UTGItemInspectionEdit(selectedRow);
                        edit.isEditing = true;
                        edit.isAdding = false;
                        edit.LoadImages(selectedRow.UTGInspectionId, selectedRow.SyncId);
                        edit.DataContext = this.DataContext;
                        edit.ShowDialog();

                        RefreshDataGrid();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// The JSON round trip makes NewRow a deep copy before the measurements are reloaded. The
        /// reloaded, id-free measurements are given to NewRow, so the copy saves them as new rows
        /// and the selected row keeps its own.
        /// </summary>
        private void PipeItemCopyBtn_Click(object sender, RoutedEventArgs e)
        {
            bool IsSyncedCompleted = CheckForNotSyncedRecords();

            if (InternetChecker.CheckForInternetConnection())
            {
                // Holds CheckForNotSyncedRecords, so true means unsynced rows exist and the copy
                // is refused while online.
                if (IsSyncedCompleted)
                {
                    MyMessage.Show("Warning", "Please Sync data first", "OK", 1);
                }
                else if (MyDataGrid.SelectedItem != null)
                {
                    APIResponses.UTG_Item_InspectionsResponse.UTG_Item_Inspections selectedItem = MyDataGrid.SelectedItem as APIResponses.UTG_Item_InspectionsResponse.UTG_Item_Inspections;

                    string json = JsonConvert.SerializeObject(selectedItem);
                    var NewRow = JsonConvert.DeserializeObject<APIResponses.UTG_Item_InspectionsResponse.UTG_Item_Inspections>(json);

                    // Determine correct query based on data availability
                    bool byInspectionId = selectedItem.UTGInspectionId != 0;
                    string measurementQuery = byInspectionId
                        ? "SELECT * FROM UTGMeasurement WHERE UTGInspectionId = @Id AND (IsDeleted = 0 OR IsDeleted IS NULL)"
                        : "SELECT * FROM UTGMeasurement WHERE LocalUTGInspectionId = @Id AND (IsDeleted = 0 OR IsDeleted IS NULL)";
                    var measurementParams = new List<SQLiteParameter> { new SQLiteParameter("@Id", byInspectionId ? (object)selectedItem.UTGInspectionId : selectedItem.SyncId) };

                    DataTable dataTable = DataAccess.GetDataTableParameterized(measurementQuery, measurementParams);

                    NewRow.UTGMeasurements = new ObservableCollection<APIResponses.UTG_Item_InspectionsResponse.UTGMeasurement>();

                    foreach (DataRow row in dataTable.Rows)
                    {
                        // The DBNull checks used by the Edit button are not applied here, so
                        // CreatedOn and ModifiedOn must hold values; a NULL throws out of this
                        // handler. LocalUTGMeasurementId and SyncId stay at their defaults.
                        NewRow.UTGMeasurements.Add(new APIResponses.UTG_Item_InspectionsResponse.UTGMeasurement
                        {
                            UTGMeasurementId = 0,
                            UTGInspectionId = 0,
                            PointNPosition = row["PointNPosition"].ToString(),
                            Drawing = row["Drawing"].ToString(),
                            CorrosionLoop = row["CorrosionLoop"].ToString(),
                            Piping = row["Piping"].ToString(),
                            TNominal = row["TNominal"].ToString(),
                            LastThickness = row["LastThickness"].ToString(),
                            CurrentThickness = row["CurrentThickness"].ToString(),
                            MinThickness = row["MinThickness"].ToString(),
                            Difference = row["Difference"].ToString(),
                            CorrosionRate = row["CorrosionRate"].ToString(),
                            RemainingLife = row["RemainingLife"].ToString(),
                            CreatedBy = row["CreatedBy"].ToString(),
                            ModifiedBy = row["ModifiedBy"].ToString(),
                            CreatedOn = Convert.ToDateTime(row["CreatedOn"]),
                            ModifiedOn = Convert.ToDateTime(row["ModifiedOn"])
                        });
                    }

                    string SyncID = "1";
                    using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                    {
                        connection.Open();

                        // Get next SyncId
                        SyncID = GetNextSyncIdFromUTGInspections(connection);


                    }




                    NewRow.SyncId  = SyncID;
                    NewRow.UTGInspectionId = 0;
                    // The copy starts with an empty serial number and no server id, so it is saved
                    // as a new local row.
                    NewRow.SerialNumber = string.Empty;

                    var edit = new Forms.UTGItemInspectionEdit(NewRow);
                    edit.isEditing = false;
                    edit.isAdding = true;
                    edit.Checker = 1;
                    edit.DataContext = this.DataContext;
                    edit.ShowDialog();
                    RefreshDataGrid();
                }
            }
            else
            {
                if (MyDataGrid.SelectedItem != null)
                {
                    APIResponses.UTG_Item_InspectionsResponse.UTG_Item_Inspections selectedItem = MyDataGrid.SelectedItem as APIResponses.UTG_Item_InspectionsResponse.UTG_Item_Inspections;

                    string json = JsonConvert.SerializeObject(selectedItem);
                    var NewRow = JsonConvert.DeserializeObject<APIResponses.UTG_Item_InspectionsResponse.UTG_Item_Inspections>(json);

                    // Determine correct query based on data availability
                    bool byInspectionId = selectedItem.UTGInspectionId != 0;
                    string measurementQuery = byInspectionId
                        ? "SELECT * FROM UTGMeasurement WHERE UTGInspectionId = @Id AND (IsDeleted = 0 OR IsDeleted IS NULL)"
                        : "SELECT * FROM UTGMeasurement WHERE LocalUTGInspectionId = @Id AND (IsDeleted = 0 OR IsDeleted IS NULL)";
                    var measurementParams = new List<SQLiteParameter> { new SQLiteParameter("@Id", byInspectionId ? (object)selectedItem.UTGInspectionId : selectedItem.SyncId) };

                    DataTable dataTable = DataAccess.GetDataTableParameterized(measurementQuery, measurementParams);

                    NewRow.UTGMeasurements = new ObservableCollection<APIResponses.UTG_Item_InspectionsResponse.UTGMeasurement>();

                    foreach (DataRow row in dataTable.Rows)
                    {
                        NewRow.UTGMeasurements.Add(new APIResponses.UTG_Item_InspectionsResponse.UTGMeasurement
                        {
                            UTGMeasurementId = 0,
                            UTGInspectionId = 0,
                            PointNPosition = row["PointNPosition"].ToString(),
                            Drawing = row["Drawing"].ToString(),
                            CorrosionLoop = row["CorrosionLoop"].ToString(),
                            Piping = row["Piping"].ToString(),
                            TNominal = row["TNominal"].ToString(),
                            LastThickness = row["LastThickness"].ToString(),
                            CurrentThickness = row["CurrentThickness"].ToString(),
                            MinThickness = row["MinThickness"].ToString(),
                            Difference = row["Difference"].ToString(),
                            CorrosionRate = row["CorrosionRate"].ToString(),
                            RemainingLife = row["RemainingLife"].ToString(),
                            CreatedBy = row["CreatedBy"].ToString(),
                            ModifiedBy = row["ModifiedBy"].ToString(),
                            CreatedOn = Convert.ToDateTime(row["CreatedOn"]),
                            ModifiedOn = Convert.ToDateTime(row["ModifiedOn"])
                        });
                    }

                    string SyncID = "1";

                    // Offline, the next id is the largest numeric SyncId in DisplayList plus one.
                    // For example, "7", "12" and "x" give 13. DisplayList has no soft-deleted
                    // rows, so this can differ from the table-wide maximum. If no SyncId parses,
                    // Max throws out of the handler.
                    SyncID = (DisplayList.Where(item => long.TryParse(item.SyncId, out _))
                        .Max(item => long.Parse(item.SyncId)) + 1).ToString();

                    NewRow.SyncId = SyncID;
                    NewRow.UTGInspectionId = 0;
                    NewRow.SerialNumber = string.Empty;

                    var edit = new Forms.UTGItemInspectionEdit(NewRow);
                    edit.isEditing = false;
                    edit.isAdding = true;
                    edit.Checker = 1;
                    edit.DataContext = this.DataContext;
                    edit.ShowDialog();
                    RefreshDataGrid();
                }
            }
        }

        /// <summary>
        /// The caller owns the connection and must open it. The result is "1" when the table is
        /// empty, the maximum is NULL, or the query throws.
        /// </summary>
        private string GetNextSyncIdFromUTGInspections(SQLiteConnection connection)
        {
            string NewSyncId = "1";

            try
            {
                // SQL query to get the maximum SyncId
                string sqlQuery = "SELECT MAX(CAST(SyncId AS INTEGER)) FROM UTGInspections";

                using (SQLiteCommand command = new SQLiteCommand(sqlQuery, connection))
                {
                    // Execute the query and get the result
                    object result = command.ExecuteScalar();

                    // Check if the result is not null and convert it to an integer
                    if (result != DBNull.Value && result != null && long.TryParse(result.ToString(), out long maxSyncId))
                    {
                        // Increment the SyncId for the new item
                        NewSyncId = (maxSyncId + 1).ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error getting next SyncId: " + ex.Message);
            }

            return NewSyncId;
        }

        //api service 

        public ObservableCollection<UTG_Item_InspectionsResponse.UTG_Item_Inspections> GetAllUTGInspections()
        {
            string query = "SELECT * FROM UTGInspections Where SubCategoryId = 71";

            DataTable dataTable = DataAccess.GetDataTable(query);

            var list = new ObservableCollection<UTG_Item_InspectionsResponse.UTG_Item_Inspections>();

            foreach (DataRow row in dataTable.Rows)
            {
                list.Add(new UTG_Item_InspectionsResponse.UTG_Item_Inspections
                {
                    UTGInspectionId = Convert.ToInt32(row["UTGInspectionId"]),
                    SerialNumber = row["SerialNumber"].ToString(),
                    JobNo = Convert.ToInt32(row["JobNo"]),
                    InspectorId = Convert.ToInt32(row["InspectorId"]),
                    ItemtypeId = Convert.ToInt32(row["ItemtypeId"]),
                    StandardId = row["StandardId"] == DBNull.Value ? (int?)null : Convert.ToInt32(row["StandardId"]),
                    SubcategoryId = Convert.ToInt32(row["SubcategoryId"]),
                    ManufacturerId = row["ManufacturerId"] == DBNull.Value ? (int?)null : Convert.ToInt32(row["ManufacturerId"]),
                    TypeAndTag = row["TypeAndTag"].ToString(),
                    Transducer = row["Transducer"].ToString(),
                    CalibrationDate = Convert.ToDateTime(row["CalibrationDate"]),
                    CalibrationBlock = row["CalibrationBlock"].ToString(),
                    CalibrationValidity = row["CalibrationValidity"].ToString(),
                    RevisionDate = Convert.ToDateTime(row["RevisionDate"]),
                    RevisionReason = row["RevisionReason"].ToString(),
                    RevisionReviewNo= row["RevisionReviewNo"].ToString(),
                    Comments = row["Comments"].ToString(),
                    OperationalDataId = Convert.ToInt32(row["OperationalDataId"]),
                    Revision = row["Revision"].ToString(),
                    ExecutedService = row["ExecutedService"].ToString(),
                    InspectLineSys = row["InspectLineSys"].ToString(),
                    Wo = row["Wo"].ToString(),
                    Scope = row["Scope"].ToString(),
                    TestExamExecuted = row["TestExamExecuted"].ToString(),
                    Results = row["Results"].ToString(),
                    CreatedBy = row["CreatedBy"].ToString(),
                    ModifiedBy = row["ModifiedBy"].ToString(),
                    SyncId = row["SyncId"].ToString()
                });
            }

            return list;
        }
        /// <summary>
        /// Runs for any ComboBox whose DataContext is an inspection row, using that row's
        /// ItemtypeId at the moment the event fires. It rebuilds the row's manufacturer and
        /// standard lists from SQLite.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox comboBox && comboBox.DataContext is APIResponses.UTG_Item_InspectionsResponse.UTG_Item_Inspections selectedItem)
            {
                // Get the filtered columns from the database
                int itemTypeId = selectedItem.ItemtypeId;

                // Retrieve filtered manufacturers
                var manufacturers = RetrieveValuesForCombo("SELECT * FROM ItemTypeManufacturer WHERE ItemTypeId = " + itemTypeId);
                var filteredManufacturers = new ObservableCollection<UTG_Manufacturer_Response.UTG_Manufactures>();

                if (manufacturers != null)
                {
                    foreach (DataRow row in manufacturers.Rows)
                    {
                        filteredManufacturers.Add(new UTG_Manufacturer_Response.UTG_Manufactures
                        {
                            ManufactureId = Convert.ToInt32(row["ManufactureId"]),
                            ManufactureName = row["ManufactureName"].ToString(),
                            ItemtypeId = Convert.ToInt32(row["ItemTypeId"])
                        });
                    }
                }

                // Retrieve filtered standards
                var standards = RetrieveValuesForCombo("SELECT * FROM Standard WHERE ItemtypeID = " + itemTypeId);
                var filteredStandards = new ObservableCollection<UTG_Standards_Response.UTG_Standards>();

                if (standards != null)
                {
                    foreach (DataRow row in standards.Rows)
                    {
                        filteredStandards.Add(new UTG_Standards_Response.UTG_Standards
                        {
                            StandardID = Convert.ToInt32(row["StandardID"]),
                            Name = row["Name"].ToString(),
                            ItemtypeID = Convert.ToInt32(row["ItemtypeID"])
                        });
                    }
                }

                // Update filtered columns with only the relevant manufacturers and standards
                selectedItem.FilteredManufacturers.Clear();
                foreach (var manufacturer in filteredManufacturers)
                    selectedItem.FilteredManufacturers.Add(manufacturer);

                selectedItem.FilteredStandards.Clear();
                foreach (var standard in filteredStandards)
                    selectedItem.FilteredStandards.Add(standard);
            }
        }

        /// <summary>
        /// Uploads unsynced pictures that belong to SubCategoryId 71 inspections, flagged ones
        /// included. The server reply is a list of SyncId and EntityId pairs that stamp server ids
        /// onto local rows. Errors go to the console, and a non-success status shows a message box.
        /// </summary>
        public async Task SendUnsyncedImagesAsyncUTG()
        {
            try
            {
                HttpClient client = new HttpClient();

                string apiUrl = Settings.Default.IP + "/api/UTGItemPictures/saveUTG_itemPictures";

                // Select unsynced inspections for specific subcategory
                string selectQuery = @"
SELECT pic.* 
FROM UTG_InspectionItem_Pictures pic
JOIN UTGInspections ins ON pic.UTGItemMasterId = ins.SyncId
WHERE pic.SyncStatus = 'NOT SYNCED' AND ins.SubcategoryId = 71";

                DataTable unsyncedDataTable = ExecuteSelectQuery(selectQuery);

                if (unsyncedDataTable.Rows.Count > 0)
                {
                    List<APIResponses.UTG_InspectionItems_Pictures> unsyncedInspections = new List<APIResponses.UTG_InspectionItems_Pictures>();

                    foreach (DataRow row in unsyncedDataTable.Rows)
                    {
                        APIResponses.UTG_InspectionItems_Pictures inspection = new APIResponses.UTG_InspectionItems_Pictures
                        {
                            SyncId = row["SyncId"].ToString(),
                            PictureId = Convert.ToInt32(row["PictureId"]),
                            PicturePath = row["PicturePath"].ToString(),
                            Picture = row["Picture"].ToString(),
                            UTGInspectionId = Convert.ToInt32(row["UTGInspectionId"]),
                            CreatedOn = Convert.ToDateTime(row["CreatedOn"]),
                            ModifiedOn = Convert.ToDateTime(row["ModifiedOn"]),
                            ThumbnailPath = row["ThumbnailPath"].ToString(),
                            CreatedById = row["CreatedById"].ToString(),
                            ModifiedById = row["ModifiedById"].ToString(),
                            ImageBase64 = row["ImageBase64"].ToString()
                        };

                        unsyncedInspections.Add(inspection);
                    }

                    var payload = new
                    {
                        UTG_inspectionitems_pictures = unsyncedInspections
                    };

                    string jsonPayload = JsonConvert.SerializeObject(payload);
                    var content = new StringContent(jsonPayload, System.Text.Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                        var responseObject = JsonConvert.DeserializeObject<List<APIResponses.SyncResponse>>(responseContent);

                        // Only a reply with at least one pair leads to rows being marked SYNCED;
                        // an empty or null reply leaves them all 'NOT SYNCED'.
                        if (responseObject != null && responseObject.Count > 0)
                        {
                            for (int i = 0; i < responseObject.Count; i++)
                            {
                                var syncResponse = responseObject[i];
                                int syncid = syncResponse.SyncId;
                                int entityId = syncResponse.EntityId;

                                // Each pair writes the server id EntityId into the picture whose
                                // SyncId matches. Each write opens a fresh connection.
                                await UpdatePictureIdInDatabaseAsync(syncid, entityId);
                            }

                            // Every picture that was sent is marked SYNCED, not only those named
                            // in the reply.
                            foreach (var inspection in unsyncedInspections)
                            {
                                string updateQuery = "UPDATE UTG_InspectionItem_Pictures SET SyncStatus = 'SYNCED' WHERE SyncId = @SyncId";
                                List<SQLiteParameter> updateParams = new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@SyncId", inspection.SyncId)
                        };

                                DataAccess.ExecuteSQLParameterized(updateQuery, updateParams);
                            }

                            syncLablColorChanged();
                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("Error" + response.StatusCode.ToString() + " - " + response.ReasonPhrase);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Errors show a message box and are not rethrown, so the caller goes on to mark rows
        /// SYNCED.
        /// </summary>
        private async Task UpdatePictureIdInDatabaseAsync(int syncid, int entityId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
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
                System.Windows.MessageBox.Show("Error updating ExPictureId in database: " + ex.Message);
            }
        }

        /// <summary>
        /// Opens its own connection and fills a new table. A query with no rows returns an empty
        /// table, and exceptions reach the caller.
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
        /// Copies a server id onto the inspection and onto its measurements and pictures, which are
        /// matched through the local SyncId. The three updates run without a transaction. Being
        /// async void, it cannot be awaited, and errors appear only in a message box.
        /// </summary>
        public async void UpdateExItemIdInDatabase(int syncid, int entityId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    // Update UTGInspections table
                    string updateQuery = "UPDATE UTGInspections SET UTGInspectionId = @entityId WHERE SyncId = @syncid";
                    using (var command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                    //Update UTGMeasurements table
                    string updateMQuery = "UPDATE UTGMeasurement SET UTGInspectionId = @entityId WHERE LocalUTGInspectionId = @syncid";
                    using (var command = new SQLiteCommand(updateMQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                    //Update UTG_InspectionItem_Pictures
                    string updatePicturesQuery = "UPDATE UTG_InspectionItem_Pictures SET UTGInspectionId = @entityId WHERE UTGItemMasterId = @syncid";
                    using (var command = new SQLiteCommand(updatePicturesQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Error updating ExItemInspectionId in database: " + ex.Message);
            }
        }

        /// <summary>
        /// Builds a new instance of this control and shows it in the MainMenu window's content
        /// area. The constructor reloads everything and replaces the static DisplayList. Every
        /// branch below ends by placing that instance, so the checks do not change the result. If
        /// the window is not a MainMenu, nothing is shown.
        /// </summary>
        public async Task InventoryItemInspections()
        {
            try
            {
                // The new instance runs the full constructor, including every SQLite load, before
                // any check below.
                UTGInspectionItems itemInventory = new UTGInspectionItems();

                string query = $"Select * from UTGInspections Where SubCategoryId = 71";

                if (DataAccess.DataChecker(query) == 1)
                {
                    DataTable dt = DataAccess.GetDataTable(query);

                    if (dt.Rows.Count > 0)
                    {
                        var window = Window.GetWindow(this) as MainMenu;
                        if (window != null)
                        {
                            window.contentControl.Content = itemInventory;
                        }
                    }
                    else
                    {
                        var window = Window.GetWindow(this) as MainMenu;
                        if (window != null)
                        {
                            window.contentControl.Content = itemInventory;
                        }
                    }
                }
                else
                {
                    var window = Window.GetWindow(this) as MainMenu;
                    if (window != null)
                    {
                        window.contentControl.Content = itemInventory;
                    }
                }
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception", ex.Message, "Error", 1);
            }
        }
        /// <summary>
        /// async void, so callers cannot await it, and errors are swallowed. No await inside
        /// InventoryItemInspections ever yields, so the new control is in place before the label
        /// lines below run.
        /// </summary>
        private async void RefreshInventoryData()
        {
            try
            {
                await InventoryItemInspections();
                syncLablColorChanged();
                // Updates the label on this instance, which is the one InventoryItemInspections
                // has just replaced in the window.
                lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId = 71 AND SyncStatus='SYNCED'").ToString() + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId = 71").ToString();
            }
            catch (Exception)
            {

            }
        }
    }
}
