/*
 * Holds the shape of rig data: a wrapper around a list of rig records, each naming its client and
 * type by both id and name, plus its location.
 */
using System.Collections.Generic;

namespace VelteVel.APIResponses
{
    static class RigResponse
    {
        public class RigData
        {
            public List<RigDetails> Rigs { get; set; }
        }

        public class RigDetails
        {
            public string RigID { get; set; }
            public int ClientID { get; set; }
            public string ClientName { get; set; }
            public string RigName { get; set; }
            public string RigLocation { get; set; }
            public int RigType { get; set; }
            public string RigTypeName { get; set; }
        }

    }

    
}
