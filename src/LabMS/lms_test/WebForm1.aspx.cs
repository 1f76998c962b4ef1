/*
 * Test page code-behind whose load handler is empty, so requests get no server-side processing.
 */
using AppCode.BO;
using Common;
using Database.Common;
using Database.DatabaseHelper;
using VeltaVex;
using Security.BusinessLogic.UserAccess;
using System;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LabMS.lms_test
{
    public partial class WebForm1 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
