/*
 * Turns a table of operational-data rows and an optional table of their measurement rows into one
 * Root object of change-notifying records. MapDataTableToRoot walks the first table once and
 * builds an OperationalData for each row. It then pulls that record's measurements out of the
 * second table by matching LocalOperationalDataId. Both record types raise PropertyChanged only
 * when a setter receives a different value, and their lists are ObservableCollections, so bound
 * views can follow edits and additions. LocalOperationalDataId on the parent and LocalODMId on the
 * child carry JsonIgnore, so Newtonsoft.Json leaves them out of payloads.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace VelteVel.APIResponses
{
    public static class OperationalDataResponse
    {
        /// <summary>
        /// dataTable must not be null, but measurementTable may be, and then every record gets an
        /// empty measurement list. Each column named below must exist in its table, because the
        /// DataRow indexer throws on an unknown column name.
        /// </summary>
        public static Root MapDataTableToRoot(DataTable dataTable, DataTable measurementTable)
        {
            // Apart from the list and the count, the Root fields are fixed here: IsAdminUser is
            // false, Id is 0, Success is true, Errors is empty and ErrorMessage stays null.
            // TotalRecords is read from the row count before the loop, and the loop adds one
            // record per row, so 3 rows give 3 records and TotalRecords 3.
            var root = new Root
            {
                OperDataList = new ObservableCollection<OperationalData>(),
                IsAdminUser = false,
                TotalRecords = dataTable.Rows.Count,
                Id = 0,
                Success = true,
                Errors = new List<object>()
            };

            foreach (DataRow row in dataTable.Rows)
            {
                // The new measurement collection replaces the one made by the field initializer.
                // No handler is attached yet, so the PropertyChanged that the setter raises
                // reaches nobody.
                var operData = new OperationalData
                {
                    LocalOperationalDataId = row["LocalOperationalDataId"] != DBNull.Value ? Convert.ToInt32(row["LocalOperationalDataId"]) : 0,
                    OperationalDataId = row["OperationalDataId"] != DBNull.Value ? Convert.ToInt32(row["OperationalDataId"]) : 0,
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
                    OperationalDataMeasurement = new ObservableCollection<OperationalDataMeasurement>()
                };

                // Measurements are looked up only when the table exists and the record's local id
                // is positive. A record whose LocalOperationalDataId was DBNull (mapped to 0) or
                // is negative gets none.
                if (measurementTable != null)
                {
                    if (operData.LocalOperationalDataId > 0)
                    {
                        // The formatted filter for id 7 reads "LocalOperationalDataId = 7", and
                        // Select returns the matching rows. The filter runs once per parent
                        // record, and it throws if the measurement table lacks that column.
                        foreach (DataRow measRow in measurementTable.Select(string.Format("LocalOperationalDataId = {0}", operData.LocalOperationalDataId)))
                        {
                            // Only the columns listed here are copied. The measurement's
                            // LocalOperationalDataId and IsDeleted keep their default of 0.
                            // OperationalDataId comes from the measurement row's own column, not
                            // from the parent.
                            operData.OperationalDataMeasurement.Add(new OperationalDataMeasurement
                            {
                                LocalODMId = measRow["LocalODMId"] != DBNull.Value ? Convert.ToInt32(measRow["LocalODMId"]) : 0,
                                ODMId = measRow["ODMId"] != DBNull.Value ? Convert.ToInt32(measRow["ODMId"]) : 0,
                                OperationalDataId = measRow["OperationalDataId"] != DBNull.Value ? Convert.ToInt32(measRow["OperationalDataId"]) : 0,
                                ExtDiameter = measRow["ExtDiameter"]?.ToString(),
                                TNominal = measRow["TNominal"]?.ToString(),
                                TMinimum = measRow["TMinimum"]?.ToString(),         
                                CreatedBy = measRow["CreatedBy"]?.ToString(),
                                ModifiedBy = measRow["ModifiedBy"]?.ToString(),
                                CreatedOn = measRow["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(measRow["CreatedOn"]) : DateTime.MinValue,
                                ModifiedOn = measRow["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(measRow["ModifiedOn"]) : DateTime.MinValue,
                                SyncId = measRow["SyncId"]?.ToString()
                            });
                        }
                    }
                }
                // Records are added in the row order of dataTable.
                root.OperDataList.Add(operData);
            }
            return root;
        }

        /// <summary>
        /// Each setter follows one pattern: it returns early when the new value equals the current
        /// one, and otherwise stores it and raises PropertyChanged with the property's name.
        /// Strings are compared ordinally, so changing "abc" to "ABC" counts as a change.
        /// </summary>
        public class OperationalData : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// The null-conditional call makes raising with no subscribers do nothing, and the
            /// virtual member lets a subclass intercept every notification.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

            private int localOperationalDataId;
            /// <summary>
            /// JsonIgnore keeps this id out of serialized JSON, and it stays 0 after
            /// deserialization. The mapper uses it as the key to find measurement rows, while
            /// OperationalDataId below is serialized.
            /// </summary>
            [JsonIgnore] public int LocalOperationalDataId { get => localOperationalDataId; set { if (localOperationalDataId == value) return; localOperationalDataId = value; OnPropertyChanged(nameof(LocalOperationalDataId)); } }

            private int operationalDataId;
            public int OperationalDataId { get => operationalDataId; set { if (operationalDataId == value) return; operationalDataId = value; OnPropertyChanged(nameof(OperationalDataId)); } }

            private string material;
            public string Material { get => material; set { if (string.Equals(material, value, StringComparison.Ordinal)) return; material = value; OnPropertyChanged(nameof(Material)); } }

            private string jointEfficiency;
            public string JointEfficiency { get => jointEfficiency; set { if (string.Equals(jointEfficiency, value, StringComparison.Ordinal)) return; jointEfficiency = value; OnPropertyChanged(nameof(JointEfficiency)); } }

            private string temperature;
            public string Temperature { get => temperature; set { if (string.Equals(temperature, value, StringComparison.Ordinal)) return; temperature = value; OnPropertyChanged(nameof(Temperature)); } }

            private string totalOperLife;
            public string TotalOperLife { get => totalOperLife; set { if (string.Equals(totalOperLife, value, StringComparison.Ordinal)) return; totalOperLife = value; OnPropertyChanged(nameof(TotalOperLife)); } }

            private string tAdmissive;
            public string TAdmissive { get => tAdmissive; set { if (string.Equals(tAdmissive, value, StringComparison.Ordinal)) return; tAdmissive = value; OnPropertyChanged(nameof(TAdmissive)); } }

            private string operateTime;
            public string OperateTime { get => operateTime; set { if (string.Equals(operateTime, value, StringComparison.Ordinal)) return; operateTime = value; OnPropertyChanged(nameof(OperateTime)); } }

            private string pmta;
            public string PMTA { get => pmta; set { if (string.Equals(pmta, value, StringComparison.Ordinal)) return; pmta = value; OnPropertyChanged(nameof(PMTA)); } }

            private string createdBy;
            public string CreatedBy { get => createdBy; set { if (string.Equals(createdBy, value, StringComparison.Ordinal)) return; createdBy = value; OnPropertyChanged(nameof(CreatedBy)); } }

            private string modifiedBy;
            public string ModifiedBy { get => modifiedBy; set { if (string.Equals(modifiedBy, value, StringComparison.Ordinal)) return; modifiedBy = value; OnPropertyChanged(nameof(ModifiedBy)); } }

            private DateTime createdOn;
            /// <summary>
            /// DateTime.Equals compares ticks only, so assigning the same instant with a different
            /// Kind raises no notification.
            /// </summary>
            public DateTime CreatedOn { get => createdOn; set { if (DateTime.Equals(createdOn, value)) return; createdOn = value; OnPropertyChanged(nameof(CreatedOn)); } }

            private DateTime modifiedOn;
            public DateTime ModifiedOn { get => modifiedOn; set { if (DateTime.Equals(modifiedOn, value)) return; modifiedOn = value; OnPropertyChanged(nameof(ModifiedOn)); } }

            private string syncId;
            public string SyncId { get => syncId; set { if (string.Equals(syncId, value, StringComparison.Ordinal)) return; syncId = value; OnPropertyChanged(nameof(SyncId)); } }

            /// <summary>
            /// MapDataTableToRoot never sets SyncStatus, so mapped records start with it null.
            /// </summary>
            private string syncStatus;
            public string SyncStatus
            {
                get => syncStatus;
                set
                {
                    if (string.Equals(syncStatus, value, StringComparison.Ordinal))
                        return;
                    syncStatus = value;
                    OnPropertyChanged(nameof(SyncStatus));
                }
            }

            /// <summary>
            /// The field starts with an empty collection, so the getter is non-null even on objects
            /// the mapper did not build. For collections the Equals check compares references, so
            /// only assigning a different instance raises a notification. Adding or removing items
            /// is reported through the collection's own CollectionChanged.
            /// </summary>
            private ObservableCollection<OperationalDataMeasurement> measurements = new ObservableCollection<OperationalDataMeasurement>();
            public ObservableCollection<OperationalDataMeasurement> OperationalDataMeasurement
            {
                get => measurements;
                set { if (Equals(measurements, value)) return; measurements = value; OnPropertyChanged(nameof(OperationalDataMeasurement)); }
            }
        }

        /// <summary>
        /// Holds one measurement row, using the same compare-then-notify setters as the parent
        /// record.
        /// </summary>
        public class OperationalDataMeasurement : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

            private int odmId;
            public int ODMId { get => odmId; set { if (odmId == value) return; odmId = value; OnPropertyChanged(nameof(ODMId)); } }

            private int localODMId;
            /// <summary>
            /// Only this local id is JsonIgnored here. LocalOperationalDataId and IsDeleted below
            /// are serialized, and IsDeleted is held as an int rather than a bool.
            /// </summary>
            [JsonIgnore] public int LocalODMId { get => localODMId; set { if (localODMId == value) return; localODMId = value; OnPropertyChanged(nameof(LocalODMId)); } }

            private int operationalDataId;
            public int OperationalDataId { get => operationalDataId; set { if (operationalDataId == value) return; operationalDataId = value; OnPropertyChanged(nameof(OperationalDataId)); } }

            private int localOperationalDataId;
            public int LocalOperationalDataId { get => localOperationalDataId; set { if (localOperationalDataId == value) return; localOperationalDataId = value; OnPropertyChanged(nameof(LocalOperationalDataId)); } }

            private int isDeleted;
            public int IsDeleted { get => isDeleted; set { if (isDeleted == value) return; isDeleted = value; OnPropertyChanged(nameof(IsDeleted)); } }

            private string extDiameter;
            public string ExtDiameter { get => extDiameter; set { if (string.Equals(extDiameter, value, StringComparison.Ordinal)) return; extDiameter = value; OnPropertyChanged(nameof(ExtDiameter)); } }

            private string tNominal;
            public string TNominal { get => tNominal; set { if (string.Equals(tNominal, value, StringComparison.Ordinal)) return; tNominal = value; OnPropertyChanged(nameof(TNominal)); } }

            private string tMinimum;
            public string TMinimum { get => tMinimum; set { if (string.Equals(tMinimum, value, StringComparison.Ordinal)) return; tMinimum = value; OnPropertyChanged(nameof(TMinimum)); } }

            private string createdBy;
            public string CreatedBy { get => createdBy; set { if (string.Equals(createdBy, value, StringComparison.Ordinal)) return; createdBy = value; OnPropertyChanged(nameof(CreatedBy)); } }

            private string modifiedBy;
            public string ModifiedBy { get => modifiedBy; set { if (string.Equals(modifiedBy, value, StringComparison.Ordinal)) return; modifiedBy = value; OnPropertyChanged(nameof(ModifiedBy)); } }

            private DateTime createdOn;
            public DateTime CreatedOn { get => createdOn; set { if (DateTime.Equals(createdOn, value)) return; createdOn = value; OnPropertyChanged(nameof(CreatedOn)); } }

            private DateTime modifiedOn;
            public DateTime ModifiedOn { get => modifiedOn; set { if (DateTime.Equals(modifiedOn, value)) return; modifiedOn = value; OnPropertyChanged(nameof(ModifiedOn)); } }

            private string syncId;
            public string SyncId { get => syncId; set { if (string.Equals(syncId, value, StringComparison.Ordinal)) return; syncId = value; OnPropertyChanged(nameof(SyncId)); } }
        }

        /// <summary>
        /// The mapper returns this wrapper. ErrorMessage and the Errors items are typed object, so
        /// they can hold any value.
        /// </summary>
        public class Root
        {
            public ObservableCollection<OperationalData> OperDataList { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
    }
}
