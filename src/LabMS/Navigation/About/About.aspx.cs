/*
 * Fills the About page's labels from the shared company details, but only on the first request and
 * not on postbacks. If reading them throws, the message is logged and the labels keep their markup
 * values.
 */
using Common;
using System;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LabMS.Navigation.About
{
    public partial class About : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                getInformationDetail();
            }
        }
        public void getInformationDetail()
        {
            try
            {
                lblcompany.Text = GlobalProperties.CompanyDetail.CompanyName;
                lblworking.Text = GlobalProperties.CompanyDetail.SoftwareName;
                // Both numbers share one label, written as "<Mobile> , <EmergencyMobile>".
                lblmobile.Text = GlobalProperties.CompanyDetail.Mobile + " , " + GlobalProperties.CompanyDetail.EmergencyMobile;
                lblemail.Text = GlobalProperties.CompanyDetail.EmailID;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, so the page still renders.
                GlobalMethods.WriteError(ex.Message);
            }
        }
    }
}
