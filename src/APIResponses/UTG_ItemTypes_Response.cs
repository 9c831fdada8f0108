/*
 * Turns the rows of a DataTable into item type objects that report their own property changes, and
 * gathers them into a Root that also has response fields. MapDataTableToRoot walks the rows in
 * order, converts each named column to the matching property, and appends the result to
 * Root.ItemTypes. Each property setter stores a value only when it differs from the current one
 * and then raises PropertyChanged, so bound views refresh only on real changes. JSON attributes
 * rename the creator and modifier fields and leave Id out of serialization.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Data;
using Newtonsoft.Json;

namespace VelteVel.APIResponses
{
    public class UTG_ItemTypes_Response
    {
        /// <summary>
        /// Needs the columns Id, ItemTypeID, Name, CategoryTypeId, CategoryId, IsContainsSections,
        /// CreatedOn, ModifiedOn, CreatedById, ModifiedById and SyncId, and a missing column
        /// throws. An empty table yields a Root with an empty ItemTypes collection.
        /// </summary>
        public static Root MapDataTableToRoot(DataTable dataTable)
        {
            // Only ItemTypes is set here, so TotalRecords, Id, Success, IsAdminUser, ErrorMessage
            // and Errors keep their default values for the caller to fill.
            Root response = new Root
            {
                ItemTypes = new ObservableCollection<UTG_ItemTypes>()
            };

            foreach (DataRow row in dataTable.Rows)
            {

                // Numeric, boolean and date columns go through Convert, which throws on a DBNull
                // value. Text columns use ToString, which turns DBNull into an empty string
                // instead of null. IsUpdated has no column and stays 0.
                UTG_ItemTypes_Response.UTG_ItemTypes utgTypes = new UTG_ItemTypes
                {
                    Id = Convert.ToInt32(row["Id"]),
                    ItemTypeID = Convert.ToInt32(row["ItemTypeID"]),
                    Name = row["Name"].ToString(),
                    CategoryTypeId = Convert.ToInt32(row["CategoryTypeId"]),
                    CategoryId = Convert.ToInt32(row["CategoryId"]),
                    IsContainsSections = Convert.ToBoolean(row["IsContainsSections"]),
                    CreatedOn = Convert.ToDateTime(row["CreatedOn"]),
                    ModifiedOn = Convert.ToDateTime(row["ModifiedOn"]),
                    CreatedBy = row["CreatedById"].ToString(),
                    ModifiedBy = row["ModifiedById"].ToString(),
                    SyncId = row["SyncId"].ToString()
                };
                response.ItemTypes.Add(utgTypes);
            }
            return response;
        }

        /// <summary>
        /// Every setter compares before it assigns, so setting Name from "Pipe" to "Pipe" raises no
        /// event. Setting it from "pipe" to "Pipe" does raise one, because strings are compared
        /// ordinally.
        /// </summary>
        public class UTG_ItemTypes:INotifyPropertyChanged

        {
            private int id;
            private int itemTypeId;
            private string name;
            private int categoryTypeId;
            private int categoryId;
            private int isUpdated;
            private bool isContainsSections;
            private DateTime createdOn;
            private DateTime modifiedOn;
            private string createdBy;
            private string modifiedBy;
            private string syncId;

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Raises PropertyChanged with the given name; with no subscribers, the
            /// null-conditional call does nothing. Because it is virtual, it can be overridden to
            /// act on every change.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            /// <summary>
            /// Newtonsoft.Json skips Id both when serializing and when deserializing, so JSON never
            /// carries its value.
            /// </summary>
            [JsonIgnore]
            public int Id
            {
                get { return id; }
                set
                {
                    if (id != value)
                    {                        
                        id = value;
                        OnPropertyChanged(nameof(Id));
                    }
                }
            }
            public int ItemTypeID
            {
                get { return itemTypeId; }
                set
                {
                    if (itemTypeId != value)
                    {                        
                        itemTypeId = value;
                        OnPropertyChanged(nameof(ItemTypeID));
                    }
                }
            }
            public string Name
            {
                get { return name; }
                set
                {
                    if (!string.Equals(name, value, StringComparison.Ordinal))
                    {                        
                        name = value;
                        OnPropertyChanged(nameof(Name));
                    }
                }
            }
            public int CategoryTypeId
            {
                get { return categoryTypeId; }
                set
                {
                    if (categoryTypeId != value)
                    {                        
                        categoryTypeId = value;
                        OnPropertyChanged(nameof(CategoryTypeId));
                    }
                }
            }
            public int CategoryId
            {
                get { return categoryId; }
                set
                {
                    if (categoryId != value)
                    {                        
                        categoryId = value;
                        OnPropertyChanged(nameof(CategoryId));
                    }
                }
            }
            /// <summary>
            /// IsUpdated is an int, not a bool, and no mapping in this file sets it.
            /// </summary>
            public int IsUpdated
            {
                get { return isUpdated; }
                set
                {
                    if (isUpdated != value)
                    {                        
                        isUpdated = value;
                        OnPropertyChanged(nameof(IsUpdated));
                    }
                }
            }
            public bool IsContainsSections
            {
                get { return isContainsSections; }
                set
                {
                    if (isContainsSections != value)
                    {                        
                        isContainsSections = value;
                        OnPropertyChanged(nameof(IsContainsSections));
                    }
                }
            }
            public DateTime CreatedOn
            {
                get { return createdOn; }
                set
                {
                    // DateTime.Equals compares tick counts and ignores Kind, so a UTC value and a
                    // local value with the same ticks count as equal and raise no event.
                    if (!DateTime.Equals(createdOn, value))
                    {                        
                        createdOn = value;
                        OnPropertyChanged(nameof(CreatedOn));
                    }
                }
            }
            public DateTime ModifiedOn
            {
                get { return modifiedOn; }
                set
                {
                    if (!DateTime.Equals(modifiedOn, value))
                    {                        
                        modifiedOn = value;
                        OnPropertyChanged(nameof(ModifiedOn));
                    }
                }
            }
            /// <summary>
            /// JSON reads and writes this property as CreatedById, the same name as the column the
            /// mapping reads, while code uses CreatedBy.
            /// </summary>
            [JsonProperty("CreatedById")]
            public string CreatedBy
            {
                get { return createdBy; }
                set
                {
                    if (!string.Equals(createdBy, value, StringComparison.Ordinal))
                    {                        
                        createdBy = value;
                        OnPropertyChanged(nameof(CreatedBy));
                    }
                }
            }
            /// <summary>
            /// Renamed the same way as CreatedBy: both the JSON key and the column are
            /// ModifiedById.
            /// </summary>
            [JsonProperty("ModifiedById")]
            public string ModifiedBy
            {
                get { return modifiedBy; }
                set
                {
                    if (!string.Equals(modifiedBy, value, StringComparison.Ordinal))
                    {                        
                        modifiedBy = value;
                        OnPropertyChanged(nameof(ModifiedBy));
                    }
                }
            }
            /// <summary>
            /// SyncId is held as a string, so the mapping stores whatever type the column holds in
            /// its text form.
            /// </summary>
            public string SyncId
            {
                get { return syncId; }
                set
                {
                    if (!string.Equals(syncId, value, StringComparison.Ordinal))
                    {                        
                        syncId = value;
                        OnPropertyChanged(nameof(SyncId));
                    }
                }
            }
        }
        /// <summary>
        /// ItemTypes is an ObservableCollection, so adding or removing items notifies bound lists.
        /// Edits inside an item are reported by that item's own PropertyChanged.
        /// </summary>
        public class Root
        {
            public ObservableCollection<UTG_ItemTypes> ItemTypes { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
    }
}
