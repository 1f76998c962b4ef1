/*
 * Defines a detail type with no members and a List-derived collection of it whose constructor does
 * nothing.
 */
using System.Collections.Generic;
using System.Web;
namespace AppCode.BO
{
    public class HSNDetailList : List<HSNDetail>
    {
        public HSNDetailList()
        {

        }
    }
    public class HSNDetail
    {
    }
}
