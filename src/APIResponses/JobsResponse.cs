/*
 * Shapes a jobs list: JobsData wraps JobsDetails entries, and each entry combines numeric job,
 * status, rig and stage codes with string descriptions and names.
 */
using System.Collections.Generic;

namespace VelteVel.APIResponses
{
    static class JobsResponse
    {
        public class JobsData
        {
            public List<JobsDetails> Jobs { get; set; }
        }

        public class JobsDetails
        {
            public int JobNo { get; set; }
            public string JobNumber { get; set; }
            public string JobDescription { get; set; }
            public int JobStatus { get; set; }
            public int RigID { get; set; }
            public string Rig { get; set; }
            /// <summary>
            /// Dates here are plain strings, so this type does no parsing or format checking on
            /// them.
            /// </summary>
            public string InspectionDate { get; set; }
            public string NextInspection { get; set; }
            public int CurrentStage { get; set; }
            public string CreatedOn { get; set; }
            public string ModifiedOn { get; set; }
            public string CreatedBy { get; set; }
            public string ModifiedBy { get; set; }
            public string Client { get; set; }
        }
    }
}
