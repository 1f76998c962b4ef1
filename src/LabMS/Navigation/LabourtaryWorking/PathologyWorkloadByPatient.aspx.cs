/*
 * Serves a pathology workload page that lists recent bills by patient, opens a bill for resulting,
 * and records validation and print actions. Page_Load decodes the navigation ID from the query
 * string, reads the user's permission row and copies its flags into hidden fields and the session.
 * The static web methods are called from the client afterwards and depend on that session state,
 * mainly NavigationID and WorkloadPrint. GetWorkloadDetail builds rows with a live turnaround
 * countdown, and the print and validate methods pick their path from the URF and ADV settings.
 */
using Newtonsoft.Json;
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Security.BusinessLogic;
using Database.Common;
using VeltaVex;
using Database.DatabaseHelper;

namespace LabMS.Navigation.LabourtaryWorking
{
    public partial class PathologyWorkloadByPatient : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The redirect is outside the try block, so the catch below cannot turn a session
            // failure into the access-denied redirect.
            if (!Common.GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));

            try
            {
                // A missing Navigation parameter or a decoded value that is not a small integer
                // throws here and falls through to the access-denied redirect. The value is stored
                // in the session because the print web methods read it later.
                int NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                HttpContext.Current.Session["NavigationID"] = NavigationID;
                DataTable dtblAuthority;
                // A user type of 0 is checked by role, and any other type by user ID.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                    dtblAuthority =
                        AlertMessage.FillDataTable(
                            "select * from View_NavigationPermission with (nolock) where NavigationID=" +
                            NavigationID + " and RoleID=" +
                            Common.GlobalProperties.UserLogin.RoleID);
                else
                    dtblAuthority =
                        AlertMessage.FillDataTable(
                            "select * from View_NavigationPermission with (nolock) where  NavigationID=" +
                            NavigationID + " and UserID=" + Common.GlobalProperties.UserLogin.UserID);
                // An empty permission table throws inside SetPermissionDetail and also ends in the
                // access-denied redirect.
                SetPermissionDetail(dtblAuthority);
            }
            catch (Exception)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Only the first permission row is read, so any extra rows returned by the view are
        /// ignored. The row must hold the P_Save, P_Update, P_Delete and P_Print columns.
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();

                hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();

                hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();

                hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();

                // PrintPathologyBillByReport compares this value with the exact text "True", so
                // the column's string form decides whether printed reports get the H=1 and F=1
                // layout.
                HttpContext.Current.Session["WorkloadPrint"] = navigationAuthority.Rows[0]["P_Print"].ToString();
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                // The exception is rethrown so that Page_Load's catch redirects to the
                // access-denied anchor.
                throw;
            }
        }


        /// <summary>
        /// Clears the order, group and sample selections so the resulting page opens on the chosen
        /// bill alone. It returns a relative URL that the client is expected to navigate to.
        /// </summary>
        [WebMethod]
        public static string ShowDetail(int BillID)
        {
            HttpContext.Current.Session["OrderID"] = null;
            HttpContext.Current.Session["GroupID"] = null;
            HttpContext.Current.Session["SampleID"] = null;
            HttpContext.Current.Session["BillID"] = null;
            HttpContext.Current.Session["BillID"] = BillID;

            // The query string is an encoded constant, not the bill ID, because the bill travels
            // to the next page through the session.
            return "../PathologyWorking/PathologyResulting.aspx?" + Security.Encryption.Encode("aLEX jOHN sMITH");
        }
        [WebMethod]
        public static AppCode.BO.PathologyDetailList GetWorkloadDetail(string FromDate, string ToDate, string PatientFilter)
        {
            // A failed session check returns null rather than an empty list, so the client has to
            // handle both.
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) { return null; }

            // Created before the try so both the normal and the error path return the same list,
            // possibly partly filled.
            AppCode.BO.PathologyDetailList PathologyDetailList = new AppCode.BO.PathologyDetailList();
            try
            {
                // Single quotes are doubled so the filter text stays inside the quoted LIKE
                // pattern, and a null filter becomes an empty pattern that matches every row.
                var safePatientFilter = (PatientFilter ?? string.Empty).Replace("'", "''");

                // Dates arrive as dd/MM/yyyy and are written as yyyyMMdd. One day is added to
                // ToDate and the comparison is strict, so every booking on ToDate is included.
                // Rows are limited to centres the user holds an active permission for, and only
                // the 50 highest bill IDs are returned. A date that does not parse throws here and
                // the method returns an empty list.
                var sqlCmd = "select top 50  * from  View_LabourtaryWorkloadDetailByBill with (nolock) where CentreID in (select CentreID from  Company_CentrePermissionDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID + "'  and Status=1) and BookingDate >= '" + (DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and BookingDate < '" + (DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and patientbookingfilter like '%" + safePatientFilter + "%' order by BillID desc";
                DataTable dtblBillDetail = AlertMessage.FillDataTable(sqlCmd);
                for (int i = 0; i < dtblBillDetail.Rows.Count; i++)
                {
                    AppCode.BO.PathologyDetail objPathologyDetail = new AppCode.BO.PathologyDetail();

                    objPathologyDetail.BillID = Convert.ToInt32(dtblBillDetail.Rows[i]["BillID"]);
                    objPathologyDetail.UHID = dtblBillDetail.Rows[i]["UHID"].ToString();
                    objPathologyDetail.PatientName = dtblBillDetail.Rows[i]["PatientName"].ToString();
                    objPathologyDetail.Mobile = dtblBillDetail.Rows[i]["Mobile"].ToString();
                    objPathologyDetail.EmailID = dtblBillDetail.Rows[i]["EmailID"].ToString();
                    objPathologyDetail.Age = dtblBillDetail.Rows[i]["Age"].ToString();
                    objPathologyDetail.BloodGroup = dtblBillDetail.Rows[i]["BloodGroup"].ToString();
                    objPathologyDetail.TestList = dtblBillDetail.Rows[i]["TestList"].ToString();
                    objPathologyDetail.BillType = dtblBillDetail.Rows[i]["BillType"].ToString();
                    objPathologyDetail.BillNo = dtblBillDetail.Rows[i]["BillNo"].ToString();
                    objPathologyDetail.BillOpenDate = dtblBillDetail.Rows[i]["BillOpenDate"].ToString();
                    objPathologyDetail.CentreName = dtblBillDetail.Rows[i]["CentreName"].ToString();
                    objPathologyDetail.DoctorName = dtblBillDetail.Rows[i]["DoctorName"].ToString();
                    // Convert.ToBoolean throws on a null column, which stops the loop and returns
                    // only the rows added so far.
                    objPathologyDetail.Status = Convert.ToBoolean(dtblBillDetail.Rows[i]["Status"]);
                    objPathologyDetail.VerifiedStatus = Convert.ToBoolean(dtblBillDetail.Rows[i]["VerifiedStatus"]);

                    objPathologyDetail.Recheck = dtblBillDetail.Rows[i]["ReportValidation"].ToString();

                    try
                    {
                        // The date part and the time part come from separate columns and are
                        // joined into one string. The string is then parsed back below into a
                        // single timestamp.
                        string ReceiveDateTime = Convert.ToDateTime(dtblBillDetail.Rows[i]["ReceiveDate"]).ToString("dd/MM/yyyy") + " "
                                                 +
                                                 Convert.ToDateTime(dtblBillDetail.Rows[i]["ReceiveTime"]).ToString("HH:mm:ss");

                        DateTime sampleDateTime = DateTime.ParseExact(ReceiveDateTime, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                        // TATTime is read as hours and minutes separated by a colon. For example,
                        // "04:15" gives 4 hours and 15 minutes.
                        int h = Convert.ToInt32((dtblBillDetail.Rows[i]["TATTime"].ToString().Split(':'))[0]);
                        int m = Convert.ToInt32((dtblBillDetail.Rows[i]["TATTime"].ToString().Split(':'))[1]);

                        TimeSpan t = new TimeSpan(h, m, 0);

                        DateTime final = sampleDateTime.Add(t);

                        // This is the time left until the turnaround deadline. Received at
                        // 09:30:00 with TATTime "04:15", the deadline is 13:45:00. At 12:00:00 the
                        // same day the timer reads 1H:45M:0S.
                        TimeSpan FinalTime = final - DateTime.Now;

                        // After the deadline every part turns negative, and TotalHours is
                        // truncated toward zero. Thirty minutes overdue therefore shows as
                        // 0H:-30M:0S.
                        objPathologyDetail.TATTimer = (int)FinalTime.TotalHours + "H:" + FinalTime.Minutes + "M:" +
                                                        FinalTime.Seconds + "S";
                    }
                    catch (Exception Ex)
                    {
                        Common.GlobalMethods.WriteError(Ex.Message);
                        objPathologyDetail.TATTimer = "Sample Detail Missing";
                    }

                    PathologyDetailList.Add(objPathologyDetail);

                }
                return PathologyDetailList;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return PathologyDetailList;
            }

        }

        #region PRINT BILL
        /// <summary>
        /// Records the print and returns the report viewer URL, or "Error" when ID is zero or
        /// negative. It returns the exception message on failure and null when the session or
        /// P_Print right check fails.
        /// </summary>
        [WebMethod]
        public static string PrintPathologyBillByReport(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession() || !Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/LabourtaryWorking/PathologyWorkloadByPatient.aspx", "P_Print"))
            { return null; }
            try
            {
                var UrineReportFormat = false;
                //Start is Urine Report  Format Customized
                var settingDetail = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "URF" && o.Active);
                // Every matching entry is already active, so the flag ends up true exactly when at
                // least one active URF setting exists.
                foreach (var item in settingDetail)
                {
                    UrineReportFormat = item.Active;
                }
                if (!UrineReportFormat)
                {
                    // Compared with the value stored by SetPermissionDetail. A missing session
                    // value becomes an empty string and takes the H=0, F=0 path.
                    if (Convert.ToString(HttpContext.Current.Session["WorkloadPrint"]) == "True")
                    {
                        // ReportPrintValidate's null or empty return is not checked, so a failed
                        // rights check there does not stop the URL from being built.
                        PathologyWorkloadByPatient.ReportPrintValidate(ID, true);
                        // The ID check comes after the print has already been recorded.
                        if (ID <= 0)
                            return "Error";
                        HttpContext.Current.Session["DataInformation"] = null;
                        // Session["NavigationID"] comes from Page_Load. If it is missing, the
                        // ToString calls below throw and the caller receives the exception
                        // message.
                        HttpContext.Current.Session["Procedure"] = AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + (HttpContext.Current.Session["NavigationID"]) + "'");
                        HttpContext.Current.Session["ID"] = ID;
                        return ((Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=" + Security.Encryption.Encode((HttpContext.Current.Session["NavigationID"]).ToString()) + "&@ID=" + Security.Encryption.Encode(ID.ToString()) + "&@H=" + Security.Encryption.Encode("1") + "&@F=" + Security.Encryption.Encode("1") + "&ProcedureName=" + Security.Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));
                    }
                    // This path records no print and leaves Session["ID"] and
                    // Session["DataInformation"] as they were. Only the procedure name is
                    // refreshed before the H=0, F=0 URL is returned.
                    HttpContext.Current.Session["Procedure"] = AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + (HttpContext.Current.Session["NavigationID"]) + "'");
                    return ((Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=" + Security.Encryption.Encode((HttpContext.Current.Session["NavigationID"]).ToString()) + "&@ID=" + Security.Encryption.Encode(ID.ToString()) + "&@H=" + Security.Encryption.Encode("0") + "&@F=" + Security.Encryption.Encode("0") + "&ProcedureName=" + Security.Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));
                }
                else
                {
                    // With the URF setting active, the permission flag is not consulted and the
                    // H=1, F=1 URL is always built.
                    PathologyWorkloadByPatient.ReportPrintValidate(ID, true);
                    if (ID <= 0)
                        return "Error";
                    HttpContext.Current.Session["DataInformation"] = null;
                    HttpContext.Current.Session["Procedure"] = AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + (HttpContext.Current.Session["NavigationID"]) + "'");
                    HttpContext.Current.Session["ID"] = ID;
                    return ((Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=" + Security.Encryption.Encode((HttpContext.Current.Session["NavigationID"]).ToString()) + "&@ID=" + Security.Encryption.Encode(ID.ToString()) + "&@H=" + Security.Encryption.Encode("1") + "&@F=" + Security.Encryption.Encode("1") + "&ProcedureName=" + Security.Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));
                }
            }//End is Urine Report Format Customized
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return ex.Message;
            }
        }
        #endregion

        #region ReportValidate

        /// <summary>
        /// Returns an empty string when the validation is written, "OK" when the user has no
        /// condition-doctor order on the bill and nothing is written, "error" on failure and null
        /// without a session.
        /// </summary>
        [WebMethod]
        public static string ReportValidate(int BillID, bool Status)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            try
            {
                var UrineReportFormat = false;
                //Start is Urine Report  Format Customized
                var settingDetail = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "URF" && o.Active);
                foreach (var item in settingDetail)
                {
                    UrineReportFormat = item.Active;
                }
                if (!UrineReportFormat)
                {
                    // Get_details returns the first value as a string. A result of "0" is swapped
                    // for a fixed ID before the order count.
                    string DoctorID = AlertMessage.Get_details("select DoctorID from user_UserDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID + "' ");
                    if (DoctorID == "0")
                        DoctorID = "9999999";

                    string Data = "0";
                    string ADData = "0";
                    bool AdvancedDiscountStatus = false;
                    var AdvancedDiscountsettingDetail = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "ADV" && o.Active);
                    foreach (var item in AdvancedDiscountsettingDetail)
                    {
                        AdvancedDiscountStatus = item.Active;
                    }
                    // With an active ADV setting the count is skipped, and "#" stands in as a
                    // non-zero result so the validation goes ahead.
                    if (!AdvancedDiscountStatus)
                        Data = AlertMessage.Get_details("select count(*) from Bill_OrderDetail with (nolock) where BillID='" + BillID + "' and  (CondDoctorID='" + DoctorID + "' or  Cond1DoctorID='" + DoctorID + "' or  Cond2DoctorID ='" + DoctorID + "' or  Cond3DoctorID='" + DoctorID + "')");
                    else
                        Data = "#";
                    if (Data != "0")
                    {
                        Database.Common.ParameterList parm = new Database.Common.ParameterList();
                        parm.Add(new Database.Common.SQLParameter("@ID", BillID));
                        parm.Add(new Database.Common.SQLParameter("@Status", Status));
                        parm.Add(new Database.Common.SQLParameter("@Type", "B"));
                        parm.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                        parm.Add(new Database.Common.SQLParameter("@Action", "I"));
                        // Calls the same procedure with the same parameters as the URF branch
                        // below. Both branches pass the client's Status through unchanged.
                        ExecuteQuery.ExecuteNonQuery("Pro_Labourtary_ResultValidateDetail", parm, 0);
                        return "";
                    }
                }
                else
                {
                    Database.Common.ParameterList parm = new Database.Common.ParameterList();
                    parm.Add(new Database.Common.SQLParameter("@ID", BillID));
                    parm.Add(new Database.Common.SQLParameter("@Status", Status));
                    parm.Add(new Database.Common.SQLParameter("@Type", "B"));
                    parm.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                    parm.Add(new Database.Common.SQLParameter("@Action", "I"));
                    ExecuteQuery.ExecuteNonQuery("Pro_Labourtary_ResultValidateDetail", parm, 0);
                    return "";
                }
                // Reached only when no order line matched, so "OK" here means nothing was
                // recorded.
                return "OK";
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return "error";
            }

        }

        #endregion

        #region ReportPrintValidate

        /// <summary>
        /// Also called directly by PrintPathologyBillByReport, where OrderID is the report ID. It
        /// returns null without a session or P_Print right, and an empty string after writing.
        /// </summary>
        [WebMethod]
        public static string ReportPrintValidate(int OrderID, bool Status)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession() || !Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/LabourtaryWorking/PathologyWorkloadByPatient.aspx", "P_Print"))
                return null;
            try
            {
                Database.Common.ParameterList parm = new Database.Common.ParameterList();
                parm.Add(new Database.Common.SQLParameter("@ID", OrderID));
                parm.Add(new Database.Common.SQLParameter("@Status", Status));
                parm.Add(new Database.Common.SQLParameter("@Type", "B"));
                parm.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                parm.Add(new Database.Common.SQLParameter("@Action", "I"));
                ExecuteQuery.ExecuteNonQuery("Pro_Labourtary_ResultPrintDetail", parm, 0);
                return "";
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                // Rethrown so the caller sees the failure. PrintPathologyBillByReport catches it
                // and returns the message text.
                throw;
            }
        }

        #endregion
    }
}
