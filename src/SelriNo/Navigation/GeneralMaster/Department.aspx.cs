/*
 * Runs the department master page. Page_Load checks the session and copies the permission flags
 * for the decoded navigation id into hidden fields, and the static WebMethods serve the page's
 * script. GetDepartmentDetail fills the grid, GetDepartmentByID loads one record, and CodeExist
 * reports whether a code is taken. BindComboBox lists account heads, Save inserts or updates
 * through a stored procedure, and DeleteDepartmentByID marks a row deleted. A deleted row drops
 * out of CodeExist's count and out of the department list that the group page's BindComboBox
 * offers.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using Common;
using AppCode;

namespace SelriNo.Navigation.GeneralMaster
{
    using BO = AppCode.BO;

    public class DepartmentDetail : System.Web.UI.Page
    {
        protected HiddenField hdfdepartmentid;
        /// <summary>
        /// These four fields receive the P_Save, P_Update, P_Print and P_Delete strings in
        /// SetPermissionDetail. Save and DeleteDepartmentByID check rights again with HasRight on
        /// every call.
        /// </summary>
        protected HiddenField hdfadd;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!GlobalProperties.SessionView())
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));
            try
            {
                // As on the company page, a missing Navigation value or a decoded number outside
                // the Int16 range throws and ends in the AccessDenied redirect.
                int NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable navigationAuthority;
                // UserType 0 selects permissions by RoleID; any other value selects them by
                // UserID.
                if (GlobalProperties.UserLogin.UserType == 0)
                    navigationAuthority =
                        VeltaVex.AlertMessage.FillDataTable(
                            "select * from View_NavigationPermission with (nolock) where NavigationID="
                            + NavigationID.ToString() + " and RoleID=" + GlobalProperties.UserLogin.RoleID.ToString());
                else
                    navigationAuthority =
                        VeltaVex.AlertMessage.FillDataTable(
                            "select * from View_NavigationPermission with (nolock) where  NavigationID="
                            + NavigationID.ToString() + " and UserID=" + GlobalProperties.UserLogin.UserID.ToString());
                // A permission query that returns no row makes SetPermissionDetail throw, which
                // sends the user to AccessDenied.
                SetPermissionDetail(navigationAuthority);
            }
            catch (Exception)
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Copies the four permission columns from the first row only. Its catch logs and rethrows
        /// so that Page_Load decides the redirect.
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();
                hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();
                hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
                hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Builds one DepartmentInfoDetail per view row. If a Convert call fails on some row, the
        /// catch returns the list holding only the rows built before it.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static BO.DepartmentInfoDetailList GetDepartmentDetail()
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            BO.DepartmentInfoDetailList objrs = new BO.DepartmentInfoDetailList();
            try
            {
                string Query = @"select * from View_GridDepartmentDetail with (nolock)";
                DataTable dt = VeltaVex.AlertMessage.FillDataTable(Query);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    BO.DepartmentInfoDetail obj = new BO.DepartmentInfoDetail();
                    obj.DepartmentCode = dt.Rows[i]["DepartmentCode"].ToString();
                    obj.DepartmentName = dt.Rows[i]["DepartmentName"].ToString();
                    obj.AccountName = dt.Rows[i]["AccountName"].ToString();
                    obj.TechnicianDesigation = dt.Rows[i]["TechnicianDesigation"].ToString();
                    obj.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    obj.OrderNo = Convert.ToInt32(dt.Rows[i]["OrderNo"]);
                    obj.AccountID = Convert.ToInt32(dt.Rows[i]["AccountID"]);
                    obj.DepartmentID = Convert.ToInt32(dt.Rows[i]["DepartmentID"]);
                    objrs.Add(obj);
                }
                return objrs;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return objrs;
            }
        }

        /// <summary>
        /// A missing ID returns a new object with DepartmentID 0 rather than null. Several matching
        /// rows leave the last row's values.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static BO.DepartmentInfoDetail GetDepartmentByID(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            BO.DepartmentInfoDetail obj = new BO.DepartmentInfoDetail();
            try
            {
                string Query = @"select * from View_GridDepartmentDetail with (nolock) where DepartmentID=" + ID.ToString();
                DataTable dt = VeltaVex.AlertMessage.FillDataTable(Query);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    obj.DepartmentCode = dt.Rows[i]["DepartmentCode"].ToString();
                    obj.DepartmentName = dt.Rows[i]["DepartmentName"].ToString();
                    obj.AccountName = dt.Rows[i]["AccountName"].ToString();
                    obj.TechnicianDesigation = dt.Rows[i]["TechnicianDesigation"].ToString();
                    obj.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    obj.OrderNo = Convert.ToInt32(dt.Rows[i]["OrderNo"]);
                    obj.AccountID = Convert.ToInt32(dt.Rows[i]["AccountID"]);
                    obj.DepartmentID = Convert.ToInt32(dt.Rows[i]["DepartmentID"]);
                }
                return obj;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return obj;
            }
        }

        [System.Web.Services.WebMethod]
        public static BO.MessageDetail Save(BO.DepartmentInfoDetail obj)
        {
            BO.MessageDetail objrs = new BO.MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/GeneralMaster/Department.aspx", obj.DepartmentID == 0 ? "P_Save" : "P_Update"))
            {
                objrs.MessageName = "";
                return objrs;
            }

            try
            {
                Database.Common.ParameterList paraLst = new Database.Common.ParameterList();
                string spName = "Pro_GeneralMaster_DepartmentDetail";

                paraLst.Add(new Database.Common.SQLParameter("@DepartmentID", obj.DepartmentID));
                // Parameter 0 is InputOutput, and after ExecuteNonQuery its value becomes
                // MessageID. Keep @DepartmentID first in the list.
                paraLst[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;
                paraLst.Add(new Database.Common.SQLParameter("@DepartmentCode", obj.DepartmentCode));
                paraLst.Add(new Database.Common.SQLParameter("@DepartmentName", obj.DepartmentName));
                paraLst.Add(new Database.Common.SQLParameter("@TechnicianDesigation", obj.TechnicianDesigation));
                paraLst.Add(new Database.Common.SQLParameter("@AccountID", obj.AccountID));
                paraLst.Add(new Database.Common.SQLParameter("@OrderNo", obj.OrderNo));
                paraLst.Add(new Database.Common.SQLParameter("@Active", obj.Active));
                // LoginID comes from the server-side login, not from the posted object.
                paraLst.Add(new Database.Common.SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                if (obj.DepartmentID == 0)
                    paraLst.Add(new Database.Common.SQLParameter("@Action", (object)"I"));
                else
                    paraLst.Add(new Database.Common.SQLParameter("@Action", (object)"U"));

                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(spName, paraLst, 0);
                objrs.MessageID = Convert.ToInt32(paraLst[0].ParameterValue);
                if (obj.DepartmentID == 0)
                    objrs.MessageName = "Save Done";
                else
                    objrs.MessageName = "Modify Done";

                return objrs;
            }
            catch (Exception ex)
            {
                objrs.MessageName = "";
                GlobalMethods.WriteError(ex.Message);
                return objrs;
            }
        }

        /// <summary>
        /// For ddlaccount, lists heads whose HeadCode is HA, with no choose placeholder. A failed
        /// session or any other BindFor returns an empty list instead of null. There is no catch,
        /// so a database error reaches the caller as a failed call.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static BO.HeadDetailList BindComboBox(string BindFor)
        {
            BO.HeadDetailList objrs = new BO.HeadDetailList();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return objrs;

            if (BindFor == "ddlaccount")
            {
                string str1 = @"select * from View_HeadDetail with (nolock) where HeadCode='HA'";
                DataTable dt_RaiseTo = VeltaVex.AlertMessage.FillDataTable(str1);
                for (int i = 0; i < dt_RaiseTo.Rows.Count; i++)
                {
                    BO.HeadDetail obj = new BO.HeadDetail();
                    obj.HeadDetailID = Convert.ToInt32(dt_RaiseTo.Rows[i]["HeadDetailID"]);
                    obj.HeadDetailName = dt_RaiseTo.Rows[i]["HeadDetailName"].ToString();
                    objrs.Add(obj);
                }
                return objrs;
            }
            else
                return objrs;
        }

        /// <summary>
        /// Returns OK when at least one non-deleted department already has this code, and an empty
        /// string when none does. A failure also returns an empty string, so an error reads the
        /// same as a free code. A code held only by a soft-deleted department counts as free.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string CodeExist(string Code)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            try
            {
                // Quotes in Code are doubled, and a null Code becomes an empty string, before the
                // value is placed inside the literal.
                string query = "select count(*) from Master_DepartmentDetail with (nolock) where Deleted=0 and DepartmentCode='" + (Code ?? "").Replace("'", "''") + "'";
                string retrunValue = VeltaVex.AlertMessage.Get_details(query);
                if (retrunValue == "0")
                    return "";
                else
                    return "OK";
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Soft-deletes by setting Deleted, MAT and MBY instead of removing the row. Without the
        /// P_Delete right, it returns a MessageDetail with nothing set.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static BO.MessageDetail DeleteDepartmentByID(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            BO.MessageDetail objrs = new BO.MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/GeneralMaster/Department.aspx", "P_Delete"))
                return objrs;
            try
            {
                string spName = "";

                VeltaVex.AlertMessage.Insert("update Master_DepartmentDetail set Deleted=1,MAT=getdate(),MBY='" + GlobalProperties.UserLogin.UserID.ToString() + "' where DepartmentID=" + ID.ToString(), out spName);

                // MessageID 1 is set whenever Insert returns without throwing, including when the
                // ID matches no row.
                objrs.MessageID = 1;
                objrs.MessageName = "Work Done";
                return objrs;
            }
            catch (Exception ex)
            {
                // On an exception the MessageDetail goes back with nothing set, which is the same
                // result as a denied right.
                GlobalMethods.WriteError(ex.Message);
                return objrs;
            }
        }
    }
}
