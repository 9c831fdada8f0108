/*
 * Shows the pipe visual inspection records kept in a local SQLite database (UTGInspections rows
 * with SubCategoryId 73) in a DataGrid. The user can add, edit, copy, paste, search and delete
 * them, and the records are sent to and read from a server over HTTP. The static DisplayList is
 * the grid's source and also the list that the save and upload methods read; most actions end by
 * reloading it from the database and recomputing the "Synced Items" label and its colour. The
 * local writes in this class set SyncStatus to NOT SYNCED, which turns the label red and, while
 * online, stops Edit and Copy until a sync. Delete flags rows the server knows as IsDeleted and
 * removes unsent rows outright; the upload first sends pending deletions, then saves active rows,
 * writes the returned server ids back into the rows and their pictures, and uploads pictures.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using VelteVel.Forms;
using VelteVel.Classes;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using VelteVel.APIResponses;
using static VelteVel.APIResponses.PipeVisual_Inspection_Response;
using System.Windows.Media.Animation;
using VelteVel.Properties;
using static VelteVel.APIResponses.UTG_Standards_Response;
using static VelteVel.APIResponses.UTG_Manufacturer_Response;
using MaterialDesignThemes.Wpf;

namespace VelteVel.UserControls
{
    /// <summary>
    /// Interaction logic for PipeVisualInspection.xaml
    /// </summary>
    public partial class PipeVisualInspection : UserControl
    {
        /// <summary>
        /// Filled once in the constructor by its own call to FetchDataFromSQLiteForGrid, so it
        /// holds a separate set of objects from DisplayList and is not touched by the later reloads
        /// that replace DisplayList.
        /// </summary>
        public ObservableCollection<Pipe_Visual_Inspections> UTG_Item_InspectionsList { get; set; }
        /// <summary>
        /// Static, so every instance of this control shares it: each constructor and each reload
        /// replaces it, and InventoryItemInspections builds a new instance whose constructor
        /// replaces it too. The save, sync, search and delete code all read whichever collection
        /// was assigned last, and the grid is rebound whenever it is replaced.
        /// </summary>
        public static ObservableCollection <Pipe_Visual_Inspections> DisplayList  { get; set; }
        /// <summary>
        /// The row the user last clicked, copied or opened for editing. It refers to the grid's own
        /// object, so PasteSelectedRow serializes the row as it stands at paste time, not as it
        /// stood at copy time.
        /// </summary>
        public Pipe_Visual_Inspections selectedRow;
        /// <summary>
        /// Rows of the Inspector table for the combo boxes. RetrieveValuesForCombo gives null
        /// rather than an empty table when the query returns no rows, so code that reads Rows must
        /// allow for null.
        /// </summary>
        public DataTable Inspectors { get; set; }
        public DataTable ItemTypes { get; set; }
        public DataTable Manufactures { get; set; }
        public DataTable Standards { get; set; }
        /// <summary>
        /// Set by btnAddNew_Click from the first Login row before GetInspectorNameFromId reads it;
        /// until then it holds 0.
        /// </summary>
        public int InspectorId { get; set; }
        /// <summary>
        /// Name found for InspectorId; null when no Inspector row matches.
        /// </summary>
        public string InspectorName { get; set; }
        /// <summary>
        /// Trimmed search text from the previous TextChanged event. Only its length is compared, to
        /// tell a shortened search from a lengthened one.
        /// </summary>
        private string _previousSearchText = "";
        private int Number = 0;
        /// <summary>
        /// Becomes true on a Ctrl key press and stays true until a key arrives while the Control
        /// modifier is not held. Ctrl+C and Ctrl+V are therefore recognised when the letter follows
        /// the Ctrl press during the same hold.
        /// </summary>
        public bool isCtrlPressed = false;
        /// <summary>
        /// Order matters here. InitializeComponent must run before MyDataGrid, lblSync and the
        /// other labels are used, and DisplayList must be loaded before the loop that fills each
        /// row's manufacturer and standard lists. GetAllManufacturers and GetAllStandards have no
        /// catch, so a read error in either escapes the constructor.
        /// </summary>
        public PipeVisualInspection()
        {
            InitializeComponent();
            UTG_Item_InspectionsList = FetchDataFromSQLiteForGrid();
            Inspectors = RetrieveValuesForCombo("Select DISTINCT * from Inspector");
            ItemTypes = RetrieveValuesForCombo("Select * from ItemType");
            DisplayList = FetchDataFromSQLiteForGrid();
            MyDataGrid.ItemsSource = DisplayList;
            // The control is its own DataContext, so XAML bindings reach public properties such as
            // Inspectors and ItemTypes directly.
            this.DataContext = this;
            // Both lookup tables are read whole once here and filtered in memory for each row,
            // where ComboBox_SelectionChanged queries the database for one row at a time.
            var allManufacturers = GetAllManufacturers();
            var allStandards = GetAllStandards();


            foreach (var item in DisplayList)
            {
                // Rows with an ItemtypeId of 0 or below keep whatever filtered lists the mapper
                // gave them. Example: a row with ItemtypeId 4 gets new collections holding exactly
                // the manufacturers and standards whose ItemtypeId is 4.
                if (item.ItemtypeId > 0) // Check if ItemtypeId is valid
                {
                    item.FilteredManufacturers = new ObservableCollection<UTG_Manufactures>(allManufacturers.Where(m => m.ItemtypeId == item.ItemtypeId));
                    item.FilteredStandards = new ObservableCollection<UTG_Standards>(allStandards.Where(s => s.ItemtypeID == item.ItemtypeId));
                }
            }

            // The counts cover every SubCategoryId 73 row, including rows flagged IsDeleted that
            // the grid does not load. With 3 synced rows out of 10 stored, the label reads "Synced
            // Items : 3 of 10" whatever number of rows the grid shows.
            lblSync.Content = "Synced Items : "
                  + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId=73 AND SyncStatus='SYNCED'").ToString()
                  + " of "
                  + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId=73").ToString();

            // Recolours lblSync from the NOT SYNCED count, separately from the numbers just
            // written.
            syncLablColorChanged();

            LblUser.Content = VelteVel.Classes.LoginModel.Username;
            // The ids from Validations are concatenated into the SQL text. ValueRetrieve returns
            // null when no row matches, which leaves the label blank.
            LblRig.Content = ValueRetrieve("Select RigName as Value from Rigs where RigID=" + Validations.ComboRigID);
            LblJob.Content = ValueRetrieve("Select JobNumber as Value from JobInfo where JobNo=" + Validations.ComboJobID);
            LblClient.Content = ValueRetrieve("Select ClientName as Value from Clients where ClientID=" + Validations.ClientID);
            // Shows every inspector name in the table joined with commas, not only the logged-in
            // inspector.
            lblInspector1.Content = GetAllInspectors();

        }

        /// <summary>
        /// Runs a query whose result must have a column aliased COUNT and returns the value in the
        /// first row. With no rows it returns 0; on an error it shows a message and also returns 0,
        /// so the label still gets a number.
        /// </summary>
        public int SyncedCount(string query)
        {
            int result = 0;
            try
            {
                DataTable dataTable = DataAccess.GetDataTable(query);
                if (dataTable.Rows.Count > 0)
                {
                    result = Convert.ToInt32(dataTable.Rows[0]["COUNT"]);
                    return result;
                }
                else
                    return result;
            }
            catch (Exception ex)
            {
                VelteVel.Classes.MyMessage.Show("Exception Error", ex.Message, "Error", 1);
                return result;
            }
        }

        /// <summary>
        /// Reads every InspectorName and joins them with ", ": two rows give "first, second", one
        /// row gives that name alone, and an empty table gives an empty string. On an error it
        /// shows a message and returns an empty string.
        /// </summary>
        public string GetAllInspectors()
        {
            try
            {
                string query = "SELECT InspectorName FROM Inspector";
                DataTable dt = DataAccess.GetDataTable(query);
                List<string> names = new List<string>();

                foreach (DataRow row in dt.Rows)
                {
                    string name = row["InspectorName"].ToString();
                    names.Add(name);
                }

                string resultText = string.Join(", ", names);
                return resultText;
            }
            catch (Exception ex)
            {
                VelteVel.Classes.MyMessage.Show("Exception Error", ex.Message, "Error", 1);
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads every ItemTypeManufacturer row on its own connection. The typed getters GetString
        /// and GetInt32 expect non-NULL values, and there is no catch here, so a failure while
        /// reading any row ends the whole load in the caller.
        /// </summary>
        public List<UTG_Manufactures> GetAllManufacturers()
        {
            var list = new List<UTG_Manufactures>();

            using (var sqlite_conn = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                sqlite_conn.Open();
                using (var cmd = new SQLiteCommand("SELECT ManufactureId, ManufactureName, ItemTypeId FROM ItemTypeManufacturer", sqlite_conn))
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var manufacturer = new UTG_Manufactures
                        {
                            ManufactureId = reader.GetInt32(reader.GetOrdinal("ManufactureId")),
                            ManufactureName = reader.GetString(reader.GetOrdinal("ManufactureName")),
                            ItemtypeId = reader.GetInt32(reader.GetOrdinal("ItemTypeId"))
                        };
                        list.Add(manufacturer);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Same pattern as GetAllManufacturers, applied to the Standard table: its own connection,
        /// the whole table, no catch, and non-NULL values expected in all three columns.
        /// </summary>
        public List<UTG_Standards> GetAllStandards()
        {
            var list = new List<UTG_Standards>();

            using (var sqlite_conn = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                sqlite_conn.Open();
                using (var cmd = new SQLiteCommand("SELECT StandardID, Name, ItemtypeID FROM Standard", sqlite_conn))
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var standard = new UTG_Standards
                        {
                            StandardID = reader.GetInt32(reader.GetOrdinal("StandardID")),
                            Name = reader.GetString(reader.GetOrdinal("Name")),
                            ItemtypeID = reader.GetInt32(reader.GetOrdinal("ItemtypeID"))
                        };
                        list.Add(standard);
                    }
                }
            }
            return list;
        }


        /// <summary>
        /// The query must alias its column as Value. Returns the first row's value as text, null
        /// when no row matches, and null after showing a message when the query fails.
        /// </summary>
        public string ValueRetrieve(string query)
        {
            string val = null;
            try
            {
                DataTable dataTable = DataAccess.GetDataTable(query);
                if (dataTable.Rows.Count > 0)
                {
                    val = dataTable.Rows[0]["Value"].ToString();
                    return val;
                }
                else
                    return val;
            }
            catch (Exception ex)
            {
                VelteVel.Classes.MyMessage.Show("Exception Error", ex.Message, "Error", 1);
                return val;
            }
        }


        /// <summary>
        /// Recomputes the sync label and its colour, as the constructor does. It is marked async
        /// but contains no await, so it runs to completion synchronously on the caller's thread.
        /// </summary>
        public async void GetAll()
        {
            syncLablColorChanged();
            lblSync.Content = "Synced Items : "
                  + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId=73 AND SyncStatus='SYNCED'").ToString()
                  + " of "
                  + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId=73").ToString();
        }

        /// <summary>
        /// Looks up the name for the InspectorId property, so that property must be set first, as
        /// btnAddNew_Click does. The id is concatenated into the SQL text. Returns null when no row
        /// matches, and null after an error message.
        /// </summary>
        public string GetInspectorNameFromId()
        {
            string inspectorName = null;
            try
            {
                string query = "SELECT InspectorName FROM Inspector WHERE InspectorId =" + InspectorId;
                DataTable dataTable = DataAccess.GetDataTable(query);

                if (dataTable.Rows.Count > 0)
                {
                    inspectorName = dataTable.Rows[0]["InspectorName"].ToString();
                }
            }
            catch (Exception ex)
            {
                VelteVel.Classes.MyMessage.Show("Exception Error", ex.Message, "Error", 1);
            }
            return inspectorName;
        }

        /// <summary>
        /// Red while any SubCategoryId 73 row is NOT SYNCED, green otherwise.
        /// CheckForNotSyncedRecords returns false after an error, so a failed check leaves the
        /// label green.
        /// </summary>
        public void syncLablColorChanged()
        {
            bool isNotSyncedFound = CheckForNotSyncedRecords();

            // Set the color based on the presence of 'NOT SYNCED' records
            if (isNotSyncedFound)
            {
                lblSync.Foreground = new SolidColorBrush(Colors.Red);
            }
            else
            {
                lblSync.Foreground = new SolidColorBrush(Colors.Green);
            }
        }

        /// <summary>
        /// Counts NOT SYNCED rows of SubCategoryId 73 on its own connection. Rows soft-deleted
        /// locally are counted too, because SoftDeleteInDatabasePipingVisual marks them NOT SYNCED.
        /// SQLite returns COUNT(*) as a 64-bit integer, which is why the result is cast to long.
        /// </summary>
        private bool CheckForNotSyncedRecords()
        {
            try
            {
                using (var sqlite_conn = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    sqlite_conn.Open();
                    string query = "SELECT COUNT(*) FROM UTGInspections WHERE SubCategoryId=73 AND SyncStatus = 'NOT SYNCED'";
                    using (SQLiteCommand command = new SQLiteCommand(query, sqlite_conn))
                    {
                        long count = (long)command.ExecuteScalar();
                        return count > 0; // Return true if any 'NOT SYNCED' records found
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred while checking for 'NOT SYNCED' records: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false; // Return false in case of an error
            }
        }

        /// <summary>
        /// Takes InspectorId from the first Login row. Returns 0 when the table is empty, and 0
        /// after a message when the read fails.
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
                VelteVel.Classes.MyMessage.Show("Exception Error", ex.Message, "Error", 1);
            }
            return inspectorId;
        }

        /// <summary>
        /// Takes Role from the first Login row. Returns an empty string when there is no row or the
        /// read fails.
        /// </summary>
        private string GetUserRoleFromLocalDatabase()
        {
            string userrole = "";
            try
            {
                string query = "SELECT Role FROM Login";
                DataTable dataTable = DataAccess.GetDataTable(query);
                if (dataTable.Rows.Count > 0)
                {
                    userrole = dataTable.Rows[0]["Role"].ToString();
                }
            }
            catch (Exception ex)
            {
                VelteVel.Classes.MyMessage.Show("Exception Error", ex.Message, "Error", 1);
            }
            return userrole;
        }


        /// <summary>
        /// Builds a new collection on every call from two inputs passed to MapDataTableToRoot: the
        /// SubCategoryId 73 inspections whose IsDeleted is 0 or NULL, and every non-deleted picture
        /// of any inspection. Because the objects are new, a selectedRow taken from an earlier list
        /// is not part of the list that replaces it.
        /// </summary>
        public ObservableCollection<Pipe_Visual_Inspections> FetchDataFromSQLiteForGrid()
        {
            var TemdataTable = DataAccess.GetDataTable("SELECT * FROM UTGInspections where SubCategoryId=73 AND (IsDeleted = 0 OR IsDeleted IS NULL)");
            var dataTablePictures = DataAccess.GetDataTable("SELECT * FROM UTG_InspectionItem_Pictures where IsDeleted = 0 OR IsDeleted IS NULL");
            // Map DataTable to root object
            var root = PipeVisual_Inspection_Response.MapDataTableToRoot(TemdataTable, null, dataTablePictures);
            var observableCollection = root.UTG_Item_InspectionsList;
            return observableCollection;
        }


        /// <summary>
        /// Returns the DataTable only when it has rows. An empty result and any exception both give
        /// null with no message, so callers check for null before using the table.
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
                else
                    return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Keeps only a reference to the selected row; nothing is copied until paste. The cast
        /// gives null when nothing suitable is selected, and a later paste then does nothing.
        /// </summary>
        private void CopySelectedRow()
        {
            try
            {
                selectedRow = MyDataGrid.SelectedItem as Pipe_Visual_Inspections;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Does nothing when no row has been copied, and every exception in the paste is swallowed
        /// without a message.
        /// </summary>
        private void PasteSelectedRow()
        {
            try
            {
                // As with the Copy button, the new SyncId is the next one in the whole table, and
                // the edit form stores the copy as a new record; the grid is then reloaded.
                if (selectedRow != null)
                {
                    // Replaced by the result of GetNextSyncIdFromUTGInspections, which itself
                    // falls back to "1" for an empty table or a failed query.
                    string newSyncId = "1";
                    using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                    {
                        connection.Open();
                        // The next SyncId is computed over the whole table, all subcategories
                        // included: with a stored maximum of 41, the copy gets "42".
                        newSyncId = GetNextSyncIdFromUTGInspections(connection);
                    }

                    // Serialize selectedRow
                    string json = JsonConvert.SerializeObject(selectedRow);

                    // Deserialize back to a new object (this creates a deep copy)
                    var newRow = JsonConvert.DeserializeObject<Pipe_Visual_Inspections>(json);

                    // Update specific properties
                    newRow.SyncId = newSyncId;
                    // UTGInspectionId 0 marks a row the server has not numbered yet. Save, delete
                    // and the server delete filter all find such rows by SyncId instead.
                    newRow.UTGInspectionId = 0;
                    // Fields other than these three keep the values the JSON round trip carried
                    // over from the source row.
                    newRow.SerialNumber = string.Empty;

                    // Clear the clipboard in case it held mismatched WPF features
                    Clipboard.Clear();

                    // The form is built and SaveLocally is called without ShowDialog, so the copy
                    // is stored without the user seeing or editing it. RefreshDataGrid then
                    // reloads the grid to show it.
                    var detailsNavigation = new PipeVisualAddEditForm(newRow);
                    detailsNavigation.Checker = 1;
                    detailsNavigation.isAdding = true;
                    detailsNavigation.SaveLocally();
                    RefreshDataGrid();
                }
            }
            catch (Exception)
            {
            }
        }


        //Get Parents

        public static T FindParent<T>(DependencyObject current) where T : DependencyObject
        {
            // Starts from the parent of current, so current itself is never returned. Returns the
            // nearest ancestor of type T, or default(T), which is null for a reference type, once
            // the root is passed without a match.
            DependencyObject parent = VisualTreeHelper.GetParent(current);

            if (parent == null)
                return default(T); // If no parent, return null

            // Check if the parent is the desired type
            if (parent is T parentAsT)
                return parentAsT; // Return the parent if it's the desired type

            // Recursively search up the visual tree
            return FindParent<T>(parent);
        }

        /// <summary>
        /// Sets a property of selectedRow by name through reflection. An unknown name does nothing.
        /// A property whose type is not string makes SetValue throw, and that exception is
        /// swallowed like the one for a null selectedRow, so the call has no visible effect.
        /// </summary>
        public void UpdateProperty(string PropertyName, string PropertyValue)
        {
            try
            {
                // Get the type information
                Type myClassType = selectedRow.GetType();

                // Get the property information for the specified property name
                PropertyInfo propertyInfo = myClassType.GetProperty(PropertyName);

                // Check if the property exists
                if (propertyInfo != null)
                {
                    // Set the property value
                    propertyInfo.SetValue(selectedRow, PropertyValue);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Depth-first search in order: each child is tested, and if it does not match, its whole
        /// subtree is searched before the next sibling. The first match in that order is returned;
        /// null when no descendant is a T.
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
                        return childOfChild;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the cell at columnIndex only when it contains a TextBox somewhere inside. A row
        /// or cell not generated yet, or a cell without a TextBox, gives null.
        /// </summary>
        private DataGridCell GetCell(DataGridRow row, int columnIndex)
        {
            if (row != null)
            {
                // DataGridCellsPresenter is the part of the row template that generates the cell
                // containers, so cells are looked up through it by column index.
                var presenter = FindVisualChild<DataGridCellsPresenter>(row);
                if (presenter != null)
                {
                    var cell = presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridCell;
                    if (cell != null)
                    {
                        var contentPresenter = FindVisualChild<TextBox>(cell);
                        if (contentPresenter != null)
                        {
                            return cell;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Online, the grid is written to SQLite first, so local edits are stored before any upload
        /// starts, and the uploads then run one after another. Offline, only the local write
        /// happens and the user is told to sync later. The loading overlay is hidden after success
        /// and in the catch.
        /// </summary>
        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // Check for network connectivity
                if (InternetChecker.CheckForInternetConnection())
                {
                    loadingGrid.Visibility = Visibility.Visible; // Show loading animation/content

                    // Save edited rows to local database
                    SaveEditedRowsToLocalDatabase();

                    // Sync the data after saving it locally
                    await VelteVel.Classes.ItemInspectionService.SendJsonDataAsyncOperationalData();
                    // The service calls are awaited one at a time in this order; if any of them
                    // throws, the ones after it are skipped and the catch hides the overlay and
                    // shows the message.
                    await VelteVel.Classes.ItemInspectionService.SendJsonDataAsyncUTGInspection();
                    await ItemInspectionService.SendJsonDataAsyncPipingVisual();
                    await ItemInspectionService.SendUnsyncedDataAsyncForPipeItem();
                    await VelteVel.Classes.ItemInspectionService.UTG_Item_InspectionsApi();

                    // RefreshInventoryData is async void and is not awaited; it swaps in a new
                    // PipeVisualInspection built from the current database, and this instance's
                    // overlay is hidden right after.
                    RefreshInventoryData();
                    syncLablColorChanged();
                    loadingGrid.Visibility = Visibility.Collapsed; // Hide loading animation/content after syncing
                }
                else
                {
                    // Save edited rows to local database only if there is no internet
                    SaveEditedRowsToLocalDatabase();

                    // Inform the user of successful local save and remind them to sync later
                    MyMessage.Show("No Internet", $"Data Updated Locally, Sync after Internet Connected! ", "Error", 1);
                }
            }
            catch (Exception ex)
            {
                // Hiding the overlay here keeps it from staying up after a failed save or upload.
                loadingGrid.Visibility = Visibility.Collapsed;
                MyMessage.Show("Exception", ex.Message, "Error", 1);
            }
        }
        /// <summary>
        /// Every row that has a server id or a SyncId is written, not only changed ones, and each
        /// is stored as NOT SYNCED, so the next upload sends it. Nothing is
        /// inserted, so a row with no matching stored row changes nothing. Each row is a separate
        /// statement, with no transaction in this method.
        /// </summary>
        private void SaveEditedRowsToLocalDatabase()
        {
            foreach (var row in DisplayList)
            {
                // A row with UTGInspectionId 0 and a blank SyncId could match neither WHERE clause
                // below, so it is passed over; every other row is rewritten.
                if (row.UTGInspectionId == 0 && string.IsNullOrWhiteSpace(row.SyncId))
                    continue;  // Skip non-edited rows

                // Every written row is marked NOT SYNCED, which turns the sync label red until an
                // upload marks the row SYNCED again.
                string syncstatus = "NOT SYNCED";
                string updateQuery;

                // The shared parameters carry the row's values as they are, CreatedOn and
                // ModifiedOn included; nothing here sets ModifiedOn to the current time.
                List<SQLiteParameter> parameters = new List<SQLiteParameter>
        {
            new SQLiteParameter("@SerialNumber", row.SerialNumber),
            new SQLiteParameter("@JobNo", row.JobNo),
            new SQLiteParameter("@InspectorId", row.InspectorId),
            new SQLiteParameter("@ItemtypeId", row.ItemtypeId),
            new SQLiteParameter("@StandardId", row.StandardId),
            new SQLiteParameter("@SubcategoryId", row.SubcategoryId),
            new SQLiteParameter("@CreatedOn", row.CreatedOn),
            new SQLiteParameter("@ModifiedOn", row.ModifiedOn),
            new SQLiteParameter("@CreatedBy", row.CreatedBy),
            new SQLiteParameter("@ModifiedBy", row.ModifiedBy),
            new SQLiteParameter("@ManufacturerId", row.ManufacturerId),
            new SQLiteParameter("@Revision", row.Revision),
            new SQLiteParameter("@ExecutedService", row.ExecutedService),
            new SQLiteParameter("@InspectLineSys", row.InspectLineSys),
            new SQLiteParameter("@Wo", row.Wo),
            new SQLiteParameter("@Scope", row.Scope),
            new SQLiteParameter("@TestExamExecuted", row.TestExamExecuted),
            new SQLiteParameter("@Results", row.Results),
            new SQLiteParameter("@OperationalDataId", row.OperationalDataId),
            new SQLiteParameter("@SyncStatus", syncstatus)
        };

                // A row the server has not numbered is found by its SyncId, which stays as it is.
                // A numbered row is found by UTGInspectionId, and its stored SyncId is overwritten
                // from the row object.
                if (row.UTGInspectionId == 0)
                {
                    updateQuery = @"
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
    ManufacturerId = @ManufacturerId,
    Revision = @Revision,
    ExecutedService = @ExecutedService,
    InspectLineSys = @InspectLineSys,
    Wo = @Wo,
    Scope = @Scope,
    TestExamExecuted = @TestExamExecuted,
    Results = @Results,
    OperationalDataId = @OperationalDataId,
    SyncStatus = @SyncStatus
WHERE SyncId = @SyncId";
                    parameters.Add(new SQLiteParameter("@SyncId", row.SyncId));
                }
                else
                {
                    // Only the SyncId statement above writes OperationalDataId; this statement
                    // leaves the stored OperationalDataId as it was.
                    updateQuery = @"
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
    SyncStatus = @SyncStatus
WHERE UTGInspectionId = @UTGInspectionId";
                    parameters.Add(new SQLiteParameter("@SyncId", row.SyncId));
                    parameters.Add(new SQLiteParameter("@UTGInspectionId", row.UTGInspectionId));
                }

                DataAccess.ExecuteSQLParameterized(updateQuery, parameters);
            }
        }



        /// <summary>
        /// Preview events reach this handler before the grid processes the key. Ctrl+C stores the
        /// selected row and Ctrl+V pastes a copy of it. Other keys go with the current cell's
        /// TextBox to Validations.KeyDown when the cell has one and is not in the Serial Number or
        /// Comments column.
        /// </summary>
        private void MyDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Pressing Ctrl itself sets the flag. Any later key pressed while the Control modifier
            // is no longer down clears it before the checks below.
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
                //Temproary For Keyboard button navigation
                var currentCell = MyDataGrid.CurrentCell;


                // Bool Value for  the Keydown to XML Handling
                bool grid = true;


                // Check if the current cell is not "Serial Number" or "Comments"
                var currentRow = (DataGridRow)MyDataGrid.ItemContainerGenerator.ContainerFromItem(currentCell.Item);
                // The column index comes from the grid's Columns list. GetCell returns null unless
                // the cell holds a TextBox, and a cell without one gets no validation.
                var currentCell2 = GetCell(currentRow, MyDataGrid.Columns.IndexOf(currentCell.Column));
                // The header comparison ignores case, so headers such as "serial number" or
                // "COMMENTS" are excluded as well.
                if (currentCell2 != null && !string.Equals(currentCell2.Column.Header.ToString(), "Serial Number", StringComparison.OrdinalIgnoreCase) && !string.Equals(currentCell2.Column.Header.ToString(), "Comments", StringComparison.OrdinalIgnoreCase))
                {


                    var contentPresenter = FindVisualChild<TextBox>(currentCell2);
                    // Validations.KeyDown receives the key event together with the TextBox found
                    // in the cell.
                    VelteVel.Classes.Validations.KeyDown(e, contentPresenter);



                }
            }
        }

        //for Edit Button
        private void MyDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Check if there are any unsynced records
            bool syncStatus = CheckForNotSyncedRecords();

            // Check for network connectivity
            if (VelteVel.Classes.InternetChecker.CheckForInternetConnection())
            {
                // If there are unsynced records, show a message and return
                if (syncStatus == true)
                {
                    // Online, the form opens only when no SubCategoryId 73 row is NOT SYNCED; the
                    // offline branch below opens it without this check.
                    VelteVel.Classes.MyMessage.Show("Warning", "Please Sync Data First!!", "OK", 1);
                    return;
                }
                else
                {
                    try
                    {
                         // Get the selected row
                        if (MyDataGrid.SelectedItem != null)
                        {
                            // The form receives the grid's own object rather than a copy.
                            selectedRow = MyDataGrid.SelectedItem as Pipe_Visual_Inspections;
                            // Unlike PipeItemEditBtn_Click, LoadImages is not called.
                            var detailsNavigation = new PipeVisualAddEditForm(selectedRow);
                            detailsNavigation.isEditing = true;
                            detailsNavigation.ShowDialog();
                            // After the modal form closes, the grid is rebound to a newly loaded
                            // list and the label is recounted, but the label colour is left as it
                            // was.
                            DisplayList = FetchDataFromSQLiteForGrid();
                            MyDataGrid.ItemsSource = DisplayList;
                            lblSync.Content = "Synced Items : "
                            + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId=73 AND SyncStatus='SYNCED'").ToString()
                            + " of "
                            + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId=73").ToString();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else
            {
                // if there is no internet

                try
                {
                    if (MyDataGrid.SelectedItem != null)
                    {
                        selectedRow = MyDataGrid.SelectedItem as Pipe_Visual_Inspections;
                        // Same steps as the online branch: the grid's object goes to the form,
                        // then a new list is loaded and the label recounted after the form closes.
                        var detailsNavigation = new PipeVisualAddEditForm(selectedRow);
                        detailsNavigation.isEditing = true;
                        detailsNavigation.ShowDialog();
                        DisplayList = FetchDataFromSQLiteForGrid();
                        MyDataGrid.ItemsSource = DisplayList;
                        lblSync.Content = "Synced Items : "
                        + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId=73 AND SyncStatus='SYNCED'").ToString()
                        + " of "
                        + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId=73").ToString();

                    }
                }
                catch (Exception)
                {
                }


            }

        }

        /// <summary>
        /// Walks up from the element actually clicked until it reaches the DataGridCell that
        /// contains it. The result is null when the click was outside any cell, for example on a
        /// column header.
        /// </summary>
        private void MyDataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DependencyObject dep = (DependencyObject)e.OriginalSource;
            while ((dep != null) && !(dep is DataGridCell))
            {
                dep = VisualTreeHelper.GetParent(dep);
            }
            if (dep is DataGridCell)
            {

                DataGridCell cell = dep as DataGridCell;
                // Selecting the cell's data item before the grid handles the click makes
                // selectedRow match the row under the mouse. IsReadOnly is then cleared so the
                // cell can enter editing.
                MyDataGrid.SelectedItem = cell.DataContext;
                selectedRow = MyDataGrid.SelectedItem as Pipe_Visual_Inspections;
                // Get column name
                string columnName = cell.Column.Header.ToString();

                MyDataGrid.IsReadOnly = false;
            }
        }

        private void btnAddNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The form receives a new, empty record; Checker 1 and isAdding mark it as an add,
                // the same flags Copy and Paste set.
                var detailsNavigation = new PipeVisualAddEditForm(new Pipe_Visual_Inspections());

                detailsNavigation.isAdding = true;
                detailsNavigation.isEditing = false;
                detailsNavigation.Checker = 1;

                // Retrieve rolemonst from database here
                string rolemonst = GetUserRoleFromLocalDatabase();

                // InspectorId must be assigned before GetInspectorNameFromId, which reads it to
                // build its query.
                InspectorId = GetInspectorIdFromLocalDatabase();

                InspectorName = GetInspectorNameFromId();

                if (rolemonst == "Inspector")
                {
                    int selectedIndex = -1;
                    for (int i = 0; i < Inspectors.Rows.Count; i++)
                    {
                        if (Convert.ToInt32(Inspectors.Rows[i]["InspectorId"]) == InspectorId)
                        {
                            selectedIndex = i;
                            break;
                        }
                    }
                }
                // ShowDialog blocks until the form closes. The grid is reloaded afterwards whether
                // or not a record was saved, and any exception in this handler is swallowed.
                detailsNavigation.ShowDialog();
                RefreshDataGrid();
            }
            catch (Exception)
            {
            }
        }





        /// <summary>
        /// Menu entry that runs the same paste as Ctrl+V.
        /// </summary>
        private void PsatePipeItem_menu_Click(object sender, RoutedEventArgs e)
        {
            PasteSelectedRow();
        }


        /// <summary>
        /// For ids 5 and 9 the body is {"Ids":[{"UTGInspectionId":5},{"UTGInspectionId":9}]}. On a
        /// success status it refreshes the inspections from the server through
        /// ItemInspectionService, shows a success message and returns true; any other status
        /// returns false. Network or refresh failures are rethrown wrapped, so callers get an
        /// exception rather than false.
        /// </summary>
        private async Task<bool> DeleteRecordFromServerPV(List<int> inspectionIds)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    // The server address comes from the IP application setting, with the API path
                    // appended.
                    string apiUrl = Settings.Default.IP + "/api/UTGItemInspections/deleteUTGItemInspections";

                    var idsObject = new { Ids = inspectionIds.Select(id => new { UTGInspectionId = id }).ToList() };
                    string jsonData = Newtonsoft.Json.JsonConvert.SerializeObject(idsObject);

                    StringContent content = new StringContent(jsonData, Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);
                    if (response.IsSuccessStatusCode)
                    {
                        await ItemInspectionService.UTG_Item_InspectionsApi();
                        MyMessage.Show("Success", "UTG Inspection Item Deleted Successfully!", "Done", 1);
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
        /// Deletes each row by its server id when it has one, otherwise by SyncId; rows with
        /// neither are skipped. All deletes share one transaction, so either every matching row is
        /// removed, or, after an exception, nothing is committed and the error is rethrown wrapped.
        /// </summary>
        private async Task DeleteRecordFromDatabase(List<Pipe_Visual_Inspections> selectedWells)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    // Start a transaction (recommended for batch operations)
                    using (SQLiteTransaction transaction = connection.BeginTransaction())
                    {
                        foreach (var well in selectedWells)
                        {
                            string deleteQuery = string.Empty;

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

                        // Commit the transaction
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
        /// An empty or whitespace search restores the whole DisplayList. Otherwise the grid shows a
        /// new List of the items whose serial number, revision, executed service, line system, Wo,
        /// scope or results contain the text, ignoring case.
        /// </summary>
        private void txtSerachBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            string serachText = txtSerachBox.Text.Trim();
            if (string.IsNullOrWhiteSpace(serachText))
            {
                MyDataGrid.ItemsSource = DisplayList;  // Reset if search is blank
                _previousSearchText = serachText;
                return;
            }

            // Ensure DataGrid is updated if text is deleted or modified
            if (serachText.Length < _previousSearchText.Length)
            {
                // When the text got shorter, clearing the source first makes the grid drop its
                // current items before the new filter result is assigned.
                MyDataGrid.ItemsSource = null;  //Refresh grid to handle deletions
            }

            // Escape special characters for regex
            var escapedSearchText = Regex.Escape(serachText);

            // Null fields are searched as empty strings, so they never match and never throw.
            var filteredData = DisplayList
                .Where(item =>
                    Regex.IsMatch(item.SerialNumber ?? "", escapedSearchText, RegexOptions.IgnoreCase) ||
                    Regex.IsMatch(item.Revision ?? "", escapedSearchText, RegexOptions.IgnoreCase) ||
                    Regex.IsMatch(item.ExecutedService ?? "", escapedSearchText, RegexOptions.IgnoreCase) ||
                    Regex.IsMatch(item.InspectLineSys ?? "", escapedSearchText, RegexOptions.IgnoreCase) ||
                    Regex.IsMatch(item.Wo ?? "", escapedSearchText, RegexOptions.IgnoreCase) ||
                    Regex.IsMatch(item.Scope ?? "", escapedSearchText, RegexOptions.IgnoreCase) ||
                    Regex.IsMatch(item.Results ?? "", escapedSearchText, RegexOptions.IgnoreCase)
                )
                .ToList();

            // The grid now shows a separate List; DisplayList itself is not changed by searching.
            MyDataGrid.ItemsSource = filteredData;
            _previousSearchText = serachText;
        }


        /// <summary>
        /// Deletes the whole multi-selection after a Yes confirmation. Rows the server knows
        /// (UTGInspectionId above 0) are soft-deleted. Rows it does not know are hard-deleted only
        /// when their stored SyncStatus is NOT SYNCED. A row with id 0 and any other stored status,
        /// or no stored row, is in neither list but is still removed from DisplayList below.
        /// </summary>
        private async void PipeItemDeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (MyDataGrid.SelectedItem != null)
            {
                var selectedItems = MyDataGrid.SelectedItems.Cast<Pipe_Visual_Inspections>().ToList();

                MessageBoxResult result = MessageBox.Show(
                    "Are you sure you want to delete selected records?",
                    "Confirmation",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    try
                    {
                        // Separate items by whether they need soft delete (synced) or hard delete (unsynced)
                        var itemsToSoftDelete = selectedItems.Where(item => item.UTGInspectionId > 0).ToList();
                        // GetSyncStatusFromDatabase runs one query for each candidate row.
                        var itemsToHardDelete = selectedItems.Where(item => item.UTGInspectionId == 0 &&
                                                                      GetSyncStatusFromDatabase(item.SyncId) == "NOT SYNCED").ToList();

                        // Check internet connection
                        bool isConnected = VelteVel.Classes.InternetChecker.CheckForInternetConnection();

                        // Online, the server delete runs first; if it throws, the catch reloads
                        // the grid and neither local delete happens. A false result from a
                        // non-success status does not stop the local steps.
                        if (isConnected)
                        {
                            // Handle online delete operations
                            if (itemsToSoftDelete.Any())
                            {
                                // Get IDs for synced items to delete from server
                                var inspectionIdsToDelete = itemsToSoftDelete.Select(item => item.UTGInspectionId).ToList();

                                // Perform soft delete from server
                                await DeleteRecordFromServerPV(inspectionIdsToDelete);
                            }

                            // Handle hard delete for unsynced items (both online and offline)
                            if (itemsToHardDelete.Any())
                            {
                                await HardDeleteFromDatabasePipingVisual(itemsToHardDelete);
                            }

                            // Also handle soft delete in database for synced items
                            if (itemsToSoftDelete.Any())
                            {
                                // After a server delete, the local soft delete still marks the
                                // rows IsDeleted 1 and NOT SYNCED. The upload path later sends
                                // those ids to the server again and then removes the rows locally.
                                await SoftDeleteInDatabasePipingVisual(itemsToSoftDelete);
                            }
                        }
                        else
                        {
                            // Handle offline delete operations
                            // Hard delete unsynced items
                            if (itemsToHardDelete.Any())
                            {
                                await HardDeleteFromDatabasePipingVisual(itemsToHardDelete);
                            }

                            // Soft delete synced items locally (mark as deleted)
                            if (itemsToSoftDelete.Any())
                            {
                                await SoftDeleteInDatabasePipingVisual(itemsToSoftDelete);
                            }
                            // Offline, the same two local steps run without the server call, and
                            // the user is reminded to sync.
                            MyMessage.Show("Info", "Records processed locally. Sync with server when online.", "OK", 1);
                        }

                        // Remove selected items from the displayed list
                        foreach (var item in selectedItems)
                        {
                            // Removing items from DisplayList updates the grid while it is bound
                            // to DisplayList, and Items.Refresh then redraws it; nothing is
                            // reloaded from the database here.
                            DisplayList.Remove(item);
                        }

                        // Refresh DataGrid
                        MyDataGrid.Items.Refresh();
                        // Recount and recolour so the label reflects the rows just deleted or
                        // flagged.
                        lblSync.Content = "Synced Items : "
                            + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId=73 AND SyncStatus='SYNCED'").ToString()
                            + " of "
                            + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId=73").ToString();

                        syncLablColorChanged();
                    }
                    catch (Exception ex)
                    {
                        // Handle errors or exceptions
                        MessageBox.Show($"Error deleting records: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);

                        // Refresh the list to maintain consistency
                        DisplayList = FetchDataFromSQLiteForGrid();
                        // After any failure the list is rebuilt from the database, so the grid
                        // matches what was actually stored.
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
        /// Returns the stored SyncStatus of the SubCategoryId 73 row with this SyncId. Returns an
        /// empty string when no row matches or the query fails; the error goes only to the console.
        /// </summary>
        private string GetSyncStatusFromDatabase(string syncId)
        {
            try
            {
                string query = "SELECT SyncStatus FROM UTGInspections WHERE SyncId = @SyncId AND SubCategoryId = 73";
                var parameters = new List<SQLiteParameter>
        {
            new SQLiteParameter("@SyncId", syncId)
        };

                DataTable resultTable = DataAccess.GetDataTableParameterized(query, parameters);
                if (resultTable.Rows.Count > 0)
                {
                    return resultTable.Rows[0]["SyncStatus"]?.ToString() ?? "";
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error getting SyncStatus: {ex.Message}");
            }
            return "";
        }

        /// <summary>
        /// Pictures are linked to an unsent inspection through UTGItemMasterId holding its SyncId,
        /// so they are deleted by that value before the inspection row itself. Both deletes for
        /// every item share one transaction that is committed after the loop; an exception discards
        /// all of them and is rethrown wrapped.
        /// </summary>
        private async Task HardDeleteFromDatabasePipingVisual(List<Pipe_Visual_Inspections> itemsToDelete)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    using (SQLiteTransaction transaction = connection.BeginTransaction())
                    {
                        foreach (var item in itemsToDelete)
                        {
                            // Delete associated images first
                            string deleteImagesQuery = "DELETE FROM UTG_InspectionItem_Pictures WHERE UTGItemMasterId = @SyncId";
                            using (var command = new SQLiteCommand(deleteImagesQuery, connection, transaction))
                            {
                                command.Parameters.AddWithValue("@SyncId", item.SyncId);
                                await command.ExecuteNonQueryAsync();
                            }

                            // Then delete the main record
                            string deleteQuery = "DELETE FROM UTGInspections WHERE SyncId = @SyncId AND SubCategoryId = 73";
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
        /// Flags each row, found by server id or SyncId, as IsDeleted 1 and NOT SYNCED, with the
        /// current time and LoginModel.ID. This hides the row from FetchDataFromSQLiteForGrid and
        /// queues it for the delete step of the upload. The row's pictures, found by
        /// UTGInspectionId, are flagged IsDeleted but keep their SyncStatus. There is no
        /// transaction, so a failure leaves earlier items already updated; the error is rethrown
        /// wrapped.
        /// </summary>
        private async Task SoftDeleteInDatabasePipingVisual(List<Pipe_Visual_Inspections> itemsToSoftDelete)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    // Soft Delete from Main Table
                    foreach (var item in itemsToSoftDelete)
                    {
                        string updateQuery = @"UPDATE UTGInspections 
                                     SET IsDeleted = 1, 
                                         ModifiedOn = @ModifiedOn,
                                         ModifiedBy = @ModifiedBy,
                                         SyncStatus = 'NOT SYNCED'
                                     WHERE (UTGInspectionId = @UTGInspectionId OR SyncId = @SyncId) AND SubCategoryId = 73";
                        using (var command = new SQLiteCommand(updateQuery, connection))
                        {
                            command.Parameters.AddWithValue("@UTGInspectionId", item.UTGInspectionId);
                            command.Parameters.AddWithValue("@SyncId", item.SyncId);
                            command.Parameters.AddWithValue("@ModifiedOn", DateTime.Now);
                            command.Parameters.AddWithValue("@ModifiedBy", LoginModel.ID);
                            await command.ExecuteNonQueryAsync();
                        }

                        // Soft Delete from Pictures Table
                        string updatePicQuery = @"UPDATE UTG_InspectionItem_Pictures 
                                     SET IsDeleted = 1, 
                                         ModifiedOn = @ModifiedOn,
                                         ModifiedById = @ModifiedBy                                        
                                     WHERE (UTGInspectionId = @UTGInspectionId)";

                        using (var command = new SQLiteCommand(updatePicQuery, connection))
                        {
                            command.Parameters.AddWithValue("@UTGInspectionId", item.UTGInspectionId);
                            command.Parameters.AddWithValue("@ModifiedOn", DateTime.Now);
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
        /// Deletes a record's pictures: by UTGItemMasterId when the inspection has no server id
        /// yet, otherwise by UTGInspectionId. For example, (0, 17) removes pictures whose
        /// UTGItemMasterId is 17, while (250, 17) removes those whose UTGInspectionId is 250.
        /// </summary>
        private async Task DeleteImageFromDatabaseAsync(int utgInspectionId, int utgItemMasterId)
        {
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                string deleteQuery;
                if (utgInspectionId == 0)
                {
                    // New item, delete based on SyncId (UTGItemMasterId)
                    deleteQuery = "DELETE FROM UTG_InspectionItem_Pictures WHERE UTGItemMasterId = @UTGItemMasterId";
                }
                else
                {
                    // Existing item, delete based on UTGInspectionId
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
        /// Uses the same online check as the double-click edit. This path also clears the row's
        /// UTGMeasurements and loads its images before showing the form, then recolours the label
        /// and reloads the grid. Errors are shown in a message box.
        /// </summary>
        private void PipeItemEditBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool syncStatus = CheckForNotSyncedRecords();

                if (VelteVel.Classes.InternetChecker.CheckForInternetConnection())
                {
                    // Check for unsynced records only if internet is available
                    if (syncStatus == true)
                    {
                        VelteVel.Classes.MyMessage.Show("Warning", "Please Sync data first", "OK", 1);
                        return;
                    }
                    else
                    {
                        if (MyDataGrid.SelectedItem != null)
                        {
                            selectedRow = MyDataGrid.SelectedItem as Pipe_Visual_Inspections;
                            // UTGMeasurements is cleared on the grid's own object, so the change
                            // stays on that object until the grid reloads.
                            selectedRow.UTGMeasurements = null;
                            var detailsNavigation = new PipeVisualAddEditForm(selectedRow);
                            detailsNavigation.isEditing = true;
                            detailsNavigation.isAdding = false;
                            // LoadImages gets both the server id and the SyncId, the two keys this
                            // class uses to link pictures to an inspection.
                            detailsNavigation.LoadImages(selectedRow.UTGInspectionId, selectedRow.SyncId);
                            detailsNavigation.ShowDialog();
                            syncLablColorChanged();
                           
                            RefreshDataGrid();
                        }
                    }
                }
                else
                {
                    // Handle case when no internet connection is available
                    if (MyDataGrid.SelectedItem != null)
                    {
                        selectedRow = MyDataGrid.SelectedItem as Pipe_Visual_Inspections;
                        selectedRow.UTGMeasurements = null;
                        var detailsNavigation = new PipeVisualAddEditForm(selectedRow);
                        detailsNavigation.isEditing = true;
                        detailsNavigation.isAdding = false;
                        detailsNavigation.LoadImages(selectedRow.UTGInspectionId, selectedRow.SyncId);
                        detailsNavigation.ShowDialog();
                        syncLablColorChanged();
                        RefreshDataGrid();
                    }
                }
            }
            catch (Exception ex)
            {
                // Handle any exceptions that may have occurred
                MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Online the copy is refused while records are not synced, as Edit is. The JSON round
        /// trip gives the form an independent object, so edits there do not reach the source row.
        /// The copy is not added to the grid here; RefreshDataGrid shows it only if the form stored
        /// it.
        /// </summary>
        private void PipeItemCopyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Check for unsynced records
            bool syncStatus = CheckForNotSyncedRecords();
            // Check for network connectivity
            if (VelteVel.Classes.InternetChecker.CheckForInternetConnection())
            {
                // Get the selected row
                if (syncStatus)
                {
                    VelteVel.Classes.MyMessage.Show("Warning", "Please Sync data first", "OK", 1);
                }
                else if (MyDataGrid.SelectedItem != null)
                {
                    var selectedRow = MyDataGrid.SelectedItem as Pipe_Visual_Inspections;

                    // Serialize object to JSON
                    string json = JsonConvert.SerializeObject(selectedRow);

                    // Deserialize back to a new object
                    var newRow = JsonConvert.DeserializeObject<Pipe_Visual_Inspections>(json);

                    // Replaced by GetNextSyncIdFromUTGInspections, which itself returns "1" for an
                    // empty table.
                    string maxSyncId = "1";

                    using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                    {
                        connection.Open();
                        // The SyncId is held only in memory: nothing is written until the form
                        // saves, and the value is one past the current maximum across the whole
                        // table.
                        maxSyncId = GetNextSyncIdFromUTGInspections(connection);
                    }

                    // Update necessary properties (reset for copy)
                    newRow.SyncId = Convert.ToString(maxSyncId);
                    // A zero id with a new SyncId makes the copy count as an unsent record for
                    // save, delete and upload; the serial number is cleared for the user to enter.
                    newRow.UTGInspectionId = 0;
                    newRow.SerialNumber = string.Empty;

                    // Unlike PasteSelectedRow, the form is shown modally, so the user edits the
                    // copy before anything is saved.
                    var detailsNavigation = new PipeVisualAddEditForm(newRow);
                    detailsNavigation.Checker = 1;
                    detailsNavigation.isEditing = false;
                    detailsNavigation.isAdding = true;
                    detailsNavigation.ShowDialog();
                    // The grid reload and recolour happen after the form closes, whether or not
                    // the copy was saved.
                    RefreshDataGrid();
                    syncLablColorChanged();
                }
            }
            else
            {
                // if there is no internet
                if (MyDataGrid.SelectedItem != null)
                {
                    // Offline, the copy is allowed even while rows are unsynced; the steps are
                    // otherwise the same as the online branch.
                    var selectedRow = MyDataGrid.SelectedItem as Pipe_Visual_Inspections;

                    // Serialize object to JSON
                    string json = JsonConvert.SerializeObject(selectedRow);

                    // Deserialize back to a new object
                    var newRow = JsonConvert.DeserializeObject<Pipe_Visual_Inspections>(json);

                    string maxSyncId = "1";

                    using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                    {
                        connection.Open();
                        maxSyncId = GetNextSyncIdFromUTGInspections(connection);
                    }

                    // Update necessary properties (reset for copy)
                    newRow.SyncId = Convert.ToString(maxSyncId);
                    newRow.UTGInspectionId = 0;
                    newRow.SerialNumber = string.Empty;

                    var detailsNavigation = new PipeVisualAddEditForm(newRow);
                    detailsNavigation.Checker = 1;
                    detailsNavigation.isEditing = false;
                    detailsNavigation.isAdding = true;
                    detailsNavigation.ShowDialog();
                    RefreshDataGrid();
                    syncLablColorChanged();
                }
            }
        }

        /// <summary>
        /// Unbinds the grid, forces a full garbage collection and waits for pending finalizers,
        /// then loads a new list and rebinds. The label colour is not updated here, so callers that
        /// need it call syncLablColorChanged themselves.
        /// </summary>
        private void RefreshDataGrid()
        {
            // Clear the existing items
            MyDataGrid.ItemsSource = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();

            // Fetch the updated data
            DisplayList = FetchDataFromSQLiteForGrid();
            MyDataGrid.ItemsSource = DisplayList;

            // Update the label
            lblSync.Content = "Synced Items : "
                + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId = 73 AND SyncStatus='SYNCED'").ToString()
                + " of "
                + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId = 73").ToString();
        }

        /// <summary>
        /// Uses the caller's open connection. CAST turns each SyncId into an integer, with
        /// non-numeric text becoming 0 in SQLite, and MAX runs over the whole table, every
        /// subcategory included. A maximum of 41 gives "42"; an empty table yields NULL, which
        /// arrives as DBNull and leaves "1". Errors are written to the console and also leave "1".
        /// </summary>
        private string GetNextSyncIdFromUTGInspections(SQLiteConnection connection)
        {
            string nextSyncId = "1";

            try
            {
                using (var cmd = new SQLiteCommand("SELECT MAX(CAST(SyncId AS INTEGER)) FROM UTGInspections", connection))
                {
                    var result = cmd.ExecuteScalar();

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
        /// Unlike FetchDataFromSQLiteForGrid, this reads every SubCategoryId 73 row, including rows
        /// flagged IsDeleted, and maps the columns by hand without pictures. Only StandardId and
        /// ManufacturerId may be NULL; a NULL in another integer column makes Convert.ToInt32
        /// throw, and with no catch the exception reaches the caller.
        /// </summary>
        public ObservableCollection<Pipe_Visual_Inspections> GetAllPipingVisual()
        {
            string query = @"SELECT * FROM UTGInspections Where SubCategoryId = 73";

            // Execute the query using DataAccess
            DataTable dataTable = DataAccess.GetDataTable(query);

            // Create ObservableCollection
            ObservableCollection<Pipe_Visual_Inspections> inspectionsList = new ObservableCollection<Pipe_Visual_Inspections>();

            // Loop through DataTable rows and create instances of Pipe_Visual_Inspections
            foreach (DataRow row in dataTable.Rows)
            {
                inspectionsList.Add(new Pipe_Visual_Inspections
                {
                    UTGInspectionId = Convert.ToInt32(row["UTGInspectionId"]),
                    SerialNumber = row["SerialNumber"].ToString(),
                    JobNo = Convert.ToInt32(row["JobNo"]),
                    InspectorId = Convert.ToInt32(row["InspectorId"]),
                    ItemtypeId = Convert.ToInt32(row["ItemtypeId"]),
                    StandardId = row["StandardId"] != DBNull.Value ? Convert.ToInt32(row["StandardId"]) : (int?)null,
                    SubcategoryId = Convert.ToInt32(row["SubcategoryId"]),
                    ManufacturerId = row["ManufacturerId"] != DBNull.Value ? Convert.ToInt32(row["ManufacturerId"]) : (int?)null,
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
                    SyncId = row["SyncId"].ToString(),
                });
            }

            return inspectionsList;
        }

        /// <summary>
        /// Reloads the manufacturer and standard choices for the row whose combo changed, using the
        /// ItemtypeId read from the row object. The new items are collected first and then copied
        /// into the row's existing collections, so bindings attached to those collection instances
        /// see the change.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Get the selected item type and corresponding item from the ComboBox
            var comboBox = sender as ComboBox;
            if (comboBox != null && comboBox.DataContext is Pipe_Visual_Inspections selectedItem)
            {
                int selectedItemTypeId = selectedItem.ItemtypeId;
                // The integer id is interpolated into the SQL text.
                var filteredManufacturers = RetrieveValuesForCombo($"SELECT * FROM ItemTypeManufacturer WHERE ItemTypeId = {selectedItemTypeId}");
                var newManufacturersCollection = new ObservableCollection<UTG_Manufactures>();
                if (filteredManufacturers != null)
                {
                    foreach (System.Data.DataRow row in filteredManufacturers.Rows)
                    {
                        newManufacturersCollection.Add(new UTG_Manufactures
                        {
                            ManufactureId = Convert.ToInt32(row["ManufactureId"]),
                            ManufactureName = row["ManufactureName"].ToString(),
                            ItemtypeId = Convert.ToInt32(row["ItemtypeId"])
                        });
                    }
                }

                var filteredStandards = RetrieveValuesForCombo($"SELECT * FROM Standard WHERE ItemtypeID = {selectedItemTypeId}");
                var newStandardsCollection = new ObservableCollection<UTG_Standards>();
                if (filteredStandards != null)
                {
                    foreach (System.Data.DataRow row in filteredStandards.Rows)
                    {
                        newStandardsCollection.Add(new UTG_Standards
                        {
                            StandardID = Convert.ToInt32(row["StandardID"]),
                            Name = row["Name"].ToString(),
                            ItemtypeID = Convert.ToInt32(row["ItemtypeID"])
                        });
                    }
                }

                // Update ObservableCollections in place
                selectedItem.FilteredManufacturers.Clear();
                foreach (var manufacturer in newManufacturersCollection)
                    selectedItem.FilteredManufacturers.Add(manufacturer);

                // When RetrieveValuesForCombo returned null, nothing is added after the clear, so
                // an item type with no standards or no manufacturers leaves that list empty.
                selectedItem.FilteredStandards.Clear();
                foreach (var standard in newStandardsCollection)
                    selectedItem.FilteredStandards.Add(standard);
            }
        }

        /// <summary>
        /// Uploads NOT SYNCED pictures that belong, through UTGItemMasterId matching an
        /// inspection's SyncId, to a SubCategoryId 73 inspection. The server's reply maps picture
        /// SyncIds to server PictureIds, which are written back; then every picture that was sent
        /// is marked SYNCED, whatever the reply listed. Nothing is marked when the reply is an
        /// empty list, a non-success status only shows a message, and exceptions go to the console.
        /// </summary>
        public async Task SendUnsyncedImagesAsyncPipingVisual()
        {
            try
            {
                HttpClient client = new HttpClient();
                string apiUrl = Settings.Default.IP + "/api/UTGItemPictures/saveUTG_itemPictures";

                // UTG Query: Inner Join with UTGInspection Table
                string selectQuery = @"
SELECT pic.* 
FROM UTG_InspectionItem_Pictures pic
JOIN UTGInspections ins ON pic.UTGItemMasterId = ins.SyncId
WHERE pic.SyncStatus = 'NOT SYNCED' AND ins.SubcategoryId = 73";

                // Execute the query and return the filtered results
                DataTable unsyncedDataTable = ExecuteSelectQuery(selectQuery);

                // With nothing to send, no request is made.
                if (unsyncedDataTable.Rows.Count == 0) return;

                List<UTG_InspectionItems_Pictures> unsyncedInspections = new List<UTG_InspectionItems_Pictures>();

                // Map filtered data to the model
                foreach (DataRow row in unsyncedDataTable.Rows)
                {
                    // Convert.ToDateTime and Convert.ToInt32 throw on a NULL column, so one such
                    // row ends the whole upload in the catch below before any request is sent.
                    var inspection = new UTG_InspectionItems_Pictures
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
                        ImageBase64 = row["ImageBase64"].ToString(),
                        Comments = row["Comments"].ToString()
                    };
                    unsyncedInspections.Add(inspection);
                }

                // Prepare JSON payload
                var payload = new { Pictures = unsyncedInspections };
                // The body is {"Pictures":[...]}, with one entry for each picture read.
                string jsonPayload = JsonConvert.SerializeObject(payload);
                var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                // Sync to API
                var response = await client.PostAsync(apiUrl, content);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                    if (responseObject != null && responseObject.Count > 0)
                    {
                        for (int i = 0; i < responseObject.Count; i++)
                        {
                            var syncResponse = responseObject[i];
                            // Each reply entry is awaited in turn, so every returned PictureId is
                            // stored before the SYNCED updates below.
                            await UpdatePictureIdInDatabaseAsyncPipingVisual(syncResponse.SyncId, syncResponse.EntityId);
                        }
                        foreach (var inspection in unsyncedInspections)
                        {
                            string updateQuery = "UPDATE UTG_InspectionItem_Pictures SET SyncStatus = 'SYNCED' WHERE SyncId = @SyncId";
                            var updateParams = new List<SQLiteParameter>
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
                    MessageBox.Show($"Error{response.StatusCode} - {response.ReasonPhrase}");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Exception: {ex.Message}");
            }
        }


        /// <summary>
        /// Stores the server's PictureId on the local picture row whose SyncId matches. An error
        /// only shows a message and does not stop the caller's loop.
        /// </summary>
        private async Task UpdatePictureIdInDatabaseAsyncPipingVisual(int syncid, int entityId)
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
                MessageBox.Show($"Error updating ExPictureId in database: {ex.Message}");
            }
        }

        /// <summary>
        /// Opens its own connection and fills a new DataTable with the query's result; the
        /// connection is closed when the using block ends. Exceptions reach the caller.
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
        /// Posts the entire DisplayList as {"UTGInspections":[...]}, synced rows included, then
        /// applies the returned server ids. Rows are marked SYNCED and pictures uploaded only after
        /// a non-empty reply. A non-success status shows a message; exceptions go only to the
        /// console.
        /// </summary>
        public async Task SendUnsyncedDataAsync()
        {
            try
            {
                HttpClient client = new HttpClient();
                string apiUrl = Settings.Default.IP + "/api/UTGItemInspections/saveUTGItemInspections";

                var payload = new { UTGInspections = DisplayList };
                string jsonPayload = JsonConvert.SerializeObject(payload);

                StringContent content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

                HttpResponseMessage response = await client.PostAsync(apiUrl, content);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    List<SyncResponse> responseObject =
                        JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                    if (responseObject != null && responseObject.Count > 0)
                    {
                        // Update local database for successfully synced records
                        foreach (var syncResponse in responseObject)
                        {
                            UpdateExItemIdInDatabasePipingVisual(syncResponse.SyncId, syncResponse.EntityId);
                        }
                        // Update sync status for all records that were sent,
                        // even if the API only returned success for some
                        foreach (var inspection in DisplayList)
                        {
                            string updateQuery = "UPDATE UTGInspections SET SyncStatus = 'SYNCED' WHERE SyncId = @SyncId";
                            var updateParams = new List<SQLiteParameter>
                            {
                                new SQLiteParameter("@SyncId", inspection.SyncId)
                            };
                            DataAccess.ExecuteSQLParameterized(updateQuery, updateParams);
                        }

                        await Task.Delay(300);

                        // Sync images after item data is synced
                        await SendUnsyncedImagesAsyncPipingVisual();
                        syncLablColorChanged();
                    }
                }
                else
                {
                    MyMessage.Show("Error", $"{response.StatusCode} - {response.ReasonPhrase}", "Error", 1);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Exception: {ex.Message}");
            }
        }

        /// <summary>
        /// After the server numbers an inspection, its row gets UTGInspectionId = entityId, and
        /// every picture whose UTGItemMasterId holds the same SyncId gets that id too. From then
        /// on, save, delete and upload treat the row as known to the server, because they compare
        /// UTGInspectionId with 0.
        /// </summary>
        public async Task UpdateExItemIdInDatabasePipingVisual(int syncid, int entityId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    string updateQuery = "UPDATE UTGInspections SET UTGInspectionId = @entityId WHERE SyncId = @syncid";

                    using (var command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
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
                MessageBox.Show($"Error updating ExItemInspectionId in database: {ex.Message}");
            }
        }

        /// <summary>
        /// Builds a new PipeVisualInspection, whose constructor reloads everything from the
        /// database and replaces the static DisplayList, and puts it in the hosting MainMenu's
        /// content area. Every branch places the same new instance, and nothing is shown when this
        /// control is not inside a MainMenu window. Exceptions, including any from that
        /// constructor, show a message.
        /// </summary>
        public async Task InventoryItemInspections()
        {
            try
            {
                PipeVisualInspection itemInventory = new PipeVisualInspection();

                string user_query = "Select * from UTGInspections Where SubCategoryId = 73";

                if (DataAccess.DataChecker(user_query) == 1)
                {
                    DataTable dt = DataAccess.GetDataTable(user_query);
                    if (dt.Rows.Count > 0)
                    {
                        MainMenu mainMenu = Window.GetWindow(this) as MainMenu;
                        if (mainMenu != null)
                        {
                            mainMenu.contentControl.Content = itemInventory;
                        }
                    }
                    else
                    {
                        MainMenu mainMenu = Window.GetWindow(this) as MainMenu;
                        if (mainMenu != null)
                        {
                            mainMenu.contentControl.Content = itemInventory;
                        }
                    }
                }
                else
                {
                    MainMenu mainMenu = Window.GetWindow(this) as MainMenu;
                    if (mainMenu != null)
                    {
                        mainMenu.contentControl.Content = itemInventory;
                    }
                }
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception", ex.Message, "Error", 1);
            }
        }

        /// <summary>
        /// Declared async void, so btnSave_Click continues without waiting for it, and the empty
        /// catch swallows any exception raised in it.
        /// </summary>
        private async void RefreshInventoryData()
        {
            try
            {
                await InventoryItemInspections();  // Reload Inventory Data
                syncLablColorChanged();
                lblSync.Content = "Synced Items : "
               + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId = 73 AND SyncStatus='SYNCED'").ToString()
               + " of "
               + SyncedCount("Select Count(SyncStatus) as COUNT from UTGInspections Where SubCategoryId = 73").ToString();
            }
            catch (Exception)
            {
            }
        
}



/// <summary>
/// Server first, local second: if the server delete fails,
/// DeleteSoftDeletedPicturesFromServerPipingVisual throws and the catch here logs it. The local
/// rows then stay flagged, so a later sync tries them again.
/// </summary>
public async Task SyncSoftDeletedPicturesAsyncPipingVisual()
    {
        try
        {
            // Get soft-deleted pictures that need to be synced
            List<UTG_InspectionItems_Pictures> softDeletedPictures = await GetSoftDeletedPicturesFromDatabasePipingVisual();

            if (softDeletedPictures.Any())
            {
                // Delete from server
                await DeleteSoftDeletedPicturesFromServerPipingVisual(softDeletedPictures);

                // Remove from local database
                await RemoveSoftDeletedPicturesFromLocalDBPipingVisual(softDeletedPictures);
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error syncing soft-deleted pictures: {ex.Message}");
        }
    }

    /// <summary>
    /// Reads every picture flagged IsDeleted and NOT SYNCED from any subcategory, since there is no
    /// join to UTGInspections. NULL ids become 0 and NULL dates become DateTime.MinValue. On an
    /// error it logs and returns the pictures read so far, possibly none.
    /// </summary>
    private async Task<List<UTG_InspectionItems_Pictures>> GetSoftDeletedPicturesFromDatabasePipingVisual()
    {
        var softDeletedPictures = new List<UTG_InspectionItems_Pictures>();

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
                        var picture = new UTG_InspectionItems_Pictures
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
    /// Only pictures with a PictureId above 0 have been numbered by the server, so only those are
    /// sent; the rest are still removed locally by the caller. A false result becomes an exception,
    /// so the caller skips the local removal.
    /// </summary>
    private async Task DeleteSoftDeletedPicturesFromServerPipingVisual(List<UTG_InspectionItems_Pictures> softDeletedPictures)
    {
        try
        {
            var picturesToDeleteFromServer = softDeletedPictures.Where(picture => picture.PictureId > 0).ToList();

            if (picturesToDeleteFromServer.Any())
            {
                bool success = await DeletePictureFromServerPipingVisual(picturesToDeleteFromServer);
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
    /// Returns true on a success status and false on any other; transport errors are rethrown
    /// wrapped.
    /// </summary>
    private async Task<bool> DeletePictureFromServerPipingVisual(List<UTG_InspectionItems_Pictures> pictures)
    {
        try
        {
            using (HttpClient httpClient = new HttpClient())
            {
                string apiUrl = Settings.Default.IP + "/api/UTGItemPictures/deleteUTGItemImage";

                // All the pictures go in one request under "Pictures", each with its fields and
                // IsDeleted 1.
                var requestPayload = new
                {
                    Pictures = pictures.Select(picture => new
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
                StringContent content = new StringContent(jsonData, Encoding.UTF8, "application/json");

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
            throw new Exception("Error deleting pictures from server: " + ex.Message);
        }
    }

    /// <summary>
    /// Deletes each picture that matches its PictureId or its SyncId, but only while the picture is
    /// still flagged IsDeleted 1; a row no longer flagged is left in place. There is no
    /// transaction, so an error leaves earlier pictures deleted and is logged and rethrown.
    /// </summary>
    private async Task RemoveSoftDeletedPicturesFromLocalDBPipingVisual(List<UTG_InspectionItems_Pictures> softDeletedPictures)
    {
        try
        {
            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                foreach (var picture in softDeletedPictures)
                {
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
    /// The full upload for this subcategory, in this order: send picture deletions, collect
    /// soft-deleted inspections and delete them on the server, save the rest of DisplayList, write
    /// back the returned ids and mark the sent rows SYNCED, upload pictures, and finally remove the
    /// soft-deleted inspections locally. A failed server delete throws into the catch here, so
    /// nothing after it runs and the flagged rows stay queued.
    /// </summary>
    public async Task SendJsonDataAsyncPipingVisual()
    {
        try
        {
            HttpClient client = new HttpClient();

            // First, sync soft-deleted pictures
            await SyncSoftDeletedPicturesAsyncPipingVisual();

            // Get soft-deleted items that need to be processed
            var softDeletedItems = await GetSoftDeletedItemsFromDatabasePipingVisual();

            // Delete soft-deleted records from server
            if (softDeletedItems.Any())
            {
                await DeleteSoftDeletedRecordsFromServerPipingVisual(softDeletedItems);
            }

            string apiUrl = Settings.Default.IP + "/api/UTGItemInspections/saveUTGItemInspections";

            // Filter out soft-deleted items from the display list for the regular save operation
            var activeItems = DisplayList.Where(item => !IsItemSoftDeletedPipingVisual(item)).ToList();

            var payload = new { UTGInspections = activeItems };
            string jsonPayload = JsonConvert.SerializeObject(payload);

            StringContent content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

            HttpResponseMessage response = await client.PostAsync(apiUrl, content);
            if (response.IsSuccessStatusCode)
            {
                string responseContent = await response.Content.ReadAsStringAsync();
                List<SyncResponse> responseObject =
                    JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                // Rows are marked SYNCED only when the reply lists at least one id; an empty list
                // leaves them NOT SYNCED.
                if (responseObject != null && responseObject.Count > 0)
                {
                    // Update local database for successfully synced records
                    for (int i = 0; i < responseObject.Count; i++)
                    {
                        var syncResponse = responseObject[i];
                        await UpdateExItemIdInDatabasePipingVisual(syncResponse.SyncId, syncResponse.EntityId);
                    }

                    // Update sync status for all records that were sent
                    foreach (var inspection in activeItems)
                    {
                        string updateQuery = "UPDATE UTGInspections SET SyncStatus = 'SYNCED' WHERE SyncId = @SyncId";
                        var updateParams = new List<SQLiteParameter>
                    {
                        new SQLiteParameter("@SyncId", inspection.SyncId)
                    };
                        DataAccess.ExecuteSQLParameterized(updateQuery, updateParams);
                    }
                }

                // Send unsynced images
                await SendUnsyncedImagesAsyncPipingVisual();

                // Remove soft-deleted items from local database after successful sync
                if (softDeletedItems.Any())
                {
                    // Local removal of soft-deleted rows happens only after a success status on
                    // the save request.
                    await RemoveSoftDeletedRecordsFromLocalDBPipingVisual(softDeletedItems);
                }

                syncLablColorChanged();
            }
            else
            {
                MyMessage.Show("Error", $"{response.StatusCode} - {response.ReasonPhrase}", "Error", 1);
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Exception: {ex.Message}");
        }
    }

    /// <summary>
    /// True only when the stored IsDeleted value is 1; a missing row, a NULL value or a failed
    /// query counts as not deleted.
    /// </summary>
    private bool IsItemSoftDeletedPipingVisual(Pipe_Visual_Inspections item)
    {
        // Check if item has IsDeleted flag in database
        return GetIsDeletedStatusFromDatabasePipingVisual(item.SyncId) == 1;
    }

    /// <summary>
    /// Returns the IsDeleted value of the SubCategoryId 73 row with this SyncId. Returns 0 when
    /// there is no such row, when the value is NULL, or when the query fails.
    /// </summary>
    private int GetIsDeletedStatusFromDatabasePipingVisual(string syncId)
    {
        try
        {
            string query = "SELECT IsDeleted FROM UTGInspections WHERE SyncId = @SyncId AND SubCategoryId = 73";
            var parameters = new List<SQLiteParameter>
        {
            new SQLiteParameter("@SyncId", syncId)
        };

            DataTable resultTable = DataAccess.GetDataTableParameterized(query, parameters);
            if (resultTable.Rows.Count > 0)
            {
                var isDeleted = resultTable.Rows[0]["IsDeleted"];
                return isDeleted != DBNull.Value && isDeleted != null ? Convert.ToInt32(isDeleted) : 0;
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error getting IsDeleted status: {ex.Message}");
        }
        return 0;
    }

    /// <summary>
    /// Maps every IsDeleted, NOT SYNCED inspection of SubCategoryId 73, together with the whole
    /// pictures table, through the same mapper the grid uses. It is marked async but has no await,
    /// so it completes synchronously; on an error it logs and returns an empty list.
    /// </summary>
    private async Task<List<Pipe_Visual_Inspections>> GetSoftDeletedItemsFromDatabasePipingVisual()
    {
        var softDeletedItems = new List<Pipe_Visual_Inspections>();
        try
        {
            // Query to get soft-deleted items
            string query = "SELECT * FROM UTGInspections WHERE IsDeleted = 1 AND SyncStatus = 'NOT SYNCED' AND SubCategoryId = 73";
            DataTable dataTable = DataAccess.GetDataTable(query);
            DataTable PicturesdataTable = DataAccess.GetDataTable("SELECT * FROM UTG_InspectionItem_Pictures");

            // Map DataTable to root object
            var root = PipeVisual_Inspection_Response.MapDataTableToRoot(dataTable, null, PicturesdataTable);
            softDeletedItems = root.UTG_Item_InspectionsList.ToList();
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error getting soft-deleted items: {ex.Message}");
        }
        return softDeletedItems;
    }

    /// <summary>
    /// Sends one request for each item the server knows, and each DeleteRecordFromServerPV call
    /// also refreshes from the server and shows a success message, so three items give three
    /// requests and three messages. The first refusal throws, which stops the remaining items and,
    /// through the caller, the whole upload.
    /// </summary>
    private async Task DeleteSoftDeletedRecordsFromServerPipingVisual(List<Pipe_Visual_Inspections> softDeletedItems)
    {
        try
        {
            // Get IDs of items that have been synced online (have UTGInspectionId > 0)
            var itemsToDeleteFromServer = softDeletedItems.Where(item => item.UTGInspectionId > 0).ToList();

            if (itemsToDeleteFromServer.Any())
            {
                foreach (var item in itemsToDeleteFromServer)
                {
                    var ids = new List<int> { item.UTGInspectionId };
                    if (!await DeleteRecordFromServerPV(ids))
                        throw new Exception($"Error deleting records from server: the server refused to delete inspection {item.UTGInspectionId}");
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
    /// Hard-deletes the rows that the server delete step has just handled, matched by SyncId and
    /// still flagged IsDeleted, so rows unflagged in the meantime are kept. An item without a
    /// server id is removed here too, without any server call.
    /// </summary>
    private async Task RemoveSoftDeletedRecordsFromLocalDBPipingVisual(List<Pipe_Visual_Inspections> softDeletedItems)
    {
        try
        {
            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                // Hard delete soft-deleted records from local database after successful server sync
                foreach (var item in softDeletedItems)
                {
                    string deleteQuery = "DELETE FROM UTGInspections WHERE SyncId = @SyncId AND IsDeleted = 1 AND SubCategoryId = 73";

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
}
}
