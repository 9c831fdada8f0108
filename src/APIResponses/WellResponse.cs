/*
 * Turns a DataTable of well rows into a Root response whose WellList holds one entry per row, in
 * table order. MapDataTableToRoot copies only the WellNUmber column, as text, into each entry.
 * Every other WellList field, and every Root field except WellList, keeps its default value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace VelteVel.APIResponses
{
    // Helper class to map a DataTable to the Root class for Well API
    public class WellResponse
    {
        public static Root MapDataTableToRoot(DataTable dataTable)
        {
            var root = new Root
            {
                WellList = new ObservableCollection<WellList>()
            };

            // An empty table yields an empty, non-null WellList. A table without a WellNUmber
            // column makes the row indexer throw.
            foreach (DataRow row in dataTable.Rows)
            {
                var well = new WellList
                {
                    // Existing columns
                    WellNUmber = row["WellNUmber"].ToString(),
                };

                root.WellList.Add(well);
            }

            return root;
        }

        /// <summary>
        /// The mapper leaves TotalRecords at 0, Success false and Errors null; callers must set
        /// them.
        /// </summary>
        public class Root
        {
            public ObservableCollection<WellList> WellList { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }

        public class WellList
        {
            public int WellId { get; set; }
            public string WellNUmber { get; set; }
            public int RigId { get; set; }
            public int ClientID { get; set; }
            public string ClientName { get; set; }
            public object RigName { get; set; }
            public DateTime CreatedOn { get; set; }
            public DateTime ModifiedOn { get; set; }
            public string CreatedBy { get; set; }
            public string ModifiedBy { get; set; }
            public int ItemCount { get; set; }
            public string SyncId { get; set; }
        }
    }
}
