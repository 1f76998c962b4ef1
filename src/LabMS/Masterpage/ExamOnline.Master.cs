/*
 * Master page for online exam screens. Its load handler tests for the first request but has an
 * empty body, so the master adds no server-side logic.
 */
using AppCode.BO;
using Common;
using log4net;
using Newtonsoft.Json.Linq;
using Security.BusinessLogic.UserAccess;
using System;
using System.Security.Cryptography;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace LabMS.Masterpage
{
    public partial class ExamOnline : System.Web.UI.MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
            }
        }

    }
}
