/*
 * Declares the data shapes of an inspection-tool list reply. Root carries a list of InspectionList
 * entries plus a count, an id, a success flag and error fields, all as plain settable properties.
 */
using System;
using System.Collections.Generic;

namespace VelteVel.APIResponses
{
    public class PipeInspectionToolsResponse
    {
        /// <summary>
        /// The outer class holds no data, and its nested types can be created without an outer
        /// instance.
        /// </summary>
        public PipeInspectionToolsResponse() { }

        public class Root
        {
            public List<InspectionList> PipeInspectionToolList { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }

        public class InspectionList
        {
            public int InspectionToolId { get; set; }
            public string Name { get; set; }
            public string SerialNumber { get; set; }
            public string Model { get; set; }
            public string CreatedBy { get; set; }
            public string ModifiedBy { get; set; }
            public DateTime CreatedOn { get; set; }
            public DateTime ModifiedOn { get; set; }
            public string SyncId { get; set; }
        }
    }
}
