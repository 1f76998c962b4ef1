/*
 * Guards for web requests check the session state or database rows of the logged-in user and
 * return true or false. CheckUserMachine, CheckSession and CheckStudentSession also act on
 * failure: they clear the response, set status 403 and write a logout URL as the body. Callers
 * that get false should therefore stop their own output. HasRight and CheckApiUser only return a
 * result and leave the response alone.
 */
using AppCode;
using Security.BusinessObjects;
using System.Data.SqlClient;
using System.Web;

namespace Security.BusinessLogic.UserAccess
{
    public class UserSession
    {
        public static bool CheckUserMachine(string usermachine)
        {
            string query = "select usermachine from Chat_OnlineUserDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "'";
            string mac = VeltaVex.AlertMessage.Get_details(query);
            // The stored value goes through Decrypt before the comparison, so the argument must be
            // the plain form. The match is an exact, case-sensitive string comparison.
            if (VeltaVex.AlertMessage.Decrypt(mac) == usermachine)
            {
                return true;
            }
            else
            {
                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.StatusCode = 403;
                // The body is the resolved Default.aspx path plus a query string, not a redirect.
                // The cast needs the current handler to be a Control such as a Page; otherwise it
                // throws InvalidCastException.
                HttpContext.Current.Response.Write(((System.Web.UI.Control)HttpContext.Current.Handler).ResolveUrl("~/Default.aspx") + "?logout&Session Expired");
                return false;
            }
        }
        public static bool CheckSession()
        {
            if (HttpContext.Current.Session["UserLogin"] != null)
            {
                return true;
            }
            else
            {
                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.StatusCode = 403;
                HttpContext.Current.Response.Write(((System.Web.UI.Control)HttpContext.Current.Handler).ResolveUrl("~/Default.aspx") + "?logout&Session Expired");
                return false;
            }
        }
        public static bool HasRight(string Path, string Right)
        {
            // UserType 0 checks rights granted to the role; any other value checks rights granted
            // to the user directly.
            bool ByRole = Common.GlobalProperties.UserLogin.UserType == 0;
            string Query = "select count(*) from View_NavigationPermission with (nolock) where Path=@Path and " + (ByRole ? "RoleID" : "UserID") + "=@ID and " + Right + "=1";
            string Count = VeltaVex.AlertMessage.Get_details(Query, new SqlParameter("@Path", Path), new SqlParameter("@ID", ByRole ? Common.GlobalProperties.UserLogin.RoleID : Common.GlobalProperties.UserLogin.UserID));
            // An empty result or "0" means no right, while a count such as "2" returns true.
            return Count != "" && Count != "0";
        }
        public static bool CheckApiUser(string UserID)
        {
            return HttpContext.Current.Session["ApiLoginID"] != null && HttpContext.Current.Session["ApiLoginID"].ToString() == UserID;
        }
        public static bool CheckStudentSession()
        {
            if (HttpContext.Current.Session["StudentInfo"] != null)
            {
                return true;
            }
            else
            {
                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.StatusCode = 403;
                // Student sessions that fail point to StudentRegistration.aspx instead of
                // Default.aspx.
                HttpContext.Current.Response.Write(((System.Web.UI.Control)HttpContext.Current.Handler).ResolveUrl("~/StudentRegistration.aspx") + "?logout&Session Expired");
                return false;
            }
        }
    }
}
