/*
 * Turns rows read from local data tables into an observable inspection list that can be bound to
 * the UI and serialized to JSON. The one static mapper walks the inspection table in row order and
 * builds one inspection object per row. For each one it picks the matching measurement rows and
 * picture rows from the optional tables and attaches them to that inspection. The nested classes
 * raise PropertyChanged only when a setter gets a different value, so bound views refresh just for
 * real edits. Root wraps the list with paging and status fields, which the mapper fills with fixed
 * defaults.
 */
using System;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Media.Imaging;

namespace VelteVel.APIResponses
{
    /// <summary>
    /// Static container for the mapper and the nested DTO types, so outside code refers to them as
    /// UTG_Item_InspectionsResponse.Root, UTG_Item_InspectionsResponse.UTGMeasurement and so on.
    /// </summary>
    public static class UTG_Item_InspectionsResponse
    {
        /// <summary>
        /// Builds a Root whose list holds one inspection per row of inspectionTable, in the same
        /// order. With three rows, TotalRecords is 3 and the list holds three items. Each column
        /// named in the initializers must exist in its table, or the row indexer throws. Integer
        /// columns become 0 when they hold DBNull, except StandardId and ManufacturerId, which
        /// become null. Convert.ToInt32 rounds a fractional value half to even, so 2.5 becomes 2,
        /// and it throws on text that is not a number. Root.UTGItemPictures starts empty and is
        /// never filled here; pictures go on each inspection instead.
        /// </summary>
        public static Root MapDataTableToRoot(DataTable inspectionTable, DataTable measurementTable = null, DataTable picturesTable = null)
        {
            // Step 1: Create the root object
            Root root = new Root
            {
                UTG_Item_InspectionsList = new ObservableCollection<UTG_Item_Inspections>(),
                UTGItemPictures = new ObservableCollection<UTG_InspectionItems_Pictures>(),
                IsAdminUser = false,
                TotalRecords = inspectionTable.Rows.Count,
                Id = 0,
                Success = true,
                Errors = new List<object>()
            };

            // Step 2: Process the Inspection table
            foreach (DataRow row in inspectionTable.Rows)
            {
                // Map fields from the inspections table to UTG_Item_Inspections class
                UTG_Item_Inspections inspection = new UTG_Item_Inspections
                {
                    LocalUTGInspectionId = row["LocalUTGInspectionId"] != DBNull.Value ? Convert.ToInt32(row["LocalUTGInspectionId"]) : 0,
                    UTGInspectionId = row["UTGInspectionId"] != DBNull.Value ? Convert.ToInt32(row["UTGInspectionId"]) : 0,
                    SerialNumber = row["SerialNumber"] != DBNull.Value ? row["SerialNumber"].ToString() : null,
                    JobNo = row["JobNo"] != DBNull.Value ? Convert.ToInt32(row["JobNo"]) : 0,
                    InspectorId = row["InspectorId"] != DBNull.Value ? Convert.ToInt32(row["InspectorId"]) : 0,
                    ItemtypeId = row["ItemtypeId"] != DBNull.Value ? Convert.ToInt32(row["ItemtypeId"]) : 0,
                    StandardId = row["StandardId"] != DBNull.Value ? Convert.ToInt32(row["StandardId"]) : (int?)null,
                    SubcategoryId = row["SubcategoryId"] != DBNull.Value ? Convert.ToInt32(row["SubcategoryId"]) : 0,
                    CertId = row["CertId"] != DBNull.Value ? Convert.ToInt32(row["CertId"]) : 0,
                    LocationId = row["LocationId"] != DBNull.Value ? Convert.ToInt32(row["LocationId"]) : 0,
                    ManufacturerId = row["ManufacturerId"] != DBNull.Value ? Convert.ToInt32(row["ManufacturerId"]) : (int?)null,
                    TypeAndTag = row["TypeAndTag"] != DBNull.Value ? row["TypeAndTag"].ToString() : null,
                    Transducer = row["Transducer"] != DBNull.Value ? row["Transducer"].ToString() : null,
                    CalibrationDate = row["CalibrationDate"] == DBNull.Value || string.IsNullOrWhiteSpace(row["CalibrationDate"].ToString())
                        ? (DateTime?)null
                        : Convert.ToDateTime(row["CalibrationDate"]),
                    Insp_Date = row["Inspect_Date"] == DBNull.Value || string.IsNullOrWhiteSpace(row["Inspect_Date"].ToString())
                        ? (DateTime?)null
                        : Convert.ToDateTime(row["Inspect_Date"]),
                    Next_Insp_Date = row["Next_Insp_Date"] == DBNull.Value || string.IsNullOrWhiteSpace(row["Next_Insp_Date"].ToString())
                        ? (DateTime?)null
                        : Convert.ToDateTime(row["Next_Insp_Date"]),
                    Insp_Start_Date = row["Inspect_Start_Date"] == DBNull.Value || string.IsNullOrWhiteSpace(row["Inspect_Start_Date"].ToString())
                        ? (DateTime?)null
                        : Convert.ToDateTime(row["Inspect_Start_Date"]),
                    Insp_End_Date = row["Inspect_End_Date"] == DBNull.Value || string.IsNullOrWhiteSpace(row["Inspect_End_Date"].ToString())
                        ? (DateTime?)null
                        : Convert.ToDateTime(row["Inspect_End_Date"]),
                    RevisionDate = row["RevisionDate"] == DBNull.Value || string.IsNullOrWhiteSpace(row["RevisionDate"].ToString())
                        ? (DateTime?)null
                        : Convert.ToDateTime(row["RevisionDate"]),
                   
                    CalibrationBlock = row["CalibrationBlock"] != DBNull.Value ? row["CalibrationBlock"].ToString() : null,
                    CalibrationValidity = row["CalibrationValidity"] != DBNull.Value ? row["CalibrationValidity"].ToString() : null,
                    RevisionReason = row["RevisionReason"] != DBNull.Value ? row["RevisionReason"].ToString() : null,
                    RevisionReviewNo = row["RevisionReviewNo"] != DBNull.Value ? row["RevisionReviewNo"].ToString() : null,
                    Comments = row["Comments"] != DBNull.Value ? row["Comments"].ToString() : null,
                    OperationalDataId = row["OperationalDataId"] != DBNull.Value ? Convert.ToInt32(row["OperationalDataId"]) : 0,
                    Revision = row["Revision"] != DBNull.Value ? row["Revision"].ToString() : null,
                    ExecutedService = row["ExecutedService"] != DBNull.Value ? row["ExecutedService"].ToString() : null,
                    InspectLineSys = row["InspectLineSys"] != DBNull.Value ? row["InspectLineSys"].ToString() : null,
                    Wo = row["Wo"] != DBNull.Value ? row["Wo"].ToString() : null,
                    Scope = row["Scope"] != DBNull.Value ? row["Scope"].ToString() : null,
                    TestExamExecuted = row["TestExamExecuted"] != DBNull.Value ? row["TestExamExecuted"].ToString() : null,
                    Results = row["Results"] != DBNull.Value ? row["Results"].ToString() : null,
                    CreatedBy = row["CreatedBy"] != DBNull.Value ? row["CreatedBy"].ToString() : null,
                    ModifiedBy = row["ModifiedBy"] != DBNull.Value ? row["ModifiedBy"].ToString() : null,
                    SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : null,
                    UTGMeasurements = new ObservableCollection<UTGMeasurement>(),
                    UTGItemPictures = new ObservableCollection<UTG_InspectionItems_Pictures>()
                };

                // Step 3: Map Measurement table entries for this inspection
                if (measurementTable != null)
                {
                    // An inspection with id 42 uses the filter "UTGInspectionId = 42"; one not yet
                    // on the server (id 0) takes the measurements linked by LocalUTGInspectionId =
                    // its SyncId, unquoted as in the picture match below. A column missing from the
                    // measurement table makes Select throw.
                    var measurements = measurementTable.Select(inspection.UTGInspectionId > 0 ? $"UTGInspectionId = {inspection.UTGInspectionId}" : "LocalUTGInspectionId = " + inspection.SyncId);
                    // With no matching rows the loop does nothing and the inspection keeps an
                    // empty, non-null measurement collection.
                    foreach (DataRow measurementRow in measurements)
                    {
                        // Text columns here fall back to string.Empty instead of null, unlike the
                        // inspection fields. UTGInspectionId and LocalUTGInspectionId on the
                        // measurement are not assigned, so they stay 0 whichever filter matched
                        // the row.
                        UTGMeasurement measurement = new UTGMeasurement
                        {
                            LocalUTGMeasurementId = measurementRow["LocalUTGMeasurementId"] != DBNull.Value ? Convert.ToInt32(measurementRow["LocalUTGMeasurementId"]) : 0,
                            UTGMeasurementId = measurementRow["UTGMeasurementId"] != DBNull.Value ? Convert.ToInt32(measurementRow["UTGMeasurementId"]) : 0,
                            IsDeleted = measurementRow["IsDeleted"] != DBNull.Value ? Convert.ToInt32(measurementRow["IsDeleted"]) : 0,
                            PointNPosition = measurementRow["PointNPosition"] != DBNull.Value ? measurementRow["PointNPosition"].ToString() : string.Empty,
                            Drawing = measurementRow["Drawing"] != DBNull.Value ? measurementRow["Drawing"].ToString() : string.Empty,
                            CorrosionLoop = measurementRow["CorrosionLoop"] != DBNull.Value ? measurementRow["CorrosionLoop"].ToString() : string.Empty,
                            Piping = measurementRow["Piping"] != DBNull.Value ? measurementRow["Piping"].ToString() : string.Empty,
                            TNominal = measurementRow["TNominal"] != DBNull.Value ? measurementRow["TNominal"].ToString() : string.Empty,
                            LastThickness = measurementRow["LastThickness"] != DBNull.Value ? measurementRow["LastThickness"].ToString() : string.Empty,
                            CurrentThickness = measurementRow["CurrentThickness"] != DBNull.Value ? measurementRow["CurrentThickness"].ToString() : string.Empty,
                            MinThickness = measurementRow["MinThickness"] != DBNull.Value ? measurementRow["MinThickness"].ToString() : string.Empty,
                            Difference = measurementRow["Difference"] != DBNull.Value ? measurementRow["Difference"].ToString() : string.Empty,
                            CorrosionRate = measurementRow["CorrosionRate"] != DBNull.Value ? measurementRow["CorrosionRate"].ToString() : string.Empty,
                            RemainingLife = measurementRow["RemainingLife"] != DBNull.Value ? measurementRow["RemainingLife"].ToString() : string.Empty,
                            CreatedBy = measurementRow["CreatedBy"] != DBNull.Value ? measurementRow["CreatedBy"].ToString() : string.Empty,
                            ModifiedBy = measurementRow["ModifiedBy"] != DBNull.Value ? measurementRow["ModifiedBy"].ToString() : string.Empty,
                            SyncId = measurementRow["SyncId"] != DBNull.Value ? measurementRow["SyncId"].ToString() : string.Empty
                        };
                        // Measurements are added in the order Select returns them, which is not
                        // sorted here by any column.
                        inspection.UTGMeasurements.Add(measurement);
                    }
                }

                // Step 4: Map Pictures table entries for this inspection
                if (picturesTable != null)
                {
                    // The two branches below are mutually exclusive on PictureId, so one picture
                    // row can match only one kind of inspection.
                    DataRow[] picturesFiltered;
                    // The same test as the measurement filter. An id above 0 means the inspection
                    // is known to the server, and 0 or a negative id means it exists only locally.
                    if (inspection.UTGInspectionId > 0)
                    {
                        // For a server inspection with id 42 the filter is "UTGInspectionId = 42
                        // AND PictureId > 0", so picture rows that still carry PictureId 0 are
                        // left out even if their inspection id matches.
                        picturesFiltered = picturesTable.Select($"UTGInspectionId = {inspection.UTGInspectionId} AND PictureId > 0");
                    }
                    else
                    {
                        // For a local inspection with SyncId 7 the filter is "UTGItemMasterId = 7
                        // AND PictureId = 0". Local pictures are therefore linked through
                        // UTGItemMasterId, not UTGInspectionId, and the SyncId is spliced in
                        // unquoted, so the comparison is made as a number expression.
                        picturesFiltered = picturesTable.Select("UTGItemMasterId = " + inspection.SyncId + " AND PictureId = 0");
                    }

                    // Each picture row becomes a new object per inspection. A row that matches two
                    // inspections would be mapped twice as separate objects.
                    foreach (DataRow pictureRow in picturesFiltered)
                    {
                        // BitmapImage is built from PicturePath as an absolute Uri, so a relative
                        // path makes the Uri constructor throw and the whole mapping fails.
                        // ItemImageBinary is cast straight to byte[], so that column must hold a
                        // byte array. Missing CreatedOn and ModifiedOn become DateTime.MinValue,
                        // not null.
                        UTG_InspectionItems_Pictures picture = new UTG_InspectionItems_Pictures
                        {
                            SyncId = pictureRow["SyncId"] != DBNull.Value ? pictureRow["SyncId"].ToString() : null,
                            PicturePath = pictureRow["PicturePath"] != DBNull.Value ? pictureRow["PicturePath"].ToString() : null,
                            BitmapImage = pictureRow["PicturePath"] != DBNull.Value ? new BitmapImage(new Uri(pictureRow["PicturePath"].ToString(), UriKind.Absolute)) : null,
                            Picture = pictureRow["Picture"] != DBNull.Value ? pictureRow["Picture"].ToString() : null,
                            UTGInspectionId = pictureRow["UTGInspectionId"] != DBNull.Value ? Convert.ToInt32(pictureRow["UTGInspectionId"]) : 0,
                            UTGItemMasterId = pictureRow["UTGItemMasterId"] != DBNull.Value ? Convert.ToInt32(pictureRow["UTGItemMasterId"]) : 0,
                            CreatedOn = pictureRow["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(pictureRow["CreatedOn"]) : DateTime.MinValue,
                            ModifiedOn = pictureRow["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(pictureRow["ModifiedOn"]) : DateTime.MinValue,
                            CreatedById = pictureRow["CreatedById"] != DBNull.Value ? pictureRow["CreatedById"].ToString() : null,
                            ModifiedById = pictureRow["ModifiedById"] != DBNull.Value ? pictureRow["ModifiedById"].ToString() : null,
                            ThumbnailPath = pictureRow["ThumbnailPath"] != DBNull.Value ? pictureRow["ThumbnailPath"].ToString() : null,
                            ItemImageBinary = pictureRow["ItemImageBinary"] != DBNull.Value ? (byte[])pictureRow["ItemImageBinary"] : null,
                            ImageBase64 = pictureRow["ImageBase64"] != DBNull.Value ? pictureRow["ImageBase64"].ToString() : null,
                            PictureId = pictureRow["PictureId"] != DBNull.Value ? Convert.ToInt32(pictureRow["PictureId"]) : 0,
                            IsDeleted = pictureRow["IsDeleted"] != DBNull.Value ? Convert.ToInt32(pictureRow["IsDeleted"]) : 0,
                            Comments = pictureRow["Comments"] != DBNull.Value ? pictureRow["Comments"].ToString() : null,
                            
                        };
                        // The picture goes onto this inspection's own collection, not onto
                        // Root.UTGItemPictures.
                        inspection.UTGItemPictures.Add(picture);
                    }
                }

                // Add to root list
                root.UTG_Item_InspectionsList.Add(inspection);
            }

            // Success is already true and Errors empty. Any exception thrown while mapping leaves
            // this method before a Root is returned, so no partial result is ever produced.
            return root;
        }


        /// <summary>
        /// Bindable inspection record. Each setter returns early when the new value equals the
        /// stored one, so PropertyChanged fires once per real change and never for repeated
        /// assignments of the same value.
        /// </summary>
        public class UTG_Item_Inspections : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// The null-conditional call makes raising a no-op when nothing is subscribed. Being
            /// virtual, a subclass can add its own logic for every property change.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }


            /// <summary>
            /// Private fields are not serialized by Json.NET's default settings, so the attribute
            /// that counts is the one on the property below.
            /// </summary>
            [JsonIgnore]
            private int locUTGInspectionId;
            /// <summary>
            /// Kept out of JSON, so it never reaches the serialized payload. The mapper reads it
            /// from the LocalUTGInspectionId column, with DBNull giving 0.
            /// </summary>
            [JsonIgnore]
            public int LocalUTGInspectionId
            {
                get => locUTGInspectionId;
                set
                {
                    if (locUTGInspectionId == value) return;
                    locUTGInspectionId = value;
                    OnPropertyChanged(nameof(LocalUTGInspectionId));
                }
            }

            private int utgInspectionId;

            /// <summary>
            /// The mapper uses this value to choose its link rules: above 0 it matches measurements
            /// and pictures by this id, otherwise by SyncId.
            /// </summary>
            public int UTGInspectionId
            {
                get => utgInspectionId;
                set
                {
                    if (utgInspectionId == value) return;
                    utgInspectionId = value;
                    OnPropertyChanged(nameof(UTGInspectionId));
                }
            }

            private int? certId;
            /// <summary>
            /// Declared nullable, but the mapper writes 0 for a DBNull CertId, so objects built
            /// from a table never hold null here.
            /// </summary>
            public int? CertId
            {
                get => certId;
                set
                {
                    if (certId == value) return;
                    certId = value;
                    OnPropertyChanged(nameof(CertId));
                }
            }

            private string serialNumber;

            /// <summary>
            /// String comparison with == is by value, so assigning an equal string from another
            /// source raises no event. Going from null to an empty string does raise one.
            /// </summary>
            public string SerialNumber
            {
                get => serialNumber;
                set
                {
                    if (serialNumber == value) return;
                    serialNumber = value;
                    OnPropertyChanged(nameof(SerialNumber));
                }
            }

            private int jobNo;

            public int JobNo
            {
                get => jobNo;
                set
                {
                    if (jobNo == value) return;
                    jobNo = value;
                    OnPropertyChanged(nameof(JobNo));
                }
            }

            private int inspectorId;

            public int InspectorId
            {
                get => inspectorId;
                set
                {
                    if (inspectorId == value) return;
                    inspectorId = value;
                    OnPropertyChanged(nameof(InspectorId));
                }
            }

            private int itemtypeId;

            public int ItemtypeId
            {
                get => itemtypeId;
                set
                {
                    if (itemtypeId == value) return;
                    itemtypeId = value;
                    OnPropertyChanged(nameof(ItemtypeId));
                }
            }

            private int? standardId;

            /// <summary>
            /// One of the two integer fields the mapper leaves null instead of 0 when the column is
            /// DBNull, so consumers can tell an unset standard from an id of 0.
            /// </summary>
            public int? StandardId
            {
                get => standardId;
                set
                {
                    if (standardId == value) return;
                    standardId = value;
                    OnPropertyChanged(nameof(StandardId));
                }
            }

            private int subcategoryId;

            public int SubcategoryId
            {
                get => subcategoryId;
                set
                {
                    if (subcategoryId == value) return;
                    subcategoryId = value;
                    OnPropertyChanged(nameof(SubcategoryId));
                }
            }

            private int? manufacturerId;
            /// <summary>
            /// Like StandardId, DBNull maps to null here. Lifted == on nullables treats null ==
            /// null as equal, so clearing an already null value raises nothing.
            /// </summary>
            public int? ManufacturerId
            {
                get => manufacturerId;
                set
                {
                    if (manufacturerId == value)
                        return;

                    manufacturerId = value;
                    OnPropertyChanged(nameof(ManufacturerId));
                }
            }

            private string typeAndTag;
            public string TypeAndTag
            {
                get => typeAndTag;
                set
                {
                    if (typeAndTag == value)
                        return;

                    typeAndTag = value;
                    OnPropertyChanged(nameof(TypeAndTag));
                }
            }

            private string transducer;
            public string Transducer
            {
                get => transducer;
                set
                {
                    if (transducer == value)
                        return;

                    transducer = value;
                    OnPropertyChanged(nameof(Transducer));
                }
            }

            private DateTime? calibrationDate;
            /// <summary>
            /// The mapper leaves this null both for DBNull and for a cell whose text is empty or
            /// only whitespace. Any other text goes through Convert.ToDateTime and throws if it
            /// cannot be parsed.
            /// </summary>
            public DateTime? CalibrationDate
            {
                get => calibrationDate;
                set
                {
                    if (calibrationDate == value)
                        return;

                    calibrationDate = value;
                    OnPropertyChanged(nameof(CalibrationDate));
                }
            }

            private DateTime? insp_Date;
            /// <summary>
            /// Serialized as "InspectDate". The mapper instead reads the Inspect_Date column, so
            /// the table column name, the JSON name and the property name all differ.
            /// </summary>
            [JsonProperty("InspectDate")]
            public DateTime? Insp_Date
            {
                get => insp_Date;
                set
                {
                    if (insp_Date == value)
                        return;

                    insp_Date = value;
                    OnPropertyChanged(nameof(Insp_Date));
                }
            }

            private DateTime? next_Insp_Date;
            /// <summary>
            /// Serialized as "NextInspectDate". The mapper reads it from the Next_Insp_Date column
            /// with the same null rule used for the other dates.
            /// </summary>
            [JsonProperty("NextInspectDate")]
            public DateTime? Next_Insp_Date
            {
                get => next_Insp_Date;
                set
                {
                    if (next_Insp_Date == value)
                        return;

                    next_Insp_Date = value;
                    OnPropertyChanged(nameof(Next_Insp_Date));
                }
            }

            private DateTime? insp_Start_Date;
            /// <summary>
            /// Serialized as "InspectStartDate". It is filled from the Inspect_Start_Date column.
            /// </summary>
            [JsonProperty("InspectStartDate")]
            public DateTime? Insp_Start_Date
            {
                get => insp_Start_Date;
                set
                {
                    if (insp_Start_Date == value)
                        return;

                    insp_Start_Date = value;
                    OnPropertyChanged(nameof(Insp_Start_Date));
                }
            }

           

            private DateTime? insp_End_Date;
            /// <summary>
            /// Serialized as "InspectEndDate". It is filled from the Inspect_End_Date column.
            /// </summary>
            [JsonProperty("InspectEndDate")]
            public DateTime? Insp_End_Date
            {
                get => insp_End_Date;
                set
                {
                    if (insp_End_Date == value)
                        return;

                    insp_End_Date = value;
                    OnPropertyChanged(nameof(Insp_End_Date));
                }
            }

            private string calibrationBlock;
            public string CalibrationBlock
            {
                get => calibrationBlock;
                set
                {
                    if (calibrationBlock == value)
                        return;

                    calibrationBlock = value;
                    OnPropertyChanged(nameof(CalibrationBlock));
                }
            }

            private string calibrationValidity;
            public string CalibrationValidity
            {
                get => calibrationValidity;
                set
                {
                    if (calibrationValidity == value)
                        return;

                    calibrationValidity = value;
                    OnPropertyChanged(nameof(CalibrationValidity));
                }
            }

            private DateTime? revisionDate;
            /// <summary>
            /// Gets the same empty-text-to-null handling as the other inspection dates, although
            /// its property name is also its JSON name.
            /// </summary>
            public DateTime? RevisionDate
            {
                get => revisionDate;
                set
                {
                    if (revisionDate == value)
                        return;

                    revisionDate = value;
                    OnPropertyChanged(nameof(RevisionDate));
                }
            }

            private string revisionReason;
            public string RevisionReason
            {
                get => revisionReason;
                set
                {
                    if (revisionReason == value)
                        return;

                    revisionReason = value;
                    OnPropertyChanged(nameof(RevisionReason));
                }
            }

            private string revisionReviewNo;
            public string RevisionReviewNo
            {
                get => revisionReviewNo;
                set
                {
                    if (revisionReviewNo == value)
                        return;

                    revisionReviewNo = value;
                    OnPropertyChanged(nameof(RevisionReviewNo));
                }
            }

            private string comments;
            public string Comments
            {
                get => comments;
                set
                {
                    if (comments == value)
                        return;

                    comments = value;
                    OnPropertyChanged(nameof(Comments));
                }
            }

            private int operationalDataId;
            public int OperationalDataId
            {
                get => operationalDataId;
                set
                {
                    if (operationalDataId == value)
                        return;

                    operationalDataId = value;
                    OnPropertyChanged(nameof(OperationalDataId));
                }
            }

            private int? locationId;
            /// <summary>
            /// Nullable like CertId, yet the mapper stores 0 for DBNull, so a null here comes only
            /// from later assignment or deserialization.
            /// </summary>
            public int? LocationId
            {
                get => locationId;
                set
                {
                    if (locationId == value)
                        return;

                    locationId = value;
                    OnPropertyChanged(nameof(LocationId));
                }
            }

            private string operationalDataSyncId;
            /// <summary>
            /// Excluded from JSON and never set by the mapper, so it stays null unless other code
            /// assigns it.
            /// </summary>
            [JsonIgnore]
            public string OperationalDataSyncId
            {
                get => operationalDataSyncId;
                set
                {
                    if (operationalDataSyncId == value)
                        return;

                    operationalDataSyncId = value;
                    OnPropertyChanged(nameof(OperationalDataSyncId));
                }
            }

            private string revision;
            public string Revision
            {
                get => revision;
                set
                {
                    if (revision == value)
                        return;

                    revision = value;
                    OnPropertyChanged(nameof(Revision));
                }
            }

            private string executedService;
            public string ExecutedService
            {
                get => executedService;
                set
                {
                    if (executedService == value)
                        return;

                    executedService = value;
                    OnPropertyChanged(nameof(ExecutedService));
                }
            }

            private string inspectLineSys;
            public string InspectLineSys
            {
                get => inspectLineSys;
                set
                {
                    if (inspectLineSys == value)
                        return;

                    inspectLineSys = value;
                    OnPropertyChanged(nameof(InspectLineSys));
                }
            }

            private string wo;
            public string Wo
            {
                get => wo;
                set
                {
                    if (wo == value)
                        return;

                    wo = value;
                    OnPropertyChanged(nameof(Wo));
                }
            }

            private string scope;
            public string Scope
            {
                get => scope;
                set
                {
                    if (scope == value)
                        return;

                    scope = value;
                    OnPropertyChanged(nameof(Scope));
                }
            }

            private string testExamExecuted;
            public string TestExamExecuted
            {
                get => testExamExecuted;
                set
                {
                    if (testExamExecuted == value)
                        return;

                    testExamExecuted = value;
                    OnPropertyChanged(nameof(TestExamExecuted));
                }
            }

            private string results;
            public string Results
            {
                get => results;
                set
                {
                    if (results == value)
                        return;

                    results = value;
                    OnPropertyChanged(nameof(Results));
                }
            }
            private string createdBy;
            public string CreatedBy
            {
                get => createdBy;
                set
                {
                    if (createdBy == value) return;
                    createdBy = value;
                    OnPropertyChanged(nameof(CreatedBy));
                }
            }

            private string modifiedBy;
            public string ModifiedBy
            {
                get => modifiedBy;
                set
                {
                    if (modifiedBy == value) return;
                    modifiedBy = value;
                    OnPropertyChanged(nameof(ModifiedBy));
                }
            }
            private string syncId;
            /// <summary>
            /// For an inspection whose UTGInspectionId is 0, this value is what links it to its
            /// measurements (LocalUTGInspectionId column) and its pictures (UTGItemMasterId column)
            /// in the mapper's filters.
            /// </summary>
            public string SyncId
            {
                get => syncId;
                set
                {
                    if (syncId == value) return;
                    syncId = value;
                    OnPropertyChanged(nameof(SyncId));
                }
            }

            private DateTime createdOn;
            /// <summary>
            /// The mapper does not set this, so mapped objects keep default(DateTime), which equals
            /// DateTime.MinValue. It is still serialized under this name. ModifiedOn below behaves
            /// the same way.
            /// </summary>
            public DateTime CreatedOn
            {
                get => createdOn;
                set
                {
                    if (createdOn == value) return;
                    createdOn = value;
                    OnPropertyChanged(nameof(CreatedOn));
                }
            }

            private DateTime modifiedOn;
            public DateTime ModifiedOn
            {
                get => modifiedOn;
                set
                {
                    if (modifiedOn == value) return;
                    modifiedOn = value;
                    OnPropertyChanged(nameof(ModifiedOn));
                }
            }
            private ObservableCollection<UTGMeasurement> utgMeasurements;
            /// <summary>
            /// ObservableCollection does not override Equals, so this compares references. The
            /// event fires only when a different collection instance is assigned, while adds and
            /// removes are reported by the collection's own CollectionChanged.
            /// </summary>
            public ObservableCollection<UTGMeasurement> UTGMeasurements
            {
                get => utgMeasurements;
                set
                {
                    if (Equals(utgMeasurements, value)) return;
                    utgMeasurements = value;
                    OnPropertyChanged(nameof(UTGMeasurements));
                }
            }
            private ObservableCollection<UTG_InspectionItems_Pictures> uTGItemPictures;
            /// <summary>
            /// Filled per inspection by the mapper, using the id or SyncId rule, with pictures
            /// built from the picture table. Like UTGMeasurements, it raises PropertyChanged only
            /// when it is replaced by a different instance.
            /// </summary>
            public ObservableCollection<UTG_InspectionItems_Pictures> UTGItemPictures
            {
                get => uTGItemPictures;
                set
                {
                    if (Equals(uTGItemPictures, value)) return;
                    uTGItemPictures = value;
                    OnPropertyChanged(nameof(UTGItemPictures));
                }
            }
            [JsonIgnore]
            private ObservableCollection<UTG_Manufacturer_Response.UTG_Manufactures> filteredManufacturers = new ObservableCollection<UTG_Manufacturer_Response.UTG_Manufactures>();
            /// <summary>
            /// Starts as an empty collection, so bindings never see null. It is left out of JSON
            /// and is not touched by the mapper.
            /// </summary>
            [JsonIgnore]
            public ObservableCollection<UTG_Manufacturer_Response.UTG_Manufactures> FilteredManufacturers
            {
                get => filteredManufacturers;
                set
                {
                    if (Equals(filteredManufacturers, value)) return;
                    filteredManufacturers = value;
                    OnPropertyChanged(nameof(FilteredManufacturers));
                }
            }

            [JsonIgnore]
            private ObservableCollection<UTG_Standards_Response.UTG_Standards> filteredStandards = new ObservableCollection<UTG_Standards_Response.UTG_Standards>();
            /// <summary>
            /// Same pattern as FilteredManufacturers: initialized empty, ignored by JSON and never
            /// populated in this mapping.
            /// </summary>
            [JsonIgnore]
            public ObservableCollection<UTG_Standards_Response.UTG_Standards> FilteredStandards
            {
                get => filteredStandards;
                set
                {
                    if (Equals(filteredStandards, value)) return;
                    filteredStandards = value;
                    OnPropertyChanged(nameof(FilteredStandards));
                }
            }
        }

        /// <summary>
        /// Bindable thickness measurement record. Setters compare with != and raise only on change.
        /// Event names are string literals, so renaming a property here also needs its literal
        /// updated to keep bindings notified.
        /// </summary>
        public class UTGMeasurement : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// A null-safe raise, identical to the inspection class, so the class works whether or
            /// not anything is subscribed.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            [JsonIgnore]
            private int localUTGMeasurementId;
            /// <summary>
            /// Not serialized. The mapper reads it from the LocalUTGMeasurementId column, with
            /// DBNull giving 0.
            /// </summary>
            [JsonIgnore]
            public int LocalUTGMeasurementId
            {
                get { return localUTGMeasurementId; }
                set { if (localUTGMeasurementId != value) { localUTGMeasurementId = value; OnPropertyChanged("LocalUTGMeasurementId"); } }
            }

            private int uTGMeasurementId;
            /// <summary>
            /// Filled from the UTGMeasurementId column, and 0 when that cell is DBNull.
            /// </summary>
            public int UTGMeasurementId
            {
                get { return uTGMeasurementId; }
                set { if (uTGMeasurementId != value) { uTGMeasurementId = value; OnPropertyChanged("UTGMeasurementId"); } }
            }

            private int uTGInspectionId;
            /// <summary>
            /// The mapper does not assign this even though it uses the table's UTGInspectionId
            /// column to select the row, so mapped measurements carry 0 here.
            /// </summary>
            public int UTGInspectionId
            {
                get { return uTGInspectionId; }
                set { if (uTGInspectionId != value) { uTGInspectionId = value; OnPropertyChanged("UTGInspectionId"); } }
            }

            [JsonIgnore]
            private int localUTGInspectionId;
            /// <summary>
            /// Not serialized and not set by the mapper, which leaves it at 0. The linking column
            /// of the same name is read only inside the Select filter.
            /// </summary>
            [JsonIgnore]
            public int LocalUTGInspectionId
            {
                get => localUTGInspectionId;
                set
                {
                    if (localUTGInspectionId == value) return;
                    localUTGInspectionId = value;
                    OnPropertyChanged(nameof(LocalUTGInspectionId));
                }
            }

            private int isDeleted;
            /// <summary>
            /// Stored as an int, not a bool. The mapper converts the IsDeleted column with
            /// Convert.ToInt32 and uses 0 when it is DBNull.
            /// </summary>
            public int IsDeleted
            {
                get { return isDeleted; }
                set { if (isDeleted != value) { isDeleted = value; OnPropertyChanged("IsDeleted"); } }
            }

            private string pointNPosition;
            public string PointNPosition
            {
                get { return pointNPosition; }
                set { if (pointNPosition != value) { pointNPosition = value; OnPropertyChanged("PointNPosition"); } }
            }

            private string drawing;
            public string Drawing
            {
                get { return drawing; }
                set { if (drawing != value) { drawing = value; OnPropertyChanged("Drawing"); } }
            }

            private string corrosionLoop;
            public string CorrosionLoop
            {
                get { return corrosionLoop; }
                set { if (corrosionLoop != value) { corrosionLoop = value; OnPropertyChanged("CorrosionLoop"); } }
            }

            private string piping;
            public string Piping
            {
                get { return piping; }
                set { if (piping != value) { piping = value; OnPropertyChanged("Piping"); } }
            }

            private string tNominal;
            /// <summary>
            /// This and the other thickness and corrosion values are kept as the cell's text, empty
            /// when DBNull. No numeric parsing or unit handling happens in this class.
            /// </summary>
            public string TNominal
            {
                get { return tNominal; }
                set { if (tNominal != value) { tNominal = value; OnPropertyChanged("TNominal"); } }
            }

            private string lastThickness;
            public string LastThickness
            {
                get { return lastThickness; }
                set { if (lastThickness != value) { lastThickness = value; OnPropertyChanged("LastThickness"); } }
            }

            private string currentThickness;
            public string CurrentThickness
            {
                get { return currentThickness; }
                set { if (currentThickness != value) { currentThickness = value; OnPropertyChanged("CurrentThickness"); } }
            }

            private string minThickness;
            public string MinThickness
            {
                get { return minThickness; }
                set { if (minThickness != value) { minThickness = value; OnPropertyChanged("MinThickness"); } }
            }

            private string difference;
            public string Difference
            {
                get { return difference; }
                set { if (difference != value) { difference = value; OnPropertyChanged("Difference"); } }
            }

            private string corrosionRate;
            public string CorrosionRate
            {
                get { return corrosionRate; }
                set { if (corrosionRate != value) { corrosionRate = value; OnPropertyChanged("CorrosionRate"); } }
            }

            private string remainingLife;
            public string RemainingLife
            {
                get { return remainingLife; }
                set { if (remainingLife != value) { remainingLife = value; OnPropertyChanged("RemainingLife"); } }
            }

            private string syncId;
            /// <summary>
            /// Copied from the measurement row's SyncId column, and empty rather than null when
            /// that cell is DBNull.
            /// </summary>
            public string SyncId
            {
                get { return syncId; }
                set { if (syncId != value) { syncId = value; OnPropertyChanged("SyncId"); } }
            }

            private string createdBy;
            public string CreatedBy
            {
                get { return createdBy; }
                set { if (createdBy != value) { createdBy = value; OnPropertyChanged("CreatedBy"); } }
            }

            private string modifiedBy;
            public string ModifiedBy
            {
                get { return modifiedBy; }
                set { if (modifiedBy != value) { modifiedBy = value; OnPropertyChanged("ModifiedBy"); } }
            }

            private string syncStatus;
            /// <summary>
            /// Never set by the mapper, so it stays null unless other code assigns it.
            /// </summary>
            public string SyncStatus
            {
                get { return syncStatus; }
                set { if (syncStatus != value) { syncStatus = value; OnPropertyChanged("SyncStatus"); } }
            }

            private DateTime createdOn;
            /// <summary>
            /// Not mapped from the table, so it keeps default(DateTime), and ModifiedOn below does
            /// the same.
            /// </summary>
            public DateTime CreatedOn
            {
                get { return createdOn; }
                set { if (createdOn != value) { createdOn = value; OnPropertyChanged("CreatedOn"); } }
            }

            private DateTime modifiedOn;
            public DateTime ModifiedOn
            {
                get { return modifiedOn; }
                set { if (modifiedOn != value) { modifiedOn = value; OnPropertyChanged("ModifiedOn"); } }
            }
        }


        /// <summary>
        /// Envelope returned by the mapper and shaped for JSON. With no attributes, its property
        /// names are also the serialized names.
        /// </summary>
        public class Root
        {
            /// <summary>
            /// One entry per row of the inspection table, each carrying its own measurements and
            /// pictures.
            /// </summary>
            public ObservableCollection<UTG_Item_Inspections> UTG_Item_InspectionsList { get; set; }
            /// <summary>
            /// Created empty by the mapper and left empty; pictures are attached to the individual
            /// inspections.
            /// </summary>
            public ObservableCollection<UTG_InspectionItems_Pictures> UTGItemPictures { get; set; }
            public bool IsAdminUser { get; set; }
            /// <summary>
            /// The mapper sets this to the inspection table's row count, so it matches the list
            /// length when built there.
            /// </summary>
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            /// <summary>
            /// Typed as object and left null by the mapper.
            /// </summary>
            public object ErrorMessage { get; set; }
            /// <summary>
            /// The mapper always sets this to true, because any failure during mapping throws
            /// instead of producing a Root.
            /// </summary>
            public bool Success { get; set; }
            /// <summary>
            /// Initialized by the mapper to an empty list, so callers can enumerate it without a
            /// null check on mapped results.
            /// </summary>
            public List<object> Errors { get; set; }
        }
    }
}
