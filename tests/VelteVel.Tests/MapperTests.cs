/*
 * Checks that each response type's MapDataTableToRoot turns tables read with the screens' SELECTs
 * into one model per row. Each model must keep its own fields and its own child rows
 * (measurements, pictures). Every test clears its tables, writes two records whose values all
 * carry the record's id, maps them, and asserts record by record. A mapper that mixed up rows or
 * attached children to the wrong parent therefore fails. A module initializer first supplies a
 * minimal PresentationCore so the picture model can load under Mono.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using VelteVel.APIResponses;
using VelteVel.Classes;
using Xunit;

namespace VelteVel.Tests
{
    // Each grid's mapper on rows stored by the program's own INSERTs (the fetch's in
    // Classes/ItemInspectionService.cs and UserControls/FetchData.xaml.cs, or the UTG form's), read
    // back with the screen's own SELECTs (UserControls/*.xaml.cs, FetchDataFromSQLiteForGrid).
    public class MapperTests
    {
        // Stand-in for PresentationCore, which Mono lacks and the picture model's BitmapImage field
        // needs: a BitmapImage with only the mappers' constructor, doing nothing (the pictures here
        // have no PicturePath, so none is made). It is installed and the model loaded as this
        // assembly loads, since Mono keeps a failed load for good (printing a stack trace through
        // VelteVel is enough to cause one). On Windows the real assembly loads instead.
        [ModuleInitializer]
        internal static void InstallPresentationCore()
        {
            // A run-only dynamic assembly, kept in memory and never saved.
            var assembly = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("PresentationCore"), AssemblyBuilderAccess.Run);
            // The type gets the same full name as the real BitmapImage, so the picture model's
            // reference to it binds to this type.
            var type = assembly.DefineDynamicModule("PresentationCore").DefineType("System.Windows.Media.Imaging.BitmapImage", TypeAttributes.Public);
            // A public constructor taking a Uri whose body only loads this, calls object's
            // constructor and returns, so the Uri is ignored.
            var il = type.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { typeof(Uri) }).GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, typeof(object).GetConstructor(Type.EmptyTypes));
            il.Emit(OpCodes.Ret);
            // Finishes the type; until this is called the assembly has no loadable type to offer.
            type.CreateType();
            // AssemblyResolve is raised only when normal loading fails. The match is on the simple
            // name, so a request for any version or key gets the dynamic assembly, and every other
            // failed load still fails.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) => e.Name.StartsWith("PresentationCore,") ? assembly : null;
            // Must run after the handler is attached, so the model's load finds the dynamic
            // BitmapImage.
            LoadPictureModel();
        }

        // Apart and not inlined: compiling a method that creates the model loads the model first.
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void LoadPictureModel() => GC.KeepAlive(new UTG_InspectionItems_Pictures());

        /// <summary>
        /// Insert splits these lists on commas and trims each name, so the line breaks and missing
        /// spaces in them change nothing.
        /// </summary>
        const string OperationalDataColumns = @"OperationalDataId, Material, JointEfficiency, Temperature, TotalOperLife, TAdmissive, OperateTime, PMTA, CreatedBy, ModifiedBy, CreatedOn, ModifiedOn, SyncId, SyncStatus";
        const string OperationalDataMeasurementColumns = @"ODMId, ExtDiameter, TNominal, TMinimum, OperationalDataId,LocalOperationalDataId, CreatedBy, ModifiedBy, CreatedOn, ModifiedOn, SyncId,SyncStatus";
        /// <summary>
        /// Each name must match a column of the table exactly, or SQLite rejects the INSERT. Tests
        /// fill only some columns, and the rest are bound to NULL.
        /// </summary>
        const string PipeItemInspectionColumns = @"PipeItemInspectionId, SerialNumber, LenghtInFeet, IDCoatingConditior, ODCond_STNS,
RemWallthick, FinalClass, ShoulWidth_CBORETHICK, Dept, Diameter, BoxToolJointTongSpace,
BoxToolJointBevelDia, BoxToolJointConnLeng, BoxOD, Comments, BoxToolJointHBCond, HeatCheck,
BoxCond, BoxToolJointMPIUTSlipAndUpset, ID, PinToolJointTongSpace, PinToolJointBevelDia,
PinToolJointConnLength, PinNoseDia, PinCylDia, Lead, Necklength, PinToolJointHBCond,
PinCond, PinToolJointMPIUTSlipAndUpset, JobNo, InspectorId, ItemtypeId, StandardId,
PipeDetailId, SubcategoryId, WellId, ServiceCategoriesId, LenghtInFeetText, RemWallthickText,
ShoulWidth_CBORETHICKText, DeptText, DiameterText, BoxToolJointTongSpaceText,
BoxToolJointBevelDiaText, BoxToolJointConnLengText, BoxODText, IDText, PinToolJointTongSpaceText,
PinToolJointBevelDiaText, PinToolJointConnLengthText, PinNoseDiaText, PinCylDiaText, LeadText,
NecklengthText, SyncId, CreatedOn, ModifiedOn, CreatedBy, ModifiedBy, SyncStatus";
        const string UTGInspectionColumns = @"UTGInspectionId, SerialNumber, JobNo, InspectorId, ItemtypeId, StandardId,LocationId,CertId, SubcategoryId, ManufacturerId,
TypeAndTag, Transducer, CalibrationDate, CalibrationBlock, CalibrationValidity, RevisionDate, Inspect_Date, Next_Insp_Date, Inspect_Start_Date, Inspect_End_Date,
RevisionReason, RevisionReviewNo, Comments, OperationalDataId, Revision, ExecutedService, InspectLineSys,
Wo, Scope, TestExamExecuted, Results, CreatedBy, ModifiedBy,CreatedOn, ModifiedOn, SyncId,SyncStatus";
        /// <summary>
        /// This list has no SyncId, so these measurements rely on UTGInspectionId alone to find
        /// their parent.
        /// </summary>
        const string UTGMeasurementColumns = @"UTGInspectionId, UTGMeasurementId, PointNPosition, Drawing, CorrosionLoop, Piping, TNominal,
LastThickness, CurrentThickness, MinThickness, Difference, CorrosionRate, RemainingLife,
CreatedBy, ModifiedBy, CreatedOn, ModifiedOn, SyncStatus";
        const string PictureColumns = @"PictureId, UTGInspectionId, SyncId, PicturePath, Picture, Comments, IsSketch,
ImageBase64, CreatedOn, ModifiedOn, ThumbnailPath, CreatedById, ModifiedById";
        // Forms/UTGItemInspectionEdit.xaml.cs, SaveLocally, adding offline.
        const string LocalUTGInspectionColumns = @"SerialNumber, JobNo, InspectorId, ItemtypeId, StandardId, LocationId, SubcategoryId, CreatedOn, ModifiedOn, CreatedBy, ModifiedBy, SyncId,
ManufacturerId, Revision, ExecutedService, InspectLineSys, Wo, Scope, TestExamExecuted, Results, RevisionDate,
RevisionReason, RevisionReviewNo, Comments, OperationalDataId, OperationalDataSyncId, TypeAndTag, Transducer, CalibrationDate, Inspect_Date, Next_Insp_Date, Inspect_Start_Date, Inspect_End_Date,
CalibrationBlock, CalibrationValidity, SyncStatus";
        /// <summary>
        /// LocalUTGInspectionId carries the parent's SyncId, the only link an inspection saved
        /// offline has to its readings.
        /// </summary>
        const string LocalUTGMeasurementColumns = @"UTGInspectionId,LocalUTGInspectionId, PointNPosition, Drawing, CorrosionLoop, Piping, TNominal, LastThickness, CurrentThickness,
MinThickness, Difference, CorrosionRate, RemainingLife, CreatedOn, ModifiedOn, CreatedBy, ModifiedBy";

        /// <summary>
        /// Only rows of this subcategory reach the UTG mapper, and the pipe visual test selects 73
        /// instead. Rows inserted here never set IsDeleted, so they pass whether the column holds
        /// NULL or 0.
        /// </summary>
        const string UTGSelect = "SELECT * FROM UTGInspections where SubCategoryId=71 AND (IsDeleted = 0 OR IsDeleted IS NULL)";
        const string UTGMeasurementSelect = "SELECT * FROM UTGMeasurement where IsDeleted = 0 OR IsDeleted IS NULL";
        const string PictureSelect = "SELECT * FROM UTG_InspectionItem_Pictures where IsDeleted = 0 OR IsDeleted IS NULL";

        // INSERT INTO table (columns) VALUES (@each column), as the program's INSERTs are written,
        // binding each column to values' property of that name, else NULL.
        static void Insert(string table, string columns, object values)
        {
            // Reads the anonymous object's properties into a name-to-value map.
            var given = values.GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(values));
            var names = columns.Split(',').Select(c => c.Trim()).ToList();
            // Every given property must name a listed column. A typo such as new { SerailNumber =
            // "x" } fails here instead of being silently dropped.
            Assert.Empty(given.Keys.Except(names));
            // For columns "A, B" of table T this builds INSERT INTO T (A, B) VALUES (@A, @B). The
            // column text is passed as written, so its line breaks sit harmlessly inside the
            // parentheses.
            DataAccess.ExecuteSQLParameterized($"INSERT INTO {table} ({columns}) VALUES ({string.Join(", ", names.Select(n => "@" + n))})",
                names.Select(n => new SQLiteParameter("@" + n, given.TryGetValue(n, out object value) ? value : DBNull.Value)).ToList());
        }

        [Fact]
        public void OperationalDataRecordsKeepTheirOwnMeasurements()
        {
            // Two statements in one text; ExecuteNonQuery runs both.
            DataAccess.ExecuteSQL("DELETE FROM OperationalData; DELETE FROM OperationalDataMeasurement");
            foreach (int id in new[] { 31, 32 })
            {
                // CreatedOn differs per record, with day id - 30: 31 gives 1 March and 32 gives 2
                // March. A swapped date is therefore caught.
                Insert("OperationalData", OperationalDataColumns, new { OperationalDataId = id, Material = "Steel" + id, PMTA = "P" + id, CreatedBy = "", ModifiedBy = "", CreatedOn = new DateTime(2024, 3, id - 30), ModifiedOn = new DateTime(2024, 4, 1), SyncId = "S" + id, SyncStatus = "SYNCED" });
                // LocalOperationalDataId is not among the inserted columns, so the database
                // assigns it. It is read back so the measurement can carry the same value as its
                // parent.
                object localId = DataAccess.GetDataTableParameterized("SELECT LocalOperationalDataId FROM OperationalData WHERE OperationalDataId = @OperationalDataId", new List<SQLiteParameter> { new SQLiteParameter("@OperationalDataId", id) }).Rows[0][0];
                // ODMId is id * 10, giving 310 and 320, and ExtDiameter is "D31" or "D32", so each
                // measurement is traceable to one parent.
                Insert("OperationalDataMeasurement", OperationalDataMeasurementColumns, new { ODMId = id * 10, ExtDiameter = "D" + id, TNominal = "", TMinimum = "", OperationalDataId = id, LocalOperationalDataId = localId, CreatedBy = "", ModifiedBy = "", CreatedOn = new DateTime(2024, 3, 1), ModifiedOn = new DateTime(2024, 3, 1), SyncId = "", SyncStatus = "SYNCED" });
            }

            // The parent and measurement tables are passed separately, and the mapper itself has
            // to pair them.
            var list = OperationalDataResponse.MapDataTableToRoot(
                DataAccess.GetDataTable("SELECT * FROM OperationalData WHERE IsDeleted = 0 OR IsDeleted IS NULL"),
                DataAccess.GetDataTable("SELECT * FROM OperationalDataMeasurement WHERE IsDeleted = 0 OR IsDeleted IS NULL")).OperDataList;

            Assert.Equal(new[] { 31, 32 }, list.Select(o => o.OperationalDataId));
            foreach (var o in list)
            {
                int id = o.OperationalDataId;
                // The value was generated by the database, so only a positive number can be
                // asserted, not an exact one.
                Assert.True(o.LocalOperationalDataId > 0);
                Assert.Equal(("Steel" + id, "P" + id, "S" + id, new DateTime(2024, 3, id - 30)), (o.Material, o.PMTA, o.SyncId, o.CreatedOn));
                // Exactly one measurement per record, for example (310, "D31", 31) for record 31.
                // A measurement attached to both records would fail this.
                Assert.Equal(new[] { (id * 10, "D" + id, id) }, o.OperationalDataMeasurement.Select(m => (m.ODMId, m.ExtDiameter, m.OperationalDataId)));
            }
        }

        [Fact]
        public void PipeItemInspectionsKeepTheirOwnFields()
        {
            DataAccess.ExecuteSQL("DELETE FROM Pipe_Item_Inspections");
            foreach (int id in new[] { 41, 42 })
                Insert("Pipe_Item_Inspections", PipeItemInspectionColumns, new { PipeItemInspectionId = id, SerialNumber = "SN" + id, BoxOD = "B" + id, BoxODText = "BT" + id, JobNo = 1000 + id, InspectorId = 2, ItemtypeId = 3, StandardId = 4, PipeDetailId = id + 100, SubcategoryId = 6, WellId = id + 200, ServiceCategoriesId = 8, SyncId = "P" + id, CreatedOn = new DateTime(2024, 5, 1), ModifiedOn = new DateTime(2024, 5, 1), SyncStatus = "SYNCED" });

            var list = PipeItemInspectionResponse.MapDataTableToRoot(
                DataAccess.GetDataTable("SELECT * FROM Pipe_Item_Inspections WHERE IsDeleted = 0 OR IsDeleted IS NULL")).Pipe_Item_InspectionscsList;

            Assert.Equal(new[] { 41, 42 }, list.Select(p => p.PipeItemInspectionId));
            foreach (var p in list)
            {
                int id = p.PipeItemInspectionId;
                // JobNo, stored as the integer 1041, must come out as the string JobNumber "1041".
                Assert.Equal(("SN" + id, "B" + id, "BT" + id, "P" + id, "" + (1000 + id)), (p.SerialNumber, p.BoxOD, p.BoxODText, p.SyncId, p.JobNumber));
                // The two ids come back as long, for example 141L and 241L. IsDeleted and
                // ClientName are never inserted, and the mapper gives 0 and the empty string for
                // them.
                Assert.Equal((id + 100L, id + 200L, 0, ""), (p.PipeDetailId, p.WellId, p.IsDeleted, p.ClientName));
            }
        }

        [Fact]
        public void UTGInspectionsKeepTheirOwnMeasurementsAndPictures()
        {
            DataAccess.ExecuteSQL("DELETE FROM UTGInspections; DELETE FROM UTGMeasurement; DELETE FROM UTG_InspectionItem_Pictures");
            foreach (int id in new[] { 51, 52 })
            {
                // Inspect_Date is 1 June for 51 and 2 June for 52, and StandardId is left NULL.
                Insert("UTGInspections", UTGInspectionColumns, new { UTGInspectionId = id, SerialNumber = "U" + id, JobNo = 7, InspectorId = 2, ItemtypeId = 3, CertId = 0, SubcategoryId = 71, OperationalDataId = 0, Inspect_Date = new DateTime(2024, 6, id - 50), Results = "R" + id, SyncId = "" + id, SyncStatus = "SYNCED" });
                // One measurement per inspection, for example 510 with "PT51" and thickness
                // "9.51".
                Insert("UTGMeasurement", UTGMeasurementColumns, new { UTGInspectionId = id, UTGMeasurementId = id * 10, PointNPosition = "PT" + id, CurrentThickness = "9." + id, SyncStatus = "SYNCED" });
                // PictureId is id * 100, for example 5100, linked through UTGInspectionId to its
                // inspection.
                Insert("UTG_InspectionItem_Pictures", PictureColumns, new { PictureId = id * 100, UTGInspectionId = id, SyncId = "" + id, Picture = "pic" + id, IsSketch = 0 });
            }

            var list = UTG_Item_InspectionsResponse.MapDataTableToRoot(
                DataAccess.GetDataTable(UTGSelect), DataAccess.GetDataTable(UTGMeasurementSelect), DataAccess.GetDataTable(PictureSelect)).UTG_Item_InspectionsList;

            Assert.Equal(new[] { 51, 52 }, list.Select(u => u.UTGInspectionId));
            foreach (var u in list)
            {
                int id = u.UTGInspectionId;
                // The stored Inspect_Date must surface as Insp_Date, and the NULL StandardId as a
                // null int?.
                Assert.Equal(("U" + id, "R" + id, (DateTime?)new DateTime(2024, 6, id - 50), (int?)null), (u.SerialNumber, u.Results, u.Insp_Date, u.StandardId));
                Assert.Equal(new[] { (id * 10, "PT" + id, "9." + id) }, u.UTGMeasurements.Select(m => (m.UTGMeasurementId, m.PointNPosition, m.CurrentThickness)));
                Assert.Equal(new[] { (id * 100, "pic" + id) }, u.UTGItemPictures.Select(p => (p.PictureId, p.Picture)));
            }
        }

        [Fact]
        public void PipeVisualInspectionsKeepTheirOwnPictures()
        {
            // Measurements are not cleared because this mapper is given no measurement table.
            DataAccess.ExecuteSQL("DELETE FROM UTGInspections; DELETE FROM UTG_InspectionItem_Pictures");
            foreach (int id in new[] { 61, 62 })
            {
                // StandardId is set here (62 and 63), so unlike the UTG test it is asserted as a
                // value.
                Insert("UTGInspections", UTGInspectionColumns, new { UTGInspectionId = id, SerialNumber = "V" + id, JobNo = 7, InspectorId = 2, ItemtypeId = 3, StandardId = id + 1, CertId = 0, SubcategoryId = 73, OperationalDataId = 0, Wo = "W" + id, SyncId = "" + id, SyncStatus = "SYNCED" });
                Insert("UTG_InspectionItem_Pictures", PictureColumns, new { PictureId = id * 100, UTGInspectionId = id, SyncId = "" + id, Picture = "pic" + id, IsSketch = 0 });
            }

            var list = PipeVisual_Inspection_Response.MapDataTableToRoot(
                DataAccess.GetDataTable("SELECT * FROM UTGInspections where SubCategoryId=73 AND (IsDeleted = 0 OR IsDeleted IS NULL)"), null,
                DataAccess.GetDataTable(PictureSelect)).UTG_Item_InspectionsList;

            Assert.Equal(new[] { 61, 62 }, list.Select(v => v.UTGInspectionId));
            foreach (var v in list)
            {
                int id = v.UTGInspectionId;
                Assert.Equal(("V" + id, "W" + id, (int?)(id + 1)), (v.SerialNumber, v.Wo, v.StandardId));
                Assert.Equal(new[] { (id * 100, "pic" + id) }, v.UTGItemPictures.Select(p => (p.PictureId, p.Picture)));
            }
        }

        // Inspections saved offline (no server id) find their readings by
        // LocalUTGInspectionId = SyncId, not by UTGInspectionId = 0, which all of them share.
        [Fact]
        public void LocalUTGInspectionsGetOnlyTheirOwnReadings()
        {
            DataAccess.ExecuteSQL("DELETE FROM UTGInspections; DELETE FROM UTGMeasurement; DELETE FROM UTG_InspectionItem_Pictures");
            foreach (string syncId in new[] { "1", "2" })
            {
                // Both rows get UTGInspectionId 0 and differ only in SyncId "1" and "2".
                Insert("UTGInspections", LocalUTGInspectionColumns, new { SerialNumber = "L" + syncId, JobNo = 7, InspectorId = 2, ItemtypeId = 3, SubcategoryId = 71, OperationalDataId = 0, SyncId = syncId, SyncStatus = "NOT SYNCED" });
                foreach (string point in new[] { "a", "b" })
                    Insert("UTGMeasurement", LocalUTGMeasurementColumns, new { UTGInspectionId = 0, LocalUTGInspectionId = syncId, PointNPosition = "L" + syncId + point });
            }

            var list = UTG_Item_InspectionsResponse.MapDataTableToRoot(
                DataAccess.GetDataTable(UTGSelect), DataAccess.GetDataTable(UTGMeasurementSelect), DataAccess.GetDataTable(PictureSelect)).UTG_Item_InspectionsList;

            // Serial numbers "L1" and "L2" identify the two records, since their ids are equal.
            Assert.Equal(new[] { "L1", "L2" }, list.Select(u => u.SerialNumber));
            foreach (var u in list)
            {
                Assert.Equal(0, u.UTGInspectionId);
                // For "L1" only "L1a" and "L1b" may appear. A join on UTGInspectionId 0 would give
                // each record all four readings.
                Assert.Equal(new[] { u.SerialNumber + "a", u.SerialNumber + "b" }, u.UTGMeasurements.Select(m => m.PointNPosition));
            }
        }
    }
}

namespace System.Runtime.CompilerServices
{
    // .NET Framework 4.8 lacks it; the compiler needs only the name.
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute { }
}
