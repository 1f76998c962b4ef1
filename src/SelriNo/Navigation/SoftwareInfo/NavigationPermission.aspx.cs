/*
 * Code-behind for a page that edits navigation permissions per role or per user. Page_Load checks
 * the session and decodes the Navigation query value. It reads the signed-in user's permission row
 * for that navigation and hands it to SetPermissionDetail, which copies the save, update, delete
 * and print flags into hidden fields for client script. The static web methods serve AJAX calls:
 * filling the role or user dropdown, listing permission rows, setting one flag column, and running
 * two stored procedures. Every web method checks UserSession first, and the three that write also
 * check the caller's right on this page.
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

    public class NavigationPermission : System.Web.UI.Page {

        /// <summary>
        /// Hidden fields that carry permission values to the browser; the four flag fields are
        /// filled from one query row in SetPermissionDetail.
        /// </summary>
        protected HiddenField hdfnavigationid;
        protected HiddenField hdfadd;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;

        protected void Page_Load(object sender, EventArgs e) {
            // This redirect sits outside the try, so a missing session leaves before any query
            // runs.
            if (Common.GlobalProperties.SessionView() == false) {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            }
            try {
                // A missing Navigation parameter or a decoded value outside the Int16 range
                // (-32768 to 32767) throws, and the catch below sends the user to the AccessDenied
                // anchor.
                int Navigation = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable navigationAuthority;
                // UserType 0 matches permission rows by the user's RoleID, and any other type
                // matches them by UserID.
                if (Common.GlobalProperties.UserLogin.UserType == 0) {
                    navigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + Navigation.ToString() + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID.ToString());
                }
                else {
                    navigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + Navigation.ToString() + " and UserID=" + Common.GlobalProperties.UserLogin.UserID.ToString());
                }
                // An empty result makes SetPermissionDetail throw, which ends in the AccessDenied
                // redirect.
                SetPermissionDetail(navigationAuthority);
            }
            catch (Exception) {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Reads only the first row, so with several matching rows the later ones are ignored; an
        /// empty table throws on Rows[0], the message is logged, and the exception is rethrown to
        /// the caller.
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority) {
            try {
                // Each hidden field receives the column value's ToString text, not a parsed
                // boolean.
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
        /// With BindFor "ddlrole", type "role" lists active roles and any other type lists active,
        /// non-deleted users. Users are mapped into RoleInfo, with UserName as RoleName and UserID
        /// as RoleID. Both lists start with a "Choose" entry whose id is 0. Any other BindFor, or a
        /// failed session check, returns an empty list rather than null.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object BindComboBox(string BindFor, string type) {
            RoleInfoList BOList = new RoleInfoList();
            if (UserSession.CheckSession() == false)
                return BOList;
            if (BindFor == "ddlrole" && type == "role") {
                string sql = "select * from View_RoleDetail with (nolock) where Active=1";
                DataTable dt = AlertMessage.FillDataTable(sql);
                for (int i = 0; i < dt.Rows.Count; i++) {
                    RoleInfo objBO = new RoleInfo();
                    objBO.RoleName = dt.Rows[i]["RoleName"].ToString();
                    objBO.RoleID = Convert.ToInt32(dt.Rows[i]["RoleID"]);
                    BOList.Add(objBO);
                }
                RoleInfo objBO1 = new RoleInfo();
                objBO1.RoleName = "Choose";
                objBO1.RoleID = 0;
                BOList.Insert(0, objBO1);
            }
            // After the role branch this condition is false, so that branch returns through the
            // else below.
            if (BindFor == "ddlrole" && type != "role") {
                string sql = "select * from User_UserDetail with (nolock) where Deleted=0 and Active=1";
                DataTable dt = AlertMessage.FillDataTable(sql);
                for (int i = 0; i < dt.Rows.Count; i++) {
                    RoleInfo objBO = new RoleInfo();
                    objBO.RoleName = dt.Rows[i]["UserName"].ToString();
                    objBO.RoleID = Convert.ToInt32(dt.Rows[i]["UserID"]);
                    BOList.Add(objBO);
                }
                RoleInfo objBO1 = new RoleInfo();
                objBO1.RoleName = "Choose";
                objBO1.RoleID = 0;
                BOList.Insert(0, objBO1);
                return BOList;
            }
            else
                return BOList;
        }

        /// <summary>
        /// Status "0" returns every row for the RoleID and UserID pair, and any other Status keeps
        /// only rows with ParentID 0; both are sorted by Navigation. A failed session check returns
        /// null.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static MenuDetailList GetPermissionDetail(int RoleID, int UserID, string Status) {
            if (UserSession.CheckSession() == false)
                return null;
            MenuDetailList lstDetail = new MenuDetailList();
            try {
                string sql = "";
                if (Status == "0")
                    sql = "select * from View_NavigationPermission with (nolock) where RoleID=" + RoleID.ToString() + " and UserID=" + UserID.ToString() + " order By Navigation asc";
                else
                    sql = "select * from View_NavigationPermission with (nolock) where RoleID=" + RoleID.ToString() + " and UserID=" + UserID.ToString() + " and ParentID=0 order By Navigation asc";
                DataTable dt = AlertMessage.FillDataTable(sql);
                for (int i = 0; i < dt.Rows.Count; i++) {
                    MenuDetail objdetail = new MenuDetail();
                    objdetail.NavigationID = Convert.ToInt32(dt.Rows[i]["NavigationID"]);
                    objdetail.MainMenuID = Convert.ToInt32(dt.Rows[i]["ParentID"]);
                    objdetail.Navigation = dt.Rows[i]["Navigation"].ToString();
                    // A DBNull or non-boolean flag value throws here; the catch logs it and
                    // returns the rows converted so far.
                    objdetail.Access = Convert.ToBoolean(dt.Rows[i]["P_Access"]);
                    objdetail.Save = Convert.ToBoolean(dt.Rows[i]["P_Save"]);
                    objdetail.Update = Convert.ToBoolean(dt.Rows[i]["P_Update"]);
                    objdetail.Delete = Convert.ToBoolean(dt.Rows[i]["P_Delete"]);
                    objdetail.Print = Convert.ToBoolean(dt.Rows[i]["P_Print"]);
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
        /// Sets a single permission flag for one role, user and navigation, and needs the caller's
        /// P_Update right on this page. A failed session check returns null, and a missing right
        /// returns "Software Error".
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object UpdatePermissionDetail(int UserID, int RoleID, int NavigationID, string Tag, string TagValue) {
            MessageDetail msg = new MessageDetail();
            if (UserSession.CheckSession() == false)
                return null;
            if (!UserSession.HasRight("Navigation/SoftwareInfo/NavigationPermission.aspx", "P_Update")) {
                msg.MessageName = "Software Error";
                return msg;
            }
            try {
                string msg1 = string.Empty;
                // Tag is placed into the SQL text as a column name, so it must be exactly one of
                // these five names; a null Tag becomes "" and is rejected.
                if (!System.Text.RegularExpressions.Regex.IsMatch(Tag ?? "", "^P_(Access|Save|Update|Delete|Print)$")) {
                    msg.MessageName = "Software Error";
                    return msg;
                }
                // Only the exact string "True" becomes 1; "true", "1" or null all become 0.
                TagValue = TagValue == "True" ? "1" : "0";
                // A count of "0" means no row exists yet, so a new row is inserted with only the
                // given flag set. Otherwise that one column is updated on the existing row.
                string result = AlertMessage.Get_details("select count(*) from Menu_Permission with (nolock) where RoleID=" + RoleID.ToString() + " and UserId=" + UserID.ToString() + " and NavigationID=" + NavigationID.ToString());
                if (result == "0")
                    AlertMessage.Insert("insert into  Menu_Permission(NavigationID,RoleID,UserID," + Tag + ") values(" + NavigationID.ToString() + "," + RoleID.ToString() + "," + UserID.ToString() + "," + TagValue + ")", out msg1);
                else
                    AlertMessage.Insert("update Menu_Permission set " + Tag + "=" + TagValue + " where UserID=" + UserID.ToString() + " and RoleID=" + RoleID.ToString() + " and NavigationID=" + NavigationID.ToString(), out msg1);
                // msg1 from the insert or update is not examined, so this message is returned
                // whenever no exception occurs.
                msg.MessageName = "Permission Granted";
                return msg;
            }
            catch (Exception) {
                msg.MessageName = "Software Error";
                return msg;
            }
        }

        /// <summary>
        /// Runs Pro_Menu_MenuPermission for the role and user after checking the P_Save right. It
        /// returns "Save Permission" on success and "Software Error" when the right is missing or
        /// the call throws.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object SavePermission(int RoleID, int UserID) {
            MessageDetail msg = new MessageDetail();
            if (UserSession.CheckSession() == false)
                return null;
            if (!UserSession.HasRight("Navigation/SoftwareInfo/NavigationPermission.aspx", "P_Save")) {
                msg.MessageName = "Software Error";
                return msg;
            }
            ParameterList paramList = new ParameterList();
            try {
                string sSQLSPName = "Pro_Menu_MenuPermission";
                paramList.Add(new SQLParameter("@RoleID", RoleID));
                paramList.Add(new SQLParameter("@UserID", UserID));

                ExecuteQuery.ExecuteNonQuery(sSQLSPName, paramList, 0);
                msg.MessageName = "Save Permission";
                return msg;
            }
            catch (Exception) {
                msg.MessageName = "Software Error";
                return msg;
            }
        }

        /// <summary>
        /// Same pattern as SavePermission but guarded by P_Update. It passes TypeID and the PType
        /// flag to Pro_Menu_MenuPermissionByID.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object UpdatePermissionAccess(int RoleID, int UserID, int TypeID, bool PType) {
            MessageDetail msg = new MessageDetail();
            if (UserSession.CheckSession() == false)
                return null;
            if (!UserSession.HasRight("Navigation/SoftwareInfo/NavigationPermission.aspx", "P_Update")) {
                msg.MessageName = "Software Error";
                return msg;
            }
            ParameterList paramList = new ParameterList();
            try {
                string sSQLSPName = "Pro_Menu_MenuPermissionByID";
                paramList.Add(new SQLParameter("@RoleID", RoleID));
                paramList.Add(new SQLParameter("@UserID", UserID));
                paramList.Add(new SQLParameter("@TypeID", TypeID));
                paramList.Add(new SQLParameter("@PType", PType));

                ExecuteQuery.ExecuteNonQuery(sSQLSPName, paramList, 0);
                msg.MessageName = "Save Permission";
                return msg;
            }
            catch (Exception) {
                msg.MessageName = "Software Error";
                return msg;
            }
        }

    }

}
