/*
 * The page's Page_Load is empty, so this code-behind renders the page with no session check and no
 * permission lookup. SampleDetail, by contrast, does both before rendering.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Management;
using Database.DatabaseHelper;
using Security.BusinessLogic.UserAccess;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VeltaVex;
using System.Web.Services;
using AppCode.BO;
using Database.Common;

namespace SelriNo.Navigation.LabourtaryWorking
{
    public partial class PathologyWorksheet : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
