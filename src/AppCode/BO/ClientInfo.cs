/*
 * Holds a client's ID, centre ID and name, plus a typed list of such clients.
 */
using System.Collections.Generic;
namespace AppCode.BO
{
    public class ClientInfoDetail
    {
        public int ClientID { get; set; }
        public int CentreID { get; set; }
        public string ClientName { get; set; }
    }
    public class ClientInfoDetailList : List<ClientInfoDetail>
    { }
}
