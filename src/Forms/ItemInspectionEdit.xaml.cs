/*
 * Edits or creates one pipe-item inspection record, held in selectedRow from load to save. The
 * constructor reads lookup tables from the local SQLite database, and FetchData copies the record
 * into the text boxes and combos. On save, btnSave_Click has Save copy the controls back.
 * SavetoServer then writes the row locally, inserting when Checker is 1 and updating by SyncId
 * otherwise, and when online posts it and rebuilds the local Pipe_Item_Inspections table from the
 * server's list. Choosing a pipe detail shows min/max hints from PipeRanges, and each measurement
 * box turns red when its number falls outside every range for its field key.
 */
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json;
using VelteVel.APIResponses;
using VelteVel.Classes;
using VelteVel.UserControls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace VelteVel.Forms
{
    /// <summary>
    /// Interaction logic for ItemInspectionEdit.xaml
    /// </summary>
    public partial class ItemInspectionEdit : Window
    {
        /// <summary>
        /// The record being edited or created. FetchData reads it into the controls, Save writes
        /// the controls back into it, and SaveLocally and SendJsonDataAsync both read it. Save must
        /// therefore run before either of them for the user's edits to be stored or sent.
        /// </summary>
        public APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList selectedRow;
        /// <summary>
        /// Lookup tables filled once in the constructor through RetrieveValuesForCombo. Each of the
        /// four is null, not an empty table, when its query returns no rows or throws, so anything
        /// reading them has to allow for null.
        /// </summary>
        public System.Data.DataTable Well { get; set; }
        public System.Data.DataTable PipeDetails { get; set; }
        public System.Data.DataTable Inspectors { get; set; }
        /// <summary>
        /// All rows of the local PipeRanges table, read once and never refreshed while the window
        /// is open. Each range lookup converts the whole table again through DataTableToList, which
        /// turns null into an empty list. With no ranges loaded, every box stays black and no hint
        /// label appears.
        /// </summary>
        public System.Data.DataTable PipeRanges { get; set; }

        /// <summary>
        /// Read by GetInspectorNameFromId, which formats this value into its SQL text.
        /// </summary>
        public int InspectorId { get; set; }
        public string InspectorName { get; set; }
        /// <summary>
        /// Mode switch: 0 edits an existing record and 1 creates a new one. btnSave_Click validates
        /// and fills defaults only for 1, and shows an error for any value other than 0 or 1.
        /// SaveLocally inserts for 1 and updates for anything else. The field starts at 0, so
        /// whoever opens the window must set it to 1 before a new record is saved.
        /// </summary>
        public int Checker = 0;
        private string value = null;

        /// <summary>
        /// selectedRow must be assigned before FetchData reads it. A null row makes FetchData fail
        /// on its first read, and its empty catch leaves every control as the XAML declared it,
        /// with no message.
        /// </summary>
        public ItemInspectionEdit(VelteVel.APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList MyselectedRow)
        {
            InitializeComponent();
            // Each query reads a whole table. RetrieveValuesForCombo swallows errors and returns
            // null for an empty or failed read, so a missing table gives a null property here
            // rather than an exception.
            Well = RetrieveValuesForCombo("Select * from Well");
            PipeDetails = RetrieveValuesForCombo("Select * from PipeDetails");
            Inspectors = RetrieveValuesForCombo("Select * from Inspector");

            // Holds min/max rows keyed by PipeDetailId and FieldName. It feeds the hint labels and
            // the TextChanged colour checks rather than a combo.
            PipeRanges = RetrieveValuesForCombo("select * from PipeRanges");


            // The caller's row object is kept and edited directly; FetchData and every later step
            // read this same reference.
            selectedRow = MyselectedRow;
            FetchData();
            // Set last, so that XAML bindings to this window's properties, such as the four lookup
            // tables, resolve against this instance.
            this.DataContext = this;

        }
        /// <summary>
        /// Copies the editable fields of selectedRow into their controls, text boxes first and then
        /// combos by SelectedValue. Any exception stops the copy at that point and is swallowed, so
        /// later controls keep their earlier values and nothing is shown. Save copies the same
        /// controls back the other way, so a control added here needs a matching assignment there.
        /// </summary>
        public void FetchData()
        {
            try
            {
                // Set Values
                TxtBevelDia.Text = selectedRow.BoxToolJointBevelDia;
                // Each Text assignment raises that box's TextChanged handler. The handlers run
                // their range check only if CmboPipeOD already has a selection, and CmboPipeOD is
                // set further down. Unless it was already selected, the loaded values are not
                // coloured until they are next changed.
                TxtBevelDiaPin.Text = selectedRow.PinToolJointBevelDia;
                TxtBoxOD.Text = selectedRow.BoxOD;
                TxtComments.Text = selectedRow.Comments;
                TxtConnLenBox.Text = selectedRow.BoxToolJointConnLeng;
                TxtConnLenPin.Text = selectedRow.PinToolJointConnLength;
                TxtDepth.Text = selectedRow.Dept;
                TxtDiameter.Text = selectedRow.Diameter;
                TxtID.Text = selectedRow.ID;
                TxtLead.Text = selectedRow.Lead;
                TxtLengthInF.Text = selectedRow.LenghtInFeet;
                TxtNeckLen.Text = selectedRow.Necklength;
                TxtPinCylDia.Text = selectedRow.PinCylDia;
                TxtPinNoseDia.Text = selectedRow.PinNoseDia;
                TxtRemWThick.Text = selectedRow.RemWallthick;
                // Assigning Text raises TextChanged. When TxtSerialN_TextChanged handles this box,
                // a stored serial holding characters other than letters and digits is stripped on
                // load: "AB-123" shows as "AB123", and Save later writes the stripped form back
                // into the row.
                TxtSerialN.Text = selectedRow.SerialNumber;
                TxtShouldWid.Text = selectedRow.ShoulWidth_CBORETHICK;
                TxtTongSpaceBox.Text = selectedRow.BoxToolJointTongSpace;
                TxtTongSpacePin.Text = selectedRow.PinToolJointTongSpace;

                // SelectedValue is matched against each combo's items. A stored id with no
                // matching item leaves the combo without a selection, and Save then keeps the
                // row's old value because it skips null selections.
                CmboWell.SelectedValue = selectedRow.WellId;
                // Selecting a pipe detail raises CmboPipeOD_SelectionChanged, which shows the
                // min/max hint labels for it. This id, cast to long, is also the key every range
                // validator filters PipeRanges by.
                CmboPipeOD.SelectedValue = selectedRow.PipeDetailId;
                CmboInspector.SelectedValue = selectedRow.InspectorId;
                // The condition combos hold plain values. Save reads them back with ToString, so
                // the row stores text, not ids, for these fields.
                CmboIDCoatingCond.SelectedValue = selectedRow.IDCoatingConditior;
                CmboODCond.SelectedValue = selectedRow.ODCond_STNS;
                CmboFinalClass.SelectedValue = selectedRow.FinalClass;
                CmboHBCondBox.SelectedValue = selectedRow.BoxToolJointHBCond;
                CmboHeatCheck.SelectedValue = selectedRow.HeatCheck;
                CmboBoxCond.SelectedValue = selectedRow.BoxCond;
                CmboMPIBox.SelectedValue = selectedRow.BoxToolJointMPIUTSlipAndUpset;
                CmboHBCondPin.SelectedValue = selectedRow.PinToolJointHBCond;
                CmboPinCond.SelectedValue = selectedRow.PinCond;
                CmboMPIPin.SelectedValue = selectedRow.PinToolJointMPIUTSlipAndUpset;
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Posts selectedRow to the server as a one-item list and, on a success status, reloads the
        /// local table through GetPipeItemsInspectionApi. No exception leaves this method: network
        /// errors, JSON errors and reload errors all end in a message box. It reads only
        /// selectedRow, so Save and SaveLocally must already have run, which SavetoServer arranges.
        /// </summary>
        public async Task SendJsonDataAsync()
        {
            try
            {

                // The target is Properties.Settings.Default.IP with the API path appended
                // directly, so IP must hold the scheme and host in a form the path can follow.
                HttpClient client = new HttpClient();

                // Create and serialize the JSON payload
                string apiUrl = Properties.Settings.Default.IP + "/api/PipeItemInspections/savePipeItemInspectionsForMobile";


                // The anonymous wrapper's member name Pipe_Item_InspectionscsList becomes the JSON
                // key. It is the same name GetPipeItemsInspectionApi reads back from the Root
                // response, so renaming it changes the wire format on both sides.
                var payload = new
                {
                    Pipe_Item_InspectionscsList = new ObservableCollection<APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList>
                {
                    new APIResponses.PipeItemInspectionResponse.PipeItemInspectionscsList
                    {
                        // Each *Text member is filled from its base sibling rather than from the
                        // row's own *Text property, so the server receives LenghtInFeet and
                        // LenghtInFeetText with the same string. CreatedOn and ModifiedOn further
                        // down are replaced with the current local time in the machine's culture
                        // format, while the locally saved copy keeps the values it already had.
                        PipeItemInspectionId =selectedRow.PipeItemInspectionId,
                        SerialNumber = selectedRow.SerialNumber,
                        LenghtInFeet = selectedRow.LenghtInFeet,
                        LenghtInFeetText = selectedRow.LenghtInFeet,
                        IDCoatingConditior = selectedRow.IDCoatingConditior,
                        ODCond_STNS = selectedRow.ODCond_STNS,
                        RemWallthick = selectedRow.RemWallthick,
                        RemWallthickText = selectedRow.RemWallthick,
                        ShoulWidth_CBORETHICK = selectedRow.ShoulWidth_CBORETHICK,
                        ShoulWidth_CBORETHICKText = selectedRow.ShoulWidth_CBORETHICK,
                        FinalClass = selectedRow.FinalClass,
                        Dept = selectedRow.Dept,
                        DeptText =selectedRow.Dept,
                        Diameter = selectedRow.Diameter,
                        DiameterText =selectedRow.Diameter,
                        BoxToolJointTongSpace =selectedRow.BoxToolJointTongSpace,
                        BoxToolJointTongSpaceText = selectedRow.BoxToolJointTongSpace,
                        BoxToolJointBevelDia = selectedRow.BoxToolJointBevelDia,
                        BoxToolJointBevelDiaText = selectedRow.BoxToolJointBevelDia,
                        BoxToolJointConnLeng = selectedRow.BoxToolJointConnLeng,
                        BoxToolJointConnLengText = selectedRow.BoxToolJointConnLeng,
                        BoxOD = selectedRow.BoxOD,
                        BoxODText = selectedRow.BoxOD,
                        BoxToolJointHBCond = selectedRow.BoxToolJointHBCond,
                        HeatCheck=selectedRow.HeatCheck,
                        BoxCond = selectedRow.BoxCond,
                        BoxToolJointMPIUTSlipAndUpset = selectedRow.BoxToolJointMPIUTSlipAndUpset,
                        ID = selectedRow.ID,
                        IDText = selectedRow.ID,
                        PinToolJointTongSpace = selectedRow.PinToolJointTongSpace,
                        PinToolJointTongSpaceText = selectedRow.PinToolJointTongSpace,
                        PinToolJointBevelDia = selectedRow.PinToolJointBevelDia,
                        PinToolJointBevelDiaText = selectedRow.PinToolJointBevelDia,
                        PinToolJointConnLength = selectedRow.PinToolJointConnLength,
                        PinToolJointConnLengthText = selectedRow.PinToolJointConnLength,
                        PinNoseDia = selectedRow.PinNoseDia,
                        PinNoseDiaText = selectedRow.PinNoseDia,
                        PinCylDia = selectedRow.PinCylDia,
                        PinCylDiaText = selectedRow.PinCylDia,
                        Lead = selectedRow.Lead,
                        LeadText = selectedRow.Lead,
                        Necklength = selectedRow.Necklength,
                        NecklengthText = selectedRow.Necklength,
                        PinToolJointHBCond = selectedRow.PinToolJointHBCond,
                        PinCond = selectedRow.PinCond,
                        PinToolJointMPIUTSlipAndUpset = selectedRow.PinToolJointMPIUTSlipAndUpset,
                        JobNo = selectedRow.JobNo,
                        InspectorId = selectedRow.InspectorId,
                        ItemtypeId = selectedRow.ItemtypeId,
                        StandardId = selectedRow.StandardId,
                        PipeDetailId = selectedRow.PipeDetailId,
                        SubcategoryId = selectedRow.SubcategoryId,
                        WellId = selectedRow.WellId,
                        ServiceCategoriesId = selectedRow.ServiceCategoriesId,
                        Comments =selectedRow.Comments,
                        JobNumber =selectedRow.JobNumber,
                        RigName =selectedRow.RigName,
                        ClientName =selectedRow.ClientName,
                        WellNUmber =selectedRow.WellNUmber,
                        PipeOD =selectedRow.PipeOD,
                        Grade =selectedRow.Grade,
                        Range =selectedRow.Range,
                        WeightlbOrft =selectedRow.WeightlbOrft,
                        NomWallThickness =selectedRow.NomWallThickness,
                        ThreadConnections =selectedRow.ThreadConnections,
                        CreatedOn =  DateTime.Now.ToString(),
                        ModifiedOn = DateTime.Now.ToString(),
                        CreatedBy = selectedRow.CreatedBy,
                        ModifiedBy = selectedRow.ModifiedBy,
                        SyncId = selectedRow.SyncId



                    }
                }
                };

                // Newtonsoft writes the anonymous object's member names as keys, and the list
                // serializes as a JSON array holding the one record.
                string jsonPayload = JsonConvert.SerializeObject(payload);
                // The body is UTF-8 with an application/json content type, which the endpoint is
                // expected to bind from.
                var content = new StringContent(jsonPayload, System.Text.Encoding.UTF8, "application/json");

                // Send the POST request
                HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                // Any 2xx status counts as success; the response body of the POST is not read.
                if (response.IsSuccessStatusCode)
                {
                    // If the reload throws, the "Sent" message is skipped and the catch below shows
                    // the exception, even though the server has already accepted the POST.
                    await GetPipeItemsInspectionApi();
                    MyMessage.Show("Sent", "Data Sent to Server", "Done", 1);
                }
                else
                {
                    // A non-success status leaves the local table untouched, so the row just saved
                    // by SaveLocally stays marked NOT SYNCED. The text reads like "BadRequest -
                    // Bad Request": the status enum name, then the server's reason phrase.
                    MyMessage.Show("Error", response.StatusCode.ToString() + " - " + response.ReasonPhrase, "Error", 1);
                }
            }
            catch (Exception ex)
            {
                // The caller still closes the window; the record is already saved locally.
                Console.WriteLine("Exception: " + ex.Message);
                // Reached by connection failures, serialization errors and anything thrown during
                // the reload, including a failure after the local table was already emptied.
                MyMessage.Show("Exception Error", ex.Message, "Error", 1);
            }
        }

        /// <summary>
        /// Writes selectedRow to the local Pipe_Item_Inspections table as a NOT SYNCED row. Checker
        /// 1 runs a full INSERT; any other value runs an UPDATE of every column matched on SyncId.
        /// Errors are shown but not rethrown, so SavetoServer still goes on to the send when the
        /// local write failed.
        /// </summary>
        public void SaveLocally()
        {
            try
            {
                // One parameter list per call. The names must match the @ placeholders of
                // whichever statement is chosen below.
                List<System.Data.SQLite.SQLiteParameter> paramlist = new List<System.Data.SQLite.SQLiteParameter>();

                // Records created by the new-record path in btnSave_Click (Checker 1) are
                // inserted. An edit (Checker 0) updates the row that already exists locally,
                // whatever its id. Both branches write SyncStatus
                // "NOT SYNCED", while rows reloaded from the server are written as "SYNCED".
                if (Checker == 1)
                {
                    // The column list and the VALUES list run in the same order and count. Adding
                    // a column means adding it to both lists and adding one parameter below. For a
                    // new record, PipeItemInspectionId here is the 0 that btnSave_Click assigned.
                    var query1 = @"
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


                    // Parameters are bound by name, so their order need not follow the column
                    // list.
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PipeItemInspectionId", selectedRow.PipeItemInspectionId));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@SerialNumber", selectedRow.SerialNumber));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@LenghtInFeet", selectedRow.LenghtInFeet));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@IDCoatingConditior", selectedRow.IDCoatingConditior));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@ODCond_STNS", selectedRow.ODCond_STNS));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@RemWallthick", selectedRow.RemWallthick));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@FinalClass", selectedRow.FinalClass));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@ShoulWidth_CBORETHICK", selectedRow.ShoulWidth_CBORETHICK));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@Dept", selectedRow.Dept));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@Diameter", selectedRow.Diameter));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxToolJointTongSpace", selectedRow.BoxToolJointTongSpace));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxToolJointBevelDia", selectedRow.BoxToolJointBevelDia));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxToolJointConnLeng", selectedRow.BoxToolJointConnLeng));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxOD", selectedRow.BoxOD));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@Comments", selectedRow.Comments));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxToolJointHBCond", selectedRow.BoxToolJointHBCond));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@HeatCheck", selectedRow.HeatCheck));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxCond", selectedRow.BoxCond));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxToolJointMPIUTSlipAndUpset", selectedRow.BoxToolJointMPIUTSlipAndUpset));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@ID", selectedRow.ID));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinToolJointTongSpace", selectedRow.PinToolJointTongSpace));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinToolJointBevelDia", selectedRow.PinToolJointBevelDia));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinToolJointConnLength", selectedRow.PinToolJointConnLength));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinNoseDia", selectedRow.PinNoseDia));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinCylDia", selectedRow.PinCylDia));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@Lead", selectedRow.Lead));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@Necklength", selectedRow.Necklength));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinToolJointHBCond", selectedRow.PinToolJointHBCond));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinCond", selectedRow.PinCond));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinToolJointMPIUTSlipAndUpset", selectedRow.PinToolJointMPIUTSlipAndUpset));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@JobNo", selectedRow.JobNo));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@InspectorId", selectedRow.InspectorId));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@ItemtypeId", selectedRow.ItemtypeId));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@StandardId", selectedRow.StandardId));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PipeDetailId", selectedRow.PipeDetailId));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@SubcategoryId", selectedRow.SubcategoryId));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@WellId", selectedRow.WellId));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@ServiceCategoriesId", selectedRow.ServiceCategoriesId));

                    // The *Text columns take the row's *Text properties as they were when the
                    // window opened. Save writes the text boxes only into the base fields.
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@LenghtInFeetText", selectedRow.LenghtInFeetText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@RemWallthickText", selectedRow.RemWallthickText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@ShoulWidth_CBORETHICKText", selectedRow.ShoulWidth_CBORETHICKText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@DeptText", selectedRow.DeptText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@DiameterText", selectedRow.DiameterText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxToolJointTongSpaceText", selectedRow.BoxToolJointTongSpaceText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxToolJointBevelDiaText", selectedRow.BoxToolJointBevelDiaText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxToolJointConnLengText", selectedRow.BoxToolJointConnLengText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxODText", selectedRow.BoxODText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@IDText", selectedRow.IDText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinToolJointTongSpaceText", selectedRow.PinToolJointTongSpaceText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinToolJointBevelDiaText", selectedRow.PinToolJointBevelDiaText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinToolJointConnLengthText", selectedRow.PinToolJointConnLengthText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinNoseDiaText", selectedRow.PinNoseDiaText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinCylDiaText", selectedRow.PinCylDiaText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@LeadText", selectedRow.LeadText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@NecklengthText", selectedRow.NecklengthText));


                    // SyncId is the local key: btnSave_Click assigns the next number for a new
                    // record, and later edits find the row by it.
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@SyncId", selectedRow.SyncId));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@CreatedOn", selectedRow.CreatedOn));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@ModifiedOn", selectedRow.ModifiedOn));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@CreatedBy", selectedRow.CreatedBy));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@ModifiedBy", selectedRow.ModifiedBy));
                    // Marked NOT SYNCED at insert. Only the reload in GetPipeItemsInspectionApi
                    // writes SYNCED rows.
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@SyncStatus", "NOT SYNCED"));
                    // A failure here surfaces as the message in the catch below; the row is then
                    // absent locally.
                    DataAccess.ExecuteSQLParameterized(query1, paramlist);


                }
                else
                {

                    // Overwrites every column except PipeItemInspectionId on the row whose SyncId
                    // equals selectedRow.SyncId. An UPDATE that matches zero rows is not an error
                    // in SQLite, so a SyncId found in no row writes nothing and shows nothing.
                    var query = @"
                  UPDATE Pipe_Item_Inspections SET
                SerialNumber = @SerialNumber,
                LenghtInFeet = @LenghtInFeet,
                IDCoatingConditior = @IDCoatingConditior,
                ODCond_STNS = @ODCond_STNS,
                RemWallthick = @RemWallthick,
                FinalClass = @FinalClass,
                ShoulWidth_CBORETHICK = @ShoulWidth_CBORETHICK,
                Dept = @Dept,
                Diameter = @Diameter,
                BoxToolJointTongSpace = @BoxToolJointTongSpace,
                BoxToolJointBevelDia = @BoxToolJointBevelDia,
                BoxToolJointConnLeng = @BoxToolJointConnLeng,
                BoxOD = @BoxOD,
                Comments = @Comments,
                BoxToolJointHBCond = @BoxToolJointHBCond,
                HeatCheck = @HeatCheck,
                BoxCond = @BoxCond,
                BoxToolJointMPIUTSlipAndUpset = @BoxToolJointMPIUTSlipAndUpset,
                ID = @ID,
                PinToolJointTongSpace = @PinToolJointTongSpace,
                PinToolJointBevelDia = @PinToolJointBevelDia,
                PinToolJointConnLength = @PinToolJointConnLength,
                PinNoseDia = @PinNoseDia,
                PinCylDia = @PinCylDia,
                Lead = @Lead,
                Necklength = @Necklength,
                PinToolJointHBCond = @PinToolJointHBCond,
                PinCond = @PinCond,
                PinToolJointMPIUTSlipAndUpset = @PinToolJointMPIUTSlipAndUpset,
                JobNo = @JobNo,
                InspectorId = @InspectorId,
                ItemtypeId = @ItemtypeId,
                StandardId = @StandardId,
                PipeDetailId = @PipeDetailId,
                SubcategoryId = @SubcategoryId,
                WellId = @WellId,
                ServiceCategoriesId = @ServiceCategoriesId,
                LenghtInFeetText = @LenghtInFeetText,
                RemWallthickText = @RemWallthickText,
                ShoulWidth_CBORETHICKText = @ShoulWidth_CBORETHICKText,
                DeptText = @DeptText,
                DiameterText = @DiameterText,
                BoxToolJointTongSpaceText = @BoxToolJointTongSpaceText,
                BoxToolJointBevelDiaText = @BoxToolJointBevelDiaText,
                BoxToolJointConnLengText = @BoxToolJointConnLengText,
                BoxODText = @BoxODText,
                IDText = @IDText,
                PinToolJointTongSpaceText = @PinToolJointTongSpaceText,
                PinToolJointBevelDiaText = @PinToolJointBevelDiaText,
                PinToolJointConnLengthText = @PinToolJointConnLengthText,
                PinNoseDiaText = @PinNoseDiaText,
                PinCylDiaText = @PinCylDiaText,
                LeadText = @LeadText,
                NecklengthText = @NecklengthText,
                SyncId = @SyncId,
                CreatedOn = @CreatedOn,
                ModifiedOn = @ModifiedOn,
                CreatedBy = @CreatedBy,
                ModifiedBy = @ModifiedBy,
                SyncStatus = @SyncStatus
                WHERE SyncId = @SyncId";

                    // SyncId is bound for the WHERE clause and also rewritten in the SET list with
                    // the same value, so the row keeps its key.
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@SyncId", selectedRow.SyncId));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@SerialNumber", selectedRow.SerialNumber));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@LenghtInFeet", selectedRow.LenghtInFeet));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@IDCoatingConditior", selectedRow.IDCoatingConditior));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@ODCond_STNS", selectedRow.ODCond_STNS));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@RemWallthick", selectedRow.RemWallthick));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@FinalClass", selectedRow.FinalClass));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@ShoulWidth_CBORETHICK", selectedRow.ShoulWidth_CBORETHICK));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@Dept", selectedRow.Dept));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@Diameter", selectedRow.Diameter));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxToolJointTongSpace", selectedRow.BoxToolJointTongSpace));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxToolJointBevelDia", selectedRow.BoxToolJointBevelDia));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxToolJointConnLeng", selectedRow.BoxToolJointConnLeng));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxOD", selectedRow.BoxOD));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@Comments", selectedRow.Comments));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxToolJointHBCond", selectedRow.BoxToolJointHBCond));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@HeatCheck", selectedRow.HeatCheck));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxCond", selectedRow.BoxCond));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxToolJointMPIUTSlipAndUpset", selectedRow.BoxToolJointMPIUTSlipAndUpset));
                    // The ID column is the text of TxtID as copied by Save, not the record's key.
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@ID", selectedRow.ID));

                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinToolJointTongSpace", selectedRow.PinToolJointTongSpace));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinToolJointBevelDia", selectedRow.PinToolJointBevelDia));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinToolJointConnLength", selectedRow.PinToolJointConnLength));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinNoseDia", selectedRow.PinNoseDia));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinCylDia", selectedRow.PinCylDia));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@Lead", selectedRow.Lead));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@Necklength", selectedRow.Necklength));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinToolJointHBCond", selectedRow.PinToolJointHBCond));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinCond", selectedRow.PinCond));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinToolJointMPIUTSlipAndUpset", selectedRow.PinToolJointMPIUTSlipAndUpset));

                    // The id columns are written from the row as it stands. For an edit they keep
                    // the loaded values, except the well, pipe detail and inspector ids that Save
                    // may have replaced.
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@JobNo", selectedRow.JobNo));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@InspectorId", selectedRow.InspectorId));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@ItemtypeId", selectedRow.ItemtypeId));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@StandardId", selectedRow.StandardId));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PipeDetailId", selectedRow.PipeDetailId));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@SubcategoryId", selectedRow.SubcategoryId));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@WellId", selectedRow.WellId));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@ServiceCategoriesId", selectedRow.ServiceCategoriesId));

                    // As in the INSERT branch, the *Text values are the row's own *Text
                    // properties, not the edited base fields.
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@LenghtInFeetText", selectedRow.LenghtInFeetText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@RemWallthickText", selectedRow.RemWallthickText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@ShoulWidth_CBORETHICKText", selectedRow.ShoulWidth_CBORETHICKText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@DeptText", selectedRow.DeptText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@DiameterText", selectedRow.DiameterText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxToolJointTongSpaceText", selectedRow.BoxToolJointTongSpaceText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxToolJointBevelDiaText", selectedRow.BoxToolJointBevelDiaText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxToolJointConnLengText", selectedRow.BoxToolJointConnLengText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxODText", selectedRow.BoxODText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@IDText", selectedRow.IDText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinToolJointTongSpaceText", selectedRow.PinToolJointTongSpaceText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinToolJointBevelDiaText", selectedRow.PinToolJointBevelDiaText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinToolJointConnLengthText", selectedRow.PinToolJointConnLengthText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinNoseDiaText", selectedRow.PinNoseDiaText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinCylDiaText", selectedRow.PinCylDiaText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@LeadText", selectedRow.LeadText));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@NecklengthText", selectedRow.NecklengthText));

                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@SyncId", selectedRow.SyncId));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@CreatedOn", selectedRow.CreatedOn));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@ModifiedOn", selectedRow.ModifiedOn));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@CreatedBy", selectedRow.CreatedBy));
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@ModifiedBy", selectedRow.ModifiedBy));
                    // An edited row returns to NOT SYNCED even if it was SYNCED before, until a
                    // later reload replaces it.
                    paramlist.Add(new System.Data.SQLite.SQLiteParameter("@SyncStatus", "NOT SYNCED"));
                    // Runs the UPDATE. Any exception from the database goes to the catch below
                    // rather than to SavetoServer.
                    DataAccess.ExecuteSQLParameterized(query, paramlist);

                }
            }
            catch (Exception ex)
            {
                // The message is the only sign of a failed local write; the caller is not told and
                // carries on.
                MyMessage.Show("Exception Error", ex.Message, "Error", 1);
            }

        }

        /// <summary>
        /// Downloads the inspection list for the rig and job in Validations.ComboRigID and
        /// ComboJobID, and rebuilds the local table from it with each row marked SYNCED. Only
        /// SendJsonDataAsync calls it. Its exceptions, from the network, from JSON parsing or from
        /// a database write, propagate to that caller's catch.
        /// </summary>
        private async Task GetPipeItemsInspectionApi()
        {

            // Rig and job are appended as their ToString forms, with no URL encoding.
            string apiUrl = Properties.Settings.Default.IP + "/api/PipeItemInspections/getPipeItemInspectionsForMobile?rigId=" + Validations.ComboRigID.ToString() + "&jobNo=" + Validations.ComboJobID.ToString();
            // This client is disposed when the block ends, after the body has been read.
            using (HttpClient httpClient = new HttpClient())
            {
                // An HTTP error status does not throw here; it is handled by the status check
                // below.
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    // The whole body is read as one string before it is parsed.
                    string responseContent = await response.Content.ReadAsStringAsync();
                    // A malformed body throws before the table is cleared below, so the existing
                    // local rows stay in place.
                    PipeItemInspectionResponse.Root InspectionData = JsonConvert.DeserializeObject<PipeItemInspectionResponse.Root>(responseContent);
                    // The table is emptied only once the server has answered; a failed request keeps it.
                    ClearDataBase.DeleteTable("Pipe_Item_Inspections");

                    // A body of JSON null, or one without the list, reaches the else branch after
                    // the table was already cleared, so the table stays empty until the next
                    // successful reload. An empty list also leaves it empty, but without the
                    // message.
                    if (InspectionData != null && InspectionData.Pipe_Item_InspectionscsList != null)
                    {
                        // Insert each pipe_item_inspection in the list into the database
                        foreach (var Inspection in InspectionData.Pipe_Item_InspectionscsList)
                        {
                            // Define your SQL query to insert the pipe_item_inspection object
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
                                NecklengthText, SyncId, CreatedOn, ModifiedOn, CreatedBy, ModifiedBy,SyncStatus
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

                            // A fresh list for each row, because each insert binds its own values.
                            List<System.Data.SQLite.SQLiteParameter> paramlist = new List<System.Data.SQLite.SQLiteParameter>();
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PipeItemInspectionId", Inspection.PipeItemInspectionId));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@SerialNumber", Inspection.SerialNumber));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@LenghtInFeet", Inspection.LenghtInFeet));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@IDCoatingConditior", Inspection.IDCoatingConditior));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@ODCond_STNS", Inspection.ODCond_STNS));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@RemWallthick", Inspection.RemWallthick));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@FinalClass", Inspection.FinalClass));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@ShoulWidth_CBORETHICK", Inspection.ShoulWidth_CBORETHICK));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@Dept", Inspection.Dept));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@Diameter", Inspection.Diameter));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxToolJointTongSpace", Inspection.BoxToolJointTongSpace));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxToolJointBevelDia", Inspection.BoxToolJointBevelDia));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxToolJointConnLeng", Inspection.BoxToolJointConnLeng));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxOD", Inspection.BoxOD));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@Comments", Inspection.Comments));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxToolJointHBCond", Inspection.BoxToolJointHBCond));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@HeatCheck", Inspection.HeatCheck));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxCond", Inspection.BoxCond));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxToolJointMPIUTSlipAndUpset", Inspection.BoxToolJointMPIUTSlipAndUpset));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@ID", Inspection.ID));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinToolJointTongSpace", Inspection.PinToolJointTongSpace));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinToolJointBevelDia", Inspection.PinToolJointBevelDia));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinToolJointConnLength", Inspection.PinToolJointConnLength));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinNoseDia", Inspection.PinNoseDia));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinCylDia", Inspection.PinCylDia));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@Lead", Inspection.Lead));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@Necklength", Inspection.Necklength));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinToolJointHBCond", Inspection.PinToolJointHBCond));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinCond", Inspection.PinCond));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinToolJointMPIUTSlipAndUpset", Inspection.PinToolJointMPIUTSlipAndUpset));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@JobNo", Inspection.JobNo));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@InspectorId", Inspection.InspectorId));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@ItemtypeId", Inspection.ItemtypeId));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@StandardId", Inspection.StandardId));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PipeDetailId", Inspection.PipeDetailId));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@SubcategoryId", Inspection.SubcategoryId));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@WellId", Inspection.WellId));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@ServiceCategoriesId", Inspection.ServiceCategoriesId));
                            // Unlike SaveLocally, the reload fills each *Text column from its base
                            // field. After a reload, for example, LenghtInFeetText and
                            // LenghtInFeet hold the same string.
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@LenghtInFeetText", Inspection.LenghtInFeet));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@RemWallthickText", Inspection.RemWallthick));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@ShoulWidth_CBORETHICKText", Inspection.ShoulWidth_CBORETHICK));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@DeptText", Inspection.Dept));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@DiameterText", Inspection.Diameter));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxToolJointTongSpaceText", Inspection.BoxToolJointTongSpace));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxToolJointBevelDiaText", Inspection.BoxToolJointBevelDia));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxToolJointConnLengText", Inspection.BoxToolJointConnLeng));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@BoxODText", Inspection.BoxOD));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@IDText", Inspection.ID));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinToolJointTongSpaceText", Inspection.PinToolJointTongSpace));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinToolJointBevelDiaText", Inspection.PinToolJointBevelDia));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinToolJointConnLengthText", Inspection.PinToolJointConnLength));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinNoseDiaText", Inspection.PinNoseDia));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@PinCylDiaText", Inspection.PinCylDia));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@LeadText", Inspection.Lead));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@NecklengthText", Inspection.Necklength));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@SyncId", Inspection.SyncId));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@CreatedOn", Inspection.CreatedOn));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@ModifiedOn", Inspection.ModifiedOn));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@CreatedBy", Inspection.CreatedBy));
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@ModifiedBy", Inspection.ModifiedBy));
                            // Rows received from the server are written as SYNCED; SaveLocally
                            // writes NOT SYNCED instead.
                            paramlist.Add(new System.Data.SQLite.SQLiteParameter("@SyncStatus", "SYNCED"));
                            // Each row is a separate statement. An exception part way through
                            // leaves the table holding only the rows inserted so far.
                            DataAccess.ExecuteSQLParameterized(query, paramlist);

                        }
                    }
                    else
                    {
                        // Shown after the table was cleared, so it reports an empty local table,
                        // not one that was kept.
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found", "Error", 1);
                    }
                }
                else
                {
                    // On a failed status the table is not cleared. The message shows the status
                    // enum name and the reason phrase.
                    MyMessage.Show("Error", response.StatusCode.ToString() + " - " + response.ReasonPhrase, "Error", 1);
                }
            }
        }

        /// <summary>
        /// Reads InspectorId from the first row of the Login table. Returns 0 when the table has no
        /// rows or the read fails, and a failure also shows a message. Convert.ToInt32 on a DBNull
        /// value throws, which lands in the same catch and also returns 0.
        /// </summary>
        private int GetInspectorIdFromLocalDatabase()
        {
            int i = 0;

            try
            {
                string getUserQuery = "SELECT InspectorId FROM Login";
                System.Data.DataTable UserData = DataAccess.GetDataTable(getUserQuery);
                if (UserData.Rows.Count > 0)
                {
                    // Only the first row is read; any further Login rows are ignored.
                    i = Convert.ToInt32(UserData.Rows[0]["InspectorId"]);
                }

            }
            catch (Exception e1)
            {
                MyMessage.Show("Exception Error", e1.Message, "Error", 1);
            }
            return i;
        }
        /// <summary>
        /// Reads Role from the first Login row. Returns an empty string when there are no rows or
        /// on error, with a message on error. A DBNull role becomes "" through ToString.
        /// </summary>
        private string GetUserRoleFromLocalDatabase()
        {
            string Role = "";

            try
            {
                string getUserQuery = "SELECT Role FROM Login";
                System.Data.DataTable UserData = DataAccess.GetDataTable(getUserQuery);
                if (UserData.Rows.Count > 0)
                {
                    Role = UserData.Rows[0]["Role"].ToString();
                }

            }
            catch (Exception e1)
            {
                MyMessage.Show("Exception Error", e1.Message, "Error", 1);
            }
            return Role;
        }
        /// <summary>
        /// Looks up the name for the InspectorId property in the local Inspector table. Returns
        /// null when no row matches or the read fails, and a failure shows a message. The id is an
        /// int formatted straight into the SQL text.
        /// </summary>
        public string GetInspectorNameFromId()  {
            string InspectorName = null;

            try
            {
                string getUserQuery = "SELECT InspectorName FROM Inspector WHERE InspectorId ="+InspectorId.ToString();
                System.Data.DataTable UserData = DataAccess.GetDataTable(getUserQuery);
                if (UserData.Rows.Count > 0)
                {
                    // When several rows share the id, only the first one returned is used.
                    InspectorName = UserData.Rows[0]["InspectorName"].ToString();
                }

            }
            catch (Exception e1)
            {
                MyMessage.Show("Exception Error", e1.Message, "Error", 1);
            }
            return InspectorName;
        }

        // For Combos

        public System.Data.DataTable RetrieveValuesForCombo(string query)
        {
            // Runs the given SELECT and returns its table. It returns null both for zero rows and
            // for any exception, so callers cannot tell an empty table from a failed query, and
            // nothing is shown in either case.
            try
            {


                System.Data.DataTable dt = DataAccess.GetDataTable(query);
                if (dt.Rows.Count > 0)
                {
                    return dt;

                }
                else
                {
                    // An empty result is reported as null rather than as an empty table, which
                    // DataTableToList's null check allows for.
                    return null;
                }
            }
            catch (Exception)
            {
                // Any exception, such as a missing table, is swallowed and reported as null.
                return null;
            }
        }
        /// <summary>
        /// Declared async void, so btnSave_Click gets control back at the first await and cannot
        /// see the outcome; every error has to be handled in here. Online, it shows the loading
        /// overlay, saves locally, awaits the send and reload, hides the overlay and closes.
        /// Offline, it saves locally, tells the user and closes.
        /// </summary>
        public async void SavetoServer()
        {
            try
            {
                // When online, the record is saved locally and then sent, so a failed send keeps it
                // for the next sync. The local table is refreshed afterwards from the server's data
                // inside SendJsonDataAsync. When offline, only the local table is written.
                if (InternetChecker.CheckForInternetConnection())
                {
                    // Shown before the save and send, so the overlay covers the whole await. If
                    // something outside the two called methods throws after this point, the catch
                    // below runs without collapsing it.
                    loadingGrid.Visibility = Visibility.Visible;
                    // Runs before the send, so a failed POST still leaves the record stored
                    // locally as NOT SYNCED.
                    SaveLocally();
                    // Reads selectedRow, which Save filled before this method was called.
                    await SendJsonDataAsync();
                    // Reached on every outcome of the send, because SendJsonDataAsync catches its
                    // own exceptions.
                    loadingGrid.Visibility = Visibility.Collapsed;
                    // The window closes after the send whatever the outcome, because
                    // SendJsonDataAsync catches and shows all of its own exceptions.
                    this.Close();
                }
                else
                {
                    // Offline path: the row is written NOT SYNCED and no send is tried.
                    SaveLocally();
                    // The user is told the data is local only; the window closes right after the
                    // message.
                    MyMessage.Show("No Internet", "Data Saved Locally, Internet Connection is not available - Try again ", "Error", 1);
                    this.Close();
                }
            }
            catch (Exception Ex)
            {
                // MyMessageBox.Checker is set to 1 only around this message and reset to 0 after
                // it. On this path the window stays open.
                MyMessageBox.Checker = 1;

                MyMessage.Show("Exception Error", Ex.Message, "Error", 1);
                MyMessageBox.Checker = 0;
            }
        }
        /// <summary>
        /// Copies the controls into selectedRow. Combo fields are copied only when a selection
        /// exists, so a cleared combo keeps the row's old value. Text fields are always copied, so
        /// an empty box writes an empty string. The three id combos are unboxed to long, which
        /// throws InvalidCastException if their SelectedValue holds another type such as a boxed
        /// int; btnSave_Click's catch then shows it.
        /// </summary>
        public void Save()
        {
            if (CmboWell.SelectedValue != null)
                selectedRow.WellId = (long)(CmboWell.SelectedValue);
            if (CmboPipeOD.SelectedValue != null)
                selectedRow.PipeDetailId = (long)(CmboPipeOD.SelectedValue);
            if (CmboInspector.SelectedValue != null)
                selectedRow.InspectorId = (long)(CmboInspector.SelectedValue);
            // Condition values are stored as the string form of the selected value.
            if (CmboIDCoatingCond.SelectedValue != null)
                selectedRow.IDCoatingConditior = CmboIDCoatingCond.SelectedValue.ToString();
            if (CmboODCond.SelectedValue != null)
                selectedRow.ODCond_STNS = CmboODCond.SelectedValue.ToString();
            if (CmboFinalClass.SelectedValue != null)
                selectedRow.FinalClass = CmboFinalClass.SelectedValue.ToString();
            if (CmboHBCondBox.SelectedValue != null)
                selectedRow.BoxToolJointHBCond = CmboHBCondBox.SelectedValue.ToString();
            if (CmboHeatCheck.SelectedValue != null)
                selectedRow.HeatCheck = CmboHeatCheck.SelectedValue.ToString();
            if (CmboBoxCond.SelectedValue != null)
                selectedRow.BoxCond = CmboBoxCond.SelectedValue.ToString();
            if (CmboMPIBox.SelectedValue != null)
                selectedRow.BoxToolJointMPIUTSlipAndUpset = CmboMPIBox.SelectedValue.ToString();
            if (CmboHBCondPin.SelectedValue != null)
                selectedRow.PinToolJointHBCond = CmboHBCondPin.SelectedValue.ToString();
            if (CmboPinCond.SelectedValue != null)
                selectedRow.PinCond = CmboPinCond.SelectedValue.ToString();
            if (CmboMPIPin.SelectedValue != null)
                selectedRow.PinToolJointMPIUTSlipAndUpset = CmboMPIPin.SelectedValue.ToString();

            // Only base fields are written here; the matching *Text properties keep their previous
            // contents.
            selectedRow.BoxToolJointBevelDia = TxtBevelDia.Text;
            selectedRow.PinToolJointBevelDia = TxtBevelDiaPin.Text;
            selectedRow.BoxOD = TxtBoxOD.Text;
            selectedRow.Comments = TxtComments.Text;
            selectedRow.BoxToolJointConnLeng = TxtConnLenBox.Text;
            selectedRow.PinToolJointConnLength = TxtConnLenPin.Text;
            selectedRow.Dept = TxtDepth.Text;
            selectedRow.Diameter = TxtDiameter.Text;
            selectedRow.ID = TxtID.Text;
            selectedRow.Lead = TxtLead.Text;
            selectedRow.LenghtInFeet = TxtLengthInF.Text;
            selectedRow.Necklength = TxtNeckLen.Text;
            selectedRow.PinCylDia = TxtPinCylDia.Text;
            selectedRow.PinNoseDia = TxtPinNoseDia.Text;
            selectedRow.RemWallthick = TxtRemWThick.Text;
            selectedRow.SerialNumber = TxtSerialN.Text;
            selectedRow.ShoulWidth_CBORETHICK = TxtShouldWid.Text;
            selectedRow.BoxToolJointTongSpace = TxtTongSpaceBox.Text;
            selectedRow.PinToolJointTongSpace = TxtTongSpacePin.Text;
        }
        /// <summary>
        /// Has an empty body; calling it changes nothing.
        /// </summary>
        public void Add()
        {
        }

        /// <summary>
        /// Keeps only letters and digits as the user types or pastes, so "12 34-A" becomes "1234A".
        /// char.IsLetterOrDigit accepts Unicode letters and digits, not just ASCII ones.
        /// </summary>
        private void TxtSerialN_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(TxtSerialN.Text))
            {
                // Remove non-alphanumeric characters
                string inputText = new string(TxtSerialN.Text.Where(char.IsLetterOrDigit).ToArray());

                // Update the TextBox only if the content has changed
                if (inputText != TxtSerialN.Text)
                {
                    // Assigning Text raises TextChanged again. The second pass finds nothing to
                    // strip and stops, so the handler does not loop.
                    TxtSerialN.Text = inputText;
                    // After Text is replaced the caret is placed at the end, even when the removed
                    // character was in the middle of the text.
                    TxtSerialN.CaretIndex = inputText.Length; // Set caret position to the end
                }
            }
        }
        /// <summary>
        /// True when every character is a letter or digit. All returns true for an empty string, so
        /// callers check for emptiness first, as btnSave_Click does.
        /// </summary>
        private bool IsValidSerialNumber(string input)
        {
            return input.All(char.IsLetterOrDigit);//Ensures all characters are letters or digits
        }
        /// <summary>
        /// Starts a save. For an edit (Checker 0) it saves with no field checks. For a new record
        /// (Checker 1) it requires well, pipe OD, inspector and a serial, then fills in the new
        /// row's keys and fixed ids before saving. The catch covers synchronous errors, such as a
        /// failed cast in Save, but not errors after SavetoServer's first await.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Checker == 0)
                {
                    this.Save();
                    // Save must come before SavetoServer, which reads only selectedRow and not the
                    // controls.
                    this.SavetoServer();


                }
                else if (Checker == 1)
                {
                    // All three combos must have a selection and the serial must be non-blank. A
                    // serial made only of whitespace fails and leads to the Fill message.
                    if (CmboWell.SelectedValue != null && CmboPipeOD.SelectedValue != null && CmboInspector.SelectedValue != null && !string.IsNullOrEmpty(TxtSerialN.Text) && !string.IsNullOrWhiteSpace(TxtSerialN.Text))
                    {
                        // TxtSerialN_TextChanged already strips other characters, so this normally
                        // passes once the serial is non-empty.
                        if (IsValidSerialNumber(TxtSerialN.Text))
                        {
                            this.Save();
                            // The new SyncId is derived from the SyncIds held in
                            // PipeItemInspection.DisplayList, not from a database query.
                            var DisplayList = PipeItemInspection.DisplayList;
                            string lastSyncId = null;

                            if (DisplayList.Any())
                            {
                                long lastItem;
                                // Every SyncId must parse as a long, or numbering falls back to
                                // "1"; a null SyncId also fails TryParse. The lastItem value
                                // written by TryParse is discarded and replaced by Max below.
                                if (DisplayList.All(item => long.TryParse(item.SyncId, out lastItem)))
                                {
                                    lastItem = DisplayList.Max(item => long.Parse(item.SyncId));
                                    // Takes the numeric maximum, not the string maximum: SyncIds
                                    // "3", "12" and "7" give 12, so the new SyncId is "13".
                                    lastSyncId = (lastItem + 1).ToString();
                                }

                                else
                                {
                                    Console.WriteLine("Error: SyncId is not in a valid format");
                                    // With any unparseable SyncId the new record gets "1", and the
                                    // problem is written only to the console.
                                    lastSyncId = "1";
                                }
                            }
                            else
                            {
                                // If DisplayList is empty, initialize lastSyncId to 1
                                lastSyncId = "1";
                            }

                            // Sets the local key by which later UPDATEs in SaveLocally find this
                            // row.
                            selectedRow.SyncId = lastSyncId;
                            // A new record has no server id yet. SaveLocally inserts it because
                            // Checker is 1; an edit of an existing record keeps its id and takes
                            // the UPDATE branch.
                            selectedRow.PipeItemInspectionId = 0;

                            // Both audit user fields take LoginModel.ID for a new record.
                            selectedRow.CreatedBy = VelteVel.Classes.LoginModel.ID;
                            selectedRow.ModifiedBy = VelteVel.Classes.LoginModel.ID;
                            // Timestamps come from DateTime.Now.ToString(), so the stored format
                            // follows the machine's current culture.
                            selectedRow.CreatedOn = DateTime.Now.ToString();
                            selectedRow.ModifiedOn = DateTime.Now.ToString();
                            // The same fixed type, category, subcategory and standard ids are
                            // written for every record created here. Convert.ToInt32 of an int
                            // literal returns it unchanged.
                            selectedRow.ItemtypeId = Convert.ToInt32(360);
                            selectedRow.ServiceCategoriesId = Convert.ToInt32(7);
                            selectedRow.SubcategoryId = Convert.ToInt32(24);
                            selectedRow.StandardId = Convert.ToInt32(1440);
                            // JobNo comes from Validations.ComboJobID, the same value
                            // GetPipeItemsInspectionApi later sends as jobNo.
                            selectedRow.JobNo = Convert.ToInt32(VelteVel.Classes.Validations.ComboJobID);
                            // Because Checker is 1, SaveLocally takes the INSERT branch for this
                            // row.
                            this.SavetoServer();
                        }
                        else
                        {
                            // Reached only if the serial holds a character that is neither a
                            // letter nor a digit.
                            MyMessage.Show("Invalid Serial Number", "Please enter only numeric values for the serial number.", "Error", 1);
                        }
                    }
                    else
                    {
                        // Shown for any missing combo selection or a blank serial; nothing is
                        // saved and the window stays open.
                        MyMessage.Show("Fill", "Select Inspector, Well, PipeOD, and provide a unique Serial Number", "Error", 1);
                    }
                }
                else
                    MyMessage.Show("Validation Error", "Resolve Errors Please", "Error", 1);

            }
            catch (Exception ex)
            {
                // Uses the plain WPF MessageBox rather than MyMessage. It sees only exceptions
                // thrown before SavetoServer's first await.
                MessageBox.Show(ex.Message);

            }
        }

        /// <summary>
        /// A double-click opens the Converter dialog modally and applies its Value. Null leaves the
        /// box unchanged. "Input" clears the box and unlocks it for typing. Any other value becomes
        /// the text and locks the box read-only, so changing it again needs another double-click.
        /// TxtLengthInF feeds LenghtInFeet through Save and has no range check in this window.
        /// </summary>
        private void TxtLengthInF_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The local named Convert hides System.Convert inside this method.
                Converter Convert = new Converter();
                Convert.ShowDialog();
                if (Convert.Value != null)
                {
                    // "Input" is a marker string from the dialog, compared case-sensitively, not a
                    // value to store.
                    if (Convert.Value == "Input")
                    {
                        TxtLengthInF.Clear();
                        TxtLengthInF.IsReadOnly = false;
                        TxtLengthInF.Focus();
                    }
                    else
                    {
                        // Assigning Text raises TextChanged, so any range check tied to the box
                        // runs on the converted value at once.
                        TxtLengthInF.Text = Convert.Value;
                        // Locking the box keeps the converted value from being edited by hand;
                        // choosing "Input" in the dialog unlocks it again.
                        TxtLengthInF.IsReadOnly = true;
                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Key filtering for TxtLengthInF is done by Validations.KeyDown. Any exception from it is
        /// swallowed, leaving the key event as that call left it.
        /// </summary>
        private void TxtLengthInF_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                VelteVel.Classes.Validations.KeyDown(e, TxtLengthInF);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Typing into TxtRemWThick goes through Validations.KeyDown. If an earlier conversion
        /// locked the box, a double-click and "Input" are needed before typing works again.
        /// </summary>
        private void TxtRemWThick_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                VelteVel.Classes.Validations.KeyDown(e, TxtRemWThick);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same Converter flow as TxtLengthInF. With a pipe OD chosen, the converted text is
        /// checked against the "RWT_R" rows at once, and Save stores it in RemWallthick.
        /// </summary>
        private void TxtRemWThick_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Converter Convert = new Converter();
                Convert.ShowDialog();
                if (Convert.Value != null)
                {
                    if (Convert.Value == "Input")
                    {
                        TxtRemWThick.Clear();
                        TxtRemWThick.IsReadOnly = false;
                        TxtRemWThick.Focus();
                    }
                    else
                    {
                        TxtRemWThick.Text = Convert.Value;
                        TxtRemWThick.IsReadOnly = true;
                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Typing into TxtShouldWid goes through Validations.KeyDown; exceptions from it are
        /// dropped.
        /// </summary>
        private void TxtShouldWid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                VelteVel.Classes.Validations.KeyDown(e, TxtShouldWid);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same Converter flow. The converted text is checked against "SWCBT_R" through
        /// ValidateEnteredValueForTextBox, and Save stores it in ShoulWidth_CBORETHICK.
        /// </summary>
        private void TxtShouldWid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Converter Convert = new Converter();
                Convert.ShowDialog();
                if (Convert.Value != null)
                {
                    if (Convert.Value == "Input")
                    {
                        TxtShouldWid.Clear();
                        TxtShouldWid.IsReadOnly = false;
                        TxtShouldWid.Focus();
                    }
                    else
                    {
                        TxtShouldWid.Text = Convert.Value;
                        TxtShouldWid.IsReadOnly = true;
                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Typing into TxtDepth goes through Validations.KeyDown before any range check.
        /// </summary>
        private void TxtDepth_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                VelteVel.Classes.Validations.KeyDown(e, TxtDepth);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same Converter flow. The result is checked against "Depth_R" and stored by Save in Dept.
        /// </summary>
        private void TxtDepth_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Converter Convert = new Converter();
                Convert.ShowDialog();
                if (Convert.Value != null)
                {
                    if (Convert.Value == "Input")
                    {
                        TxtDepth.Clear();
                        TxtDepth.IsReadOnly = false;
                        TxtDepth.Focus();
                    }
                    else
                    {
                        TxtDepth.Text = Convert.Value;
                        TxtDepth.IsReadOnly = true;
                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same Converter flow for TxtDiameter. The result is checked against "Diameter_R" and
        /// stored in Diameter.
        /// </summary>
        private void TxtDiameter_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Converter Convert = new Converter();
                Convert.ShowDialog();
                if (Convert.Value != null)
                {
                    if (Convert.Value == "Input")
                    {
                        TxtDiameter.Clear();
                        TxtDiameter.IsReadOnly = false;
                        TxtDiameter.Focus();
                    }
                    else
                    {
                        TxtDiameter.Text = Convert.Value;
                        TxtDiameter.IsReadOnly = true;
                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Typing into TxtDiameter goes through Validations.KeyDown; exceptions from it are
        /// dropped.
        /// </summary>
        private void TxtDiameter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                VelteVel.Classes.Validations.KeyDown(e, TxtDiameter);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Typing into TxtTongSpaceBox goes through Validations.KeyDown, the same filter used by
        /// every measurement box here.
        /// </summary>
        private void TxtTongSpaceBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                VelteVel.Classes.Validations.KeyDown(e, TxtTongSpaceBox);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same Converter flow. The result is checked against "BTJToolSp_R" and stored in
        /// BoxToolJointTongSpace.
        /// </summary>
        private void TxtTongSpaceBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Converter Convert = new Converter();
                Convert.ShowDialog();
                if (Convert.Value != null)
                {
                    if (Convert.Value == "Input")
                    {
                        TxtTongSpaceBox.Clear();
                        TxtTongSpaceBox.IsReadOnly = false;
                        TxtTongSpaceBox.Focus();
                    }
                    else
                    {
                        TxtTongSpaceBox.Text = Convert.Value;
                        TxtTongSpaceBox.IsReadOnly = true;
                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Typing into TxtBevelDia goes through Validations.KeyDown; exceptions from it are
        /// dropped.
        /// </summary>
        private void TxtBevelDia_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                VelteVel.Classes.Validations.KeyDown(e, TxtBevelDia);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same Converter flow. The result is checked against "BTJBevelDia_R" and stored in
        /// BoxToolJointBevelDia.
        /// </summary>
        private void TxtBevelDia_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Converter Convert = new Converter();
                Convert.ShowDialog();
                if (Convert.Value != null)
                {
                    if (Convert.Value == "Input")
                    {
                        TxtBevelDia.Clear();
                        TxtBevelDia.IsReadOnly = false;
                        TxtBevelDia.Focus();
                    }
                    else
                    {
                        TxtBevelDia.Text = Convert.Value;
                        TxtBevelDia.IsReadOnly = true;
                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same Converter flow. The result is checked against "BTJConnLeng_R" and stored in
        /// BoxToolJointConnLeng.
        /// </summary>
        private void TxtConnLenBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Converter Convert = new Converter();
                Convert.ShowDialog();
                if (Convert.Value != null)
                {
                    if (Convert.Value == "Input")
                    {
                        TxtConnLenBox.Clear();
                        TxtConnLenBox.IsReadOnly = false;
                        TxtConnLenBox.Focus();
                    }
                    else
                    {
                        TxtConnLenBox.Text = Convert.Value;
                        TxtConnLenBox.IsReadOnly = true;
                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Typing into TxtConnLenBox goes through Validations.KeyDown; exceptions from it are
        /// dropped.
        /// </summary>
        private void TxtConnLenBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                VelteVel.Classes.Validations.KeyDown(e, TxtConnLenBox);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same Converter flow. The result is checked against "BTJBoxOD_R" and stored in BoxOD.
        /// </summary>
        private void TxtBoxOD_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Converter Convert = new Converter();
                Convert.ShowDialog();
                if (Convert.Value != null)
                {
                    if (Convert.Value == "Input")
                    {
                        TxtBoxOD.Clear();
                        TxtBoxOD.IsReadOnly = false;
                        TxtBoxOD.Focus();
                    }
                    else
                    {
                        TxtBoxOD.Text = Convert.Value;
                        TxtBoxOD.IsReadOnly = true;
                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Typing into TxtBoxOD goes through Validations.KeyDown; exceptions from it are dropped.
        /// </summary>
        private void TxtBoxOD_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                VelteVel.Classes.Validations.KeyDown(e, TxtBoxOD);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Typing into TxtID goes through Validations.KeyDown. The box feeds the row's ID field,
        /// not its key.
        /// </summary>
        private void TxtID_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                VelteVel.Classes.Validations.KeyDown(e, TxtID);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same Converter flow. The result is checked against "PinID", the one key here without an
        /// "_R" ending, and stored in ID.
        /// </summary>
        private void TxtID_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Converter Convert = new Converter();
                Convert.ShowDialog();
                if (Convert.Value != null)
                {
                    if (Convert.Value == "Input")
                    {
                        TxtID.Clear();
                        TxtID.IsReadOnly = false;
                        TxtID.Focus();
                    }
                    else
                    {
                        TxtID.Text = Convert.Value;
                        TxtID.IsReadOnly = true;
                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Typing into TxtTongSpacePin goes through Validations.KeyDown; exceptions from it are
        /// dropped.
        /// </summary>
        private void TxtTongSpacePin_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                VelteVel.Classes.Validations.KeyDown(e, TxtTongSpacePin);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same Converter flow. The result is checked against "PinTongSp_R" and stored in
        /// PinToolJointTongSpace.
        /// </summary>
        private void TxtTongSpacePin_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Converter Convert = new Converter();
                Convert.ShowDialog();
                if (Convert.Value != null)
                {
                    if (Convert.Value == "Input")
                    {
                        TxtTongSpacePin.Clear();
                        TxtTongSpacePin.IsReadOnly = false;
                        TxtTongSpacePin.Focus();
                    }
                    else
                    {
                        TxtTongSpacePin.Text = Convert.Value;
                        TxtTongSpacePin.IsReadOnly = true;
                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Typing into TxtBevelDiaPin goes through Validations.KeyDown; exceptions from it are
        /// dropped.
        /// </summary>
        private void TxtBevelDiaPin_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                VelteVel.Classes.Validations.KeyDown(e, TxtBevelDiaPin);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same Converter flow. The result is checked against "PinBevelDia_R" and stored in
        /// PinToolJointBevelDia.
        /// </summary>
        private void TxtBevelDiaPin_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Converter Convert = new Converter();
                Convert.ShowDialog();
                if (Convert.Value != null)
                {
                    if (Convert.Value == "Input")
                    {
                        TxtBevelDiaPin.Clear();
                        TxtBevelDiaPin.IsReadOnly = false;
                        TxtBevelDiaPin.Focus();
                    }
                    else
                    {
                        TxtBevelDiaPin.Text = Convert.Value;
                        TxtBevelDiaPin.IsReadOnly = true;
                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Typing into TxtConnLenPin goes through Validations.KeyDown; exceptions from it are
        /// dropped.
        /// </summary>
        private void TxtConnLenPin_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                VelteVel.Classes.Validations.KeyDown(e, TxtConnLenPin);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same Converter flow. The result is checked against "PinConnleng_R" and stored in
        /// PinToolJointConnLength.
        /// </summary>
        private void TxtConnLenPin_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Converter Convert = new Converter();
                Convert.ShowDialog();
                if (Convert.Value != null)
                {
                    if (Convert.Value == "Input")
                    {
                        TxtConnLenPin.Clear();
                        TxtConnLenPin.IsReadOnly = false;
                        TxtConnLenPin.Focus();
                    }
                    else
                    {
                        TxtConnLenPin.Text = Convert.Value;
                        TxtConnLenPin.IsReadOnly = true;
                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Typing into TxtPinNoseDia goes through Validations.KeyDown; exceptions from it are
        /// dropped.
        /// </summary>
        private void TxtPinNoseDia_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                VelteVel.Classes.Validations.KeyDown(e, TxtPinNoseDia);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same Converter flow. The result is checked against "PinNoseDia_R" and stored in
        /// PinNoseDia.
        /// </summary>
        private void TxtPinNoseDia_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Converter Convert = new Converter();
                Convert.ShowDialog();
                if (Convert.Value != null)
                {
                    if (Convert.Value == "Input")
                    {
                        TxtPinNoseDia.Clear();
                        TxtPinNoseDia.IsReadOnly = false;
                        TxtPinNoseDia.Focus();
                    }
                    else
                    {
                        TxtPinNoseDia.Text = Convert.Value;
                        TxtPinNoseDia.IsReadOnly = true;
                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Typing into TxtPinCylDia goes through Validations.KeyDown; exceptions from it are
        /// dropped.
        /// </summary>
        private void TxtPinCylDia_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                VelteVel.Classes.Validations.KeyDown(e, TxtPinCylDia);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same Converter flow. The result is checked against "PinCytDia_R" and stored in
        /// PinCylDia.
        /// </summary>
        private void TxtPinCylDia_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Converter Convert = new Converter();
                Convert.ShowDialog();
                if (Convert.Value != null)
                {
                    if (Convert.Value == "Input")
                    {
                        TxtPinCylDia.Clear();
                        TxtPinCylDia.IsReadOnly = false;
                        TxtPinCylDia.Focus();
                    }
                    else
                    {
                        TxtPinCylDia.Text = Convert.Value;
                        TxtPinCylDia.IsReadOnly = true;
                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Typing into TxtLead goes through Validations.KeyDown; exceptions from it are dropped.
        /// </summary>
        private void TxtLead_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                VelteVel.Classes.Validations.KeyDown(e, TxtLead);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same Converter flow. The result is checked against "PinLead_R" and stored in Lead.
        /// </summary>
        private void TxtLead_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Converter Convert = new Converter();
                Convert.ShowDialog();
                if (Convert.Value != null)
                {
                    if (Convert.Value == "Input")
                    {
                        TxtLead.Clear();
                        TxtLead.IsReadOnly = false;
                        TxtLead.Focus();
                    }
                    else
                    {
                        TxtLead.Text = Convert.Value;
                        TxtLead.IsReadOnly = true;
                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Typing into TxtNeckLen goes through Validations.KeyDown; exceptions from it are dropped.
        /// </summary>
        private void TxtNeckLen_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                VelteVel.Classes.Validations.KeyDown(e, TxtNeckLen);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same Converter flow. The result is checked against "PinNeckLength_R" and stored in
        /// Necklength.
        /// </summary>
        private void TxtNeckLen_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Converter Convert = new Converter();
                Convert.ShowDialog();
                if (Convert.Value != null)
                {
                    if (Convert.Value == "Input")
                    {
                        TxtNeckLen.Clear();
                        TxtNeckLen.IsReadOnly = false;
                        TxtNeckLen.Focus();
                    }
                    else
                    {
                        TxtNeckLen.Text = Convert.Value;
                        TxtNeckLen.IsReadOnly = true;
                    }

                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Rebuilds the min/max hint labels for the chosen pipe detail. Each PipeRanges row for it
        /// names a Label through FieldName, and that label gets the bounds as content and is made
        /// visible. Rows that name no Label are skipped. Changing the pipe detail does not recolour
        /// the text boxes; each box updates its colour on its next text change.
        /// </summary>
        private void CmboPipeOD_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CmboPipeOD.SelectedValue != null)
            {
                // SelectedValue must be a boxed long. Any other boxed type throws
                // InvalidCastException, and this handler has no catch.
                long selectedPipeDetailId = (long)CmboPipeOD.SelectedValue;
                // PipeRanges is converted in full on every selection. A null table gives an empty
                // list, so no labels are shown.
                List<APIResponses.PipeRangesResponse.PipeRangesList> PipeRangesList = DataTableToList(PipeRanges);
                var rangesForSelectedPipeDetail = PipeRangesList
                    .Where(range => range.PipeDetailId == selectedPipeDetailId);

                // Any() runs the deferred Where once, and the foreach below runs it again over the
                // same list.
                bool areThereRanges = rangesForSelectedPipeDetail.Any(); // Check if there are any ranges

                // Hide all labels
                CollapseAllLabels();


                // Process ranges for the selected PipeDetailId

                foreach (var range in rangesForSelectedPipeDetail)
                {

                    // FieldName is also the XAML name of the hint label, and the same keys, such
                    // as "RWT_R", are the strings the validators filter on. The label name, the
                    // table value and the validator string must all match.
                    Label label = FindLabelByName(range.FieldName);
                    // A row with both bounds empty still makes its label visible, carrying
                    // whatever content it had before.
                    if (label != null)
                    {
                        // Set Content of label based on ranges
                        if (!string.IsNullOrEmpty(range.MinRange) && !string.IsNullOrEmpty(range.MaxRange))
                        {
                            // With MinRange "0.5" and MaxRange "0.75" the label reads "Min 0.5 -
                            // Max 0.75". The bounds are shown exactly as stored, not reformatted.
                            label.Content = $"Min {range.MinRange} - Max {range.MaxRange}";
                        }
                        else if (!string.IsNullOrEmpty(range.MinRange))
                        {
                            label.Content = $"Min {range.MinRange}";
                        }
                        else if (!string.IsNullOrEmpty(range.MaxRange))
                        {
                            // A max-only row, e.g. MaxRange "12", reads "Max 12".
                            label.Content = $"Max {range.MaxRange}";
                        }

                        // Show the label
                        label.Visibility = Visibility.Visible;
                    }
                }

                // If there are no ranges for the selected PipeDetailId, hide the labels
                if (!areThereRanges)
                {
                    // With no rows for this pipe detail, the earlier collapse has already hidden
                    // every hint label; this second pass gives the same result.
                    CollapseAllLabels();

                }


            }


        }
        /// <summary>
        /// Hides hint labels by their content, not by name. Any Label in the window's visual tree
        /// whose content text contains "Min" or "Max" (case-sensitive) is collapsed, including
        /// unrelated labels such as one reading "Maximum". Labels whose content contains neither
        /// keep their visibility.
        /// </summary>
        private void CollapseAllLabels()
        {
            // The walk starts at the window itself, so every Label in its visual tree is examined.
            var labels = FindVisualChildren<Label>(this);

            foreach (var label in labels)
            {
                // Check the text of the label to determine if it's one of the range labels
                if (label.Content != null && (label.Content.ToString().Contains("Min") || label.Content.ToString().Contains("Max")))
                {
                    // Collapsed, not just hidden, so the label takes no layout space until a later
                    // selection shows it again.
                    label.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Walks the visual tree depth-first through VisualTreeHelper, yielding each parent before
        /// its children. Each level is a nested iterator, so an element deep in the tree passes
        /// through one yield per ancestor. A null root yields nothing.
        /// </summary>
        private IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    // Recurses into every child, matched or not, so Labels nested in panels or
                    // inside other Labels are found too.
                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }
        /// <summary>
        /// FindName searches this window's name scope. It returns null when the name is absent or
        /// the element is not a Label, and the caller then skips that row.
        /// </summary>
        private Label FindLabelByName(string name)
        {
            return FindName(name) as Label;
        }
        /// <summary>
        /// Maps each PipeRanges row to a PipeRangesList item, and returns an empty list for a null
        /// table. A DBNull in MinRange, MaxRange, FieldName or DisplayName becomes "" through
        /// ToString, which the validators read as no bound. A DBNull in PipeRangeId, PipeDetailId
        /// or OrderBy makes Convert.ToInt32 throw, and a missing column throws too; none of the
        /// callers catch either.
        /// </summary>
        private List<APIResponses.PipeRangesResponse.PipeRangesList> DataTableToList(System.Data.DataTable dataTable)
        {
            List<APIResponses.PipeRangesResponse.PipeRangesList> convertedList = new List<APIResponses.PipeRangesResponse.PipeRangesList>();

            if (dataTable == null)
                return convertedList;

            foreach (System.Data.DataRow row in dataTable.Rows)
            {


                // Column names here must match the local PipeRanges table exactly, since rows are
                // indexed by name.
                APIResponses.PipeRangesResponse.PipeRangesList item = new APIResponses.PipeRangesResponse.PipeRangesList
                {
                    PipeRangeId = Convert.ToInt32(row["PipeRangeId"]),
                    FieldName = row["FieldName"].ToString(),
                    MinRange = row["MinRange"].ToString(),
                    MaxRange = row["MaxRange"].ToString(),
                    PipeDetailId = Convert.ToInt32(row["PipeDetailId"]),
                    DisplayName = row["DisplayName"].ToString(),
                    OrderBy = Convert.ToInt32(row["OrderBy"])
                };

                convertedList.Add(item);
            }

            return convertedList;


        }
        /// <summary>
        /// The range check runs only once a pipe OD is chosen; without one the box keeps its
        /// current colour.
        /// </summary>
        private void TxtRemWThick_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CmboPipeOD.SelectedItem != null)
            {
                ValidateEnteredValue((long)CmboPipeOD.SelectedValue);
            }
        }
        /// <summary>
        /// Colours TxtRemWThick by the "RWT_R" rows for the pipe detail. The box is black when no
        /// rows exist, when the text does not parse as a double, when every row has both bounds
        /// empty, or when any row accepts the value. Otherwise it is red. Bounds are inclusive.
        /// </summary>
        private void ValidateEnteredValue(long selectedPipeDetailId)
        {
            // Read straight from the box rather than from the event, so the check always sees the
            // current text.
            string enteredValue = TxtRemWThick.Text;
            List<APIResponses.PipeRangesResponse.PipeRangesList> PipeRangesList = DataTableToList(PipeRanges);
            var rangesForSelectedPipeDetail = PipeRangesList
                .Where(range => range.PipeDetailId == selectedPipeDetailId && range.FieldName == "RWT_R"); // Filter by FieldName

            // No matching rows means the outer else below sets black.
            bool areThereRanges = rangesForSelectedPipeDetail.Any(); // Check if there are any ranges

            if (areThereRanges)
            {
                bool isValid = false;
                bool isValid2 = false;
                // isNoRange stays true unless the text parses and some row has a bound. An empty
                // or non-numeric entry is therefore never marked red: with rows present and text
                // "abc", the box is black.
                bool isNoRange = true;
                foreach (var range in rangesForSelectedPipeDetail)
                {
                    // Validate entered value against the current range
                    if (double.TryParse(enteredValue, out double enteredDouble))
                    {
                        // Parsing uses the current culture, so the decimal separator of the
                        // machine decides how both the entry and the stored bounds are read.
                        if (!string.IsNullOrEmpty(range.MinRange) || !string.IsNullOrEmpty(range.MaxRange))
                        {
                            isNoRange = false; // If any range is found, set isNoRange to false
                            if (!string.IsNullOrEmpty(range.MinRange) && !string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MinRange, out double min) && double.TryParse(range.MaxRange, out double max))
                                {
                                    // With bounds "0.25" and "0.5", the entry "0.5" passes because
                                    // the test is inclusive, and "0.51" does not. A row whose
                                    // bound strings do not parse can never pass, but it has
                                    // already cleared isNoRange, so it can leave the box red.
                                    if (enteredDouble >= min && enteredDouble <= max)
                                    {
                                        isValid = true;
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MinRange))
                            {
                                if (double.TryParse(range.MinRange, out double min))
                                {
                                    // For a min-only row, entry 10 with min "8" passes. Entry 7.9
                                    // fails this row, and the loop goes on to the next row.
                                    if (enteredDouble >= min)
                                    {
                                        isValid = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MaxRange, out double max))
                                {
                                    // For a max-only row, entry 3 with max "3" passes.
                                    if (enteredDouble <= max)
                                    {
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                        }
                    }
                }

                // If no ranges are defined, add the value without validation
                if (isNoRange)
                {

                    // Sets explicit black for text and border rather than clearing the local
                    // values, so an earlier red is replaced.
                    TxtRemWThick.Foreground = Brushes.Black;
                    TxtRemWThick.BorderBrush = Brushes.Black;
                }
                else if (isValid || isValid2)
                {
                    // If the entered value is valid for any range, allow entry
                    TxtRemWThick.Foreground = Brushes.Black;
                    TxtRemWThick.BorderBrush = Brushes.Black;
                }
                else
                {
                    // If the entered value is outside all ranges, mark it in red
                    TxtRemWThick.Foreground = Brushes.Red;
                    // Red only marks the value; nothing here stops Save from storing it.
                    TxtRemWThick.BorderBrush = Brushes.Red;
                }
            }
            else
            {
                // If no ranges are defined, allow entry without validation
                TxtRemWThick.Foreground = Brushes.Black;
                TxtRemWThick.BorderBrush = Brushes.Black;
            }
        }


        /// <summary>
        /// Passes the box's text and its key "SWCBT_R" to the shared validator.
        /// </summary>
        private void TxtShouldWid_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CmboPipeOD.SelectedItem != null)
            {
                string enteredValue = TxtShouldWid.Text;
                long selectedPipeDetailId = (long)CmboPipeOD.SelectedValue;
                ValidateEnteredValueForTextBox(selectedPipeDetailId, enteredValue, "SWCBT_R");
            }


        }
        /// <summary>
        /// Follows the same range rules as ValidateEnteredValue, but takes the text and field key
        /// as parameters. The colour is always applied to TxtShouldWid, whatever key is passed, so
        /// calling it for another box would recolour TxtShouldWid instead.
        /// </summary>
        private void ValidateEnteredValueForTextBox(long selectedPipeDetailId, string enteredValue, string fieldName)
        {
            // The whole table is converted again on each keystroke in TxtShouldWid.
            List<APIResponses.PipeRangesResponse.PipeRangesList> PipeRangesList = DataTableToList(PipeRanges);
            var rangesForSelectedPipeDetail = PipeRangesList
                .Where(range => range.PipeDetailId == selectedPipeDetailId && range.FieldName == fieldName); // Filter by FieldName

            bool areThereRanges = rangesForSelectedPipeDetail.Any(); // Check if there are any ranges

            if (areThereRanges)
            {
                bool isValid = false;
                bool isValid2 = false;
                bool isNoRange = true;
                foreach (var range in rangesForSelectedPipeDetail)
                {
                    // Validate entered value against the current range
                    if (double.TryParse(enteredValue, out double enteredDouble))
                    {
                        if (!string.IsNullOrEmpty(range.MinRange) || !string.IsNullOrEmpty(range.MaxRange))
                        {
                            isNoRange = false;
                            if (!string.IsNullOrEmpty(range.MinRange) && !string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MinRange, out double min) && double.TryParse(range.MaxRange, out double max))
                                {
                                    // With bounds "1" and "1.25", an entry of "1.1" sets both
                                    // flags and ends the loop at this row.
                                    if (enteredDouble >= min && enteredDouble <= max)
                                    {

                                        isValid = true;
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MinRange))
                            {
                                if (double.TryParse(range.MinRange, out double min))
                                {
                                    if (enteredDouble >= min)
                                    {

                                        isValid = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MaxRange, out double max))
                                {
                                    if (enteredDouble <= max)
                                    {

                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }


                        }
                    }
                }
                // If no ranges are defined, add the value without validation
                if (isNoRange)
                {
                    // Reached when the text is non-numeric or every matching row has empty bounds.
                    TxtShouldWid.Foreground = Brushes.Black;
                    TxtShouldWid.BorderBrush = Brushes.Black;
                }
                else if (isValid || isValid2)
                {
                    // If the entered value is valid for any range, allow entry
                    TxtShouldWid.Foreground = Brushes.Black;
                    TxtShouldWid.BorderBrush = Brushes.Black;
                }
                else
                {
                    // If the entered value is outside all ranges, mark it in red
                    TxtShouldWid.Foreground = Brushes.Red;
                    // Reached only when at least one row has a bound and no row accepts the parsed
                    // value.
                    TxtShouldWid.BorderBrush = Brushes.Red;
                }
            }
            else
            {
                // If no ranges are defined, allow entry without validation
                TxtShouldWid.Foreground = Brushes.Black;
                TxtShouldWid.BorderBrush = Brushes.Black;
            }
        }


        /// <summary>
        /// Depth is checked only after a pipe OD is chosen.
        /// </summary>
        private void TxtDepth_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CmboPipeOD.SelectedItem != null)
            {
                ValidateEnteredValueForTxtDepth((long)CmboPipeOD.SelectedValue);
            }
        }
        /// <summary>
        /// Colours TxtDepth by the "Depth_R" rows, with the same rules as ValidateEnteredValue:
        /// inclusive bounds, black for no rows or non-numeric text, red when no row with a bound
        /// accepts the value.
        /// </summary>
        private void ValidateEnteredValueForTxtDepth(long selectedPipeDetailId)
        {
            string enteredValue = TxtDepth.Text;
            List<APIResponses.PipeRangesResponse.PipeRangesList> PipeRangesList = DataTableToList(PipeRanges);
            var rangesForSelectedPipeDetail = PipeRangesList
                .Where(range => range.PipeDetailId == selectedPipeDetailId && range.FieldName == "Depth_R"); // Filter by FieldName

            bool areThereRanges = rangesForSelectedPipeDetail.Any(); // Check if there are any range

            if (areThereRanges)
            {
                bool isValid = false;
                bool isValid2 = false;
                bool isNoRange = true;
                foreach (var range in rangesForSelectedPipeDetail)
                {
                    // Validate entered value against the current range
                    if (double.TryParse(enteredValue, out double enteredDouble))
                    {
                        if (!string.IsNullOrEmpty(range.MinRange) || !string.IsNullOrEmpty(range.MaxRange))
                        {
                            isNoRange = false;
                            if (!string.IsNullOrEmpty(range.MinRange) && !string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MinRange, out double min) && double.TryParse(range.MaxRange, out double max))
                                {
                                    // With two rows, "2".."3" and "5".."6", an entry of 5.5 fails
                                    // the first row and passes the second; any one passing row is
                                    // enough.
                                    if (enteredDouble >= min && enteredDouble <= max)
                                    {
                                        isValid = true;
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MinRange))
                            {
                                if (double.TryParse(range.MinRange, out double min))
                                {
                                    if (enteredDouble >= min)
                                    {
                                        isValid = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MaxRange, out double max))
                                {
                                    if (enteredDouble <= max)
                                    {
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                        }
                    }
                }

                // If no ranges are defined, add the value without validation
                if (isNoRange)
                {

                    TxtDepth.Foreground = Brushes.Black;
                    TxtDepth.BorderBrush = Brushes.Black;
                }
                else if (isValid || isValid2)
                {
                    // If the entered value is valid for any range, allow entry
                    TxtDepth.Foreground = Brushes.Black;
                    TxtDepth.BorderBrush = Brushes.Black;
                }
                else
                {
                    // If the entered value is outside all ranges, mark it in red
                    TxtDepth.Foreground = Brushes.Red;
                    // With the same two rows, an entry of 4 passes neither row and the box turns
                    // red.
                    TxtDepth.BorderBrush = Brushes.Red;
                }
            }
            else
            {
                // If no ranges are defined, allow entry without validation
                TxtDepth.Foreground = Brushes.Black;
                TxtDepth.BorderBrush = Brushes.Black;
            }
        }


        /// <summary>
        /// Diameter is checked only after a pipe OD is chosen.
        /// </summary>
        private void TxtDiameter_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CmboPipeOD.SelectedItem != null)
            {
                ValidateEnteredValueForTxtDiameter((long)CmboPipeOD.SelectedValue);
            }
        }
        /// <summary>
        /// Colours TxtDiameter by the "Diameter_R" rows, with the same inclusive bounds and black
        /// or red outcome as the other validators.
        /// </summary>
        private void ValidateEnteredValueForTxtDiameter(long selectedPipeDetailId)
        {
            string enteredValue = TxtDiameter.Text;
            List<APIResponses.PipeRangesResponse.PipeRangesList> PipeRangesList = DataTableToList(PipeRanges);
            var rangesForSelectedPipeDetail = PipeRangesList
                .Where(range => range.PipeDetailId == selectedPipeDetailId && range.FieldName == "Diameter_R"); // Filter by FieldName

            bool areThereRanges = rangesForSelectedPipeDetail.Any(); // Check if there are any range

            if (areThereRanges)
            {
                bool isValid = false;
                bool isValid2 = false;
                bool isNoRange = true;
                foreach (var range in rangesForSelectedPipeDetail)
                {
                    // Validate entered value against the current range
                    if (double.TryParse(enteredValue, out double enteredDouble))
                    {
                        if (!string.IsNullOrEmpty(range.MinRange) || !string.IsNullOrEmpty(range.MaxRange))
                        {
                            isNoRange = false;
                            if (!string.IsNullOrEmpty(range.MinRange) && !string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MinRange, out double min) && double.TryParse(range.MaxRange, out double max))
                                {
                                    // An entry exactly equal to min or max passes, because both
                                    // comparisons include equality.
                                    if (enteredDouble >= min && enteredDouble <= max)
                                    {
                                        isValid = true;
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MinRange))
                            {
                                if (double.TryParse(range.MinRange, out double min))
                                {
                                    if (enteredDouble >= min)
                                    {
                                        isValid = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MaxRange, out double max))
                                {
                                    if (enteredDouble <= max)
                                    {
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                        }
                    }
                }

                // If no ranges are defined, add the value without validation
                if (isNoRange)
                {

                    TxtDiameter.Foreground = Brushes.Black;
                    TxtDiameter.BorderBrush = Brushes.Black;
                }
                else if (isValid || isValid2)
                {
                    // If the entered value is valid for any range, allow entry
                    TxtDiameter.Foreground = Brushes.Black;
                    TxtDiameter.BorderBrush = Brushes.Black;
                }
                else
                {
                    // If the entered value is outside all ranges, mark it in red
                    TxtDiameter.Foreground = Brushes.Red;
                    // Red persists until the text changes to an accepted or non-numeric value.
                    TxtDiameter.BorderBrush = Brushes.Red;
                }
            }
            else
            {
                // If no ranges are defined, allow entry without validation
                TxtDiameter.Foreground = Brushes.Black;
                TxtDiameter.BorderBrush = Brushes.Black;
            }
        }

        /// <summary>
        /// The check runs for TxtTongSpaceBox only after a pipe OD is chosen.
        /// </summary>
        private void TxtTongSpaceBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CmboPipeOD.SelectedItem != null)
            {
                ValidateEnteredValueForTxtTongSpaceBox((long)CmboPipeOD.SelectedValue);
            }
        }
        /// <summary>
        /// Colours TxtTongSpaceBox by the "BTJToolSp_R" rows, using the shared range rules.
        /// </summary>
        private void ValidateEnteredValueForTxtTongSpaceBox(long selectedPipeDetailId)
        {
            string enteredValue = TxtTongSpaceBox.Text;
            List<APIResponses.PipeRangesResponse.PipeRangesList> PipeRangesList = DataTableToList(PipeRanges);
            var rangesForSelectedPipeDetail = PipeRangesList
                .Where(range => range.PipeDetailId == selectedPipeDetailId && range.FieldName == "BTJToolSp_R"); // Filter by FieldName

            bool areThereRanges = rangesForSelectedPipeDetail.Any(); // Check if there are any range

            if (areThereRanges)
            {
                bool isValid = false;
                bool isValid2 = false;
                bool isNoRange = true;
                foreach (var range in rangesForSelectedPipeDetail)
                {
                    // Validate entered value against the current range
                    if (double.TryParse(enteredValue, out double enteredDouble))
                    {
                        if (!string.IsNullOrEmpty(range.MinRange) || !string.IsNullOrEmpty(range.MaxRange))
                        {
                            isNoRange = false;
                            if (!string.IsNullOrEmpty(range.MinRange) && !string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MinRange, out double min) && double.TryParse(range.MaxRange, out double max))
                                {
                                    // With bounds "4" and "6", an entry of "6.0" parses to 6 and
                                    // passes.
                                    if (enteredDouble >= min && enteredDouble <= max)
                                    {
                                        isValid = true;
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MinRange))
                            {
                                if (double.TryParse(range.MinRange, out double min))
                                {
                                    if (enteredDouble >= min)
                                    {
                                        isValid = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MaxRange, out double max))
                                {
                                    if (enteredDouble <= max)
                                    {
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                        }
                    }
                }

                // If no ranges are defined, add the value without validation
                if (isNoRange)
                {

                    TxtTongSpaceBox.Foreground = Brushes.Black;
                    TxtTongSpaceBox.BorderBrush = Brushes.Black;
                }
                else if (isValid || isValid2)
                {
                    // If the entered value is valid for any range, allow entry
                    TxtTongSpaceBox.Foreground = Brushes.Black;
                    TxtTongSpaceBox.BorderBrush = Brushes.Black;
                }
                else
                {
                    // If the entered value is outside all ranges, mark it in red
                    TxtTongSpaceBox.Foreground = Brushes.Red;
                    // Red also results when a row's bounds are present but unparseable and no
                    // other row passes.
                    TxtTongSpaceBox.BorderBrush = Brushes.Red;
                }
            }
            else
            {
                // If no ranges are defined, add the value
                TxtTongSpaceBox.Foreground = Brushes.Black;
                TxtTongSpaceBox.BorderBrush = Brushes.Black;
            }
        }

        /// <summary>
        /// The check runs for TxtBevelDia only after a pipe OD is chosen.
        /// </summary>
        private void TxtBevelDia_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CmboPipeOD.SelectedItem != null)
            {
                ValidateEnteredValueForTxtBevelDia((long)CmboPipeOD.SelectedValue);
            }
        }
        /// <summary>
        /// Colours TxtBevelDia by the "BTJBevelDia_R" rows, using the shared range rules.
        /// </summary>
        private void ValidateEnteredValueForTxtBevelDia(long selectedPipeDetailId)
        {
            string enteredValue = TxtBevelDia.Text;
            List<APIResponses.PipeRangesResponse.PipeRangesList> PipeRangesList = DataTableToList(PipeRanges);
            var rangesForSelectedPipeDetail = PipeRangesList
                .Where(range => range.PipeDetailId == selectedPipeDetailId && range.FieldName == "BTJBevelDia_R"); // Filter by FieldName

            bool areThereRanges = rangesForSelectedPipeDetail.Any(); // Check if there are any range

            if (areThereRanges)
            {
                bool isValid = false;
                bool isValid2 = false;
                bool isNoRange = true;

                foreach (var range in rangesForSelectedPipeDetail)
                {
                    // Validate entered value against the current range
                    if (double.TryParse(enteredValue, out double enteredDouble))
                    {
                        if (!string.IsNullOrEmpty(range.MinRange) || !string.IsNullOrEmpty(range.MaxRange))
                        {
                            isNoRange = false;
                            if (!string.IsNullOrEmpty(range.MinRange) && !string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MinRange, out double min) && double.TryParse(range.MaxRange, out double max))
                                {
                                    // With a min-only row "3" and a max-only row "2", an entry of
                                    // 2.5 fails the max row but passes the min row, so any row
                                    // that accepts it is enough.
                                    if (enteredDouble >= min && enteredDouble <= max)
                                    {
                                        isValid = true;
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MinRange))
                            {
                                if (double.TryParse(range.MinRange, out double min))
                                {
                                    if (enteredDouble >= min)
                                    {
                                        isValid = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MaxRange, out double max))
                                {
                                    if (enteredDouble <= max)
                                    {
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                        }
                    }
                }

                // If no ranges are defined, add the value without validation
                if (isNoRange)
                {

                    TxtBevelDia.Foreground = Brushes.Black;
                    TxtBevelDia.BorderBrush = Brushes.Black;
                }
                else if (isValid || isValid2)
                {
                    // If the entered value is valid for any range, allow entry
                    TxtBevelDia.Foreground = Brushes.Black;
                    TxtBevelDia.BorderBrush = Brushes.Black;
                }
                else
                {
                    // If the entered value is outside all ranges, mark it in red
                    TxtBevelDia.Foreground = Brushes.Red;
                    TxtBevelDia.BorderBrush = Brushes.Red;
                }
            }
            else
            {
                // If no ranges are defined, add the value
                TxtBevelDia.Foreground = Brushes.Black;
                TxtBevelDia.BorderBrush = Brushes.Black;
            }
        }


        /// <summary>
        /// The check runs for TxtConnLenBox only after a pipe OD is chosen.
        /// </summary>
        private void TxtConnLenBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CmboPipeOD.SelectedItem != null)
            {
                ValidateEnteredValueForTxtConnLenBox((long)CmboPipeOD.SelectedValue);
            }
        }
        /// <summary>
        /// Colours TxtConnLenBox by the "BTJConnLeng_R" rows, using the shared range rules.
        /// </summary>
        private void ValidateEnteredValueForTxtConnLenBox(long selectedPipeDetailId)
        {
            string enteredValue = TxtConnLenBox.Text;
            List<APIResponses.PipeRangesResponse.PipeRangesList> PipeRangesList = DataTableToList(PipeRanges);
            var rangesForSelectedPipeDetail = PipeRangesList
                .Where(range => range.PipeDetailId == selectedPipeDetailId && range.FieldName == "BTJConnLeng_R"); // Filter by FieldName

            bool areThereRanges = rangesForSelectedPipeDetail.Any(); // Check if there are any range

            if (areThereRanges)
            {
                bool isValid = false;
                bool isValid2 = false;
                bool isNoRange = true;
                foreach (var range in rangesForSelectedPipeDetail)
                {
                    // Validate entered value against the current range
                    if (double.TryParse(enteredValue, out double enteredDouble))
                    {
                        if (!string.IsNullOrEmpty(range.MinRange) || !string.IsNullOrEmpty(range.MaxRange))
                        {
                            isNoRange = false;
                            if (!string.IsNullOrEmpty(range.MinRange) && !string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MinRange, out double min) && double.TryParse(range.MaxRange, out double max))
                                {
                                    // An entry of "-1" parses and is compared like any other
                                    // number; no sign check is made here.
                                    if (enteredDouble >= min && enteredDouble <= max)
                                    {
                                        isValid = true;
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MinRange))
                            {
                                if (double.TryParse(range.MinRange, out double min))
                                {
                                    if (enteredDouble >= min)
                                    {
                                        isValid = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MaxRange, out double max))
                                {
                                    if (enteredDouble <= max)
                                    {
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                        }
                    }
                }

                // If no ranges are defined, add the value without validation
                if (isNoRange)
                {

                    TxtConnLenBox.Foreground = Brushes.Black;
                    TxtConnLenBox.BorderBrush = Brushes.Black;
                }
                else if (isValid || isValid2)
                {
                    // If the entered value is valid for any range, allow entry
                    TxtConnLenBox.Foreground = Brushes.Black;
                    TxtConnLenBox.BorderBrush = Brushes.Black;
                }
                else
                {
                    // If the entered value is outside all ranges, mark it in red
                    TxtConnLenBox.Foreground = Brushes.Red;
                    TxtConnLenBox.BorderBrush = Brushes.Red;
                }
            }
            else
            {
                // If no ranges are defined, add the value
                TxtConnLenBox.Foreground = Brushes.Black;
                TxtConnLenBox.BorderBrush = Brushes.Black;
            }
        }
        /// <summary>
        /// Colours TxtBoxOD by the "BTJBoxOD_R" rows, using the shared range rules.
        /// TxtBoxOD_TextChanged calls it.
        /// </summary>
        private void ValidateEnteredValueForTxtBoxOD(long selectedPipeDetailId)
        {
            string enteredValue = TxtBoxOD.Text;
            List<APIResponses.PipeRangesResponse.PipeRangesList> PipeRangesList = DataTableToList(PipeRanges);
            var rangesForSelectedPipeDetail = PipeRangesList
                .Where(range => range.PipeDetailId == selectedPipeDetailId && range.FieldName == "BTJBoxOD_R"); // Filter by FieldName

            bool areThereRanges = rangesForSelectedPipeDetail.Any(); // Check if there are any range

            if (areThereRanges)
            {
                bool isValid = false;
                bool isValid2 = false;
                bool isNoRange = true;
                foreach (var range in rangesForSelectedPipeDetail)
                {
                    // Validate entered value against the current range
                    if (double.TryParse(enteredValue, out double enteredDouble))
                    {
                        if (!string.IsNullOrEmpty(range.MinRange) || !string.IsNullOrEmpty(range.MaxRange))
                        {
                            isNoRange = false;
                            if (!string.IsNullOrEmpty(range.MinRange) && !string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MinRange, out double min) && double.TryParse(range.MaxRange, out double max))
                                {
                                    // With bounds "6" and "6.5", an entry of "6.25" passes and "7"
                                    // turns the box red.
                                    if (enteredDouble >= min && enteredDouble <= max)
                                    {
                                        isValid = true;
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MinRange))
                            {
                                if (double.TryParse(range.MinRange, out double min))
                                {
                                    if (enteredDouble >= min)
                                    {
                                        isValid = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MaxRange, out double max))
                                {
                                    if (enteredDouble <= max)
                                    {
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                        }
                    }
                }

                // If no ranges are defined, add the value without validation
                if (isNoRange)
                {

                    TxtBoxOD.Foreground = Brushes.Black;
                    TxtBoxOD.BorderBrush = Brushes.Black;
                }
                else if (isValid || isValid2)
                {
                    // If the entered value is valid for any range, allow entry
                    TxtBoxOD.Foreground = Brushes.Black;
                    TxtBoxOD.BorderBrush = Brushes.Black;
                }
                else
                {
                    // If the entered value is outside all ranges, mark it in red
                    TxtBoxOD.Foreground = Brushes.Red;
                    TxtBoxOD.BorderBrush = Brushes.Red;
                }
            }
            else
            {
                // If no ranges are defined, add the value
                TxtBoxOD.Foreground = Brushes.Black;
                TxtBoxOD.BorderBrush = Brushes.Black;
            }
        }


        /// <summary>
        /// The check runs for TxtBoxOD only after a pipe OD is chosen.
        /// </summary>
        private void TxtBoxOD_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CmboPipeOD.SelectedItem != null)
            {
                ValidateEnteredValueForTxtBoxOD((long)CmboPipeOD.SelectedValue);
            }
        }




        /// <summary>
        /// The check runs for TxtID only after a pipe OD is chosen.
        /// </summary>
        private void TxtID_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CmboPipeOD.SelectedItem != null)
            {
                ValidateEnteredValueForTxtID((long)CmboPipeOD.SelectedValue);
            }
        }
        /// <summary>
        /// Colours TxtID by the "PinID" rows, using the shared range rules.
        /// </summary>
        private void ValidateEnteredValueForTxtID(long selectedPipeDetailId)
        {
            string enteredValue = TxtID.Text;
            List<APIResponses.PipeRangesResponse.PipeRangesList> PipeRangesList = DataTableToList(PipeRanges);
            var rangesForSelectedPipeDetail = PipeRangesList
                .Where(range => range.PipeDetailId == selectedPipeDetailId && range.FieldName == "PinID"); // Filter by FieldName

            bool areThereRanges = rangesForSelectedPipeDetail.Any(); // Check if there are any range

            if (areThereRanges)
            {
                bool isValid = false;
                bool isValid2 = false;
                bool isNoRange = true;
                foreach (var range in rangesForSelectedPipeDetail)
                {
                    // Validate entered value against the current range
                    if (double.TryParse(enteredValue, out double enteredDouble))
                    {
                        if (!string.IsNullOrEmpty(range.MinRange) || !string.IsNullOrEmpty(range.MaxRange))
                        {
                            isNoRange = false;
                            if (!string.IsNullOrEmpty(range.MinRange) && !string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MinRange, out double min) && double.TryParse(range.MaxRange, out double max))
                                {
                                    // An entry with leading or trailing spaces still parses, since
                                    // double.TryParse allows surrounding whitespace by default.
                                    if (enteredDouble >= min && enteredDouble <= max)
                                    {
                                        isValid = true;
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MinRange))
                            {
                                if (double.TryParse(range.MinRange, out double min))
                                {
                                    if (enteredDouble >= min)
                                    {
                                        isValid = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MaxRange, out double max))
                                {
                                    if (enteredDouble <= max)
                                    {
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                        }
                    }
                }

                // If no ranges are defined, add the value without validation
                if (isNoRange)
                {

                    TxtID.Foreground = Brushes.Black;
                    TxtID.BorderBrush = Brushes.Black;
                }
                else if (isValid || isValid2)
                {
                    // If the entered value is valid for any range, allow entry
                    TxtID.Foreground = Brushes.Black;
                    TxtID.BorderBrush = Brushes.Black;
                }
                else
                {
                    // If the entered value is outside all ranges, mark it in red
                    TxtID.Foreground = Brushes.Red;
                    TxtID.BorderBrush = Brushes.Red;
                }
            }
            else
            {
                // If no ranges are defined, add the value
                TxtID.Foreground = Brushes.Black;
                TxtID.BorderBrush = Brushes.Black;
            }
        }

        /// <summary>
        /// The check runs for TxtTongSpacePin only after a pipe OD is chosen.
        /// </summary>
        private void TxtTongSpacePin_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CmboPipeOD.SelectedItem != null)
            {
                ValidateEnteredValueForTxtTongSpacePin((long)CmboPipeOD.SelectedValue);
            }
        }
        /// <summary>
        /// Colours TxtTongSpacePin by the "PinTongSp_R" rows, using the shared range rules.
        /// </summary>
        private void ValidateEnteredValueForTxtTongSpacePin(long selectedPipeDetailId)
        {
            string enteredValue = TxtTongSpacePin.Text;
            List<APIResponses.PipeRangesResponse.PipeRangesList> PipeRangesList = DataTableToList(PipeRanges);
            var rangesForSelectedPipeDetail = PipeRangesList
                .Where(range => range.PipeDetailId == selectedPipeDetailId && range.FieldName == "PinTongSp_R"); // Filter by FieldName

            bool areThereRanges = rangesForSelectedPipeDetail.Any(); // Check if there are any range

            if (areThereRanges)
            {
                bool isValid = false;
                bool isValid2 = false;
                bool isNoRange = true;
                foreach (var range in rangesForSelectedPipeDetail)
                {
                    // Validate entered value against the current range
                    if (double.TryParse(enteredValue, out double enteredDouble))
                    {
                        if (!string.IsNullOrEmpty(range.MinRange) || !string.IsNullOrEmpty(range.MaxRange))
                        {
                            isNoRange = false;
                            if (!string.IsNullOrEmpty(range.MinRange) && !string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MinRange, out double min) && double.TryParse(range.MaxRange, out double max))
                                {
                                    // With bounds "7" and "9", an entry of "8" passes and ends the
                                    // loop.
                                    if (enteredDouble >= min && enteredDouble <= max)
                                    {
                                        isValid = true;
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MinRange))
                            {
                                if (double.TryParse(range.MinRange, out double min))
                                {
                                    if (enteredDouble >= min)
                                    {
                                        isValid = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MaxRange, out double max))
                                {
                                    if (enteredDouble <= max)
                                    {
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                        }
                    }
                }

                // If no ranges are defined, add the value without validation
                if (isNoRange)
                {

                    TxtTongSpacePin.Foreground = Brushes.Black;
                    TxtTongSpacePin.BorderBrush = Brushes.Black;
                }
                else if (isValid || isValid2)
                {
                    // If the entered value is valid for any range, allow entry
                    TxtTongSpacePin.Foreground = Brushes.Black;
                    TxtTongSpacePin.BorderBrush = Brushes.Black;
                }
                else
                {
                    // If the entered value is outside all ranges, mark it in red
                    TxtTongSpacePin.Foreground = Brushes.Red;
                    TxtTongSpacePin.BorderBrush = Brushes.Red;
                }
            }
            else
            {
                // If no ranges are defined, add the value
                TxtTongSpacePin.Foreground = Brushes.Black;
                TxtTongSpacePin.BorderBrush = Brushes.Black;
            }
        }

        /// <summary>
        /// The check runs for TxtBevelDiaPin only after a pipe OD is chosen.
        /// </summary>
        private void TxtBevelDiaPin_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CmboPipeOD.SelectedItem != null)
            {
                ValidateEnteredValueForTxtBevelDiaPin((long)CmboPipeOD.SelectedValue);
            }
        }
        /// <summary>
        /// Colours TxtBevelDiaPin by the "PinBevelDia_R" rows, using the shared range rules.
        /// </summary>
        private void ValidateEnteredValueForTxtBevelDiaPin(long selectedPipeDetailId)
        {
            string enteredValue = TxtBevelDiaPin.Text;
            List<APIResponses.PipeRangesResponse.PipeRangesList> PipeRangesList = DataTableToList(PipeRanges);
            var rangesForSelectedPipeDetail = PipeRangesList
                .Where(range => range.PipeDetailId == selectedPipeDetailId && range.FieldName == "PinBevelDia_R"); // Filter by FieldName

            bool areThereRanges = rangesForSelectedPipeDetail.Any(); // Check if there are any range

            if (areThereRanges)
            {
                bool isValid = false;
                bool isValid2 = false;
                bool isNoRange = true;
                foreach (var range in rangesForSelectedPipeDetail)
                {
                    // Validate entered value against the current range
                    if (double.TryParse(enteredValue, out double enteredDouble))
                    {
                        if (!string.IsNullOrEmpty(range.MinRange) || !string.IsNullOrEmpty(range.MaxRange))
                        {
                            isNoRange = false;
                            if (!string.IsNullOrEmpty(range.MinRange) && !string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MinRange, out double min) && double.TryParse(range.MaxRange, out double max))
                                {
                                    // An empty entry never reaches this comparison, because
                                    // TryParse fails first and the box stays black.
                                    if (enteredDouble >= min && enteredDouble <= max)
                                    {
                                        isValid = true;
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MinRange))
                            {
                                if (double.TryParse(range.MinRange, out double min))
                                {
                                    if (enteredDouble >= min)
                                    {
                                        isValid = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MaxRange, out double max))
                                {
                                    if (enteredDouble <= max)
                                    {
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                        }
                    }
                }

                // If no ranges are defined, add the value without validation
                if (isNoRange)
                {

                    TxtBevelDiaPin.Foreground = Brushes.Black;
                    TxtBevelDiaPin.BorderBrush = Brushes.Black;
                }
                else if (isValid || isValid2)
                {
                    // If the entered value is valid for any range, allow entry
                    TxtBevelDiaPin.Foreground = Brushes.Black;
                    TxtBevelDiaPin.BorderBrush = Brushes.Black;
                }
                else
                {
                    // If the entered value is outside all ranges, mark it in red
                    TxtBevelDiaPin.Foreground = Brushes.Red;
                    TxtBevelDiaPin.BorderBrush = Brushes.Red;
                }
            }
            else
            {
                // If no ranges are defined, add the value
                TxtBevelDiaPin.Foreground = Brushes.Black;
                TxtBevelDiaPin.BorderBrush = Brushes.Black;
            }
        }

        /// <summary>
        /// The check runs for TxtConnLenPin only after a pipe OD is chosen.
        /// </summary>
        private void TxtConnLenPin_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CmboPipeOD.SelectedItem != null)
            {
                ValidateEnteredValueForTxtConnLenPin((long)CmboPipeOD.SelectedValue);
            }
        }
        /// <summary>
        /// Colours TxtConnLenPin by the "PinConnleng_R" rows, using the shared range rules.
        /// </summary>
        private void ValidateEnteredValueForTxtConnLenPin(long selectedPipeDetailId)
        {
            string enteredValue = TxtConnLenPin.Text;
            List<APIResponses.PipeRangesResponse.PipeRangesList> PipeRangesList = DataTableToList(PipeRanges);
            var rangesForSelectedPipeDetail = PipeRangesList
                .Where(range => range.PipeDetailId == selectedPipeDetailId && range.FieldName == "PinConnleng_R"); // Filter by FieldName

            bool areThereRanges = rangesForSelectedPipeDetail.Any(); // Check if there are any range

            if (areThereRanges)
            {
                bool isValid = false;
                bool isValid2 = false;
                bool isNoRange = true;
                foreach (var range in rangesForSelectedPipeDetail)
                {
                    // Validate entered value against the current range
                    if (double.TryParse(enteredValue, out double enteredDouble))
                    {
                        if (!string.IsNullOrEmpty(range.MinRange) || !string.IsNullOrEmpty(range.MaxRange))
                        {
                            isNoRange = false;
                            if (!string.IsNullOrEmpty(range.MinRange) && !string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MinRange, out double min) && double.TryParse(range.MaxRange, out double max))
                                {
                                    // With bounds "3.5" and "4", an entry of "3.49" turns the box
                                    // red and "3.5" clears it.
                                    if (enteredDouble >= min && enteredDouble <= max)
                                    {
                                        isValid = true;
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MinRange))
                            {
                                if (double.TryParse(range.MinRange, out double min))
                                {
                                    if (enteredDouble >= min)
                                    {
                                        isValid = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MaxRange, out double max))
                                {
                                    if (enteredDouble <= max)
                                    {
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                        }
                    }
                }

                // If no ranges are defined, add the value without validation
                if (isNoRange)
                {

                    TxtConnLenPin.Foreground = Brushes.Black;
                    TxtConnLenPin.BorderBrush = Brushes.Black;
                }
                else if (isValid || isValid2)
                {
                    // If the entered value is valid for any range, allow entry
                    TxtConnLenPin.Foreground = Brushes.Black;
                    TxtConnLenPin.BorderBrush = Brushes.Black;
                }
                else
                {
                    // If the entered value is outside all ranges, mark it in red
                    TxtConnLenPin.Foreground = Brushes.Red;
                    TxtConnLenPin.BorderBrush = Brushes.Red;
                }
            }
            else
            {
                // If no ranges are defined, add the value
                TxtConnLenPin.Foreground = Brushes.Black;
                TxtConnLenPin.BorderBrush = Brushes.Black;
            }
        }


        /// <summary>
        /// The check runs for TxtPinNoseDia only after a pipe OD is chosen.
        /// </summary>
        private void TxtPinNoseDia_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CmboPipeOD.SelectedItem != null)
            {
                ValidateEnteredValueForTxtPinNoseDia((long)CmboPipeOD.SelectedValue);
            }
        }
        /// <summary>
        /// Colours TxtPinNoseDia by the "PinNoseDia_R" rows, using the shared range rules.
        /// </summary>
        private void ValidateEnteredValueForTxtPinNoseDia(long selectedPipeDetailId)
        {
            string enteredValue = TxtPinNoseDia.Text;
            List<APIResponses.PipeRangesResponse.PipeRangesList> PipeRangesList = DataTableToList(PipeRanges);
            var rangesForSelectedPipeDetail = PipeRangesList
                .Where(range => range.PipeDetailId == selectedPipeDetailId && range.FieldName == "PinNoseDia_R"); // Filter by FieldName

            bool areThereRanges = rangesForSelectedPipeDetail.Any(); // Check if there are any range

            if (areThereRanges)
            {
                bool isValid = false;
                bool isValid2 = false;
                bool isNoRange = true;
                foreach (var range in rangesForSelectedPipeDetail)
                {
                    // Validate entered value against the current range
                    if (double.TryParse(enteredValue, out double enteredDouble))
                    {
                        if (!string.IsNullOrEmpty(range.MinRange) || !string.IsNullOrEmpty(range.MaxRange))
                        {
                            isNoRange = false;
                            if (!string.IsNullOrEmpty(range.MinRange) && !string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MinRange, out double min) && double.TryParse(range.MaxRange, out double max))
                                {
                                    // A row with both bounds present but one of them unparseable
                                    // is skipped here, yet still counts as a defined range.
                                    if (enteredDouble >= min && enteredDouble <= max)
                                    {
                                        isValid = true;
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MinRange))
                            {
                                if (double.TryParse(range.MinRange, out double min))
                                {
                                    if (enteredDouble >= min)
                                    {
                                        isValid = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MaxRange, out double max))
                                {
                                    if (enteredDouble <= max)
                                    {
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                        }
                    }
                }

                // If no ranges are defined, add the value without validation
                if (isNoRange)
                {

                    TxtPinNoseDia.Foreground = Brushes.Black;
                    TxtPinNoseDia.BorderBrush = Brushes.Black;
                }
                else if (isValid || isValid2)
                {
                    // If the entered value is valid for any range, allow entry
                    TxtPinNoseDia.Foreground = Brushes.Black;
                    TxtPinNoseDia.BorderBrush = Brushes.Black;
                }
                else
                {
                    // If the entered value is outside all ranges, mark it in red
                    TxtPinNoseDia.Foreground = Brushes.Red;
                    TxtPinNoseDia.BorderBrush = Brushes.Red;
                }
            }
            else
            {
                // If no ranges are defined, add the value
                TxtPinNoseDia.Foreground = Brushes.Black;
                TxtPinNoseDia.BorderBrush = Brushes.Black;
            }
        }

        /// <summary>
        /// The check runs for TxtPinCylDia only after a pipe OD is chosen.
        /// </summary>
        private void TxtPinCylDia_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CmboPipeOD.SelectedItem != null)
            {
                ValidateEnteredValueForTxtPinCylDia((long)CmboPipeOD.SelectedValue);
            }
        }
        /// <summary>
        /// Colours TxtPinCylDia by the "PinCytDia_R" rows, spelled exactly as the table and hint
        /// label name it, using the shared range rules.
        /// </summary>
        private void ValidateEnteredValueForTxtPinCylDia(long selectedPipeDetailId)
        {
            string enteredValue = TxtPinCylDia.Text;
            List<APIResponses.PipeRangesResponse.PipeRangesList> PipeRangesList = DataTableToList(PipeRanges);
            var rangesForSelectedPipeDetail = PipeRangesList
                .Where(range => range.PipeDetailId == selectedPipeDetailId && range.FieldName == "PinCytDia_R"); // Filter by FieldName

            bool areThereRanges = rangesForSelectedPipeDetail.Any(); // Check if there are any range

            if (areThereRanges)
            {
                bool isValid = false;
                bool isValid2 = false;
                bool isNoRange = true;
                foreach (var range in rangesForSelectedPipeDetail)
                {
                    // Validate entered value against the current range
                    if (double.TryParse(enteredValue, out double enteredDouble))
                    {
                        if (!string.IsNullOrEmpty(range.MinRange) || !string.IsNullOrEmpty(range.MaxRange))
                        {
                            isNoRange = false; // If any range is found, set isNoRange to false
                            if (!string.IsNullOrEmpty(range.MinRange) && !string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MinRange, out double min) && double.TryParse(range.MaxRange, out double max))
                                {
                                    // With bounds "5" and "5.5", an entry of "5.25" passes.
                                    if (enteredDouble >= min && enteredDouble <= max)
                                    {
                                        isValid = true;
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MinRange))
                            {
                                if (double.TryParse(range.MinRange, out double min))
                                {
                                    if (enteredDouble >= min)
                                    {
                                        isValid = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MaxRange, out double max))
                                {
                                    if (enteredDouble <= max)
                                    {
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                        }
                    }
                }

                // If no ranges are defined, add the value without validation
                if (isNoRange)
                {

                    TxtPinCylDia.Foreground = Brushes.Black;
                    TxtPinCylDia.BorderBrush = Brushes.Black;
                }
                else if (isValid || isValid2)
                {
                    // If the entered value is valid for any range, allow entry
                    TxtPinCylDia.Foreground = Brushes.Black;
                    TxtPinCylDia.BorderBrush = Brushes.Black;
                }
                else
                {
                    // If the entered value is outside all ranges, mark it in red
                    TxtPinCylDia.Foreground = Brushes.Red;
                    TxtPinCylDia.BorderBrush = Brushes.Red;
                }
            }
            else
            {
                // If no ranges are defined, add the value
                TxtPinCylDia.Foreground = Brushes.Black;
                TxtPinCylDia.BorderBrush = Brushes.Black;
            }
        }

        /// <summary>
        /// The check runs for TxtLead only after a pipe OD is chosen.
        /// </summary>
        private void TxtLead_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CmboPipeOD.SelectedItem != null)
            {
                ValidateEnteredValueForTxtLead((long)CmboPipeOD.SelectedValue);
            }
        }
        /// <summary>
        /// Colours TxtLead by the "PinLead_R" rows, using the shared range rules.
        /// </summary>
        private void ValidateEnteredValueForTxtLead(long selectedPipeDetailId)
        {
            string enteredValue = TxtLead.Text;
            List<APIResponses.PipeRangesResponse.PipeRangesList> PipeRangesList = DataTableToList(PipeRanges);
            var rangesForSelectedPipeDetail = PipeRangesList
                .Where(range => range.PipeDetailId == selectedPipeDetailId && range.FieldName == "PinLead_R"); // Filter by FieldName

            bool areThereRanges = rangesForSelectedPipeDetail.Any(); // Check if there are any range

            if (areThereRanges)
            {
                bool isValid = false;
                bool isValid2 = false;
                bool isNoRange = true;
                foreach (var range in rangesForSelectedPipeDetail)
                {
                    // Validate entered value against the current range
                    if (double.TryParse(enteredValue, out double enteredDouble))
                    {
                        if (!string.IsNullOrEmpty(range.MinRange) || !string.IsNullOrEmpty(range.MaxRange))
                        {
                            isNoRange = false; // If any range is found, set isNoRange to false
                            if (!string.IsNullOrEmpty(range.MinRange) && !string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MinRange, out double min) && double.TryParse(range.MaxRange, out double max))
                                {
                                    // With bounds "0.1" and "0.2", an entry of "0.15" passes; the
                                    // comparison is in double, so values are not rounded first.
                                    if (enteredDouble >= min && enteredDouble <= max)
                                    {
                                        isValid = true;
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MinRange))
                            {
                                if (double.TryParse(range.MinRange, out double min))
                                {
                                    if (enteredDouble >= min)
                                    {
                                        isValid = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MaxRange, out double max))
                                {
                                    if (enteredDouble <= max)
                                    {
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                        }
                    }
                }

                // If no ranges are defined, add the value without validation
                if (isNoRange)
                {

                    TxtLead.Foreground = Brushes.Black;
                    TxtLead.BorderBrush = Brushes.Black;
                }
                else if (isValid || isValid2)
                {
                    // If the entered value is valid for any range, allow entry
                    TxtLead.Foreground = Brushes.Black;
                    TxtLead.BorderBrush = Brushes.Black;
                }
                else
                {
                    // If the entered value is outside all ranges, mark it in red
                    TxtLead.Foreground = Brushes.Red;
                    TxtLead.BorderBrush = Brushes.Red;
                }
            }
            else
            {
                // If no ranges are defined, add the value
                TxtLead.Foreground = Brushes.Black;
                TxtLead.BorderBrush = Brushes.Black;
            }
        }

        /// <summary>
        /// The check runs for TxtNeckLen only after a pipe OD is chosen.
        /// </summary>
        private void TxtNeckLen_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (CmboPipeOD.SelectedItem != null)
            {
                ValidateEnteredValueForTxtNeckLen((long)CmboPipeOD.SelectedValue);
            }
        }
        /// <summary>
        /// Colours TxtNeckLen by the "PinNeckLength_R" rows, using the shared range rules.
        /// </summary>
        private void ValidateEnteredValueForTxtNeckLen(long selectedPipeDetailId)
        {
            string enteredValue = TxtNeckLen.Text;
            List<APIResponses.PipeRangesResponse.PipeRangesList> PipeRangesList = DataTableToList(PipeRanges);
            var rangesForSelectedPipeDetail = PipeRangesList
                .Where(range => range.PipeDetailId == selectedPipeDetailId && range.FieldName == "PinNeckLength_R"); // Filter by FieldName

            bool areThereRanges = rangesForSelectedPipeDetail.Any(); // Check if there are any range

            if (areThereRanges)
            {
                bool isValid = false;
                bool isValid2 = false;
                bool isNoRange = true;
                foreach (var range in rangesForSelectedPipeDetail)
                {
                    // Validate entered value against the current range
                    if (double.TryParse(enteredValue, out double enteredDouble))
                    {
                        if (!string.IsNullOrEmpty(range.MinRange) || !string.IsNullOrEmpty(range.MaxRange))
                        {
                            isNoRange = false; // If any range is found, set isNoRange to false
                            if (!string.IsNullOrEmpty(range.MinRange) && !string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MinRange, out double min) && double.TryParse(range.MaxRange, out double max))
                                {
                                    // With bounds "1" and "2", an entry of "2" passes and "2.01"
                                    // leaves the box red unless another row accepts it.
                                    if (enteredDouble >= min && enteredDouble <= max)
                                    {
                                        isValid = true;
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MinRange))
                            {
                                if (double.TryParse(range.MinRange, out double min))
                                {
                                    if (enteredDouble >= min)
                                    {
                                        isValid = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(range.MaxRange))
                            {
                                if (double.TryParse(range.MaxRange, out double max))
                                {
                                    if (enteredDouble <= max)
                                    {
                                        isValid2 = true;
                                        break; // No need to check other ranges
                                    }
                                }
                            }
                        }
                    }
                }

                // If no ranges are defined, add the value without validation
                if (isNoRange)
                {

                    TxtNeckLen.Foreground = Brushes.Black;
                    TxtNeckLen.BorderBrush = Brushes.Black;
                }
                else if (isValid || isValid2)
                {
                    // If the entered value is valid for any range, allow entry
                    TxtNeckLen.Foreground = Brushes.Black;
                    TxtNeckLen.BorderBrush = Brushes.Black;
                }
                else
                {
                    // If the entered value is outside all ranges, mark it in red
                    TxtNeckLen.Foreground = Brushes.Red;
                    TxtNeckLen.BorderBrush = Brushes.Red;
                }
            }
            else
            {
                // If no ranges are defined, add the value
                TxtNeckLen.Foreground = Brushes.Black;
                TxtNeckLen.BorderBrush = Brushes.Black;
            }
        }
    }
}
