/*
 * Backs a page for maintaining navigation entries. The page load turns the caller's save, update,
 * delete and print flags for the navigation ID in the query string into hidden fields. Static web
 * methods serve the client's dropdowns, the list view, single-record reads and saves, reading from
 * Menu_MainMenu, View_HeadDetail and View_MenuDetail. Writes go through the
 * Pro_Menu_NavigationDetail procedure, with an insert or update action chosen by whether
 * NavigationID is zero. Each web method checks the session first, and Save also checks the P_Save
 * or P_Update right for this page path.
 */
namespace SelriNo.Navigation.SoftwareInfo {

    using AppCode.BO;
    using Database.Common;
    using Database.DatabaseHelper;
    using VeltaVex;
    using System;
    using System.Data;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Security.BusinessLogic.UserAccess;

    public class NavigationDetail : System.Web.UI.Page {

        protected HiddenField hdfnavigationid;
        protected HiddenField hdfadd;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;

        protected void Page_Load(object sender, EventArgs e) {
            if (Common.GlobalProperties.SessionView() == false) {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            }
            try {
                // A missing or non-numeric Navigation value, or one outside the Int16 range,
                // throws and is caught below, which redirects to the access denied anchor instead
                // of showing the page.
                int Navigation = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable navigationAuthority;
                // UserType 0 looks permissions up by RoleID, and every other type looks them up by
                // UserID.
                if (Common.GlobalProperties.UserLogin.UserType == 0) {
                    navigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + Navigation.ToString() + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID.ToString());
                }
                else {
                    navigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + Navigation.ToString() + " and UserID=" + Common.GlobalProperties.UserLogin.UserID.ToString());
                }
                SetPermissionDetail(navigationAuthority);
            }
            catch (Exception) {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Only Rows[0] is read. An empty permission table throws, and the error is logged and
        /// rethrown so Page_Load's catch redirects to the access denied anchor.
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority) {
            try {
                hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();
                hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();
                hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
                hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();
            }
            catch (Exception ex) {
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns a MenuDetailList for "ddlmainmenu" and a HeadDetailList for "ddlicon", so the
        /// client receives two different shapes from one method. Any other key, or a missing
        /// session, returns null. Both lists get a "--Choose--" entry with ID 0 ahead of the
        /// database rows.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object BindComboBox(string BindFor) {
            if (UserSession.CheckSession() == false)
                return null;
            else if (BindFor == "ddlmainmenu") {
                MenuDetailList list = new MenuDetailList();
                string sql = "select * from Menu_MainMenu with (nolock)";
                DataTable dt = AlertMessage.FillDataTable(sql);
                for (int i = 0; i < dt.Rows.Count; i++) {
                    MenuDetail menu = new MenuDetail();
                    menu.Navigation = dt.Rows[i]["Navigation"].ToString();
                    menu.NavigationID = Convert.ToInt32(dt.Rows[i]["NavigationID"]);
                    list.Add(menu);
                }
                MenuDetail menu1 = new MenuDetail();
                menu1.Navigation = "--Choose--";
                menu1.NavigationID = 0;
                list.Insert(0, menu1);
                return list;
            }
            else if (BindFor == "ddlicon") {
                HeadDetailList list = new HeadDetailList();
                // The icon choices are the View_HeadDetail rows whose HeadCode is ICON, each
                // identified by its HeadDetailID.
                string sql = "select * from View_HeadDetail with (nolock) where HeadCode='ICON'";
                DataTable dt = AlertMessage.FillDataTable(sql);
                for (int i = 0; i < dt.Rows.Count; i++) {
                    HeadDetail obj = new HeadDetail();
                    obj.HeadDetailID = Convert.ToInt32(dt.Rows[i]["HeadDetailID"]);
                    obj.HeadDetailName = dt.Rows[i]["HeadDetailName"].ToString();
                    list.Add(obj);
                }
                HeadDetail obj1 = new HeadDetail();
                obj1.HeadDetailID = 0;
                obj1.HeadDetailName = "--Choose--";
                list.Insert(0, obj1);
                return list;
            }
            else
                return null;
        }

        /// <summary>
        /// A filter of "#" selects only rows whose path is "#"; any other value, null included,
        /// selects every row whose path is not "#". The filter text enters the query only in the
        /// "#" case, where it equals that constant.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static MenuDetailList GetMenuDetail(string filter) {
            if (UserSession.CheckSession() == false)
                return null;
            MenuDetailList lstDetail = new MenuDetailList();
            try {
                string sql = "";
                if (filter == "#")
                    sql = "select * from View_MenuDetail  with (nolock) where path='" + filter + "'";
                else
                    sql = "select * from View_MenuDetail with (nolock) where path<>'#'";
                DataTable dt = AlertMessage.FillDataTable(sql);
                for (int i = 0; i < dt.Rows.Count; i++) {
                    MenuDetail objdetail = new MenuDetail();
                    objdetail.Navigation = dt.Rows[i]["Navigation"].ToString();
                    objdetail.Path = dt.Rows[i]["Path"].ToString();
                    objdetail.Icon = dt.Rows[i]["Icon"].ToString();
                    // A DBNull in Active or NavigationID throws, and the catch then returns the
                    // items converted so far.
                    objdetail.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    objdetail.Title = dt.Rows[i]["Title"].ToString();
                    objdetail.MainMenu = dt.Rows[i]["MainMenu"].ToString();
                    objdetail.NavigationID = Convert.ToInt32(dt.Rows[i]["NavigationID"]);
                    objdetail.OrderNo = dt.Rows[i]["OrderNo"].ToString();
                    lstDetail.Add(objdetail);
                }
                return lstDetail;
            }
            catch (Exception ex) {
                Common.GlobalMethods.WriteError(ex.Message);
                return lstDetail;
            }
        }

        /// <summary>
        /// The last matching row wins. With no match, a default MenuDetail is returned, and null is
        /// returned only when there is no session.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static MenuDetail GetNavigationByID(int ID) {
            if (UserSession.CheckSession() == false)
                return null;
            MenuDetail objBO = new MenuDetail();
            try {
                string sql = "select * from View_MenuDetail with (nolock) where NavigationID=" + ID.ToString();

                DataTable dt = AlertMessage.FillDataTable(sql);
                for (int i = 0; i < dt.Rows.Count; i++) {
                    objBO.Navigation = dt.Rows[i]["Navigation"].ToString();
                    objBO.Path = dt.Rows[i]["Path"].ToString();
                    // Icon comes from NewIcon here but from Icon in GetMenuDetail. MainMenuID is
                    // taken from ParentID, and Save sends it back as @MainMenuID.
                    objBO.Icon = dt.Rows[i]["NewIcon"].ToString();
                    objBO.Title = dt.Rows[i]["Title"].ToString();
                    objBO.MainMenu = dt.Rows[i]["MainMenu"].ToString();
                    objBO.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    objBO.NavigationID = Convert.ToInt32(dt.Rows[i]["NavigationID"]);
                    objBO.MainMenuID = Convert.ToInt32(dt.Rows[i]["ParentID"]);
                    objBO.OrderNo = dt.Rows[i]["OrderNo"].ToString();
                }
                return objBO;
            }
            catch (Exception ex) {
                Common.GlobalMethods.WriteError(ex.Message);
                return objBO;
            }
        }

        /// <summary>
        /// A NavigationID of 0 requires P_Save and sends action "I"; otherwise P_Update is required
        /// and "U" is sent. An empty MessageName means the right was refused or the call failed,
        /// and null means there is no session.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static MessageDetail Save(MenuDetail obj) {
            MessageDetail msg = new MessageDetail();
            if (UserSession.CheckSession() == false)
                return null;
            if (!UserSession.HasRight("Navigation/SoftwareInfo/NavigationDetail.aspx", obj.NavigationID == 0 ? "P_Save" : "P_Update")) {
                msg.MessageName = "";
                return msg;
            }
            try {
                ParameterList paramList = new ParameterList();
                string sSQLSPName = "Pro_Menu_NavigationDetail";
                // @NavigationID has to be added first, because paramList[0] is switched to
                // InputOutput and its value after the call becomes MessageID.
                paramList.Add(new SQLParameter("@NavigationID", obj.NavigationID));
                paramList[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;
                paramList.Add(new SQLParameter("@Navigation", obj.Navigation));
                paramList.Add(new SQLParameter("@Path", obj.Path));
                paramList.Add(new SQLParameter("@Icon", obj.Icon));
                paramList.Add(new SQLParameter("@Title", obj.Title));
                paramList.Add(new SQLParameter("@Active", obj.Active));
                paramList.Add(new SQLParameter("@MainMenuID", obj.MainMenuID));
                paramList.Add(new SQLParameter("@OrderNo", obj.OrderNo));
                paramList.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                if (obj.NavigationID == 0)
                    paramList.Add(new SQLParameter("@Action", "I"));
                else
                    paramList.Add(new SQLParameter("@Action", "U"));

                ExecuteQuery.ExecuteNonQuery(sSQLSPName, paramList, 0);
                // Whatever the procedure writes back into @NavigationID is reported to the client
                // as MessageID, for both insert and update.
                msg.MessageID = Convert.ToInt32(paramList[0].ParameterValue);
                if (obj.NavigationID == 0)
                    msg.MessageName = "Save Done";
                else
                    msg.MessageName = "Modify Done";
                return msg;
            }
            catch (Exception ex) {
                Common.GlobalMethods.WriteError(ex.Message);
                msg.MessageName = "";
                return msg;
            }
        }

    }

}
