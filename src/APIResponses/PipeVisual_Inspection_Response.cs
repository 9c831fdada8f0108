/*
 * Turns ADO.NET DataTables of pipe visual inspection rows and their picture rows into an
 * observable object graph that WPF can bind to and Newtonsoft.Json can serialize.
 * MapDataTableToRoot walks the inspection table once and converts each row into a
 * Pipe_Visual_Inspections, replacing DBNull with defaults. It then pulls that inspection's picture
 * rows from the optional picture table with a DataTable.Select filter and attaches them, building
 * a BitmapImage from each picture path. The results go into a Root envelope that also carries a
 * record count and a success flag. The nested model classes raise PropertyChanged only when a
 * setter gets a value different from the stored one, and JSON attributes rename the date
 * properties and keep the filter lists out of serialized output.
 */
namespace VelteVel.APIResponses
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data;
    using System.Windows.Media.Imaging;
    using Newtonsoft.Json;

    /// <summary>
    /// Holds only the mapper and the nested model types; it has no static fields, so one call to
    /// the mapper keeps no state for the next.
    /// </summary>
    public static class PipeVisual_Inspection_Response
    {
        /// <summary>
        /// Builds a fresh Root on every call. inspectionTable must not be null (reading its Rows
        /// would throw NullReferenceException). It must have every column read below, because the
        /// DataRow indexer throws ArgumentException for an unknown column name. picturesTable may
        /// be null. An empty inspectionTable gives a Root with an empty list, TotalRecords 0 and
        /// Success true. Any conversion exception raised below escapes the method, so no partly
        /// built Root is ever returned.
        /// </summary>
        public static Root MapDataTableToRoot(DataTable inspectionTable, DataTable measurementTable = null, DataTable picturesTable = null)
        {
            // TotalRecords is taken from the row count before the loop and always equals the
            // number of inspections added, because every row adds exactly one. The root-level
            // UTGItemPictures, IsAdminUser and Id are fixed values here, since pictures are
            // attached to each inspection instead. ErrorMessage is not set, so it stays null.
            var root = new Root
            {
                UTG_Item_InspectionsList = new ObservableCollection<Pipe_Visual_Inspections>(),
                UTGItemPictures = new ObservableCollection<UTG_InspectionItems_Pictures>(),
                IsAdminUser = false,
                TotalRecords = inspectionTable.Rows.Count,
                Id = 0,
                Success = true,
                Errors = new List<object>()
            };

            // One inspection per row, in the table's row order. Nothing is deduplicated, so two
            // identical rows produce two separate inspection objects.
            foreach (DataRow row in inspectionTable.Rows)
            {
                // For DBNull, integer columns give 0, text columns give an empty string, and
                // StandardId, ManufacturerId and the four dates give null. LocationId is a
                // nullable property, but DBNull still gives 0 here. Convert.ToInt32 throws
                // FormatException on non-numeric text such as "A7", and rounds fractional numbers
                // to even: a double 12.5 becomes 12. The date guards also turn an empty or blank
                // text value into null instead of letting Convert.ToDateTime throw. The source
                // columns are Inspect_Date, Inspect_Start_Date and Inspect_End_Date, but
                // Next_Insp_Date.
                Pipe_Visual_Inspections inspection = new Pipe_Visual_Inspections
                {
                    UTGInspectionId = row["UTGInspectionId"] != DBNull.Value ? Convert.ToInt32(row["UTGInspectionId"]) : 0,
                    SerialNumber = row["SerialNumber"] != DBNull.Value ? row["SerialNumber"].ToString() : string.Empty,
                    JobNo = row["JobNo"] != DBNull.Value ? Convert.ToInt32(row["JobNo"]) : 0,
                    InspectorId = row["InspectorId"] != DBNull.Value ? Convert.ToInt32(row["InspectorId"]) : 0,
                    ItemtypeId = row["ItemtypeId"] != DBNull.Value ? Convert.ToInt32(row["ItemtypeId"]) : 0,
                    StandardId = row["StandardId"] != DBNull.Value ? Convert.ToInt32(row["StandardId"]) : (int?)null,
                    LocationId = row["LocationId"] != DBNull.Value ? Convert.ToInt32(row["LocationId"]) : 0,
                    SubcategoryId = row["SubcategoryId"] != DBNull.Value ? Convert.ToInt32(row["SubcategoryId"]) : 0,
                    ManufacturerId = row["ManufacturerId"] != DBNull.Value ? Convert.ToInt32(row["ManufacturerId"]) : (int?)null,
                    OperationalDataId = row["OperationalDataId"] != DBNull.Value ? Convert.ToInt32(row["OperationalDataId"]) : 0,
                    Revision = row["Revision"] != DBNull.Value ? row["Revision"].ToString() : string.Empty,
                    ExecutedService = row["ExecutedService"] != DBNull.Value ? row["ExecutedService"].ToString() : string.Empty,
                    Insp_Date = (row["Inspect_Date"] != DBNull.Value && !string.IsNullOrWhiteSpace(row["Inspect_Date"].ToString())) ? Convert.ToDateTime(row["Inspect_Date"]) : (DateTime?)null,
                    Next_Insp_Date = (row["Next_Insp_Date"] != DBNull.Value && !string.IsNullOrWhiteSpace(row["Next_Insp_Date"].ToString())) ? Convert.ToDateTime(row["Next_Insp_Date"]) : (DateTime?)null,
                    Insp_Start_Date = (row["Inspect_Start_Date"] != DBNull.Value && !string.IsNullOrWhiteSpace(row["Inspect_Start_Date"].ToString())) ? Convert.ToDateTime(row["Inspect_Start_Date"]) : (DateTime?)null,
                    Insp_End_Date = (row["Inspect_End_Date"] != DBNull.Value && !string.IsNullOrWhiteSpace(row["Inspect_End_Date"].ToString())) ? Convert.ToDateTime(row["Inspect_End_Date"]) : (DateTime?)null,
                    InspectLineSys = row["InspectLineSys"] != DBNull.Value ? row["InspectLineSys"].ToString() : string.Empty,
                    Wo = row["Wo"] != DBNull.Value ? row["Wo"].ToString() : string.Empty,
                    TypeAndTag = row["TypeAndTag"] != DBNull.Value ? row["TypeAndTag"].ToString() : string.Empty,
                    Scope = row["Scope"] != DBNull.Value ? row["Scope"].ToString() : string.Empty,
                    TestExamExecuted = row["TestExamExecuted"] != DBNull.Value ? row["TestExamExecuted"].ToString() : string.Empty,
                    Results = row["Results"] != DBNull.Value ? row["Results"].ToString() : string.Empty,
                    CreatedBy = row["CreatedBy"] != DBNull.Value ? row["CreatedBy"].ToString() : string.Empty,
                    ModifiedBy = row["ModifiedBy"] != DBNull.Value ? row["ModifiedBy"].ToString() : string.Empty,
                    SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : string.Empty,
                    UTGMeasurements = null,
                    UTGItemPictures = new ObservableCollection<UTG_InspectionItems_Pictures>()
                };

                // Without a picture table, the inspection keeps the empty, non-null picture
                // collection created above, and UTGMeasurements stays null, so consumers must
                // check it for null before use.
                if (picturesTable != null)
                {
                    // The inspection's id picks the lookup. For id 42 the filter is
                    // "UTGInspectionId = 42 AND PictureId > 0". For id 0 (including a DBNull id),
                    // the row's SyncId is matched against UTGItemMasterId with PictureId = 0.
                    // Single quotes are doubled so the value stays one literal inside the Select
                    // expression: SyncId ab'c becomes 'ab''c'.
                    DataRow[] pictureRows = inspection.UTGInspectionId > 0 ? picturesTable.Select($"UTGInspectionId = {inspection.UTGInspectionId} AND PictureId > 0") : picturesTable.Select("UTGItemMasterId = '" + (inspection.SyncId ?? string.Empty).Replace("'", "''") + "' AND PictureId = 0");
                    // Select returns an array, and no match gives an empty one, so nothing is
                    // added. If two inspections resolve to the same filter, for example two rows
                    // with id 0 and the same SyncId, each gets its own separate copies of the same
                    // picture rows.
                    foreach (DataRow picRow in pictureRows)
                    {
                        // Unlike the inspection mapping, DBNull text here gives null rather than
                        // an empty string, dates give DateTime.MinValue and integers give 0. The
                        // BitmapImage needs an absolute URI: a relative path such as images/a.jpg
                        // throws UriFormatException and aborts the whole mapping. BitmapImage is a
                        // WPF DispatcherObject, so it belongs to the thread that runs this method.
                        // ItemImageBinary is a direct cast and throws InvalidCastException unless
                        // the column holds a byte array.
                        UTG_InspectionItems_Pictures image = new UTG_InspectionItems_Pictures
                        {
                            SyncId = picRow["SyncId"] != DBNull.Value ? picRow["SyncId"].ToString() : null,
                            PicturePath = picRow["PicturePath"] != DBNull.Value ? picRow["PicturePath"].ToString() : null,
                            BitmapImage = picRow["PicturePath"] != DBNull.Value ? new BitmapImage(new Uri(picRow["PicturePath"].ToString(), UriKind.Absolute)) : null,
                            Picture = picRow["Picture"] != DBNull.Value ? picRow["Picture"].ToString() : null,
                            UTGInspectionId = picRow["UTGInspectionId"] != DBNull.Value ? Convert.ToInt32(picRow["UTGInspectionId"]) : 0,
                            UTGItemMasterId = picRow["UTGItemMasterId"] != DBNull.Value ? Convert.ToInt32(picRow["UTGItemMasterId"]) : 0,
                            CreatedOn = picRow["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(picRow["CreatedOn"]) : DateTime.MinValue,
                            ModifiedOn = picRow["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(picRow["ModifiedOn"]) : DateTime.MinValue,
                            CreatedById = picRow["CreatedById"] != DBNull.Value ? picRow["CreatedById"].ToString() : null,
                            ModifiedById = picRow["ModifiedById"] != DBNull.Value ? picRow["ModifiedById"].ToString() : null,
                            ThumbnailPath = picRow["ThumbnailPath"] != DBNull.Value ? picRow["ThumbnailPath"].ToString() : null,
                            ItemImageBinary = picRow["ItemImageBinary"] != DBNull.Value ? (byte[])picRow["ItemImageBinary"] : null,
                            ImageBase64 = picRow["ImageBase64"] != DBNull.Value ? picRow["ImageBase64"].ToString() : null,
                            PictureId = picRow["PictureId"] != DBNull.Value ? Convert.ToInt32(picRow["PictureId"]) : 0,
                            Comments = picRow["Comments"] != DBNull.Value ? picRow["Comments"].ToString() : null
                        };
                        // The collection was created with this inspection a moment earlier, so no
                        // binding is listening yet when CollectionChanged fires for this Add.
                        inspection.UTGItemPictures.Add(image);
                    }
                }

                // The inspection is added only after its pictures are attached, so every entry in
                // the returned list already has its full picture collection.
                root.UTG_Item_InspectionsList.Add(inspection);
            }

            // The caller gets sole ownership of the graph; the DataTables are not referenced by
            // it, though picture byte arrays come straight from the cells.
            return root;
        }

        /// <summary>
        /// Response envelope: the inspection list plus status fields. Plain auto-properties with no
        /// change notification, so replacing a property on an already bound Root does not update
        /// the view.
        /// </summary>
        public class Root
        {
            public ObservableCollection<Pipe_Visual_Inspections> UTG_Item_InspectionsList { get; set; }
            /// <summary>
            /// Not filled by the mapper; pictures live on each inspection's own UTGItemPictures.
            /// </summary>
            public ObservableCollection<UTG_InspectionItems_Pictures> UTGItemPictures { get; set; }
            public bool IsAdminUser { get; set; }
            /// <summary>
            /// Set by the mapper to the inspection table's row count.
            /// </summary>
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            /// <summary>
            /// Typed as object, so any JSON value can deserialize into it; the mapper leaves it
            /// null.
            /// </summary>
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            /// <summary>
            /// The mapper sets an empty list rather than null, so callers can enumerate it without
            /// a null check.
            /// </summary>
            public List<object> Errors { get; set; }
        }

        /// <summary>
        /// Bindable inspection record. Every setter compares the new value with the stored one and
        /// returns early when they match, so PropertyChanged fires only on a real change. Setting
        /// SerialNumber to its current value twice therefore raises nothing.
        /// </summary>
        public class Pipe_Visual_Inspections : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Virtual so a subclass can react to or extend notifications. The name passed in must
            /// match the property name exactly, because WPF bindings look up the property by that
            /// string; renaming a property without changing its string silently breaks its
            /// bindings.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                // The null-conditional call reads the delegate once, so having no subscribers is a
                // no-op and a handler removed concurrently cannot cause a null dereference here.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            private int _UTGInspectionId;
            /// <summary>
            /// The mapper uses this value to choose the picture lookup: greater than 0 looks up by
            /// inspection id, 0 looks up by SyncId.
            /// </summary>
            public int UTGInspectionId
            {
                get { return _UTGInspectionId; }
                set
                {
                    if (_UTGInspectionId == value) return;
                    _UTGInspectionId = value;
                    OnPropertyChanged("UTGInspectionId");
                }
            }

            private string _SerialNumber;
            public string SerialNumber
            {
                get { return _SerialNumber; }
                set
                {
                    // Ordinal comparison is case-sensitive and culture-free: changing "A1" to "a1"
                    // raises the event, and so does changing null to an empty string, since the
                    // two are not equal.
                    if (string.Equals(_SerialNumber, value, StringComparison.Ordinal)) return;
                    _SerialNumber = value;
                    OnPropertyChanged("SerialNumber");
                }
            }

            private int _JobNo;
            public int JobNo
            {
                get { return _JobNo; }
                set
                {
                    if (_JobNo == value) return;
                    _JobNo = value;
                    OnPropertyChanged("JobNo");
                }
            }

            private int _InspectorId;
            public int InspectorId
            {
                get { return _InspectorId; }
                set
                {
                    if (_InspectorId == value) return;
                    _InspectorId = value;
                    OnPropertyChanged("InspectorId");
                }
            }

            private int _ItemtypeId;
            public int ItemtypeId
            {
                get { return _ItemtypeId; }
                set
                {
                    if (_ItemtypeId == value) return;
                    _ItemtypeId = value;
                    OnPropertyChanged("ItemtypeId");
                }
            }

            /// <summary>
            /// Nullable.Equals treats two nulls as equal, and null against 0 as different, so
            /// clearing a value of 0 to null raises the event.
            /// </summary>
            private int? _StandardId;
            public int? StandardId
            {
                get { return _StandardId; }
                set
                {
                    if (Nullable.Equals(_StandardId, value)) return;
                    _StandardId = value;
                    OnPropertyChanged("StandardId");
                }
            }

            /// <summary>
            /// Declared nullable, yet the mapper gives 0, not null, when the column is DBNull.
            /// </summary>
            private int? _LocationId;
            public int? LocationId
            {
                get { return _LocationId; }
                set
                {
                    if (Nullable.Equals(_LocationId, value)) return;
                    _LocationId = value;
                    OnPropertyChanged("LocationId");
                }
            }

            private int _SubcategoryId;
            public int SubcategoryId
            {
                get { return _SubcategoryId; }
                set
                {
                    if (_SubcategoryId == value) return;
                    _SubcategoryId = value;
                    OnPropertyChanged("SubcategoryId");
                }
            }

            private int? _ManufacturerId;
            public int? ManufacturerId
            {
                get { return _ManufacturerId; }
                set
                {
                    if (Nullable.Equals(_ManufacturerId, value)) return;
                    _ManufacturerId = value;
                    OnPropertyChanged("ManufacturerId");
                }
            }

            private int _OperationalDataId;
            public int OperationalDataId
            {
                get { return _OperationalDataId; }
                set
                {
                    if (_OperationalDataId == value) return;
                    _OperationalDataId = value;
                    OnPropertyChanged("OperationalDataId");
                }
            }

            private string _Revision;
            public string Revision
            {
                get { return _Revision; }
                set
                {
                    if (string.Equals(_Revision, value, StringComparison.Ordinal)) return;
                    _Revision = value;
                    OnPropertyChanged("Revision");
                }
            }

            private string _ExecutedService;
            public string ExecutedService
            {
                get { return _ExecutedService; }
                set
                {
                    if (string.Equals(_ExecutedService, value, StringComparison.Ordinal)) return;
                    _ExecutedService = value;
                    OnPropertyChanged("ExecutedService");
                }
            }

            private string _InspectLineSys;
            public string InspectLineSys
            {
                get { return _InspectLineSys; }
                set
                {
                    if (string.Equals(_InspectLineSys, value, StringComparison.Ordinal)) return;
                    _InspectLineSys = value;
                    OnPropertyChanged("InspectLineSys");
                }
            }

            private string _Wo;
            public string Wo
            {
                get { return _Wo; }
                set
                {
                    if (string.Equals(_Wo, value, StringComparison.Ordinal)) return;
                    _Wo = value;
                    OnPropertyChanged("Wo");
                }
            }

            private string _Scope;
            public string Scope
            {
                get { return _Scope; }
                set
                {
                    if (string.Equals(_Scope, value, StringComparison.Ordinal)) return;
                    _Scope = value;
                    OnPropertyChanged("Scope");
                }
            }

            private string _TestExamExecuted;
            public string TestExamExecuted
            {
                get { return _TestExamExecuted; }
                set
                {
                    if (string.Equals(_TestExamExecuted, value, StringComparison.Ordinal)) return;
                    _TestExamExecuted = value;
                    OnPropertyChanged("TestExamExecuted");
                }
            }

            private string _Results;
            public string Results
            {
                get { return _Results; }
                set
                {
                    if (string.Equals(_Results, value, StringComparison.Ordinal)) return;
                    _Results = value;
                    OnPropertyChanged("Results");
                }
            }

            private string _CreatedBy;
            public string CreatedBy
            {
                get { return _CreatedBy; }
                set
                {
                    if (string.Equals(_CreatedBy, value, StringComparison.Ordinal)) return;
                    _CreatedBy = value;
                    OnPropertyChanged("CreatedBy");
                }
            }

            private string _ModifiedBy;
            public string ModifiedBy
            {
                get { return _ModifiedBy; }
                set
                {
                    if (string.Equals(_ModifiedBy, value, StringComparison.Ordinal)) return;
                    _ModifiedBy = value;
                    OnPropertyChanged("ModifiedBy");
                }
            }

            /// <summary>
            /// Not set by the mapper, so mapped inspections hold default(DateTime). DateTime
            /// equality compares ticks only and ignores Kind, so a local and a UTC value with the
            /// same ticks count as equal and raise nothing.
            /// </summary>
            private DateTime _CreatedOn;
            public DateTime CreatedOn
            {
                get { return _CreatedOn; }
                set
                {
                    if (DateTime.Equals(_CreatedOn, value)) return;
                    _CreatedOn = value;
                    OnPropertyChanged("CreatedOn");
                }
            }

            private DateTime _ModifiedOn;
            public DateTime ModifiedOn
            {
                get { return _ModifiedOn; }
                set
                {
                    if (DateTime.Equals(_ModifiedOn, value)) return;
                    _ModifiedOn = value;
                    OnPropertyChanged("ModifiedOn");
                }
            }

            private DateTime? _Insp_Date;
            /// <summary>
            /// Serialized under the JSON name InspectDate, but the change notification still uses
            /// the C# name Insp_Date, which is the name bindings must use. The mapper fills it from
            /// the Inspect_Date column.
            /// </summary>
            [JsonProperty("InspectDate")]
            public DateTime? Insp_Date
            {
                get { return _Insp_Date; }
                set
                {
                    if (Nullable.Equals(_Insp_Date, value)) return;
                    _Insp_Date = value;
                    OnPropertyChanged("Insp_Date");
                }
            }

            private DateTime? _Next_Insp_Date;
            /// <summary>
            /// JSON name NextInspectDate; filled from the Next_Insp_Date column.
            /// </summary>
            [JsonProperty("NextInspectDate")]
            public DateTime? Next_Insp_Date
            {
                get { return _Next_Insp_Date; }
                set
                {
                    if (Nullable.Equals(_Next_Insp_Date, value)) return;
                    _Next_Insp_Date = value;
                    OnPropertyChanged("Next_Insp_Date");
                }
            }

            private DateTime? _Insp_Start_Date;
            /// <summary>
            /// JSON name InspectStartDate; filled from the Inspect_Start_Date column.
            /// </summary>
            [JsonProperty("InspectStartDate")]
            public DateTime? Insp_Start_Date
            {
                get { return _Insp_Start_Date; }
                set
                {
                    if (Nullable.Equals(_Insp_Start_Date, value)) return;
                    _Insp_Start_Date = value;
                    OnPropertyChanged("Insp_Start_Date");
                }
            }

            private DateTime? _Insp_End_Date;
            /// <summary>
            /// JSON name InspectEndDate; filled from the Inspect_End_Date column.
            /// </summary>
            [JsonProperty("InspectEndDate")]
            public DateTime? Insp_End_Date
            {
                get { return _Insp_End_Date; }
                set
                {
                    if (Nullable.Equals(_Insp_End_Date, value)) return;
                    _Insp_End_Date = value;
                    OnPropertyChanged("Insp_End_Date");
                }
            }

            private string _SyncId;
            /// <summary>
            /// When UTGInspectionId is 0, the mapper matches this value against the picture rows'
            /// UTGItemMasterId. DBNull maps to an empty string here, never null.
            /// </summary>
            public string SyncId
            {
                get { return _SyncId; }
                set
                {
                    if (string.Equals(_SyncId, value, StringComparison.Ordinal)) return;
                    _SyncId = value;
                    OnPropertyChanged("SyncId");
                }
            }

            private string _TypeAndTag;
            public string TypeAndTag
            {
                get { return _TypeAndTag; }
                set
                {
                    if (string.Equals(_TypeAndTag, value, StringComparison.Ordinal)) return;
                    _TypeAndTag = value;
                    OnPropertyChanged("TypeAndTag");
                }
            }

            private ObservableCollection<UTGMeasurement> _UTGMeasurements;
            /// <summary>
            /// The mapper always leaves this null rather than an empty collection, so consumers
            /// must null-check it.
            /// </summary>
            public ObservableCollection<UTGMeasurement> UTGMeasurements
            {
                get { return _UTGMeasurements; }
                set
                {
                    // ObservableCollection does not override Equals, so this is a reference check.
                    // Assigning a new collection with the same items still raises the event, while
                    // adding or removing items raises only the collection's own CollectionChanged,
                    // not PropertyChanged on this object.
                    if (Equals(_UTGMeasurements, value)) return;
                    _UTGMeasurements = value;
                    OnPropertyChanged("UTGMeasurements");
                }
            }

            private ObservableCollection<UTG_InspectionItems_Pictures> _UTGItemPictures;
            /// <summary>
            /// The mapper always sets a non-null collection, which stays empty when no picture rows
            /// match.
            /// </summary>
            public ObservableCollection<UTG_InspectionItems_Pictures> UTGItemPictures
            {
                get { return _UTGItemPictures; }
                set
                {
                    if (Equals(_UTGItemPictures, value)) return;
                    _UTGItemPictures = value;
                    OnPropertyChanged("UTGItemPictures");
                }
            }

            /// <summary>
            /// Each instance starts with its own empty collection, so this is non-null unless a
            /// caller sets null.
            /// </summary>
            private ObservableCollection<UTG_Manufacturer_Response.UTG_Manufactures> _FilteredManufacturers = new ObservableCollection<UTG_Manufacturer_Response.UTG_Manufactures>();
            /// <summary>
            /// JsonIgnore keeps this property out of both serialized output and deserialization.
            /// </summary>
            [JsonIgnore]
            public ObservableCollection<UTG_Manufacturer_Response.UTG_Manufactures> FilteredManufacturers
            {
                get { return _FilteredManufacturers; }
                set
                {
                    if (Equals(_FilteredManufacturers, value)) return;
                    _FilteredManufacturers = value;
                    OnPropertyChanged("FilteredManufacturers");
                }
            }

            /// <summary>
            /// Also initialized per instance and excluded from JSON by JsonIgnore, with the same
            /// reference-based change check as the manufacturer list.
            /// </summary>
            private ObservableCollection<UTG_Standards_Response.UTG_Standards> _FilteredStandards = new ObservableCollection<UTG_Standards_Response.UTG_Standards>();
            [JsonIgnore]
            public ObservableCollection<UTG_Standards_Response.UTG_Standards> FilteredStandards
            {
                get { return _FilteredStandards; }
                set
                {
                    if (Equals(_FilteredStandards, value)) return;
                    _FilteredStandards = value;
                    OnPropertyChanged("FilteredStandards");
                }
            }
        }

        /// <summary>
        /// Bindable measurement record with the same compare-then-notify setters as the inspection
        /// class. The mapper never creates instances of it.
        /// </summary>
        public class UTGMeasurement : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// A separate copy of the raising helper. Subclasses of this class override this one,
            /// independent of the inspection class's helper.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            private int _UTGMeasurementId;
            public int UTGMeasurementId
            {
                get { return _UTGMeasurementId; }
                set
                {
                    if (_UTGMeasurementId == value) return;
                    _UTGMeasurementId = value;
                    OnPropertyChanged("UTGMeasurementId");
                }
            }

            private int _UTGInspectionId;
            public int UTGInspectionId
            {
                get { return _UTGInspectionId; }
                set
                {
                    if (_UTGInspectionId == value) return;
                    _UTGInspectionId = value;
                    OnPropertyChanged("UTGInspectionId");
                }
            }

            /// <summary>
            /// Stored independently of UTGInspectionId; setting one does not change the other or
            /// raise its event.
            /// </summary>
            private int _LocalUTGInspectionId;
            public int LocalUTGInspectionId
            {
                get { return _LocalUTGInspectionId; }
                set
                {
                    if (_LocalUTGInspectionId == value) return;
                    _LocalUTGInspectionId = value;
                    OnPropertyChanged("LocalUTGInspectionId");
                }
            }

            private string _PointNPosition;
            public string PointNPosition
            {
                get { return _PointNPosition; }
                set
                {
                    if (string.Equals(_PointNPosition, value, StringComparison.Ordinal)) return;
                    _PointNPosition = value;
                    OnPropertyChanged("PointNPosition");
                }
            }

            private string _Drawing;
            public string Drawing
            {
                get { return _Drawing; }
                set
                {
                    if (string.Equals(_Drawing, value, StringComparison.Ordinal)) return;
                    _Drawing = value;
                    OnPropertyChanged("Drawing");
                }
            }

            private string _CorrosionLoop;
            public string CorrosionLoop
            {
                get { return _CorrosionLoop; }
                set
                {
                    if (string.Equals(_CorrosionLoop, value, StringComparison.Ordinal)) return;
                    _CorrosionLoop = value;
                    OnPropertyChanged("CorrosionLoop");
                }
            }

            private string _Piping;
            public string Piping
            {
                get { return _Piping; }
                set
                {
                    if (string.Equals(_Piping, value, StringComparison.Ordinal)) return;
                    _Piping = value;
                    OnPropertyChanged("Piping");
                }
            }

            /// <summary>
            /// Thickness values are kept as text with no parsing or validation, so "12,5" and
            /// "12.5" are stored exactly as given and compared ordinally.
            /// </summary>
            private string _TNominal;
            public string TNominal
            {
                get { return _TNominal; }
                set
                {
                    if (string.Equals(_TNominal, value, StringComparison.Ordinal)) return;
                    _TNominal = value;
                    OnPropertyChanged("TNominal");
                }
            }

            private string _LastThickness;
            public string LastThickness
            {
                get { return _LastThickness; }
                set
                {
                    if (string.Equals(_LastThickness, value, StringComparison.Ordinal)) return;
                    _LastThickness = value;
                    OnPropertyChanged("LastThickness");
                }
            }

            private string _CurrentThickness;
            public string CurrentThickness
            {
                get { return _CurrentThickness; }
                set
                {
                    if (string.Equals(_CurrentThickness, value, StringComparison.Ordinal)) return;
                    _CurrentThickness = value;
                    OnPropertyChanged("CurrentThickness");
                }
            }

            private string _MinThickness;
            public string MinThickness
            {
                get { return _MinThickness; }
                set
                {
                    if (string.Equals(_MinThickness, value, StringComparison.Ordinal)) return;
                    _MinThickness = value;
                    OnPropertyChanged("MinThickness");
                }
            }

            /// <summary>
            /// Not derived from LastThickness and CurrentThickness in this class; the caller must
            /// set it, and changing either thickness raises no notification for Difference.
            /// </summary>
            private string _Difference;
            public string Difference
            {
                get { return _Difference; }
                set
                {
                    if (string.Equals(_Difference, value, StringComparison.Ordinal)) return;
                    _Difference = value;
                    OnPropertyChanged("Difference");
                }
            }

            /// <summary>
            /// Also stored as caller-supplied text; nothing here computes it.
            /// </summary>
            private string _CorrosionRate;
            public string CorrosionRate
            {
                get { return _CorrosionRate; }
                set
                {
                    if (string.Equals(_CorrosionRate, value, StringComparison.Ordinal)) return;
                    _CorrosionRate = value;
                    OnPropertyChanged("CorrosionRate");
                }
            }

            /// <summary>
            /// Also caller-supplied text; this class does no remaining-life calculation.
            /// </summary>
            private string _RemainingLife;
            public string RemainingLife
            {
                get { return _RemainingLife; }
                set
                {
                    if (string.Equals(_RemainingLife, value, StringComparison.Ordinal)) return;
                    _RemainingLife = value;
                    OnPropertyChanged("RemainingLife");
                }
            }

            private string _SyncId;
            /// <summary>
            /// Compared ordinally like the other strings, so a change that only alters letter case
            /// still raises the event.
            /// </summary>
            public string SyncId
            {
                get { return _SyncId; }
                set
                {
                    if (string.Equals(_SyncId, value, StringComparison.Ordinal)) return;
                    _SyncId = value;
                    OnPropertyChanged("SyncId");
                }
            }

            private string _CreatedBy;
            public string CreatedBy
            {
                get { return _CreatedBy; }
                set
                {
                    if (string.Equals(_CreatedBy, value, StringComparison.Ordinal)) return;
                    _CreatedBy = value;
                    OnPropertyChanged("CreatedBy");
                }
            }

            private string _ModifiedBy;
            public string ModifiedBy
            {
                get { return _ModifiedBy; }
                set
                {
                    if (string.Equals(_ModifiedBy, value, StringComparison.Ordinal)) return;
                    _ModifiedBy = value;
                    OnPropertyChanged("ModifiedBy");
                }
            }

            private DateTime _CreatedOn;
            /// <summary>
            /// DateTime equality ignores Kind, as in the inspection class, so switching only the
            /// Kind of an equal-tick value raises nothing.
            /// </summary>
            public DateTime CreatedOn
            {
                get { return _CreatedOn; }
                set
                {
                    if (DateTime.Equals(_CreatedOn, value)) return;
                    _CreatedOn = value;
                    OnPropertyChanged("CreatedOn");
                }
            }

            private DateTime _ModifiedOn;
            /// <summary>
            /// Defaults to DateTime.MinValue until a caller assigns it.
            /// </summary>
            public DateTime ModifiedOn
            {
                get { return _ModifiedOn; }
                set
                {
                    if (DateTime.Equals(_ModifiedOn, value)) return;
                    _ModifiedOn = value;
                    OnPropertyChanged("ModifiedOn");
                }
            }
        }
    }
}
