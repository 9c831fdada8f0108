/*
 * Runs a WPF screen that lists pipe item inspections kept in a local SQLite table
 * (Pipe_Item_Inspections). From it the user can add, copy, paste, edit, delete and import rows
 * from Excel, and sync them with a web API. Rows are read by FetchDataFromSQLiteForGrid into the
 * static DisplayList, which is bound to MyDataGrid and re-read after adding, pasting, copying,
 * deleting, importing and syncing. Each local row carries a SyncId, a SyncStatus text and an
 * IsDeleted flag; PipeItemInspectionId is 0 until the server has the row, and the delete and sync
 * paths branch on that value. After a successful post, GetPipeItemsInspectionApi empties the local
 * table and refills it from the server, so server copies replace local ones. The sync label reads
 * "Synced Items : x of y" and turns red while any row is 'NOT SYNCED' or marked deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using OfficeOpenXml;
using System.Data;
using VelteVel.APIResponses;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using VelteVel.Classes;
using VelteVel.Properties;
using VelteVel.Forms;
using System.ComponentModel;
using static VelteVel.APIResponses.WellResponse;
using Newtonsoft.Json;
using System.Net.Http;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using System.IO;
using System.Data.SQLite;
using System.Windows.Threading;
using System.Security.Policy;
using System.Security.AccessControl;
using Microsoft.VisualBasic;


namespace VelteVel.UserControls
{
    /// <summary>
    /// Interaction logic for PipeItemInspection.xaml
    /// </summary>
    public partial class PipeItemInspection : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The row most recently picked by a click, double-click, copy, edit or Converter dialog.
        /// PasteSelectedRow clones it, the Converter branches write measurement values into it, and
        /// UpdateProperty sets its properties by name. It is a reference to the grid's own item, so
        /// writes to it change the object held in DisplayList.
        /// </summary>
        public APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList selectedRow;
        /// <summary>
        /// Rows of the local Well table. RetrieveValuesForCombo sets this to null when the table is
        /// empty, and the Excel import and CreateNewWellRecord replace it after new wells may have
        /// been added.
        /// </summary>
        public DataTable Well { get; set; }
        /// <summary>
        /// Rows of the local PipeDetails table, or null when that table is empty or the query
        /// fails.
        /// </summary>
        public DataTable PipeDetails { get; set; }

        /// <summary>
        /// Rows of the local Inspector table, or null when empty. btnAddNew_Click searches it by
        /// row position, so its row order must match the order of the inspector combo in the edit
        /// dialog.
        /// </summary>
        public DataTable Inspectors { get; set; }
        /// <summary>
        /// Filled once in the constructor by the same query as DisplayList, but as a separate
        /// collection object, so later reloads of DisplayList do not change it.
        /// </summary>
        public ObservableCollection<APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList> InspectionList { get; set; }

        /// <summary>
        /// Trimmed search text from the previous TextChanged event; only its length is compared, to
        /// tell whether the text got shorter.
        /// </summary>
        private string _previousSearchText = "";

        /// <summary>
        /// Static, so every instance of this control shares one list. It is the grid's source, the
        /// payload of SavePipeItemsInspectionApi and SendJsonDataAsync, and the base for new
        /// SyncIds. Each reload assigns a new collection, so code that keeps an old reference does
        /// not see later changes.
        /// </summary>
        public static ObservableCollection<APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList> DisplayList { get; set; }
        /// <summary>
        /// Count of rows inserted by the latest server refresh; reset to 0 at its start and shown
        /// in the completion message.
        /// </summary>
        private int Number = 0;
        /// <summary>
        /// Filled from the Login table by btnAddNew_Click just before GetInspectorNameFromId reads
        /// it, so that call depends on this order.
        /// </summary>
        public int InspectorId { get; set; }
        public string InspectorName { get; set; }


        /// <summary>
        /// Recomputed on every key press in the grid from the current modifier state, so it never
        /// stays set after Ctrl is released.
        /// </summary>
        public bool isCtrlPressed = false;
        /// <summary>
        /// Loads all lookup tables and the grid before setting DataContext to this control, so
        /// bindings see filled properties on their first evaluation. Any exception from
        /// FetchDataFromSQLiteForGrid propagates out of the constructor, because that method has no
        /// catch.
        /// </summary>
        public PipeItemInspection()
        {
            InitializeComponent();

            // InspectionList and DisplayList come from two separate calls, so they are two
            // distinct collections holding separate row objects.
            InspectionList = FetchDataFromSQLiteForGrid();
            Well = RetrieveValuesForCombo("select DISTINCT * from Well");
            PipeDetails = RetrieveValuesForCombo("Select DISTINCT * from PipeDetails");
            Inspectors = RetrieveValuesForCombo("Select DISTINCT * from Inspector");
            DisplayList = FetchDataFromSQLiteForGrid();
            // The grid binds to the list object itself; each later reload must assign ItemsSource
            // again, because the property holds a fresh collection.
            MyDataGrid.ItemsSource = DisplayList;
            this.DataContext = this;
            // Example: with 5 rows having a SyncStatus, 3 of them 'SYNCED', the label reads
            // "Synced Items : 3 of 5". Count(SyncStatus) skips rows whose status is NULL, and the
            // second count includes rows marked deleted.
            lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from Pipe_Item_Inspections Where SyncStatus='SYNCED'").ToString() + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from Pipe_Item_Inspections").ToString();
            syncLablColorChanged();

            LblUser.Content = Classes.LoginModel.Username;
            // The rig, job and client IDs are pasted into the SQL text. ValueRetrieve returns null
            // when no row matches, which leaves the label content empty.
            LblRig.Content = ValueRetrieve("Select RigName as Value from Rigs where RigID=" + Classes.Validations.ComboRigID.ToString());
            LblJob.Content = ValueRetrieve("Select JobNumber as Value from JobInfo where JobNo=" + Classes.Validations.ComboJobID.ToString());
            LblClient.Content = ValueRetrieve("Select ClientName as Value from Clients where ClientID=" + Classes.Validations.ClientID.ToString());
            // Shows every inspector name in the local table, comma separated, not only the
            // logged-in one.
            lblInspector1.Content = GetAllInspectors();
        }
        /// <summary>
        /// Colours the sync label red when CheckForNotSyncedRecords finds any unsynced or
        /// deleted-marked row, and green otherwise; it also turns green when that check fails,
        /// because the check returns false on error.
        /// </summary>
        public void syncLablColorChanged()
        {
            bool checker = CheckForNotSyncedRecords();

            if (checker)
            {
                lblSync.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
            }
            else
            {
                lblSync.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Green);
            }
        }

        /// <summary>
        /// Runs a query that must alias its count as COUNT and returns that number. It returns 0
        /// when no row comes back, and also 0 after showing an error message when the query throws.
        /// </summary>
        public int SyncedCount(string query)
        {
            int Count = 0;
            try
            {
                DataTable dataTable = DataAccess.GetDataTable(query);

                if (dataTable.Rows.Count > 0)
                {
                    Count = Convert.ToInt32(dataTable.Rows[0]["COUNT"]);
                    return Count;
                }
                return Count;
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception Error", ex.Message, "Error");
                return Count;
            }
        }

        /// <summary>
        /// Returns all InspectorName values joined by ", ", for example "Lee, Ortiz". An empty
        /// table gives an empty string, and an error gives an empty string after a message box.
        /// </summary>
        public string GetAllInspectors()
        {
            try
            {
                string query = "SELECT InspectorName FROM Inspector"; // Adjust the query as per your database schema

                DataTable dataTable = DataAccess.GetDataTable(query);
                List<string> inspectorNames = new List<string>();

                foreach (DataRow row in dataTable.Rows)
                {
                    string inspectorName = row["InspectorName"].ToString();
                    inspectorNames.Add(inspectorName);
                }

                string allInspectors = string.Join(", ", inspectorNames);
                return allInspectors;
            }
            catch (Exception ex)
            {

                MyMessage.Show("Exception Error", ex.Message, "Error");
                // You can handle or log the exception here as per your application's requirements.
                return string.Empty;
            }
        }
        /// <summary>
        /// Returns the first row's column aliased as Value, as text. It returns null when there are
        /// no rows, and also null after showing a message when the query throws, so callers must
        /// tolerate null.
        /// </summary>
        public string ValueRetrieve(string query)
        {

            string value = null;

            try
            {
                DataTable dataTable = DataAccess.GetDataTable(query);

                if (dataTable.Rows.Count > 0)
                {
                    value = dataTable.Rows[0]["Value"].ToString();
                    return value;
                }
                return value;
            }
            catch (Exception ex)
            {

                MyMessage.Show("Exception Error", ex.Message, "Error");
                // You can handle or log the exception here as per your application's requirements.
                return value;
            }
        }
        /// <summary>
        /// Downloads the server's inspections for the current rig and job and shows them in the
        /// grid without writing them to SQLite, so the grid can differ from the local table until
        /// the next reload. The sync label is still counted from the local table. Every path
        /// returns null, and network exceptions are not caught here.
        /// </summary>
        private async Task<ObservableCollection<APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList>> FetchPipeItemsFromServerAsync()
        {

            // The base address comes from the IP setting, and the rig and job come from the static
            // selections in Validations.
            string apiUrl = Properties.Settings.Default.IP + "/api/PipeItemInspections/getPipeItemInspectionsForMobile?rigId=" + Classes.Validations.ComboRigID.ToString() + "&jobNo=" + Classes.Validations.ComboJobID.ToString();

            using (HttpClient httpClient = new HttpClient())
            {

                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);


                if (response.IsSuccessStatusCode)
                {


                    string responseContent = await response.Content.ReadAsStringAsync();






                    var InspectionData = JsonConvert.DeserializeObject<APIResponses.PipeItemInspectionResponse.Root>(responseContent);

                    // A missing body or a missing list is reported as a deserialisation failure
                    // and leaves the grid unchanged.
                    if (InspectionData != null && InspectionData.Pipe_Item_InspectionscsList != null)
                    {

                        // Binds the server list directly, replacing DisplayList as the grid
                        // source; DisplayList itself still holds the local rows.
                        MyDataGrid.ItemsSource = InspectionData.Pipe_Item_InspectionscsList;
                        lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from Pipe_Item_Inspections Where SyncStatus='SYNCED'").ToString() + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from Pipe_Item_Inspections").ToString();
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error");

                    }
                }
                else
                {
                    // A non-success status shows the status code and reason phrase and changes
                    // nothing else.
                    MyMessage.Show("Error", response.StatusCode.ToString() + " - " +
                        response.ReasonPhrase, "Error");

                }
            }

            return null;

        }
        /// <summary>
        /// Declared async void, so the caller cannot await it, and an exception thrown by the HTTP
        /// call is raised on the UI dispatcher instead of reaching the caller. The label colour is
        /// set from local data before the server list arrives.
        /// </summary>
        public async void GetAll()
        {
            syncLablColorChanged();
            await FetchPipeItemsFromServerAsync();
        }
        /*******************************************************/
        private int GetInspectorIdFromLocalDatabase()
        {

            // Returns 0 when the Login table has no row, or after showing a message if the query
            // fails; only the first row is read.
            int inspectorId = 0; // Default value

            try
            {

                string query = "SELECT InspectorId FROM Login";
                DataTable dataTable = DataAccess.GetDataTable(query);

                if (dataTable.Rows.Count > 0)
                {
                    // Assuming 'InspectorId' is the column name in your Login table
                    inspectorId = Convert.ToInt32(dataTable.Rows[0]["InspectorId"]);
                }
            }
            catch (Exception ex)
            {
                // Handle the exception as needed. Log it or display an error message.
                MyMessage.Show("Exception Error", ex.Message, "Error");
            }

            return inspectorId;
        }
        private string GetUserRoleFromLocalDatabase()
        {

            // Stays empty when Login has no row or the query fails, so the role test in
            // btnAddNew_Click then does not match "Inspector".
            string UserRole = "";

            try
            {
                // Assuming you have a method to retrieve the value from your local database
                string query = "SELECT Role FROM Login";
                DataTable dataTable = DataAccess.GetDataTable(query);

                if (dataTable.Rows.Count > 0)
                {
                    UserRole = dataTable.Rows[0]["Role"].ToString();
                }
            }
            catch (Exception ex)
            {
                // Handle the exception as needed. Log it or display an error message.
                MyMessage.Show("Exception Error", ex.Message, "Error");
            }

            return UserRole;
        }
        /// <summary>
        /// Looks up the name for the current InspectorId property, so InspectorId must be set
        /// first. It returns null when no inspector has that ID or the query fails.
        /// </summary>
        public string GetInspectorNameFromId()
        {

            string InspectorName = null;

            try
            {

                // InspectorId is an int, so only digits go into the SQL text.
                string query = "SELECT InspectorName FROM Inspector WHERE InspectorId =" + InspectorId.ToString();

                DataTable dataTable = DataAccess.GetDataTable(query);
                if (dataTable.Rows.Count > 0)
                {
                    InspectorName = dataTable.Rows[0]["InspectorName"].ToString();
                }
            }
            catch (Exception ex)
            {

                MyMessage.Show("Exception Error", ex.Message, "Error");
            }

            return InspectorName;
        }
        /*******************************************************/
        public DataTable RetrieveValuesForCombo(string query)
        {

            // Returns the table only when it has rows. It returns null both for an empty result
            // and for any exception, and shows no message, so every caller must check for null.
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
        /// Reads every row not marked deleted (IsDeleted 0 or NULL) and maps it through
        /// MapDataTableToRoot. Rows marked deleted stay in SQLite but never appear in DisplayList.
        /// There is no catch here, so a query error propagates to the caller.
        /// </summary>
        public ObservableCollection<APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList> FetchDataFromSQLiteForGrid()
        {

            
                DataTable pipeItemInspectionsTable = DataAccess.GetDataTable("SELECT * FROM Pipe_Item_Inspections WHERE IsDeleted = 0 OR IsDeleted IS NULL");
            var PipeItemInspectionData = APIResponses.PipeItemInspectionResponse.MapDataTableToRoot(pipeItemInspectionsTable);
            var InspectionList = PipeItemInspectionData.Pipe_Item_InspectionscsList;
            return InspectionList;
        }

        // Define the CopySelectedRow method
        private void CopySelectedRow()
        {
            // Only stores a reference to the selected grid item in selectedRow; nothing is placed
            // on the system clipboard. Edits made to that row before pasting therefore show up in
            // the pasted copy.
            try
            {

                selectedRow = MyDataGrid.SelectedItem as APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList;




            }
            catch (Exception ex)
            {

            }
        }
        // Define the PasteSelectedRow method
        private void PasteSelectedRow()
        {
            // Makes a new local row from selectedRow and saves it as unsynced. Any exception,
            // including one from the SyncId calculation, is swallowed by the empty catch, so the
            // paste then does nothing.
            try
            {

                if (selectedRow != null)
                {


                    // Create a new instance of the selected row
                    long newId = DisplayList.Max(item => long.Parse(item.SyncId)) + 1;
                    // Example: SyncIds "4", "9" and "12" give "13". An empty DisplayList makes Max
                    // throw, and a non-numeric SyncId makes long.Parse throw.
                    string newIdString = newId.ToString();

                    // Set the new SyncId and clear the SerialNumber
                    string json = JsonConvert.SerializeObject(selectedRow);


                    // The JSON round trip gives an independent copy, so resetting fields below
                    // does not change the copied row.
                    var ob = JsonConvert.DeserializeObject<APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList>(json);
                    ob.SyncId = newIdString;
                    // 0 marks the row as never sent to the server; the delete handler uses this to
                    // choose a hard delete instead of a server delete.
                    ob.PipeItemInspectionId = 0;
                    ob.SerialNumber = string.Empty;
                    // The pasted row is stored as a new 'NOT SYNCED' row, and the grid is
                    // reloaded from the database.
                    System.Windows.Clipboard.Clear();

                    // InsertIntoDatabase replaces the copied JobNo, category IDs, timestamps, user
                    // and status with its own values, so the pasted row is stored as 'NOT SYNCED'.
                    InsertIntoDatabase(ob);
                    DisplayList = FetchDataFromSQLiteForGrid();
                    MyDataGrid.ItemsSource = DisplayList;

                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Walks up the visual tree from current and returns the nearest ancestor of type T.
        /// current itself is never returned, and the result is null when the root is reached
        /// without a match.
        /// </summary>
        public static T FindParent<T>(DependencyObject current) where T : DependencyObject
        {
            var parent = VisualTreeHelper.GetParent(current);

            if (parent == null)
                return null;

            var found = parent as T;
            return found ?? FindParent<T>(parent);
        }
        /// <summary>
        /// Sets a property on selectedRow by name through reflection. An unknown name is ignored. A
        /// null selectedRow, or a property whose type cannot take a string, throws into the empty
        /// catch, so the call then has no effect.
        /// </summary>
        public void UpdateProperty(string PropertyName, string PropertyValue)
        {
            try
            {
                Type type = selectedRow.GetType();
                System.Reflection.PropertyInfo property = type.GetProperty(PropertyName);
                if (property != null)
                {
                    property.SetValue(selectedRow, PropertyValue);
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Depth-first search in child order: each child is tested before its own descendants, and
        /// the first match found is returned, or null if none.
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

                T childOfChild = FindVisualChild<T>(child);
                if (childOfChild != null)
                {
                    return childOfChild;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the cell at columnIndex in the given row only when that cell contains a TextBox
        /// somewhere below it; otherwise it returns null. A null row, a missing presenter or an
        /// index with no container also give null, which covers the -1 that IndexOf returns when
        /// there is no current column.
        /// </summary>
        private DataGridCell GetCell(DataGridRow row, int columnIndex)
        {
            if (row != null)
            {
                DataGridCellsPresenter presenter = FindVisualChild<DataGridCellsPresenter>(row);

                if (presenter != null)
                {
                    DataGridCell cell = presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridCell;

                    if (cell != null)
                    {
                        // Check if the cell contains a TextBox
                        TextBox textBox = FindVisualChild<TextBox>(cell);

                        if (textBox != null)
                        {
                            // The cell contains a TextBox, return the DataGridCell itself
                            return cell;
                        }
                    }
                }
            }

            return null;
        }
        /*******************************************************/

        private async Task GetPipeItemsInspectionApi()
        {
            // Clears the local table once the server has answered. Every row is then rebuilt from
            // the server response and stored as SYNCED. If the request fails the table is kept;
            // if it returns no list, the table stays empty. This runs only after SendJsonDataAsync
            // has posted the local rows successfully.

            string apiUrl = Properties.Settings.Default.IP + "/api/PipeItemInspections/getPipeItemInspectionsForMobile?rigId=" + Classes.Validations.ComboRigID.ToString() + "&jobNo=" + Classes.Validations.ComboJobID.ToString();

            // Reset before the request, so a failed request leaves the counter at 0.
            Number = 0;
            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);

                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();



                    var InspectionData = JsonConvert.DeserializeObject<APIResponses.PipeItemInspectionResponse.Root>(responseContent);
                    ClearDataBase.DeleteTable("Pipe_Item_Inspections");

                    if (InspectionData != null && InspectionData.Pipe_Item_InspectionscsList != null)
                    {
                        foreach (APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList Inspection in InspectionData.Pipe_Item_InspectionscsList)
                        {

                            // Counts rows as they are inserted; the total is shown in the
                            // completion message.
                            Number += 1;

                            string query = @"
                            INSERT INTO Pipe_Item_Inspections (
                                PipeItemInspectionId, SerialNumber, LenghtInFeet, IDCoatingConditior, ODCond_STNS,
                                RemWallthick, FinalClass, ShoulWidth_CBORETHICK, Dept, Diameter, BoxToolJointTongSpace,
                                BoxToolJointBevelDia, BoxToolJointConnLeng, BoxOD, Comments, BoxToolJointHBCond, HeatCheck,
                                BoxCond, BoxToolJointMPIUTSlipAndUpset, ID, PinToolJointTongSpace, PinToolJointBevelDia,
                                PinToolJointConnLength, PinNoseDia, PinCylDia, Lead, Necklength, PinToolJointHBCond,
                                PinCond, PinToolJointMPIUTSlipAndUpset, JobNo, InspectorId, ItemtypeId, StandardId,
                                PipeDetailId, SubcategoryId, WellId, ServiceCategoriesId, LenghtInFeetText, RemWallthickText,
                                ShoulWidth_CBORETHICKText, DeptText, DiameterText, BoxToolJointTongSpaceText,
                                BoxToolJointBevelDiaText, BoxToolJointConnLengText, BoxODText, IDText, PinToolJointTongSpaceText,
                                PinToolJointBevelDiaText, PinToolJointConnLengthText, PinNoseDiaText, PinCylDiaText, LeadText,
                                NecklengthText, SyncId, CreatedOn, ModifiedOn, CreatedBy, ModifiedBy, SyncStatus
                            ) VALUES (
                                @PipeItemInspectionId, @SerialNumber, @LenghtInFeet, @IDCoatingConditior, @ODCond_STNS,
                                @RemWallthick, @FinalClass, @ShoulWidth_CBORETHICK, @Dept, @Diameter, @BoxToolJointTongSpace,
                                @BoxToolJointBevelDia, @BoxToolJointConnLeng, @BoxOD, @Comments, @BoxToolJointHBCond, @HeatCheck,
                                @BoxCond, @BoxToolJointMPIUTSlipAndUpset, @ID, @PinToolJointTongSpace, @PinToolJointBevelDia,
                                @PinToolJointConnLength, @PinNoseDia, @PinCylDia, @Lead, @Necklength, @PinToolJointHBCond,
                                @PinCond, @PinToolJointMPIUTSlipAndUpset, @JobNo, @InspectorId, @ItemtypeId, @StandardId,
                                @PipeDetailId, @SubcategoryId, @WellId, @ServiceCategoriesId, @LenghtInFeetText, @RemWallthickText,
                                @ShoulWidth_CBORETHICKText, @DeptText, @DiameterText, @BoxToolJointTongSpaceText,
                                @BoxToolJointBevelDiaText, @BoxToolJointConnLengText, @BoxODText, @IDText, @PinToolJointTongSpaceText,
                                @PinToolJointBevelDiaText, @PinToolJointConnLengthText, @PinNoseDiaText, @PinCylDiaText, @LeadText,
                                @NecklengthText, @SyncId, @CreatedOn, @ModifiedOn, @CreatedBy, @ModifiedBy, @SyncStatus
                            )";
                            // Every value is bound as a parameter from the server's object, so
                            // text fields are stored exactly as the server sent them.
                            List<SQLiteParameter> paramlist = new List<SQLiteParameter>();


                            // Bind the parameters
                            paramlist.Add(new SQLiteParameter("@PipeItemInspectionId", Inspection.PipeItemInspectionId));
                            paramlist.Add(new SQLiteParameter("@SerialNumber", Inspection.SerialNumber));
                            paramlist.Add(new SQLiteParameter("@LenghtInFeet", Inspection.LenghtInFeet));
                            paramlist.Add(new SQLiteParameter("@IDCoatingConditior", Inspection.IDCoatingConditior));
                            paramlist.Add(new SQLiteParameter("@ODCond_STNS", Inspection.ODCond_STNS));
                            paramlist.Add(new SQLiteParameter("@RemWallthick", Inspection.RemWallthick));
                            paramlist.Add(new SQLiteParameter("@FinalClass", Inspection.FinalClass));
                            paramlist.Add(new SQLiteParameter("@ShoulWidth_CBORETHICK", Inspection.ShoulWidth_CBORETHICK));
                            paramlist.Add(new SQLiteParameter("@Dept", Inspection.Dept));
                            paramlist.Add(new SQLiteParameter("@Diameter", Inspection.Diameter));
                            paramlist.Add(new SQLiteParameter("@BoxToolJointTongSpace", Inspection.BoxToolJointTongSpace));
                            paramlist.Add(new SQLiteParameter("@BoxToolJointBevelDia", Inspection.BoxToolJointBevelDia));
                            paramlist.Add(new SQLiteParameter("@BoxToolJointConnLeng", Inspection.BoxToolJointConnLeng));
                            paramlist.Add(new SQLiteParameter("@BoxOD", Inspection.BoxOD));
                            paramlist.Add(new SQLiteParameter("@Comments", Inspection.Comments));
                            paramlist.Add(new SQLiteParameter("@BoxToolJointHBCond", Inspection.BoxToolJointHBCond));
                            paramlist.Add(new SQLiteParameter("@HeatCheck", Inspection.HeatCheck));
                            paramlist.Add(new SQLiteParameter("@BoxCond", Inspection.BoxCond));
                            paramlist.Add(new SQLiteParameter("@BoxToolJointMPIUTSlipAndUpset", Inspection.BoxToolJointMPIUTSlipAndUpset));
                            paramlist.Add(new SQLiteParameter("@ID", Inspection.ID));
                            paramlist.Add(new SQLiteParameter("@PinToolJointTongSpace", Inspection.PinToolJointTongSpace));
                            paramlist.Add(new SQLiteParameter("@PinToolJointBevelDia", Inspection.PinToolJointBevelDia));
                            paramlist.Add(new SQLiteParameter("@PinToolJointConnLength", Inspection.PinToolJointConnLength));
                            paramlist.Add(new SQLiteParameter("@PinNoseDia", Inspection.PinNoseDia));
                            paramlist.Add(new SQLiteParameter("@PinCylDia", Inspection.PinCylDia));
                            paramlist.Add(new SQLiteParameter("@Lead", Inspection.Lead));
                            paramlist.Add(new SQLiteParameter("@Necklength", Inspection.Necklength));
                            paramlist.Add(new SQLiteParameter("@PinToolJointHBCond", Inspection.PinToolJointHBCond));
                            paramlist.Add(new SQLiteParameter("@PinCond", Inspection.PinCond));
                            paramlist.Add(new SQLiteParameter("@PinToolJointMPIUTSlipAndUpset", Inspection.PinToolJointMPIUTSlipAndUpset));
                            paramlist.Add(new SQLiteParameter("@JobNo", Inspection.JobNo));
                            paramlist.Add(new SQLiteParameter("@InspectorId", Inspection.InspectorId));
                            paramlist.Add(new SQLiteParameter("@ItemtypeId", Inspection.ItemtypeId));
                            paramlist.Add(new SQLiteParameter("@StandardId", Inspection.StandardId));
                            paramlist.Add(new SQLiteParameter("@PipeDetailId", Inspection.PipeDetailId));
                            paramlist.Add(new SQLiteParameter("@SubcategoryId", Inspection.SubcategoryId));
                            paramlist.Add(new SQLiteParameter("@WellId", Inspection.WellId));
                            paramlist.Add(new SQLiteParameter("@ServiceCategoriesId", Inspection.ServiceCategoriesId));
                            paramlist.Add(new SQLiteParameter("@LenghtInFeetText", Inspection.LenghtInFeetText));
                            paramlist.Add(new SQLiteParameter("@RemWallthickText", Inspection.RemWallthickText));
                            paramlist.Add(new SQLiteParameter("@ShoulWidth_CBORETHICKText", Inspection.ShoulWidth_CBORETHICKText));
                            paramlist.Add(new SQLiteParameter("@DeptText", Inspection.DeptText));
                            paramlist.Add(new SQLiteParameter("@DiameterText", Inspection.DiameterText));
                            paramlist.Add(new SQLiteParameter("@BoxToolJointTongSpaceText", Inspection.BoxToolJointTongSpaceText));
                            paramlist.Add(new SQLiteParameter("@BoxToolJointBevelDiaText", Inspection.BoxToolJointBevelDiaText));
                            paramlist.Add(new SQLiteParameter("@BoxToolJointConnLengText", Inspection.BoxToolJointConnLengText));
                            paramlist.Add(new SQLiteParameter("@BoxODText", Inspection.BoxODText));
                            paramlist.Add(new SQLiteParameter("@IDText", Inspection.IDText));
                            paramlist.Add(new SQLiteParameter("@PinToolJointTongSpaceText", Inspection.PinToolJointTongSpaceText));
                            paramlist.Add(new SQLiteParameter("@PinToolJointBevelDiaText", Inspection.PinToolJointBevelDiaText));
                            paramlist.Add(new SQLiteParameter("@PinToolJointConnLengthText", Inspection.PinToolJointConnLengthText));
                            paramlist.Add(new SQLiteParameter("@PinNoseDiaText", Inspection.PinNoseDiaText));
                            paramlist.Add(new SQLiteParameter("@PinCylDiaText", Inspection.PinCylDiaText));
                            paramlist.Add(new SQLiteParameter("@LeadText", Inspection.LeadText));
                            paramlist.Add(new SQLiteParameter("@NecklengthText", Inspection.NecklengthText));
                            paramlist.Add(new SQLiteParameter("@SyncId", Inspection.SyncId));
                            paramlist.Add(new SQLiteParameter("@CreatedOn", Inspection.CreatedOn));
                            paramlist.Add(new SQLiteParameter("@ModifiedOn", Inspection.ModifiedOn));
                            paramlist.Add(new SQLiteParameter("@CreatedBy", Inspection.CreatedBy));
                            paramlist.Add(new SQLiteParameter("@ModifiedBy", Inspection.ModifiedBy));
                            // Every row from the server is stored as 'SYNCED', whatever status the
                            // server sent. IsDeleted is not in the column list, so it takes the
                            // column's default.
                            paramlist.Add(new SQLiteParameter("@SyncStatus", "SYNCED"));

                            // Each row is a separate insert; if one throws, the rows before it
                            // stay in the table and the exception leaves this method.
                            DataAccess.ExecuteSQLParameterized(query, paramlist);
                        }



                        // Example: 12 rows returned gives "12 Record(s) Inserted".
                        MyMessage.Show("Successfull", Number.ToString() + " Record(s) Inserted", "Done");
                        // Reloads from SQLite, so the grid shows exactly what was just stored.
                        DisplayList = FetchDataFromSQLiteForGrid();
                        syncLablColorChanged();
                        MyDataGrid.ItemsSource = DisplayList;
                        // After a full refresh every row is 'SYNCED', so the label shows equal
                        // counts, for example "Synced Items : 12 of 12".
                        lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from Pipe_Item_Inspections Where SyncStatus='SYNCED'").ToString() + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from Pipe_Item_Inspections").ToString();

                        syncLablColorChanged();
                    }

                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error");

                    }
                }
                else
                {

                    MyMessage.Show("Error", response.StatusCode.ToString() + " - " +
                        response.ReasonPhrase, "Error");

                }
            }
        }

        /// <summary>
        /// Posts the whole DisplayList to the save endpoint; rows marked deleted are not included,
        /// because FetchDataFromSQLiteForGrid leaves them out of that list. The response body is
        /// read but not used, and local SyncStatus is not changed here. Errors are shown but not
        /// rethrown, so btnSave_Click goes on to its next step even when this post fails.
        /// </summary>
        public async Task SavePipeItemsInspectionApi()
        {
            try
            {
                string apiUrl = Properties.Settings.Default.IP + "/api/PipeItemInspections/savePipeItemInspectionsForMobile";

                // Wraps the list in Root so the JSON has the same shape the download endpoint
                // returns.
                var root = new APIResponses.PipeItemInspectionResponse.Root
                {
                    Pipe_Item_InspectionscsList = DisplayList
                };
                string jsonPayload = JsonConvert.SerializeObject(root);
                var content = new StringContent(jsonPayload, System.Text.Encoding.UTF8, "application/json");

                using (HttpClient httpClient = new HttpClient())
                {
                    HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {

                        string responseContent = await response.Content.ReadAsStringAsync();

                        // Recolours the label from local data; rows stay 'NOT SYNCED' locally
                        // until the table is refilled from the server.
                        syncLablColorChanged();
                    }
                    else
                    {
                        // A non-success status is only shown to the user; no exception is raised.
                        MyMessage.Show("Error", response.StatusCode.ToString() + " - " +
                    response.ReasonPhrase, "Error");
                    }
                }
            }
            catch (Exception ex)
            {

                MyMessage.Show("Error", ex.Message, "Error");

            }
        }

        /// <summary>
        /// Syncs in this order: send server deletes for rows marked deleted, post the remaining
        /// rows, then on success hard-delete the marked rows locally and refill the table from the
        /// server. If the post fails, the marked rows stay local even though their server deletes
        /// were already sent. Exceptions are only written to the console, so the user sees no
        /// message for them.
        /// </summary>
        public async Task SendJsonDataAsync()
        {
            try
            {
                var client = new HttpClient();
                // Only rows with IsDeleted = 1 and SyncStatus 'NOTSYNCED' are collected, which is
                // the status SoftDeleteInDatabase writes.
                var softDeletedItems = await GetSoftDeletedItemsFromDatabase();
                // Server deletes are attempted before the post; if one of them throws, the catch
                // below ends the whole sync before anything is posted.
                if (softDeletedItems.Any())
                {
                    await DeleteSoftDeletedRecordsFromServer(softDeletedItems);
                }

                string apiUrl = Properties.Settings.Default.IP + "/api/PipeItemInspections/savePipeItemInspectionsForMobile";

                // IsItemSoftDeleted runs one query per item, so this filter costs one database
                // round trip per row in DisplayList.
                var activeItems = DisplayList.Where(item => !IsItemSoftDeleted(item)).ToList();

                // An anonymous object with the same property name as Root, so the JSON shape
                // matches the one posted by SavePipeItemsInspectionApi.
                var payload = new { Pipe_Item_InspectionscsList = activeItems };
                string jsonPayload = JsonConvert.SerializeObject(payload);
                var content = new StringContent(jsonPayload, System.Text.Encoding.UTF8, "application/json");
                HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                if (response.IsSuccessStatusCode)
                {
                    if (softDeletedItems.Any())
                    {
                        // Runs only after a successful post, so a failed post keeps the marked
                        // rows for the next attempt.
                        await RemoveSoftDeletedRecordsFromLocalDB(softDeletedItems);
                    }

                    syncLablColorChanged();
                    // Replaces the whole local table with the server's rows, which also clears the
                    // rows just posted as 'NOT SYNCED'.
                    await GetPipeItemsInspectionApi();
                }
                else
                {
                    // On failure nothing local is changed, and the marked rows stay in the table.
                    MyMessage.Show("Error", response.StatusCode.ToString() + " - " + response.ReasonPhrase , "Error");
                }
            }
            catch (Exception ex)
            {
                // Handle exceptions
                Console.WriteLine("Exception: " + ex.Message);
            }

        }

        // Helper method to check if an item is soft-deleted
        private bool IsItemSoftDeleted(APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList item)
        {
            // Check IsDeleted column in database for this item's SyncId
            int isDeletedStatus = GetIsDeletedStatusFromDatabase(item.SyncId);
            // A missing row, or a NULL IsDeleted, reads as 0 and so counts as not deleted.
            return isDeletedStatus == 1;
        }

        // Helper method to get IsDeleted status from database
        private int GetIsDeletedStatusFromDatabase(string syncId)
        {
            // Returns the first row's IsDeleted as an int for the given SyncId, and 0 when no row
            // matches, the value is NULL, or the query throws.
            try
            {
                string query = "SELECT IsDeleted FROM Pipe_Item_Inspections WHERE SyncId = @SyncId";
                var parameters = new List<SQLiteParameter> { new SQLiteParameter("@SyncId", syncId) };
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
                Console.WriteLine("Error getting IsDeleted status: " + ex.Message);
            }
            return 0;
        }

        // Get soft-deleted items from database
        private async Task<List<APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList>> GetSoftDeletedItemsFromDatabase()
        {
            // Starts empty, so a query or mapping failure returns an empty list and the caller
            // skips the server delete step.
            var softDeletedItems = new List<APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList>();

            try
            {
                // 'NOTSYNCED' is written without a space, matching SoftDeleteInDatabase; rows
                // inserted as 'NOT SYNCED' with a space are not selected here.
                string query = "SELECT * FROM Pipe_Item_Inspections WHERE IsDeleted = 1 AND SyncStatus = 'NOTSYNCED'";
                DataTable dataTable = DataAccess.GetDataTable(query);

                var pipeItemInspectionData = APIResponses.PipeItemInspectionResponse.MapDataTableToRoot(dataTable);
                softDeletedItems = pipeItemInspectionData.Pipe_Item_InspectionscsList.ToList();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error getting soft-deleted items: " + ex.Message);
            }

            return softDeletedItems;
        }

        // Delete soft-deleted records from server
        private async Task DeleteSoftDeletedRecordsFromServer(List<APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList> softDeletedItems)
        {
            // Sends one delete request per item, each carrying a single ID. Items with
            // PipeItemInspectionId 0 never reached the server and are skipped.
            try
            {
                // Only delete items that have an ID (exist on server)
                var itemsToDeleteFromServer = softDeletedItems.Where(item => item.PipeItemInspectionId > 0).ToList();

                // A non-success response from DeleteRecordFromServer does not throw, so the loop
                // goes on to the next item.
                if (itemsToDeleteFromServer.Any())
                {
                    // Send delete request for each soft-deleted item
                    foreach (var item in itemsToDeleteFromServer)
                    {
                        // Create single item list for API call
                        var inspectionIds = new List<int> { item.PipeItemInspectionId };
                        await DeleteRecordFromServer(inspectionIds);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error deleting soft-deleted records from server: " + ex.Message);
                // Rethrown so SendJsonDataAsync stops before posting.
                throw;
            }
        }

        // Remove soft-deleted records from local database after successful server deletion
        private async Task RemoveSoftDeletedRecordsFromLocalDB(List<APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList> softDeletedItems)
        {
            // Hard-deletes each given row by SyncId. The IsDeleted = 1 condition keeps any
            // unmarked row that shares the same SyncId.
            try
            {
                // One connection serves every delete and there is no transaction, so if one delete
                // throws, the earlier deletes remain.
                using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    foreach (var item in softDeletedItems)
                    {
                        // Hard delete from local database since server deletion was successful
                        string deleteQuery = "DELETE FROM Pipe_Item_Inspections WHERE SyncId = @SyncId AND IsDeleted = 1";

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
                // Rethrown so SendJsonDataAsync reports it and skips the refill from the server.
                throw;
            }
        }
        /// <summary>
        /// Checks the rows that are not marked deleted, refuses to sync when serial numbers repeat,
        /// then runs the service calls and the server refill one after another. async void is
        /// needed for an event handler; exceptions from any awaited step reach the catch at the
        /// end.
        /// </summary>
        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each item costs one IsDeleted query through IsItemSoftDeleted.
                var activeItems = DisplayList.Where(item => !IsItemSoftDeleted(item)).ToList();

                foreach (var item in activeItems)
                {

                    // A row whose InspectorId text is empty stops the whole save at the first such
                    // row, before the duplicate check.
                    if (string.IsNullOrEmpty(item.InspectorId.ToString()))
                    {

                        Classes.MyMessage.Show("Validation Error", "Please enter Inspector and Pipe detail to sync data", "Error");

                        return;
                    }
                }

                // Example: serials "A", "B", "A" group to A×2 and B×1, so "A" is a duplicate.
                // GroupBy accepts null keys, so two rows with null serials also count as
                // duplicates.
                IEnumerable<string> serialNumbers = activeItems.Select(item => item.SerialNumber);

                // Find duplicate serial numbers
                List<string> duplicates = serialNumbers
                    .GroupBy(x => x)
                    .Where(group => group.Count() > 1)
                    .Select(group => group.Key)
                    .ToList();

                // Check if there are duplicates
                if (duplicates.Any())
                {
                    // Show a validation error message with the duplicate serial numbers
                    Classes.MyMessage.Show("Duplicates", "Serial Number already Present", "Error");
                }
                else
                {
                    // No duplicates found, continue with the operation
                    // Proceed with saving operation




                    if (Classes.InternetChecker.CheckForInternetConnection())
                    {
                        // Shown only on the online path; the catch hides it again if any awaited
                        // step throws.
                        loadingGrid.Visibility = Visibility.Visible;

                        // The unsynced rows are posted first and the grid right after, so the
                        // grid's edits are the later copy; then the service calls are awaited one
                        // after another in this order, and the rows and grid are reloaded from the
                        // server. An exception in one skips the rest and is reported by the catch
                        // below.
                        await ItemInspectionService.SendUnsyncedDataAsyncForPipeItem();
                        await SavePipeItemsInspectionApi();
                        await ItemInspectionService.SendJsonDataAsyncOperationalData();
                        await ItemInspectionService.SendJsonDataAsyncUTGInspection();
                        await ItemInspectionService.SendJsonDataAsyncPipingVisual();
                        await ItemInspectionService.UTG_Item_InspectionsApi();
                        // Empties and refills the local table from the server, so rows the server
                        // did not return are no longer shown afterwards.
                        await GetPipeItemsInspectionApi();
                        syncLablColorChanged();
                        loadingGrid.Visibility = Visibility.Hidden;
                    }
                    else
                    {

                        Classes.MyMessage.Show("No Internet", "Please connect to internet to sync data! ", "Error");
                    }

                }
            }
            catch (Exception ex)
            {
                // Hides the overlay first so a failed sync does not leave the screen blocked.
                loadingGrid.Visibility = Visibility.Hidden;
                Classes.MyMessage.Show("Exception", ex.Message, "Error");
            }

        }
        /// <summary>
        /// Handles Ctrl+C and Ctrl+V as row copy and paste. Every other key in an editable cell is
        /// passed to Validations.KeyDown, except in the Serial Number and Comments columns, whose
        /// header text is matched case-insensitively.
        /// </summary>
        private void MyDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Check if Ctrl key is pressed
            isCtrlPressed = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;

            // Check for Ctrl+C and Ctrl+V combinations
            if (isCtrlPressed && e.Key == Key.C)
            {
                // Only remembers the selected row; the key event is not marked handled, so the
                // grid's own copy handling still runs.
                CopySelectedRow();
            }
            else if (isCtrlPressed && e.Key == Key.V)
            {
                // Inserts a copy right away and reloads the grid; there is no dialog.
                PasteSelectedRow();
            }
            else
            {
                // Get the current cell and row
                DataGridCellInfo cellInfo = MyDataGrid.CurrentCell;

                // This local DataGridRow hides the selectedRow field inside this block.
                // ContainerFromItem returns null when the row has no generated container, and
                // GetCell then returns null.
                DataGridRow selectedRow = (DataGridRow)MyDataGrid.ItemContainerGenerator.ContainerFromItem(cellInfo.Item);
                // GetCell returns null unless the cell contains a TextBox, so keys in cells that
                // show no TextBox are skipped.
                DataGridCell cell = GetCell(selectedRow, MyDataGrid.Columns.IndexOf(cellInfo.Column));

                // Assuming the cell contains a TextBox, you can get the TextBox as follows:
                if (cell != null && !string.Equals(cell.Column.Header.ToString(), "Serial Number", StringComparison.OrdinalIgnoreCase) && !string.Equals(cell.Column.Header.ToString(), "Comments", StringComparison.OrdinalIgnoreCase))
                {
                    TextBox textBox = FindVisualChild<TextBox>(cell);
                    // Receives both the key event and the cell's TextBox.
                    VelteVel.Classes.Validations.KeyDown(e, textBox);

                }
            }
        }



        /// <summary>
        /// Opens the edit dialog for the selected row. When online, editing is refused while any
        /// row is unsynced or marked deleted; when offline, editing is always allowed. After the
        /// modal dialog closes, the grid and sync label are reloaded from SQLite.
        /// </summary>
        private void MyDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

            // Computed before the connectivity test; it only matters on the online path.
            bool checker = CheckForNotSyncedRecords();


            if (Classes.InternetChecker.CheckForInternetConnection())
            {
                if (!checker)
                {
                    try
                    {
                        if (MyDataGrid.SelectedItem != null)
                        {
                            selectedRow = MyDataGrid.SelectedItem as APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList;


                            // The dialog receives the grid's own row object, so changes it makes
                            // in memory are visible before the reload.
                            ItemInspectionEdit dialog = new ItemInspectionEdit(selectedRow);

                            // Modal, so the reload below runs only after the dialog closes.
                            dialog.ShowDialog();

                            // Reloading discards in-memory changes that the dialog did not store
                            // in SQLite.
                            DisplayList = FetchDataFromSQLiteForGrid();
                            MyDataGrid.ItemsSource = DisplayList;
                            lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from Pipe_Item_Inspections Where SyncStatus='SYNCED'").ToString() + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from Pipe_Item_Inspections").ToString();


                            // Optionally, you can perform other actions with the selected row data
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }
                else
                {
                    VelteVel.Classes.MyMessage.Show("Warning", "Please Sync Data First!!", "OK");

                }
            }
            else
            {
                // Offline path: no unsynced check, so rows can be edited repeatedly before a sync.
                try
                {

                    if (MyDataGrid.SelectedItem != null)
                    {
                        selectedRow = MyDataGrid.SelectedItem as APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList;


                        ItemInspectionEdit dialog = new ItemInspectionEdit(selectedRow);

                        dialog.ShowDialog();

                        DisplayList = FetchDataFromSQLiteForGrid();
                        MyDataGrid.ItemsSource = DisplayList;
                        lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from Pipe_Item_Inspections Where SyncStatus='SYNCED'").ToString() + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from Pipe_Item_Inspections").ToString();


                        // Optionally, you can perform other actions with the selected row data
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }


        /// <summary>
        /// On a left click, selects the row under the pointer and makes it selectedRow. For
        /// measurement columns, it opens the Converter dialog and either writes the chosen value
        /// into the row or, for "Input", sends a Tab key so the user can type into the cell.
        /// </summary>
        private void MyDataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Find the cell that was clicked
            DependencyObject dependencyObject = (DependencyObject)e.OriginalSource;
            // Walks up from the clicked element until a DataGridCell is found; clicks on headers
            // or empty grid space end with null and are ignored.
            while (dependencyObject != null && !(dependencyObject is DataGridCell))
            {
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            }

            DataGridCell cell = dependencyObject as DataGridCell;

            if (cell != null)
            {
                // Select the entire row
                MyDataGrid.SelectedItem = cell.DataContext;

                // The cell's DataContext is the row item, so this is the same object held in
                // DisplayList.
                selectedRow = MyDataGrid.SelectedItem as APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList;




                // The header text decides the branch, so these literals must match the column
                // headers exactly.
                string columnName = cell.Column.Header.ToString();
                // Cleared on every cell click, so the grid can be edited whatever IsReadOnly was
                // before.
                MyDataGrid.IsReadOnly = false;
                // Check if the click was on the specific column
                if (columnName == "Rem Wall Thick")
                {

                    // Modal; its Value stays null when the dialog is closed without a choice, and
                    // the row is then left unchanged.
                    Forms.Converter createDialog = new Forms.Converter();
                    createDialog.ShowDialog();
                    // Any value other than "Input" is written straight into the row object. It is
                    // not saved to SQLite here; it only leaves the machine when DisplayList is
                    // posted.
                    if (createDialog.Value != null)
                    {
                        // "Input" means the user wants to type the value: the cell gets focus and
                        // a synthetic Tab key is raised for it.
                        if (createDialog.Value == "Input")
                        {
                            cell.Focus();
                            // The event is built with timestamp 0 and the cell's presentation
                            // source, and is raised as KeyDown through the input manager, so it
                            // reaches the focused cell like a real key press.
                            KeyEventArgs keyArgs = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(cell), 0, Key.Tab);
                            keyArgs.RoutedEvent = UIElement.KeyDownEvent;
                            InputManager.Current.ProcessInput(keyArgs);


                        }
                        else
                            selectedRow.RemWallthick = createDialog.Value;
                    }
                }
                else if (columnName == "Shoul Width/C'Bore Thick")
                {
                    // Same flow as the branch above; the chosen value goes to
                    // ShoulWidth_CBORETHICK.
                    Forms.Converter createDialog = new Forms.Converter();
                    createDialog.ShowDialog();
                    if (createDialog.Value != null)
                    {
                        if (createDialog.Value == "Input")
                        {
                            cell.Focus();
                            KeyEventArgs keyArgs = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(cell), 0, Key.Tab);
                            keyArgs.RoutedEvent = UIElement.KeyDownEvent;
                            InputManager.Current.ProcessInput(keyArgs);


                        }
                        else
                            selectedRow.ShoulWidth_CBORETHICK = createDialog.Value;
                    }
                }
                else if (columnName == "Depth")
                {
                    // The "Depth" header writes into the Dept property.
                    Forms.Converter createDialog = new Forms.Converter();
                    createDialog.ShowDialog();
                    if (createDialog.Value != null)
                    {
                        if (createDialog.Value == "Input")
                        {
                            cell.Focus();
                            KeyEventArgs keyArgs = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(cell), 0, Key.Tab);
                            keyArgs.RoutedEvent = UIElement.KeyDownEvent;
                            InputManager.Current.ProcessInput(keyArgs);


                        }
                        else
                            selectedRow.Dept = createDialog.Value;
                    }
                }
                else if (columnName == "Diameter")
                {
                    // Same flow; the value goes to Diameter.
                    Forms.Converter createDialog = new Forms.Converter();
                    createDialog.ShowDialog();
                    if (createDialog.Value != null)
                    {
                        if (createDialog.Value == "Input")
                        {
                            cell.Focus();
                            KeyEventArgs keyArgs = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(cell), 0, Key.Tab);
                            keyArgs.RoutedEvent = UIElement.KeyDownEvent;
                            InputManager.Current.ProcessInput(keyArgs);


                        }
                        else
                            selectedRow.Diameter = createDialog.Value;
                    }
                }
                else if (columnName == "Box Tool Joint Tong Space")
                {
                    // Box tool joint columns map to the BoxToolJoint properties.
                    Forms.Converter createDialog = new Forms.Converter();
                    createDialog.ShowDialog();
                    if (createDialog.Value != null)
                    {
                        if (createDialog.Value == "Input")
                        {
                            cell.Focus();
                            KeyEventArgs keyArgs = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(cell), 0, Key.Tab);
                            keyArgs.RoutedEvent = UIElement.KeyDownEvent;
                            InputManager.Current.ProcessInput(keyArgs);


                        }
                        else
                            selectedRow.BoxToolJointTongSpace = createDialog.Value;
                    }
                }
                else if (columnName == "Box Tool Joint Bevel Dia")
                {
                    Forms.Converter createDialog = new Forms.Converter();
                    createDialog.ShowDialog();
                    if (createDialog.Value != null)
                    {
                        if (createDialog.Value == "Input")
                        {
                            cell.Focus();
                            KeyEventArgs keyArgs = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(cell), 0, Key.Tab);
                            keyArgs.RoutedEvent = UIElement.KeyDownEvent;
                            InputManager.Current.ProcessInput(keyArgs);


                        }
                        else
                            selectedRow.BoxToolJointBevelDia = createDialog.Value;
                    }
                }
                else if (columnName == "Box Tool Joint Conn Length")
                {
                    Forms.Converter createDialog = new Forms.Converter();
                    createDialog.ShowDialog();
                    if (createDialog.Value != null)
                    {
                        if (createDialog.Value == "Input")
                        {
                            cell.Focus();
                            KeyEventArgs keyArgs = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(cell), 0, Key.Tab);
                            keyArgs.RoutedEvent = UIElement.KeyDownEvent;
                            InputManager.Current.ProcessInput(keyArgs);


                        }
                        else
                            selectedRow.BoxToolJointConnLeng = createDialog.Value;
                    }
                }
                else if (columnName == "Box OD")
                {
                    // Same flow; the value goes to BoxOD.
                    Forms.Converter createDialog = new Forms.Converter();
                    createDialog.ShowDialog();
                    if (createDialog.Value != null)
                    {
                        if (createDialog.Value == "Input")
                        {
                            cell.Focus();
                            KeyEventArgs keyArgs = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(cell), 0, Key.Tab);
                            keyArgs.RoutedEvent = UIElement.KeyDownEvent;
                            InputManager.Current.ProcessInput(keyArgs);


                        }
                        else
                            selectedRow.BoxOD = createDialog.Value;
                    }
                }
                else if (columnName == "ID")
                {
                    // The "ID" header writes into the ID property, not into PipeItemInspectionId.
                    Forms.Converter createDialog = new Forms.Converter();
                    createDialog.ShowDialog();
                    if (createDialog.Value != null)
                    {
                        if (createDialog.Value == "Input")
                        {
                            cell.Focus();
                            KeyEventArgs keyArgs = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(cell), 0, Key.Tab);
                            keyArgs.RoutedEvent = UIElement.KeyDownEvent;
                            InputManager.Current.ProcessInput(keyArgs);


                        }
                        else
                            selectedRow.ID = createDialog.Value;
                    }
                }
                else if (columnName == "Pin Tool Joint Tong Space")
                {
                    // Pin tool joint columns map to the PinToolJoint properties.
                    Forms.Converter createDialog = new Forms.Converter();
                    createDialog.ShowDialog();
                    if (createDialog.Value != null)
                    {
                        if (createDialog.Value == "Input")
                        {
                            cell.Focus();
                            KeyEventArgs keyArgs = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(cell), 0, Key.Tab);
                            keyArgs.RoutedEvent = UIElement.KeyDownEvent;
                            InputManager.Current.ProcessInput(keyArgs);


                        }
                        else
                            selectedRow.PinToolJointTongSpace = createDialog.Value;
                    }
                }
                else if (columnName == "Pin Tool Joint Bevel Dia")
                {
                    Forms.Converter createDialog = new Forms.Converter();
                    createDialog.ShowDialog();
                    if (createDialog.Value != null)
                    {
                        if (createDialog.Value == "Input")
                        {
                            cell.Focus();
                            KeyEventArgs keyArgs = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(cell), 0, Key.Tab);
                            keyArgs.RoutedEvent = UIElement.KeyDownEvent;
                            InputManager.Current.ProcessInput(keyArgs);


                        }
                        else
                            selectedRow.PinToolJointBevelDia = createDialog.Value;
                    }
                }
                else if (columnName == "Pin Tool Joint Conn Length")
                {
                    Forms.Converter createDialog = new Forms.Converter();
                    createDialog.ShowDialog();
                    if (createDialog.Value != null)
                    {
                        if (createDialog.Value == "Input")
                        {
                            cell.Focus();
                            KeyEventArgs keyArgs = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(cell), 0, Key.Tab);
                            keyArgs.RoutedEvent = UIElement.KeyDownEvent;
                            InputManager.Current.ProcessInput(keyArgs);


                        }
                        else
                            selectedRow.PinToolJointConnLength = createDialog.Value;
                    }
                }
                else if (columnName == "Pin Nose Dia")
                {
                    // Same flow; the value goes to PinNoseDia.
                    Forms.Converter createDialog = new Forms.Converter();
                    createDialog.ShowDialog();
                    if (createDialog.Value != null)
                    {
                        if (createDialog.Value == "Input")
                        {
                            cell.Focus();
                            KeyEventArgs keyArgs = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(cell), 0, Key.Tab);
                            keyArgs.RoutedEvent = UIElement.KeyDownEvent;
                            InputManager.Current.ProcessInput(keyArgs);


                        }
                        else
                            selectedRow.PinNoseDia = createDialog.Value;
                    }
                }
                else if (columnName == "Pin Cyl Dia")
                {
                    // Same flow; the value goes to PinCylDia.
                    Forms.Converter createDialog = new Forms.Converter();
                    createDialog.ShowDialog();
                    if (createDialog.Value != null)
                    {
                        if (createDialog.Value == "Input")
                        {
                            cell.Focus();
                            KeyEventArgs keyArgs = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(cell), 0, Key.Tab);
                            keyArgs.RoutedEvent = UIElement.KeyDownEvent;
                            InputManager.Current.ProcessInput(keyArgs);


                        }
                        else
                            selectedRow.PinCylDia = createDialog.Value;
                    }
                }
                else if (columnName == "Lead")
                {
                    // The "Lead" header writes into Lead.
                    Forms.Converter createDialog = new Forms.Converter();
                    createDialog.ShowDialog();
                    if (createDialog.Value != null)
                    {
                        if (createDialog.Value == "Input")
                        {
                            cell.Focus();
                            KeyEventArgs keyArgs = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(cell), 0, Key.Tab);
                            keyArgs.RoutedEvent = UIElement.KeyDownEvent;
                            InputManager.Current.ProcessInput(keyArgs);


                        }
                        else
                            selectedRow.Lead = createDialog.Value;
                    }
                }
                else if (columnName == "Neck Length")
                {
                    // The "Neck Length" header writes into Necklength.
                    Forms.Converter createDialog = new Forms.Converter();
                    createDialog.ShowDialog();
                    if (createDialog.Value != null)
                    {
                        if (createDialog.Value == "Input")
                        {
                            cell.Focus();
                            KeyEventArgs keyArgs = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(cell), 0, Key.Tab);
                            keyArgs.RoutedEvent = UIElement.KeyDownEvent;
                            InputManager.Current.ProcessInput(keyArgs);


                        }
                        else
                            selectedRow.Necklength = createDialog.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the edit dialog on an empty row with Checker set to 1, the same value the copy
        /// handler uses. For users whose role is "Inspector", the dialog's inspector combo is
        /// preset to their own entry. Any exception, for example from a null Inspectors table, ends
        /// the handler silently without opening the dialog.
        /// </summary>
        private void btnAddNew_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                ItemInspectionEdit dialog = new ItemInspectionEdit(new APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList());
                // The dialog shares this control's DataContext, so it can bind to Well,
                // PipeDetails and Inspectors.
                dialog.DataContext = this.DataContext;
                dialog.Checker = 1;



                // Role and inspector come from the first Login row; InspectorId is set before
                // GetInspectorNameFromId, which reads it.
                string roleTest = GetUserRoleFromLocalDatabase();
                InspectorId = GetInspectorIdFromLocalDatabase();
                InspectorName = GetInspectorNameFromId();



                // The role text must equal "Inspector" exactly; any other role, or an empty one,
                // leaves the combo unselected.
                if (roleTest == "Inspector")
                {

                    int count = -1;
                    // Example: Inspectors rows with IDs 5, 8 and 11 and InspectorId 8 give count
                    // 1, so SelectedIndex becomes 1. If the ID is not found, count stays -1 and
                    // nothing is selected.
                    for (int i = 0; i < Inspectors.Rows.Count; i++)
                    {
                        if (Convert.ToInt32(Inspectors.Rows[i]["InspectorId"]) == InspectorId)

                        {
                            count = i;
                            break;
                        }


                    }




                    if (count != -1)
                    {
                        dialog.CmboInspector.SelectedIndex = count;

                    }
                }




                // Modal; the grid and label are refreshed only after it closes.
                dialog.ShowDialog();

                syncLablColorChanged();
                DisplayList = FetchDataFromSQLiteForGrid();
                MyDataGrid.ItemsSource = DisplayList;
                lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from Pipe_Item_Inspections Where SyncStatus='SYNCED'").ToString() + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from Pipe_Item_Inspections").ToString();

            }
            catch (Exception ex)
            {

            }

        }

        /// <summary>
        /// Context-menu paste; it behaves the same as Ctrl+V, using the row remembered by the last
        /// Ctrl+C.
        /// </summary>
        private void PsatePipeItem_menu_Click(object sender, RoutedEventArgs e)
        {
            PasteSelectedRow();

        }

        /// <summary>
        /// Posts the IDs to the server delete endpoint in one request. Example: IDs 5 and 9 become
        /// {"ids":[{"id":5},{"id":9}]}. A success shows a message; a non-success status is not
        /// reported and does not throw. Exceptions are rethrown with only their message text.
        /// </summary>
        private async Task DeleteRecordFromServer(List<int> inspectionIds)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {


                    string apiUrl = Properties.Settings.Default.IP + "/api/PipeItemInspections/deletepipeItemInspections";

                    // Since API expects array of objects with id property, transform the array using LINQ
                    var idsObject = new
                    {
                        ids = inspectionIds.Select(id => new { id }).ToList()
                    };

                    string jsonData = JsonConvert.SerializeObject(idsObject);
                    var content = new StringContent(jsonData, System.Text.Encoding.UTF8, "application/json");
                    HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);
                    if (response.IsSuccessStatusCode)
                    {
                        Classes.MyMessage.Show("Success", "Pipe Inspection Item Deleted Successfully!", "Done");


                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error deleting records from server: " + ex.Message);
            }
        }

        /// <summary>
        /// Deletes local rows by PipeItemInspectionId in one statement; the callers only pass
        /// non-empty lists.
        /// </summary>
        private async Task DeleteRecordFromDatabase(List<APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList> selectedWells)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    // The IDs are ints, so the joined text contains only numbers and commas.
                    // Example: IDs 5 and 9 give "IN (5,9)".
                    string inspectionIds = string.Join(",", selectedWells.Select(w => w.PipeItemInspectionId));
                    string deleteQuery = $"DELETE FROM Pipe_Item_Inspections WHERE PipeItemInspectionId IN ({inspectionIds})";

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
        /// Filters DisplayList as the user types, matching the trimmed text against several text
        /// fields. An empty box shows the full list again.
        /// </summary>
        private void txtSerachBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Trimmed, so leading or trailing spaces do not change the filter.
            string searchText = txtSerachBox.Text.Trim();

            if (string.IsNullOrWhiteSpace(searchText))
            {
                // Reset to full list if the search text is empty
                MyDataGrid.ItemsSource = DisplayList;
            }
            else
            {
                // Clear ItemsSource when the search text gets shorter
                if (searchText.Length < _previousSearchText.Length)
                {
                    // Existing comment explains the clear; the filtered result assigned below then
                    // becomes the new source.
                    MyDataGrid.ItemsSource = null;
                }

                // Filter items based on regex matching any specified property
                var filteredItems = DisplayList
                    .Where(item =>
                        Regex.IsMatch(item.SerialNumber, searchText, RegexOptions.IgnoreCase) ||
                        Regex.IsMatch(item.RemWallthick, searchText, RegexOptions.IgnoreCase) ||
                        Regex.IsMatch(item.ShoulWidth_CBORETHICK, searchText, RegexOptions.IgnoreCase) ||
                        Regex.IsMatch(item.Dept, searchText, RegexOptions.IgnoreCase) ||
                        Regex.IsMatch(item.Diameter, searchText, RegexOptions.IgnoreCase) ||
                        Regex.IsMatch(item.BoxToolJointTongSpace, searchText, RegexOptions.IgnoreCase) ||
                        Regex.IsMatch(item.BoxToolJointBevelDia, searchText, RegexOptions.IgnoreCase) ||
                        Regex.IsMatch(item.PipeOD, searchText, RegexOptions.IgnoreCase) ||

                        Regex.IsMatch(item.BoxOD, searchText, RegexOptions.IgnoreCase) ||
                        Regex.IsMatch(item.ID, searchText, RegexOptions.IgnoreCase) ||
                        Regex.IsMatch(item.Comments, searchText, RegexOptions.IgnoreCase))
                    ;

                // The filter is lazy and runs when the grid enumerates it. The text is used as a
                // regex pattern, so characters such as "." or "*" act as operators, and an invalid
                // pattern such as "(" throws at that point. A null value in any tested property
                // also makes Regex.IsMatch throw.
                MyDataGrid.ItemsSource = filteredItems;
            }

            // Update the previous search text
            _previousSearchText = searchText;
        }
        /// <summary>
        /// Deletes the selected rows after confirmation. When online, rows the server knows are
        /// deleted there and then locally, and local-only rows are hard-deleted. When offline,
        /// server-known rows are only marked deleted for a later sync, and local-only rows are
        /// hard-deleted. The grid and label are reloaded either way, including after an error.
        /// </summary>
        private async void PipeItemDeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            // Check if any item is selected

            if (MyDataGrid.SelectedItem == null)
            {
                // Nothing selected: tell the user and stop before the confirmation prompt.
                MessageBox.Show("Please select a record to delete.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);

                return;
            }

            // Get selected items
            List<APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList> selectedItems = MyDataGrid.SelectedItems.Cast<APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList>().ToList();


            // Confirmation message
            MessageBoxResult result = MessageBox.Show("Are you sure you want to delete selected records?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
            // Any answer other than Yes cancels with nothing changed.
            if (result != MessageBoxResult.Yes) return;

            try
            {
                // Check internet connection
                bool isOnline = Classes.InternetChecker.CheckForInternetConnection();

                // Rows are split by PipeItemInspectionId: above 0 means the server has the row, 0
                // means local only. A negative ID falls in neither list and is left as is.
                if (isOnline)
                {
                    // Online mode - delete from server first, then from database
                    List<APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList> itemsWithServerId = selectedItems.Where(x => x.PipeItemInspectionId > 0).ToList();
                    List<APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList> itemsWithoutServerId = selectedItems.Where(x => x.PipeItemInspectionId == 0).ToList();

                    // Delete items with server ID from server
                    if (itemsWithServerId.Any())
                        await DeleteRecordFromServer(itemsWithServerId.Select(x => x.PipeItemInspectionId).ToList());
                    // The local delete runs even when the server answered with a non-success
                    // status, because DeleteRecordFromServer does not throw for that case.
                    if (itemsWithServerId.Any())
                        await DeleteRecordFromDatabase(itemsWithServerId);

                    // Hard delete items without server ID from database (they only exist locally)
                    if (itemsWithoutServerId.Any())
                        await HardDeleteFromDatabase(itemsWithoutServerId);
                }
                else
                {
                    // Offline mode - soft delete items with server ID, hard delete items without server ID
                    List<APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList> itemsWithServerId = selectedItems.Where(x => x.PipeItemInspectionId > 0).ToList();
                    // Offline: server-known rows are only marked deleted, so SendJsonDataAsync can
                    // delete them on the server later.
                    List<APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList> itemsWithoutServerId = selectedItems.Where(x => x.PipeItemInspectionId == 0).ToList();

                    // Mark server-synced items as deleted (soft delete)
                    if (itemsWithServerId.Any())
                        await SoftDeleteInDatabase(itemsWithServerId);

                    // Hard delete items without server ID (they were never synced)
                    if (itemsWithoutServerId.Any())
                        await HardDeleteFromDatabase(itemsWithoutServerId);
                }

                // Remove from UI
                foreach (APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList item in selectedItems)
                    DisplayList.Remove(item);

                // The list is reloaded from SQLite, so the Remove calls above only matter until
                // this line.
                DisplayList = FetchDataFromSQLiteForGrid();
                MyDataGrid.ItemsSource = DisplayList;
                // Rows marked deleted still count in the second number, because they remain in the
                // table with a status.
                lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from Pipe_Item_Inspections Where SyncStatus='SYNCED'").ToString() + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from Pipe_Item_Inspections").ToString();
                syncLablColorChanged();

                Classes.MyMessage.Show("Success", "Record(s) processed successfully.", "Done");
            }
            catch (Exception ex)
            {
                // Shown before the reload below, so the grid reflects whatever part of the delete
                // was completed.
                MessageBox.Show("Error deleting records: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);

                // Refresh UI even if error occurs
                DisplayList = FetchDataFromSQLiteForGrid();
                MyDataGrid.ItemsSource = DisplayList;
            }
        }
        /// <summary>
        /// Returns the SyncStatus text for the first row with this SyncId, or an empty string when
        /// no row matches, the value is NULL, or the query throws.
        /// </summary>
        private string GetSyncStatusFromDatabase(string syncId)
        {
            try
            {
                string query = "SELECT SyncStatus FROM Pipe_Item_Inspections WHERE SyncId = @SyncId";
                var parameters = new List<SQLiteParameter> { new SQLiteParameter("@SyncId", syncId) };
                DataTable dataTable = DataAccess.GetDataTableParameterized(query, parameters);

                if (dataTable.Rows.Count > 0)
                {
                    return dataTable.Rows[0]["SyncStatus"]?.ToString() ?? "";
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error getting SyncStatus: " + ex.Message);
            }
            return "";
        }


        // Hard delete - permanently removes from database
        private async Task HardDeleteFromDatabase(List<APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList> itemsToDelete)
        {
            // Deletes each row by SyncId on one connection without a transaction; a failure stops
            // the loop and rethrows with only the message text.
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    foreach (var item in itemsToDelete)
                    {
                        // Matching on SyncId, not PipeItemInspectionId, lets rows with ID 0 be
                        // told apart; every local row that has this SyncId is removed.
                        string deleteQuery = "DELETE FROM Pipe_Item_Inspections WHERE SyncId = @SyncId";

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
                throw new Exception("Error hard deleting records from database: " + ex.Message);
            }
        }

        // Soft delete - sets IsDeleted = 1 and marks as NOTSYNCED
        private async Task SoftDeleteInDatabase(List<APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList> itemsToSoftDelete)
        {
            // Marks each row as deleted and 'NOTSYNCED', stamping the modifier and the time, so
            // GetSoftDeletedItemsFromDatabase picks it up later and FetchDataFromSQLiteForGrid
            // hides it.
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    foreach (var item in itemsToSoftDelete)
                    {
                        // Update IsDeleted column to 1, set ModifiedOn and ModifiedBy, and mark as NOTSYNCED
                        string updateQuery = @"UPDATE Pipe_Item_Inspections 
                                     SET IsDeleted = 1, 
                                         ModifiedOn = @ModifiedOn,
                                         ModifiedBy = @ModifiedBy,
                                         SyncStatus = 'NOTSYNCED'
                                     WHERE PipeItemInspectionId = @PipeItemInspectionId OR SyncId = @SyncId";

                        using (var command = new SQLiteCommand(updateQuery, connection))
                        {
                            // Pass both PipeItemInspectionId and SyncId to ensure proper identification
                            command.Parameters.AddWithValue("@PipeItemInspectionId", item.PipeItemInspectionId);
                            // The OR means a row is matched by either key, so every row sharing
                            // the server ID or the SyncId is marked.
                            command.Parameters.AddWithValue("@SyncId", item.SyncId);
                            // Stored as text in the current culture's date format.
                            command.Parameters.AddWithValue("@ModifiedOn", DateTime.Now.ToString());
                            // The current user's ID from LoginModel.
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
        /// Opens the edit dialog for the selected row under the same online and unsynced rules as a
        /// double-click. Unlike the double-click, this handler does not reload the grid or the sync
        /// label afterwards.
        /// </summary>
        private void PipeItemEditBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool checker = CheckForNotSyncedRecords();




                if (Classes.InternetChecker.CheckForInternetConnection())
                {
                    if (!checker)
                    {
                        if (MyDataGrid.SelectedItem != null)
                        {
                            selectedRow = MyDataGrid.SelectedItem as APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList;



                            ItemInspectionEdit dialog = new ItemInspectionEdit(selectedRow);

                            // Modal; the grid keeps its current list after the dialog closes.
                            dialog.ShowDialog();
                        }
                    }
                    else
                    {
                        VelteVel.Classes.MyMessage.Show("Warning", "Please Sync data first", "OK");
                    }
                }
                else
                {

                    if (MyDataGrid.SelectedItem != null)
                    {
                        selectedRow = MyDataGrid.SelectedItem as APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList;



                        ItemInspectionEdit dialog = new ItemInspectionEdit(selectedRow);

                        // Offline path uses Show, so the dialog is modeless and this handler
                        // returns at once.
                        dialog.Show();
                    }
                }
            }
            catch (Exception ex)
            {

                MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// True when any row has status 'NOT SYNCED' or is marked deleted. Rows marked by
        /// SoftDeleteInDatabase carry 'NOTSYNCED', and they are caught through the IsDeleted = 1
        /// clause.
        /// </summary>
        private bool CheckForNotSyncedRecords()
        {
            try
            {
                string connectionString = DataAccess.Connection.ConnectionString;
                // Opens its own connection from the shared connection string and closes it when
                // done.
                using (SQLiteConnection connection = new SQLiteConnection(connectionString))
                {
                    connection.Open();

                    // Define the query to check for records with SyncStatus = 'NOT SYNCED'
                    string query = "SELECT COUNT(*) FROM Pipe_Item_Inspections WHERE SyncStatus = 'NOT SYNCED' OR IsDeleted =1";

                    // COUNT(*) comes back as a 64-bit integer, so the cast to long matches the
                    // provider's result type.
                    using (SQLiteCommand command = new SQLiteCommand(query, connection))
                    {
                        // Execute the query and get the count of records
                        long count = (long)command.ExecuteScalar();

                        // Return true if there are records with SyncStatus = 'NOT SYNCED', otherwise return false
                        return count > 0;
                    }
                }
            }
            catch (Exception ex)
            {
                // Show an error message if an exception occurs
                MessageBox.Show("An error occurred while checking for 'NOT SYNCED' records: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                // On error it reports no unsynced rows, so the label turns green and the online
                // edit checks let edits through.
                return false;
            }
        }

        /// <summary>
        /// Import is allowed only online, because rows whose well is not in the local Well table
        /// need CreateNewWellRecord, which posts the new well to the server.
        /// </summary>
        private async void btnImport_Click(object sender, RoutedEventArgs e)
        {
            if (Classes.InternetChecker.CheckForInternetConnection())
            {
                // Prompt the user to enter the Excel file path
                OpenFileDialog openFileDialog = new OpenFileDialog();
                // The filter lists .xls, but ReadExcelFile reads files through EPPlus's
                // ExcelPackage.
                openFileDialog.Filter = "Excel Files|*.xls;*.xlsx;*.xlsm";
                if (openFileDialog.ShowDialog() == true)
                {
                    string filePath = openFileDialog.FileName;
                    // Call the code to read and update the DataTable
                    loadingGrid.Visibility = Visibility.Visible;
                    // The loading overlay is not hidden if ProcessExcelData throws, because there
                    // is no catch here.
                    await ProcessExcelData(filePath);
                    syncLablColorChanged();
                    loadingGrid.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                MyMessage.Show("Warning", "Please connect to internet to import excel data! - try again", "OK");
            }
        }
        /// <summary>
        /// Reads the sheet and resolves each row's well, drops rows with no content, skips serial
        /// numbers already present locally or earlier in the file, assigns consecutive SyncIds,
        /// inserts each row as 'NOT SYNCED', then reloads the grid.
        /// </summary>
        private async Task ProcessExcelData(string filePath)
        {
            // Runs the query on a worker thread; it yields null when the Well table is empty.
            Well = await Task.Run(() => RetrieveValuesForCombo($"SELECT DISTINCT * FROM Well"));
            DataTable dt = await ProcessAndUpdateExcelData(filePath);
            // A row is kept when at least one field holds non-blank text. A row made only of empty
            // strings is dropped.
            IEnumerable<DataRow> nonEmptyRows = dt.Rows.Cast<DataRow>()
                .Where(row => row.ItemArray.Any(field => field != DBNull.Value && !string.IsNullOrWhiteSpace(field.ToString())));

            // Clone copies only the columns, so ImportRow fills an empty table with the same
            // schema.
            DataTable filteredDt = dt.Clone();
            foreach (DataRow row in nonEmptyRows)
            {
                filteredDt.ImportRow(row);
            }

            // Fresh from SQLite, so the duplicate check and GetNextSyncId see the current rows.
            DisplayList = await Task.Run(() => FetchDataFromSQLiteForGrid());

            // Serials added as rows are imported, so a repeat inside the same file is also
            // skipped. Example: local "A1" and file rows "A1", "B2", "B2" import one "B2" and
            // report "A1" and "B2".
            var existingSerialNumbers = DisplayList.Select(item => item.SerialNumber).ToHashSet();
            DataTable distinctFilteredDt = filteredDt.Clone();
            List<string> duplicateSerialNumbers = new List<string>();

            foreach (DataRow row in filteredDt.Rows)
            {
                string serialNumber = row["Serial Number"].ToString();
                if (!existingSerialNumbers.Contains(serialNumber))
                {
                    distinctFilteredDt.ImportRow(row);
                    existingSerialNumbers.Add(serialNumber);
                }
                else
                {
                    duplicateSerialNumbers.Add(serialNumber);
                }
            }

            // Skipped rows are listed one per line; the remaining rows are still imported.
            if (duplicateSerialNumbers.Any())
            {
                string message = "The following serial numbers already exist and were not imported:\n" +
                                 string.Join("\n", duplicateSerialNumbers);
                MessageBox.Show(message, "Duplicate Serial Numbers", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            // Throws if the sheet lacks any column header that ConvertDataTableToList reads.
            List<APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList> filteredItemList = ConvertDataTableToList(distinctFilteredDt);
            // Computed once and then increased per row, so imported rows get consecutive IDs, for
            // example 13, 14, 15 after a highest SyncId of 12.
            long nextSyncId = GetNextSyncId();

            foreach (var item in filteredItemList)
            {
                item.SyncId = nextSyncId.ToString();
                // Each insert runs on a worker thread and is awaited before the next, so rows are
                // stored in file order.
                await Task.Run(() => InsertIntoDatabase(item));
                nextSyncId++;
            }

            DisplayList = new ObservableCollection<APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList>(filteredItemList);
            // Reloaded from SQLite, so the grid shows the stored rows with their 'NOT SYNCED'
            // status.
            DisplayList = await Task.Run(() => FetchDataFromSQLiteForGrid());

            lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from Pipe_Item_Inspections Where SyncStatus='SYNCED'").ToString() + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from Pipe_Item_Inspections").ToString();

            MyDataGrid.ItemsSource = DisplayList;
        }

        /// <summary>
        /// Returns one more than the highest numeric SyncId in DisplayList, ignoring non-numeric
        /// ones. Example: "3", "7" and "x" give 8. An empty list gives 1; a list whose SyncIds are
        /// all non-numeric makes Max throw.
        /// </summary>
        private long GetNextSyncId()
        {
            if (DisplayList.Any())
            {
                return DisplayList
                    .Where(item => long.TryParse(item.SyncId, out _))
                    .Max(item => long.Parse(item.SyncId)) + 1;
            }
            else
            {
                return 1;
            }
        }


        /// <summary>
        /// Reads the first worksheet into a table of text. Row 1 provides column names, and every
        /// later row in the used range becomes a data row. A WellId column is added when the sheet
        /// has none, so ProcessAndUpdateExcelData has a place to write IDs.
        /// </summary>
        public DataTable ReadExcelFile(string filePath)
        {
            DataTable dataTable = new DataTable();
            FileInfo fileInfo = new FileInfo(filePath);
           

            using (ExcelPackage excelPackage = new ExcelPackage(fileInfo))
            {
                // Only the first worksheet is read; First throws if the workbook has none.
                ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets.First();

                // Assuming the first row contains column headers
                bool hasHeaderRow = true;

                // Get the range of the used cells in the worksheet
                if (worksheet.Dimension == null)
                {
                    // Dimension is null for a sheet with no used cells.
                    throw new Exception("The worksheet is empty.");
                }

                // Add the columns to the DataTable
                foreach (var cell in worksheet.Cells[1, 1, 1, worksheet.Dimension.End.Column])
                {
                    // Each header cell's displayed text becomes a column name. Two identical
                    // headers make Columns.Add throw, and an empty header gets a generated default
                    // name.
                    dataTable.Columns.Add(hasHeaderRow ? cell.Text : string.Format("Column {0}", cell.Start.Column));
                }
                // WellId is added last, so its index lies past the sheet's columns and the cell
                // loop never writes to it.
                if(!dataTable.Columns.Contains("WellId"))
                {
                    dataTable.Columns.Add("WellId", typeof(string));
                }

                // Start reading from the second row if the first row contains headers
                int startRow = hasHeaderRow ? 2 : 1;

                // Every row inside the used range is added, including blank rows, which
                // ProcessExcelData filters out later.
                for (int rowNum = startRow; rowNum <= worksheet.Dimension.End.Row; rowNum++)
                {
                    DataRow row = dataTable.NewRow();

                    // Add values to the DataRow per column, checking for null values
                    for (int columnIndex = 1; columnIndex <= worksheet.Dimension.End.Column; columnIndex++)
                    {
                        // The column count is at least the sheet's used width, so every sheet cell
                        // in the row has a target column.
                        if (columnIndex <= dataTable.Columns.Count)
                        {
                            ExcelRange cell = worksheet.Cells[rowNum, columnIndex];
                            // Check if the cell value is null and set it to an empty string
                            row[columnIndex - 1] = (cell.Value == DBNull.Value) ? "" : cell.Text;
                        }
                    }
                    // Added even when all its cells are empty.
                    dataTable.Rows.Add(row);
                }
            }

            return dataTable;
        }

        /// <summary>
        /// Fills WellId for each row that has a serial number by matching its "Well" text against
        /// the local Well table's WellNumber. A name that is not found is created through
        /// CreateNewWellRecord, then the table is re-read and matched again. If it still does not
        /// match, WellId is left empty.
        /// </summary>
        public async Task<DataTable> ProcessAndUpdateExcelData(string excelFilePath)
        {
            // The sheet must have columns headed "Serial Number" and "Well"; otherwise the row
            // indexer below throws and the import stops.
            DataTable dt = ReadExcelFile(excelFilePath);

            // Get the Well data from the database
            DataTable wellData = RetrieveValuesForCombo("SELECT DISTINCT * FROM Well");



            // Loop through each row in the Excel data and update 'wellname' column
            foreach (DataRow row in dt.Rows)
            {
                // EPPlus includes formatted blank rows in the range; a row with no serial number
                // gets no well lookup, so no nameless well is created.
                if (string.IsNullOrWhiteSpace(row["Serial Number"].ToString()))
                    continue;
                // Compared as exact, case-sensitive text; " W1" and "W1" are different wells.
                string wellNameFromExcel = row["Well"].ToString();
                DataRow matchingWellRecord = null;

                // Assuming wellData is a collection of DataRow containing the well data
                if (wellData != null && wellData.Rows.Count > 0)
                {
                    // First match wins when several wells share a number.
                    matchingWellRecord = wellData.AsEnumerable().FirstOrDefault(item => item["WellNumber"].ToString() == wellNameFromExcel);
                }

                if (matchingWellRecord != null)
                {
                    // Well exists, update the 'wellname' column with the well ID
                    row["WellId"] = matchingWellRecord["WellId"];
                }
                else
                {
                    // Create a new well record if it doesn't exist
                    await CreateNewWellRecord(wellNameFromExcel);
                    // Re-read after the creation attempt, because CreateNewWellRecord inserts the
                    // new well locally only when the server accepts it.
                    wellData = RetrieveValuesForCombo("SELECT DISTINCT * FROM Well");

                    // Check if the well data is refreshed correctly
                    if (wellData != null && wellData.Rows.Count > 0)
                    {
                        matchingWellRecord = wellData.AsEnumerable().FirstOrDefault(item => item["WellNumber"].ToString() == wellNameFromExcel);
                    }

                    // Update the newly created well ID if found
                    if (matchingWellRecord != null)
                    {
                        row["WellId"] = matchingWellRecord["WellId"];
                    }
                }

                // Set matchingWellRecord back to null for the next iteration
                matchingWellRecord = null;
            }

            return dt;
        }


        /// <summary>
        /// Creates a well on the server for the current rig and client. For each item in the
        /// server's reply, it inserts a local Well row with WellId 0 and the new SyncId, then sets
        /// WellId to the server's EntityId. It does nothing when offline, and only shows a message
        /// box on an HTTP error.
        /// </summary>
        private async Task CreateNewWellRecord(string wellName)
        {
            FetchData data = new FetchData();

            // Rig and client are read from the combo boxes of a newly constructed FetchData
            // instance.
            int rigId = Convert.ToInt32(data.CmboRig.SelectedValue);

            int clientId = Convert.ToInt32(data.CmboClient.SelectedValue);

            DateTime dateTime = DateTime.Now;
            string userId = LoginModel.ID;

            // Check for internet connection
            if (Classes.InternetChecker.CheckForInternetConnection())
            {
                // The SyncId is one above the highest numeric SyncId in the local Well table.
                int newSyncId = await GetNextSyncIdAsync();

                // Create well object
                var wellData = new
                {
                    WellList = new List<APIResponses.WellResponse.WellList>
                    {
                        new APIResponses.WellResponse.WellList
                        {
                            // 0 because the server assigns the real ID; it comes back as EntityId
                            // in the response.
                            WellId = 0,
                            WellNUmber = wellName,
                            RigId = rigId,
                            ClientID = clientId,
                            CreatedOn = dateTime,
                            ModifiedOn = dateTime,
                            CreatedBy = userId,
                            ModifiedBy = userId,
                            SyncId = newSyncId.ToString()
                        }
                    }
                };

                using (HttpClient httpClient = new HttpClient())
                {
                    // Serialize well data to JSON
                    var json = JsonConvert.SerializeObject(wellData);

                    // Posts to the well save endpoint built from the same IP setting as the other
                    // calls.
                    string apiUrl = Settings.Default.IP + "/api/Well/saveWellForMobile";

                    // Prepare HTTP content
                    var content = new StringContent(
                        json,
                        System.Text.Encoding.UTF8,
                        "application/json"
                    );

                    // Send HTTP POST request to create new record
                    HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);

                    // On a non-success status no local row is inserted, so the caller's second
                    // lookup finds nothing and the row's WellId stays empty.
                    if (response.IsSuccessStatusCode)
                    {
                        // Read response content
                        string responseContent = await response.Content.ReadAsStringAsync();

                        // Parse JSON response
                        var responseObject = JsonConvert.DeserializeObject<List<APIResponses.SyncResponse>>(responseContent);

                        // One local insert and one ID update run for each item in the response
                        // list.
                        foreach (var responseItem in responseObject)
                        {
                            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                            {
                                await connection.OpenAsync();
                                // Inserted with WellId 0 and status 'SYNCED'; the update below
                                // replaces the 0 with the server's ID, matched by SyncId.
                                string insertQuery = "INSERT INTO Well (WellId,WellNUmber, RigId, CreatedOn, ModifiedOn, CreatedBy, ModifiedBy, SyncId,SyncStatus) VALUES (@WellId,@WellNUmber, @RigId, @CreatedOn, @ModifiedOn, @CreatedBy, @ModifiedBy, @SyncId,@SyncStatus)";
                                using (SQLiteCommand command = new SQLiteCommand(insertQuery, connection))
                                {
                                    command.Parameters.AddWithValue("@WellId", 0);
                                    command.Parameters.AddWithValue("@WellNUmber", wellName);
                                    command.Parameters.AddWithValue("@RigId", rigId);
                                    command.Parameters.AddWithValue("@CreatedOn", dateTime);
                                    command.Parameters.AddWithValue("@ModifiedOn", dateTime);
                                    command.Parameters.AddWithValue("@CreatedBy", userId);
                                    command.Parameters.AddWithValue("@ModifiedBy", userId);
                                    command.Parameters.AddWithValue("@SyncId", newSyncId);
                                    command.Parameters.AddWithValue("@SyncStatus", "SYNCED");
                                    await command.ExecuteNonQueryAsync();
                                }
                            }
                            var well = responseItem;
                            int entityId = well.EntityId;
                            // UpdateWellIdInDatabase is async void, so this loop does not wait for
                            // it; its errors are shown by its own message box.
                            UpdateWellIdInDatabase(well.SyncId, entityId);

                        }
                        // Refresh comboboxes with updated data from the database
                        Well = RetrieveValuesForCombo($"SELECT DISTINCT * FROM Well");
                    }
                    else
                    {
                        // Handle HTTP error
                        MessageBox.Show($"Error: {response.StatusCode} - {response.ReasonPhrase}");
                    }
                }
            }
        }



        /// <summary>
        /// Returns one more than the highest SyncId in Well, read as an integer. Example: a highest
        /// value of 12 gives 13; an empty table returns NULL, which reads as 0 and gives 1.
        /// </summary>
        private async Task<int> GetNextSyncIdAsync()
        {
            int maxSyncId = 0;

            // Retrieve the maximum SyncId from the local SQLite database using async data retrieval
            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                string query = "SELECT MAX(CAST(SyncId AS INT)) FROM Well";
                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    // Execute the query asynchronously and handle the result
                    object result = await command.ExecuteScalarAsync();
                    // MAX over no rows comes back as DBNull, so the value is parsed only when
                    // present.
                    if (result != DBNull.Value && result != null)
                    {
                        string syncIdString = result.ToString(); // Convert to string explicitly
                        int parsedSyncId;
                        if (int.TryParse(syncIdString, out parsedSyncId))
                        {
                            maxSyncId = parsedSyncId;
                        }
                    }
                }
            }

            // Increment the maximum SyncId to generate the next SyncId
            return maxSyncId + 1;
        }


        /// <summary>
        /// Sets WellId to the server's ID on every Well row whose SyncId equals syncid. Declared
        /// async void, so callers cannot await it, and a failure only shows a message box.
        /// </summary>
        public async void UpdateWellIdInDatabase(int syncid, int entityId)
        {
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
        /// Inserts one inspection row as 'NOT SYNCED' with the current time and user. JobNo comes
        /// from the current job selection, and ItemtypeId, StandardId, SubcategoryId and
        /// ServiceCategoriesId always get the fixed values 360, 1440, 24 and 7, whatever the item
        /// holds. Comments and every *Text field turn null into an empty string; the other fields
        /// are passed as they are.
        /// </summary>
        private void InsertIntoDatabase(APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList item)
        {
            // The column list and the parameter list must stay in the same set, because each @name
            // is bound by name below.
            string query = @"
            INSERT INTO Pipe_Item_Inspections (
            PipeItemInspectionId, SerialNumber, LenghtInFeet, IDCoatingConditior, ODCond_STNS,
            RemWallthick, FinalClass, ShoulWidth_CBORETHICK, Dept, Diameter, BoxToolJointTongSpace,
            BoxToolJointBevelDia, BoxToolJointConnLeng, BoxOD, Comments, BoxToolJointHBCond, HeatCheck,
            BoxCond, BoxToolJointMPIUTSlipAndUpset, ID, PinToolJointTongSpace, PinToolJointBevelDia,
            PinToolJointConnLength, PinNoseDia, PinCylDia, Lead, Necklength, PinToolJointHBCond,
            PinCond, PinToolJointMPIUTSlipAndUpset, JobNo, InspectorId, ItemtypeId, StandardId,
            PipeDetailId, SubcategoryId, WellId, ServiceCategoriesId, LenghtInFeetText, RemWallthickText,
            ShoulWidth_CBORETHICKText, DeptText, DiameterText, BoxToolJointTongSpaceText,
            BoxToolJointBevelDiaText, BoxToolJointConnLengText, BoxODText, IDText, PinToolJointTongSpaceText,
            PinToolJointBevelDiaText, PinToolJointConnLengthText, PinNoseDiaText, PinCylDiaText, LeadText,
            NecklengthText, SyncId, CreatedOn, ModifiedOn, CreatedBy, ModifiedBy, SyncStatus
        ) VALUES (
            @PipeItemInspectionId, @SerialNumber, @LenghtInFeet, @IDCoatingConditior, @ODCond_STNS,
            @RemWallthick, @FinalClass, @ShoulWidth_CBORETHICK, @Dept, @Diameter, @BoxToolJointTongSpace,
            @BoxToolJointBevelDia, @BoxToolJointConnLeng, @BoxOD, @Comments, @BoxToolJointHBCond, @HeatCheck,
            @BoxCond, @BoxToolJointMPIUTSlipAndUpset, @ID, @PinToolJointTongSpace, @PinToolJointBevelDia,
            @PinToolJointConnLength, @PinNoseDia, @PinCylDia, @Lead, @Necklength, @PinToolJointHBCond,
            @PinCond, @PinToolJointMPIUTSlipAndUpset, @JobNo, @InspectorId, @ItemtypeId, @StandardId,
            @PipeDetailId, @SubcategoryId, @WellId, @ServiceCategoriesId, @LenghtInFeetText, @RemWallthickText,
            @ShoulWidth_CBORETHICKText, @DeptText, @DiameterText, @BoxToolJointTongSpaceText,
            @BoxToolJointBevelDiaText, @BoxToolJointConnLengText, @BoxODText, @IDText, @PinToolJointTongSpaceText,
            @PinToolJointBevelDiaText, @PinToolJointConnLengthText, @PinNoseDiaText, @PinCylDiaText, @LeadText,
            @NecklengthText, @SyncId, @CreatedOn, @ModifiedOn, @CreatedBy, @ModifiedBy, @SyncStatus
        )";

            // Assuming DataAccess.ExecuteSQLParameterized is a method to execute parameterized queries
            var parameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@PipeItemInspectionId", item.PipeItemInspectionId),
                new SQLiteParameter("@SerialNumber", item.SerialNumber),
                new SQLiteParameter("@LenghtInFeet", item.LenghtInFeet),
                new SQLiteParameter("@IDCoatingConditior", item.IDCoatingConditior),
                  new SQLiteParameter("@ODCond_STNS", item.ODCond_STNS),
                new SQLiteParameter("@RemWallthick", item.RemWallthick),
                new SQLiteParameter("@FinalClass", item.FinalClass),
                new SQLiteParameter("@ShoulWidth_CBORETHICK", item.ShoulWidth_CBORETHICK),
                new SQLiteParameter("@Dept", item.Dept),
                new SQLiteParameter("@Diameter", item.Diameter),
                  new SQLiteParameter("@BoxToolJointTongSpace", item.BoxToolJointTongSpace),
                new SQLiteParameter("@BoxToolJointBevelDia", item.BoxToolJointBevelDia),
                new SQLiteParameter("@BoxToolJointConnLeng", item.BoxToolJointConnLeng),
                new SQLiteParameter("@BoxOD", item.BoxOD),
                new SQLiteParameter("@Comments", item.Comments ?? string.Empty),  // Handle null
                new SQLiteParameter("@BoxToolJointHBCond", item.BoxToolJointHBCond),
                new SQLiteParameter("@HeatCheck", item.HeatCheck),
                new SQLiteParameter("@BoxCond", item.BoxCond),
                new SQLiteParameter("@BoxToolJointMPIUTSlipAndUpset", item.BoxToolJointMPIUTSlipAndUpset),
                new SQLiteParameter("@ID", item.ID),
                new SQLiteParameter("@PinToolJointTongSpace", item.PinToolJointTongSpace),
                new SQLiteParameter("@PinToolJointBevelDia", item.PinToolJointBevelDia),
                new SQLiteParameter("@PinToolJointConnLength", item.PinToolJointConnLength),
                new SQLiteParameter("@PinNoseDia", item.PinNoseDia),
                new SQLiteParameter("@PinCylDia", item.PinCylDia),
                new SQLiteParameter("@Lead", item.Lead),
                new SQLiteParameter("@Necklength", item.Necklength),
                new SQLiteParameter("@PinToolJointHBCond", item.PinToolJointHBCond),
                new SQLiteParameter("@PinCond", item.PinCond),
                new SQLiteParameter("@PinToolJointMPIUTSlipAndUpset", item.PinToolJointMPIUTSlipAndUpset),
                new SQLiteParameter("@JobNo", Convert.ToInt32(Classes.Validations.ComboJobID)),
                new SQLiteParameter("@InspectorId", item.InspectorId),
                new SQLiteParameter("@ItemtypeId", Convert.ToInt32(360)),
                new SQLiteParameter("@StandardId", Convert.ToInt32(1440)),
                new SQLiteParameter("@PipeDetailId", item.PipeDetailId),
                new SQLiteParameter("@SubcategoryId", Convert.ToInt32(24)),
                new SQLiteParameter("@WellId", item.WellId),
                new SQLiteParameter("@ServiceCategoriesId", Convert.ToInt32(7)),
                new SQLiteParameter("@LenghtInFeetText", item.LenghtInFeetText ?? string.Empty),  // Handle null
                new SQLiteParameter("@RemWallthickText", item.RemWallthickText ?? string.Empty),  // Handle null
                new SQLiteParameter("@ShoulWidth_CBORETHICKText", item.ShoulWidth_CBORETHICKText ?? string.Empty),  // Handle null
                new SQLiteParameter("@DeptText", item.DeptText ?? string.Empty),  // Handle null
                new SQLiteParameter("@DiameterText", item.DiameterText ?? string.Empty),  // Handle null
                new SQLiteParameter("@BoxToolJointTongSpaceText", item.BoxToolJointTongSpaceText ?? string.Empty),  // Handle null
                new SQLiteParameter("@BoxToolJointBevelDiaText", item.BoxToolJointBevelDiaText ?? string.Empty),  // Handle null
                new SQLiteParameter("@BoxToolJointConnLengText", item.BoxToolJointConnLengText ?? string.Empty),  // Handle null
                new SQLiteParameter("@BoxODText", item.BoxODText ?? string.Empty),  // Handle null
                new SQLiteParameter("@IDText", item.IDText ?? string.Empty),  // Handle null
                new SQLiteParameter("@PinToolJointTongSpaceText", item.PinToolJointTongSpaceText ?? string.Empty),  // Handle null
                new SQLiteParameter("@PinToolJointBevelDiaText", item.PinToolJointBevelDiaText ?? string.Empty),  // Handle null
                new SQLiteParameter("@PinToolJointConnLengthText", item.PinToolJointConnLengthText ?? string.Empty),  // Handle null
                new SQLiteParameter("@PinNoseDiaText", item.PinNoseDiaText ?? string.Empty),  // Handle null
                new SQLiteParameter("@PinCylDiaText", item.PinCylDiaText ?? string.Empty),  // Handle null
                new SQLiteParameter("@LeadText", item.LeadText ?? string.Empty),  // Handle null
                new SQLiteParameter("@NecklengthText", item.NecklengthText ?? string.Empty),  // Handle null
                new SQLiteParameter("@SyncId", item.SyncId),
                new SQLiteParameter("@CreatedOn", DateTime.Now.ToString()),
                new SQLiteParameter("@ModifiedOn", DateTime.Now.ToString()),
                new SQLiteParameter("@CreatedBy", LoginModel.ID),
                new SQLiteParameter("@ModifiedBy", LoginModel.ID),
                new SQLiteParameter("@SyncStatus", "NOT SYNCED")
            };

            // Runs synchronously through DataAccess; any error propagates to the caller, which in
            // the paste path is swallowed by its empty catch.
            DataAccess.ExecuteSQLParameterized(query, parameters);
        }

        /// <summary>
        /// Inserts one Well row from a WellResponse item, always with status 'SYNCED'; ClientID is
        /// not stored.
        /// </summary>
        private void InsertWellIntoDatabase(APIResponses.WellResponse.WellList item)
        {
            List<SQLiteParameter> paramlist = new List<SQLiteParameter>();
            string query = "INSERT INTO Well (WellId,WellNUmber, RigId, CreatedOn, ModifiedOn, CreatedBy, ModifiedBy, SyncId,SyncStatus) VALUES (@WellId,@WellNUmber, @RigId, @CreatedOn, @ModifiedOn, @CreatedBy, @ModifiedBy, @SyncId,@SyncStatus)";

            // Bind the parameters
            paramlist.Add(new SQLiteParameter("@WellId", item.WellId));
            paramlist.Add(new SQLiteParameter("@WellNUmber", item.WellNUmber));
            paramlist.Add(new SQLiteParameter("@RigId", item.RigId));
            paramlist.Add(new SQLiteParameter("@CreatedOn", item.CreatedOn));
            paramlist.Add(new SQLiteParameter("@ModifiedOn", item.ModifiedOn));
            paramlist.Add(new SQLiteParameter("@CreatedBy", item.CreatedBy));
            paramlist.Add(new SQLiteParameter("@ModifiedBy", item.ModifiedBy));
            paramlist.Add(new SQLiteParameter("@SyncId", item.SyncId));
            paramlist.Add(new SQLiteParameter("@SyncStatus", "SYNCED"));
            DataAccess.ExecuteSQLParameterized(query, paramlist);

        }

        /// <summary>
        /// Turns each table row into an inspection object by reading fixed Excel header names. A
        /// header missing from the sheet makes the row indexer throw, which ends the whole import.
        /// </summary>
        private List<APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList> ConvertDataTableToList(DataTable table)
        {
            var itemList = new List<APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList>();

            foreach (DataRow row in table.Rows)
            {
                // WellId uses the value set by ProcessAndUpdateExcelData when it parses as a
                // number, and 0 otherwise. Example: "17" gives 17, while an empty or DBNull value
                // gives 0.
                var item = new APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList()
                {
                    // Initialize from Well and WellId columns
                    WellNUmber = row["Well"].ToString(),
                    WellId = row["WellId"] != DBNull.Value && long.TryParse(row["WellId"].ToString(), out long wellId) ? wellId : 0,

                    // Mapping the known columns from DataTable
                    SerialNumber = row["Serial Number"].ToString(),
                    LenghtInFeet = row["Length in Feet"].ToString(),
                    IDCoatingConditior = row["ID Coating Conditior"].ToString(),
                    ODCond_STNS = row["ODCOND / STNS"].ToString(),
                    FinalClass = row["Final Class"].ToString(),
                    RemWallthick = row["Rem Wall Thickness"].ToString(),
                    ShoulWidth_CBORETHICK = row["Shoul Width/C'Bore Thick"].ToString(),
                    Dept = row["Depth"].ToString(),
                    Diameter = row["Diameter"].ToString(),
                    BoxToolJointTongSpace = row["Tong Space"].ToString(),
                    BoxToolJointBevelDia = row["Bevel Dia"].ToString(),
                    BoxToolJointConnLeng = row["Conn Length"].ToString(),
                    BoxOD = row["Box OD"].ToString(),
                    BoxToolJointHBCond = row["HB Cond"].ToString(),
                    HeatCheck = row["Heat Check"].ToString(),
                    BoxCond = row["Box Cond"].ToString(),
                    BoxToolJointMPIUTSlipAndUpset = row["MPI/UI Slip and Upset"].ToString(),
                    ID = row["ID"].ToString(),
                    PinToolJointTongSpace = row["Pin Tong Space"].ToString(),
                    PinToolJointBevelDia = row["Pin Bevel Dia"].ToString(),
                    PinToolJointConnLength = row["Pin Conn Length"].ToString(),
                    PinNoseDia = row["Pin Nose Dia"].ToString(),
                    PinCylDia = row["Pin Cyl Dia"].ToString(),
                    Lead = row["Pin Lead"].ToString(),
                    Necklength = row["Pin Neck Length"].ToString(),
                    PinToolJointHBCond = row["Pin HB Cond"].ToString(),
                    PinCond = row["Pin Cond"].ToString(),
                    PinToolJointMPIUTSlipAndUpset = row["Pin MPI/UI Slip and Upset"].ToString(),
                    Comments = row["Comments"].ToString()
                };

                // PipeItemInspectionId and SyncId are left at their defaults; ProcessExcelData
                // assigns SyncId before inserting.
                itemList.Add(item);
            }

            return itemList;
        }
        /// <summary>
        /// Opens the edit dialog on a copy of the selected row, with a new SyncId, ID 0 and an
        /// empty serial number, and reloads the grid after it closes. When online, copying is
        /// refused while unsynced or deleted-marked rows exist, the same rule as editing. An empty
        /// DisplayList or a non-numeric SyncId makes the SyncId step throw, and this handler has no
        /// catch.
        /// </summary>
        private void PipeItemCopyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Computed before the connectivity test, which decides whether the result is used.
            bool checker = CheckForNotSyncedRecords();


            if (Classes.InternetChecker.CheckForInternetConnection())
            {
                if (!checker)
                {
                    if (MyDataGrid.SelectedItem != null)
                    {
                        // Clone the selected object
                        APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList originalObject = MyDataGrid.SelectedItem as APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList;

                        // Serialize the original object to JSON
                        string json = JsonConvert.SerializeObject(originalObject);

                        // Deserialize the JSON string to create a clone
                        APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList clonedObject = JsonConvert.DeserializeObject<APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList>(json);

                        // Set the new SyncId and clear the SerialNumber
                        long newId = DisplayList.Max(item => long.Parse(item.SyncId)) + 1;
                        // Example: SyncIds "4" and "9" give "10".
                        string newIdString = newId.ToString();
                        clonedObject.SyncId = newIdString;
                        // 0 marks the copy as never sent to the server.
                        clonedObject.PipeItemInspectionId = 0;
                        clonedObject.SerialNumber = string.Empty;

                        // Pass the cloned object to the ItemInspectionEdit dialog
                        ItemInspectionEdit dialog = new ItemInspectionEdit(clonedObject);
                        // Set to 1, as btnAddNew_Click does for a new row.
                        dialog.Checker = 1;

                        // Show the dialog
                        dialog.ShowDialog();

                        // Reloaded after the modal dialog closes, so the copy appears only if the
                        // dialog stored it.
                        DisplayList = FetchDataFromSQLiteForGrid();
                        MyDataGrid.ItemsSource = DisplayList;
                        lblSync.Content = "Synced Items : " + SyncedCount("Select Count(SyncStatus) as COUNT from Pipe_Item_Inspections Where SyncStatus='SYNCED'").ToString() + " of " + SyncedCount("Select Count(SyncStatus) as COUNT from Pipe_Item_Inspections").ToString();
                    }
                }
                else
                {
                    VelteVel.Classes.MyMessage.Show("Warning", "Please Sync Data First!!", "OK");

                }
            }
            else
            {
                // Offline path: no unsynced check, and only the grid is reloaded afterwards; the
                // sync label is not updated.
                if (MyDataGrid.SelectedItem != null)
                {
                    // Clone the selected object
                    APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList originalObject = MyDataGrid.SelectedItem as APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList;

                    // Serialize the original object to JSON
                    string json = JsonConvert.SerializeObject(originalObject);

                    // Deserialize the JSON string to create a clone
                    APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList clonedObject = JsonConvert.DeserializeObject<APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList>(json);

                    // Set the new SyncId and clear the SerialNumber
                    long newId = DisplayList.Max(item => long.Parse(item.SyncId)) + 1;
                    string newIdString = newId.ToString();
                    clonedObject.SyncId = newIdString;
                    clonedObject.PipeItemInspectionId = 0;
                    clonedObject.SerialNumber = string.Empty;

                    // Pass the cloned object to the ItemInspectionEdit dialog
                    ItemInspectionEdit dialog = new ItemInspectionEdit(clonedObject);
                    dialog.Checker = 1;

                    // Show the dialog
                    dialog.ShowDialog();

                    DisplayList = FetchDataFromSQLiteForGrid();
                    MyDataGrid.ItemsSource = DisplayList;
                }
            }

        }
    }
}
