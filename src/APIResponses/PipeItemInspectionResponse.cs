/*
 * Turns a DataTable of pipe item inspection rows into a Root whose Pipe_Item_InspectionscsList
 * holds one change-notifying PipeItemInspectionscsList per row. MapDataTableToRoot walks the rows
 * in table order and reads each column by name. It converts the integer columns with
 * Convert.ToInt32 and the rest with ToString, setting the item's properties through an object
 * initializer before adding it to the list. Every property setter compares the incoming value with
 * its backing field and raises PropertyChanged only when they differ, so a bound view sees later
 * edits but not the initial fill. The mapper sets only the list on Root and leaves its other
 * members at their defaults.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;

namespace VelteVel.APIResponses
{
    /// <summary>
    /// Holds the mapping method and the two nested types it produces; being static, it keeps no
    /// state between calls, so each call builds a fresh Root.
    /// </summary>
    public static class PipeItemInspectionResponse
    {
        /// <summary>
        /// Needs a non-null table; a null argument fails with a NullReferenceException at
        /// dataTable.Rows. Every column named in the initializer must exist, since the DataRow
        /// indexer throws ArgumentException for an unknown column name. An empty table still
        /// returns a Root with an empty, non-null list. A conversion failure on any row leaves the
        /// method with that exception, so the caller gets no partial Root and none of the rows
        /// mapped before it.
        /// </summary>
        public static Root MapDataTableToRoot(DataTable dataTable)
        {
            // Only the list is created here, so the returned Root has IsAdminUser false,
            // TotalRecords 0, Id 0, Success false, and ErrorMessage and Errors null unless the
            // caller sets them afterwards.
            Root root = new Root
            {
                Pipe_Item_InspectionscsList = new ObservableCollection<PipeItemInspectionscsList>()
            };

            // Rows are visited in the table's own order and each becomes exactly one item, so a
            // table with three rows gives a list of Count 3 whose item at index 0 comes from the
            // first row.
            foreach (DataRow row in dataTable.Rows)
            {
                // Assignments run through the setters in written order, raising PropertyChanged
                // with no handler attached yet. A database null comes back from the DataRow
                // indexer as DBNull.Value, not null, so ?. does not stop it and DBNull's ToString
                // yields an empty string. Convert.ToInt32 parses a string such as "42" to 42,
                // rounds a double 2.5 to 2, throws InvalidCastException on DBNull and
                // OverflowException above int.MaxValue. The JobNo column is read twice: a value of
                // 1042 gives JobNo 1042 and JobNumber "1042".
                var item = new PipeItemInspectionscsList
                {
                    PipeItemInspectionId = Convert.ToInt32(row["PipeItemInspectionId"]),
                    SerialNumber = row["SerialNumber"]?.ToString(),
                    BoxCond = row["BoxCond"]?.ToString(),
                    BoxOD = row["BoxOD"]?.ToString(),
                    BoxODText = row["BoxODText"]?.ToString(),
                    BoxToolJointBevelDia = row["BoxToolJointBevelDia"]?.ToString(),
                    BoxToolJointBevelDiaText = row["BoxToolJointBevelDiaText"]?.ToString(),
                    BoxToolJointConnLeng = row["BoxToolJointConnLeng"]?.ToString(),
                    BoxToolJointConnLengText = row["BoxToolJointConnLengText"]?.ToString(),
                    BoxToolJointHBCond = row["BoxToolJointHBCond"]?.ToString(),
                    BoxToolJointMPIUTSlipAndUpset = row["BoxToolJointMPIUTSlipAndUpset"]?.ToString(),
                    BoxToolJointTongSpace = row["BoxToolJointTongSpace"]?.ToString(),
                    BoxToolJointTongSpaceText = row["BoxToolJointTongSpaceText"]?.ToString(),
                    ClientName = row["ClientName"]?.ToString(),
                    Comments = row["Comments"]?.ToString(),
                    CreatedBy = row["CreatedBy"]?.ToString(),
                    CreatedOn = row["CreatedOn"]?.ToString(),
                    Dept = row["Dept"]?.ToString(),
                    DeptText = row["DeptText"]?.ToString(),
                    Diameter = row["Diameter"]?.ToString(),
                    DiameterText = row["DiameterText"]?.ToString(),
                    FinalClass = row["FinalClass"]?.ToString(),
                    Grade = row["Grade"]?.ToString(),
                    HeatCheck = row["HeatCheck"]?.ToString(),
                    ID = row["ID"]?.ToString(),
                    IDCoatingConditior = row["IDCoatingConditior"]?.ToString(),
                    IDText = row["IDText"]?.ToString(),
                    InspectorId = Convert.ToInt32(row["InspectorId"]),
                    ItemtypeId = Convert.ToInt32(row["ItemtypeId"]),
                    JobNo = Convert.ToInt32(row["JobNo"]),
                    JobNumber = row["JobNo"]?.ToString(),
                    Lead = row["Lead"]?.ToString(),
                    LeadText = row["LeadText"]?.ToString(),
                    LenghtInFeet = row["LenghtInFeet"]?.ToString(),
                    LenghtInFeetText = row["LenghtInFeetText"]?.ToString(),
                    ModifiedBy = row["ModifiedBy"]?.ToString(),
                    ModifiedOn = row["ModifiedOn"]?.ToString(),
                    Necklength = row["Necklength"]?.ToString(),
                    NecklengthText = row["NecklengthText"]?.ToString(),
                    NomWallThickness = row["NomWallThickness"]?.ToString(),
                    ODCond_STNS = row["ODCond_STNS"]?.ToString(),
                    PinCond = row["PinCond"]?.ToString(),
                    PinCylDia = row["PinCylDia"]?.ToString(),
                    PinCylDiaText = row["PinCylDiaText"]?.ToString(),
                    PinNoseDia = row["PinNoseDia"]?.ToString(),
                    PinNoseDiaText = row["PinNoseDiaText"]?.ToString(),
                    PinToolJointBevelDia = row["PinToolJointBevelDia"]?.ToString(),
                    PinToolJointBevelDiaText = row["PinToolJointBevelDiaText"]?.ToString(),
                    PinToolJointConnLength = row["PinToolJointConnLength"]?.ToString(),
                    PinToolJointConnLengthText = row["PinToolJointConnLengthText"]?.ToString(),
                    PinToolJointHBCond = row["PinToolJointHBCond"]?.ToString(),
                    PinToolJointMPIUTSlipAndUpset = row["PinToolJointMPIUTSlipAndUpset"]?.ToString(),
                    PinToolJointTongSpace = row["PinToolJointTongSpace"]?.ToString(),
                    PinToolJointTongSpaceText = row["PinToolJointTongSpaceText"]?.ToString(),
                    PipeDetailId = Convert.ToInt32(row["PipeDetailId"]),
                    PipeOD = row["PipeOD"]?.ToString(),
                    Range = row["Range"]?.ToString(),
                    RemWallthick = row["RemWallthick"]?.ToString(),
                    RemWallthickText = row["RemWallthickText"]?.ToString(),
                    RigName = row["RigName"]?.ToString(),
                    ServiceCategoriesId = Convert.ToInt32(row["ServiceCategoriesId"]),
                    ShoulWidth_CBORETHICK = row["ShoulWidth_CBORETHICK"]?.ToString(),
                    ShoulWidth_CBORETHICKText = row["ShoulWidth_CBORETHICKText"]?.ToString(),
                    StandardId = Convert.ToInt32(row["StandardId"]),
                    SubcategoryId = Convert.ToInt32(row["SubcategoryId"]),
                    SyncId = row["SyncId"]?.ToString(),
                    ThreadConnections = row["ThreadConnections"]?.ToString(),
                    WeightlbOrft = row["WeightlbOrft"]?.ToString(),
                    WellId = Convert.ToInt32(row["WellId"]),
                    IsDeleted = Convert.ToInt32(row["IsDeleted"]),
                    WellNUmber = row["WellNUmber"]?.ToString()
                };

                // The item is added only after every column of its row has converted, so a row
                // that throws adds nothing. Add raises CollectionChanged, but nothing can be
                // listening yet because root has not left the method.
                root.Pipe_Item_InspectionscsList.Add(item);
            }

            // The same Root instance that owns the filled collection is handed back, so the caller
            // can bind to Pipe_Item_InspectionscsList directly.
            return root;
        }

        /// <summary>
        /// Envelope around the mapped items; apart from the list, its members are plain
        /// auto-properties with no change notification, so bindings to them do not refresh when
        /// they are reassigned.
        /// </summary>
        public class Root
        {
            /// <summary>
            /// Being an ObservableCollection, later Add, Remove or Clear calls notify bound views;
            /// replacing the whole collection through this setter does not, because Root raises no
            /// PropertyChanged.
            /// </summary>
            public ObservableCollection<PipeItemInspectionscsList> Pipe_Item_InspectionscsList { get; set; }
            public bool IsAdminUser { get; set; }
            /// <summary>
            /// Not derived from the list by the mapper: a table of 5 rows gives a list Count of 5
            /// while TotalRecords stays 0 unless it is assigned.
            /// </summary>
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            /// <summary>
            /// Typed as object, so any value can be stored and a reader must cast or call ToString
            /// to show it.
            /// </summary>
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            /// <summary>
            /// Stays null after mapping, so code that adds to it must create the list first.
            /// </summary>
            public List<object> Errors { get; set; }
        }

        /// <summary>
        /// One inspection item; each public property wraps a private field and notifies through
        /// OnPropertyChanged only when its value actually changes, which keeps bound views from
        /// redrawing on repeated identical writes.
        /// </summary>
        public class PipeItemInspectionscsList : INotifyPropertyChanged
        {
            #region INotifyPropertyChanged

            /// <summary>
            /// Null while nothing is subscribed; handlers attached after MapDataTableToRoot returns
            /// hear only changes made from then on.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// The ?. reads the delegate once before invoking, so a handler removed between the
            /// check and the call cannot cause a NullReferenceException. Being protected virtual, a
            /// subclass can override it to react to or filter notifications. The setters pass names
            /// through nameof, so a renamed property keeps sending its current name.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            #endregion

            // Backing fields
            private int _pipeItemInspectionId;
            /// <summary>
            /// String fields start as null and stay so until a setter runs; after mapping they hold
            /// each column's ToString text, an empty string where the column was null.
            /// </summary>
            private string _serialNumber;
            private string _lenghtInFeet;
            private string _lenghtInFeetText;
            private string _idCoatingConditior;
            /// <summary>
            /// Backs ODCond_STNS even though its name drops the underscore and changes case, so
            /// searches by field name must allow for the difference.
            /// </summary>
            private string _odCondStns;
            private string _remWallthick;
            private string _remWallthickText;
            private string _shoulWidth_CBORETHICK;
            private string _shoulWidth_CBORETHICKText;
            private string _finalClass;
            private string _dept;
            private string _deptText;
            private string _diameter;
            private string _diameterText;
            private string _boxToolJointTongSpace;
            private string _boxToolJointTongSpaceText;
            private string _boxToolJointBevelDia;
            private string _boxToolJointBevelDiaText;
            private string _boxToolJointConnLeng;
            private string _boxToolJointConnLengText;
            private string _boxOD;
            private string _boxODText;
            private string _boxToolJointHBCond;
            private string _heatCheck;
            private string _boxCond;
            private string _boxToolJointMPIUTSlipAndUpset;
            private string _id;
            private string _idText;
            private string _pinToolJointTongSpace;
            private string _pinToolJointTongSpaceText;
            private string _pinToolJointBevelDia;
            private string _pinToolJointBevelDiaText;
            private string _pinToolJointConnLength;
            private string _pinToolJointConnLengthText;
            private string _pinNoseDia;
            private string _pinNoseDiaText;
            private string _pinCylDia;
            private string _pinCylDiaText;
            private string _lead;
            private string _leadText;
            private string _necklength;
            private string _necklengthText;
            private string _pinToolJointHBCond;
            private string _pinCond;
            private string _pinToolJointMPIUTSlipAndUpset;

            /// <summary>
            /// Set from the same JobNo column as _jobNumber, one as a number and one as text;
            /// nothing keeps the two in step after mapping.
            /// </summary>
            private int _jobNo;
            /// <summary>
            /// Declared long, but the mapper fills it through Convert.ToInt32, so values from the
            /// table are limited to the int range before being widened.
            /// </summary>
            private long _inspectorId;
            private int _itemtypeId;
            private int _standardId;
            /// <summary>
            /// Same as _inspectorId: a long field whose mapped value has passed through int, so a
            /// column value of 3000000000 throws OverflowException in the mapper instead of
            /// arriving here.
            /// </summary>
            private long _pipeDetailId;
            private int _subcategoryId;
            private int _serviceCategoriesId;
            private string _comments;
            private string _jobNumber;
            private string _rigName;
            private string _clientName;
            private string _wellNUmber;
            private string _pipeOD;
            private string _grade;
            private string _range;
            private string _weightlbOrft;
            private string _nomWallThickness;
            private string _threadConnections;
            private string _createdOn;
            private string _modifiedOn;
            private string _createdBy;
            private string _modifiedBy;
            /// <summary>
            /// Long field filled through Convert.ToInt32 in the mapper, with the same int-range
            /// limit as the other long ids.
            /// </summary>
            private long _wellId;
            private string _syncId;
            /// <summary>
            /// The mapper reads no column for this field, so it stays null on every mapped item
            /// until something assigns SyncStatus.
            /// </summary>
            private string _syncStatus;
            /// <summary>
            /// An int, not a bool; the mapper's Convert.ToInt32 turns a boolean column true into 1
            /// and false into 0.
            /// </summary>
            private int _isDeleted;

            /// <summary>
            /// Integer setters return early on equal values: setting 7 and then 7 again raises
            /// PropertyChanged once, for the first write only.
            /// </summary>
            public int PipeItemInspectionId
            {
                get => _pipeItemInspectionId;
                set
                {
                    if (_pipeItemInspectionId == value) return;
                    _pipeItemInspectionId = value;
                    OnPropertyChanged(nameof(PipeItemInspectionId));
                }
            }

            /// <summary>
            /// String setters use ordinal comparison, which is case-sensitive and ignores culture.
            /// Changing "A12" to "a12" raises PropertyChanged, null to null does not, and null to
            /// an empty string does because the two are not equal.
            /// </summary>
            public string SerialNumber
            {
                get => _serialNumber;
                set
                {
                    if (string.Equals(_serialNumber, value, StringComparison.Ordinal)) return;
                    _serialNumber = value;
                    OnPropertyChanged(nameof(SerialNumber));
                }
            }

            /// <summary>
            /// Comes from the LenghtInFeet column; the misspelled name must match the column name
            /// exactly, because the mapper looks it up by that literal text.
            /// </summary>
            public string LenghtInFeet
            {
                get => _lenghtInFeet;
                set
                {
                    if (string.Equals(_lenghtInFeet, value, StringComparison.Ordinal)) return;
                    _lenghtInFeet = value;
                    OnPropertyChanged(nameof(LenghtInFeet));
                }
            }

            /// <summary>
            /// Filled from its own column with the Text suffix, independent of LenghtInFeet;
            /// neither setter updates the other, so the pair can disagree if only one is edited.
            /// </summary>
            public string LenghtInFeetText
            {
                get => _lenghtInFeetText;
                set
                {
                    if (string.Equals(_lenghtInFeetText, value, StringComparison.Ordinal)) return;
                    _lenghtInFeetText = value;
                    OnPropertyChanged(nameof(LenghtInFeetText));
                }
            }

            public string IDCoatingConditior
            {
                get => _idCoatingConditior;
                set
                {
                    if (string.Equals(_idCoatingConditior, value, StringComparison.Ordinal)) return;
                    _idCoatingConditior = value;
                    OnPropertyChanged(nameof(IDCoatingConditior));
                }
            }

            /// <summary>
            /// Exposed under a different name from its backing field _odCondStns; the notification
            /// uses the property name, which is what a binding listens for.
            /// </summary>
            public string ODCond_STNS
            {
                get => _odCondStns;
                set
                {
                    if (string.Equals(_odCondStns, value, StringComparison.Ordinal)) return;
                    _odCondStns = value;
                    OnPropertyChanged(nameof(ODCond_STNS));
                }
            }

            public string RemWallthick
            {
                get => _remWallthick;
                set
                {
                    if (string.Equals(_remWallthick, value, StringComparison.Ordinal)) return;
                    _remWallthick = value;
                    OnPropertyChanged(nameof(RemWallthick));
                }
            }

            public string RemWallthickText
            {
                get => _remWallthickText;
                set
                {
                    if (string.Equals(_remWallthickText, value, StringComparison.Ordinal)) return;
                    _remWallthickText = value;
                    OnPropertyChanged(nameof(RemWallthickText));
                }
            }

            /// <summary>
            /// Mapped from a column whose name carries the same underscore and capitals, and the
            /// lookup is by that exact text.
            /// </summary>
            public string ShoulWidth_CBORETHICK
            {
                get => _shoulWidth_CBORETHICK;
                set
                {
                    if (string.Equals(_shoulWidth_CBORETHICK, value, StringComparison.Ordinal)) return;
                    _shoulWidth_CBORETHICK = value;
                    OnPropertyChanged(nameof(ShoulWidth_CBORETHICK));
                }
            }

            public string ShoulWidth_CBORETHICKText
            {
                get => _shoulWidth_CBORETHICKText;
                set
                {
                    if (string.Equals(_shoulWidth_CBORETHICKText, value, StringComparison.Ordinal)) return;
                    _shoulWidth_CBORETHICKText = value;
                    OnPropertyChanged(nameof(ShoulWidth_CBORETHICKText));
                }
            }

            /// <summary>
            /// Holds the column's ToString text, so if the column is numeric the stored form is
            /// whatever that type prints, and comparisons on later writes are made on that text.
            /// </summary>
            public string FinalClass
            {
                get => _finalClass;
                set
                {
                    if (string.Equals(_finalClass, value, StringComparison.Ordinal)) return;
                    _finalClass = value;
                    OnPropertyChanged(nameof(FinalClass));
                }
            }

            public string Dept
            {
                get => _dept;
                set
                {
                    if (string.Equals(_dept, value, StringComparison.Ordinal)) return;
                    _dept = value;
                    OnPropertyChanged(nameof(Dept));
                }
            }

            public string DeptText
            {
                get => _deptText;
                set
                {
                    if (string.Equals(_deptText, value, StringComparison.Ordinal)) return;
                    _deptText = value;
                    OnPropertyChanged(nameof(DeptText));
                }
            }

            /// <summary>
            /// If the source column holds a number, its printed form is what gets stored, so equal
            /// values written differently, such as "5.0" and "5", count as a change and raise
            /// PropertyChanged.
            /// </summary>
            public string Diameter
            {
                get => _diameter;
                set
                {
                    if (string.Equals(_diameter, value, StringComparison.Ordinal)) return;
                    _diameter = value;
                    OnPropertyChanged(nameof(Diameter));
                }
            }

            /// <summary>
            /// Like the other Text properties, filled from a separate column and never derived from
            /// Diameter here.
            /// </summary>
            public string DiameterText
            {
                get => _diameterText;
                set
                {
                    if (string.Equals(_diameterText, value, StringComparison.Ordinal)) return;
                    _diameterText = value;
                    OnPropertyChanged(nameof(DiameterText));
                }
            }

            public string BoxToolJointTongSpace
            {
                get => _boxToolJointTongSpace;
                set
                {
                    if (string.Equals(_boxToolJointTongSpace, value, StringComparison.Ordinal)) return;
                    _boxToolJointTongSpace = value;
                    OnPropertyChanged(nameof(BoxToolJointTongSpace));
                }
            }

            public string BoxToolJointTongSpaceText
            {
                get => _boxToolJointTongSpaceText;
                set
                {
                    if (string.Equals(_boxToolJointTongSpaceText, value, StringComparison.Ordinal)) return;
                    _boxToolJointTongSpaceText = value;
                    OnPropertyChanged(nameof(BoxToolJointTongSpaceText));
                }
            }

            public string BoxToolJointBevelDia
            {
                get => _boxToolJointBevelDia;
                set
                {
                    if (string.Equals(_boxToolJointBevelDia, value, StringComparison.Ordinal)) return;
                    _boxToolJointBevelDia = value;
                    OnPropertyChanged(nameof(BoxToolJointBevelDia));
                }
            }

            public string BoxToolJointBevelDiaText
            {
                get => _boxToolJointBevelDiaText;
                set
                {
                    if (string.Equals(_boxToolJointBevelDiaText, value, StringComparison.Ordinal)) return;
                    _boxToolJointBevelDiaText = value;
                    OnPropertyChanged(nameof(BoxToolJointBevelDiaText));
                }
            }

            public string BoxToolJointConnLeng
            {
                get => _boxToolJointConnLeng;
                set
                {
                    if (string.Equals(_boxToolJointConnLeng, value, StringComparison.Ordinal)) return;
                    _boxToolJointConnLeng = value;
                    OnPropertyChanged(nameof(BoxToolJointConnLeng));
                }
            }

            public string BoxToolJointConnLengText
            {
                get => _boxToolJointConnLengText;
                set
                {
                    if (string.Equals(_boxToolJointConnLengText, value, StringComparison.Ordinal)) return;
                    _boxToolJointConnLengText = value;
                    OnPropertyChanged(nameof(BoxToolJointConnLengText));
                }
            }

            /// <summary>
            /// Each Box measurement has a Text companion filled from its own column; editing BoxOD
            /// leaves BoxODText as it was.
            /// </summary>
            public string BoxOD
            {
                get => _boxOD;
                set
                {
                    if (string.Equals(_boxOD, value, StringComparison.Ordinal)) return;
                    _boxOD = value;
                    OnPropertyChanged(nameof(BoxOD));
                }
            }

            public string BoxODText
            {
                get => _boxODText;
                set
                {
                    if (string.Equals(_boxODText, value, StringComparison.Ordinal)) return;
                    _boxODText = value;
                    OnPropertyChanged(nameof(BoxODText));
                }
            }

            public string BoxToolJointHBCond
            {
                get => _boxToolJointHBCond;
                set
                {
                    if (string.Equals(_boxToolJointHBCond, value, StringComparison.Ordinal)) return;
                    _boxToolJointHBCond = value;
                    OnPropertyChanged(nameof(BoxToolJointHBCond));
                }
            }

            /// <summary>
            /// No Text companion exists for this one, so only this single value is mapped from its
            /// column.
            /// </summary>
            public string HeatCheck
            {
                get => _heatCheck;
                set
                {
                    if (string.Equals(_heatCheck, value, StringComparison.Ordinal)) return;
                    _heatCheck = value;
                    OnPropertyChanged(nameof(HeatCheck));
                }
            }

            public string BoxCond
            {
                get => _boxCond;
                set
                {
                    if (string.Equals(_boxCond, value, StringComparison.Ordinal)) return;
                    _boxCond = value;
                    OnPropertyChanged(nameof(BoxCond));
                }
            }

            public string BoxToolJointMPIUTSlipAndUpset
            {
                get => _boxToolJointMPIUTSlipAndUpset;
                set
                {
                    if (string.Equals(_boxToolJointMPIUTSlipAndUpset, value, StringComparison.Ordinal)) return;
                    _boxToolJointMPIUTSlipAndUpset = value;
                    OnPropertyChanged(nameof(BoxToolJointMPIUTSlipAndUpset));
                }
            }

            /// <summary>
            /// A string filled from the ID column, separate from the integer PipeItemInspectionId;
            /// the two are not linked and can hold unrelated values.
            /// </summary>
            public string ID
            {
                get => _id;
                set
                {
                    if (string.Equals(_id, value, StringComparison.Ordinal)) return;
                    _id = value;
                    OnPropertyChanged(nameof(ID));
                }
            }

            public string IDText
            {
                get => _idText;
                set
                {
                    if (string.Equals(_idText, value, StringComparison.Ordinal)) return;
                    _idText = value;
                    OnPropertyChanged(nameof(IDText));
                }
            }

            /// <summary>
            /// Pin properties mirror the Box ones in shape; each is mapped from its own column and
            /// notifies on its own name.
            /// </summary>
            public string PinToolJointTongSpace
            {
                get => _pinToolJointTongSpace;
                set
                {
                    if (string.Equals(_pinToolJointTongSpace, value, StringComparison.Ordinal)) return;
                    _pinToolJointTongSpace = value;
                    OnPropertyChanged(nameof(PinToolJointTongSpace));
                }
            }

            public string PinToolJointTongSpaceText
            {
                get => _pinToolJointTongSpaceText;
                set
                {
                    if (string.Equals(_pinToolJointTongSpaceText, value, StringComparison.Ordinal)) return;
                    _pinToolJointTongSpaceText = value;
                    OnPropertyChanged(nameof(PinToolJointTongSpaceText));
                }
            }

            public string PinToolJointBevelDia
            {
                get => _pinToolJointBevelDia;
                set
                {
                    if (string.Equals(_pinToolJointBevelDia, value, StringComparison.Ordinal)) return;
                    _pinToolJointBevelDia = value;
                    OnPropertyChanged(nameof(PinToolJointBevelDia));
                }
            }

            public string PinToolJointBevelDiaText
            {
                get => _pinToolJointBevelDiaText;
                set
                {
                    if (string.Equals(_pinToolJointBevelDiaText, value, StringComparison.Ordinal)) return;
                    _pinToolJointBevelDiaText = value;
                    OnPropertyChanged(nameof(PinToolJointBevelDiaText));
                }
            }

            /// <summary>
            /// The property name uses Length where its Box counterpart BoxToolJointConnLeng uses
            /// Leng, and each must match its column name for the mapper's lookup to succeed.
            /// </summary>
            public string PinToolJointConnLength
            {
                get => _pinToolJointConnLength;
                set
                {
                    if (string.Equals(_pinToolJointConnLength, value, StringComparison.Ordinal)) return;
                    _pinToolJointConnLength = value;
                    OnPropertyChanged(nameof(PinToolJointConnLength));
                }
            }

            public string PinToolJointConnLengthText
            {
                get => _pinToolJointConnLengthText;
                set
                {
                    if (string.Equals(_pinToolJointConnLengthText, value, StringComparison.Ordinal)) return;
                    _pinToolJointConnLengthText = value;
                    OnPropertyChanged(nameof(PinToolJointConnLengthText));
                }
            }

            public string PinNoseDia
            {
                get => _pinNoseDia;
                set
                {
                    if (string.Equals(_pinNoseDia, value, StringComparison.Ordinal)) return;
                    _pinNoseDia = value;
                    OnPropertyChanged(nameof(PinNoseDia));
                }
            }

            public string PinNoseDiaText
            {
                get => _pinNoseDiaText;
                set
                {
                    if (string.Equals(_pinNoseDiaText, value, StringComparison.Ordinal)) return;
                    _pinNoseDiaText = value;
                    OnPropertyChanged(nameof(PinNoseDiaText));
                }
            }

            public string PinCylDia
            {
                get => _pinCylDia;
                set
                {
                    if (string.Equals(_pinCylDia, value, StringComparison.Ordinal)) return;
                    _pinCylDia = value;
                    OnPropertyChanged(nameof(PinCylDia));
                }
            }

            public string PinCylDiaText
            {
                get => _pinCylDiaText;
                set
                {
                    if (string.Equals(_pinCylDiaText, value, StringComparison.Ordinal)) return;
                    _pinCylDiaText = value;
                    OnPropertyChanged(nameof(PinCylDiaText));
                }
            }

            public string Lead
            {
                get => _lead;
                set
                {
                    if (string.Equals(_lead, value, StringComparison.Ordinal)) return;
                    _lead = value;
                    OnPropertyChanged(nameof(Lead));
                }
            }

            public string LeadText
            {
                get => _leadText;
                set
                {
                    if (string.Equals(_leadText, value, StringComparison.Ordinal)) return;
                    _leadText = value;
                    OnPropertyChanged(nameof(LeadText));
                }
            }

            public string Necklength
            {
                get => _necklength;
                set
                {
                    if (string.Equals(_necklength, value, StringComparison.Ordinal)) return;
                    _necklength = value;
                    OnPropertyChanged(nameof(Necklength));
                }
            }

            public string NecklengthText
            {
                get => _necklengthText;
                set
                {
                    if (string.Equals(_necklengthText, value, StringComparison.Ordinal)) return;
                    _necklengthText = value;
                    OnPropertyChanged(nameof(NecklengthText));
                }
            }

            /// <summary>
            /// Mapped with ToString like the other condition fields, so a null column gives an
            /// empty string, not null.
            /// </summary>
            public string PinToolJointHBCond
            {
                get => _pinToolJointHBCond;
                set
                {
                    if (string.Equals(_pinToolJointHBCond, value, StringComparison.Ordinal)) return;
                    _pinToolJointHBCond = value;
                    OnPropertyChanged(nameof(PinToolJointHBCond));
                }
            }

            public string PinCond
            {
                get => _pinCond;
                set
                {
                    if (string.Equals(_pinCond, value, StringComparison.Ordinal)) return;
                    _pinCond = value;
                    OnPropertyChanged(nameof(PinCond));
                }
            }

            public string PinToolJointMPIUTSlipAndUpset
            {
                get => _pinToolJointMPIUTSlipAndUpset;
                set
                {
                    if (string.Equals(_pinToolJointMPIUTSlipAndUpset, value, StringComparison.Ordinal)) return;
                    _pinToolJointMPIUTSlipAndUpset = value;
                    OnPropertyChanged(nameof(PinToolJointMPIUTSlipAndUpset));
                }
            }

            /// <summary>
            /// Set by the mapper from the JobNo column through Convert.ToInt32, so a column holding
            /// the text "1042" becomes 1042; text that is not a number throws FormatException in
            /// the mapper.
            /// </summary>
            public int JobNo
            {
                get => _jobNo;
                set
                {
                    if (_jobNo == value) return;
                    _jobNo = value;
                    OnPropertyChanged(nameof(JobNo));
                }
            }

            /// <summary>
            /// The mapper converts through int before widening to long, so a stored id larger than
            /// int.MaxValue cannot reach this property through MapDataTableToRoot.
            /// </summary>
            public long InspectorId
            {
                get => _inspectorId;
                set
                {
                    if (_inspectorId == value) return;
                    _inspectorId = value;
                    OnPropertyChanged(nameof(InspectorId));
                }
            }

            public int ItemtypeId
            {
                get => _itemtypeId;
                set
                {
                    if (_itemtypeId == value) return;
                    _itemtypeId = value;
                    OnPropertyChanged(nameof(ItemtypeId));
                }
            }

            public int StandardId
            {
                get => _standardId;
                set
                {
                    if (_standardId == value) return;
                    _standardId = value;
                    OnPropertyChanged(nameof(StandardId));
                }
            }

            /// <summary>
            /// Same int-then-long path as InspectorId when filled by the mapper.
            /// </summary>
            public long PipeDetailId
            {
                get => _pipeDetailId;
                set
                {
                    if (_pipeDetailId == value) return;
                    _pipeDetailId = value;
                    OnPropertyChanged(nameof(PipeDetailId));
                }
            }

            public int SubcategoryId
            {
                get => _subcategoryId;
                set
                {
                    if (_subcategoryId == value) return;
                    _subcategoryId = value;
                    OnPropertyChanged(nameof(SubcategoryId));
                }
            }

            /// <summary>
            /// Mapped from a column named exactly ServiceCategoriesId; a database null there makes
            /// the mapper throw InvalidCastException.
            /// </summary>
            public int ServiceCategoriesId
            {
                get => _serviceCategoriesId;
                set
                {
                    if (_serviceCategoriesId == value) return;
                    _serviceCategoriesId = value;
                    OnPropertyChanged(nameof(ServiceCategoriesId));
                }
            }

            /// <summary>
            /// Ordinal comparison means even a change in trailing spaces or letter case raises
            /// PropertyChanged.
            /// </summary>
            public string Comments
            {
                get => _comments;
                set
                {
                    if (string.Equals(_comments, value, StringComparison.Ordinal)) return;
                    _comments = value;
                    OnPropertyChanged(nameof(Comments));
                }
            }

            /// <summary>
            /// Text form of the job number taken from the JobNo column, not from a separate
            /// JobNumber column; setting JobNo later does not change it.
            /// </summary>
            public string JobNumber
            {
                get => _jobNumber;
                set
                {
                    if (string.Equals(_jobNumber, value, StringComparison.Ordinal)) return;
                    _jobNumber = value;
                    OnPropertyChanged(nameof(JobNumber));
                }
            }

            public string RigName
            {
                get => _rigName;
                set
                {
                    if (string.Equals(_rigName, value, StringComparison.Ordinal)) return;
                    _rigName = value;
                    OnPropertyChanged(nameof(RigName));
                }
            }

            public string ClientName
            {
                get => _clientName;
                set
                {
                    if (string.Equals(_clientName, value, StringComparison.Ordinal)) return;
                    _clientName = value;
                    OnPropertyChanged(nameof(ClientName));
                }
            }

            /// <summary>
            /// The name's capitalization must match the WellNUmber column exactly, since the mapper
            /// reads the column by that literal name.
            /// </summary>
            public string WellNUmber
            {
                get => _wellNUmber;
                set
                {
                    if (string.Equals(_wellNUmber, value, StringComparison.Ordinal)) return;
                    _wellNUmber = value;
                    OnPropertyChanged(nameof(WellNUmber));
                }
            }

            public string PipeOD
            {
                get => _pipeOD;
                set
                {
                    if (string.Equals(_pipeOD, value, StringComparison.Ordinal)) return;
                    _pipeOD = value;
                    OnPropertyChanged(nameof(PipeOD));
                }
            }

            public string Grade
            {
                get => _grade;
                set
                {
                    if (string.Equals(_grade, value, StringComparison.Ordinal)) return;
                    _grade = value;
                    OnPropertyChanged(nameof(Grade));
                }
            }

            public string Range
            {
                get => _range;
                set
                {
                    if (string.Equals(_range, value, StringComparison.Ordinal)) return;
                    _range = value;
                    OnPropertyChanged(nameof(Range));
                }
            }

            public string WeightlbOrft
            {
                get => _weightlbOrft;
                set
                {
                    if (string.Equals(_weightlbOrft, value, StringComparison.Ordinal)) return;
                    _weightlbOrft = value;
                    OnPropertyChanged(nameof(WeightlbOrft));
                }
            }

            public string NomWallThickness
            {
                get => _nomWallThickness;
                set
                {
                    if (string.Equals(_nomWallThickness, value, StringComparison.Ordinal)) return;
                    _nomWallThickness = value;
                    OnPropertyChanged(nameof(NomWallThickness));
                }
            }

            public string ThreadConnections
            {
                get => _threadConnections;
                set
                {
                    if (string.Equals(_threadConnections, value, StringComparison.Ordinal)) return;
                    _threadConnections = value;
                    OnPropertyChanged(nameof(ThreadConnections));
                }
            }

            /// <summary>
            /// Stored as text: a DateTime column arrives as DateTime.ToString output, which follows
            /// the current culture's format, so the same moment can read differently on machines
            /// with different culture settings.
            /// </summary>
            public string CreatedOn
            {
                get => _createdOn;
                set
                {
                    if (string.Equals(_createdOn, value, StringComparison.Ordinal)) return;
                    _createdOn = value;
                    OnPropertyChanged(nameof(CreatedOn));
                }
            }

            /// <summary>
            /// Like CreatedOn, holds the column's printed text; a null column gives an empty
            /// string, so the value is never compared or sorted as a date here.
            /// </summary>
            public string ModifiedOn
            {
                get => _modifiedOn;
                set
                {
                    if (string.Equals(_modifiedOn, value, StringComparison.Ordinal)) return;
                    _modifiedOn = value;
                    OnPropertyChanged(nameof(ModifiedOn));
                }
            }

            public string CreatedBy
            {
                get => _createdBy;
                set
                {
                    if (string.Equals(_createdBy, value, StringComparison.Ordinal)) return;
                    _createdBy = value;
                    OnPropertyChanged(nameof(CreatedBy));
                }
            }

            public string ModifiedBy
            {
                get => _modifiedBy;
                set
                {
                    if (string.Equals(_modifiedBy, value, StringComparison.Ordinal)) return;
                    _modifiedBy = value;
                    OnPropertyChanged(nameof(ModifiedBy));
                }
            }

            /// <summary>
            /// Long property filled through Convert.ToInt32 by the mapper, so mapped values fit in
            /// int.
            /// </summary>
            public long WellId
            {
                get => _wellId;
                set
                {
                    if (_wellId == value) return;
                    _wellId = value;
                    OnPropertyChanged(nameof(WellId));
                }
            }

            /// <summary>
            /// Read with ToString, so whatever type the SyncId column has is reduced to its printed
            /// text.
            /// </summary>
            public string SyncId
            {
                get => _syncId;
                set
                {
                    if (string.Equals(_syncId, value, StringComparison.Ordinal)) return;
                    _syncId = value;
                    OnPropertyChanged(nameof(SyncId));
                }
            }

            /// <summary>
            /// The only property the mapper leaves untouched; it keeps its null default until
            /// assigned.
            /// </summary>
            public string SyncStatus
            {
                get => _syncStatus;
                set
                {
                    if (string.Equals(_syncStatus, value, StringComparison.Ordinal)) return;
                    _syncStatus = value;
                    OnPropertyChanged(nameof(SyncStatus));
                }
            }

            /// <summary>
            /// Integer flag: the mapper maps a column value of 1 to 1 and a boolean true to 1.
            /// Setting it to the value it already holds raises nothing.
            /// </summary>
            public int IsDeleted
            {
                get => _isDeleted;
                set
                {
                    if (_isDeleted == value) return;
                    _isDeleted = value;
                    OnPropertyChanged(nameof(IsDeleted));
                }
            }
        }
    }
}
