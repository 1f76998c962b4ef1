/*
 * Activates QR login for a user from a link. On first load it decodes the "information" query
 * value, sets QRActive to 1 on the User_UserDetail row whose QRCodeLogin matches it, and registers
 * script that closes the browser window.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LabMS
{
    public class VerifyBarcode : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label lblbarcode;
        protected System.Web.UI.WebControls.Label lblquery;

        protected void Page_Load(object sender, EventArgs e)
        {
            if(!IsPostBack)
            {
                try
                {
                    var aa = HttpContext.Current.Request.QueryString["information"];
                    string bb = "";
                    // Single quotes in the decoded value are doubled before it is placed inside
                    // the SQL literal.
                    string query = "update User_UserDetail set QRActive=1 where QRCodeLogin='" + Security.Encryption.Decode(aa).Replace("'", "''") + "'";
                    VeltaVex.AlertMessage.Insert(query,out bb);
                    // Registered only if the update call returns. Any exception is swallowed, so
                    // the window stays open and nothing is shown.
                    ClientScript.RegisterClientScriptBlock(this.GetType(), "CloseScript", "window.close();", true);
                }
                catch (Exception)
                {

                }
            }      

        }
    }
}
