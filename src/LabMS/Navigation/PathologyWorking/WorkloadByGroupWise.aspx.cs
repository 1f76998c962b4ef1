/*
 * Serves a pathology workload screen that lists billed test groups with turnaround timers and lets
 * users open results, validate reports and print them. Page_Load decodes a navigation id from the
 * query string, loads the role or user permission row, and copies its save, update, delete and
 * print flags into hidden fields and the session. The static web methods are called from client
 * script. BindComboBox fills the filter lists, GetWorkloadDetail returns up to 50 filtered rows,
 * ShowDetail stores the chosen bill and group before the result page opens, and ReportValidate
 * records validation. PrintPathologyBillByReport depends on the session values Page_Load sets; it
 * may call ReportPrintValidate, queues notices through SendSMS and SendMail, and returns an output
 * URL.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


namespace LabMS.Navigation.PathologyWorking
{
    public partial class WorkloadByGroupWise : System.Web.UI.Page
    {
        /// <summary>
        /// Sets up navigation and permission state for the page. Every later web method that reads
        /// Session["NavigationID"] or Session["WorkloadPrint"] depends on this having run in the
        /// same session.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Response.Redirect with a single argument ends the response, so a request without a
            // valid session never reaches the permission lookup below.
            if (!Common.GlobalProperties.SessionView())
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));
            try
            {
                // A missing Navigation key makes ToString throw. A decoded value that is not
                // numeric, or that falls outside the Int16 range, also throws. Either case lands
                // in the catch and redirects to the access-denied anchor. The id is kept in
                // session because PrintPathologyBillByReport later uses it to find the procedure
                // name and to build the output URL.
                int navigationId = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                HttpContext.Current.Session["NavigationID"] = navigationId;
                DataTable dtNavigationAuthority;
                // UserType 0 looks permissions up by role; any other value looks them up by the
                // individual user id. Both queries read the same view, and only the first row
                // returned is used.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                {
                    dtNavigationAuthority =
                        VeltaVex.AlertMessage.FillDataTable(
                            "select * from View_NavigationPermission with (nolock) where NavigationID=" + navigationId +
                            " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID);
                }

                else
                {
                    dtNavigationAuthority =
                        VeltaVex.AlertMessage.FillDataTable(
                            "select * from View_NavigationPermission with (nolock) where  NavigationID=" +
                            navigationId + " and UserID=" + Common.GlobalProperties.UserLogin.UserID);
                }

                // Throws on an empty result, which sends control to the catch below.
                SetPermissionDetail(dtNavigationAuthority);
            }
            catch (Exception)
            {
                // Any failure in the block above ends here, including a missing permission row
                // rethrown by SetPermissionDetail.
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Reads only the first row. With no rows, Rows[0] throws, and the error is logged and
        /// rethrown so that Page_Load's catch redirects instead of showing a page with empty flags.
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                // The hidden fields pass the flags to client script as text, such as "True" or
                // "False", the string form of boolean columns.
                hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString(); ;
                hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString(); ;
                hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
                hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();
                // The print flag is also stored in session because static web methods cannot reach
                // these controls. PrintPathologyBillByReport compares this value with "True"
                // exactly.
                HttpContext.Current.Session["WorkloadPrint"] = navigationAuthority.Rows[0]["P_Print"].ToString();
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Clears the order and sample selection, then stores the chosen bill and group in session
        /// for the page the returned relative URL points to. The query string is a fixed encoded
        /// value rather than the ids, so the target page must read BillID and GroupID from session.
        /// No session check is made here.
        /// </summary>
        [WebMethod]
        public static string ShowDetail(int BillID,int GroupID)
        {
            HttpContext.Current.Session["OrderID"] = null;
            HttpContext.Current.Session["SampleID"] = null;
            HttpContext.Current.Session["GroupID"] = null;
            HttpContext.Current.Session["GroupID"] = GroupID;
            HttpContext.Current.Session["BillID"] = null;
            HttpContext.Current.Session["BillID"] = BillID;
            return "PathologyResulting.aspx?" + Security.Encryption.Encode("ExampleUserKey5550100000");
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a quoted SQL literal; for example,
        /// a'b becomes a''b. Null becomes empty, which in the LIKE filter below matches every row.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns null when there is no valid session. Otherwise it returns a list, which is empty
        /// or partial if a failure occurs, because the outer catch returns whatever rows were added
        /// before the exception.
        /// </summary>
        [WebMethod]
        public static AppCode.BO.PathologyDetailList GetWorkloadDetail(string FromDate, string ToDate, String PatientFilter, string groupid,string status)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            // Created before the try so the catch can return it with any rows already added.
            var list = new AppCode.BO.PathologyDetailList();
            try
            {
                String statusq = "";
                String sql="";
                // Status "A" drops the validation filter; any other code is matched exactly
                // against the ReportValidation column.
                if (status == "A")
                    statusq = "";
                else
                    statusq = " and ReportValidation='" + EscapeSql(status) + "' ";

                // A groupid of "0", the id of the Choose entry from BindComboBox, means all
                // groups; the else branch adds a group match. Both queries keep only centres where
                // the user holds an active permission, match the patient filter as a substring,
                // and take the 50 rows with the highest BillID. FromDate and ToDate must be in
                // dd/MM/yyyy form, or ParseExact throws and an empty list is returned. The end
                // date is moved one day ahead and compared with '<', so bookings on the whole last
                // day are included.
                if (groupid == "0")
                    sql = "select top 50  * from View_WorkloadAccordingGroup with (nolock) where isProfile=0 and CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID + "'  and Status=1)  " + statusq + "  and BookingDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and patientbookingfilter like '%" + EscapeSql(PatientFilter) + "%' order by BillID desc";
                else
                    sql = "select top 50  * from View_WorkloadAccordingGroup with (nolock) where  isProfile=0 and groupid='" + EscapeSql(groupid) + "' " + statusq + " and CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID + "'  and Status=1) and BookingDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and patientbookingfilter like '%" + EscapeSql(PatientFilter) + "%' order by BillID desc";

                DataTable PatientList = VeltaVex.AlertMessage.FillDataTable(sql);
                // Builds one entry per row in query order, so the list stays sorted by BillID
                // descending.
                for (int j = 0; j < PatientList.Rows.Count; j++)
                {
                    var data = new AppCode.BO.PathologyDetail();
                    // Convert.ToInt32 and Convert.ToBoolean throw on DBNull. A null in BillID,
                    // GroupID, Status, VerifiedStatus, Collect or Balance therefore stops the loop
                    // through the outer catch, and only earlier rows are returned.
                    data.BillID = Convert.ToInt32(PatientList.Rows[j]["BillID"]);
                    data.GroupID = Convert.ToInt32(PatientList.Rows[j]["GroupID"]);
                    data.UHID = PatientList.Rows[j]["UHID"].ToString();
                    data.PatientName = PatientList.Rows[j]["PatientName"].ToString();
                    data.Mobile = PatientList.Rows[j]["Mobile"].ToString();
                    data.EmailID = PatientList.Rows[j]["EmailID"].ToString();
                    data.Age = PatientList.Rows[j]["Age"].ToString();
                    data.BloodGroup = PatientList.Rows[j]["BloodGroup"].ToString();
                    data.TestList = PatientList.Rows[j]["TestList"].ToString();
                    data.BillType = PatientList.Rows[j]["BillType"].ToString();
                    data.TestGroup = PatientList.Rows[j]["GroupName"].ToString();
                    data.BillNo = PatientList.Rows[j]["BillNo"].ToString();
                    data.BillOpenDate = PatientList.Rows[j]["BillOpenDate"].ToString();
                    data.CentreName = PatientList.Rows[j]["CentreName"].ToString();
                    data.DoctorName = PatientList.Rows[j]["DoctorName"].ToString();
                    data.Status = Convert.ToBoolean(PatientList.Rows[j]["Status"]);
                    data.VerifiedStatus = Convert.ToBoolean(PatientList.Rows[j]["VerifiedStatus"]);
                    // Exposed as Recheck; this is the same column the status filter above matches.
                    data.Recheck = PatientList.Rows[j]["ReportValidation"].ToString();
                    data.Collect = Convert.ToBoolean(PatientList.Rows[j]["Collect"]);
                    data.Balance = Convert.ToBoolean(PatientList.Rows[j]["Balance"]);
                    data.ContainerRemark = PatientList.Rows[j]["ContainerRemark"].ToString();
                    data.Remark = PatientList.Rows[j]["Remark"].ToString();
                    // The deadline is the receive date plus the receive time plus TATTime read as
                    // hours:minutes, and the timer is that deadline minus now. Example: a row
                    // received at 09:30:00 with TATTime "4:15" has a deadline of 13:45:00, so at
                    // 12:00:00 the text is "1H:45M:0S". Once overdue the parts turn negative: at
                    // 14:00:00 the gap is minus 15 minutes, TotalHours of -0.25 truncates to 0,
                    // and the text is "0H:-15M:0S".
                    try
                    {
                        // The date part of ReceiveDate and the time part of ReceiveTime are joined
                        // as text and parsed back. Any time of day held in ReceiveDate, and any
                        // date held in ReceiveTime, is therefore dropped.
                        String fullDateTime = Convert.ToDateTime(@PatientList.Rows[j]["ReceiveDate"]).ToString("dd/MM/yyyy") + " " + Convert.ToDateTime(PatientList.Rows[j]["ReceiveTime"]).ToString("HH:mm:ss");
                        DateTime dt = DateTime.ParseExact(fullDateTime, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                        // This throws for a TATTime without a colon or with non-numeric parts; a
                        // DBNull receive date or time throws above. Such a row gets "Sample Not
                        // Found" instead of a timer but still stays in the list.
                        int hours = Convert.ToInt32(PatientList.Rows[j]["TATTime"].ToString().Split(':')[0]);
                        int mins = Convert.ToInt32(PatientList.Rows[j]["TATTime"].ToString().Split(':')[1]);
                        // The TimeSpan constructor carries minutes above 59 into hours, so "1:90"
                        // adds 2 hours 30 minutes.
                        TimeSpan ts = new TimeSpan(hours, mins, 00);
                        DateTime mydt = dt.Add(ts);
                        TimeSpan ts1 = mydt - DateTime.Now;
                        // The cast truncates TotalHours toward zero, while Minutes and Seconds are
                        // the leftover components. A gap of more than a day therefore shows as a
                        // large hour count; for example, 27 hours gives "27H".
                        data.TATTimer = ((int)ts1.TotalHours).ToString() + "H:" + ts1.Minutes.ToString() + "M:" + ts1.Seconds.ToString() + "S";
                    }
                    catch (Exception ex)
                    {
                        Common.GlobalMethods.WriteError(ex.Message);
                        data.TATTimer = "Sample Not Found";
                    }
                    // Added whether the timer was computed or replaced by the fallback text.
                    list.Add(data);
                }
                return list;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return list;
            }
        }


        /// <summary>
        /// Requires a session and the P_Print right, and returns null without them. Returns "" when
        /// the session print flag is not "True" or on any exception. Returns "Error" when ID is
        /// zero or less. Otherwise returns an application-relative output URL with each parameter
        /// encoded.
        /// </summary>
        [WebMethod]
        public static string PrintPathologyBillByReport(Int32 ID, string Status,int GroupID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession() || !Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/PathologyWorking/WorkloadByGroupWise.aspx", "P_Print"))
                return null;
            try
            {
                // Becomes true when any URF setting row exists, because the filter already keeps
                // only active rows. It chooses between the two branches below.
                bool ShowOutputFormat = false;
                var data1 =
                    Common.GlobalProperties.SettingDetail.Where(
                        o => o.SettingCode == "URF" && o.Active == true);
                foreach (var k in data1)
                    ShowOutputFormat = k.Active;

                if (ShowOutputFormat == false)
                {
                    // SetPermissionDetail sets this value. If Page_Load never ran in this session
                    // the value is null, ToString throws, and the outer catch returns "".
                    if (HttpContext.Current.Session["WorkloadPrint"].ToString() == "True")
                    {
                        // Statuses V and P record the print before the URL is built.
                        // ReportPrintValidate's return value is ignored; if it throws, the outer
                        // catch returns "".
                        if (Status == "V" || Status=="P")
                            ReportPrintValidate(ID, true);
                        if (ID > 0)
                        {
                            HttpContext.Current.Session["DataInformation"] = null;
                            // Looks the procedure name up by the navigation id stored in Page_Load
                            // and keeps it in session; it is read back below to encode into the
                            // URL.
                            var ProcedureName = VeltaVex.AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"] + "'");
                            HttpContext.Current.Session["Procedure"] = ProcedureName;
                            HttpContext.Current.Session["ID"] = ID;
                            String DoctorID = VeltaVex.AlertMessage.Get_details("select top 1 RefDoctorID from Bill_BillDetail with (nolock) where BillID='" + ID + "'");
                            String CentreID = VeltaVex.AlertMessage.Get_details("select top 1 CentreID from Bill_BillDetail with (nolock) where BillID='" + ID + "'");
                            // TryParse leaves 0 when the bill has no doctor or centre value or the
                            // text is not numeric. SendSMS and SendMail then look up id 0.
                            int centreID1 = 0, doctorID1=0;
                            int.TryParse(CentreID, out centreID1);
                            int.TryParse(DoctorID, out doctorID1);
                            // Notices are queued before the URL is returned. Their results are not
                            // checked, since each method catches its own errors.
                            SendSMS(ID, centreID1, doctorID1);
                            SendMail(ID, centreID1, doctorID1);
                            // A static method has no page instance, so ResolveUrl is reached
                            // through the current handler, which is this page. The tilde resolves
                            // to the application root.
                            if (Status == "V" || Status=="P")
                                return ((Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=" +
                                    Security.Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString()) +
                                    "&@ID=" + Security.Encryption.Encode(ID.ToString()) + "&@H=" +
                                    Security.Encryption.Encode("1") + "&@F=" +
                                    Security.Encryption.Encode("1") + "&@GroupID=" +
                                    Security.Encryption.Encode(GroupID.ToString()) + "&@status=" +
                                    Security.Encryption.Encode(Status) + "&ProcedureName=" +
                                    Security.Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));
                            else
                                return ((Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=" +
                                    Security.Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString()) +
                                    "&@ID=" + Security.Encryption.Encode(ID.ToString()) + "&@H=" +
                                    Security.Encryption.Encode("1") + "&@F=" +
                                    Security.Encryption.Encode("1") + "&@GroupID=" +
                                    Security.Encryption.Encode(GroupID.ToString()) + "&@status=" +
                                    Security.Encryption.Encode(Status) + "&ProcedureName=" +
                                    Security.Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));
                        }
                        return "Error";
                    }
                    return "";
                }
                else
                {
                    // With URF active, only status V records the print, and the session print flag
                    // is not consulted; the rest matches the other branch.
                    if (Status == "V")
                        ReportPrintValidate(ID, true);
                    if (ID > 0)
                    {
                        HttpContext.Current.Session["DataInformation"] = null;
                        var ProcedureName = VeltaVex.AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"] + "'");
                        HttpContext.Current.Session["Procedure"] = ProcedureName;
                        HttpContext.Current.Session["ID"] = ID;
                        String DoctorID = VeltaVex.AlertMessage.Get_details("select top 1 RefDoctorID from Bill_BillDetail with (nolock) where BillID='" + ID + "'");
                        String CentreID = VeltaVex.AlertMessage.Get_details("select top 1 CentreID from Bill_BillDetail with (nolock) where BillID='" + ID + "'");
                        int centreID1 = 0, doctorID1 = 0;
                        int.TryParse(CentreID, out centreID1);
                        int.TryParse(DoctorID, out doctorID1);
                        SendSMS(ID, centreID1, doctorID1);
                        SendMail(ID, centreID1, doctorID1);
                        return ((Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=" +
                            Security.Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString()) + "&@ID=" +
                            Security.Encryption.Encode(ID.ToString()) + "&@H=" + Security.Encryption.Encode("1") +
                            "&@F=" + Security.Encryption.Encode("1") + "&@GroupID=" +
                            Security.Encryption.Encode(GroupID.ToString()) + "&@status=" +
                            Security.Encryption.Encode(Status) + "&ProcedureName=" +
                            Security.Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));
                    }
                    // Reached when ID is zero or less, after any print record was already written.
                    return "Error";
                }
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }


        /// <summary>
        /// Records validation of one bill's group through Pro_Labourtary_ResultValidateDetail.
        /// Returns null without a session and "error" on an exception. Returns "" once the doctor
        /// checks have run, whether or not anything was written. Returns "OK" when URF is off and
        /// the user's doctor id is "0"; in that case nothing is written.
        /// </summary>
        [WebMethod]
        public static string ReportValidate(int BillID,int GroupID,bool Status)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            try
            {
                bool ShowOutputFormat = false;
                var data1 = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "URF" && o.Active == true);
                foreach (var k in data1)
                    ShowOutputFormat = k.Active;

                // Reads the same URF setting as PrintPathologyBillByReport, so both methods switch
                // mode together.
                if (ShowOutputFormat == false)
                {
                    // Without URF, validation depends on the doctor linked to the logged-in user.
                    // A doctor id of "0" skips to the "OK" return.
                    String LoginDoctorIDQ = VeltaVex.AlertMessage.Get_details("select DoctorID from user_UserDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID + "' ");
                    if (LoginDoctorIDQ != "0")
                    {
                        // Counts reporting rows for this bill, limited to tests of the group and
                        // entered by this doctor. A nonzero count lets the doctor validate
                        // directly.
                        String CheckPaper = VeltaVex.AlertMessage.Get_details("select Count(*) from Labourtary_PathologyReporting where BillID='" + BillID + "' and TestID in (select TestID from LabMaster_Test WHERE GroupID='" + GroupID + "') and  ReportingDocID='" + LoginDoctorIDQ + "'");
                        if (CheckPaper != "0")
                        {
                            // @Typeid carries the group, so the procedure acts on that group
                            // within the bill. All three calls in this method pass the same Type
                            // and Action codes.
                            Database.Common.ParameterList pList = new Database.Common.ParameterList();
                            pList.Add(new Database.Common.SQLParameter("@ID", BillID));
                            pList.Add(new Database.Common.SQLParameter("@Status", Status));
                            pList.Add(new Database.Common.SQLParameter("@Typeid", GroupID));
                            pList.Add(new Database.Common.SQLParameter("@Type", "B"));
                            pList.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                            pList.Add(new Database.Common.SQLParameter("@Action", "I"));
                            Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery("Pro_Labourtary_ResultValidateDetail", pList, 0);
                        }
                        else
                        {
                            // A doctor with no reporting rows on this group may still validate,
                            // but only when an active ADV setting exists and
                            // Doctor_GroupPermission grants the group. Otherwise nothing is
                            // written, yet "" is still returned.
                            bool AdvanceValidation = false;
                            var data2 = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "ADV" && o.Active == true);
                            foreach (var k in data2)
                                AdvanceValidation = k.Active;
                            if (AdvanceValidation == true)
                            {
                                String IsPermission = VeltaVex.AlertMessage.Get_details("select count(*) from Doctor_GroupPermission where DoctorID='" + LoginDoctorIDQ + "' and GroupID='" + GroupID + "' and Status=1 ");
                                if (IsPermission != "0")
                                {
                                    Database.Common.ParameterList pList = new Database.Common.ParameterList();
                                    pList.Add(new Database.Common.SQLParameter("@ID", BillID));
                                    pList.Add(new Database.Common.SQLParameter("@Status", Status));
                                    pList.Add(new Database.Common.SQLParameter("@Typeid", GroupID));
                                    pList.Add(new Database.Common.SQLParameter("@Type", "B"));
                                    pList.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                                    pList.Add(new Database.Common.SQLParameter("@Action", "I"));
                                    Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery("Pro_Labourtary_ResultValidateDetail", pList, 0);
                                }
                            }
                        }
                        return "";
                    }
                }
                else
                {
                    // With URF active, the doctor checks are skipped, and any user with a session
                    // can validate.
                    Database.Common.ParameterList pList = new Database.Common.ParameterList();
                    pList.Add(new Database.Common.SQLParameter("@ID", BillID));
                    pList.Add(new Database.Common.SQLParameter("@Status", Status));
                    pList.Add(new Database.Common.SQLParameter("@Typeid", GroupID));
                    pList.Add(new Database.Common.SQLParameter("@Type", "B"));
                    pList.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                    pList.Add(new Database.Common.SQLParameter("@Action", "I"));
                    Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery("Pro_Labourtary_ResultValidateDetail", pList, 0);
                    return "";
                }
                // Reached only when URF is off and the doctor id equals "0".
                return "OK";
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return "error";
            }
        }


        /// <summary>
        /// Records a print for the id through Pro_Labourtary_ResultPrintDetail. Unlike
        /// ReportValidate it passes no group, so the call covers the whole id. Returns null without
        /// a session or the P_Print right and "" on success. On failure it logs and rethrows, so a
        /// caller such as PrintPathologyBillByReport must handle the exception.
        /// </summary>
        [WebMethod]
        public static string ReportPrintValidate(Int32 OrderID, bool Status)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession() || !Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/PathologyWorking/WorkloadByGroupWise.aspx", "P_Print"))
                return null;
            try
            {
                Database.Common.ParameterList pList = new Database.Common.ParameterList();
                pList.Add(new Database.Common.SQLParameter("@ID", OrderID));
                pList.Add(new Database.Common.SQLParameter("@Status", Status));
                pList.Add(new Database.Common.SQLParameter("@Type", "B"));
                pList.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                pList.Add(new Database.Common.SQLParameter("@Action", "I"));
                // Status arrives as true from both calls in PrintPathologyBillByReport.
                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery("Pro_Labourtary_ResultPrintDetail", pList, 0);
                return "";
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Queues up to three SMS records, to the referring doctor, the patient and the centre,
        /// each enabled by its own active setting code: SSMSD, SSMSP or SSMSC. Each message text is
        /// the first SMS template row with TypeID 3 for that kind of recipient. The blocks run in
        /// order, so a missing template makes Rows[0] throw, skips the later recipients, and
        /// returns MessageID 0 with "Software Error".
        /// </summary>
        public static AppCode.BO.MessageDetail SendSMS(int BookingID, int CentreID, int DoctorID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            AppCode.BO.MessageDetail rd = new AppCode.BO.MessageDetail();
            try
            {
                String SMSDetail = "";
                String MobileNo = "";
                
                bool SMSToDoctor = false;
                // The filter already keeps only active rows, so the loop leaves the flag true
                // whenever at least one SSMSD row exists.
                var data1 = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SSMSD" && o.Active == true);
                foreach (var k in data1)
                {
                    SMSToDoctor = k.Active;
                    SMSDetail = k.SettingDetail;
                }

                if (SMSToDoctor)
                {
                    // The doctor's SMSMobileNo is used, and only for an active, undeleted doctor.
                    string DoctorMobile = VeltaVex.AlertMessage.Get_details("select SMSMobileNo from Doctor_DoctorDetail with (nolock)  where DoctorID='" + DoctorID + "' and Active=1 and Deleted=0");
                    DataTable SMSTemplate = VeltaVex.AlertMessage.FillDataTable("select * from Master_MessageTemplate with (nolock) where MessageType='SMS' and ToMessage='Doctor' and TypeID=3");
                    MobileNo = "";
                    AppCode.BO.SMSReportingDetail smsinfo = new AppCode.BO.SMSReportingDetail
                    {
                        SSID = 0,
                        SMSStatus = false,
                        SuccessCount = 0,
                        FailCount = 0,
                        Message = SMSTemplate.Rows[0]["TemplateDetail"].ToString(),
                        Mobile = DoctorMobile,
                        Detail = SMSTemplate.Rows[0]["TemplateDetail"].ToString(),
                        LinkDetail = "",
                        IsAttatchment = true
                    };
                    // An empty mobile skips the save. The template row is read first, though, so a
                    // missing template still fails even when there is no number.
                    if (DoctorMobile != "")
                        Security.SoftwareEmail.SaveSMSDetail(smsinfo);
                }

                bool SMSToPatient = false;
                var data = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SSMSP" && o.Active == true);
                foreach (var k in data)
                {
                    SMSToPatient = k.Active;
                    SMSDetail = k.SettingDetail;
                }
                if (SMSToPatient)
                {
                    // The patient is found through the bill's RefID, so BookingID here is the bill
                    // id passed from PrintPathologyBillByReport.
                    string PatientMobile = VeltaVex.AlertMessage.Get_details("select Mobile from Patient_PatientDetail with (nolock) where PatientID=(select RefID from Bill_BillDetail  where BilliD='" + BookingID + "')  and Active=1 and Deleted=0");
                    DataTable SMSTemplate = VeltaVex.AlertMessage.FillDataTable("select * from Master_MessageTemplate with (nolock) where MessageType='SMS' and ToMessage='Patient' and TypeID=3");
                    MobileNo = "";

                    AppCode.BO.SMSReportingDetail smsinfo = new AppCode.BO.SMSReportingDetail
                    {
                        SSID = 0,
                        SMSStatus = false,
                        SuccessCount = 0,
                        FailCount = 0,
                        Message = SMSTemplate.Rows[0]["TemplateDetail"].ToString(),
                        Mobile = PatientMobile,
                        Detail = SMSTemplate.Rows[0]["TemplateDetail"].ToString(),
                        LinkDetail = "",
                        IsAttatchment = true
                    };
                    if (PatientMobile != "")
                        Security.SoftwareEmail.SaveSMSDetail(smsinfo);
                }

                bool SMSToCenter = false;
                var data2 = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SSMSC" && o.Active == true);
                foreach (var k in data2)
                {
                    SMSToCenter = k.Active;
                    SMSDetail = k.SettingDetail;
                }

                if (SMSToCenter)
                {

                    // The centre comes from the bill's CentreID as looked up by the caller; only
                    // an active, undeleted centre matches.
                    string MoblieNo = VeltaVex.AlertMessage.Get_details("select Mobile from Company_CentreDetail with (nolock) where CentreID='" + CentreID + "' and Active=1 and Deleted=0");
                    DataTable SMSTemplate = VeltaVex.AlertMessage.FillDataTable("select * from Master_MessageTemplate with (nolock) where MessageType='SMS' and ToMessage='Centre' and TypeID=3");
                    MobileNo = "";

                    AppCode.BO.SMSReportingDetail smsinfo = new AppCode.BO.SMSReportingDetail
                    {
                        SSID = 0,
                        SMSStatus = false,
                        SuccessCount = 0,
                        FailCount = 0,
                        Message =SMSTemplate.Rows[0]["TemplateDetail"].ToString(),
                        Mobile = MoblieNo,
                        Detail = SMSTemplate.Rows[0]["TemplateDetail"].ToString(),
                        LinkDetail = "",
                        IsAttatchment = true
                    };
                    if (MoblieNo != "")
                        Security.SoftwareEmail.SaveSMSDetail(smsinfo); 
                }

                // MessageID 1 means the blocks ran without error, not that any message was queued;
                // all three settings may be off.
                rd.MessageID = 1;
                rd.MessageName = "Send SMS";
                return rd;
            }
            catch (Exception ex)
            {
                rd.MessageID = 0;
                rd.MessageName = "Software Error";
                Common.GlobalMethods.WriteError("CR-DCBID-Error : " + ex.Message);
                return rd;
            }
        }

        /// <summary>
        /// Follows the same three-recipient pattern as SendSMS, using codes SMAILD, SMAILP and
        /// SMAILC and EMAIL templates. The subject is TemplateHead, the body is TemplateDetail, and
        /// the message field is a fixed "PFA" with no attachment. Unlike SendSMS, each email record
        /// is saved even when the looked-up address is empty.
        /// </summary>
        public static AppCode.BO.MessageDetail SendMail(int BookingID, int CentreID, int DoctorID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            AppCode.BO.MessageDetail rd = new AppCode.BO.MessageDetail();
            try
            {
                String SMSDetail = "";
                String EmailID = "";
                bool SMSToDoctor = false;
                var data1 = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SMAILD" && o.Active == true);
                foreach (var k in data1)
                {
                    SMSToDoctor = k.Active;
                    SMSDetail = k.SettingDetail;
                }

                if (SMSToDoctor)
                {
                    string DoctorEmailID = VeltaVex.AlertMessage.Get_details("select EmailID from Doctor_DoctorDetail with (nolock)  where DoctorID='" + DoctorID + "' and Active=1 and Deleted=0");
                    DataTable SMSTemplate = VeltaVex.AlertMessage.FillDataTable("select * from Master_MessageTemplate with (nolock) where MessageType='EMAIL' and ToMessage='Doctor' and TypeID=3");
                    EmailID = "";
                    AppCode.BO.EmailSendDetail emailinfo = new AppCode.BO.EmailSendDetail
                    {
                        ESID = 0,
                        EmailStatus = false,
                        EmailSuccessCount = 0,
                        EmailFailCount = 0,
                        Message = "PFA",
                        EmailID = DoctorEmailID,
                        Subject = SMSTemplate.Rows[0]["TemplateHead"].ToString(),
                        Detail = SMSTemplate.Rows[0]["TemplateDetail"].ToString(),
                        Attatchment = "",
                        Active = true
                    };
                    // Saved with whatever address the lookup returned, including an empty one.
                    Security.SoftwareEmail.SaveEmailDetail(emailinfo);
                }

                bool SMSToPatient = false;
                var data = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SMAILP" && o.Active == true);
                foreach (var k in data)
                {
                    SMSToPatient = k.Active;
                    SMSDetail = k.SettingDetail;
                }
                if (SMSToPatient)
                {
                    // The patient is resolved through the bill's RefID, as in SendSMS.
                    string PtEmailID = VeltaVex.AlertMessage.Get_details("select EmailID from Patient_PatientDetail with (nolock) where PatientID=(select RefID from Bill_BillDetail  where BilliD='" + BookingID + "')  and Active=1 and Deleted=0");
                    DataTable SMSTemplate = VeltaVex.AlertMessage.FillDataTable("select * from Master_MessageTemplate with (nolock) where MessageType='EMAIL' and ToMessage='Patient' and TypeID=3");
                    EmailID = "";
                    AppCode.BO.EmailSendDetail emailinfo = new AppCode.BO.EmailSendDetail
                    {
                        ESID = 0,
                        EmailStatus = false,
                        EmailSuccessCount = 0,
                        EmailFailCount = 0,
                        Message = "PFA",
                        EmailID = PtEmailID,
                        Subject = SMSTemplate.Rows[0]["TemplateHead"].ToString(),
                        Detail = SMSTemplate.Rows[0]["TemplateDetail"].ToString(),
                        Attatchment = "",
                        Active = true
                    };
                    Security.SoftwareEmail.SaveEmailDetail(emailinfo);
                }

                bool SMSToCenter = false;
                var data2 = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SMAILC" && o.Active == true);
                foreach (var k in data2)
                {
                    SMSToCenter = k.Active;
                    SMSDetail = k.SettingDetail;
                }

                if (SMSToCenter)
                {

                    string ToEmailID = VeltaVex.AlertMessage.Get_details("select EmailID from Company_CentreDetail with (nolock) where CentreID='" + CentreID + "' and Active=1 and Deleted=0");
                    DataTable SMSTemplate = VeltaVex.AlertMessage.FillDataTable("select * from Master_MessageTemplate with (nolock) where MessageType='EMAIL' and ToMessage='Centre' and TypeID=3");
                    EmailID = "";
                    AppCode.BO.EmailSendDetail emailinfo = new AppCode.BO.EmailSendDetail
                    {
                        ESID = 0,
                        EmailStatus = false,
                        EmailSuccessCount = 0,
                        EmailFailCount = 0,
                        Message = "PFA",
                        EmailID = ToEmailID,
                        Subject = SMSTemplate.Rows[0]["TemplateHead"].ToString(),
                        Detail = SMSTemplate.Rows[0]["TemplateDetail"].ToString(),
                        Attatchment = "",
                        Active = true
                    };
                    Security.SoftwareEmail.SaveEmailDetail(emailinfo);
                }
                // A result of 1 covers the case where all three settings are off and nothing was
                // saved.
                rd.MessageID = 1;
                rd.MessageName = "Send mail";
                return rd;
            }
            catch (Exception ex)
            {
                rd.MessageID = 0;
                rd.MessageName = "Software Error";
                Common.GlobalMethods.WriteError("CR-DCBID-Error : " + ex.Message);
                return rd;
            }
        }

        /// <summary>
        /// Returns the active, undeleted groups, machines or sample types for the named dropdown.
        /// Each list gets a "Choose" entry with id 0; for groups, that 0 is the value
        /// GetWorkloadDetail treats as all groups. An unknown BindFor, a missing session or any
        /// error gives null.
        /// </summary>
        [WebMethod]
        public static object BindComboBox(String BindFor, String status)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            try
            {
                if (BindFor == "ddlgroup")
                {
                    var data = new AppCode.BO.GroupInfoDetailList();
                    String sql = "select * from Master_GroupDetail with (nolock) where Active=1 and Deleted=0";
                    DataTable Resuls = VeltaVex.AlertMessage.FillDataTable(sql);
                    for (int i = 0; i < Resuls.Rows.Count; i++)
                    {
                        var group = new AppCode.BO.GroupInfoDetail();
                        group.GroupID = Convert.ToInt32(Resuls.Rows[i]["GroupID"]);
                        group.Groupname = Resuls.Rows[i]["Groupname"].ToString();
                        data.Add(group);
                    }
                    AppCode.BO.GroupInfoDetail groupshow = new AppCode.BO.GroupInfoDetail();
                    groupshow.GroupID = 0;
                    groupshow.Groupname = "Choose";
                    // Inserting at index 0 keeps the placeholder first, whatever order the table
                    // rows come back in.
                    data.Insert(0, groupshow);
                    return data;
                }
                else if (BindFor == "ddlmachine")
                {
                    var data = new AppCode.BO.MachineInfoList();
                    String sql = "select * from Machine_Machinedetail with (nolock) where Active=1 and  Deleted=0";
                    DataTable Resuls = VeltaVex.AlertMessage.FillDataTable(sql);
                    for (int i = 0; i < Resuls.Rows.Count; i++)
                    {
                        var group = new AppCode.BO.MachineInfo();
                        group.MachineID = Convert.ToInt32(Resuls.Rows[i]["MachineID"]);
                        group.MachineName = Resuls.Rows[i]["MachineName"].ToString();
                        data.Add(group);
                    }
                    AppCode.BO.MachineInfo groupshow = new AppCode.BO.MachineInfo();
                    groupshow.MachineID = 0;
                    groupshow.MachineName = "Choose";
                    data.Insert(0, groupshow);
                    return data;
                }
                else if (BindFor == "ddlsample")
                {
                    var data = new AppCode.BO.SampleInfoDetailList();
                    String sql = "select * from LabMaster_SampleDetail with (nolock)  where Active=1 and Deleted=0";
                    DataTable Resuls = VeltaVex.AlertMessage.FillDataTable(sql);
                    for (int i = 0; i < Resuls.Rows.Count; i++)
                    {
                        var group = new AppCode.BO.SampleInfoDetail();
                        group.SampleID = Convert.ToInt32(Resuls.Rows[i]["SampleID"]);
                        group.SampleName = Resuls.Rows[i]["SampleName"].ToString();
                        data.Add(group);
                    }
                    AppCode.BO.SampleInfoDetail groupshow = new AppCode.BO.SampleInfoDetail();
                    groupshow.SampleID = 0;
                    groupshow.SampleName = "Choose";
                    data.Insert(0, groupshow);
                    return data;
                }
                // Reached for any BindFor other than the three dropdown names above.
                return null;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError("Error Code:IDBCB ----" + ex.Message);
                return null;
            }
        }

    }
}
