/*
 * Holds an inspector query result. Root carries a list of InspectorList entries along with a total
 * count, an Id, a success flag and error details. Several members are typed object, so no
 * particular shape is enforced on them.
 */
using System.Collections.Generic;

namespace VelteVel.APIResponses
{
    class InspectorResponse
    {
        public class InspectorList
        {
            public int InspectorId { get; set; }
            public string InspectorName { get; set; }
            public string EmailAddress { get; set; }
            public string Qualification { get; set; }
            public string SignatureUrl { get; set; }
            public object SignatureBase64 { get; set; }
            public object Certificates { get; set; }
            public string SignatureThumbnailUrl { get; set; }
            public object PdfCVCertFileName { get; set; }
            public object PdfCVCertFilePath { get; set; }
            public object PdfCVCertBase64 { get; set; }
            public object Archive { get; set; }
        }

        public class Root
        {
            public List<InspectorList> inspectorList { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            /// <summary>
            /// Success, ErrorMessage and Errors are separate members, and nothing in this type
            /// keeps them consistent with one another.
            /// </summary>
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }

    }
}
