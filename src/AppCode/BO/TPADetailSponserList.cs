using System.Collections.Generic;
using System.Web;
namespace AppCode.BO
{
    public class TPADetailSponserList : List<TPADetailSponser>
    {

    }
    public class TPADetailSponser
    {
    }
}
