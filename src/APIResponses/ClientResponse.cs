/*
 * Nested shapes for a client list: ClientData wraps a list of ClientDetails, and each entry holds
 * the client's ID, name, address and location as strings.
 */
using System.Collections.Generic;

namespace VelteVel.APIResponses
{
    static class ClientResponse
    {
        
        public class ClientData
        {
            public List<ClientDetails> Clients { get; set; }
        }
        public class ClientDetails
        {
            public string ClientID { get; set; }
            public string ClientName { get; set; }
            public string ClientAddress { get; set; }
            public string Location { get; set; }
        }

    }
}
