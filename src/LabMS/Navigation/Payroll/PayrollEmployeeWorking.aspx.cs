/*
 * Checks the session on page load, decodes the navigation id and copies the user's add, update,
 * delete and print flags into hidden fields. Static page methods then let client script list,
 * read, save and soft-delete an employee's working-head rows, and fill dropdowns. Reads query
 * View_EmployeeWorking and copy columns onto PayrollHeadDetail objects. Saving goes through a
 * stored procedure that returns the row id in its @EDID output parameter, and a delete is refused
 * when Payroll_EmployeeSlip already holds a row for the same work head and employee. Each page
 * method returns null when UserSession.CheckSession fails, and Save and the delete method also
 * check a named right through UserSession.HasRight.
 */
using Common;
using VeltaVex;
using AppCode.BO;
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using Security;
using Database.DatabaseHelper;
using Database.Common;
using Security.BusinessLogic.UserAccess;

namespace LabMS.Navigation.Payroll
{
    public class PayrollEmployeeWorking : System.Web.UI.Page
    {
        protected HiddenField hdfheadid;
        /// <summary>
        /// SetPermissionDetail fills these four fields from the P_Save, P_Update, P_Delete and
        /// P_Print columns, so the rendered page carries the user's rights for this navigation
        /// entry.
        /// </summary>
        protected HiddenField hdfadd;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;

        protected void Page_Load(object sender, EventArgs e)
        {
            // This redirect sits outside the try block, so the thread abort that Response.Redirect
            // raises while ending the response is not caught by the handler below.
            if (!GlobalProperties.SessionView())
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));
            try
            {
                // A missing Navigation parameter, a value that cannot be decoded, or a number
                // outside the Int16 range throws here and ends in the AccessDenied redirect.
                int id = Convert.ToInt16(Encryption.Decode(Request.QueryString[("Navigation")].ToString()));
                DataTable UserAuthority;
                // A UserType of 0 looks the permission up by role; any other type looks it up by
                // the individual user id.
                if (GlobalProperties.UserLogin.UserType == 0)
                    UserAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + id + " and RoleID=" + GlobalProperties.UserLogin.RoleID);
                else
                    UserAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + id + " and UserID=" + GlobalProperties.UserLogin.UserID);
                // SetPermissionDetail rethrows, so a lookup that returns no row also ends in the
                // AccessDenied redirect.
                SetPermissionDetail(UserAuthority);
            }
            catch (Exception)
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Only the first row is read. An empty table throws IndexOutOfRangeException, which is
        /// logged and then rethrown to Page_Load.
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

        #region Pay Roll Employee Work

        /// <summary>
        /// Returns one PayrollHeadDetail per view row for the employee. FullName goes into
        /// WorkHeadCode, EDID into WHDID and WDID into TypeID, so client script must read those
        /// properties under those names.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static PayrollHeadDetailList GetPayrollHeadDetail(int ID)
        {
            if (!UserSession.CheckSession())
                return null;
            PayrollHeadDetailList phdlist = new PayrollHeadDetailList();
            try
            {
                string str = "select * from View_EmployeeWorking with (nolock) where EmployeeID='" + ID + "'";
                DataTable dt = AlertMessage.FillDataTable(str);
                // A null Active, EDID or WDID value throws InvalidCastException in Convert. The
                // catch then returns the rows added before the failing one, so a partial list
                // looks the same as a complete one.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    PayrollHeadDetail phd = new PayrollHeadDetail();

                    phd.WorkHeadCode = (dt.Rows[i]["FullName"]).ToString();
                    phd.WorkHeadDetail = (dt.Rows[i]["WorkHeadDetail"]).ToString();
                    phd.Amount = (dt.Rows[i]["Amount"]).ToString();
                    phd.Percentage = (dt.Rows[i]["Percentage"]).ToString();
                    phd.HeadName = (dt.Rows[i]["HeadName"]).ToString();
                    phd.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    phd.WHDID = Convert.ToInt32(dt.Rows[i]["EDID"]);
                    phd.TypeID = Convert.ToInt32(dt.Rows[i]["WDID"]);
                    phdlist.Add(phd);
                }
                return phdlist;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return phdlist;
            }
        }

        /// <summary>
        /// Looks up a single row by employee and WDID.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static PayrollHeadDetail GetEmployeeDetailListByID(int EMPID, int ID)
        {
            if (!UserSession.CheckSession())
                return null;
            PayrollHeadDetail phd = new PayrollHeadDetail();
            try
            {
                string str = "select * from View_EmployeeWorking with (nolock) where employeeID=" + EMPID + " and WDID='" + ID + "'";
                DataTable dt = AlertMessage.FillDataTable(str);
                // Each row overwrites the same object, so the last row returned wins. When no row
                // matches, a new object with default values is returned.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    phd.Amount = (dt.Rows[i]["Amount"]).ToString();
                    phd.Percentage = (dt.Rows[i]["Percentage"]).ToString();
                    phd.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    phd.WDID = Convert.ToInt32(dt.Rows[i]["WDID"]);
                    phd.EDID = Convert.ToInt32(dt.Rows[i]["EDID"]);
                    phd.EmployeeID = Convert.ToInt32(dt.Rows[i]["EmployeeID"]);
                }
                return phd;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return phd;
            }
        }

        /// <summary>
        /// Works like GetEmployeeDetailListByID but matches on EDID alone.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static PayrollHeadDetail GetPayrollHeadDetailByID(int ID)
        {
            if (!UserSession.CheckSession())
                return null;
            PayrollHeadDetail phd = new PayrollHeadDetail();
            try
            {
                string str = "select * from View_EmployeeWorking with (nolock) where EDID=" + ID;
                DataTable dt = AlertMessage.FillDataTable(str);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    phd.Amount = (dt.Rows[i]["Amount"]).ToString();
                    phd.Percentage = (dt.Rows[i]["Percentage"]).ToString();
                    phd.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    phd.WDID = Convert.ToInt32(dt.Rows[i]["WDID"]);
                    phd.EDID = Convert.ToInt32(dt.Rows[i]["EDID"]);
                    phd.EmployeeID = Convert.ToInt32(dt.Rows[i]["EmployeeID"]);
                }
                return phd;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return phd;
            }
        }

        /// <summary>
        /// An EDID of 0 means a new row, which needs P_Save. Any other value is an update, which
        /// needs P_Update.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static MessageDetail Save(PayrollHeadDetail obj)
        {
            MessageDetail md = new MessageDetail();
            // The MessageDetail is created before this check, but a failed session returns null
            // rather than that object.
            if (!UserSession.CheckSession())
                return null;
            if (!UserSession.HasRight("Navigation/Payroll/PayrollEmployeeWorking.aspx", obj.EDID == 0 ? "P_Save" : "P_Update"))
            {
                // An empty MessageName marks a refused save, the same signal the catch block sends
                // on failure.
                md.MessageName = "";
                return md;
            }
            try
            {
                ParameterList plist = new ParameterList();
                string SPName = "Pro_Master_MasterPayrollEmployeeWorkingDetail";
                plist.Add(new SQLParameter("@EDID", obj.EDID));
                // @EDID is input and output so the procedure can send back the id of the inserted
                // or updated row. The code reads it by index 0, so it must stay the first
                // parameter added.
                plist[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;

                plist.Add(new SQLParameter("@EmployeeID", obj.EmployeeID));
                plist.Add(new SQLParameter("@WDID", obj.WDID));
                plist.Add(new SQLParameter("@Amount", obj.Amount));
                plist.Add(new SQLParameter("@Percentage", obj.Percentage));
                plist.Add(new SQLParameter("@Active", obj.Active));
                plist.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                // The action code follows the same test as the rights check: EDID 0 gives "I",
                // anything else gives "U".
                if (obj.EDID == 0)
                    plist.Add(new SQLParameter("@Action", "I"));
                else
                    plist.Add(new SQLParameter("@Action", "U"));
                ExecuteQuery.ExecuteNonQuery(SPName, plist, 0);
                // MessageID takes the id the procedure returned. For an insert it is the new row's
                // id even though the caller sent 0.
                md.MessageID = Convert.ToInt32(plist[0].ParameterValue);
                // The message text depends on the EDID the caller sent, not on the returned value.
                // For example, EDID 0 gives "Save Done".
                if (obj.EDID == 0)
                    md.MessageName = "Save Done";
                else
                    md.MessageName = "Modify Done";
                return md;
            }
            catch (Exception ex)
            {
                md.MessageName = "";
                GlobalMethods.WriteError(ex.Message);
                return md;
            }
        }

        /// <summary>
        /// The return type is object so that one method can hand back either HeadDetailList or
        /// UserInfoList. Unknown names, a failed session and errors all return null.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object BindComboBox(string BindFor)
        {
            if (!UserSession.CheckSession())
                return null;
            try
            {
                // Any of these thirteen names returns the same list of active, non-deleted working
                // heads.
                if (BindFor == "ddlhead" || BindFor == "ddlguardiantitle" || BindFor == "ddlguardianrelation" || BindFor == "ddlidtype" || BindFor == "ddlcaste" || BindFor == "ddlreligion" || BindFor == "ddlmartialstatus" || BindFor == "ddlbloodgroup" || BindFor == "ddloccupation" || BindFor == "ddlnationality" || BindFor == "ddlmlctype" || BindFor == "ddlkinrelation" || BindFor == "ddlpatientcategory")
                {
                    HeadDetailList Headlist = new HeadDetailList();
                    string str = "select * from Payroll_WorkingHeadDetail with (nolock) where Active=1 and Deleted=0";
                    DataTable dt = AlertMessage.FillDataTable(str);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        HeadDetail Hlist = new HeadDetail();
                        Hlist.HeadName = (dt.Rows[i]["WorkHeadDetail"]).ToString();
                        Hlist.HeadID = Convert.ToInt32(dt.Rows[i]["WHDID"]);
                        Headlist.Add(Hlist);
                    }
                    // The placeholder is added after the loop but inserted at index 0, so "choose"
                    // with id 0 heads the list.
                    HeadDetail hlist = new HeadDetail();
                    hlist.HeadID = 0;
                    hlist.HeadName = "choose";
                    Headlist.Insert(0, hlist);
                    return Headlist;
                }
                else if (BindFor == "ddlemployee")
                {
                    // The employee dropdown lists active, non-deleted users, using UserID as the
                    // value and UserName as the text.
                    UserInfoList Uinfolist = new UserInfoList();
                    string str = "select * from User_UserDetail with (nolock) where Active='1' and Deleted=0";
                    DataTable dt = AlertMessage.FillDataTable(str);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        UserInfo UInfo = new UserInfo();

                        UInfo.UserName = (dt.Rows[i]["UserName"]).ToString();

                        UInfo.UserID = Convert.ToInt32(dt.Rows[i]["UserID"]);
                        Uinfolist.Add(UInfo);
                    }
                    UserInfo UInfo1 = new UserInfo();
                    UInfo1.UserName = "choose";
                    UInfo1.UserID = 0;
                    Uinfolist.Insert(0, UInfo1);
                    return Uinfolist;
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
        #endregion

        #region Delete Employee Work Detail

        /// <summary>
        /// Soft-deletes one working-detail row by EDID. MessageID 1 means it was marked deleted; 0
        /// means it was blocked because a payslip uses it.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static MessageDetail DeleteEmployeeworkingDetail(int ID)
        {
            if (!UserSession.CheckSession())
                return null;
            MessageDetail Message = new MessageDetail();
            // Without P_Delete the method returns a MessageDetail with its default values rather
            // than null.
            if (!UserSession.HasRight("Navigation/Payroll/PayrollEmployeeWorking.aspx", "P_Delete"))
                return Message;
            try
            {
                string Str = "";
                // The subqueries look up the WDID and EmployeeID of row EDID, then search for
                // payslips that match both. For example, if EDID 5 has WDID 3 and EmployeeID 12,
                // any slip with WDID 3 and EmployeeID 12 blocks the delete.
                string Str1 = "select * from Payroll_EmployeeSlip with (nolock) where WDID=(select WDID from Payroll_EmployeeWorkingDetail where EDID=" + ID + ") and EmployeeID=(select EmployeeID from Payroll_EmployeeWorkingDetail where EDID=" + ID + ")";
                DataTable dt = VeltaVex.AlertMessage.FillDataTable(Str1);
                if (dt.Rows.Count > 0)
                {
                    Message.MessageID = 0;
                    Message.MessageName = "Leave Used In Payslip";
                }
                else
                {
                    // The row stays in the table: it is marked Deleted=1, and MAT and MBY record
                    // the server time and the user who made the change.
                    VeltaVex.AlertMessage.Insert("update Payroll_EmployeeWorkingDetail set Deleted=1,MAT=getdate(),MBY='" + GlobalProperties.UserLogin.UserID + "' where EDID=" + ID + "", out Str);
                    Message.MessageID = 1;
                    Message.MessageName = "Work Done";
                }
                return Message;
            }
            catch (Exception ex)
            {
                // On an error the message keeps whatever values were set before the failure, with
                // no extra failure flag.
                GlobalMethods.WriteError(ex.Message);
                return Message;
            }
        }

        #endregion
    }
}
