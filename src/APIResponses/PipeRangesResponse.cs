/*
 * Shapes a response that returns pipe range records with a total count, an id, and success and
 * error fields. The nested classes only hold data and do no work.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace VelteVel.APIResponses
{
    public class PipeRangesResponse
    {
        public class Root
        {
            public ObservableCollection<PipeRangesList> PipeRangesList { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }

        public class PipeRangesList
        {
            public int PipeRangeId { get; set; }
            public string FieldName { get; set; }
            /// <summary>
            /// Range bounds are kept as strings, so callers must parse them before any numeric
            /// comparison.
            /// </summary>
            public string MinRange { get; set; }
            public string MaxRange { get; set; }
            public int PipeDetailId { get; set; }
            public string DisplayName { get; set; }
            public int OrderBy { get; set; }
        }
    }

}
