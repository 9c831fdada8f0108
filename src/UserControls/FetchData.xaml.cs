/*
 * Downloads reference and inspection data over HTTP and stores it in local SQLite tables, scoped
 * by a client, rig and job picked in three cascading combo boxes. BtnFetch_Click shows a 13-step
 * progress overlay and awaits MainTrigger, which saves the selection to FetchDataParam, asks for
 * confirmation, checks connectivity and then awaits the fetch methods in a fixed order. Each fetch
 * method passes its table to ClearDataBase.DeleteTable, sends one GET, deserializes the JSON and
 * inserts one parameterized row per list entry. The shared Number field carries each method's row
 * count to the message shown after it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using VelteVel.Classes;
using VelteVel.APIResponses;
using static VelteVel.APIResponses.WellResponse;
using VelteVel.Forms;
using System.Windows.Threading;
using Newtonsoft.Json.Linq;

namespace VelteVel.UserControls
{
    /// <summary>
    /// Interaction logic for FetchData.xaml
    /// </summary>
    public partial class FetchData : UserControl
    {

        #region Paramertes
        /// <summary>
        /// Row counter shared by the fetch methods. Each one resets it to 0 and increments it per
        /// list entry, and MainTrigger reads it right after the call, so a message must follow its
        /// own call before the next fetch resets the field. InspectorsApi declares a local of the
        /// same name, so its count never reaches this field.
        /// </summary>
        int Number = 0;
        int counter = 0;
        /// <summary>
        /// Denominator of the progress percentage, set by ShowLoading; completedSteps counts the
        /// UpdateLoadingStep calls made since then.
        /// </summary>
        int totalSteps = 0;
        int completedSteps = 0;
        /// <summary>
        /// Read once from the job combo in the constructor and not updated when the selection
        /// changes later.
        /// </summary>
        public int JobNo;
        DispatcherTimer loadingTimer;
        #endregion

        /// <summary>
        /// The order here matters: the client list must be bound before LoadCombos runs, because
        /// LoadCombos selects the saved client by value and needs that value among the combo's
        /// items.
        /// </summary>
        public FetchData()
        {
            InitializeComponent();
            // If no job is selected yet, Convert.ToInt32 turns the null SelectedValue into 0.
            JobNo = Convert.ToInt32(CmboJob.SelectedValue);
            ComboFiller("Select * from Clients", CmboClient, "ClientName", "ClientID");
            LoadCombos();
        }


        /// <summary>
        /// Binds a combo box to the rows of a query. displaymember and valuemember must be column
        /// names in the result, since they become DisplayMemberPath and SelectedValuePath. On any
        /// exception the message is shown and the combo keeps its previous items.
        /// </summary>
        public void ComboFiller(string query, ComboBox combobox, string displaymember, string valuemember)
        {

            try
            {
                DataTable dt = new DataTable();
                dt = DataAccess.GetDataTable(query);
                combobox.DisplayMemberPath = displaymember;
                combobox.SelectedValuePath = valuemember;
                combobox.DataContext = dt;
                // The items are the DataRowView rows of DefaultView, so SelectedValue yields the
                // valuemember column of the selected row.
                combobox.ItemsSource = dt.DefaultView;
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception", ex.Message, "Error", 0);
            }
        }

        #region Pipe Item Inspection API
        /// <summary>
        /// Fetches inspection rows for the selected rig and job. When the list deserializes, it
        /// inserts them and switches the host MainMenu to the PipeItemInspection view. The table is
        /// passed to DeleteTable before the request, whatever the request's outcome. A non-success
        /// status or a null body or list only shows a message, while network or parse exceptions
        /// propagate to the caller.
        /// </summary>
        private async Task PipeItemsInspectionApi()
        {

            ClearDataBase.DeleteTable("Pipe_Item_Inspections");
            Number = 0;
            // Both ids are read from the combos at call time; a null selection converts to 0 and
            // is sent as-is.
            string apiUrl = Properties.Settings.Default.IP + "/api/PipeItemInspections/getPipeItemInspectionsForMobile?rigId=" + Convert.ToInt32(CmboRig.SelectedValue) + "&jobNo=" + (Convert.ToInt32(CmboJob.SelectedValue));
            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                // Any status outside 200–299 shows the code and reason phrase and inserts nothing.
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    var InspectionData = JsonConvert.DeserializeObject<PipeItemInspectionResponse.Root>(responseContent);
                    // Both the root and its list must be non-null; an empty list passes this
                    // check.
                    if (InspectionData != null && InspectionData.Pipe_Item_InspectionscsList != null)
                    {
                        foreach (PipeItemInspectionResponse.PipeItemInspectionscsList Inspection in InspectionData.Pipe_Item_InspectionscsList)
                        {
                            Number++;
                            {
                                // Every @name in VALUES must have a matching SQLiteParameter
                                // below, in the same position as its column, so adding a column
                                // means touching the column list, the VALUES list and the
                                // parameter list.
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

                                // Properties are passed as deserialized, with no null
                                // substitution. SyncStatus is the exception: it is always written
                                // as the literal SYNCED, so every downloaded row starts in that
                                // state.
                                List<SQLiteParameter> paramlist = new List<SQLiteParameter>
                            {
                                new SQLiteParameter("@PipeItemInspectionId", Inspection.PipeItemInspectionId),
                                new SQLiteParameter("@SerialNumber", Inspection.SerialNumber),
                                new SQLiteParameter("@LenghtInFeet", Inspection.LenghtInFeet),
                                new SQLiteParameter("@IDCoatingConditior", Inspection.IDCoatingConditior),
                                new SQLiteParameter("@ODCond_STNS", Inspection.ODCond_STNS),
                                new SQLiteParameter("@RemWallthick", Inspection.RemWallthick),
                                new SQLiteParameter("@FinalClass", Inspection.FinalClass),
                                new SQLiteParameter("@ShoulWidth_CBORETHICK", Inspection.ShoulWidth_CBORETHICK),
                                new SQLiteParameter("@Dept", Inspection.Dept),
                                new SQLiteParameter("@Diameter", Inspection.Diameter),
                                new SQLiteParameter("@BoxToolJointTongSpace", Inspection.BoxToolJointTongSpace),
                                new SQLiteParameter("@BoxToolJointBevelDia", Inspection.BoxToolJointBevelDia),
                                new SQLiteParameter("@BoxToolJointConnLeng", Inspection.BoxToolJointConnLeng),
                                new SQLiteParameter("@BoxOD", Inspection.BoxOD),
                                new SQLiteParameter("@Comments", Inspection.Comments),
                                new SQLiteParameter("@BoxToolJointHBCond", Inspection.BoxToolJointHBCond),
                                new SQLiteParameter("@HeatCheck", Inspection.HeatCheck),
                                new SQLiteParameter("@BoxCond", Inspection.BoxCond),
                                new SQLiteParameter("@BoxToolJointMPIUTSlipAndUpset", Inspection.BoxToolJointMPIUTSlipAndUpset),
                                new SQLiteParameter("@ID", Inspection.ID),
                                new SQLiteParameter("@PinToolJointTongSpace", Inspection.PinToolJointTongSpace),
                                new SQLiteParameter("@PinToolJointBevelDia", Inspection.PinToolJointBevelDia),
                                new SQLiteParameter("@PinToolJointConnLength", Inspection.PinToolJointConnLength),
                                new SQLiteParameter("@PinNoseDia", Inspection.PinNoseDia),
                                new SQLiteParameter("@PinCylDia", Inspection.PinCylDia),
                                new SQLiteParameter("@Lead", Inspection.Lead),
                                new SQLiteParameter("@Necklength", Inspection.Necklength),
                                new SQLiteParameter("@PinToolJointHBCond", Inspection.PinToolJointHBCond),
                                new SQLiteParameter("@PinCond", Inspection.PinCond),
                                new SQLiteParameter("@PinToolJointMPIUTSlipAndUpset", Inspection.PinToolJointMPIUTSlipAndUpset),
                                new SQLiteParameter("@JobNo", Inspection.JobNo),
                                new SQLiteParameter("@InspectorId", Inspection.InspectorId),
                                new SQLiteParameter("@ItemtypeId", Inspection.ItemtypeId),
                                new SQLiteParameter("@StandardId", Inspection.StandardId),
                                new SQLiteParameter("@PipeDetailId", Inspection.PipeDetailId),
                                new SQLiteParameter("@SubcategoryId", Inspection.SubcategoryId),
                                new SQLiteParameter("@WellId", Inspection.WellId),
                                new SQLiteParameter("@ServiceCategoriesId", Inspection.ServiceCategoriesId),
                                new SQLiteParameter("@LenghtInFeetText", Inspection.LenghtInFeetText),
                                new SQLiteParameter("@RemWallthickText", Inspection.RemWallthickText),
                                new SQLiteParameter("@ShoulWidth_CBORETHICKText", Inspection.ShoulWidth_CBORETHICKText),
                                new SQLiteParameter("@DeptText", Inspection.DeptText),
                                new SQLiteParameter("@DiameterText", Inspection.DiameterText),
                                new SQLiteParameter("@BoxToolJointTongSpaceText", Inspection.BoxToolJointTongSpaceText),
                                new SQLiteParameter("@BoxToolJointBevelDiaText", Inspection.BoxToolJointBevelDiaText),
                                new SQLiteParameter("@BoxToolJointConnLengText", Inspection.BoxToolJointConnLengText),
                                new SQLiteParameter("@BoxODText", Inspection.BoxODText),
                                new SQLiteParameter("@IDText", Inspection.IDText),
                                new SQLiteParameter("@PinToolJointTongSpaceText", Inspection.PinToolJointTongSpaceText),
                                new SQLiteParameter("@PinToolJointBevelDiaText", Inspection.PinToolJointBevelDiaText),
                                new SQLiteParameter("@PinToolJointConnLengthText", Inspection.PinToolJointConnLengthText),
                                new SQLiteParameter("@PinNoseDiaText", Inspection.PinNoseDiaText),
                                new SQLiteParameter("@PinCylDiaText", Inspection.PinCylDiaText),
                                new SQLiteParameter("@LeadText", Inspection.LeadText),
                                new SQLiteParameter("@NecklengthText", Inspection.NecklengthText),
                                new SQLiteParameter("@SyncId", Inspection.SyncId),
                                new SQLiteParameter("@CreatedOn", Inspection.CreatedOn),
                                new SQLiteParameter("@ModifiedOn", Inspection.ModifiedOn),
                                new SQLiteParameter("@CreatedBy", Inspection.CreatedBy),
                                new SQLiteParameter("@ModifiedBy", Inspection.ModifiedBy),
                                new SQLiteParameter("@SyncStatus", "SYNCED")
                            };

                                // One statement per list entry, so an entry that fails to insert
                                // throws out of the loop and the rows before it stay inserted.
                                DataAccess.ExecuteSQLParameterized(query, paramlist);
                            }
                        }


                        // Also reached for an empty list, in which case it reports 0 Record(s)
                        // Found and still switches views.
                        MyMessage.Show("Successfull", Number.ToString() + " Record(s) Found", "Done", 1);
                        PipeItemInspection pipeInspection = new PipeItemInspection();
                        // Window.GetWindow returns the window hosting this control. The view
                        // switch is skipped when that window is not a MainMenu or when the control
                        // is not in a window.
                        MainMenu mainMenu = Window.GetWindow(this) as MainMenu;
                        if (mainMenu != null)
                        {
                            mainMenu.contentControl.Content = pipeInspection;
                            mainMenu.StartFadeInAnimation(mainMenu.contentControl);
                        }
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error", 0);
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error", 0);
                }
            }
        }

        #endregion

        #region Inspectors API
        /// <summary>
        /// Fetches inspectors for the selected job into Inspector. Unlike the other fetch methods,
        /// it keeps a local counter, reports its own count and advances the progress step itself,
        /// but only on success. A job value of 0 or less shows Invalid jobNo without any request,
        /// yet the Inspector table has already been passed to DeleteTable by then.
        /// </summary>
        private async Task InspectorsApi()
        {
            // Shadows the Number field, so the field keeps the PipeRangesAPI count through this
            // call.
            int Number = 0;
            ClearDataBase.DeleteTable("Inspector");

            // A null job selection converts to 0 and fails this check.
            if (Convert.ToInt32(CmboJob.SelectedValue) > 0)
            {
                string apiUrl = Properties.Settings.Default.IP + "/api/insepector/getInspector?JobNo=" + Convert.ToInt32(CmboJob.SelectedValue);
                using (HttpClient httpClient = new HttpClient())
                {
                    HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                    if (response.IsSuccessStatusCode)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                        var InspectorData = JsonConvert.DeserializeObject<InspectorResponse.Root>(responseContent);
                        if (InspectorData != null && InspectorData.inspectorList != null)
                        {
                            foreach (var Inspector in InspectorData.inspectorList)
                            {
                                Number = Number + 1;
                                string query = "Insert into Inspector (InspectorID,InspectorName,Qualification,EmailAddress,SignatureUrl,SignatureThumbnailUrl) Values (@InspectorID,@InspectorName,@Qualification,@EmailAddress,@SignatureUrl,@SignatureThumbnailUrl)";
                                List<SQLiteParameter> paramlist = new List<SQLiteParameter>();
                                paramlist.Add(new SQLiteParameter("@InspectorID", Inspector.InspectorId));
                                // Null text fields are stored as empty strings here, whereas the
                                // location methods store DBNull in the same case.
                                paramlist.Add(new SQLiteParameter("@InspectorName", Inspector.InspectorName ?? string.Empty));
                                paramlist.Add(new SQLiteParameter("@Qualification", Inspector.Qualification ?? string.Empty));
                                paramlist.Add(new SQLiteParameter("@EmailAddress", Inspector.EmailAddress ?? string.Empty));
                                paramlist.Add(new SQLiteParameter("@SignatureUrl", Inspector.SignatureUrl ?? string.Empty));
                                paramlist.Add(new SQLiteParameter("@SignatureThumbnailUrl", Inspector.SignatureThumbnailUrl ?? string.Empty));
                                DataAccess.ExecuteSQLParameterized(query, paramlist);
                            }
                            MyMessage.Show("Inspectors", Number.ToString() + " Inspectors Fetched Successfully", "Done", 1);
                            // Counts toward the 13 steps set in BtnFetch_Click. On any failure
                            // branch it is skipped, so a run where only this fetch fails ends at
                            // 12 of 13, (int)(12/13.0*100) = 92%.
                            UpdateLoadingStep();
                        }
                        else
                        {
                            MyMessage.Show("Error", "Failed to deserialize JSON response or unexpected JSON structure.", "Error", 0);
                        }
                    }
                    else
                    {
                        MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error", 0);
                    }
                }
            }
            else
            {
                MyMessage.Show("Error", "Invalid jobNo.", "Error", 0);
            }
        }

        /// <summary>
        /// Wrapper for callers that cannot await. As async void it returns no Task, so its
        /// completion cannot be observed and exceptions from InspectorsApi are not returned to the
        /// caller.
        /// </summary>
        public async void GetInspectiorsAPI()
        {
            await InspectorsApi();
        }
        #endregion


        /// <summary>
        /// Fetches wells for the selected rig into the Well table and leaves the count in Number
        /// for MainTrigger's message. Unlike the inspector fetch, it has no guard on the id, so a
        /// missing rig selection sends rigId=0.
        /// </summary>
        private async Task WellsApi()
        {
            PipeItemInspection pipeItemInspection = new PipeItemInspection();
            ClearDataBase.DeleteTable("Well");
            Number = 0;
            int rigId = Convert.ToInt32(CmboRig.SelectedValue);
            string apiUrl = $"{Properties.Settings.Default.IP}/api/Well/getwellForMobile?rigId={rigId}";
            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    var WellsData = JsonConvert.DeserializeObject<WellResponse.Root>(responseContent);
                    if (WellsData != null && WellsData.WellList != null)
                    {
                        foreach (var WellDetail in WellsData.WellList)
                        {
                            Number++;
                            string query = "Insert into Well (WellId,WellNUmber,RigId,CreatedOn,ModifiedOn,CreatedBy,ModifiedBy,SyncId) Values(@WellId,@WellNUmber,@RigId,@CreatedOn,@ModifiedOn,@CreatedBy,@ModifiedBy,@SyncId)";
                            List<SQLiteParameter> paramlist = new List<SQLiteParameter>();
                            paramlist.Add(new SQLiteParameter("@WellId", WellDetail.WellId));
                            paramlist.Add(new SQLiteParameter("@WellNUmber", WellDetail.WellNUmber));
                            paramlist.Add(new SQLiteParameter("@RigId", WellDetail.RigId));
                            paramlist.Add(new SQLiteParameter("@CreatedOn", WellDetail.CreatedOn));
                            paramlist.Add(new SQLiteParameter("@ModifiedOn", WellDetail.ModifiedOn));
                            paramlist.Add(new SQLiteParameter("@CreatedBy", WellDetail.CreatedBy));
                            paramlist.Add(new SQLiteParameter("@ModifiedBy", WellDetail.ModifiedBy));
                            paramlist.Add(new SQLiteParameter("@SyncId", WellDetail.SyncId));
                            DataAccess.ExecuteSQLParameterized(query, paramlist);
                        }
                        pipeItemInspection.MyDataGrid.ItemsSource = WellsData.WellList;
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response or unexpected JSON structure.", "Error", 0);
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error", 0);
                }
            }
        }

        /// <summary>
        /// Restores the client, rig and job that MainTrigger saved in FetchDataParam, using only
        /// the first row. Each selection handler is called directly after its combo is set, so the
        /// next combo's items are loaded before its value is assigned. The rig list depends on the
        /// client, and the job list depends on both. With no saved row, all three combos are
        /// cleared.
        /// </summary>
        public void LoadCombos()
        {
            try
            {
                string query = "Select * from FetchDataParam";
                DataTable dt = DataAccess.GetDataTable(query);

                if (dt != null && dt.Rows.Count > 0)
                {
                    // The ids are also stored in the static Validations fields. The column names
                    // must match those MainTrigger inserts.
                    Validations.ComboJobID = Convert.ToInt32(dt.Rows[0]["jobNo"]);
                    Validations.ComboRigID = Convert.ToInt32(dt.Rows[0]["rigId"]);
                    Validations.ClientID = Convert.ToInt32(dt.Rows[0]["clientId"]);

                    // The rig handler must run before CmboJob.SelectedValue is set, because
                    // CmboClient_SelectionChanged clears the job selection and the job list is
                    // filled only by CmboRig_SelectionChanged.
                    CmboClient.SelectedValue = Validations.ClientID;
                    CmboClient_SelectionChanged(CmboClient, null);

                    CmboRig.SelectedValue = Validations.ComboRigID;
                    CmboRig_SelectionChanged(CmboRig, null);

                    CmboJob.SelectedValue = Validations.ComboJobID;

                }
                else
                {

                    // -1 means no item is selected, which leaves SelectedValue null, so
                    // BtnFetch_Click refuses to start until the user picks all three.
                    CmboClient.SelectedIndex = -1;
                    CmboRig.SelectedIndex = -1;
                    CmboJob.SelectedIndex = -1;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #region Pipe detail API
        /// <summary>
        /// Fetches all pipe details into PipeDetails, with no client, rig or job filter, and leaves
        /// the row count in Number. It neither reports nor advances progress itself. MainTrigger
        /// does both right after it returns, even when this method only showed an error.
        /// </summary>
        private async Task PipeDetailApi()
        {

            ClearDataBase.DeleteTable("PipeDetails");
            Number = 0;
            string apiUrl = Properties.Settings.Default.IP + "/api/PipeDetails/getPipeDetailsForMobile";
            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    var PipeDetailData = JsonConvert.DeserializeObject<PipeDetailResponse.Root>(responseContent);
                    if (PipeDetailData != null && PipeDetailData.PipeDetailsList != null)
                    {
                        foreach (var PipeDetail in PipeDetailData.PipeDetailsList)
                        {
                            Number++;
                            string query = "Insert into PipeDetails (PipeDetailId,PipeOD,Grade,Range,Weightlbft,NomWallThickness,ThreadConnections,ToolJointOD,ItemTypeId,CreatedBy,ModifiedBy,CreatedOn,ModifiedOn,SyncId) Values (@PipeDetailId,@PipeOD,@Grade,@Range,@Weightlbft,@NomWallThickness,@ThreadConnections,@ToolJointOD,@ItemTypeId,@CreatedBy,@ModifiedBy,@CreatedOn,@ModifiedOn,@SyncId)";
                            List<SQLiteParameter> paramlist = new List<SQLiteParameter>();
                            paramlist.Add(new SQLiteParameter("@PipeDetailId", PipeDetail.PipeDetailId));
                            paramlist.Add(new SQLiteParameter("@PipeOD", PipeDetail.PipeOD));
                            paramlist.Add(new SQLiteParameter("@Grade", PipeDetail.Grade));
                            paramlist.Add(new SQLiteParameter("@Range", PipeDetail.Range));
                            // The JSON property WeightlbOrft feeds the Weightlbft column; a rename
                            // on either side must be matched in this line and in the query text.
                            paramlist.Add(new SQLiteParameter("@Weightlbft", PipeDetail.WeightlbOrft));
                            paramlist.Add(new SQLiteParameter("@NomWallThickness", PipeDetail.NomWallThickness));
                            paramlist.Add(new SQLiteParameter("@ThreadConnections", PipeDetail.ThreadConnections));
                            paramlist.Add(new SQLiteParameter("@ToolJointOD", PipeDetail.ToolJointOD));
                            paramlist.Add(new SQLiteParameter("@ItemTypeId", PipeDetail.ItemTypeId));
                            paramlist.Add(new SQLiteParameter("@CreatedBy", PipeDetail.CreatedBy));
                            paramlist.Add(new SQLiteParameter("@ModifiedBy", PipeDetail.ModifiedBy));
                            paramlist.Add(new SQLiteParameter("@CreatedOn", PipeDetail.CreatedOn));
                            paramlist.Add(new SQLiteParameter("@ModifiedOn", PipeDetail.ModifiedOn));
                            paramlist.Add(new SQLiteParameter("@SyncId", PipeDetail.SyncId));
                            DataAccess.ExecuteSQLParameterized(query, paramlist);

                        }
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response or unexpected JSON structure.", "Error", 0);
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error", 0);
                }
            }
        }
        #endregion

        #region PipeRange API
        /// <summary>
        /// Fetches all pipe ranges into PipeRanges, each row keyed by PipeRangeId and linked to a
        /// PipeDetailId. As with PipeDetailApi, it leaves the count in Number for MainTrigger's
        /// message and neither reports nor advances progress itself.
        /// </summary>
        private async Task PipeRangesAPI()
        {
            ClearDataBase.DeleteTable("PipeRanges");
            Number = 0;
            string apiUrl = Properties.Settings.Default.IP + "/api/PipeRanges/getpipeRangesForMobile";
            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    var PipeRangeData = JsonConvert.DeserializeObject<PipeRangesResponse.Root>(responseContent);
                    if (PipeRangeData != null && PipeRangeData.PipeRangesList != null)
                    {
                        foreach (var pipeRange in PipeRangeData.PipeRangesList)
                        {
                            Number++;
                            string query = "Insert into PipeRanges (PipeRangeId,FieldName,MinRange,MaxRange,PipeDetailId,DisplayName,OrderBy) Values (@PipeRangeId,@FieldName,@MinRange,@MaxRange,@PipeDetailId,@DisplayName,@OrderBy ) ";
                            List<SQLiteParameter> paramlist = new List<SQLiteParameter>();
                            paramlist.Add(new SQLiteParameter("@PipeRangeId", pipeRange.PipeRangeId));
                            paramlist.Add(new SQLiteParameter("@FieldName", pipeRange.FieldName));
                            paramlist.Add(new SQLiteParameter("@MinRange", pipeRange.MinRange));
                            paramlist.Add(new SQLiteParameter("@MaxRange", pipeRange.MaxRange));
                            paramlist.Add(new SQLiteParameter("@PipeDetailId", pipeRange.PipeDetailId));
                            paramlist.Add(new SQLiteParameter("@DisplayName", pipeRange.DisplayName));
                            paramlist.Add(new SQLiteParameter("@OrderBy", pipeRange.OrderBy));

                            DataAccess.ExecuteSQLParameterized(query, paramlist);

                        }
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response or unexpected JSON structure.", "Error", 0);
                    }

                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error", 0);
                }
            }
        }
        #endregion

        /// <summary>
        /// Fetches locations for the selected rig into Locations. It advances one progress step and
        /// reports its count itself, but only when the list deserializes.
        /// </summary>
        public async Task ExLocationsAPI()
        {
            ClearDataBase.DeleteTable("Locations");
            Number = 0;
            string apiUrl = $"{Properties.Settings.Default.IP}/api/locations/getLocations?rigId={Convert.ToInt32(CmboRig.SelectedValue)}";
            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    LocationResponse.Root zoneResponse = JsonConvert.DeserializeObject<LocationResponse.Root>(responseContent);
                    if (zoneResponse != null && zoneResponse.LocationList != null)
                    {
                        foreach (var location in zoneResponse.LocationList)
                        {
                            Number++;

                            string query = @"
    INSERT INTO Locations (
        LocationId, LocationName, InternalRigLocationId, ClientId, ClientName, RigId, 
        RigName, SyncId, CreatedBy, CreatedOn, ModifiedBy, ModifiedOn
    ) VALUES (
        @LocationId, @LocationName, @InternalRigLocationId, @ClientId, @ClientName, @RigId, 
        @RigName, @SyncId, @CreatedBy, @CreatedOn, @ModifiedBy, @ModifiedOn
    )";

                            // Each ?? (object)DBNull.Value makes both operands object, so a null
                            // property is bound as a database NULL rather than as an empty string.
                            List<SQLiteParameter> paramList = new List<SQLiteParameter>
    {
        new SQLiteParameter("@LocationId", location.LocationId),
        new SQLiteParameter("@LocationName", location.LocationName ?? (object)DBNull.Value),
        new SQLiteParameter("@InternalRigLocationId", location.InternalRigLocationId),
        new SQLiteParameter("@ClientId", location.ClientId),
        new SQLiteParameter("@ClientName", location.ClientName ?? (object)DBNull.Value),
        new SQLiteParameter("@RigId", location.RigId),
        new SQLiteParameter("@RigName", location.RigName ?? (object)DBNull.Value),
        new SQLiteParameter("@SyncId", location.SyncId ?? (object)DBNull.Value),
        new SQLiteParameter("@CreatedBy", location.CreatedBy ?? (object)DBNull.Value),
        new SQLiteParameter("@CreatedOn", location.CreatedOn),
        new SQLiteParameter("@ModifiedBy", location.ModifiedBy ?? (object)DBNull.Value),
        new SQLiteParameter("@ModifiedOn", location.ModifiedOn)
    };

                            // Execute the parameterized query
                            DataAccess.ExecuteSQLParameterized(query, paramList);
                        }
                        // This is one of the three steps counted inside fetch methods, together
                        // with InspectorsApi and ExInternalRigLocationsAPI. The other ten come
                        // from MainTrigger, which gives the 13 that BtnFetch_Click passes to
                        // ShowLoading.
                        UpdateLoadingStep();
                        MyMessage.Show("Locations", Number.ToString() + "Locations Fetched Successfully", "Done", 1);
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error", 0);
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error", 0);
                }
            }
        }


        /// <summary>
        /// Fetches internal rig locations for all rigs, with no rig or job filter, into
        /// InternalRigLocations. The response model mixes lower-case and Pascal-case property
        /// names, so each parameter reads the property spelled as the model has it. Properties
        /// combined with ?? fall back to DBNull; the others, such as id, rigId, createdOn and
        /// modifiedOn, are passed as they come.
        /// </summary>
        public async Task ExInternalRigLocationsAPI()
        {
            ClearDataBase.DeleteTable("InternalRigLocations");
            Number = 0;
            string apiUrl = $"{Properties.Settings.Default.IP}/api/locations/getAllInternalRigLocations";
            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    InternalRigLocationResponse.Root zoneResponse = JsonConvert.DeserializeObject<InternalRigLocationResponse.Root>(responseContent);
                    if (zoneResponse != null && zoneResponse.InternalRigLocationList != null)
                    {
                        foreach (var location in zoneResponse.InternalRigLocationList)
                        {
                            Number++;

                            string query = @"
    INSERT INTO InternalRigLocations (
        Id, Name, RigTypeName, RigsTypeId, CreatedBy, SelectedRigTypes,
        CreatedOn, ModifiedBy, ModifiedOn, RigId, RigTypes, RigTypesId, SyncId
    ) VALUES (
        @Id, @Name, @RigTypeName, @RigsTypeId, @CreatedBy, @SelectedRigTypes,
        @CreatedOn, @ModifiedBy, @ModifiedOn, @RigId, @RigTypes, @RigTypesId, @SyncId
    )";

                            List<SQLiteParameter> paramList = new List<SQLiteParameter>
    {
        new SQLiteParameter("@Id", location.id),
        new SQLiteParameter("@Name", location.name ?? (object)DBNull.Value),
        new SQLiteParameter("@RigTypeName", location.RigTypeName ?? (object)DBNull.Value),
        new SQLiteParameter("@RigsTypeId", location.RigsTypeId),
        new SQLiteParameter("@CreatedBy", location.createdBy ?? (object)DBNull.Value),
        new SQLiteParameter("@SelectedRigTypes", location.SelectedRigTypes ?? (object)DBNull.Value),
        new SQLiteParameter("@CreatedOn", location.createdOn),
        new SQLiteParameter("@ModifiedBy", location.modifiedBy ?? (object)DBNull.Value),
        new SQLiteParameter("@ModifiedOn", location.modifiedOn),
        new SQLiteParameter("@RigId", location.rigId),
        new SQLiteParameter("@RigTypes", location.RigTypes ?? (object)DBNull.Value),
        new SQLiteParameter("@RigTypesId", location.RigTypesId ?? (object)DBNull.Value),
        new SQLiteParameter("@SyncId", location.syncId ?? (object)DBNull.Value)
    };

                            // Execute the parameterized query
                            DataAccess.ExecuteSQLParameterized(query, paramList);
                        }
                        UpdateLoadingStep();
                        MyMessage.Show("Internal Rig Locations", Number.ToString() + "Internal Rig Locations Fetched Successfully", "Done", 1);
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error", 0);
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error", 0);
                }
            }
        }


        #region Main Trigger Function

        /// <summary>
        /// Runs the full download for the selected client, rig and job. The selection is saved to
        /// Validations and FetchDataParam before the confirmation prompt, so it is kept even if the
        /// user declines. The API methods report HTTP and JSON failures themselves and return
        /// normally, so the sequence continues past them. An exception from any step skips the
        /// remaining steps and is shown by the catch.
        /// </summary>
        public async Task MainTrigger()
        {
            try
            {
                Validations.ComboJobID = Convert.ToInt32(CmboJob.SelectedValue);
                Validations.ComboRigID = Convert.ToInt32(CmboRig.SelectedValue);
                Validations.ClientID = Convert.ToInt32(CmboClient.SelectedValue);

                ClearDataBase.DeleteTable("FetchDataParam");
                // The values come from Convert.ToInt32, so the concatenated SQL holds only numeric
                // literals. FetchDataParam is passed to DeleteTable first, so that LoadCombos,
                // which reads only the first row, finds this selection.
                string query = "Insert into FetchDataParam (rigId,jobNo,clientId) Values (" + Convert.ToInt32(CmboRig.SelectedValue) + "," + Convert.ToInt32(CmboJob.SelectedValue) + "," + Convert.ToInt32(CmboClient.SelectedValue) + ")";
                DataAccess.ExecuteSQL(query);

                query = "Select * from Pipe_Item_Inspections where JobNo=" + Convert.ToInt32(CmboJob.SelectedValue);



                // The nullable result is compared with true, so both false and null cancel without
                // touching any table.
                bool? userConfirmed = MyMessage.ShowWithConfirmation("Confirmation", "Are you sure you want to fetch the data again? This will remove the existing data.", "Done");



                if (userConfirmed == true)
                {

                    // Connectivity is checked only once. A connection lost mid-sequence surfaces
                    // as an exception from the next request and lands in the catch below.
                    if (InternetChecker.CheckForInternetConnection() == true)
                    {
                        // Progress on a fully successful run: after PipeDetailApi it is 1 of 13,
                        // after PipeRangesAPI 2, after InspectorsApi 3, and after WellsApi 4,
                        // shown as (int)(4/13.0*100) = 30%.
                        await PipeDetailApi();
                        UpdateLoadingStep();
                        // Reads Number as PipeDetailApi left it. Because that method resets Number
                        // before its request, a failed request or a null list shows 0 here.
                        MyMessage.Show("Pipe Details", Number.ToString() + " Pipe Details Fetched Successfully", "Done", 1);
                        await PipeRangesAPI();
                        UpdateLoadingStep();
                        MyMessage.Show("Pipe Ranges", Number.ToString() + " Pipe Ranges Fetched Successfully", "Done", 1);
                        await InspectorsApi();
                        await WellsApi();
                        UpdateLoadingStep();
                        // WellsApi reset Number itself, so this shows the well count, not the
                        // inspector count, which InspectorsApi kept in a local.
                        MyMessage.Show("Wells", Number.ToString() + " Wells Fetched Successfully", "Done", 1);
                        // The ItemInspectionService calls are static; only their completion and
                        // the step count are handled here.
                        await ItemInspectionService.UTG_Item_InspectionsApi();
                        UpdateLoadingStep();
                        // Both location fetches advance their own step, which is why no
                        // UpdateLoadingStep call follows them here.
                        await ExInternalRigLocationsAPI();
                        await ExLocationsAPI();
                        await ItemInspectionService.GetOperationalDataApi();
                        UpdateLoadingStep();
                        await ItemInspectionService.GetItemTypesApi();
                        UpdateLoadingStep();
                        await ItemInspectionService.GetManufacturersApi();
                        UpdateLoadingStep();
                        await ItemInspectionService.ItemTypeManufacturerAPI();
                        UpdateLoadingStep();
                        await ItemInspectionService.GetStandardsApi();
                        UpdateLoadingStep();
                        // Runs last. On success it swaps the MainMenu content to the
                        // PipeItemInspection view, and the final step is counted after that.
                        await PipeItemsInspectionApi();
                        UpdateLoadingStep();
                        


                    }
                    else
                    {
                        MyMessage.Show("No Internet", "Internet Connection not available, Please try again", "Error", 0);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reports an exception from any step; the tables filled by steps that already
                // completed keep their rows.
                MyMessage.Show("Exception", ex.Message, "Error", 0);
            }
        }

        #endregion

        /// <summary>
        /// Must run before UpdateLoadingStep, which divides by totalSteps. It resets completedSteps
        /// so that a second fetch starts again from 0%.
        /// </summary>
        public void ShowLoading(int steps)
        {
            totalSteps = steps;
            completedSteps = 0;
            CounterText.Text = "0%";
            loadingGrid.Visibility = Visibility.Visible;
        }

        public void UpdateLoadingStep()
        {
            completedSteps++;
            // The division is done in double and then truncated: for example, 7 of 13 gives 53.8,
            // which is shown as 53%.
            int percentage = (int)((double)completedSteps / totalSteps * 100);
            CounterText.Text = $"{percentage}%";
        }

        /// <summary>
        /// Only collapses the overlay; the counters keep their values until the next ShowLoading.
        /// </summary>
        public void HideLoading()
        {
            loadingGrid.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Starts a fetch only when all three combos have a value. The overlay is hidden after
        /// MainTrigger returns, also when the user cancelled or an exception was caught, because
        /// MainTrigger handles its own exceptions and returns normally.
        /// </summary>
        private async void BtnFetch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (CmboClient.SelectedValue != null && CmboJob.SelectedValue != null && CmboRig.SelectedValue != null)
                {

                    // Must equal the number of UpdateLoadingStep calls a full run makes: ten in
                    // MainTrigger and three inside fetch methods. Changing the sequence means
                    // updating this count, or the percentage will not end at 100%.
                    int steps = 13; // Total number of steps
                    ShowLoading(steps);

                    await MainTrigger();

                    HideLoading();
                }
                else
                {
                    MyMessage.Show("Select Criteria", "Select Client,Rig & Job Please", "Error", 0);
                }
            }
            catch (Exception ex)
            {
                MyMessage.Show("Exception", ex.Message, "Error", 0);
            }
        }

        #region Client,rigid,jobid
        /// <summary>
        /// Reloads the rig list for the chosen client. It clears the job selection first, so a job
        /// from the previous client cannot stay selected. A null selection, such as after
        /// LoadCombos clears the combos, does nothing. Errors are swallowed, leaving the combos as
        /// they were.
        /// </summary>
        private void CmboClient_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (CmboClient.SelectedValue != null)
                {
                    CmboJob.SelectedValue = null;
                    // ClientID goes through Convert.ToInt32, so the query text holds only a
                    // number.
                    ComboFiller("Select * from Rigs Where ClientID=" + Convert.ToInt32(CmboClient.SelectedValue), CmboRig, "RigName", "RigID");
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Loads jobs for the chosen rig. JobInfo.Client is matched against the client's display
        /// text rather than its id, so only jobs whose Client column equals the ClientName shown in
        /// the combo are listed. Errors are swallowed here too.
        /// </summary>
        private void CmboRig_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (CmboRig.SelectedValue != null && CmboClient.SelectedValue != null)
                {
                    // Doubling each single quote keeps a name containing an apostrophe inside the
                    // quoted literal; for example, Rig's Co becomes Rig''s Co.
                    ComboFiller("Select * from JobInfo Where Client='" + CmboClient.Text.Replace("'", "''") + "' and RigID=" + Convert.ToInt32(CmboRig.SelectedValue), CmboJob, "JobNumber", "JobNo");
                }
            }
            catch (Exception)
            {

            }
        }


        #endregion



        /// <summary>
        /// After confirmation, passes the saved selection and the pipe and inspection tables to
        /// DeleteTable, then reruns LoadCombos, which finds FetchDataParam empty and clears all
        /// three combos. Inspector, Well, the location tables and those filled by
        /// ItemInspectionService are not among the four tables passed here.
        /// </summary>
        private void BtnReFetch_Click(object sender, RoutedEventArgs e)
        {
            MainMenu main =  new MainMenu();

            main.SidebarMenu.Visibility = Visibility.Collapsed;
            main.MenuToggleButton.Visibility = Visibility.Visible;

           
            try
            {
                // Checker is set to 1 around the confirmation dialog and, together with
                // Confirmation, reset to 0 only when the user confirms. After a decline, Checker
                // stays 1.
                MyMessageBox.Checker = 1;

                bool? confirmation = MyMessage.ShowWithConfirmation("Confirmation", "Are you sure to refresh the menu?", "Done");

                // Reading Value on a null result throws InvalidOperationException, which the catch
                // reports in a MessageBox.
                if (confirmation.Value)
                {
                    MyMessageBox.Confirmation = 0;
                    MyMessageBox.Checker = 0;
                     loadingGrid.Visibility=Visibility.Visible;

                    ClearDataBase.DeleteTable("FetchDataParam");
                    ClearDataBase.DeleteTable("Pipe_Item_Inspections");
                    ClearDataBase.DeleteTable("PipeDetails");
                    ClearDataBase.DeleteTable("PipeRanges");
                    
                    loadingGrid.Visibility = Visibility.Collapsed;
                    // Must follow the FetchDataParam delete: LoadCombos then sees no rows and sets
                    // every combo's SelectedIndex to -1.
                    LoadCombos();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
