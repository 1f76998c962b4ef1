/*
 * The first load ends the session and fills the logo and footer from company details. The button
 * sends the user to the login page, and it first expires the selrino cookie if the remember-me box
 * is ticked.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls; 

namespace SelriNo
{
    public partial class Logout : System.Web.UI.Page
    {
        #region Page Event's
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                try
                {
                    HttpContext.Current.Session.Abandon();
                    // The folder is the text before the first dot of the file name, so "logo.png"
                    // gives "logo/logo.png".
                    logo.Src = Common.GlobalProperties.CompanyDetail.CompanyLogo.Split('.')[0] + "/" + Common.GlobalProperties.CompanyDetail.CompanyLogo;
                    linklabel.InnerHtml = " <p style='font-size: 10px;'>Copyright &copy; " + DateTime.Now.Year.ToString() + "-" + (DateTime.Now.Year + 1).ToString() + " " + Common.GlobalProperties.CompanyDetail.SoftwareName + " Version 19.20.0. Developed and Designed by <a href=" + Common.GlobalProperties.CompanyDetail.Website + " target='_blank' style='color: #0093FF; font-weight: 800'> " + Common.GlobalProperties.CompanyDetail.CompanyName + "</a>";
                }
                catch (Exception)
                {

                    // Any failure above, such as missing company details, hides the logo, and the
                    // footer may then stay unset.
                    logo.Visible = false;
                }
            }
        }
        #endregion

        #region Btn Gogin Event
        protected void btnGoto_OnClick(object sender, EventArgs e)
        {
            if (chkRembme.Checked)
            {
                HttpCookie cookie = Request.Cookies["selrino"];
                if (cookie != null)
                {
                    // A past expiry date sent back with the cookie makes the browser delete it.
                    cookie.Expires = DateTime.Now.AddDays(-1);
                    Response.SetCookie(cookie);
                }
            }

            // Passing false lets the request finish instead of ending it with a
            // ThreadAbortException.
            Response.Redirect("~/Login.aspx", false);
        } 
        #endregion
    }
}
