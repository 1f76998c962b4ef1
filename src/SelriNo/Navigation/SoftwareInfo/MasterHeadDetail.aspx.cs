/*
 * Backs a page for maintaining head detail records. The page load checks the session, looks up the
 * caller's permission row for the navigation ID passed in the query string, and copies its save,
 * update, delete and print flags into hidden fields. The static web methods are called separately
 * from the client, and each one checks the session first. Reads go through View_GridHeadDetailList
 * and Master_HeadDetail, and writes go through the Pro_Master_MasterHeadDetail procedure or a
 * direct update on Master_HeadListdetail. Save and delete also check the matching P_ right for
 * this page path, and most methods log their errors and return an empty result instead of
 * throwing.
 */
namespace SelriNo.Navigation.SoftwareInfo {

    using AppCode.BO;
    using Database.Common;
    using Database.DatabaseHelper;
    using VeltaVex;
    using Security.BusinessLogic.UserAccess;
    using System;
    using System.Data;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class MasterHeadDetail : System.Web.UI.Page {

        protected HiddenField hdfheaddetailid;
        /// <summary>
        /// Each of these receives one P_ column value from the permission row in
        /// SetPermissionDetail, and they are refilled on every load, postbacks included.
        /// </summary>
        protected HiddenField hdfadd;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;

        protected void Page_Load(object sender, EventArgs e) {
            // Response.Redirect with one argument ends the response, so without a session the
            // permission lookup below does not run.
            if (Common.GlobalProperties.SessionView() == false) {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            }
            try {
                // A missing parameter throws on ToString, and a decoded value that is not a number
                // or lies outside the Int16 range also throws (for example, 40000 overflows). Each
                // of these ends in the catch and redirects to the access denied anchor.
                int Navigation = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable navigationAuthority;
                // UserType 0 reads permissions by role and any other type reads them by the
                // individual user ID, so either view query must return the P_Save, P_Update,
                // P_Delete and P_Print columns.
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
        /// Only the first row is used. An empty table throws on Rows[0], which is logged and
        /// rethrown, so Page_Load's catch sends the user to the access denied anchor.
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
        /// An ID above zero returns the details under that HeadID, while zero or a negative ID
        /// returns every row of the view. A missing session returns null. An error is logged and
        /// returns the items converted before it, which may be none.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static HeadDetailList GetHeadDetail(int ID) {
            if (UserSession.CheckSession() == false)
                return null;
            HeadDetailList lstDetail = new HeadDetailList();
            try {
                string strsql = "";
                if (ID > 0) {
                    strsql = "select * from View_GridHeadDetailList with (nolock) where HeadID=" + ID.ToString();
                }
                else {
                    strsql = "select * from View_GridHeadDetailList with (nolock)";
                }
                DataTable dt = AlertMessage.FillDataTable(strsql);
                for (int i = 0; i < dt.Rows.Count; i++) {
                    HeadDetail objdetail = new HeadDetail();
                    objdetail.HeadCode = dt.Rows[i]["HeadCode"].ToString();
                    objdetail.HeadName = dt.Rows[i]["HeadName"].ToString();
                    objdetail.HeadDetailCode = dt.Rows[i]["HeadDetailCode"].ToString();
                    objdetail.HeadDetailName = dt.Rows[i]["HeadDetailName"].ToString();
                    objdetail.Option1 = dt.Rows[i]["Option1"].ToString();
                    objdetail.Option2 = dt.Rows[i]["Option2"].ToString();
                    objdetail.Option3 = dt.Rows[i]["Option3"].ToString();
                    objdetail.Option4 = dt.Rows[i]["Option4"].ToString();
                    // Convert.ToBoolean and Convert.ToInt32 throw on DBNull, so a null Active or
                    // HeadDetailID stops the loop at that row and leads to the catch.
                    objdetail.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    objdetail.HeadDetailID = Convert.ToInt32(dt.Rows[i]["HeadDetailID"]);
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
        /// Fills one object in place, so if several rows match, the last one wins, and with no
        /// match the default-constructed object is returned rather than null. Null comes back only
        /// when the session check fails.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static HeadDetail GetHeadDetailByID(int ID) {
            if (UserSession.CheckSession() == false)
                return null;
            HeadDetail objBO = new HeadDetail();
            try {
                string sql = "select * from View_GridHeadDetailList  with (nolock) where HeadDetailID=" + ID.ToString();

                DataTable dt = AlertMessage.FillDataTable(sql);
                for (int i = 0; i < dt.Rows.Count; i++) {
                    objBO.HeadCode = dt.Rows[i]["HeadCode"].ToString();
                    objBO.HeadName = dt.Rows[i]["HeadName"].ToString();
                    objBO.HeadDetailCode = dt.Rows[i]["HeadDetailCode"].ToString();
                    objBO.HeadDetailName = dt.Rows[i]["HeadDetailName"].ToString();
                    objBO.Option1 = dt.Rows[i]["Option1"].ToString();
                    objBO.Option2 = dt.Rows[i]["Option2"].ToString();
                    objBO.Option3 = dt.Rows[i]["Option3"].ToString();
                    objBO.Option4 = dt.Rows[i]["Option4"].ToString();
                    objBO.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    // HeadID is copied here, although GetHeadDetail leaves it at its default in
                    // each list item.
                    objBO.HeadID = Convert.ToInt32(dt.Rows[i]["HeadID"]);
                    objBO.HeadDetailID = Convert.ToInt32(dt.Rows[i]["HeadDetailID"]);
                }
                return objBO;
            }
            catch (Exception ex) {
                Common.GlobalMethods.WriteError(ex.Message);
                return objBO;
            }
        }

        [System.Web.Services.WebMethod]
        public static MessageDetail Save(HeadDetail obj) {
            MessageDetail msg = new MessageDetail();
            if (UserSession.CheckSession() == false)
                return null;
            if (!UserSession.HasRight("Navigation/SoftwareInfo/MasterHeadDetail.aspx", obj.HeadDetailID == 0 ? "P_Save" : "P_Update")) {
                msg.MessageName = "";
                return msg;
            }
            try {
                ParameterList paramList = new ParameterList();
                string sSQLSPName = "Pro_Master_MasterHeadDetail";
                // This must stay the first parameter, because paramList[0] is made InputOutput on
                // the next line and is read back after the call.
                paramList.Add(new SQLParameter("@HeadDetailID", obj.HeadDetailID));
                paramList[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;
                paramList.Add(new SQLParameter("@HeadID", obj.HeadID));
                paramList.Add(new SQLParameter("@HeadDetailCode", obj.HeadDetailCode));
                paramList.Add(new SQLParameter("@HeadDetailName", obj.HeadDetailName));
                paramList.Add(new SQLParameter("@Option1", obj.Option1));
                paramList.Add(new SQLParameter("@Option2", obj.Option2));
                paramList.Add(new SQLParameter("@Option3", obj.Option3));
                paramList.Add(new SQLParameter("@Option4", obj.Option4));
                paramList.Add(new SQLParameter("@Active", obj.Active));
                paramList.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                if (obj.HeadDetailID == 0)
                    paramList.Add(new SQLParameter("@Action", "I"));
                else
                    paramList.Add(new SQLParameter("@Action", "U"));

                ExecuteQuery.ExecuteNonQuery(sSQLSPName, paramList, 0);
                // MessageID takes whatever value the procedure leaves in @HeadDetailID, so an
                // insert reports an ID only if the procedure writes one back.
                msg.MessageID = Convert.ToInt32(paramList[0].ParameterValue);
                if (obj.HeadDetailID == 0)
                    msg.MessageName = "Save Done";
                else
                    msg.MessageName = "Modify Done";
                return msg;
            }
            catch (Exception ex) {
                msg.MessageName = "";
                Common.GlobalMethods.WriteError(ex.Message);
                return msg;
            }
        }

        /// <summary>
        /// Only "ddlhead" is recognised; any other key, or a missing session, gives an empty list
        /// rather than null. A "Choose" entry with HeadID 0 is inserted first, so three active
        /// heads produce four items. There is no try/catch, so database errors reach the caller.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static HeadDetailList BindComboBox(string BindFor) {
            HeadDetailList BOList = new HeadDetailList();
            if (UserSession.CheckSession() == false)
                return BOList;
            if (BindFor == "ddlhead") {
                string sql = "select * from Master_HeadDetail with (nolock) where Deleted=0 and Active=1";
                DataTable dt = AlertMessage.FillDataTable(sql);
                for (int i = 0; i < dt.Rows.Count; i++) {
                    HeadDetail objBO = new HeadDetail();
                    objBO.HeadName = dt.Rows[i]["HeadName"].ToString();
                    objBO.HeadID = Convert.ToInt32(dt.Rows[i]["HeadID"]);
                    BOList.Add(objBO);
                }
                HeadDetail objBO1 = new HeadDetail();
                objBO1.HeadName = "Choose";
                objBO1.HeadID = 0;
                BOList.Insert(0, objBO1);
            }
            return BOList;
        }

        /// <summary>
        /// A count of "0" returns "" and anything else returns "OK". An exception also yields "",
        /// the same as no match, and a missing session gives null.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string CodeExist(string Code) {
            if (UserSession.CheckSession() == false)
                return null;
            try {
                // Single quotes are doubled so the code stays within the quoted literal (for
                // example, A'B becomes A''B), and a null code is treated as empty.
                string safeCode = (Code ?? "").Replace("'", "''");
                string result = AlertMessage.Get_details("select count(*) from Master_HeadListdetail with (nolock) where HeadDetailCode='" + safeCode + "'");
                if (result == "0")
                    return "";
                else
                    return "OK";
            }
            catch (Exception ex) {
                Common.GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Marks the row with Deleted=1 instead of removing it, stamping MAT with the server time
        /// and MBY with the user ID. The return value is the error text from AlertMessage.Insert. A
        /// refused P_Delete right and an exception both return "", and a missing session returns
        /// null.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string DeleteDetailListByID(int ID) {
            if (UserSession.CheckSession() == false)
                return null;
            if (!UserSession.HasRight("Navigation/SoftwareInfo/MasterHeadDetail.aspx", "P_Delete"))
                return "";
            try {
                string error = "";
                AlertMessage.Insert("update Master_HeadListdetail set Deleted=1, MAT=getdate(),MBY='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "' where HeadDetailID='" + ID.ToString() + "'", out error);

                return error;
            }
            catch (Exception ex) {
                Common.GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }

    }

}
