/*
 * Drives the group master page the same way as the department page. Page_Load checks the session
 * and copies permission flags into hidden fields. The static WebMethods list groups, load one by
 * id, fill two drop-downs, check for a duplicate code, save, and soft-delete. Each group refers to
 * a department by DepartmentID, and the department drop-down offers only active, non-deleted
 * departments. Save and DeleteGroupByID check the P_Save, P_Update or P_Delete right on every
 * call, independently of the flags placed in the page.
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

    public class GroupDetail : System.Web.UI.Page
    {
        protected HiddenField hdfgroupid;
        /// <summary>
        /// These four fields receive the P_Save, P_Update, P_Print and P_Delete strings in
        /// SetPermissionDetail and serve only the rendered page.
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
                // A missing Navigation value or a decoded number outside the Int16 range throws
                // and is turned into the AccessDenied redirect by the catch below.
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
                // With no permission row, this call throws and the page redirects to AccessDenied
                // instead of rendering.
                SetPermissionDetail(navigationAuthority);
            }
            catch (Exception)
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Reads only the first row, turning DBNull into empty strings. Failures are logged and
        /// rethrown to Page_Load.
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
        /// Builds one GroupInfoDetail per row of the grid view, including the department's name.
        /// Returns null on a failed session. On an error it returns the groups built before the
        /// failing row.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static BO.GroupInfoDetailList GetGroupDetail()
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            BO.GroupInfoDetailList objrs = new BO.GroupInfoDetailList();
            try
            {
                string Query = @"select * from View_GroupGridDetail with (nolock)";
                DataTable dt = VeltaVex.AlertMessage.FillDataTable(Query);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    BO.GroupInfoDetail obj = new BO.GroupInfoDetail();
                    obj.GroupID = Convert.ToInt32(dt.Rows[i]["GroupID"]);
                    obj.GroupCode = dt.Rows[i]["GroupCode"].ToString();
                    obj.Groupname = dt.Rows[i]["Groupname"].ToString();
                    obj.DepartmentName = dt.Rows[i]["DepartmentName"].ToString();
                    obj.OrderNo = Convert.ToInt32(dt.Rows[i]["OrderNo"]);
                    obj.DepartmentID = Convert.ToInt32(dt.Rows[i]["DepartmentID"]);
                    obj.GroupType = dt.Rows[i]["GroupType"].ToString();
                    // Convert.ToBoolean throws InvalidCastException on DBNull, which stops the
                    // list at this row.
                    obj.SampleRequired = Convert.ToBoolean(dt.Rows[i]["SampleRequired"]);
                    obj.ResultType = dt.Rows[i]["ResultType"].ToString();
                    obj.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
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
        /// The return type is object because the two branches return different list types. Each
        /// branch prepends a choose entry with id 0. Any other BindFor, a failed session or an
        /// error returns null.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object BindComboBox(string BindFor)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            try
            {
                if (BindFor == "ddldepartment")
                {
                    BO.DepartmentInfoDetailList objrs = new BO.DepartmentInfoDetailList();
                    // Only Active=1 and Deleted=0 departments are listed, so a department
                    // soft-deleted by DeleteDepartmentByID or made inactive is no longer offered.
                    string Query = @"select * from Master_DepartmentDetail with (nolock) where Active=1 and Deleted=0";
                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(Query);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        BO.DepartmentInfoDetail obj = new BO.DepartmentInfoDetail();
                        obj.DepartmentID = Convert.ToInt32(dt.Rows[i]["DepartmentID"]);
                        obj.DepartmentName = dt.Rows[i]["DepartmentName"].ToString();
                        objrs.Add(obj);
                    }
                    BO.DepartmentInfoDetail obj1 = new BO.DepartmentInfoDetail();
                    obj1.DepartmentID = 0;
                    obj1.DepartmentName = "choose";
                    objrs.Insert(0, obj1);
                    return objrs;
                }
                else if (BindFor == "ddlgrouptype")
                {
                    BO.HeadDetailList objrs = new BO.HeadDetailList();
                    // GT selects the group-type heads from the same view the department page's
                    // account list reads with HA.
                    string Query = @"select * from View_HeadDetail with (nolock) where HeadCode='GT'";
                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(Query);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        BO.HeadDetail obj = new BO.HeadDetail();
                        obj.HeadDetailID = Convert.ToInt32(dt.Rows[i]["HeadDetailID"]);
                        obj.HeadDetailName = dt.Rows[i]["HeadDetailName"].ToString();
                        objrs.Add(obj);
                    }
                    BO.HeadDetail obj1 = new BO.HeadDetail();
                    obj1.HeadDetailID = 0;
                    obj1.HeadDetailName = "choose";
                    // Inserted after the loop at index 0, so choose is always the first entry.
                    objrs.Insert(0, obj1);
                    return objrs;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Unlike GetGroupDetail, this method does not copy DepartmentName, so that field keeps its
        /// default. Several matching rows leave the last row's values, and no match gives a new
        /// object with GroupID 0.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static BO.GroupInfoDetail GetGroupByID(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            BO.GroupInfoDetail obj = new BO.GroupInfoDetail();
            try
            {
                string Query = @"select * from View_GroupGridDetail with (nolock) where GroupID=" + ID.ToString();
                DataTable dt = VeltaVex.AlertMessage.FillDataTable(Query);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    obj.GroupID = Convert.ToInt32(dt.Rows[i]["GroupID"]);
                    obj.GroupCode = dt.Rows[i]["GroupCode"].ToString();
                    obj.Groupname = dt.Rows[i]["Groupname"].ToString();
                    obj.OrderNo = Convert.ToInt32(dt.Rows[i]["OrderNo"]);
                    obj.DepartmentID = Convert.ToInt32(dt.Rows[i]["DepartmentID"]);
                    obj.GroupType = dt.Rows[i]["GroupType"].ToString();
                    obj.SampleRequired = Convert.ToBoolean(dt.Rows[i]["SampleRequired"]);
                    obj.ResultType = dt.Rows[i]["ResultType"].ToString();
                    obj.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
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
        public static BO.MessageDetail Save(BO.GroupInfoDetail obj)
        {
            BO.MessageDetail objrs = new BO.MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/GeneralMaster/Group.aspx", obj.GroupID == 0 ? "P_Save" : "P_Update"))
            {
                objrs.MessageName = "";
                return objrs;
            }
            try
            {
                Database.Common.ParameterList paraLst = new Database.Common.ParameterList();
                string spName = "Pro_GeneralMaster_GroupDetail";
                paraLst.Add(new Database.Common.SQLParameter("@GroupID", obj.GroupID));
                // Parameter 0 is InputOutput, and its value after execution becomes MessageID, so
                // @GroupID must stay first.
                paraLst[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;
                paraLst.Add(new Database.Common.SQLParameter("@GroupCode", obj.GroupCode));
                paraLst.Add(new Database.Common.SQLParameter("@Groupname", obj.Groupname));
                paraLst.Add(new Database.Common.SQLParameter("@OrderNo", obj.OrderNo));
                paraLst.Add(new Database.Common.SQLParameter("@DepartmentID", obj.DepartmentID));
                paraLst.Add(new Database.Common.SQLParameter("@GroupType", obj.GroupType));
                paraLst.Add(new Database.Common.SQLParameter("@SampleRequired", obj.SampleRequired));
                paraLst.Add(new Database.Common.SQLParameter("@ResultType", obj.ResultType));
                paraLst.Add(new Database.Common.SQLParameter("@Active", obj.Active));
                // LoginID comes from the server-side login, not from the posted object.
                paraLst.Add(new Database.Common.SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                if (obj.GroupID == 0)
                    paraLst.Add(new Database.Common.SQLParameter("@Action", (object)"I"));
                else
                    paraLst.Add(new Database.Common.SQLParameter("@Action", (object)"U"));

                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(spName, paraLst, 0);
                objrs.MessageID = Convert.ToInt32(paraLst[0].ParameterValue);
                if (obj.GroupID == 0)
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
        /// Returns OK if any non-deleted group already uses the code, and an empty string otherwise
        /// or on error. A code held only by a deleted group counts as free.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string CodeExist(string Code)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            try
            {
                // Quotes in Code are doubled, and a null Code becomes an empty string, before the
                // value goes into the literal.
                string query = "select count(*) from Master_GroupDetail with (nolock) where Deleted=0 and GroupCode='" + (Code ?? "").Replace("'", "''") + "'";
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
        /// Soft-deletes by setting Deleted, MAT and MBY on the row rather than removing it.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static BO.MessageDetail DeleteGroupByID(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            BO.MessageDetail objrs = new BO.MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/GeneralMaster/Group.aspx", "P_Delete"))
            {
                // Unlike the department delete, a missing P_Delete right is reported explicitly
                // with MessageID 0 and Access Denied.
                objrs.MessageID = 0;
                objrs.MessageName = "Access Denied";
                return objrs;
            }
            try
            {
                string spName = "";
                VeltaVex.AlertMessage.Insert("update Master_GroupDetail set Deleted=1,MAT=getdate(),MBY='" + GlobalProperties.UserLogin.UserID.ToString() + "' where GroupID=" + ID.ToString(), out spName);

                // MessageID 1 is set whenever Insert returns without throwing, even if no row had
                // that GroupID.
                objrs.MessageID = 1;
                objrs.MessageName = "Work Done";
                return objrs;
            }
            catch (Exception ex)
            {
                // On an exception the MessageDetail goes back with nothing set, so the caller sees
                // neither success nor Access Denied.
                GlobalMethods.WriteError(ex.Message);
                return objrs;
            }
        }
    }
}
