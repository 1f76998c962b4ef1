/*
 * Serves a page that sets its add, update, delete and print flags from the caller's navigation
 * permission. It also offers a web method that renders a barcode or QR code as an inline PNG
 * image. Page_Load decodes the Navigation query value, loads the matching permission row by role
 * or by user, and hands it to SetPermissionDetail. Any failure on that path ends in an
 * access-denied redirect.
 */
namespace SelriNo.Navigation.BarcodePrint
{
    using Common;
    using System;
    using System.Data;
    using System.Web.Services;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using VeltaVex;
    using static Security.Encryption;

    public class BarcodePrint : Page
    {
        protected HiddenField hdfareaid;
        protected HiddenField hdfadd;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;
        protected HiddenField hdfShopid;
        protected void Page_Load(object sender, EventArgs e)
        {
            System.Web.HttpContext.Current.Session["Navigation"] = this.Page.ResolveClientUrl("~/");
            if (!GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                // The decoded value must fit a 16-bit integer. A missing query value, or one
                // outside that range, throws and is redirected as access denied.
                int nId = Convert.ToInt16(Decode(Request.QueryString["Navigation"].ToString()));
                DataTable navigationAuthority;

                if (GlobalProperties.UserLogin.UserType == 0)
                    navigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission where NavigationID=" + nId.ToString() + " and RoleID=" + GlobalProperties.UserLogin.RoleID.ToString());
                else
                    navigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission where  NavigationID=" + nId.ToString() + " and UserID=" + GlobalProperties.UserLogin.UserID.ToString());

                SetPermissionDetail(navigationAuthority);
            }
            catch (Exception ex)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Copies the P_Save, P_Update, P_Delete and P_Print values of the first row into hidden
        /// fields for the client script. With no row, Rows[0] throws; the error is logged and
        /// rethrown, so Page_Load redirects.
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();
                hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();
                hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
                hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();

            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                throw;
            }

        }

        #region Common Function
        ///<summary>
        ///Barcode or QrCode from the given text
        ///</summary>
        [WebMethod]
        public static string Barcode(int Number,string type)
        {
            try
            {
                byte[] Barcode;
                // Only type B gives a linear barcode; any other value, including null, gives a QR
                // code. Both encode a fixed text prefix followed by Number, so a Number of 42
                // makes the encoded text end in 42.
                if(type=="B")
                    Barcode = GlobalMethods.CreateBarcode("JGHHJDGHFHJDS"+Number.ToString());
                else
                    Barcode = GlobalMethods.CreateQRCode("Anna Sample w/o Mark Sample"+Number.ToString());
                string imageBase64Data = Convert.ToBase64String(Barcode);
                // The PNG bytes become a data URI that an img tag can use directly. On any error
                // an empty string is returned instead.
                return string.Format("data:image/png;base64,{0}", imageBase64Data);
            }
            catch (Exception ex)
            {
                return "";
            }
        }
        #endregion 

    }
}
