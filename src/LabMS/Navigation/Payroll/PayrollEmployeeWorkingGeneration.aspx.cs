/*
 * Code-behind for a payroll page that turns employees' recorded working days into slip amounts for
 * one slip period. Page_Load checks the session and navigation permission, copies the permission
 * flags into hidden fields and clears the cached employee list. The browser then calls
 * GetPayrollEmployeeDetail, which caches that slip's employees in Session["EmployeeDetail"].
 * UpdateEmployeeSlipDetail toggles one cached employee's GenerateSlip flag.
 * GeneratePaySlipForEmployee reads that cache, so it must run after the load. For each flagged
 * employee with no slip rows yet, GetWorkingDetail prorates every working head by days counted and
 * stores it through SaveEmployeeWorking.
 */
using Common;
using VeltaVex;
using AppCode.BO;
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Security;
using Database.DatabaseHelper;
using Database.Common;
using Security.BusinessLogic.UserAccess;

namespace LabMS.Navigation.Payroll
{
    public class PayrollEmployeeWorkingGeneration : System.Web.UI.Page
    {
        protected HiddenField hdfheadid;
        /// <summary>
        /// Each of these four receives one permission column (P_Save, P_Update, P_Delete, P_Print)
        /// in SetPermissionDetail, so page script can show or hide actions.
        /// </summary>
        protected HiddenField hdfadd;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The redirect sits outside the try, so a missing session goes to the start page
            // rather than the access-denied anchor.
            if (!GlobalProperties.SessionView())
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));
            try
            {
                // The Navigation query value is decoded and then narrowed to Int16. A missing
                // value, a decode failure or a number above 32767 throws, and the catch below
                // sends the user to access denied.
                int id = Convert.ToInt16(Encryption.Decode(Request.QueryString[("Navigation")].ToString()));
                DataTable UserAuthority;
                // UserType 0 takes permissions from the user's role; any other type takes them
                // from rows keyed to the individual user.
                if (GlobalProperties.UserLogin.UserType == 0)
                    UserAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + id + " and RoleID=" + GlobalProperties.UserLogin.RoleID);
                else
                    UserAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + id + " and UserID=" + GlobalProperties.UserLogin.UserID);
                SetPermissionDetail(UserAuthority);
                // Clearing the cache on every load makes the generate and toggle calls see only a
                // list fetched during this visit.
                HttpContext.Current.Session["EmployeeDetail"] = null;
            }
            catch (Exception)
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Copies the first permission row into the hidden fields. With no rows, Rows[0] throws;
        /// the error is logged and rethrown so Page_Load redirects to access denied.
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

        #region Pay Roll Employee Detail

        /// <summary>
        /// Builds the employee list for one slip and caches it for the later toggle and generate
        /// calls. It returns null when the session check fails. If a row fails to convert, the rows
        /// read so far are returned and the session cache is left as it was.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static PayrollEmployeeList GetPayrollEmployeeDetail(int ID)
        {
            if (!UserSession.CheckSession())
                return null;

            PayrollEmployeeList EmployeeList = new PayrollEmployeeList();
            try
            {
                string str = "select * from View_PayrollEmployeeDetailGenerate with (nolock) where SlipID='" + ID + "'";
                DataTable dt = AlertMessage.FillDataTable(str);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    PayrollEmployee Employee = new PayrollEmployee();
                    Employee.FullName = (dt.Rows[i]["FullName"]).ToString();
                    Employee.RoleName = (dt.Rows[i]["RoleName"]).ToString();
                    Employee.Gender = (dt.Rows[i]["Gender"]).ToString();
                    Employee.Education = (dt.Rows[i]["Education"]).ToString();
                    Employee.Anniversary = (dt.Rows[i]["Anniversary"]).ToString();
                    Employee.MotherName = (dt.Rows[i]["MotherName"]).ToString();
                    Employee.FatherName = (dt.Rows[i]["FatherName"]).ToString();
                    Employee.Address = (dt.Rows[i]["Address"]).ToString();
                    Employee.Pincode = (dt.Rows[i]["Pincode"]).ToString();
                    Employee.BasicSalary = (dt.Rows[i]["BasicSalary"]).ToString();
                    Employee.PaymentMode = (dt.Rows[i]["PaymentMode"]).ToString();
                    Employee.BankName = (dt.Rows[i]["BankName"]).ToString();
                    Employee.AccountNo = (dt.Rows[i]["AccountNo"]).ToString();
                    Employee.DL = (dt.Rows[i]["DL"]).ToString();
                    Employee.Mobile = (dt.Rows[i]["Mobile"]).ToString();
                    Employee.EmailID = (dt.Rows[i]["EmailID"]).ToString();
                    Employee.DOJ = (dt.Rows[i]["DOJ"]).ToString();
                    Employee.DOB = (dt.Rows[i]["DOB"]).ToString();
                    Employee.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    Employee.UserID = Convert.ToInt32(dt.Rows[i]["UserID"]);
                    // The view's SlipStatus column becomes the initial GenerateSlip flag, which
                    // decides whether GeneratePaySlipForEmployee processes this employee.
                    Employee.GenerateSlip = Convert.ToBoolean(dt.Rows[i]["SlipStatus"]);

                    EmployeeList.Add(Employee);
                }
                // Later web methods read this cached list instead of querying again, so later
                // edits made in the database are not picked up until this method is called again.
                HttpContext.Current.Session["EmployeeDetail"] = EmployeeList;
                return EmployeeList;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return EmployeeList;
            }
        }

        /// <summary>
        /// Changes the GenerateSlip flag for the cached employee whose UserID equals ID. If nothing
        /// is cached or no entry matches, the lookup or the indexer throws and the method returns
        /// an empty string instead of OK.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string UpdateEmployeeSlipDetail(int ID,bool Status)
        {
            try
            {
                PayrollEmployeeList ListEmployee = (PayrollEmployeeList)HttpContext.Current.Session["EmployeeDetail"];
                int index = ListEmployee.FindIndex(c => c.UserID == ID);
                ListEmployee[index].GenerateSlip = Status;
                // The list is stored back under the same key so the change holds for the next
                // generate call.
                HttpContext.Current.Session["EmployeeDetail"] = ListEmployee;
                return "OK";
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return "";
            }

        }
        #endregion

        #region Generate Salary
        
        /// <summary>
        /// Needs the P_Save right, and returns an empty string without it. This method rethrows
        /// after logging, while the other web methods swallow their errors. It returns Success even
        /// when GetWorkingDetail failed for an employee, because that result is not checked.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string GeneratePaySlipForEmployee(int SlipID)
        {
            try
            {
                if (!UserSession.HasRight("Navigation/Payroll/PayrollEmployeeWorkingGeneration.aspx", "P_Save"))
                    return "";
                PayrollEmployeeList ListEmployee = (PayrollEmployeeList)HttpContext.Current.Session["EmployeeDetail"];
                for (int i = 0; i < ListEmployee.Count; i++)
                {
                    // A count of "0" means no Payroll_EmployeeSlip row exists yet for this
                    // employee and slip. Employees already generated are skipped, which keeps a
                    // repeated call from adding their rows again.
                    string str = VeltaVex.AlertMessage.Get_details("select count(*) from Payroll_EmployeeSlip with (nolock) where EmployeeID='" + ListEmployee[i].UserID + "' and SlipID='" + SlipID + "'");
                    if (str == "0")
                    {
                        if (ListEmployee[i].GenerateSlip)
                        {
                            GetWorkingDetail(ListEmployee[i].UserID, SlipID);
                        }
                    }
                }
                return "Success";
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Reads the employee's working heads from View_EmployeeWorking and prorates each head's
        /// amount over the slip month. Every head is saved on its own, so a failure part way leaves
        /// the earlier heads saved. The error is logged and an empty string returned.
        /// </summary>
        public static string GetWorkingDetail(int  EmployeeID,int SlipID)
        {
            if (!UserSession.CheckSession())
                return null;
            PayrollHeadDetailList phdlist = new PayrollHeadDetailList();
            try
            {
                string str = "select * from View_EmployeeWorking with (nolock) where EmployeeID='" + EmployeeID + "'";
                DataTable dt = AlertMessage.FillDataTable(str);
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
                    phd.WDID = Convert.ToInt32(dt.Rows[i]["WDID"]);
                    phd.EmployeeID = EmployeeID;
                    phdlist.Add(phd);

                    PayrollWorkingDetail LeaveDetail = new PayrollWorkingDetail();
                    // The leave detail, slip month and basic salary do not depend on the head row,
                    // yet they are fetched again for each row.
                    LeaveDetail = GetEmployeeLeaveDetailByID(EmployeeID, SlipID);

                    DateTime SlipMonth;
                    // The slip's HeadDetailCode must be exactly two month digits then four year
                    // digits. When it does not parse, the current month is used, so the day count
                    // then follows the server clock.
                    if (!DateTime.TryParseExact(AlertMessage.Get_details("select HeadDetailCode from Master_HeadListdetail with (nolock) where HeadDetailID=@SlipID", new System.Data.SqlClient.SqlParameter("@SlipID", SlipID)), "MMyyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out SlipMonth))
                        SlipMonth = DateTime.Now;
                    int iYear = SlipMonth.Year;
                    int iMonth = SlipMonth.Month;
                    // numDays is the divisor for the per-day rate; a February slip in a leap year
                    // gives 29.
                    int numDays = DateTime.DaysInMonth(iYear, iMonth);

                    // Days that earn pay are Present, ExtraWorking, SickLeave, Casualleave,
                    // EarnedLeave, WeeklyOff and Holidays. Absent, Unpaid, OnDuty and the other
                    // leave kinds are not counted.
                    decimal TotalCount = Convert.ToDecimal(LeaveDetail.Present) + Convert.ToDecimal(LeaveDetail.ExtraWorking) + Convert.ToDecimal(LeaveDetail.SickLeave) + Convert.ToDecimal(LeaveDetail.Casualleave) + Convert.ToDecimal(LeaveDetail.EarnedLeave) + Convert.ToDecimal(LeaveDetail.WeeklyOff) + Convert.ToDecimal(LeaveDetail.Holidays);
                    string BasicSalary = AlertMessage.Get_details("select BasicSalary from Payroll_EmployeeDetail with (nolock) where EmployeeID=" + EmployeeID + " and Deleted=0 and Active=1");
                    // Only the exact text "0.00" selects a fixed amount; any other percentage
                    // text, including "0", takes the percentage branch.
                    if (phd.Percentage == "0.00")
                    {
                        // Fixed head: Amount 3000 in a 30-day month with TotalCount 25 gives 3000
                        // / 30 = 100 per day, then 100 × 25 = 2500.
                        decimal OneDayAmount = Convert.ToDecimal(phd.Amount) / numDays;
                        phd.Amount = (OneDayAmount * TotalCount).ToString();
                    }
                    else
                    {
                        // Percentage head: BasicSalary 20000 at 10 gives 2000 a month, 2000 / 30 ≈
                        // 66.67 a day, and × 25 ≈ 1666.67. The result is stored unrounded as
                        // decimal text.
                        decimal SalaryPercentage = Convert.ToDecimal(BasicSalary) * (Convert.ToDecimal(phd.Percentage) / 100);
                        decimal OneDayPercentage = SalaryPercentage / numDays;
                        phd.Amount = (OneDayPercentage * TotalCount).ToString();
                    }

                    SaveEmployeeWorking(phd, SlipID);
                }
                return "success";
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Loads the working and leave counts for one employee and slip. When several rows match,
        /// the last row's values win. When none match, the returned object keeps whatever its
        /// constructor set. It returns null only when the session check fails.
        /// </summary>
        public static PayrollWorkingDetail GetEmployeeLeaveDetailByID(int EmpID,int SlipID)
        {
            if (!UserSession.CheckSession())
                return null;
            PayrollWorkingDetail PayrollWorkingDetail = new PayrollWorkingDetail();
            try
            {
                string str = "select * from View_GridPayrollWorkingDetailList with (nolock) where EmployeeID=" + EmpID + " and SlipID='" + SlipID + "'";
                DataTable dt = AlertMessage.FillDataTable(str);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    
                    PayrollWorkingDetail.WDID = Convert.ToInt32(dt.Rows[i]["WDID"]);
                    PayrollWorkingDetail.EmployeeID = Convert.ToInt32(dt.Rows[i]["EmployeeID"]);
                    PayrollWorkingDetail.SlipID = Convert.ToInt32(dt.Rows[i]["SlipID"]);
                    PayrollWorkingDetail.Present = Convert.ToString(dt.Rows[i]["Present"]);
                    PayrollWorkingDetail.WeeklyOff = Convert.ToString(dt.Rows[i]["WeeklyOff"]);
                    PayrollWorkingDetail.Holidays = Convert.ToString(dt.Rows[i]["Holidays"]);
                    PayrollWorkingDetail.OnDuty = Convert.ToString(dt.Rows[i]["OnDuty"]);
                    PayrollWorkingDetail.Absent = Convert.ToString(dt.Rows[i]["Absent"]);
                    PayrollWorkingDetail.Unpaid = Convert.ToString(dt.Rows[i]["Unpaid"]);
                    PayrollWorkingDetail.Casualleave = Convert.ToString(dt.Rows[i]["Casualleave"]);
                    PayrollWorkingDetail.EarnedLeave = Convert.ToString(dt.Rows[i]["EarnedLeave"]);

                    PayrollWorkingDetail.SickLeave = Convert.ToString(dt.Rows[i]["SickLeave"]);
                    PayrollWorkingDetail.MaternityLeave = Convert.ToString(dt.Rows[i]["MaternityLeave"]);
                    PayrollWorkingDetail.Restricted = Convert.ToString(dt.Rows[i]["Restricted"]);
                    PayrollWorkingDetail.ExtraWorking = Convert.ToString(dt.Rows[i]["ExtraWorking"]);
                    PayrollWorkingDetail.CompoffEarned = Convert.ToString(dt.Rows[i]["CompoffEarned"]);

                    PayrollWorkingDetail.CompoffAvailed = Convert.ToString(dt.Rows[i]["CompoffAvailed"]);

                    PayrollWorkingDetail.Bereavementleave = Convert.ToString(dt.Rows[i]["Bereavementleave"]);

                    PayrollWorkingDetail.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                }
                return PayrollWorkingDetail;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return PayrollWorkingDetail;
            }
        }

        /// <summary>
        /// Writes one prorated head into a slip through Pro_Payroll_EmployeeSlipDetail. Action "I"
        /// is sent when EDID is 0 and "U" otherwise, and the id the procedure returns becomes
        /// MessageID.
        /// </summary>
        public static MessageDetail SaveEmployeeWorking(PayrollHeadDetail obj, int SlipID)
        {
            MessageDetail md = new MessageDetail();
            if (!UserSession.CheckSession())
                return null;
            try
            {
                ParameterList plist = new ParameterList();
                string SPName = "Pro_Payroll_EmployeeSlipDetail";
                plist.Add(new SQLParameter("@EDID", obj.EDID));
                // @EDID has to be the first parameter, because its output value is read back later
                // through plist[0].
                plist[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;

                plist.Add(new SQLParameter("@EmployeeID", obj.EmployeeID));
                plist.Add(new SQLParameter("@WDID", obj.WDID));
                plist.Add(new SQLParameter("@SlipID", SlipID));
                plist.Add(new SQLParameter("@Amount", obj.Amount));
                plist.Add(new SQLParameter("@Percentage", obj.Percentage));
                plist.Add(new SQLParameter("@Active", obj.Active));
                plist.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                if (obj.EDID == 0)
                    plist.Add(new SQLParameter("@Action", "I"));
                else
                    plist.Add(new SQLParameter("@Action", "U"));
                ExecuteQuery.ExecuteNonQuery(SPName, plist, 0);
                md.MessageID = Convert.ToInt32(plist[0].ParameterValue);
                if (obj.EDID == 0)
                    md.MessageName = "Save Done";
                else
                    md.MessageName = "Modify Done";
                return md;
            }
            catch (Exception ex)
            {
                // Callers tell a failure by the empty MessageName. GetWorkingDetail ignores this
                // result, so a failed save there only shows up in the error log.
                md.MessageName = "";
                GlobalMethods.WriteError(ex.Message);
                return md;
            }
        }

        /// <summary>
        /// Saves an employee's standing working-head setting through
        /// Pro_Master_MasterPayrollEmployeeWorkingDetail, unlike SaveEmployeeWorking, which writes
        /// slip rows. A new record (EDID 0) needs P_Save and an existing one needs P_Update.
        /// Missing rights return an empty MessageName, and a failed session returns null.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static MessageDetail Save(PayrollHeadDetail obj)
        {
            MessageDetail md = new MessageDetail();
            if (!UserSession.CheckSession())
                return null;
            if (!UserSession.HasRight("Navigation/Payroll/PayrollEmployeeWorkingGeneration.aspx", obj.EDID == 0 ? "P_Save" : "P_Update"))
            {
                md.MessageName = "";
                return md;
            }
            try
            {
                ParameterList plist = new ParameterList();
                string SPName = "Pro_Master_MasterPayrollEmployeeWorkingDetail";
                plist.Add(new SQLParameter("@EDID", obj.EDID));
                plist[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;

                plist.Add(new SQLParameter("@EmployeeID", obj.EmployeeID));
                plist.Add(new SQLParameter("@WDID", obj.WDID));
                plist.Add(new SQLParameter("@Amount", obj.Amount));
                plist.Add(new SQLParameter("@Percentage", obj.Percentage));
                plist.Add(new SQLParameter("@Active", obj.Active));
                plist.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                if (obj.EDID == 0)
                    plist.Add(new SQLParameter("@Action", "I"));
                else
                    plist.Add(new SQLParameter("@Action", "U"));
                ExecuteQuery.ExecuteNonQuery(SPName, plist, 0);
                // The procedure returns the record id through the InputOutput @EDID, and that id
                // becomes MessageID.
                md.MessageID = Convert.ToInt32(plist[0].ParameterValue);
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
        #endregion

        #region Bind Comboboxes

        /// <summary>
        /// Supplies dropdown data. Each returned list starts with a "choose" entry with ID 0, so 0
        /// means nothing selected. A BindFor value not handled here, or any error, returns null.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object BindComboBox(string BindFor,string Code)
        {
            if (!UserSession.CheckSession())
                return null;
            try
            {
                // All of these dropdowns share View_HeadDetail and differ only by the Code sent
                // with the request.
                if (BindFor == "ddlhead" || BindFor == "ddlguardiantitle" || BindFor == "ddlguardianrelation" || BindFor == "ddlidtype" || BindFor == "ddlcaste" || BindFor == "ddlreligion" || BindFor == "ddlmartialstatus" || BindFor == "ddlbloodgroup" || BindFor == "ddloccupation" || BindFor == "ddlnationality" || BindFor == "ddlmlctype" || BindFor == "ddlkinrelation" || BindFor == "ddlpatientcategory")
                {
                    HeadDetailList Headlist = new HeadDetailList();
                    // Single quotes in Code are doubled and a null Code is treated as empty, so
                    // the text stays one quoted literal.
                    string str = "select * from View_HeadDetail with (nolock) where HeadCode='" + (Code ?? "").Replace("'", "''") + "'";
                    DataTable dt = AlertMessage.FillDataTable(str);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        HeadDetail Hlist = new HeadDetail();
                        Hlist.HeadDetailID = Convert.ToInt32(dt.Rows[i]["HeadDetailID"]);
                        Hlist.HeadDetailName = (dt.Rows[i]["HeadDetailName"]).ToString();
                        Headlist.Add(Hlist);
                    }
                    HeadDetail hlist = new HeadDetail();
                    hlist.HeadDetailID = 0;
                    hlist.HeadDetailName = "choose";
                    Headlist.Insert(0, hlist);
                    return Headlist;
                }
                else if (BindFor == "ddlemployee")
                {
                    UserInfoList Uinfolist = new UserInfoList();
                    // The employee dropdown ignores Code and lists only users marked active and
                    // not deleted.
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
    }
}
