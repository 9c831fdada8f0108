/*
 * Keeps a local SQLite store and a remote HTTP API in step for several kinds of inspection and
 * lookup records. Fetch methods send a GET to the server address in
 * Properties.Settings.Default.IP, pass the target tables to ClearDataBase.DeleteTable and insert
 * every returned row with SyncStatus SYNCED. Send methods first push soft-deleted rows to delete
 * endpoints, then POST rows marked NOT SYNCED, write the returned EntityId back by SyncId, set
 * SyncStatus to SYNCED and only then hard-delete the local soft-deleted rows. The static Number
 * counter is shared by the fetch methods, and every database helper opens its own connection from
 * DataAccess.Connection.ConnectionString.
 */
using VelteVel.APIResponses;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using VelteVel.UserControls;
using System.Data.SQLite;
using Newtonsoft.Json;

namespace VelteVel.Classes
{
    /// <summary>
    /// Holds no state apart from the two public static fields below. Each method creates its own
    /// HttpClient or SQLite connection, so the methods do not depend on each other being called
    /// first. The send paths do rely on the SyncId, SyncStatus and IsDeleted columns to decide what
    /// to push, delete or skip. Only the literal text NOT SYNCED marks a row as pending, and
    /// IsDeleted 1 marks a soft delete.
    /// </summary>
    public static class ItemInspectionService
    {
        #region jsondata


        /// <summary>
        /// Replaces the local Pipe_Item_Inspections rows with the server's list for the rig and job
        /// currently held in Validations.ComboRigID and Validations.ComboJobID. The body is read
        /// and deserialized before the table is cleared, so an HTTP error leaves the existing rows
        /// untouched. A successful response whose list is null still clears the table and then
        /// shows the no-data message. Network failures and JSON parse errors are not caught here
        /// and reach the caller.
        /// </summary>
        public static async Task GetPipeItemsInspectionApiAsync()
        {
            // Rig and job values are appended to the query string as they are, without URL
            // encoding. For rig 4 and job 12 the path ends in
            // getPipeItemInspectionsForMobile?rigId=4&jobNo=12.
            string apiUrl = Properties.Settings.Default.IP + "/api/PipeItemInspections/getPipeItemInspectionsForMobile?rigId=" + Validations.ComboRigID + "&jobNo=" + Validations.ComboJobID;

            // The client is disposed when this block ends, which is after every insert below has
            // run.
            using (HttpClient httpClient = new HttpClient())
            {
                // Only a transport failure throws here. A 4xx or 5xx status comes back as a normal
                // response and is handled by the status test below.
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    PipeItemInspectionResponse.Root inspectionData = JsonConvert.DeserializeObject<PipeItemInspectionResponse.Root>(responseContent);
                    // Clearing happens only on a success status and only after parsing. A
                    // JsonConvert exception therefore escapes before any local row is lost.
                    ClearDataBase.DeleteTable("Pipe_Item_Inspections");

                    // The null-conditional covers both a null root (for example a body of the
                    // literal null) and a root whose list property is missing.
                    if (inspectionData?.Pipe_Item_InspectionscsList != null)
                    {
                        foreach (var inspection in inspectionData.Pipe_Item_InspectionscsList)
                        {
                            // Every server field is copied one to one into a column of the same
                            // name. IsDeleted is not in the column list, so fetched rows get
                            // whatever the table gives an omitted column.
                            string query = @"INSERT INTO Pipe_Item_Inspections (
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

                            // Values go in as parameters rather than being spliced into the SQL,
                            // so text such as Comments may contain quotes. SyncStatus is forced to
                            // SYNCED because these rows mirror the server.
                            // SendUnsyncedDataAsyncForPipeItem only picks up rows whose status
                            // reads NOT SYNCED.
                            var parameters = new List<SQLiteParameter>
                            {
                                new SQLiteParameter("@PipeItemInspectionId", inspection.PipeItemInspectionId),
                                new SQLiteParameter("@SerialNumber", inspection.SerialNumber),
                                new SQLiteParameter("@LenghtInFeet", inspection.LenghtInFeet),
                                new SQLiteParameter("@IDCoatingConditior", inspection.IDCoatingConditior),
                                new SQLiteParameter("@ODCond_STNS", inspection.ODCond_STNS),
                                new SQLiteParameter("@RemWallthick", inspection.RemWallthick),
                                new SQLiteParameter("@FinalClass", inspection.FinalClass),
                                new SQLiteParameter("@ShoulWidth_CBORETHICK", inspection.ShoulWidth_CBORETHICK),
                                new SQLiteParameter("@Dept", inspection.Dept),
                                new SQLiteParameter("@Diameter", inspection.Diameter),
                                new SQLiteParameter("@BoxToolJointTongSpace", inspection.BoxToolJointTongSpace),
                                new SQLiteParameter("@BoxToolJointBevelDia", inspection.BoxToolJointBevelDia),
                                new SQLiteParameter("@BoxToolJointConnLeng", inspection.BoxToolJointConnLeng),
                                new SQLiteParameter("@BoxOD", inspection.BoxOD),
                                new SQLiteParameter("@Comments", inspection.Comments),
                                new SQLiteParameter("@BoxToolJointHBCond", inspection.BoxToolJointHBCond),
                                new SQLiteParameter("@HeatCheck", inspection.HeatCheck),
                                new SQLiteParameter("@BoxCond", inspection.BoxCond),
                                new SQLiteParameter("@BoxToolJointMPIUTSlipAndUpset", inspection.BoxToolJointMPIUTSlipAndUpset),
                                new SQLiteParameter("@ID", inspection.ID),
                                new SQLiteParameter("@PinToolJointTongSpace", inspection.PinToolJointTongSpace),
                                new SQLiteParameter("@PinToolJointBevelDia", inspection.PinToolJointBevelDia),
                                new SQLiteParameter("@PinToolJointConnLength", inspection.PinToolJointConnLength),
                                new SQLiteParameter("@PinNoseDia", inspection.PinNoseDia),
                                new SQLiteParameter("@PinCylDia", inspection.PinCylDia),
                                new SQLiteParameter("@Lead", inspection.Lead),
                                new SQLiteParameter("@Necklength", inspection.Necklength),
                                new SQLiteParameter("@PinToolJointHBCond", inspection.PinToolJointHBCond),
                                new SQLiteParameter("@PinCond", inspection.PinCond),
                                new SQLiteParameter("@PinToolJointMPIUTSlipAndUpset", inspection.PinToolJointMPIUTSlipAndUpset),
                                new SQLiteParameter("@JobNo", inspection.JobNo),
                                new SQLiteParameter("@InspectorId", inspection.InspectorId),
                                new SQLiteParameter("@ItemtypeId", inspection.ItemtypeId),
                                new SQLiteParameter("@StandardId", inspection.StandardId),
                                new SQLiteParameter("@PipeDetailId", inspection.PipeDetailId),
                                new SQLiteParameter("@SubcategoryId", inspection.SubcategoryId),
                                new SQLiteParameter("@WellId", inspection.WellId),
                                new SQLiteParameter("@ServiceCategoriesId", inspection.ServiceCategoriesId),
                                new SQLiteParameter("@LenghtInFeetText", inspection.LenghtInFeetText),
                                new SQLiteParameter("@RemWallthickText", inspection.RemWallthickText),
                                new SQLiteParameter("@ShoulWidth_CBORETHICKText", inspection.ShoulWidth_CBORETHICKText),
                                new SQLiteParameter("@DeptText", inspection.DeptText),
                                new SQLiteParameter("@DiameterText", inspection.DiameterText),
                                new SQLiteParameter("@BoxToolJointTongSpaceText", inspection.BoxToolJointTongSpaceText),
                                new SQLiteParameter("@BoxToolJointBevelDiaText", inspection.BoxToolJointBevelDiaText),
                                new SQLiteParameter("@BoxToolJointConnLengText", inspection.BoxToolJointConnLengText),
                                new SQLiteParameter("@BoxODText", inspection.BoxODText),
                                new SQLiteParameter("@IDText", inspection.IDText),
                                new SQLiteParameter("@PinToolJointTongSpaceText", inspection.PinToolJointTongSpaceText),
                                new SQLiteParameter("@PinToolJointBevelDiaText", inspection.PinToolJointBevelDiaText),
                                new SQLiteParameter("@PinToolJointConnLengthText", inspection.PinToolJointConnLengthText),
                                new SQLiteParameter("@PinNoseDiaText", inspection.PinNoseDiaText),
                                new SQLiteParameter("@PinCylDiaText", inspection.PinCylDiaText),
                                new SQLiteParameter("@LeadText", inspection.LeadText),
                                new SQLiteParameter("@NecklengthText", inspection.NecklengthText),
                                new SQLiteParameter("@SyncId", inspection.SyncId),
                                new SQLiteParameter("@CreatedOn", inspection.CreatedOn),
                                new SQLiteParameter("@ModifiedOn", inspection.ModifiedOn),
                                new SQLiteParameter("@CreatedBy", inspection.CreatedBy),
                                new SQLiteParameter("@ModifiedBy", inspection.ModifiedBy),
                                new SQLiteParameter("@SyncStatus", "SYNCED")
                            };

                            // One statement per row through DataAccess. This method opens no
                            // transaction, so a failure partway through leaves the earlier rows
                            // inserted and the rest missing.
                            DataAccess.ExecuteSQLParameterized(query, parameters);
                        }
                    }
                    else
                    {
                        // Reached when the status was a success but the parsed root or its list is
                        // null. At this point the table has already been cleared.
                        MyMessage.Show("Error", "Failed to deserialize JSON response - No Data Found","Error", 0);
                    }
                }
                else
                {
                    // A non-success status is shown as code and reason, for example NotFound - Not
                    // Found. In this case DeleteTable has not run, so local rows stay as they
                    // were.
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error", 0);
                }
            }
        }


        /// <summary>
        /// A single UTGInspectionItems instance shared by all callers. It is created once, when the
        /// static fields of this class are first initialized.
        /// </summary>
        public static UTGInspectionItems inspectionItems = new UTGInspectionItems();
        /// <summary>
        /// Running count of rows inserted by the most recent fetch. Each fetch resets it to 0 and
        /// adds one per server row. The item type, manufacturer and standard fetches put it in
        /// front of their success text, so 25 rows give a message that starts with 25. Because it
        /// is static and shared, two fetches running at once would interleave their counts.
        /// </summary>
        public static int Number = 0;
        /// <summary>
        /// Replaces the three UTG tables with the server's inspections for the current rig and job.
        /// Each inspection is inserted first, then its measurements, then its pictures. Unlike the
        /// other fetches there are no else branches: a failed status or a null list produces no
        /// message. In the null-list case the three tables have already been cleared. Number ends
        /// equal to the count of inspections and does not include children.
        /// </summary>
        public static async Task UTG_Item_InspectionsApi()
        {
            Number = 0;
            // Uses the same rig and job filters as the pipe item fetch, read from Validations at
            // the moment of the call.
            string apiUrl = Properties.Settings.Default.IP + "/api/UTGItemInspections/getUTGItemInspections?rigId=" + Validations.ComboRigID + "&jobNo=" + Validations.ComboJobID;

            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    UTG_Item_InspectionsResponse.Root UTGData = JsonConvert.DeserializeObject<UTG_Item_InspectionsResponse.Root>(responseContent);
                    // The three tables are cleared together, so no measurement or picture from an
                    // earlier fetch survives without its parent being re-inserted below.
                    ClearDataBase.DeleteTable("UTGInspections");
                    ClearDataBase.DeleteTable("UTGMeasurement");
                    ClearDataBase.DeleteTable("UTG_InspectionItem_Pictures");

                    // If either check fails the method ends quietly, leaving the three tables
                    // empty.
                    if (UTGData != null && UTGData.UTG_Item_InspectionsList != null)
                    {
                        foreach (UTG_Item_InspectionsResponse.UTG_Item_Inspections item in UTGData.UTG_Item_InspectionsList)
                        {
                            // Counts inspections only. Measurements and pictures inserted for the
                            // same item do not change Number.
                            Number = Number + 1;
                            // Insp_Date, Insp_Start_Date and Insp_End_Date from the JSON are
                            // stored in the Inspect_Date, Inspect_Start_Date and Inspect_End_Date
                            // columns, as the parameter list below shows.
                            string inspectionQuery = @"INSERT INTO UTGInspections 
                    (UTGInspectionId, SerialNumber, JobNo, InspectorId, ItemtypeId, StandardId,LocationId,CertId, SubcategoryId, ManufacturerId,
                     TypeAndTag, Transducer, CalibrationDate, CalibrationBlock, CalibrationValidity, RevisionDate, Inspect_Date, Next_Insp_Date, Inspect_Start_Date, Inspect_End_Date,
                     RevisionReason, RevisionReviewNo, Comments, OperationalDataId, Revision, ExecutedService, InspectLineSys,
                     Wo, Scope, TestExamExecuted, Results, CreatedBy, ModifiedBy,CreatedOn, ModifiedOn, SyncId,SyncStatus)
                    VALUES 
                    (@UTGInspectionId, @SerialNumber, @JobNo, @InspectorId, @ItemtypeId, @StandardId,@LocationId, @CertId, @SubcategoryId, @ManufacturerId,
                     @TypeAndTag, @Transducer, @CalibrationDate, @CalibrationBlock, @CalibrationValidity, @RevisionDate,  @Inspect_Date,@Next_Insp_Date,@Inspect_Start_Date,@Inspect_End_Date,
                     @RevisionReason, @RevisionReviewNo, @Comments, @OperationalDataId, @Revision, @ExecutedService, @InspectLineSys,
                     @Wo, @Scope, @TestExamExecuted, @Results, @CreatedBy, @ModifiedBy,@CreatedOn, @ModifiedOn, @SyncId,@SyncStatus)";

                            // StandardId, LocationId and ManufacturerId are coalesced to DBNull,
                            // so a missing value is stored as SQL NULL. The object cast is needed
                            // because both sides of ?? must share a type. The other fields are
                            // passed as they arrive, and SyncStatus is fixed to SYNCED.
                            var inspectionParams = new List<SQLiteParameter>
                    {
                        new SQLiteParameter("@UTGInspectionId", item.UTGInspectionId),
                        new SQLiteParameter("@SerialNumber", item.SerialNumber),
                        new SQLiteParameter("@JobNo", item.JobNo),
                        new SQLiteParameter("@InspectorId", item.InspectorId),
                        new SQLiteParameter("@ItemtypeId", item.ItemtypeId),
                        new SQLiteParameter("@CertId", item.CertId ),
                        new SQLiteParameter("@StandardId", item.StandardId ?? (object)DBNull.Value),
                        new SQLiteParameter("@LocationId", item.LocationId ?? (object)DBNull.Value),
                        new SQLiteParameter("@SubcategoryId", item.SubcategoryId),
                        new SQLiteParameter("@ManufacturerId", item.ManufacturerId ?? (object)DBNull.Value),
                        new SQLiteParameter("@TypeAndTag", item.TypeAndTag),
                        new SQLiteParameter("@Transducer", item.Transducer),
                        new SQLiteParameter("@CalibrationDate", item.CalibrationDate),
                        new SQLiteParameter("@CalibrationBlock", item.CalibrationBlock),
                        new SQLiteParameter("@CalibrationValidity", item.CalibrationValidity),
                         new SQLiteParameter("@RevisionDate", item.RevisionDate),
                        new SQLiteParameter("@Inspect_Date", item.Insp_Date),
                        new SQLiteParameter("@Next_Insp_Date", item.Next_Insp_Date),
                        new SQLiteParameter("@Inspect_Start_Date", item.Insp_Start_Date),
                        new SQLiteParameter("@Inspect_End_Date", item.Insp_End_Date),
                        new SQLiteParameter("@RevisionReason", item.RevisionReason),
                        new SQLiteParameter("@RevisionReviewNo", item.RevisionReviewNo),
                        new SQLiteParameter("@Comments", item.Comments),
                        new SQLiteParameter("@OperationalDataId", item.OperationalDataId),
                        new SQLiteParameter("@Revision", item.Revision),
                        new SQLiteParameter("@ExecutedService", item.ExecutedService),
                        new SQLiteParameter("@InspectLineSys", item.InspectLineSys),
                        new SQLiteParameter("@Wo", item.Wo),
                        new SQLiteParameter("@Scope", item.Scope),
                        new SQLiteParameter("@TestExamExecuted", item.TestExamExecuted),
                        new SQLiteParameter("@Results", item.Results),
                        new SQLiteParameter("@CreatedBy", item.CreatedBy),
                        new SQLiteParameter("@ModifiedBy", item.ModifiedBy),
                        new SQLiteParameter("@ModifiedOn", item.ModifiedOn),
                        new SQLiteParameter("@CreatedOn", item.CreatedOn),
                        new SQLiteParameter("@SyncId", item.SyncId),
                        new SQLiteParameter("@SyncStatus", "SYNCED")
                    };
                            // The parent row is written before its children, so the measurements
                            // and pictures inserted next already have a parent row in the table.
                            DataAccess.ExecuteSQLParameterized(inspectionQuery, inspectionParams);

                            // An empty or null measurement list inserts nothing for this item.
                            if (item.UTGMeasurements != null && item.UTGMeasurements.Count > 0)
                            {
                                foreach (UTG_Item_InspectionsResponse.UTGMeasurement measurement in item.UTGMeasurements)
                                {
                                    // Measurements have no SyncId column in this insert. Their
                                    // link to the parent is only the server UTGInspectionId.
                                    string measurementQuery = @"INSERT INTO UTGMeasurement
                            (UTGInspectionId, UTGMeasurementId, PointNPosition, Drawing, CorrosionLoop, Piping, TNominal,
                             LastThickness, CurrentThickness, MinThickness, Difference, CorrosionRate, RemainingLife, 
                             CreatedBy, ModifiedBy, CreatedOn, ModifiedOn, SyncStatus)
                            VALUES
                            (@UTGInspectionId, @UTGMeasurementId, @PointNPosition, @Drawing, @CorrosionLoop, @Piping, @TNominal,
                             @LastThickness, @CurrentThickness, @MinThickness, @Difference, @CorrosionRate, @RemainingLife,
                             @CreatedBy, @ModifiedBy,@CreatedOn, @ModifiedOn,@SyncStatus)";

                                    // UTGInspectionId comes from the parent item, not from the
                                    // measurement record. This ties every measurement to the
                                    // inspection just inserted, whatever the measurement object
                                    // holds.
                                    var measurementParams = new List<SQLiteParameter>
                            {
                                new SQLiteParameter("@UTGInspectionId", item.UTGInspectionId),
                                new SQLiteParameter("@UTGMeasurementId", measurement.UTGMeasurementId),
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
                                new SQLiteParameter("@CreatedBy", measurement.CreatedBy),
                                new SQLiteParameter("@ModifiedBy", measurement.ModifiedBy),
                                new SQLiteParameter("@CreatedOn", measurement.CreatedOn),
                                new SQLiteParameter("@ModifiedOn", measurement.ModifiedOn),
                                new SQLiteParameter("@SyncStatus", "SYNCED"),
                            };

                                    DataAccess.ExecuteSQLParameterized(measurementQuery, measurementParams);
                                }
                            }

                            // Pictures are handled after measurements and, unlike them, take
                            // UTGInspectionId from the picture record itself.
                            if (item.UTGItemPictures != null && item.UTGItemPictures.Count > 0)
                            {
                                foreach (UTG_InspectionItems_Pictures picture in item.UTGItemPictures)
                                {
                                    // This insert writes no SyncStatus or UTGItemMasterId. Any
                                    // value in those columns comes from whatever the table gives
                                    // omitted columns.
                                    string pictureQuery = @"INSERT INTO UTG_InspectionItem_Pictures 
        (PictureId, UTGInspectionId, SyncId, PicturePath, Picture, Comments, IsSketch, 
         ImageBase64, CreatedOn, ModifiedOn, ThumbnailPath, CreatedById, ModifiedById)
        VALUES 
        (@PictureId, @UTGInspectionId, @SyncId, @PicturePath, @Picture, @Comments, @IsSketch, 
         @ImageBase64, @CreatedOn, @ModifiedOn, @ThumbnailPath, @CreatedById, @ModifiedById)";

                                    // Comments and ImageBase64 become SQL NULL when absent. The
                                    // other fields are passed as they arrive.
                                    var pictureParams = new List<SQLiteParameter>
        {
            new SQLiteParameter("@PictureId", picture.PictureId),
            new SQLiteParameter("@UTGInspectionId", picture.UTGInspectionId),
            new SQLiteParameter("@SyncId", picture.SyncId),
            new SQLiteParameter("@PicturePath", picture.PicturePath),
            new SQLiteParameter("@Picture", picture.Picture),
            new SQLiteParameter("@Comments", picture.Comments ?? (object)DBNull.Value),
            new SQLiteParameter("@IsSketch", picture.IsSketch),
            new SQLiteParameter("@ImageBase64", picture.ImageBase64 ?? (object)DBNull.Value),
            new SQLiteParameter("@CreatedOn", picture.CreatedOn),
            new SQLiteParameter("@ModifiedOn", picture.ModifiedOn),
            new SQLiteParameter("@ThumbnailPath", picture.ThumbnailPath),
            new SQLiteParameter("@CreatedById", picture.CreatedById),
            new SQLiteParameter("@ModifiedById", picture.ModifiedById)
        };

                                    DataAccess.ExecuteSQLParameterized(pictureQuery, pictureParams);
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Reloads the ItemType lookup table from a request whose query values are fixed in the
        /// URL. The table is cleared before the request is sent, so any failure, including an HTTP
        /// error or an exception, leaves ItemType empty until the next successful call. A success
        /// message reports how many rows were inserted. The Number counter is reset at the start of
        /// the call.
        /// </summary>
        public static async Task GetItemTypesApi()
        {
            ClearDataBase.DeleteTable("ItemType");
            Number = 0;
            // The category group and record limit are constants in the URL, and nothing in this
            // method varies them.
            string apiUrl = Properties.Settings.Default.IP + "/api/ItemTypes/GetItemTypes?categorygroupid=7&maxrecord=100000";

            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    UTG_ItemTypes_Response.Root UTGData = JsonConvert.DeserializeObject<UTG_ItemTypes_Response.Root>(responseContent);

                    // A null root or a missing ItemTypes list shows the structure error. The table
                    // is already empty at this point.
                    if (UTGData != null && UTGData.ItemTypes != null)
                    {
                        foreach (UTG_ItemTypes_Response.UTG_ItemTypes item in UTGData.ItemTypes)
                        {
                            Number = Number + 1;

                            // ItemTypeID is the server id and is stored as given, so the local
                            // table mirrors server keys.
                            string itemTypeInsertQuery = @"
INSERT INTO ItemType 
(ItemTypeID, Name, CreatedOn, ModifiedOn, CreatedBy, ModifiedBy, SyncId, CategoryTypeId, IsContainsSections, IsUpdated) 
VALUES 
(@ItemTypeID, @Name, @CreatedOn, @ModifiedOn, @CreatedBy, @ModifiedBy, @SyncId, @CategoryTypeId, @IsContainsSections,@IsUpdated)";

                            // IsContainsSections is a bool and is converted to 1 or 0 explicitly.
                            // IsUpdated is passed unconverted, so it is stored in whatever form
                            // the parameter binding gives it.
                            var itemTypeParams = new List<SQLiteParameter>
                            {
                                new SQLiteParameter("@ItemTypeID", item.ItemTypeID),
                                new SQLiteParameter("@Name", item.Name),
                                new SQLiteParameter("@CreatedOn", item.CreatedOn),
                                new SQLiteParameter("@ModifiedOn", item.ModifiedOn),
                                new SQLiteParameter("@CreatedBy", item.CreatedBy),
                                new SQLiteParameter("@ModifiedBy", item.ModifiedBy),
                                new SQLiteParameter("@SyncId", item.SyncId),
                                new SQLiteParameter("@CategoryTypeId", item.CategoryTypeId),
                                new SQLiteParameter("@IsContainsSections", item.IsContainsSections ? 1 : 0),
                                 new SQLiteParameter("@IsUpdated", item.IsUpdated)
                            };

                            DataAccess.ExecuteSQLParameterized(itemTypeInsertQuery, itemTypeParams);
                        }
                        // Shown only after every insert has run. Number is placed directly in
                        // front of the text, so 12 rows read as 12 followed immediately by Item
                        // Types.
                        MyMessage.Show("Item Types",Number + "Item Types Fetched Successfully", "Done", 1);
                    }
                    else
                    {
                        MyMessage.Show("Error", "Failed to deserialize JSON response or unexpected JSON structure.", "Error", 0);
                    }
                }
                else
                {
                    MyMessage.Show("Error" , response.StatusCode + " - " + response.ReasonPhrase, "Error", 0);
                }
            }
        }

        /// <summary>
        /// Reloads the Manufacturer table for the fixed category group, page and record limit in
        /// the URL. As with item types, the table is cleared before the request, so a failed call
        /// leaves it empty. The success message carries the inserted row count held in Number.
        /// </summary>
        public static async Task GetManufacturersApi()
        {
            ClearDataBase.DeleteTable("Manufacturer");
            Number = 0;
            string apiUrl = Properties.Settings.Default.IP + "/api/manufacturer/getManufacturer?CategoryGroupId=7&pageNumber=1&maxrecords=10000";

            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    UTG_Manufacturer_Response.Root UTGData = JsonConvert.DeserializeObject<UTG_Manufacturer_Response.Root>(responseContent);

                    // ManufactureList is the property checked here. A null root or a null list
                    // gives the structure error message.
                    if (UTGData != null && UTGData.ManufactureList != null)
                    {
                        foreach (UTG_Manufacturer_Response.UTG_Manufactures item in UTGData.ManufactureList)
                        {
                            Number = Number + 1;

                            // Only four manufacturer fields are stored: id, name, item type id and
                            // SyncId.
                            string itemTypeInsertQuery = @"
INSERT INTO Manufacturer 
(ManufactureId, ManufactureName, ItemtypeId, SyncId) 
VALUES 
(@ManufactureId, @ManufactureName, @ItemtypeId, @SyncId)";

                            // The variable names reuse the item type wording, but the values are
                            // the manufacturer fields bound to the query above.
                            var itemTypeParams = new List<SQLiteParameter>
                            {
                                new SQLiteParameter("@ManufactureId", item.ManufactureId),
                                new SQLiteParameter("@ManufactureName", item.ManufactureName),
                                new SQLiteParameter("@ItemtypeId", item.ItemtypeId),
                                new SQLiteParameter("@SyncId", item.SyncId)
                            };

                            DataAccess.ExecuteSQLParameterized(itemTypeInsertQuery, itemTypeParams);
                        }
                        // Number is placed directly in front of the text here as well.
                        MyMessage.Show("Manufacturer", Number + "Manufacturer Fetched Successfully", "Done", 1);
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
        /// Reloads the ItemTypeManufacturer link table and stores both the ids and the names of
        /// each item type and manufacturer pair. The table is cleared before the request, as in the
        /// lookup fetches. Unlike those, this method shows no success message, although Number is
        /// still counted. A missing list shows the no-data message.
        /// </summary>
        public static async Task ItemTypeManufacturerAPI()
        {
            ClearDataBase.DeleteTable("ItemTypeManufacturer");
            Number = 0;
            string apiUrl = Properties.Settings.Default.IP + "/api/itemTypeManufacturer/getAllItemTypesManufacturer";

            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    ItemTypeManufactureResponse.Root itemTypeResponse = JsonConvert.DeserializeObject<ItemTypeManufactureResponse.Root>(responseContent);

                    if (itemTypeResponse != null && itemTypeResponse.ItemType_M_List != null)
                    {
                        foreach (ItemTypeManufactureResponse.ItemTypeManufacturer manufacturer in itemTypeResponse.ItemType_M_List)
                        {
                            Number = Number + 1;

                            // Names are stored next to ids in each pair, so readers of this table
                            // can get names without joining ItemType or Manufacturer.
                            string insertQuery = "INSERT INTO ItemTypeManufacturer (ItemTypeManufactureId, ManufactureId, ManufactureName, ItemTypeId, ItemTypeName, SyncId) VALUES (@ItemTypeManufactureId, @ManufactureId, @ManufactureName, @ItemTypeId, @ItemTypeName, @SyncId)";
                            List<SQLiteParameter> paramList = new List<SQLiteParameter>();

                            paramList.Add(new SQLiteParameter("@ItemTypeManufactureId", manufacturer.ItemTypeManufactureId));
                            paramList.Add(new SQLiteParameter("@ManufactureId", manufacturer.ManufactureId));
                            paramList.Add(new SQLiteParameter("@ManufactureName", manufacturer.ManufactureName));
                            paramList.Add(new SQLiteParameter("@ItemTypeId", manufacturer.ItemTypeId));
                            paramList.Add(new SQLiteParameter("@ItemTypeName", manufacturer.ItemTypeName));
                            paramList.Add(new SQLiteParameter("@SyncId", manufacturer.SyncId));

                            DataAccess.ExecuteSQLParameterized(insertQuery, paramList);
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

        /// <summary>
        /// Reloads the Standard lookup table from the server. The table is cleared before the
        /// request, so a failed call leaves it empty. Number counts the inserted rows for the
        /// closing message.
        /// </summary>
        public static async Task GetStandardsApi()
        {
            ClearDataBase.DeleteTable("Standard");
            Number = 0;
            string apiUrl = Properties.Settings.Default.IP + "/api/Standards/GetStandards";

            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    UTG_Standards_Response.Root UTGData = JsonConvert.DeserializeObject<UTG_Standards_Response.Root>(responseContent);

                    if (UTGData != null && UTGData.Standards != null)
                    {
                        foreach (UTG_Standards_Response.UTG_Standards item in UTGData.Standards)
                        {
                            Number = Number + 1;

                            // Each standard keeps its ItemtypeID, so local lookups can list the
                            // standards for one item type. IsUpdated and IsDeleted are stored as
                            // they come from the server.
                            string standardInsertQuery = @"
INSERT INTO Standard 
(StandardID, Standardtypeid, Name, ItemtypeID, CreatedOn, ModifiedOn, CreatedBy, ModifiedBy, SyncId, IsUpdated, IsDeleted) 
VALUES 
(@StandardID, @Standardtypeid, @Name, @ItemtypeID, @CreatedOn, @ModifiedOn, @CreatedBy, @ModifiedBy, @SyncId, @IsUpdated, @IsDeleted)";

                            var standardParams = new List<SQLiteParameter>
                            {
                                new SQLiteParameter("@StandardID", item.StandardID),
                                new SQLiteParameter("@Standardtypeid", item.Standardtypeid),
                                new SQLiteParameter("@Name", item.Name),
                                new SQLiteParameter("@ItemtypeID", item.ItemtypeID),
                                new SQLiteParameter("@CreatedOn", item.CreatedOn),
                                new SQLiteParameter("@ModifiedOn", item.ModifiedOn),
                                new SQLiteParameter("@CreatedBy", item.CreatedBy),
                                new SQLiteParameter("@ModifiedBy", item.ModifiedBy),
                                new SQLiteParameter("@SyncId", item.SyncId),
                                new SQLiteParameter("@IsUpdated", item.IsUpdated),
                                new SQLiteParameter("@IsDeleted", item.IsDeleted)
                            };

                            DataAccess.ExecuteSQLParameterized(standardInsertQuery, standardParams);
                        }
                        // Number is placed directly in front of the text, as in the other lookup
                        // messages.
                        MyMessage.Show("Standards", Number + "Standards Fetched Successfully", "Done", 1);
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
        /// Replaces OperationalData and OperationalDataMeasurement with the server list, then links
        /// each measurement to its parent's local row id. Each parent is inserted first, and its
        /// LocalOperationalDataId is read back before its measurements go in. This is needed
        /// because the insert does not supply that column, and the measurements need it.
        /// SendJsonDataAsyncOperationalData calls this after a successful upload to reload the
        /// server's view. Errors not covered by the status and null checks reach the caller.
        /// </summary>
        public static async Task GetOperationalDataApi()
        {
            Number = 0;
            string apiUrl = Properties.Settings.Default.IP + "/api/OperData/GetOperData";

            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    OperationalDataResponse.Root operDataResponse = JsonConvert.DeserializeObject<OperationalDataResponse.Root>(responseContent);
                    // Both tables are cleared only after the body has parsed. Measurements go with
                    // their parents, so none is left behind without a parent row.
                    ClearDataBase.DeleteTable("OperationalData");
                    ClearDataBase.DeleteTable("OperationalDataMeasurement");

                    if (operDataResponse?.OperDataList != null)
                    {
                        foreach (var data in operDataResponse.OperDataList)
                        {
                            Number++;
                            // LocalOperationalDataId is not in the column list. The value read
                            // back below is whatever the table assigns on insert.
                            string queryOpData = @"INSERT INTO OperationalData 
                    (OperationalDataId, Material, JointEfficiency, Temperature, TotalOperLife, TAdmissive, OperateTime, PMTA, CreatedBy, ModifiedBy, CreatedOn, ModifiedOn, SyncId, SyncStatus) 
                    VALUES 
                    (@OperationalDataId, @Material, @JointEfficiency, @Temperature, @TotalOperLife, @TAdmissive, @OperateTime, @PMTA, @CreatedBy, @ModifiedBy, @CreatedOn, @ModifiedOn, @SyncId,@SyncStatus)";

                            // Null strings become empty strings here rather than SQL NULL, so
                            // later reads of these columns get text. CreatedOn and ModifiedOn are
                            // passed as they come, and SyncStatus is fixed to SYNCED.
                            var opParams = new List<SQLiteParameter>
                    {
                        new SQLiteParameter("@OperationalDataId", data.OperationalDataId),
                        new SQLiteParameter("@Material", data.Material ?? ""),
                        new SQLiteParameter("@JointEfficiency", data.JointEfficiency ?? ""),
                        new SQLiteParameter("@Temperature", data.Temperature ?? ""),
                        new SQLiteParameter("@TotalOperLife", data.TotalOperLife ?? ""),
                        new SQLiteParameter("@TAdmissive", data.TAdmissive ?? ""),
                        new SQLiteParameter("@OperateTime", data.OperateTime ?? ""),
                        new SQLiteParameter("@PMTA", data.PMTA ?? ""),
                        new SQLiteParameter("@CreatedBy", data.CreatedBy ?? ""),
                        new SQLiteParameter("@ModifiedBy", data.ModifiedBy ?? ""),
                        new SQLiteParameter("@CreatedOn", data.CreatedOn),
                        new SQLiteParameter("@ModifiedOn", data.ModifiedOn),
                        new SQLiteParameter("@SyncId", data.SyncId ?? ""),
                        new SQLiteParameter("@SyncStatus", "SYNCED")
                    };
                            DataAccess.ExecuteSQLParameterized(queryOpData, opParams);
                            // Looks up the row just inserted by its server id. ExecuteScalar
                            // returns the first matching row, so if two rows shared that id the
                            // first one wins. If no row is found, the measurements below are
                            // stored with 0.
                            int getLoclid = GetLocalOperationalDataId(data.OperationalDataId);

                            // A null measurement list skips the inner loop. The parent row stays
                            // inserted without children.
                            if (data.OperationalDataMeasurement != null)
                            {
                                foreach (var measurement in data.OperationalDataMeasurement)
                                {
                                    string queryMeasurement = @"INSERT INTO OperationalDataMeasurement 
                            (ODMId, ExtDiameter, TNominal, TMinimum, OperationalDataId,LocalOperationalDataId, CreatedBy, ModifiedBy, CreatedOn, ModifiedOn, SyncId,SyncStatus) 
                            VALUES 
                            (@ODMId, @ExtDiameter, @TNominal, @TMinimum, @OperationalDataId,@LocalOperationalDataId, @CreatedBy, @ModifiedBy, @CreatedOn, @ModifiedOn, @SyncId, @SyncStatus)";

                                    // Each measurement stores both the server OperationalDataId it
                                    // came with and the local id read above. SendUnsyncedDataAsync
                                    // later finds measurements through LocalOperationalDataId, so
                                    // this value is what keeps a parent and its children together
                                    // locally.
                                    var measParams = new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@ODMId", measurement.ODMId),
                            new SQLiteParameter("@ExtDiameter", measurement.ExtDiameter ?? ""),
                            new SQLiteParameter("@LocalOperationalDataId", getLoclid),
                            new SQLiteParameter("@TNominal", measurement.TNominal ?? ""),
                            new SQLiteParameter("@TMinimum", measurement.TMinimum ?? ""),
                            new SQLiteParameter("@OperationalDataId", measurement.OperationalDataId),
                            new SQLiteParameter("@CreatedBy", measurement.CreatedBy ?? ""),
                            new SQLiteParameter("@ModifiedBy", measurement.ModifiedBy ?? ""),
                            new SQLiteParameter("@CreatedOn", measurement.CreatedOn),
                            new SQLiteParameter("@ModifiedOn", measurement.ModifiedOn),
                            new SQLiteParameter("@SyncId", measurement.SyncId ?? ""),
                            new SQLiteParameter("@SyncStatus", "SYNCED")
                        };
                                    DataAccess.ExecuteSQLParameterized(queryMeasurement, measParams);
                                }
                            }
                        }
                    }
                    else
                    {
                        MyMessage.Show("Error", "Deserialization failed or response structure is incorrect.", "Error", 0);
                    }
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error", 0);
                }
            }
        }

        /// <summary>
        /// Returns the LocalOperationalDataId assigned to the row holding the given server id. It
        /// reads on its own connection, so it sees rows already written through DataAccess. It
        /// returns 0 when no row matches, when the column is NULL, or when any exception occurs.
        /// The exception is only written to the console, so callers cannot tell these cases from a
        /// stored 0.
        /// </summary>
        public static int GetLocalOperationalDataId(int operationalDataId)
        {
            try
            {
                string query = "SELECT LocalOperationalDataId FROM OperationalData WHERE OperationalDataId = @OperationalDataId";

                using (SQLiteConnection conn = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    conn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                    {
                        cmd.Parameters.AddWithValue("@OperationalDataId", operationalDataId);

                        object result = cmd.ExecuteScalar();

                        // ExecuteScalar gives null when there is no row and DBNull when the column
                        // is NULL, and both map to 0. A stored 17 comes back as 17.
                        return (result != null && result != DBNull.Value) ? Convert.ToInt32(result) : 0;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error fetching LocalOperationalDataId: " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Uploads every OperationalData row still marked NOT SYNCED, with its measurements, then
        /// records the server ids and marks the rows SYNCED. The select does not filter out
        /// soft-deleted rows. Any exception, including a failed date conversion, is caught and only
        /// written to the console, so the caller sees a completed task either way.
        /// </summary>
        public static async Task SendUnsyncedDataAsync()
        {
            try
            {
                // A new client is made for each call and is not wrapped in using.
                HttpClient client = new HttpClient();
                string apiUrl = Properties.Settings.Default.IP + "/api/OperData/SaveOperData";
                // Status is compared as the literal text NOT SYNCED. Rows written by the fetch
                // methods hold SYNCED and are skipped.
                string selectQuery = "SELECT * FROM OperationalData WHERE SyncStatus = 'NOT SYNCED'";
                DataTable unsyncedDataTable = ExecuteSelectQuery(selectQuery);

                // With no pending rows nothing is posted and no message is shown.
                if (unsyncedDataTable.Rows.Count > 0)
                {
                    List<OperationalDataResponse.OperationalData> unsyncedInspections = new List<OperationalDataResponse.OperationalData>();

                    foreach (DataRow row in unsyncedDataTable.Rows)
                    {
                        // OperationalDataId is sent as 0 for every row, even rows that already
                        // have a server id. The server's reply is matched back by SyncId instead.
                        // DBNull columns turn into empty strings through ToString, and the dates
                        // fall back to DateTime.MinValue.
                        var inspection = new OperationalDataResponse.OperationalData
                        {
                            OperationalDataId = 0,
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
                            OperationalDataMeasurement = new ObservableCollection<OperationalDataResponse.OperationalDataMeasurement>()
                        };

                        // Children are found through the local link column. This means
                        // measurements stored before the parent had a server id are still
                        // included.
                        string measurementQuery = "SELECT * FROM OperationalDataMeasurement WHERE LocalOperationalDataId = @LocalOperationalDataId";
                        var measurementParams = new List<SQLiteParameter>
                {
                    new SQLiteParameter("@LocalOperationalDataId", row["LocalOperationalDataId"])
                };
                        // DataAccess.ExecuteSelectQuery with parameters is used here, while the
                        // parent select above uses this class's own parameterless
                        // ExecuteSelectQuery.
                        DataTable measurementTable = DataAccess.ExecuteSelectQuery(measurementQuery, measurementParams);

                        foreach (DataRow mRow in measurementTable.Rows)
                        {
                            // Null numeric columns become 0 and null dates become
                            // DateTime.MinValue, so every measurement serializes without nulls in
                            // those fields.
                            var measurement = new OperationalDataResponse.OperationalDataMeasurement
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

                    // The list is wrapped in an OperDataList property, the same name that
                    // GetOperationalDataApi reads from the server.
                    var payload = new { OperDataList = unsyncedInspections };
                    string jsonPayload = JsonConvert.SerializeObject(payload);
                    StringContent content = new StringContent(jsonPayload, System.Text.Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                        // The reply is expected to be a JSON array of SyncResponse entries, each
                        // pairing a SyncId with the EntityId the server assigned.
                        List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                        // A null or empty reply leaves every row NOT SYNCED, so the same rows are
                        // sent again on the next call.
                        if (responseObject != null && responseObject.Count > 0)
                        {
                            foreach (var syncResponse in responseObject)
                            {
                                // UpdateExItemIdInDatabase is async void, so these calls start but
                                // are not awaited. The SYNCED updates below can run while the id
                                // rewrites are still in progress.
                                UpdateExItemIdInDatabase(syncResponse.SyncId, syncResponse.EntityId);
                            }

                            // Every row that was sent is marked SYNCED, whether or not the reply
                            // contained an entry for its SyncId.
                            foreach (var inspection in unsyncedInspections)
                            {
                                string updateQuery = "UPDATE OperationalData SET SyncStatus = 'SYNCED' WHERE SyncId = @SyncId";
                                var updateParams = new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@SyncId", inspection.SyncId)
                        };
                                DataAccess.ExecuteSQLParameterized(updateQuery, updateParams);
                            }
                        }
                    }
                    else
                    {
                        // A non-success status leaves every row NOT SYNCED and shows the code and
                        // reason.
                        MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error", 0);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Posts the given server ids to the pipe item delete endpoint and shows a success message
        /// on a success status. A non-success status is thrown, and every exception is rethrown
        /// with a prefix. This throwing is what stops the caller from hard-deleting local rows when
        /// the server did not confirm the delete.
        /// </summary>
        private static async Task DeleteRecordFromServerPipeItem(List<int> inspectionIds)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    string apiUrl = Properties.Settings.Default.IP + "/api/PipeItemInspections/deletepipeItemInspections";
                    // For ids 5 and 9 the body is {"Ids":[{"Id":5},{"Id":9}]}. An empty list gives
                    // {"Ids":[]}.
                    var idsObject = new { Ids = inspectionIds.Select(id => new { Id = id }).ToList() };
                    string jsonData = JsonConvert.SerializeObject(idsObject);
                    StringContent content = new StringContent(jsonData, System.Text.Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        MyMessage.Show("Success", "Pipe Inspection Item Deleted Successfully!", "Done", 1);
                    }
                    else
                    {
                        // Thrown inside the try, so the catch below wraps it again. The caller
                        // receives a message like Error deleting records from server: NotFound -
                        // Not Found.
                        throw new Exception(response.StatusCode + " - " + response.ReasonPhrase);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error deleting records from server: " + ex.Message);
            }
        }
        /// <summary>
        /// Works in two phases: the server first deletes soft-deleted rows that have a server id,
        /// then every NOT SYNCED row is uploaded. The delete request must succeed before local rows
        /// are hard-deleted. If it throws, the outer catch ends the method and the upload is
        /// skipped for this call. Rows soft-deleted before they got a server id are not removed
        /// here and, while marked NOT SYNCED, are still included in the upload select.
        /// </summary>
        public static async Task SendUnsyncedDataAsyncForPipeItem()
        {
            try
            {
                HttpClient client = new HttpClient();
                string apiUrl = Properties.Settings.Default.IP + "/api/PipeItemInspections/savePipeItemInspectionsForMobile";

                // PipeItemInspectionId > 0 limits this to rows the server knows. Rows with 0 or a
                // negative id are left alone by this phase.
                string selectDeletedQuery = "SELECT PipeItemInspectionId FROM Pipe_Item_Inspections WHERE IsDeleted = 1 AND PipeItemInspectionId > 0";
                DataTable softDeletedTable = ExecuteSelectQuery(selectDeletedQuery);

                if (softDeletedTable.Rows.Count > 0)
                {
                    // All ids go in one request. For example, rows 5 and 9 give one POST and then
                    // two local deletes.
                    var idsToDelete = softDeletedTable.AsEnumerable().Select(r => Convert.ToInt32(r["PipeItemInspectionId"])).ToList();
                    // Awaited so that the local delete loop below runs only after the server has
                    // confirmed the delete. A failure throws past the loop.
                    await DeleteRecordFromServerPipeItem(idsToDelete);

                    foreach (var id in idsToDelete)
                    {
                        // Hard delete by server id. Each DELETE removes every local row holding
                        // that PipeItemInspectionId, not only soft-deleted ones.
                        string hardDeleteQuery = "DELETE FROM Pipe_Item_Inspections WHERE PipeItemInspectionId = @PipeItemInspectionId";
                        var deleteParams = new List<SQLiteParameter> { new SQLiteParameter("@PipeItemInspectionId", id) };
                        DataAccess.ExecuteSQLParameterized(hardDeleteQuery, deleteParams);
                    }
                }

                // Read after the deletes, so rows already hard-deleted cannot show up in the
                // upload.
                string selectQuery = "SELECT * FROM Pipe_Item_Inspections WHERE SyncStatus = 'NOT SYNCED'";
                DataTable unsyncedDataTable = ExecuteSelectQuery(selectQuery);

                if (unsyncedDataTable.Rows.Count > 0)
                {
                    List<PipeItemInspectionResponse.PipeItemInspectionscsList> unsyncedInspections = new List<PipeItemInspectionResponse.PipeItemInspectionscsList>();

                    foreach (DataRow row in unsyncedDataTable.Rows)
                    {
                        // Integer columns go through Convert.ToInt32, which throws on DBNull. A
                        // NULL InspectorId, StandardId or any other integer column therefore sends
                        // the whole upload into the outer catch. NULL string columns become empty
                        // text. JobNo is sent twice: as the integer JobNo and as the text
                        // JobNumber.
                        var inspection = new PipeItemInspectionResponse.PipeItemInspectionscsList
                        {
                            PipeItemInspectionId = Convert.ToInt32(row["PipeItemInspectionId"]),
                            SerialNumber = row["SerialNumber"].ToString(),
                            BoxCond = row["BoxCond"].ToString(),
                            BoxOD = row["BoxOD"].ToString(),
                            BoxODText = row["BoxODText"].ToString(),
                            BoxToolJointBevelDia = row["BoxToolJointBevelDia"].ToString(),
                            BoxToolJointBevelDiaText = row["BoxToolJointBevelDiaText"].ToString(),
                            BoxToolJointConnLeng = row["BoxToolJointConnLeng"].ToString(),
                            BoxToolJointConnLengText = row["BoxToolJointConnLengText"].ToString(),
                            BoxToolJointHBCond = row["BoxToolJointHBCond"].ToString(),
                            BoxToolJointMPIUTSlipAndUpset = row["BoxToolJointMPIUTSlipAndUpset"].ToString(),
                            BoxToolJointTongSpace = row["BoxToolJointTongSpace"].ToString(),
                            BoxToolJointTongSpaceText = row["BoxToolJointTongSpaceText"].ToString(),
                            ClientName = row["ClientName"].ToString(),
                            Comments = row["Comments"].ToString(),
                            CreatedBy = row["CreatedBy"].ToString(),
                            CreatedOn = row["CreatedOn"].ToString(),
                            Dept = row["Dept"].ToString(),
                            DeptText = row["DeptText"].ToString(),
                            Diameter = row["Diameter"].ToString(),
                            DiameterText = row["DiameterText"].ToString(),
                            FinalClass = row["FinalClass"].ToString(),
                            Grade = row["Grade"].ToString(),
                            HeatCheck = row["HeatCheck"].ToString(),
                            ID = row["ID"].ToString(),
                            IDCoatingConditior = row["IDCoatingConditior"].ToString(),
                            IDText = row["IDText"].ToString(),
                            InspectorId = Convert.ToInt32(row["InspectorId"]),
                            ItemtypeId = Convert.ToInt32(row["ItemtypeId"]),
                            JobNo = Convert.ToInt32(row["JobNo"]),
                            JobNumber = row["JobNo"].ToString(),
                            Lead = row["Lead"].ToString(),
                            LeadText = row["LeadText"].ToString(),
                            LenghtInFeet = row["LenghtInFeet"].ToString(),
                            LenghtInFeetText = row["LenghtInFeetText"].ToString(),
                            ModifiedBy = row["ModifiedBy"].ToString(),
                            ModifiedOn = row["ModifiedOn"].ToString(),
                            Necklength = row["Necklength"].ToString(),
                            NecklengthText = row["NecklengthText"].ToString(),
                            NomWallThickness = row["NomWallThickness"].ToString(),
                            ODCond_STNS = row["ODCond_STNS"].ToString(),
                            PinCond = row["PinCond"].ToString(),
                            PinCylDia = row["PinCylDia"].ToString(),
                            PinCylDiaText = row["PinCylDiaText"].ToString(),
                            PinNoseDia = row["PinNoseDia"].ToString(),
                            PinNoseDiaText = row["PinNoseDiaText"].ToString(),
                            PinToolJointBevelDia = row["PinToolJointBevelDia"].ToString(),
                            PinToolJointBevelDiaText = row["PinToolJointBevelDiaText"].ToString(),
                            PinToolJointConnLength = row["PinToolJointConnLength"].ToString(),
                            PinToolJointConnLengthText = row["PinToolJointConnLengthText"].ToString(),
                            PinToolJointHBCond = row["PinToolJointHBCond"].ToString(),
                            PinToolJointMPIUTSlipAndUpset = row["PinToolJointMPIUTSlipAndUpset"].ToString(),
                            PinToolJointTongSpace = row["PinToolJointTongSpace"].ToString(),
                            PinToolJointTongSpaceText = row["PinToolJointTongSpaceText"].ToString(),
                            PipeDetailId = Convert.ToInt32(row["PipeDetailId"]),
                            PipeOD = row["PipeOD"].ToString(),
                            Range = row["Range"].ToString(),
                            RemWallthick = row["RemWallthick"].ToString(),
                            RemWallthickText = row["RemWallthickText"].ToString(),
                            RigName = row["RigName"].ToString(),
                            ServiceCategoriesId = Convert.ToInt32(row["ServiceCategoriesId"]),
                            ShoulWidth_CBORETHICK = row["ShoulWidth_CBORETHICK"].ToString(),
                            ShoulWidth_CBORETHICKText = row["ShoulWidth_CBORETHICKText"].ToString(),
                            StandardId = Convert.ToInt32(row["StandardId"]),
                            SubcategoryId = Convert.ToInt32(row["SubcategoryId"]),
                            SyncId = row["SyncId"].ToString(),
                            ThreadConnections = row["ThreadConnections"].ToString(),
                            WeightlbOrft = row["WeightlbOrft"].ToString(),
                            WellId = Convert.ToInt32(row["WellId"]),
                            WellNUmber = row["WellNUmber"].ToString()
                        };

                        unsyncedInspections.Add(inspection);
                    }

                    // The wrapper property has the same name as the list the fetch method reads,
                    // Pipe_Item_InspectionscsList.
                    var payload = new { Pipe_Item_InspectionscsList = unsyncedInspections };
                    string jsonPayload = JsonConvert.SerializeObject(payload);
                    StringContent content = new StringContent(jsonPayload, System.Text.Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                        List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                        // A null or empty reply leaves the rows NOT SYNCED for the next call.
                        if (responseObject != null && responseObject.Count > 0)
                        {
                            foreach (var syncResponse in responseObject)
                            {
                                // UpdatePipeItemIdInDatabase is async void, so the id rewrites run
                                // without being awaited before the status updates below.
                                UpdatePipeItemIdInDatabase(syncResponse.SyncId, syncResponse.EntityId);
                            }

                            // Rows are marked by SyncId. Every row that was sent is marked SYNCED,
                            // whether or not the reply listed it.
                            foreach (var inspection in unsyncedInspections)
                            {
                                string updateQuery = "UPDATE Pipe_Item_Inspections SET SyncStatus = 'SYNCED' WHERE SyncId = @SyncId";
                                var updateParams = new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@SyncId", inspection.SyncId)
                        };
                                DataAccess.ExecuteSQLParameterized(updateQuery, updateParams);
                            }
                        }
                    }
                    else
                    {
                        MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error", 0);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
            }
        }
        /// <summary>
        /// Writes a server-assigned OperationalData id into three places keyed by the given sync
        /// id: the parent row by SyncId, measurements whose LocalOperationalDataId equals it, and
        /// UTGInspections rows whose OperationalDataSyncId equals it. All three updates share the
        /// one connection opened here. Because the method is async void, it can return to the
        /// caller before the updates finish, and it reports errors itself in a MessageBox instead
        /// of passing them back.
        /// </summary>
        public static async void UpdateExItemIdInDatabase(int syncid, int entityId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    // Matches the parent by SyncId. The integer parameter is compared against
                    // whatever is stored in that column.
                    string updateQuery = "UPDATE OperationalData SET OperationalDataId = @entityId WHERE SyncId = @syncid";

                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }

                    // The variable name mentions pictures, but this statement updates
                    // OperationalDataMeasurement. Matching is on LocalOperationalDataId, so only
                    // measurements whose link column holds the same value as the sync id passed in
                    // are repointed.
                    string updatePicturesQuery = "UPDATE OperationalDataMeasurement SET OperationalDataId = @entityId WHERE LocalOperationalDataId = @syncid";

                    using (SQLiteCommand command = new SQLiteCommand(updatePicturesQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                    // Also repoints UTG inspections that refer to this operational data by its
                    // sync id, so they carry the server id from now on.
                    string updateODIDQuery = "UPDATE UTGInspections SET OperationalDataId = @entityId WHERE OperationalDataSyncId = @syncid";

                    using (SQLiteCommand command = new SQLiteCommand(updateODIDQuery, connection))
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
        /// Writes the server-assigned PipeItemInspectionId onto the local row with the matching
        /// SyncId. Because it is async void, callers cannot await it. Errors end in a MessageBox.
        /// </summary>
        public static async void UpdatePipeItemIdInDatabase(int syncid, int entityId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE Pipe_Item_Inspections SET PipeItemInspectionId = @entityId WHERE SyncId = @syncid";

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
                MessageBox.Show("Error updating ExItemInspectionId in database: " + ex.Message);
            }
        }
        /// <summary>
        /// Runs a fixed SQL string with no parameters into a new DataTable on a fresh connection.
        /// Callers in this class pass only literal queries. An empty result gives a table with its
        /// columns and zero rows. Errors are not caught and go to the caller.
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
                        // Fill reads all rows into memory before the connection is closed by the
                        // using block.
                        adapter.Fill(dataTable);
                    }
                }
            }

            return dataTable;
        }

       
        /// <summary>
        /// Rewrites a server inspection id into UTGInspections by SyncId and into pictures linked
        /// through UTGItemMasterId. It performs the same first and third updates as
        /// UpdateExItemIdInDatabaseUTG but leaves UTGMeasurement alone. Because it is async void,
        /// errors are shown in a MessageBox rather than returned.
        /// </summary>
        public static async void UpdateUTGPipeItemIdInDatabase(int syncid, int entityId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE UTGInspections SET UTGInspectionId = @entityId WHERE SyncId = @syncid";

                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }

                    // Pictures are matched on UTGItemMasterId, the column that holds the parent's
                    // sync id in the upload join of SendUnsyncedImagesAsyncUTG.
                    string updatePicturesQuery = "UPDATE UTG_InspectionItem_Pictures SET UTGInspectionId = @entityId WHERE UTGItemMasterId = @syncid";

                    using (SQLiteCommand command = new SQLiteCommand(updatePicturesQuery, connection))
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
        /// Stores the server PictureId on the picture row whose SyncId matches. Unlike the async
        /// void updaters it returns a Task, so a caller can await it. Failures still end in a
        /// MessageBox rather than an exception.
        /// </summary>
        private static async Task UpdatePictureIdInDatabaseAsync(int syncid, int entityId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE UTG_InspectionItem_Pictures SET PictureId = @entityId WHERE SyncId = @syncid";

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
                MessageBox.Show("Error updating ExPictureId in database: " + ex.Message);
            }
        }

        /// <summary>
        /// Loads non-deleted inspections with SubCategoryId 71 plus every non-deleted measurement
        /// and picture, and lets UTG_Item_InspectionsResponse.MapDataTableToRoot assemble them.
        /// Measurements and pictures are not filtered by subcategory here. Throughout, an IsDeleted
        /// of NULL counts as not deleted.
        /// </summary>
        public static List<UTG_Item_InspectionsResponse.UTG_Item_Inspections> FetchDataFromSQLiteForGridUTG()
        {
            // The parentheses keep the OR inside the deleted test. Without them, SQL evaluates AND
            // before OR, and deleted rows of every subcategory would be returned.
            var dataTable = DataAccess.GetDataTable(@"SELECT * FROM UTGInspections where SubCategoryId=71 AND (IsDeleted = 0 OR IsDeleted IS NULL)");
            // No parentheses are needed here because the OR is the whole condition.
            var MeasurementdataTable = DataAccess.GetDataTable(@"SELECT * FROM UTGMeasurement where IsDeleted = 0 OR IsDeleted IS NULL");
            var PicturesdataTable = DataAccess.GetDataTable(@"SELECT * FROM UTG_InspectionItem_Pictures where IsDeleted = 0 OR IsDeleted IS NULL");

            var Data = UTG_Item_InspectionsResponse.MapDataTableToRoot(dataTable, MeasurementdataTable, PicturesdataTable);

            var PipeItemResponselist = Data.UTG_Item_InspectionsList;
            // ToList makes a new list, so callers can filter or reassign it without touching the
            // mapped root's collection.
            return PipeItemResponselist.ToList();
        }

        /// <summary>
        /// Pushes UTG data in a fixed order. Soft-deleted measurements are deleted on the server,
        /// soft-deleted pictures are synced on their own, soft-deleted inspections are deleted on
        /// the server, and then the remaining unsynced inspections are posted. Only after a
        /// successful post are server ids written back, rows marked SYNCED, local soft-deleted rows
        /// removed and images uploaded. A thrown server delete ends the method in the catch before
        /// anything is posted, so local rows stay as they were.
        /// </summary>
        public static async Task SendJsonDataAsyncUTGInspection()
        {
            try
            {
                HttpClient client = new HttpClient();

                // Gathered once before the post and reused afterwards, so the local removal
                // touches only the rows known at the start of the sync.
                var softDeletedMeasurements = await GetSoftDeletedMeasurementsFromDatabaseUTG();
                if (softDeletedMeasurements.Any())
                {
                    // DeleteSoftDeletedMeasurementsFromServerUTG rethrows on failure, which skips
                    // everything below and lands in this method's catch.
                    await DeleteSoftDeletedMeasurementsFromServerUTG(softDeletedMeasurements);
                }

                // Errors inside this call are caught and logged there, so a picture failure does
                // not stop the inspection upload. Its local removals happen straight away, not
                // after the post.
                await SyncSoftDeletedPicturesAsyncUTG();

                // Loaded after the measurement and picture steps, so children removed above no
                // longer affect this read.
                var softDeletedItems = await GetSoftDeletedItemsFromDatabaseUTG();

                if (softDeletedItems.Any())
                {
                    await DeleteSoftDeletedRecordsFromServerUTG(softDeletedItems);
                }

                string apiUrl = Properties.Settings.Default.IP + "/api/UTGItemInspections/saveUTGItemInspections";

                List<UTG_Item_InspectionsResponse.UTG_Item_Inspections> activeItems = new List<UTG_Item_InspectionsResponse.UTG_Item_Inspections>();
                // SyncIds are compared as strings. This list drives both branches below, and only
                // SubCategoryId 71 rows are in it.
                var notSyncedIds = DataAccess.GetDataTable("SELECT SyncId FROM UTGInspections WHERE SyncStatus = 'NOT SYNCED' AND SubCategoryId = 71").Rows.Cast<DataRow>().Select(r => r["SyncId"].ToString()).ToList();

                // When UTGInspectionItems.DisplayList is null, candidates come from the database,
                // and rows with UTGInspectionId 0 are taken even if their SyncId is not in
                // notSyncedIds. Otherwise only DisplayList entries listed as NOT SYNCED qualify.
                // So an entry with id 0 whose row reads SYNCED is skipped from DisplayList but
                // would be sent from the database branch.
                if (UTGInspectionItems.DisplayList == null)
                {
                    activeItems = FetchDataFromSQLiteForGridUTG();

                    if (activeItems != null && activeItems.Count > 0)
                        activeItems = activeItems
                            .Where(item => !IsItemSoftDeletedUTG(item) &&
                                          (item.UTGInspectionId == 0 || notSyncedIds.Contains(item.SyncId)) &&
                                          item.SubcategoryId == 71)
                            .ToList();
                }
                else
                    activeItems = UTGInspectionItems.DisplayList
                        .Where(item => !IsItemSoftDeletedUTG(item) &&
                                      notSyncedIds.Contains(item.SyncId) &&
                                      item.SubcategoryId == 71)
                        .ToList();

                // Measurements flagged IsDeleted 1 are removed from each item's collection before
                // serializing, so the save payload never carries them. Their deletion goes through
                // the separate endpoint above.
                foreach (var item in activeItems)
                {
                    if (item.UTGMeasurements != null)
                    {
                        // ToList takes a snapshot first, because removing from a collection while
                        // enumerating it would throw.
                        var measurementsToRemove = item.UTGMeasurements.Where(m => m.IsDeleted == 1).ToList();
                        foreach (var measurement in measurementsToRemove)
                        {
                            item.UTGMeasurements.Remove(measurement);
                        }
                    }
                }

                // Wrapped in UTG_Item_InspectionsList, the same property name the fetch reads. An
                // empty list is still posted.
                var payload = new { UTG_Item_InspectionsList = activeItems };
                string jsonPayload = JsonConvert.SerializeObject(payload);
                StringContent content = new StringContent(jsonPayload, System.Text.Encoding.UTF8, "application/json");

                HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                    // A null or empty reply skips both the id rewrites and the SYNCED updates. The
                    // local removals and image upload below still run on the success status.
                    if (responseObject != null && responseObject.Count > 0)
                    {
                        foreach (var syncResponse in responseObject)
                        {
                            // UpdateExItemIdInDatabaseUTG is async void and not awaited. The
                            // status updates and image upload below may start before the
                            // inspection, measurement and picture id rewrites finish.
                            UpdateExItemIdInDatabaseUTG(syncResponse.SyncId, syncResponse.EntityId);
                        }

                        // Every posted item is marked SYNCED by SyncId, whether or not the reply
                        // listed it.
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

                    // Local measurement and inspection removals run only after a successful post,
                    // so a failed post leaves the flagged rows in place to be sent again.
                    if (softDeletedMeasurements.Any())
                    {
                        await RemoveSoftDeletedMeasurementsFromLocalDBUTG(softDeletedMeasurements);
                    }

                    if (softDeletedItems.Any())
                    {
                        await RemoveSoftDeletedRecordsFromLocalDBUTG(softDeletedItems);
                    }

                    // Images go last. Their query finds pictures through UTGItemMasterId matched
                    // against the inspection's SyncId.
                    await SendUnsyncedImagesAsyncUTG();
                }
                else
                {
                    // A failed post changes no local row. The soft-deleted rows already deleted on
                    // the server are still flagged locally.
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase,"Error", 1);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the non-deleted pictures of one inspection. A positive inspectionId selects by
        /// the server UTGInspectionId. Zero or less falls back to matching UTGItemMasterId against
        /// syncId, which covers inspections that have no server id yet. Any exception, including
        /// one from a bad picture path, reaches the caller.
        /// </summary>
        public static List<UTG_InspectionItems_Pictures> GetItemPictures(int inspectionId, string syncId)
        {
            List<UTG_InspectionItems_Pictures> pictures = new List<UTG_InspectionItems_Pictures>();

            using (var conn = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                conn.Open();
                string query;
                var cmd = new SQLiteCommand();
                cmd.Connection = conn;

                // The branch is chosen only by inspectionId, so a server-known inspection never
                // matches on UTGItemMasterId here.
                if (inspectionId > 0)
                {
                    query = @"SELECT SyncId, PictureId, PicturePath, Picture, UTGInspectionId, 
                             ImageBase64, CreatedOn, ModifiedOn, ThumbnailPath, 
                             CreatedById, ModifiedById, IsDeleted 
                      FROM UTG_InspectionItem_Pictures 
                      WHERE UTGInspectionId = @InspectionId AND (IsDeleted = 0 OR IsDeleted IS NULL)";
                    cmd.CommandText = query;
                    cmd.Parameters.AddWithValue("@InspectionId", inspectionId);
                }
                else
                {
                    query = @"SELECT SyncId, PictureId, PicturePath, Picture, UTGInspectionId, 
                             ImageBase64, CreatedOn, ModifiedOn, ThumbnailPath, 
                             CreatedById, ModifiedById, IsDeleted 
                      FROM UTG_InspectionItem_Pictures 
                      WHERE UTGItemMasterId = @SyncId AND (IsDeleted = 0 OR IsDeleted IS NULL)";
                    cmd.CommandText = query;
                    cmd.Parameters.AddWithValue("@SyncId", syncId);
                }

                // Each row is read and turned into an object as the reader advances. The reader is
                // closed before the connection.
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // BitmapImage needs PicturePath to be an absolute URI. A relative path or
                        // empty text makes the Uri constructor throw, which ends the whole read.
                        // Null columns become empty strings, 0 or DateTime.MinValue.
                        var picture = new UTG_InspectionItems_Pictures
                        {
                            SyncId = reader["SyncId"] != DBNull.Value ? reader["SyncId"].ToString() : string.Empty,
                            PictureId = reader["PictureId"] != DBNull.Value ? Convert.ToInt32(reader["PictureId"]) : 0,
                            PicturePath = reader["PicturePath"] != DBNull.Value ? reader["PicturePath"].ToString() : string.Empty,
                            BitmapImage = reader["PicturePath"] != DBNull.Value ?
                                new System.Windows.Media.Imaging.BitmapImage(new Uri(reader["PicturePath"].ToString(), UriKind.Absolute)) : null,
                            Picture = reader["Picture"] != DBNull.Value ? reader["Picture"].ToString() : string.Empty,
                            UTGInspectionId = reader["UTGInspectionId"] != DBNull.Value ? Convert.ToInt32(reader["UTGInspectionId"]) : 0,
                            ImageBase64 = reader["ImageBase64"] != DBNull.Value ? reader["ImageBase64"].ToString() : string.Empty,
                            CreatedOn = reader["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(reader["CreatedOn"]) : DateTime.MinValue,
                            ModifiedOn = reader["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(reader["ModifiedOn"]) : DateTime.MinValue,
                            ThumbnailPath = reader["ThumbnailPath"] != DBNull.Value ? reader["ThumbnailPath"].ToString() : string.Empty,
                            CreatedById = reader["CreatedById"] != DBNull.Value ? reader["CreatedById"].ToString() : string.Empty,
                            ModifiedById = reader["ModifiedById"] != DBNull.Value ? reader["ModifiedById"].ToString() : string.Empty,
                            IsDeleted = reader["IsDeleted"] != DBNull.Value ? Convert.ToInt32(reader["IsDeleted"]) : 0
                        };
                        pictures.Add(picture);
                    }
                }
            }

            return pictures;
        }

        /// <summary>
        /// Collects measurements flagged deleted and NOT SYNCED whose parent inspection is live and
        /// has SubcategoryId 71. The WHERE test on i.SubcategoryId discards rows with no matching
        /// inspection, so the LEFT JOIN acts as an inner join here. The method has no await, so it
        /// runs to completion before returning its task. Any error is logged, and an empty or
        /// partial list is returned.
        /// </summary>
        private static async Task<List<UTG_Item_InspectionsResponse.UTGMeasurement>> GetSoftDeletedMeasurementsFromDatabaseUTG()
        {
            var softDeletedMeasurements = new List<UTG_Item_InspectionsResponse.UTGMeasurement>();
            try
            {
                // A measurement matches a parent either by server id or by LocalUTGInspectionId
                // equal to the parent's SyncId. If the two conditions hit different parents, the
                // measurement appears once for each parent.
                string query = @"
                                    SELECT 
                                        m.*, 
                                        i.SyncId as InspectionSyncId, 
                                        i.UTGInspectionId 
                                    FROM UTGMeasurement m
                                    LEFT JOIN UTGInspections i 
                                        ON m.UTGInspectionId = i.UTGInspectionId 
                                        OR m.LocalUTGInspectionId = i.SyncId
                                    WHERE 
                                        m.IsDeleted = 1 
                                        AND m.SyncStatus = 'NOT SYNCED'
                                        AND (i.IsDeleted = 0 OR i.IsDeleted IS NULL)
                                        AND i.SubcategoryId = 71";

                DataTable dataTable = DataAccess.GetDataTable(query);

                foreach (DataRow row in dataTable.Rows)
                {
                    // IsDeleted is set to 1 directly, because the query returns only such rows. A
                    // UTGMeasurementId of 0 marks a measurement the server never stored.
                    var measurement = new UTG_Item_InspectionsResponse.UTGMeasurement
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
                Console.WriteLine("Error getting soft-deleted measurements: " + ex.Message);
            }
            return softDeletedMeasurements;
        }
        /// <summary>
        /// Sends one delete request per measurement that has a server id. Ids of 0 are skipped
        /// because the server never stored them. A false result from a non-success status does not
        /// stop the loop, while an exception is logged and rethrown, which stops the whole UTG
        /// sync.
        /// </summary>
        private static async Task DeleteSoftDeletedMeasurementsFromServerUTG(List<UTG_Item_InspectionsResponse.UTGMeasurement> softDeletedMeasurements)
        {
            try
            {
                var measurementsToDeleteFromServer = softDeletedMeasurements
                    .Where(measurement => measurement.UTGMeasurementId > 0)
                    .ToList();

                if (measurementsToDeleteFromServer.Any())
                {
                    foreach (var measurement in measurementsToDeleteFromServer)
                    {
                        // A single-element list per call, so each measurement is one POST body of
                        // the form {"Ids":[{"Id":n}]}.
                        List<int> measurementIds = new List<int> { measurement.UTGMeasurementId };
                        await DeleteMeasurementFromServerUTG(measurementIds);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error deleting soft-deleted measurements from server: " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Posts measurement ids to the UTG measurement delete endpoint. It returns true on a
        /// success status and false otherwise, logging either outcome to the console. Only
        /// transport or serialization failures throw, wrapped with a prefix.
        /// </summary>
        private static async Task<bool> DeleteMeasurementFromServerUTG(List<int> measurementIds)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    string apiUrl = Properties.Settings.Default.IP + "/api/UTGItemInspections/deleteUTGMeasurement";

                    var idsObject = new { Ids = measurementIds.Select(id => new { Id = id }).ToList() };
                    string jsonData = JsonConvert.SerializeObject(idsObject);

                    StringContent content = new StringContent(jsonData, System.Text.Encoding.UTF8, "application/json");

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
                throw new Exception("Error deleting measurements from server: " + ex.Message);
            }
        }

        /// <summary>
        /// Deletes on the server first, then removes locally. If the server step throws, the local
        /// rows stay flagged and are retried on the next sync. All errors are caught and logged
        /// here, so callers carry on.
        /// </summary>
        public static async Task SyncSoftDeletedPicturesAsyncUTG()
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
                Console.WriteLine("Error syncing soft-deleted pictures: " + ex.Message);
            }
        }



        /// <summary>
        /// Builds deleted inspection objects through the same mapper used for the grid. The
        /// inspection query keeps flagged NOT SYNCED rows with SubcategoryId 71. The child queries
        /// keep only rows whose parent inspection is live. No await is used, so it completes before
        /// returning, and errors leave an empty list.
        /// </summary>
        private static async Task<List<UTG_Item_InspectionsResponse.UTG_Item_Inspections>> GetSoftDeletedItemsFromDatabaseUTG()
        {
            var softDeletedItems = new List<UTG_Item_InspectionsResponse.UTG_Item_Inspections>();

            try
            {
                string inspectionQuery = @"
            SELECT * 
            FROM UTGInspections 
            WHERE IsDeleted = 1 
              AND SyncStatus = 'NOT SYNCED' 
              AND SubcategoryId = 71";

                string measurementQuery = @"
            SELECT m.*, i.SyncId AS InspectionSyncId, i.UTGInspectionId 
            FROM UTGMeasurement m
            LEFT JOIN UTGInspections i 
                ON m.UTGInspectionId = i.UTGInspectionId 
                OR m.LocalUTGInspectionId = i.SyncId
            WHERE m.IsDeleted = 1 
              AND m.SyncStatus = 'NOT SYNCED' 
              AND (i.IsDeleted = 0 OR i.IsDeleted IS NULL)
              AND i.SubcategoryId = 71";

                // Pictures link to a parent either by server id or by UTGItemMasterId equal to the
                // parent's SyncId. The WHERE test on i.SubcategoryId again drops pictures with no
                // matching parent.
                string pictureQuery = @"
            SELECT p.*, i.SyncId AS InspectionSyncId, i.UTGInspectionId 
            FROM UTG_InspectionItem_Pictures p
            LEFT JOIN UTGInspections i 
                ON p.UTGInspectionId = i.UTGInspectionId 
                OR p.UTGItemMasterId = i.SyncId
            WHERE p.IsDeleted = 1 
              AND p.SyncStatus = 'NOT SYNCED' 
              AND (i.IsDeleted = 0 OR i.IsDeleted IS NULL)
              AND i.SubcategoryId = 71";

                DataTable inspectionsTable = DataAccess.GetDataTable(inspectionQuery);
                DataTable measurementsTable = DataAccess.GetDataTable(measurementQuery);
                DataTable picturesTable = DataAccess.GetDataTable(pictureQuery);

                // The three tables are passed in the order MapDataTableToRoot takes them:
                // inspections, measurements, pictures.
                var root = UTG_Item_InspectionsResponse.MapDataTableToRoot(inspectionsTable, measurementsTable, picturesTable);

                softDeletedItems = root.UTG_Item_InspectionsList.ToList();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error getting soft-deleted items: " + ex.Message);
            }

            return softDeletedItems;
        }

        /// <summary>
        /// Sends one server delete per inspection with a positive UTGInspectionId. Inspections that
        /// never reached the server are left for the local removal only. Exceptions are logged and
        /// rethrown to stop the sync.
        /// </summary>
        private static async Task DeleteSoftDeletedRecordsFromServerUTG(List<UTG_Item_InspectionsResponse.UTG_Item_Inspections> softDeletedItems)
        {
            try
            {
                var itemsToDeleteFromServer = softDeletedItems
                    .Where(item => item.UTGInspectionId > 0)
                    .ToList();

                if (itemsToDeleteFromServer.Any())
                {
                    foreach (var item in itemsToDeleteFromServer)
                    {
                        List<int> inspectionIds = new List<int> { item.UTGInspectionId };
                        await DeleteRecordFromServerUTG(inspectionIds);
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
        /// Re-reads the flag from the database instead of trusting the item object, so a row
        /// flagged after the item was loaded is still caught.
        /// </summary>
        private static bool IsItemSoftDeletedUTG(UTG_Item_InspectionsResponse.UTG_Item_Inspections item)
        {
            int isDeletedStatus = GetIsDeletedStatusFromDatabaseUTG(item.SyncId);
            return isDeletedStatus == 1;
        }

        /// <summary>
        /// Returns 0 when no row matches, when the column is NULL, or on error, so unknown SyncIds
        /// count as live. Only SubCategoryId 71 rows are considered, and when rows share a SyncId
        /// the first one returned decides.
        /// </summary>
        private static int GetIsDeletedStatusFromDatabaseUTG(string syncId)
        {
            try
            {
                string query = "SELECT IsDeleted FROM UTGInspections WHERE SyncId = @SyncId AND SubCategoryId = 71";

                var parameters = new List<SQLiteParameter>
        {
            new SQLiteParameter("@SyncId", syncId)
        };

                DataTable result = DataAccess.GetDataTableParameterized(query, parameters);

                if (result.Rows.Count > 0)
                {
                    var value = result.Rows[0]["IsDeleted"];
                    if (value != DBNull.Value && value != null)
                    {
                        return Convert.ToInt32(value);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error getting IsDeleted status: " + ex.Message);
            }
            return 0;
        }

        /// <summary>
        /// Hard-deletes each listed measurement by either its server id or its local id, limited to
        /// rows still flagged deleted. With a server id of 0, the first test matches every flagged
        /// row whose UTGMeasurementId is 0, and the IsDeleted guard keeps that match to deleted
        /// rows. Exceptions are logged and rethrown.
        /// </summary>
        private static async Task RemoveSoftDeletedMeasurementsFromLocalDBUTG(List<UTG_Item_InspectionsResponse.UTGMeasurement> softDeletedMeasurements)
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

                        using (SQLiteCommand command = new SQLiteCommand(deleteQuery, connection))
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
                Console.WriteLine("Error removing soft-deleted measurements from local DB: " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Uploads every live picture marked NOT SYNCED whose UTGItemMasterId matches the SyncId of
        /// a SubCategoryId 71 inspection. Pictures linked only through UTGInspectionId are not
        /// picked up by the inner join. Comments are not part of this payload. All errors end in
        /// the catch, which only logs them.
        /// </summary>
        public static async Task SendUnsyncedImagesAsyncUTG()
        {
            try
            {
                HttpClient client = new HttpClient();
                string apiUrl = Properties.Settings.Default.IP + "/api/UTGItemPictures/saveUTG_itemPictures";
                string selectQuery = @"
                                        SELECT pic.* 
                                        FROM UTG_InspectionItem_Pictures pic
                                        INNER JOIN UTGInspections ins ON pic.UTGItemMasterId = ins.SyncId
                                        WHERE pic.SyncStatus = 'NOT SYNCED' 
                                        AND ins.SubCategoryId = 71
                                        AND (pic.IsDeleted = 0 OR pic.IsDeleted IS NULL)";
                DataTable unsyncedDataTable = ExecuteSelectQuery(selectQuery);

                if (unsyncedDataTable.Rows.Count > 0)
                {
                    List<UTG_InspectionItems_Pictures> unsyncedInspections = new List<UTG_InspectionItems_Pictures>();

                    foreach (DataRow row in unsyncedDataTable.Rows)
                    {
                        // PictureId, UTGInspectionId and the dates go through Convert, which
                        // throws on DBNull. A single such row sends the whole method into the
                        // catch, and nothing is uploaded.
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
                            ImageBase64 = row["ImageBase64"].ToString()
                        };

                        unsyncedInspections.Add(inspection);
                    }

                    // Wrapped in UTG_ItemPicturesList, the same property name the delete endpoint
                    // payload uses.
                    var payload = new { UTG_ItemPicturesList = unsyncedInspections };
                    string jsonPayload = JsonConvert.SerializeObject(payload);
                    StringContent content = new StringContent(jsonPayload, System.Text.Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                        List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                        if (responseObject != null && responseObject.Count > 0)
                        {
                            if (responseObject != null && responseObject.Count > 0)
                            {
                                // Id rewrites are awaited one at a time, in reply order, before
                                // any status update.
                                for (int i = 0; i < responseObject.Count; i++)
                                {
                                    var syncResponse = responseObject[i];
                                    await UpdatePictureIdInDatabaseAsyncUTG(syncResponse.SyncId, syncResponse.EntityId);
                                }
                            }

                            // Every uploaded picture is marked SYNCED by SyncId, whether or not
                            // the reply listed it.
                            foreach (var inspection in unsyncedInspections)
                            {
                                string updateQuery = "UPDATE UTG_InspectionItem_Pictures SET SyncStatus = 'SYNCED' WHERE SyncId = @SyncId";
                                var updateParams = new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@SyncId", inspection.SyncId)
                        };
                                DataAccess.ExecuteSQLParameterized(updateQuery, updateParams);
                            }
                        }
                    }
                    else
                    {
                        // A failed upload leaves every picture NOT SYNCED for the next call.
                        MessageBox.Show("Error" + response.StatusCode + " - " + response.ReasonPhrase);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Stores the server PictureId on the picture with the matching SyncId. It returns a Task,
        /// so SendUnsyncedImagesAsyncUTG can await each rewrite. Errors show in a MessageBox and
        /// are not rethrown.
        /// </summary>
        private static async Task UpdatePictureIdInDatabaseAsyncUTG(int syncid, int entityId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE UTG_InspectionItem_Pictures SET PictureId = @entityId WHERE SyncId = @syncid";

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
                MessageBox.Show("Error updating PictureId for UTG in database: " + ex.Message);
            }
        }

        /// <summary>
        /// Deletes only the inspection rows. Their measurements and pictures are handled by the
        /// separate removal methods. The SubCategoryId 71 and IsDeleted 1 conditions keep a SyncId
        /// that also appears in another subcategory, or on a live row, from being removed.
        /// </summary>
        private static async Task RemoveSoftDeletedRecordsFromLocalDBUTG(List<UTG_Item_InspectionsResponse.UTG_Item_Inspections> softDeletedItems)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    foreach (var item in softDeletedItems)
                    {
                        string deleteQuery = "DELETE FROM UTGInspections WHERE SyncId = @SyncId AND IsDeleted = 1 AND SubCategoryId = 71";

                        using (SQLiteCommand command = new SQLiteCommand(deleteQuery, connection))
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
        /// Reads flagged, NOT SYNCED pictures whose parent is a live SubcategoryId 71 inspection,
        /// using its own connection and an async reader. Here the parent is matched through
        /// p.LocalUTGInspectionId, while the upload and item queries use UTGItemMasterId. A picture
        /// must carry the link in the column each query uses to be found by it. Errors are logged
        /// and the list built so far is returned.
        /// </summary>
        private static async Task<List<UTG_InspectionItems_Pictures>> GetSoftDeletedPicturesFromDatabaseUTG()
        {
            var softDeletedPictures = new List<UTG_InspectionItems_Pictures>();

            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string query = @"
                SELECT p.* 
                FROM UTG_InspectionItem_Pictures p
                LEFT JOIN UTGInspections i 
                    ON p.UTGInspectionId = i.UTGInspectionId 
                    OR p.LocalUTGInspectionId = i.SyncId
                WHERE 
                    p.IsDeleted = 1 
                    AND p.SyncStatus = 'NOT SYNCED'
                    AND (i.IsDeleted = 0 OR i.IsDeleted IS NULL)
                    AND i.SubcategoryId = 71";

                    using (SQLiteCommand command = new SQLiteCommand(query, connection))
                    using (var reader = await command.ExecuteReaderAsync())
                    {
                        while (await reader.ReadAsync())
                        {
                            // ThumbnailPath and the user ids are not read, so they serialize as
                            // their defaults in the delete payload. IsDeleted is set to 1 because
                            // the query returns only flagged rows.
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
                Console.WriteLine("Error getting soft-deleted pictures: " + ex.Message);
            }

            return softDeletedPictures;
        }

        /// <summary>
        /// Unlike measurements, all pictures with a server id go in one request. A false result is
        /// turned into an exception, so the caller skips the local removal and the pictures stay
        /// flagged for a retry.
        /// </summary>
        private static async Task DeleteSoftDeletedPicturesFromServerUTG(List<UTG_InspectionItems_Pictures> softDeletedPictures)
        {
            try
            {
                var picturesToDeleteFromServer = softDeletedPictures
                    .Where(picture => picture.PictureId > 0)
                    .ToList();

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
                Console.WriteLine("Error deleting soft-deleted pictures from server: " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Sends the whole picture records, including ImageBase64, rather than bare ids. Each
        /// record is projected into an anonymous object, so the JSON property names match the names
        /// written here. It returns false on a non-success status and throws only on transport or
        /// serialization failure.
        /// </summary>
        private static async Task<bool> DeletePictureFromServerUTG(List<UTG_InspectionItems_Pictures> pictures)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    string apiUrl = Properties.Settings.Default.IP + "/api/UTGItemPictures/deleteUTGItemImage";

                    var requestPayload = new
                    {
                        UTG_ItemPicturesList = pictures.Select(picture => new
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
                    StringContent content = new StringContent(jsonData, System.Text.Encoding.UTF8, "application/json");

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
        /// Hard-deletes each listed picture by server id or SyncId, but only while it is still
        /// flagged deleted and belongs to a SubcategoryId 71 inspection. The check runs once per
        /// picture on one shared connection. Exceptions are logged and rethrown.
        /// </summary>
        private static async Task RemoveSoftDeletedPicturesFromLocalDBUTG(List<UTG_InspectionItems_Pictures> softDeletedPictures)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    foreach (var picture in softDeletedPictures)
                    {
                        // The EXISTS clause looks up the parent through either its server id or
                        // LocalUTGInspectionId, the same link used by the query that collected
                        // these pictures.
                        string deleteQuery = @"
                    DELETE FROM UTG_InspectionItem_Pictures
                    WHERE (PictureId = @PictureId OR SyncId = @SyncId)
                      AND IsDeleted = 1
                      AND EXISTS (
                          SELECT 1 
                          FROM UTGInspections i 
                          WHERE (i.UTGInspectionId = UTG_InspectionItem_Pictures.UTGInspectionId 
                                 OR i.SyncId = UTG_InspectionItem_Pictures.LocalUTGInspectionId)
                            AND i.SubcategoryId = 71
                      )";

                        using (SQLiteCommand command = new SQLiteCommand(deleteQuery, connection))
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
                Console.WriteLine("Error removing soft-deleted pictures from local DB: " + ex.Message);
                throw;
            }
        }
        #region UTG  Inspection
        /// <summary>
        /// Posts inspection ids to the UTG delete endpoint. It returns true with a success message
        /// on a success status, and otherwise falls through to false without throwing. Only
        /// transport or serialization exceptions are rethrown, wrapped with a prefix.
        /// </summary>
        private static async Task<bool> DeleteRecordFromServerUTG(List<int> inspectionIds)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    string apiUrl = Properties.Settings.Default.IP + "/api/UTGItemInspections/deleteUTGItemInspections";

                    var idsObject = new
                    {
                        Ids = inspectionIds.Select(id => new { Id = id }).ToList()
                    };

                    string jsonData = JsonConvert.SerializeObject(idsObject);

                    StringContent content = new StringContent(jsonData, System.Text.Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        MyMessage.Show("Success", "UTG Inspection Item Deleted Successfully!","Done", 1);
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
        /// Writes a server inspection id into the inspection row, its measurements and its
        /// pictures, all keyed by the given sync id, on one connection. Measurements are matched
        /// through LocalUTGInspectionId and pictures through UTGItemMasterId. Because it is async
        /// void, the caller does not wait for it, and errors end in a MessageBox.
        /// </summary>
        public static async void UpdateExItemIdInDatabaseUTG(int syncid, int entityId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE UTGInspections SET UTGInspectionId = @entityId WHERE SyncId = @syncid";

                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }

                    // After this update, measurements and their parent share the server
                    // UTGInspectionId, which later deletes and joins can match directly.
                    string updateMQuery = "UPDATE UTGMeasurement SET UTGInspectionId = @entityId WHERE LocalUTGInspectionId = @syncid";

                    using (SQLiteCommand command = new SQLiteCommand(updateMQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }

                    string updatePicturesQuery = "UPDATE UTG_InspectionItem_Pictures SET UTGInspectionId = @entityId WHERE UTGItemMasterId = @syncid";

                    using (SQLiteCommand command = new SQLiteCommand(updatePicturesQuery, connection))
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
        #endregion

        #region PrepingVisual

        /// <summary>
        /// Runs the server delete, then the local removal, for soft-deleted pictures, and swallows
        /// all errors into the console. The local step runs only if the server step did not throw.
        /// </summary>
        public static async Task SyncSoftDeletedPicturesAsyncPipingVisual()
        {
            try
            {
                var softDeletedPictures = await GetSoftDeletedPicturesFromDatabasePipingVisual();

                if (softDeletedPictures.Any())
                {
                    await DeleteSoftDeletedPicturesFromServerPipingVisual(softDeletedPictures);
                    await RemoveSoftDeletedPicturesFromLocalDBPipingVisual(softDeletedPictures);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error syncing soft-deleted pictures: " + ex.Message);
            }
        }

        /// <summary>
        /// There is no join or subcategory filter here. Every flagged, NOT SYNCED picture in the
        /// table is returned, whatever inspection it belongs to, so this path can also process
        /// pictures of SubcategoryId 71 inspections.
        /// </summary>
        private static async Task<List<UTG_InspectionItems_Pictures>> GetSoftDeletedPicturesFromDatabasePipingVisual()
        {
            var softDeletedPictures = new List<UTG_InspectionItems_Pictures>();

            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string query = @"SELECT * FROM UTG_InspectionItem_Pictures 
                            WHERE IsDeleted = 1 AND SyncStatus = 'NOT SYNCED'";

                    using (SQLiteCommand command = new SQLiteCommand(query, connection))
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
                Console.WriteLine("Error getting soft-deleted pictures: " + ex.Message);
            }

            return softDeletedPictures;
        }

        /// <summary>
        /// All pictures with a server id go in one request. A false result becomes an exception, so
        /// the local removal is skipped and the pictures stay flagged.
        /// </summary>
        private static async Task DeleteSoftDeletedPicturesFromServerPipingVisual(List<UTG_InspectionItems_Pictures> softDeletedPictures)
        {
            try
            {
                var picturesToDeleteFromServer = softDeletedPictures
                    .Where(picture => picture.PictureId > 0)
                    .ToList();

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
                Console.WriteLine("Error deleting soft-deleted pictures from server: " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Uses the same delete endpoint and the same payload shape as DeletePictureFromServerUTG.
        /// It returns false on a non-success status and throws only on transport or serialization
        /// failure.
        /// </summary>
        private static async Task<bool> DeletePictureFromServerPipingVisual(List<UTG_InspectionItems_Pictures> pictures)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    string apiUrl = Properties.Settings.Default.IP + "/api/UTGItemPictures/deleteUTGItemImage";

                    var requestPayload = new
                    {
                        UTG_ItemPicturesList = pictures.Select(picture => new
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
                    StringContent content = new StringContent(jsonData, System.Text.Encoding.UTF8, "application/json");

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
        /// Hard-deletes listed pictures by server id or SyncId while they are still flagged
        /// deleted. Unlike the UTG removal, there is no parent subcategory check. Exceptions are
        /// logged and rethrown.
        /// </summary>
        private static async Task RemoveSoftDeletedPicturesFromLocalDBPipingVisual(List<UTG_InspectionItems_Pictures> softDeletedPictures)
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

                        using (SQLiteCommand command = new SQLiteCommand(deleteQuery, connection))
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
                Console.WriteLine("Error removing soft-deleted pictures from local DB: " + ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Loads live SubCategoryId 73 inspections with all live pictures. Null is passed in place
        /// of a measurement table, so the mapping runs without measurements.
        /// </summary>
        private static List<PipeVisual_Inspection_Response.Pipe_Visual_Inspections> FetchDataFromSQLiteForGrid()
        {
            var dataTable = DataAccess.GetDataTable(@"SELECT * FROM UTGInspections where SubCategoryId=73 AND (IsDeleted = 0 OR IsDeleted IS NULL)");
            var PicturesdataTable = DataAccess.GetDataTable(@"SELECT * FROM UTG_InspectionItem_Pictures where IsDeleted = 0 OR IsDeleted IS NULL");

            var Data = PipeVisual_Inspection_Response.MapDataTableToRoot(dataTable, null, PicturesdataTable);

            var PipeItemResponselist = Data.UTG_Item_InspectionsList;
            return PipeItemResponselist.ToList();
        }
        /// <summary>
        /// Follows the UTG push without the measurement step. Soft-deleted pictures are synced,
        /// soft-deleted inspections are deleted on the server, unsynced inspections are posted to
        /// the same save endpoint, and on success ids are written back, rows marked SYNCED, local
        /// deletions applied and images uploaded. Id rewrites here are awaited, because
        /// UpdateExItemIdInDatabasePipingVisual returns a Task. Errors are only logged.
        /// </summary>
        public static async Task SendJsonDataAsyncPipingVisual()
        {
            try
            {
                HttpClient client = new HttpClient();

                // Errors in the picture step are swallowed inside it, so the inspection upload
                // still goes ahead.
                await SyncSoftDeletedPicturesAsyncPipingVisual();
                var softDeletedItems = await GetSoftDeletedItemsFromDatabasePipingVisual();

                if (softDeletedItems.Any())
                {
                    // A rethrown server delete failure skips the post and lands in this method's
                    // catch.
                    await DeleteSoftDeletedRecordsFromServerPipingVisual(softDeletedItems);
                }

                string apiUrl = Properties.Settings.Default.IP + "/api/UTGItemInspections/saveUTGItemInspections";

                List<PipeVisual_Inspection_Response.Pipe_Visual_Inspections> activeItems = new List<PipeVisual_Inspection_Response.Pipe_Visual_Inspections>();
                // Only SubCategoryId 73 SyncIds are collected, so rows of other subcategories
                // never qualify below.
                var notSyncedIds = DataAccess.GetDataTable("SELECT SyncId FROM UTGInspections WHERE SyncStatus = 'NOT SYNCED' AND SubCategoryId = 73").Rows.Cast<DataRow>().Select(r => r["SyncId"].ToString()).ToList();

                // Same selection rule as the UTG path. From the database, rows with id 0 are taken
                // even if their status is not NOT SYNCED. From PipeVisualInspection.DisplayList,
                // only entries whose SyncId is pending qualify.
                if (PipeVisualInspection.DisplayList == null)
                {
                    activeItems = FetchDataFromSQLiteForGrid();

                    if (activeItems != null && activeItems.Count > 0)
                        activeItems = activeItems
                            .Where(item => !IsItemSoftDeletedPipingVisual(item) &&
                                          (item.UTGInspectionId == 0 || notSyncedIds.Contains(item.SyncId)) &&
                                          item.SubcategoryId == 73)
                            .ToList();
                }
                else
                    activeItems = PipeVisualInspection.DisplayList
                        .Where(item => !IsItemSoftDeletedPipingVisual(item) &&
                                      notSyncedIds.Contains(item.SyncId) &&
                                      item.SubcategoryId == 73)
                        .ToList();

                // The list is sent under UTG_Item_InspectionsList, the same property the UTG save
                // uses.
                var payload = new { UTG_Item_InspectionsList = activeItems };
                string jsonPayload = JsonConvert.SerializeObject(payload);
                StringContent content = new StringContent(jsonPayload, System.Text.Encoding.UTF8, "application/json");

                HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                    if (responseObject != null && responseObject.Count > 0)
                    {
                        if (responseObject != null && responseObject.Count > 0)
                        {
                            // Awaited one by one, so each inspection and its pictures have their
                            // server id before the SYNCED updates and the image upload.
                            for (int i = 0; i < responseObject.Count; i++)
                            {
                                var syncResponse = responseObject[i];
                                await UpdateExItemIdInDatabasePipingVisual(syncResponse.SyncId, syncResponse.EntityId);
                            }
                        }

                        // Every posted item is marked SYNCED by SyncId, whether or not the reply
                        // listed it.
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

                    // Local hard deletes run only after a successful post.
                    if (softDeletedItems.Any())
                    {
                        await RemoveSoftDeletedRecordsFromLocalDBPipingVisual(softDeletedItems);
                    }

                    await SendUnsyncedImagesAsyncPipingVisual();
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error", 1);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
            }
        }
        /// <summary>
        /// Re-reads the IsDeleted flag from the table, so a row flagged after the list was built is
        /// still left out of the upload.
        /// </summary>
        private static bool IsItemSoftDeletedPipingVisual(PipeVisual_Inspection_Response.Pipe_Visual_Inspections item)
        {
            int isDeletedStatus = GetIsDeletedStatusFromDatabasePipingVisual(item.SyncId);
            return isDeletedStatus == 1;
        }

        /// <summary>
        /// Returns the stored IsDeleted value for a SubCategoryId 73 row. A missing row, a NULL
        /// value or an error gives 0, so the item counts as live.
        /// </summary>
        private static int GetIsDeletedStatusFromDatabasePipingVisual(string syncId)
        {
            try
            {
                string query = "SELECT IsDeleted FROM UTGInspections WHERE SyncId = @SyncId AND SubCategoryId = 73";

                var parameters = new List<SQLiteParameter>
        {
            new SQLiteParameter("@SyncId", syncId)
        };

                DataTable result = DataAccess.GetDataTableParameterized(query, parameters);

                if (result.Rows.Count > 0)
                {
                    var value = result.Rows[0]["IsDeleted"];
                    if (value != DBNull.Value && value != null)
                    {
                        return Convert.ToInt32(value);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error getting IsDeleted status: " + ex.Message);
            }
            return 0;
        }

        /// <summary>
        /// Loads flagged SubCategoryId 73 inspections and maps them with every picture row. Unlike
        /// the UTG version, SyncStatus is not tested, so flagged rows already marked SYNCED are
        /// returned too. No await is used, and errors leave an empty list.
        /// </summary>
        private static async Task<List<PipeVisual_Inspection_Response.Pipe_Visual_Inspections>> GetSoftDeletedItemsFromDatabasePipingVisual()
        {
            var softDeletedItems = new List<PipeVisual_Inspection_Response.Pipe_Visual_Inspections>();

            try
            {
                string query = "SELECT * FROM UTGInspections WHERE IsDeleted = 1 AND SubCategoryId = 73";
                DataTable dataTable = DataAccess.GetDataTable(query);
                DataTable PicturesdataTable = DataAccess.GetDataTable(@"SELECT * FROM UTG_InspectionItem_Pictures");

                var Data = PipeVisual_Inspection_Response.MapDataTableToRoot(dataTable, null, PicturesdataTable);
                softDeletedItems = Data.UTG_Item_InspectionsList.ToList();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error getting soft-deleted items: " + ex.Message);
            }

            return softDeletedItems;
        }

        /// <summary>
        /// Sends one server delete per inspection with a positive UTGInspectionId. Items never
        /// stored on the server are skipped. Exceptions are logged and rethrown.
        /// </summary>
        private static async Task DeleteSoftDeletedRecordsFromServerPipingVisual(List<PipeVisual_Inspection_Response.Pipe_Visual_Inspections> softDeletedItems)
        {
            try
            {
                var itemsToDeleteFromServer = softDeletedItems
                    .Where(item => item.UTGInspectionId > 0)
                    .ToList();

                if (itemsToDeleteFromServer.Any())
                {
                    foreach (var item in itemsToDeleteFromServer)
                    {
                        List<int> inspectionIds = new List<int> { item.UTGInspectionId };
                        await DeleteRecordFromServerPV(inspectionIds);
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
        /// Uses the same delete endpoint as the UTG inspections with a single-id body. It returns
        /// true with a success message on a success status and false otherwise. Only transport or
        /// serialization errors throw.
        /// </summary>
        private static async Task<bool> DeleteRecordFromServerPV(List<int> inspectionIds)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    string apiUrl = Properties.Settings.Default.IP + "/api/UTGItemInspections/deleteUTGItemInspections";

                    var idsObject = new
                    {
                        Ids = inspectionIds.Select(id => new { Id = id }).ToList()
                    };

                    string jsonData = JsonConvert.SerializeObject(idsObject);

                    StringContent content = new StringContent(jsonData, System.Text.Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        MyMessage.Show("Success", "Piping Visual Inspection Item Deleted Successfully!", "Done", 1);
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
        /// Removes only the SubCategoryId 73 inspection rows that are still flagged deleted. Their
        /// pictures are handled by the picture removal path. Exceptions are logged and rethrown.
        /// </summary>
        private static async Task RemoveSoftDeletedRecordsFromLocalDBPipingVisual(List<PipeVisual_Inspection_Response.Pipe_Visual_Inspections> softDeletedItems)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    foreach (var item in softDeletedItems)
                    {
                        string deleteQuery = "DELETE FROM UTGInspections WHERE SyncId = @SyncId AND IsDeleted = 1 AND SubCategoryId = 73";

                        using (SQLiteCommand command = new SQLiteCommand(deleteQuery, connection))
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
        /// Uploads live pictures marked NOT SYNCED whose UTGItemMasterId matches a SubCategoryId 73
        /// inspection's SyncId. Unlike the UTG image upload, Comments is included. Convert calls
        /// throw on DBNull, which ends the method in the catch with nothing sent.
        /// </summary>
        public static async Task SendUnsyncedImagesAsyncPipingVisual()
        {
            try
            {
                HttpClient client = new HttpClient();
                string apiUrl = Properties.Settings.Default.IP + "/api/UTGItemPictures/saveUTG_itemPictures";
                string selectQuery = @"
SELECT pic.* 
FROM UTG_InspectionItem_Pictures pic
INNER JOIN UTGInspections ins ON pic.UTGItemMasterId = ins.SyncId
WHERE pic.SyncStatus = 'NOT SYNCED' 
AND ins.SubCategoryId = 73
AND (pic.IsDeleted = 0 OR pic.IsDeleted IS NULL)";
                DataTable unsyncedDataTable = ExecuteSelectQuery(selectQuery);

                if (unsyncedDataTable.Rows.Count > 0)
                {
                    List<UTG_InspectionItems_Pictures> unsyncedInspections = new List<UTG_InspectionItems_Pictures>();

                    foreach (DataRow row in unsyncedDataTable.Rows)
                    {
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

                    var payload = new { UTG_ItemPicturesList = unsyncedInspections };
                    string jsonPayload = JsonConvert.SerializeObject(payload);
                    StringContent content = new StringContent(jsonPayload, System.Text.Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        string responseContent = await response.Content.ReadAsStringAsync();
                        List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                        if (responseObject != null && responseObject.Count > 0)
                        {
                            if (responseObject != null && responseObject.Count > 0)
                            {
                                // Awaited one by one so every PictureId is rewritten before the
                                // rows are marked SYNCED.
                                for (int i = 0; i < responseObject.Count; i++)
                                {
                                    var syncResponse = responseObject[i];
                                    await UpdatePictureIdInDatabaseAsyncPipingVisual(syncResponse.SyncId, syncResponse.EntityId);
                                }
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
                        }
                    }
                    else
                    {
                        MessageBox.Show("Error" + response.StatusCode + " - " + response.ReasonPhrase);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Stores the server PictureId on the picture with the matching SyncId. It returns a Task
        /// so the image upload can await it. Errors go to a MessageBox.
        /// </summary>
        private static async Task UpdatePictureIdInDatabaseAsyncPipingVisual(int syncid, int entityId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE UTG_InspectionItem_Pictures SET PictureId = @entityId WHERE SyncId = @syncid";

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
                MessageBox.Show("Error updating ExPictureId in database: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes the server inspection id onto the SubCategory 73 inspection row and onto pictures
        /// linked through UTGItemMasterId. There is no measurement update, since this path carries
        /// none. It returns a Task, so the caller can await each rewrite before marking rows
        /// SYNCED.
        /// </summary>
        public static async Task UpdateExItemIdInDatabasePipingVisual(int syncid, int entityId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE UTGInspections SET UTGInspectionId = @entityId WHERE SyncId = @syncid";

                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }


                    string updatePicturesQuery = "UPDATE UTG_InspectionItem_Pictures SET UTGInspectionId = @entityId WHERE UTGItemMasterId = @syncid";

                    using (SQLiteCommand command = new SQLiteCommand(updatePicturesQuery, connection))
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

        #region OD
        /// <summary>
        /// Pushes operational data in a fixed order. Soft-deleted measurements are deleted on the
        /// server, then soft-deleted parents, then every unsynced parent is posted with its live
        /// measurements. On success, ids are written back, rows marked SYNCED, local soft-deleted
        /// rows removed, and both tables reloaded from the server through GetOperationalDataApi.
        /// Any exception is logged and shown as a sync error.
        /// </summary>
        public static async Task SendJsonDataAsyncOperationalData()
        {
            try
            {
                HttpClient client = new HttpClient();

                var softDeletedMeasurements = await GetSoftDeletedODMeasurementsFromDatabase();
                if (softDeletedMeasurements.Any())
                {
                    // A rethrown failure skips the post and every step after it, landing in the
                    // catch.
                    await DeleteSoftDeletedODMeasurementsFromServer(softDeletedMeasurements);
                }

                var softDeletedItems = await GetSoftDeletedItemsFromDatabase();

                if (softDeletedItems.Any())
                {
                    // For each parent, DeleteRecordFromServer first checks whether a UTG
                    // inspection still refers to it.
                    await DeleteSoftDeletedRecordsFromServer(softDeletedItems);
                }

                string apiUrl = Properties.Settings.Default.IP + "/api/OperData/SaveOperData";

                // Read after the delete steps, and it includes only parents that are not
                // soft-deleted.
                var unsyncedData = FetchUnsyncedDataFromSQLite();

                var itemsToSync = unsyncedData.ToList();

                var operDataList = new ObservableCollection<OperationalDataResponse.OperationalData>();

                foreach (var item in itemsToSync)
                {
                    // OperationalDataId is sent as 0, and the reply is matched back by SyncId. A
                    // null CreatedBy falls back to LoginModel.ID. ModifiedBy and ModifiedOn are
                    // stamped with the current login and the current time, so the server sees this
                    // upload as the latest change.
                    var operationalData = new OperationalDataResponse.OperationalData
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
                        OperationalDataMeasurement = new ObservableCollection<OperationalDataResponse.OperationalDataMeasurement>()
                    };

                    if (item.OperationalDataMeasurement != null)
                    {
                        // Measurements flagged IsDeleted 1 are dropped from the payload. Their
                        // deletion went through the separate measurement endpoint above.
                        foreach (var measurement in item.OperationalDataMeasurement.Where(m => m.IsDeleted != 1))
                        {
                            operationalData.OperationalDataMeasurement.Add(new OperationalDataResponse.OperationalDataMeasurement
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

                // Wrapped in OperDataList, the property GetOperationalDataApi reads. An empty
                // collection is still posted when nothing is pending.
                var payload = new { OperDataList = operDataList };
                string jsonPayload = JsonConvert.SerializeObject(payload);

                StringContent content = new StringContent(jsonPayload, System.Text.Encoding.UTF8, "application/json");

                HttpResponseMessage response = await client.PostAsync(apiUrl, content);

                if (response.IsSuccessStatusCode)
                {
                    string responseContent = await response.Content.ReadAsStringAsync();
                    List<SyncResponse> responseObject = JsonConvert.DeserializeObject<List<SyncResponse>>(responseContent);

                    if (responseObject != null && responseObject.Count > 0)
                    {
                        // For each reply entry, the ids are rewritten first and then the matching
                        // parent is marked SYNCED by the reply's SyncId, each on a fresh
                        // connection.
                        foreach (var syncResponse in responseObject)
                        {
                            await UpdateOperationalIdInDatabaseAsync(syncResponse.SyncId, syncResponse.EntityId);

                            using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                            {
                                await connection.OpenAsync();
                                string updateQuery = @"UPDATE OperationalData
                        SET SyncStatus = 'SYNCED'                                                  
                        WHERE SyncId = @SyncId";

                                using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                                {
                                    command.Parameters.AddWithValue("@SyncId", syncResponse.SyncId);
                                    await command.ExecuteNonQueryAsync();
                                }
                            }
                        }
                    }

                    // Local removals run only after a successful post, so a failed post leaves the
                    // flagged rows for the next sync.
                    if (softDeletedMeasurements.Any())
                    {
                        await RemoveSoftDeletedODMeasurementsFromLocalDB(softDeletedMeasurements);
                    }

                    if (softDeletedItems.Any())
                    {
                        await RemoveSoftDeletedRecordsFromLocalDB(softDeletedItems);
                    }

                    // Marks every sent parent and its measurements SYNCED, which also covers
                    // parents the reply did not mention.
                    await UpdateSyncStatusForSyncedItems(itemsToSync);

                    // Reloads both tables from the server and resets Number. This replaces every
                    // local operational data row, including the ones just marked. Errors it raises
                    // land in this method's catch.
                    await GetOperationalDataApi();
                    MyMessage.Show("Success", "Data synced successfully with server!", "Done", 1);
                }
                else
                {
                    MyMessage.Show("Error", response.StatusCode + " - " + response.ReasonPhrase, "Error", 1);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                MyMessage.Show("Sync Error", "Error during sync: " + ex.Message, "Error", 1);
            }
        }
        /// <summary>
        /// Writes the server id onto the parent matched by SyncId, and onto measurements whose own
        /// SyncId equals the given value. This key differs from UpdateExItemIdInDatabase, which
        /// matches measurements on LocalOperationalDataId. Errors go to a MessageBox and are not
        /// rethrown.
        /// </summary>
        private static async Task UpdateOperationalIdInDatabaseAsync(int syncid, int entityId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    string updateQuery = "UPDATE OperationalData SET OperationalDataId = @entityId WHERE SyncId = @syncid";

                    using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                    {
                        command.Parameters.AddWithValue("@entityId", entityId);
                        command.Parameters.AddWithValue("@syncid", syncid);
                        await command.ExecuteNonQueryAsync();
                    }
                    string updateMeasurementQuery = "UPDATE OperationalDataMeasurement SET OperationalDataId = @entityId WHERE SyncId = @syncid";

                    using (SQLiteCommand command = new SQLiteCommand(updateMeasurementQuery, connection))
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
        /// Returns live parents marked NOT SYNCED together with their live measurements, built by
        /// OperationalDataResponse.MapDataTableToRoot. The measurement query is tied to pending
        /// parents, so measurements of synced parents are not loaded here.
        /// </summary>
        public static ObservableCollection<OperationalDataResponse.OperationalData> FetchUnsyncedDataFromSQLite()
        {
            var operDataTable = DataAccess.GetDataTable(@"SELECT * FROM OperationalData WHERE SyncStatus = 'NOT SYNCED' AND (IsDeleted = 0 OR IsDeleted IS NULL)");

            // The OR join can pair one measurement with several parents. For example, a
            // measurement with OperationalDataId 0 pairs with every pending parent whose
            // OperationalDataId is 0, so it appears once for each such parent.
            var measurementQuery = @"
        SELECT m.* 
        FROM OperationalDataMeasurement m
        INNER JOIN OperationalData o ON m.OperationalDataId = o.OperationalDataId 
                                    OR m.LocalOperationalDataId = o.LocalOperationalDataId
        WHERE o.SyncStatus = 'NOT SYNCED' 
        AND (m.IsDeleted = 0 OR m.IsDeleted IS NULL)";

            var measurementdataTable = DataAccess.GetDataTable(measurementQuery);

            var Data = OperationalDataResponse.MapDataTableToRoot(operDataTable, measurementdataTable);
            var OperDataList = Data.OperDataList;
            return OperDataList;
        }

        /// <summary>
        /// Marks each sent parent and its measurements SYNCED and stamps ModifiedOn and ModifiedBy
        /// with the current time and login. The ids used are the values read before the upload, so
        /// OperationalDataId here is the pre-sync value. All updates share one connection. Errors
        /// are logged and rethrown to the sync's catch.
        /// </summary>
        private static async Task UpdateSyncStatusForSyncedItems(List<OperationalDataResponse.OperationalData> syncedItems)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    foreach (var item in syncedItems)
                    {
                        string updateQuery = @"UPDATE OperationalData 
                             SET SyncStatus = 'SYNCED', 
                                 ModifiedOn = @ModifiedOn,
                                 ModifiedBy = @ModifiedBy
                             WHERE SyncId = @SyncId";

                        using (SQLiteCommand command = new SQLiteCommand(updateQuery, connection))
                        {
                            command.Parameters.AddWithValue("@SyncId", item.SyncId);
                            command.Parameters.AddWithValue("@ModifiedOn", DateTime.Now);
                            command.Parameters.AddWithValue("@ModifiedBy", LoginModel.ID);
                            await command.ExecuteNonQueryAsync();
                        }

                        // Measurements are matched by either link. For a parent still holding
                        // OperationalDataId 0, the second test also matches every measurement
                        // whose OperationalDataId is 0.
                        string updateMeasurementsQuery = @"UPDATE OperationalDataMeasurement 
                                          SET SyncStatus = 'SYNCED',
                                              ModifiedOn = @ModifiedOn,
                                              ModifiedBy = @ModifiedBy
                                          WHERE LocalOperationalDataId = @LocalOperationalDataId 
                                             OR OperationalDataId = @OperationalDataId";

                        using (SQLiteCommand command = new SQLiteCommand(updateMeasurementsQuery, connection))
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


        /// <summary>
        /// Collects measurements flagged deleted and NOT SYNCED. The parent test o.IsDeleted IS
        /// NULL is also true when no parent matched, so measurements without a parent row are
        /// included, unlike the UTG measurement query. No await is used, and errors return the list
        /// built so far.
        /// </summary>
        private static async Task<List<OperationalDataResponse.OperationalDataMeasurement>> GetSoftDeletedODMeasurementsFromDatabase()
        {
            var softDeletedMeasurements = new List<OperationalDataResponse.OperationalDataMeasurement>();

            try
            {
                // The parent is matched by server id, or by LocalOperationalDataId equal to the
                // parent's SyncId.
                string query = @"SELECT m.*, o.SyncId as OperationalDataSyncId, o.OperationalDataId 
                        FROM OperationalDataMeasurement m
                        LEFT JOIN OperationalData o ON m.OperationalDataId = o.OperationalDataId OR m.LocalOperationalDataId = o.SyncId
                        WHERE m.IsDeleted = 1 AND m.SyncStatus = 'NOT SYNCED' 
                        AND (o.IsDeleted = 0 OR o.IsDeleted IS NULL)";

                DataTable dataTable = DataAccess.GetDataTable(query);

                foreach (DataRow row in dataTable.Rows)
                {
                    var measurement = new OperationalDataResponse.OperationalDataMeasurement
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
        /// Sends one server delete per measurement with a positive ODMId. Measurements the server
        /// never stored are skipped. Exceptions are logged and rethrown to stop the sync.
        /// </summary>
        private static async Task DeleteSoftDeletedODMeasurementsFromServer(List<OperationalDataResponse.OperationalDataMeasurement> softDeletedMeasurements)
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
        /// Posts measurement ids to the operational data measurement delete endpoint. It returns
        /// true on a success status and false otherwise, logging both outcomes. Only transport or
        /// serialization errors throw.
        /// </summary>
        private static async Task<bool> DeleteODMeasurementFromServer(List<int> measurementIds)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    string apiUrl = Properties.Settings.Default.IP + "/api/OperData/deleteOperDataMeasurement";
                    var idsObject = new { Ids = measurementIds.Select(id => new { Id = id }).ToList() };
                    string jsonData = JsonConvert.SerializeObject(idsObject);
                    StringContent content = new StringContent(jsonData, System.Text.Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        Console.WriteLine($"Successfully deleted {measurementIds.Count} Operational Data measurements from server");
                        return true;
                    }
                    else
                    {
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
        /// Hard-deletes each listed measurement by ODMId or LocalODMId while it is still flagged
        /// deleted, on one shared connection. An ODMId of 0 matches every flagged row with ODMId 0,
        /// and the IsDeleted guard keeps that match to deleted rows. Exceptions are logged and
        /// rethrown.
        /// </summary>
        private static async Task RemoveSoftDeletedODMeasurementsFromLocalDB(List<OperationalDataResponse.OperationalDataMeasurement> softDeletedMeasurements)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    foreach (var measurement in softDeletedMeasurements)
                    {
                        string deleteQuery = @"DELETE FROM OperationalDataMeasurement 
                                     WHERE (ODMId = @ODMId OR LocalODMId = @LocalODMId) 
                                     AND IsDeleted = 1";

                        using (SQLiteCommand command = new SQLiteCommand(deleteQuery, connection))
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

        /// <summary>
        /// Returns the stored IsDeleted value for the OperationalData row with this SyncId. A
        /// missing row, a NULL value or an error gives 0, so the row counts as live.
        /// </summary>
        private static int GetIsDeletedStatusFromDatabase(string syncId)
        {
            try
            {
                string query = "SELECT IsDeleted FROM OperationalData WHERE SyncId = @SyncId";

                var parameters = new List<SQLiteParameter>
        {
            new SQLiteParameter("@SyncId", syncId)
        };

                DataTable result = DataAccess.GetDataTableParameterized(query, parameters);

                if (result.Rows.Count > 0)
                {
                    var value = result.Rows[0]["IsDeleted"];
                    if (value != DBNull.Value && value != null)
                    {
                        return Convert.ToInt32(value);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error getting IsDeleted status: " + ex.Message);
            }
            return 0;
        }

        /// <summary>
        /// Loads flagged NOT SYNCED parents and flagged NOT SYNCED measurements, and maps them
        /// together. No await is used, and errors leave an empty list.
        /// </summary>
        private static async Task<List<OperationalDataResponse.OperationalData>> GetSoftDeletedItemsFromDatabase()
        {
            var softDeletedItems = new List<OperationalDataResponse.OperationalData>();

            try
            {
                string query = "SELECT * FROM OperationalData WHERE IsDeleted = 1 AND SyncStatus = 'NOT SYNCED'";
                DataTable dataTable = DataAccess.GetDataTable(query);
                DataTable ODMdataTable = DataAccess.GetDataTable(@"SELECT * FROM OperationalDataMeasurement where IsDeleted = 1 AND  SyncStatus = 'NOT SYNCED'");

                var Data = OperationalDataResponse.MapDataTableToRoot(dataTable, ODMdataTable);
                softDeletedItems = Data.OperDataList.ToList();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error getting soft-deleted items: " + ex.Message);
            }

            return softDeletedItems;
        }
        /// <summary>
        /// Sends one delete per parent with a positive OperationalDataId. Parents never stored on
        /// the server are skipped. Exceptions are logged and rethrown.
        /// </summary>
        private static async Task DeleteSoftDeletedRecordsFromServer(List<OperationalDataResponse.OperationalData> softDeletedItems)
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
                        await DeleteRecordFromServer(inspectionIds);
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
        /// Refuses the whole batch if any id is still referenced as OperationalDataId by a UTG
        /// inspection in the list IsODInComboBoxes checks. In that case it shows an error and
        /// returns false without sending anything. Otherwise it posts the ids and returns true with
        /// a success message on a success status, or false. Only exceptions are rethrown.
        /// </summary>
        private static async Task<bool> DeleteRecordFromServer(List<int> inspectionIds)
        {
            try
            {
                // Where is lazy, and Any stops at the first referenced id, so the check may end
                // before every id is tested.
                var wellsToDelete = inspectionIds.Where(id => IsODInComboBoxes(id));

                if (wellsToDelete.Any())
                {
                    string errorMessage = "Cannot delete OD as it is associated with UTG Inspection.";

                    MyMessage.Show("Error", errorMessage, "Error", 1);
                    return false;
                }

                using (HttpClient httpClient = new HttpClient())
                {
                    string apiUrl = Properties.Settings.Default.IP + "/api/OperData/deleteOperData";

                    // For id 8 the body is {"Ids":[{"Id":8}]}.
                    var idsObject = new
                    {
                        Ids = inspectionIds.Select(id => new { Id = id }).ToList()
                    };

                    string jsonData = JsonConvert.SerializeObject(idsObject);

                    StringContent content = new StringContent(jsonData, System.Text.Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await httpClient.PostAsync(apiUrl, content);

                    if (response.IsSuccessStatusCode)
                    {
                        MyMessage.Show("Success", "Operational Data Item Deleted Successfully!", "Done", 1);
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
        /// Creates a new UTGInspectionItems and tests whether its UTG_Item_InspectionsList holds an
        /// item whose OperationalDataId equals the given value. The parameter is named wellId, but
        /// the value passed in is an OperationalDataId. The answer depends on what that list holds
        /// for a freshly built instance.
        /// </summary>
        private static bool IsODInComboBoxes(int wellId)
        {
            UTGInspectionItems _inspectionItems = new UTGInspectionItems();
            return _inspectionItems.UTG_Item_InspectionsList.Any(item => item.OperationalDataId == wellId);
        }
        /// <summary>
        /// Hard-deletes each listed parent by SyncId while it is still flagged deleted, on one
        /// shared connection. Measurements are removed by their own method. Exceptions are logged
        /// and rethrown.
        /// </summary>
        private static async Task RemoveSoftDeletedRecordsFromLocalDB(List<OperationalDataResponse.OperationalData> softDeletedItems)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();

                    foreach (var item in softDeletedItems)
                    {
                        string deleteQuery = "DELETE FROM OperationalData WHERE SyncId = @SyncId AND IsDeleted = 1";

                        using (SQLiteCommand command = new SQLiteCommand(deleteQuery, connection))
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
        #endregion

        #endregion


        #endregion
    }
}
