/*
 * Declares the data shapes of a pipe-detail list reply. Root wraps a list of PipeDetailsList
 * entries together with a record count, an id, a success flag and error fields, all as plain
 * settable properties with no behaviour of their own.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace VelteVel.APIResponses
{
    /// <summary>
    /// Because the class is internal, these nested shapes are usable only inside this assembly.
    /// </summary>
    internal class PipeDetailResponse
    {
        public PipeDetailResponse() { }

        public class PipeDetailsList
        {
            public int PipeDetailId { get; set; }
            public string PipeOD { get; set; }
            public string Grade { get; set; }
            public string Range { get; set; }
            public string WeightlbOrft { get; set; }
            public string NomWallThickness { get; set; }
            public string ThreadConnections { get; set; }
            public string ToolJointOD { get; set; }
            public int ItemTypeId { get; set; }
            /// <summary>
            /// ItemtypeName and pipeInspectionTools are typed object, so callers must inspect or
            /// cast them before use.
            /// </summary>
            public object ItemtypeName { get; set; }
            public string CreatedBy { get; set; }
            public string ModifiedBy { get; set; }
            public DateTime CreatedOn { get; set; }
            public DateTime ModifiedOn { get; set; }
            public string SyncId { get; set; }
            public object pipeInspectionTools { get; set; }
        }

        public class Root
        {
            public List<PipeDetailsList> PipeDetailsList { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
    }
}
