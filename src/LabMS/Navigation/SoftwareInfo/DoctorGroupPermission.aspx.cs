/*
 * Manages which groups each doctor is granted. After the usual load-time permission lookup, script
 * calls first list the active doctors, then build one doctor's group list. That list holds every
 * active group with the doctor's current status and existing permission row ID, and it is kept in
 * session under "PermissionGroupList". Toggles change that session list in place, and the save
 * call writes every entry through Pro_Master_DoctorGroupPermissionDetail. The order matters: the
 * list must be built before toggling or saving. The list reuses CentreInfoDetail, with ID holding
 * DGID, CentreID holding GroupID, and Active holding the granted status.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


using System.Data;

using Security;
using Security.BusinessLogic.UserAccess;
using Common;
using AppCode.BO;
namespace LabMS.Navigation.SoftwareInfo
{
    public class DoctorGroupPermission : System.Web.UI.Page
    {
        protected HiddenField hdfadd;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));

            try
            {
                // A missing Navigation value, a failed decode, or a value above 32767 throws, and
                // the catch redirects to the AccessDenied anchor.
                int NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));

                DataTable authority;
                if (GlobalProperties.UserLogin.UserType == (int)UserType.WithRole)
                    authority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID.ToString() + " and RoleID=" + GlobalProperties.UserLogin.RoleID.ToString());
                else
                    authority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID.ToString() + " and UserID=" + GlobalProperties.UserLogin.UserID.ToString());

                SetPermissionDetail(authority);
            }
            catch (Exception)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Reads flags from the first row only; an empty table throws, which is logged and rethrown
        /// for Page_Load.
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
        #region WebServices
        /// <summary>
        /// Lists active doctors as UserInfo entries whose UserName joins code and name. For
        /// example, code D01 and name Lee give "D01 | Lee". An error returns the entries built so
        /// far.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object FillUserDetail()
        {
            if (!UserSession.CheckSession())
            { return null; }
            else
            {
                UserInfoList lstTemplateData = new UserInfoList();
                try
                {
                    string strSql = "select * from Doctor_DoctorDetail with (nolock) where Active=1";

                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(strSql);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        UserInfo ReportDetail = new UserInfo();
                        ReportDetail.UserID = Convert.ToInt32(dt.Rows[i]["DoctorID"]);
                        ReportDetail.UserName = dt.Rows[i]["DoctorCode"].ToString()+" | " +dt.Rows[i]["DoctorName"].ToString();
                        lstTemplateData.Add(ReportDetail);
                    }

                    return lstTemplateData;
                }
                catch (Exception ex)
                {
                    GlobalMethods.WriteError(ex.Message);
                    return lstTemplateData;
                }
            }
        }
        [System.Web.Services.WebMethod]
        public static object FillCentreDetail(int ID)
        {
            if (!UserSession.CheckSession())
            { return null; }
            else
            {
                CentreInfoDetailList lstTemplateData = new CentreInfoDetailList();
                try
                {
                    // For each active, non-deleted group, the subqueries look up this doctor's
                    // permission row. Status is 1 only when such a row exists with a nonzero
                    // Status; a missing row compares as NULL and falls to 0. DGID is the existing
                    // row's ID when positive, else 0. Each subquery must find at most one row per
                    // doctor and group, or SQL Server raises an error.
                    string strSql = "select GroupID,GroupCode,GroupName,   case when ((select Status from Doctor_GroupPermission with (nolock) where DoctorID='" + ID.ToString() + "' and GroupID=Master_GroupDetail.GroupID)<>0)    then 1 else 0 end as Status ,case when ((select DGID from Doctor_GroupPermission with (nolock)    where DoctorID='" + ID.ToString() + "' and GroupID=Master_GroupDetail.GroupID)>0)then (select DGID from Doctor_GroupPermission with (nolock)    where DoctorID='" + ID.ToString() + "' and GroupID=Master_GroupDetail.GroupID) else 0 end as DGID from  Master_GroupDetail with (nolock) where Active=1 and Deleted=0 ";

                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(strSql);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        CentreInfoDetail ReportDetail = new CentreInfoDetail();
                        ReportDetail.ID =Convert.ToInt32(dt.Rows[i]["DGID"]);
                        ReportDetail.CentreID = Convert.ToInt32(dt.Rows[i]["GroupID"]);
                        ReportDetail.CentreName = dt.Rows[i]["GroupName"].ToString();
                        ReportDetail.Code = dt.Rows[i]["GroupCode"].ToString();
                        ReportDetail.Active =Convert.ToBoolean(dt.Rows[i]["Status"]);
                        lstTemplateData.Add(ReportDetail);
                    }

                    // The list is kept in session for UpdateDetail and SaveCentrePermissionList.
                    // Building the list for another doctor replaces it.
                    System.Web.HttpContext.Current.Session["PermissionGroupList"] = lstTemplateData;

                    return lstTemplateData;
                }
                catch (Exception ex)
                {
                    GlobalMethods.WriteError(ex.Message);
                    return lstTemplateData;
                }
            }


        }
        /// <summary>
        /// ID here is a GroupID, matched against CentreID, not a DGID. Without a session list, or
        /// for a group not in it, the lookup throws (a null list, or index -1), and the catch
        /// returns null. The entry is changed in place and stored back under the same key.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object UpdateDetail(int ID,bool Status)
        {
            try
            {

                CentreInfoDetailList lstTemplateData = (CentreInfoDetailList)System.Web.HttpContext.Current.Session["PermissionGroupList"];
                int Index = lstTemplateData.FindIndex(ll => ll.CentreID == (ID));

                lstTemplateData[Index].Active = Status;
                System.Web.HttpContext.Current.Session["PermissionGroupList"] = lstTemplateData;
                return lstTemplateData;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// ID is the doctor. Rights are checked against the whole list before any write: P_Update
        /// is needed if any entry already has a DGID, and P_Save if any entry is new. Lacking
        /// either returns null with nothing written. A missing session list throws here and is
        /// rethrown to the caller.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string SaveCentrePermissionList(int ID)
        {
            try
            {
                string OUTPUT = "";
                bool failed = false;

                CentreInfoDetailList lstTemplateData = (CentreInfoDetailList)System.Web.HttpContext.Current.Session["PermissionGroupList"];
                bool canSave = UserSession.HasRight("Navigation/SoftwareInfo/DoctorGroupPermission.aspx", "P_Save");
                bool canUpdate = UserSession.HasRight("Navigation/SoftwareInfo/DoctorGroupPermission.aspx", "P_Update");
                if ((!canUpdate && lstTemplateData.Any(x => x.ID > 0)) || (!canSave && lstTemplateData.Any(x => x.ID <= 0)))
                { return null; }
                for (int i = 0; i < lstTemplateData.Count; i++)
                {
                    MessageDetail message = new MessageDetail();
                    // The session is checked again for each entry, so if it lapses midway the
                    // method returns null after earlier entries were already written.
                    if (!UserSession.CheckSession())
                    { return null; }
                    else
                    {

                        try
                        {

                            Database.Common.ParameterList objParam = new Database.Common.ParameterList();
                            string sSQl = "Pro_Master_DoctorGroupPermissionDetail";
                            objParam.Add(new Database.Common.SQLParameter("@DGID", lstTemplateData[i].ID));
                            objParam[0].ParameterDirection = ParameterDirection.InputOutput;
                            objParam.Add(new Database.Common.SQLParameter("@GroupID", lstTemplateData[i].CentreID));
                            objParam.Add(new Database.Common.SQLParameter("@DoctorID", ID));
                            objParam.Add(new Database.Common.SQLParameter("@Active", lstTemplateData[i].Active));
                            objParam.Add(new Database.Common.SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                            // An entry with a positive DGID is updated in place, and one with DGID
                            // 0 is inserted as a new permission row.
                            if (lstTemplateData[i].ID>0)
                                objParam.Add(new Database.Common.SQLParameter("@Action", "U"));
                            else
                                objParam.Add(new Database.Common.SQLParameter("@Action", "I"));

                            Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(sSQl, objParam);

                            message.MessageID = Convert.ToInt32(objParam[0].ParameterValue);
                         }
                        catch (Exception ex)
                        {
                            message.MessageName = "";
                            // A failing entry is logged and skipped, and the loop goes on to the
                            // rest. Only after the loop does the method throw, so rows written
                            // before and after the failure stay saved.
                            failed = true;
                            GlobalMethods.WriteError("Doctor Group Permission Detail " + ex.Message);
                        }
                     }
                }
                if (failed)
                    throw new InvalidOperationException("Doctor Group Permission Detail could not be saved.");
                // When every entry succeeds the method returns an empty string.
                return OUTPUT;
            }
            catch (Exception)
            {
                throw;   
            }
        }
        #endregion




    }
}
