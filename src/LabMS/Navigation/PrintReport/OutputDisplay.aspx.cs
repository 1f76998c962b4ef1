/*
 * Shows a page with one button whose click sends the browser to the output display page; page load
 * does nothing.
 */
using System;
using Common;
using Database.DatabaseHelper;
using System.Data.Odbc;
using AppCode.BO;
using Database.Common;
using Security;
using Security.BusinessLogic;
using Security.BusinessLogic.UserAccess;
using AppCode;
using CrystalDecisions.Shared;
using System.Web.UI;
using System.Net.Mail;
using System.Web.UI.WebControls;
using System.Web;
using Newtonsoft.Json;
using QRCoder;
using CrystalDecisions.CrystalReports.Engine;
namespace LabMS.Navigation.PrintReport
{
    public partial class Reporting : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void Button1_Click(object sender, EventArgs e)
        {

            // Passing false for endResponse lets this request finish normally instead of aborting
            // its thread, and the browser is redirected once the response is sent.
            Response.Redirect("~/Navigation/Output/OutputDisplay.aspx", false);


        }
    }
}
