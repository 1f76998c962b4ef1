/*
 * Code-behind for a page whose load handler is empty, so the page does no server-side setup and
 * renders only its markup.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Common;
using Database.Common;
using Database.DatabaseHelper;
using AppCode.BO;
using Security.BusinessLogic.UserAccess;
using VeltaVex;

namespace LabMS.Navigation.Compliment
{
    public class ComplimentTypeDetail : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
