/*
 * Builds the shared page frame for logged-in users. On first load it checks the session, software
 * validity and licence, fills the header with the login name, software name and logo path, and
 * renders the side menu. Page_Load stores the application root in Session["Navigation"] before it
 * calls CreateNavigation, which reads that value back as the prefix of every menu link, so the two
 * steps must keep that order. Menu rows come from two navigation views, filtered by role or by
 * user. Each sub-item link carries an encoded NavigationID that content pages decode to look up
 * permissions.
 */
namespace SelriNo.Masterpage
{
    using Common;
    using System;
    using System.Data;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using VeltaVex;
    using Security.BusinessLogic;

    public class MainMaster : MasterPage
    {
        protected HtmlHead Head1;
        protected ContentPlaceHolder head;
        protected HtmlForm form1;
        protected HtmlImage logo;
        protected HtmlGenericControl softwarename;
        protected HiddenField hfLDefaultAppliRoleID;
        protected HiddenField hfUsertype;
        protected HiddenField hdfurllink;
        protected HiddenField hdflogo;
        protected HtmlAnchor spanLoginName;
        protected PlaceHolder PH_menu;
        protected ContentPlaceHolder ContentPlaceHolder1;
        protected HtmlInputText txtuname;
        protected TextBox txtcompanyName;

        #region CreateNavigation
        /// <summary>
        /// This Method Create Navigation Bar List Corresponding to Login User (start)
        /// </summary>
        private MainMenu oBLMainMenu = new MainMenu();
        /// <summary>
        /// Builds the whole menu as one HTML string. UserType 0 gets the items granted to the
        /// user's role, and UserType 1 gets the items granted to the user directly. Any other type
        /// leaves both tables empty, so the menu renders with no items. A missing
        /// Session["Navigation"] throws here, and the catch in Page_Load turns that into a
        /// redirect.
        /// </summary>
        private void CreateNavigation()
        {
            #region Variable
            Message Message = new Message();
            DataTable dtListNavigation = new DataTable();
            DataTable dtListSubNavigation = new DataTable();
            string initialPath = HttpContext.Current.Session["Navigation"].ToString();
            string url = "";
            #endregion
            #region dtListNavigation & dtListSubNavigation
            if (GlobalProperties.UserLogin.UserType == 0)
            {
                dtListNavigation = AlertMessage.FillDataTable("select * from View_MainNavigation  with (nolock) where RoleId=" + GlobalProperties.UserLogin.RoleID.ToString() + "  order by orderno asc");
                dtListSubNavigation = AlertMessage.FillDataTable("select * from View_Navigation  with (nolock) where RoleId=" + GlobalProperties.UserLogin.RoleID.ToString() + "  order by orderno asc");
            }
            else if (GlobalProperties.UserLogin.UserType == 1)
            {
                dtListNavigation = AlertMessage.FillDataTable("select * from View_MainNavigation  with (nolock) where userId=" + GlobalProperties.UserLogin.UserID.ToString() + "  order by orderno asc");
                dtListSubNavigation = AlertMessage.FillDataTable("select * from View_Navigation  with (nolock) where userId=" + GlobalProperties.UserLogin.UserID.ToString() + " order by orderno asc");
            }
            #endregion 
            #region Main Navigation
            StringBuilder navigation = new StringBuilder();
            // For each top-level row, the inner loop scans every sub row and keeps those whose
            // ParentID equals its NavigationID. The cost therefore grows with the product of both
            // row counts, and a sub row with no matching parent is never shown.
            for (int i = 0; i < dtListNavigation.Rows.Count; i++)
            {
                int niMainMenuNavigation = Convert.ToInt32(dtListNavigation.Rows[i]["NavigationID"]);
                
                // The collapse target is the item's name with spaces removed, and the ul below
                // gets the same id, so the toggle opens its own list. For example, a name of Lab
                // Report gives the id LabReport.
                navigation.Append("<li><a data-toggle='collapse' href='javascript:void(0);' data-target='#" + dtListNavigation.Rows[i]["Navigation"].ToString().Replace(" ", "") + "'>");
                navigation.Append(
                "<div class='pull-left'><i class='fa fa-" + dtListNavigation.Rows[i]["Icon"]?.ToString() + " mr-20'></i><span class='right-nav-text'>" + dtListNavigation.Rows[i]["Navigation"]?.ToString() + "</span></div><div class='pull-right'><i class='zmdi zmdi-caret-down'></i></div><div class='clearfix'></div> </a>" +
                "<ul id='" + dtListNavigation.Rows[i]["Navigation"].ToString().Replace(" ", "") + "' class='collapse  collapse-level-1 two-col-list'>");
                #endregion
                #region Sub Navigation
                for (int j = 0; j < dtListSubNavigation.Rows.Count; j++)
                {
                    if (Convert.ToInt32(dtListSubNavigation.Rows[j]["ParentID"]) == niMainMenuNavigation)
                    {
                        // Each link is the app root plus the row's Path, with the NavigationID
                        // encoded into the Navigation query value. Pages such as BarcodePrint and
                        // ChatDetail decode that value to find the caller's permission row.
                        navigation.Append(
                            "<li><a href='" + initialPath + dtListSubNavigation.Rows[j]["Path"]?.ToString() + "?Navigation=" + Security.Encryption.Encode(dtListSubNavigation.Rows[j]["NavigationID"].ToString()) + "' title='" + dtListSubNavigation.Rows[j]["Title"]?.ToString() + "' class=''><i class='icon-arrow-right-circle mr-10'></i>" + dtListSubNavigation.Rows[j]["Navigation"]?.ToString() + "</a></li>");
                    }
                }
                #endregion
                navigation.Append("</ul>");
                #region Main Navigation End
                navigation.Append("</li>");
                #endregion
            }
            // The built markup goes into PH_menu as a single literal control, so it is written out
            // exactly as built.
            PH_menu.Controls.Add(new LiteralControl(navigation.ToString()));
        }
        #endregion
        #region Page Load

        /// <summary>
        /// Runs the session check on every request, then does the header and menu work only on the
        /// first request, not on postbacks.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!GlobalProperties.SessionView())
                this.Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            // Stores the application root as resolved for this page; CreateNavigation reads it
            // back as the prefix for every menu link.
            HttpContext.Current.Session["Navigation"] = this.Page.ResolveClientUrl("~/");
            if (!IsPostBack)
            {
                try
                {
                    // Nothing in the header or menu is filled when no user is logged in or the
                    // UserID is 0.
                    if (GlobalProperties.UserLogin != null && GlobalProperties.UserLogin.UserID != 0)
                    {
                        // The validity date is checked before the licence; an expired date sends
                        // the user to the start page with a SoftwareExpired fragment.
                        if (!Security.SoftwareValidity.SoftwareValidateDate())
                            this.Response.Redirect(this.ResolveClientUrl("~/Default.aspx#SoftwareExpired"));
                        if (!Security.SoftwareValidity.VerifyLicence())
                        {
                            this.Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
                            GlobalMethods.WriteError("Software Not Registered");
                        }
                        spanLoginName.InnerText = "WELCOME : " + GlobalProperties.UserLogin.LoginName.ToUpper();
                        // The header text and the company name box both take the SoftwareName of
                        // the first row of Company_CompanyDetail, read by two identical queries.
                        softwarename.InnerText = AlertMessage.Get_details("select top 1 SoftwareName from Company_CompanyDetail  with (nolock)");
                        txtcompanyName.Text= AlertMessage.Get_details("select top 1 SoftwareName from Company_CompanyDetail  with (nolock)");
                        // The logo path uses the file name before its first dot as a folder, so a
                        // CompanyLogo of logo.png resolves to ~/logo/logo.png. A name with no dot
                        // gives a folder with the same name as the file.
                        hdflogo.Value = this.ResolveClientUrl("~/" + GlobalProperties.CompanyDetail.CompanyLogo.Split('.')[0] + "/" + GlobalProperties.CompanyDetail.CompanyLogo);
                        string result = "";
                        // Sets deleted to 0 on this user's rows in software_UserTracking on each
                        // first load, before the menu is built.
                        AlertMessage.Insert("update software_UserTracking set deleted=0 where UserID="+GlobalProperties.UserLogin.UserID.ToString(),out result);
                        CreateNavigation();
                    }
                }
                catch (Exception ex) when (!(ex is System.Threading.ThreadAbortException))
                {
                    // Any failure while loading the header or menu sends the user back to the
                    // start page; the end of a redirect above (under Mono a catchable abort) is not one.
                    this.Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
                }
            }
        }
        #endregion
        #region Get Notification Bar


        private AlertMessage obj = new AlertMessage();
        private void GetNotificationBar()
        {
            Message Message = new Message();
            DataTable dtListNavigation = new DataTable();
            string navigation = "";

            for (int i = 0; i < dtListNavigation.Rows.Count; i++)
            {
                navigation +=
                       "   <div class='message-center'>  <a href='#'> <div class='btn btn-danger btn-circle'><i class='fa fa-link'></i></div>\r\n                 <div class='mail-contnet'><h5>Luanch Admin</h5><span class='mail-desc'>Just see the my new admin!</span> <span class='time'>9:30 AM</span></div></a></div>";
            }

        }
        #endregion
        #region Get Message Bar
        private void GetMessageBar()
        {
            Message Message = new Message();
            DataTable dtListNavigation = new DataTable();
            string navigation = "";

            for (int i = 0; i < dtListNavigation.Rows.Count; i++)
            {
                navigation +=
                       "<a href='#'> <div class='user-img'><img src='~/assets/images/users/1.jpg' alt='user' class='img-circle'>\r\n                                                        <span class='profile-status online float-right'></span></div><div class='mail-contnet'>\r\n                                                        <h5>Sample User</h5><span class='mail-desc'>Just see the my admin!</span> <span class='time'>9:30 AM</span>\r\n                                                    </div></a>";
            }

        }
        #endregion
    }
}
