/*
 * Serves a payroll page that edits each employee's attendance and leave counts for a pay slip,
 * stored as working-detail rows keyed by WDID. Page_Load checks the session, decodes the
 * Navigation query value, loads the permission row by role or by user, and copies the save,
 * update, delete and print flags into hidden fields. The static WebMethods do the data work. They
 * read rows from View_GridPayrollWorkingDetailList into PayrollWorkingDetail objects, insert or
 * update through one stored procedure, fill dropdown lists, and soft-delete a row unless a payslip
 * already exists for that employee and slip. Every WebMethod returns null when the session check
 * fails; most others log errors and return what was built so far.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Database.DatabaseHelper;
using Database.Common;
using System.Web.Services;
using Encryption = Security.Encryption;
using VeltaVex;
using Common;
using AppCode.BO;

namespace LabMS.Navigation.Payroll
{
    public partial class PayrollEmployeeLeave : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Response.Redirect with only a URL ends the response, so nothing below runs for a
            // visitor without a session view; this check sits outside the try so the redirect is
            // not caught.
            if (!GlobalProperties.SessionView()) Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                // The Navigation value arrives encoded. A missing parameter throws on ToString,
                // and a decoded value outside the Int16 range throws in Convert.ToInt16; both land
                // in the catch below and send the user to AccessDenied.
                int nav = Convert.ToInt16(Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable dt;
                // A UserType of 0 reads permissions granted to the user's role; any other type
                // reads permissions granted to the individual UserID.
                if (GlobalProperties.UserLogin.UserType == 0)
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + nav + " and RoleID=" + GlobalProperties.UserLogin.RoleID + "");
                else
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + nav + " and UserID=" + GlobalProperties.UserLogin.UserID + "");
                // If the query found no permission row, SetPermissionDetail throws on Rows[0],
                // logs it and rethrows, and the catch redirects to AccessDenied. A missing
                // permission row therefore denies the whole page.
                SetPermissionDetail(dt);
            }
            catch (Exception ex) { Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied")); }
        }
        /// <summary>
        /// Only the first row is read, so if several rows match, the others are ignored. Save and
        /// DeleteEmployeeleaveDetail check rights again with HasRight and do not rely on these
        /// hidden values.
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
                // A bare throw keeps the original stack trace and lets Page_Load's catch turn the
                // failure into the AccessDenied redirect.
                throw;
            }
        }
        #region Process

        /// <summary>
        /// Returns every row not marked deleted as a list. The attendance and leave fields are
        /// copied as text, so a database NULL becomes an empty string. WDID, EmployeeID, SlipID and
        /// Active go through Convert, which throws on a NULL; the catch then returns the rows added
        /// before the failing one.
        /// </summary>
        [WebMethod]
        public static PayrollWorkingDetailList GetEmployeeLeaveDetail()
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            PayrollWorkingDetailList objlist = new PayrollWorkingDetailList();
            try
            {
                // Deleted=0 hides soft-deleted rows, which DeleteEmployeeleaveDetail marks with
                // Deleted=1.
                string strsql = "select * from View_GridPayrollWorkingDetailList  with (nolock) where Deleted=0";
                DataTable ds = AlertMessage.FillDataTable(strsql);
                for (int i = 0; i < ds.Rows.Count; i++)
                {
                    PayrollWorkingDetail obj = new PayrollWorkingDetail();
                    obj.WDID = Convert.ToInt32(ds.Rows[i]["WDID"]);
                    obj.EmployeeID = Convert.ToInt32(ds.Rows[i]["EmployeeID"]);
                    obj.SlipID = Convert.ToInt32(ds.Rows[i]["SlipID"]);
                    obj.EmployeeName = ds.Rows[i]["FullName"].ToString();
                    obj.MonthDetail = ds.Rows[i]["HeadDetailName"].ToString();
                    obj.Present = ds.Rows[i]["Present"].ToString();
                    obj.WeeklyOff = ds.Rows[i]["WeeklyOff"].ToString();
                    obj.Holidays = ds.Rows[i]["Holidays"].ToString();
                    obj.OnDuty = ds.Rows[i]["OnDuty"].ToString();
                    obj.Absent = ds.Rows[i]["Absent"].ToString();
                    obj.Unpaid = ds.Rows[i]["Unpaid"].ToString();
                    obj.Casualleave = ds.Rows[i]["Casualleave"].ToString();
                    obj.EarnedLeave = ds.Rows[i]["EarnedLeave"].ToString();
                    obj.SickLeave = ds.Rows[i]["SickLeave"].ToString();
                    obj.MaternityLeave = ds.Rows[i]["MaternityLeave"].ToString();
                    obj.Restricted = ds.Rows[i]["Restricted"].ToString();
                    obj.ExtraWorking = ds.Rows[i]["ExtraWorking"].ToString();
                    obj.CompoffEarned = ds.Rows[i]["CompoffEarned"].ToString();
                    obj.CompoffAvailed = ds.Rows[i]["CompoffAvailed"].ToString();
                    obj.Bereavementleave = ds.Rows[i]["Bereavementleave"].ToString();
                    obj.Active = Convert.ToBoolean(ds.Rows[i]["Active"]);
                    objlist.Add(obj);
                }
                return objlist;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return objlist;
            }
        }

        /// <summary>
        /// Lists all rows for one employee, with the same column mapping and partial-list-on-error
        /// behaviour as GetEmployeeLeaveDetail.
        /// </summary>
        [WebMethod]
        public static PayrollWorkingDetailList GetEmployeeLeaveDetailByEmployeeID(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            PayrollWorkingDetailList objlist = new PayrollWorkingDetailList();
            try
            {
                // This query has no Deleted filter, so rows marked Deleted=1 for the employee are
                // returned as well.
                string strsql = "select * from View_GridPayrollWorkingDetailList with (nolock) where EmployeeID=" + ID + "";
                DataTable ds = AlertMessage.FillDataTable(strsql);
                for (int i = 0; i < ds.Rows.Count; i++)
                {
                    PayrollWorkingDetail obj = new PayrollWorkingDetail();
                    obj.WDID = Convert.ToInt32(ds.Rows[i]["WDID"]);
                    obj.EmployeeID = Convert.ToInt32(ds.Rows[i]["EmployeeID"]);
                    obj.EmployeeName = ds.Rows[i]["FullName"].ToString();
                    obj.MonthDetail = ds.Rows[i]["HeadDetailName"].ToString();
                    obj.SlipID = Convert.ToInt32(ds.Rows[i]["SlipID"]);
                    obj.Present = ds.Rows[i]["Present"].ToString();
                    obj.WeeklyOff = ds.Rows[i]["WeeklyOff"].ToString();
                    obj.Holidays = ds.Rows[i]["Holidays"].ToString();
                    obj.OnDuty = ds.Rows[i]["OnDuty"].ToString();
                    obj.Absent = ds.Rows[i]["Absent"].ToString();
                    obj.Unpaid = ds.Rows[i]["Unpaid"].ToString();
                    obj.Casualleave = ds.Rows[i]["Casualleave"].ToString();
                    obj.EarnedLeave = ds.Rows[i]["EarnedLeave"].ToString();
                    obj.SickLeave = ds.Rows[i]["SickLeave"].ToString();
                    obj.MaternityLeave = ds.Rows[i]["MaternityLeave"].ToString();
                    obj.Restricted = ds.Rows[i]["Restricted"].ToString();
                    obj.ExtraWorking = ds.Rows[i]["ExtraWorking"].ToString();
                    obj.CompoffEarned = ds.Rows[i]["CompoffEarned"].ToString();
                    obj.CompoffAvailed = ds.Rows[i]["CompoffAvailed"].ToString();
                    obj.Bereavementleave = ds.Rows[i]["Bereavementleave"].ToString();
                    obj.Active = Convert.ToBoolean(ds.Rows[i]["Active"]);
                    objlist.Add(obj);
                }
                return objlist;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return objlist;
            }
        }

        /// <summary>
        /// Narrows the employee's rows to a single slip. The result is still a list because the
        /// view can hold more than one row per employee and slip.
        /// </summary>
        [WebMethod]
        public static PayrollWorkingDetailList GetEmployeeLeaveDetailByEmployeeHeadID(int ID, int SlipID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            PayrollWorkingDetailList objlist = new PayrollWorkingDetailList();
            try
            {
                // ID and SlipID are ints, so the text joined into the query holds only digits and
                // an optional minus sign.
                string strsql = "select * from View_GridPayrollWorkingDetailList with (nolock) where EmployeeID=" + ID + " and SlipID='" + SlipID + "'";
                DataTable ds = AlertMessage.FillDataTable(strsql);
                for (int i = 0; i < ds.Rows.Count; i++)
                {
                    PayrollWorkingDetail obj = new PayrollWorkingDetail();
                    obj.WDID = Convert.ToInt32(ds.Rows[i]["WDID"]);
                    obj.EmployeeID = Convert.ToInt32(ds.Rows[i]["EmployeeID"]);
                    obj.EmployeeName = ds.Rows[i]["FullName"].ToString();
                    obj.MonthDetail = ds.Rows[i]["HeadDetailName"].ToString();
                    obj.SlipID = Convert.ToInt32(ds.Rows[i]["SlipID"]);
                    obj.Present = ds.Rows[i]["Present"].ToString();
                    obj.WeeklyOff = ds.Rows[i]["WeeklyOff"].ToString();
                    obj.Holidays = ds.Rows[i]["Holidays"].ToString();
                    obj.OnDuty = ds.Rows[i]["OnDuty"].ToString();
                    obj.Absent = ds.Rows[i]["Absent"].ToString();
                    obj.Unpaid = ds.Rows[i]["Unpaid"].ToString();
                    obj.Casualleave = ds.Rows[i]["Casualleave"].ToString();
                    obj.EarnedLeave = ds.Rows[i]["EarnedLeave"].ToString();
                    obj.SickLeave = ds.Rows[i]["SickLeave"].ToString();
                    obj.MaternityLeave = ds.Rows[i]["MaternityLeave"].ToString();
                    obj.Restricted = ds.Rows[i]["Restricted"].ToString();
                    obj.ExtraWorking = ds.Rows[i]["ExtraWorking"].ToString();
                    obj.CompoffEarned = ds.Rows[i]["CompoffEarned"].ToString();
                    obj.CompoffAvailed = ds.Rows[i]["CompoffAvailed"].ToString();
                    obj.Bereavementleave = ds.Rows[i]["Bereavementleave"].ToString();
                    obj.Active = Convert.ToBoolean(ds.Rows[i]["Active"]);
                    objlist.Add(obj);
                }
                return objlist;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return objlist;
            }
        }

        /// <summary>
        /// Returns a single record by WDID for editing. EmployeeName and MonthDetail are not filled
        /// here, unlike in the list methods.
        /// </summary>
        [WebMethod]
        public static PayrollWorkingDetail GetPayrollWorkingDetailByID(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            PayrollWorkingDetail obj = new PayrollWorkingDetail();
            try
            {
                string strsql = "select * from View_GridPayrollWorkingDetailList with (nolock) where WDID=" + ID + "";
                DataTable ds = AlertMessage.FillDataTable(strsql);

                // Each row overwrites the same object, so if several rows match, the last one
                // wins. If no row matches, obj keeps whatever defaults PayrollWorkingDetail gives
                // it.
                for (int i = 0; i < ds.Rows.Count; i++)
                {
                    obj.WDID = Convert.ToInt32(ds.Rows[i]["WDID"]);
                    obj.EmployeeID = Convert.ToInt32(ds.Rows[i]["EmployeeID"]);
                    obj.SlipID = Convert.ToInt32(ds.Rows[i]["SlipID"]);
                    obj.Present = ds.Rows[i]["Present"].ToString();
                    obj.WeeklyOff = ds.Rows[i]["WeeklyOff"].ToString();
                    obj.Holidays = ds.Rows[i]["Holidays"].ToString();
                    obj.OnDuty = ds.Rows[i]["OnDuty"].ToString();
                    obj.Absent = ds.Rows[i]["Absent"].ToString();
                    obj.Unpaid = ds.Rows[i]["Unpaid"].ToString();
                    obj.Casualleave = ds.Rows[i]["Casualleave"].ToString();
                    obj.EarnedLeave = ds.Rows[i]["EarnedLeave"].ToString();
                    obj.SickLeave = ds.Rows[i]["SickLeave"].ToString();
                    obj.MaternityLeave = ds.Rows[i]["MaternityLeave"].ToString();
                    obj.Restricted = ds.Rows[i]["Restricted"].ToString();
                    obj.ExtraWorking = ds.Rows[i]["ExtraWorking"].ToString();
                    obj.CompoffEarned = ds.Rows[i]["CompoffEarned"].ToString();
                    obj.CompoffAvailed = ds.Rows[i]["CompoffAvailed"].ToString();
                    obj.Bereavementleave = ds.Rows[i]["Bereavementleave"].ToString();
                    obj.Active = Convert.ToBoolean(ds.Rows[i]["Active"]);
                }
                return obj;
            }
            catch (Exception ex)
            {
                // An error part-way through a row returns obj with the fields set before the
                // failure.
                GlobalMethods.WriteError(ex.Message);
                return obj;
            }
        }

        /// <summary>
        /// Loads the record for one employee and slip into a single object. As in
        /// GetPayrollWorkingDetailByID, the last matching row wins, and no match leaves the object
        /// at its defaults.
        /// </summary>
        [WebMethod]
        public static PayrollWorkingDetail GetEmployeeLeaveDetailByID(int EmpID, int SlipID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            PayrollWorkingDetail obj = new PayrollWorkingDetail();
            try
            {
                string strsql = "select * from View_GridPayrollWorkingDetailList with (nolock) where EmployeeID=" + EmpID + " and SlipID='" + SlipID + "'";
                DataTable ds = AlertMessage.FillDataTable(strsql);
                for (int i = 0; i < ds.Rows.Count; i++)
                {
                    obj.WDID = Convert.ToInt32(ds.Rows[i]["WDID"]);
                    obj.EmployeeID = Convert.ToInt32(ds.Rows[i]["EmployeeID"]);
                    obj.SlipID = Convert.ToInt32(ds.Rows[i]["SlipID"]);
                    obj.Present = ds.Rows[i]["Present"].ToString();
                    obj.WeeklyOff = ds.Rows[i]["WeeklyOff"].ToString();
                    obj.Holidays = ds.Rows[i]["Holidays"].ToString();
                    obj.OnDuty = ds.Rows[i]["OnDuty"].ToString();
                    obj.Absent = ds.Rows[i]["Absent"].ToString();
                    obj.Unpaid = ds.Rows[i]["Unpaid"].ToString();
                    obj.Casualleave = ds.Rows[i]["Casualleave"].ToString();
                    obj.EarnedLeave = ds.Rows[i]["EarnedLeave"].ToString();
                    obj.SickLeave = ds.Rows[i]["SickLeave"].ToString();
                    obj.MaternityLeave = ds.Rows[i]["MaternityLeave"].ToString();
                    obj.Restricted = ds.Rows[i]["Restricted"].ToString();
                    obj.ExtraWorking = ds.Rows[i]["ExtraWorking"].ToString();
                    obj.CompoffEarned = ds.Rows[i]["CompoffEarned"].ToString();
                    obj.CompoffAvailed = ds.Rows[i]["CompoffAvailed"].ToString();
                    obj.Bereavementleave = ds.Rows[i]["Bereavementleave"].ToString();
                    obj.Active = Convert.ToBoolean(ds.Rows[i]["Active"]);
                }
                return obj;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return obj;
            }
        }

        [WebMethod]
        public static MessageDetail Save(PayrollWorkingDetail obj)
        {
            MessageDetail objMsg = new MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            // This line is outside the try, so a null obj throws here and is not logged. A denied
            // right returns an empty MessageName, the same as a failed save.
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/Payroll/PayrollEmployeeLeave.aspx", obj.WDID == 0 ? "P_Save" : "P_Update"))
            {
                objMsg.MessageName = "";
                return objMsg;
            }
            try
            {
                ParameterList parameter = new ParameterList();
                string StoreProcedure = "Pro_Master_MasterPayrollWorkingDetail";

                // @WDID must stay at index 0, because parameter[0] is read back after the call.
                parameter.Add(new SQLParameter("@WDID", obj.WDID));
                // InputOutput lets the stored procedure write a value back into @WDID, which
                // becomes MessageID below.
                parameter[0].ParameterDirection = ParameterDirection.InputOutput;

                parameter.Add(new SQLParameter("@EmployeeID", obj.EmployeeID));
                parameter.Add(new SQLParameter("@SlipID", obj.SlipID));
                parameter.Add(new SQLParameter("@Present", obj.Present));
                parameter.Add(new SQLParameter("@WeeklyOff", obj.WeeklyOff));
                parameter.Add(new SQLParameter("@Holidays", obj.Holidays));
                parameter.Add(new SQLParameter("@OnDuty", obj.OnDuty));
                parameter.Add(new SQLParameter("@Absent", obj.Absent));
                parameter.Add(new SQLParameter("@Unpaid", obj.Unpaid));
                parameter.Add(new SQLParameter("@Casualleave", obj.Casualleave));
                parameter.Add(new SQLParameter("@EarnedLeave", obj.EarnedLeave));
                parameter.Add(new SQLParameter("@SickLeave", obj.SickLeave));
                parameter.Add(new SQLParameter("@MaternityLeave", obj.MaternityLeave));
                parameter.Add(new SQLParameter("@Restricted", obj.Restricted));
                parameter.Add(new SQLParameter("@ExtraWorking", obj.ExtraWorking));
                parameter.Add(new SQLParameter("@CompoffEarned", obj.CompoffEarned));
                parameter.Add(new SQLParameter("@CompoffAvailed", obj.CompoffAvailed));
                parameter.Add(new SQLParameter("@Bereavementleave", obj.Bereavementleave));
                parameter.Add(new SQLParameter("@Active", obj.Active));
                // The login ID comes from the server-side session user, not from the posted
                // object.
                parameter.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));

                if (obj.WDID == 0)
                    parameter.Add(new SQLParameter("@Action", "I"));
                else
                    parameter.Add(new SQLParameter("@Action", "U"));
                ExecuteQuery.ExecuteNonQuery(StoreProcedure, parameter, 0);

                // MessageID carries whatever the procedure left in @WDID.
                objMsg.MessageID = Convert.ToInt32(parameter[0].ParameterValue);

                if (obj.WDID == 0)
                    objMsg.MessageName = "Save Done";
                else
                    objMsg.MessageName = "Modify Done";
                return objMsg;
            }
            catch (Exception ex)
            {
                // On an exception, the empty MessageName matches the permission-denied reply, so
                // callers cannot tell the two apart from the name alone.
                objMsg.MessageName = "";
                GlobalMethods.WriteError(ex.Message);
                return objMsg;
            }
        }

        /// <summary>
        /// Supplies options for the page's dropdowns, keyed by BindFor. Any key in the list below
        /// reads the same HeadDetail lookup filtered by Code. "ddlemployee" reads active,
        /// non-deleted users. Any other key returns null. The return type is object so either list
        /// type can be sent back.
        /// </summary>
        [WebMethod]
        public static object BindComboBox(string BindFor, string Code)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            try
            {
                if (BindFor == "ddlhead" || BindFor == "ddlguardiantitle" || BindFor == "ddlguardianrelation" || BindFor == "ddlidtype" || BindFor == "ddlcaste" || BindFor == "ddlreligion" || BindFor == "ddlmartialstatus" || BindFor == "ddlbloodgroup" || BindFor == "ddloccupation" || BindFor == "ddlnationality" || BindFor == "ddlmlctype" || BindFor == "ddlkinrelation" || BindFor == "ddlpatientcategory")
                {
                    HeadDetailList objlist = new HeadDetailList();
                    // A null Code becomes empty. Each single quote is doubled so the value stays
                    // inside the SQL string literal; for example, O'Neil becomes O''Neil.
                    string strsql = "select * from View_HeadDetail with (nolock) where HeadCode='" + (Code ?? "").Replace("'", "''") + "'";
                    DataTable ds = AlertMessage.FillDataTable(strsql);
                    for (int i = 0; i < ds.Rows.Count; i++)
                    {
                        HeadDetail obj = new HeadDetail();
                        obj.HeadDetailID = Convert.ToInt32(ds.Rows[i]["HeadDetailID"]);
                        obj.HeadDetailName = ds.Rows[i]["HeadDetailName"].ToString();
                        objlist.Add(obj);
                    }
                    HeadDetail objs = new HeadDetail();
                    objs.HeadDetailID = 0;
                    objs.HeadDetailName = "choose";
                    // A "choose" entry with ID 0 is inserted at the top of the list after loading,
                    // so the first option is always the placeholder, even when the query returns
                    // no rows.
                    objlist.Insert(0, objs);
                    return objlist;
                }
                else if (BindFor == "ddlemployee")
                {
                    UserInfoList objlistt = new UserInfoList();
                    // Active='1' and Deleted=0 limit the employee list to enabled, non-deleted
                    // users.
                    string strsql = "select * from User_UserDetail with (nolock) where Active='1' and Deleted=0";
                    DataTable ds = AlertMessage.FillDataTable(strsql);
                    for (int i = 0; i < ds.Rows.Count; i++)
                    {
                        UserInfo obj = new UserInfo();
                        obj.UserName = ds.Rows[i]["UserName"].ToString();
                        obj.UserID = Convert.ToInt32(ds.Rows[i]["UserID"]);
                        objlistt.Add(obj);
                    }
                    UserInfo objss = new UserInfo();
                    objss.UserName = "choose";
                    objss.UserID = 0;
                    // Uses the same placeholder rule as the head list: "choose" with UserID 0 at
                    // index 0.
                    objlistt.Insert(0, objss);
                    return objlistt;
                }
                else
                {
                    // An unrecognised BindFor key returns null.
                    return null;
                }
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Soft-deletes a working-detail record unless it has already been used in a payslip.
        /// </summary>
        [WebMethod]
        public static MessageDetail DeleteEmployeeleaveDetail(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            MessageDetail objmsg = new MessageDetail();
            // A missing P_Delete right returns a MessageDetail that was never filled in.
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/Payroll/PayrollEmployeeLeave.aspx", "P_Delete")) return objmsg;
            try
            {
                string strMsg = "";
                // This looks for a payslip with the same SlipID and EmployeeID as the record being
                // deleted. If no record has that WDID, the subqueries yield NULL, nothing matches,
                // and the code continues to the update branch.
                string strsql = "select * from Payroll_EmployeeSlip with (nolock) where SlipID=(select SlipID from Payroll_WorkingDetail where WDID=" + ID + ") and EmployeeID=(select EmployeeID from Payroll_WorkingDetail where WDID=" + ID + ")";
                DataTable ds = AlertMessage.FillDataTable(strsql);
                if (ds.Rows.Count > 0)
                {
                    objmsg.MessageID = 0;
                    // MessageID 0 tells the caller the delete was refused because the record is
                    // already used in a payslip.
                    objmsg.MessageName = "Leave Used In Payslip";
                }
                else
                {
                    // The row is kept and flagged Deleted=1, and the modify time and modifying
                    // user are stamped on it. An unknown WDID updates no rows but still reports
                    // MessageID 1.
                    AlertMessage.Insert("update Payroll_WorkingDetail set Deleted=1,MAT=getdate(),MBY='" + GlobalProperties.UserLogin.UserID + "' where WDID=" + ID + "", out strMsg);
                    objmsg.MessageID = 1;
                    objmsg.MessageName = "Work Done";
                }
                return objmsg;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return objmsg;
            }
        }
        #endregion Process
    }
}
