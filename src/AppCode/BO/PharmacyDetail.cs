/*
 * Declares a type with no members whose only constructor does nothing.
 */
using System.Web;
namespace AppCode.BO
{
    public class PharmacyDetail
    {
        public PharmacyDetail()
        {
        }
    }
}
