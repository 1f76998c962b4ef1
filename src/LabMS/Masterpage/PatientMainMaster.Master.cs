/*
 * Master page for patient screens. On the first request only, it fills the header anchors with the
 * logged-in patient's name, UHID, email and mobile from GlobalProperties.PatientDetail, and shows
 * the software name from company details.
 */
using AppCode.BO;
using Common;
using VeltaVex;
using log4net;
using Newtonsoft.Json.Linq;
using Security.BusinessLogic.UserAccess;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace LabMS.Masterpage
{
    public partial class PatientMainMaster : System.Web.UI.MasterPage
    {
        AlertMessage obj = new AlertMessage();
        protected void Page_Load(object sender, EventArgs e)
        {

            if (!IsPostBack)
            {
                spanLoginName.InnerText = "WELCOME : " + GlobalProperties.PatientDetail.PatientName;
                spanLoginUHID.InnerText = "UHID : " + GlobalProperties.PatientDetail.UHID;
                spanLoginemailid.InnerText = "EmailID : " + GlobalProperties.PatientDetail.EmailID;
                spanLoginmobile.InnerText = "Mobile : " + GlobalProperties.PatientDetail.Mobile;
                // top 1 without ORDER BY takes whichever company row the server returns first, and
                // nolock keeps the read from waiting on locks.
                softwarename.InnerText = VeltaVex.AlertMessage.Get_details("select top 1 SoftwareName from Company_CompanyDetail with (nolock)");
            }
        }
    }
}
