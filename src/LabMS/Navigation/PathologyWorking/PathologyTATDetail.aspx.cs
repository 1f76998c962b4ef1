/*
 * Backs a pathology turnaround-time page. Page_Load checks the session, decodes the Navigation
 * query value and looks up the user's permission row for it. It then copies the save, update,
 * delete and print flags into hidden fields and the session. The two static web methods are called
 * on their own by the page's script, and each rechecks the session and returns null when that
 * check fails. GetWorkloadDetail filters the workload view, maps up to 50 rows into
 * PathologyDetail objects and computes a countdown to each row's TAT deadline, while BindComboBox
 * returns group, machine or sample lookup lists headed by a 0/"Choose" entry.
 */
using System;
using System.Web.UI;
using System.Data;
using System.Web.UI.WebControls;
using System.Web.Services;
using System.Web;
using Common;
using VeltaVex;
using AppCode.BO;
using System.Globalization;
using Security;
using Security.BusinessLogic;


namespace LabMS.Navigation.PathologyWorking
{
    public partial class PathologyTATDetail : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            // The session check sits outside the try, so failing it goes to the plain default page
            // rather than the access-denied anchor.
            if (!GlobalProperties.SessionView())
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            }

            try
            {
                // A missing Navigation parameter makes ToString throw on null, and a value that
                // does not decode to a 16-bit number throws too. Both cases land in the catch
                // below and redirect to access denied.
                int NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));


                // Kept in the session so later requests from this page can know which navigation
                // entry is active.
                HttpContext.Current.Session["NavigationID"] = NavigationID;

                DataTable dt;
                // UserType 0 takes permissions by role; any other type takes them per user.
                if (GlobalProperties.UserLogin.UserType == 0)
                {
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID + " and RoleID=" + GlobalProperties.UserLogin.RoleID.ToString() + "");
                }
                else
                {
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID + " and UserID=" + GlobalProperties.UserLogin.UserID.ToString() + "");
                }
                // Throws when no permission row matched, and Page_Load turns that into the
                // access-denied redirect.
                SetPermissionDetail(dt);
            }
            catch (Exception)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Reads only the first row of the table, so extra matching rows are ignored.
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                // Index 0 throws when the table is empty, so a user with no permission row never
                // gets the flags set.
                hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();
                hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();
                hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
                hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();
                // The print flag is also stored in the session, where it outlives this request;
                // the other three flags exist only as hidden fields on the rendered page.
                HttpContext.Current.Session["WorkloadPrint"] = navigationAuthority.Rows[0]["P_Print"].ToString();
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                // Rethrown after logging so the caller decides how to respond; Page_Load redirects
                // to access denied.
                throw;
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, and passes
        /// null through unchanged.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Joins the date part of one column with the time part of another, because the view stores
        /// them separately. It gives an empty string when either value is DBNull.
        /// </summary>
        private static string FormatDateAndTime(object date, object time)
        {
            if (date == DBNull.Value || time == DBNull.Value) { return ""; }
            return Convert.ToDateTime(date).ToString("dd/MM/yyyy") + " " + Convert.ToDateTime(time).ToString("HH:mm:ss");
        }

        [WebMethod]
        public static PathologyDetailList GetWorkloadDetail(string FromDate, string ToDate, String PatientFilter, String groupid, String status)
        {
            // Returns null rather than an empty list when the session is invalid, so the client
            // has to handle both results.
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) { return null; }

            PathologyDetailList PathologyDetialList = new PathologyDetailList();
            try
            {
                string safeStatus = EscapeSqlText(status);
                string safeGroupID = EscapeSqlText(groupid);
                string safePatientFilter = EscapeSqlText(PatientFilter);
                string ValidateStatus = "";
                string query = "";
                // Status "A" drops the ReportValidation filter entirely; any other value must
                // match that column exactly.
                if (status == "A")
                {
                    ValidateStatus = "";
                }
                else
                {
                    ValidateStatus = " and ReportValidation='" + safeStatus + "' ";
                }
                // Group "0" means all groups, which matches the 0/"Choose" entry that BindComboBox
                // puts first in the group list.
                if (groupid == "0")
                {
                    // Dates must arrive as dd/MM/yyyy or ParseExact throws and an empty list comes
                    // back. The upper bound is ToDate plus one day with "<", so the whole of
                    // ToDate is included. For example, 05/03/… to 05/03/… becomes BookingDate >=
                    // …0305 and < …0306. Only the 50 highest BillIDs are returned.
                    query = "select top 50  * from View_WorkloadAccordingGroup with (nolock) where isProfile=0 and CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID + "'  and Status=1)  " + ValidateStatus + "  and BookingDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and patientbookingfilter like '%" + safePatientFilter + "%' order by BillID desc";
                }
                else
                {
                    query = "select top 50  * from View_WorkloadAccordingGroup with (nolock) where  isProfile=0 and groupid='" + safeGroupID + "' " + ValidateStatus + " and CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID + "'  and Status=1) and BookingDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and patientbookingfilter like '%" + safePatientFilter + "%' order by BillID desc";
                }

                DataTable dataPatientBillDetail = AlertMessage.FillDataTable(query);

                // An exception in this loop, such as a DBNull in BillID, jumps to the outer catch,
                // which returns the rows mapped so far.
                for (int i = 0; i < dataPatientBillDetail.Rows.Count; i++)
                {
                    PathologyDetail PathologyDetial = new PathologyDetail();
                    PathologyDetial.BillID = Convert.ToInt32(dataPatientBillDetail.Rows[i]["BillID"]);

                    PathologyDetial.GroupID = Convert.ToInt32(dataPatientBillDetail.Rows[i]["GroupID"]);

                    PathologyDetial.UHID = dataPatientBillDetail.Rows[i]["UHID"].ToString();
                    PathologyDetial.PatientName = dataPatientBillDetail.Rows[i]["PatientName"].ToString();
                    PathologyDetial.Mobile = dataPatientBillDetail.Rows[i]["Mobile"].ToString();
                    PathologyDetial.EmailID = dataPatientBillDetail.Rows[i]["EmailID"].ToString();
                    PathologyDetial.Age = dataPatientBillDetail.Rows[i]["Age"].ToString();
                    PathologyDetial.BloodGroup = dataPatientBillDetail.Rows[i]["BloodGroup"].ToString();
                    PathologyDetial.TestList = dataPatientBillDetail.Rows[i]["TestList"].ToString();
                    PathologyDetial.BillType = dataPatientBillDetail.Rows[i]["BillType"].ToString();


                    PathologyDetial.TestGroup = dataPatientBillDetail.Rows[i]["GroupName"].ToString();

                    PathologyDetial.BillNo = dataPatientBillDetail.Rows[i]["BillNo"].ToString();
                    PathologyDetial.BillOpenDate = dataPatientBillDetail.Rows[i]["BillOpenDate"].ToString();
                    PathologyDetial.CentreName = dataPatientBillDetail.Rows[i]["CentreName"].ToString();
                    PathologyDetial.DoctorName = dataPatientBillDetail.Rows[i]["DoctorName"].ToString();
                    // Convert.ToBoolean throws on DBNull, so these columns must never be null in
                    // the view.
                    PathologyDetial.Status = Convert.ToBoolean(dataPatientBillDetail.Rows[i]["Status"]);
                    PathologyDetial.VerifiedStatus = Convert.ToBoolean(dataPatientBillDetail.Rows[i]["VerifiedStatus"]);

                    PathologyDetial.Recheck = dataPatientBillDetail.Rows[i]["ReportValidation"].ToString();
                    PathologyDetial.Collect = Convert.ToBoolean(dataPatientBillDetail.Rows[i]["Collect"]);
                    PathologyDetial.Balance = Convert.ToBoolean(dataPatientBillDetail.Rows[i]["Balance"]);

                    PathologyDetial.ContainerRemark = dataPatientBillDetail.Rows[i]["ContainerRemark"].ToString();
                    // Receive and collection timestamps come back as strings, or as empty strings
                    // when either part is missing.
                    PathologyDetial.ReceiveDate = FormatDateAndTime(dataPatientBillDetail.Rows[i]["ReceiveDate"], dataPatientBillDetail.Rows[i]["ReceiveTime"]);
                    PathologyDetial.CollectionDate = FormatDateAndTime(dataPatientBillDetail.Rows[i]["CollectDate"], dataPatientBillDetail.Rows[i]["CollectTime"]);

                    PathologyDetial.ResultingDate = dataPatientBillDetail.Rows[i]["ResultDate"].ToString();
                    PathologyDetial.ResultCompleteDate = dataPatientBillDetail.Rows[i]["ResultCompleteDate"].ToString();
                    PathologyDetial.ResultValidateDate = dataPatientBillDetail.Rows[i]["ResultValidateDate"].ToString();
                    PathologyDetial.ResultPrintDate = dataPatientBillDetail.Rows[i]["ResultPrintDate"].ToString();


                    // Any failure here affects only this row: a DBNull receive date or time, or a
                    // TATTime with no colon, makes the timer read "Sample Not Found".
                    try
                    {
                        // Formatting and re-parsing drops fractional seconds, so the deadline is
                        // built from whole-second times.
                        string ReceiveDate = Convert.ToDateTime(dataPatientBillDetail.Rows[i]["ReceiveDate"]).ToString("dd/MM/yyyy") + " " + Convert.ToDateTime(dataPatientBillDetail.Rows[i]["ReceiveTime"]).ToString("HH:mm:ss");
                        DateTime collDate = DateTime.ParseExact(ReceiveDate, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                        // TATTime is read as "hours:minutes" and the hours may exceed 23; "24:30"
                        // gives a span of 24 h 30 min added to the receive time.
                        int Hours = Convert.ToInt32(dataPatientBillDetail.Rows[i]["TATTime"].ToString().Split(':')[0]);
                        int Minutes = Convert.ToInt32(dataPatientBillDetail.Rows[i]["TATTime"].ToString().Split(':')[1]);
                        TimeSpan span1 = new TimeSpan(Hours, Minutes, 0);

                        DateTime resultDate = collDate.Add(span1);
                        // The difference is negative once the deadline has passed.
                        TimeSpan rem = resultDate - DateTime.Now;
                        // The (int) cast truncates toward zero, so the hours part loses its sign
                        // inside the first hour. For example, 1 h 30 min 15 s left gives
                        // "1H:30M:15S", while 30 min overdue gives "0H:-30M:0S".
                        PathologyDetial.TATTimer = ((int)rem.TotalHours).ToString() + "H:" + rem.Minutes.ToString() + "M:" + rem.Seconds.ToString() + "S";
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.WriteError(ex.Message);
                        PathologyDetial.TATTimer = "Sample Not Found";
                    }
                    PathologyDetialList.Add(PathologyDetial);
                }
                return PathologyDetialList;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                // Returns the list as it stands, possibly empty or partial, instead of signalling
                // the error to the client.
                return PathologyDetialList;
            }



        }

        [WebMethod()]
        public static object BindComboBox(string BindFor, String status)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) { return null; }

            try
            {
                // BindFor picks which lookup to return; an unrecognised value falls through to
                // null.
                if (BindFor == "ddlgroup")
                {
                    GroupInfoDetailList GroupInfoDetailList = new GroupInfoDetailList();
                    // Only active, undeleted groups are listed.
                    string Query = "select * from Master_GroupDetail with (nolock) where Active=1 and Deleted=0";
                    DataTable dtDSG = AlertMessage.FillDataTable(Query);
                    for (int i = 0; i < dtDSG.Rows.Count; i++)
                    {
                        GroupInfoDetail objScheduleDetail = new GroupInfoDetail();
                        objScheduleDetail.GroupID = Convert.ToInt32(dtDSG.Rows[i]["GroupID"]);
                        objScheduleDetail.Groupname = dtDSG.Rows[i]["Groupname"].ToString();
                        GroupInfoDetailList.Add(objScheduleDetail);
                    }
                    GroupInfoDetail objScheduleDetailChoose = new GroupInfoDetail();
                    objScheduleDetailChoose.GroupID = 0;
                    objScheduleDetailChoose.Groupname = "Choose";
                    // Inserted after the loop so the "Choose" entry with ID 0 comes first.
                    GroupInfoDetailList.Insert(0, objScheduleDetailChoose);
                    return GroupInfoDetailList;
                }

                if (BindFor == "ddlmachine")
                {
                    MachineInfoList papanicolaouInfoList = new MachineInfoList();
                    string Query = "select * from Machine_Machinedetail with (nolock) where Active=1 and  Deleted=0";
                    DataTable dtDSG = AlertMessage.FillDataTable(Query);
                    for (int i = 0; i < dtDSG.Rows.Count; i++)
                    {
                        MachineInfo objpapanicolaouInfo = new MachineInfo();
                        objpapanicolaouInfo.MachineID = Convert.ToInt32(dtDSG.Rows[i]["MachineID"]);
                        objpapanicolaouInfo.MachineName = dtDSG.Rows[i]["MachineName"].ToString();
                        papanicolaouInfoList.Add(objpapanicolaouInfo);
                    }
                    MachineInfo objpapanicolaouInfoChoose = new MachineInfo();
                    objpapanicolaouInfoChoose.MachineID = 0;
                    objpapanicolaouInfoChoose.MachineName = "Choose";
                    papanicolaouInfoList.Insert(0, objpapanicolaouInfoChoose);
                    // The list is returned under a papanicolaou name but holds machine rows.
                    return papanicolaouInfoList;
                }
                if (BindFor == "ddlsample")
                {

                    SampleInfoDetailList sampleDetailList = new SampleInfoDetailList();
                    string Query = "select * from LabMaster_SampleDetail with (nolock)  where Active=1 and Deleted=0";
                    DataTable dtDSG = AlertMessage.FillDataTable(Query);
                    for (int i = 0; i < dtDSG.Rows.Count; i++)
                    {
                        SampleInfoDetail objSampleDetailListInfo = new SampleInfoDetail();
                        objSampleDetailListInfo.SampleID = Convert.ToInt32(dtDSG.Rows[i]["SampleID"]);
                        objSampleDetailListInfo.SampleName = dtDSG.Rows[i]["SampleName"].ToString();
                        sampleDetailList.Add(objSampleDetailListInfo);
                    }
                    SampleInfoDetail objSampleDetailListInfoChoose = new SampleInfoDetail();
                    objSampleDetailListInfoChoose.SampleID = 0;
                    objSampleDetailListInfoChoose.SampleName = "Choose";
                    sampleDetailList.Insert(0, objSampleDetailListInfoChoose);
                    return sampleDetailList;
                }

                return null;

            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError("Error Code:IDBCB ----" + ex.Message);

                // Errors give null, the same result as a failed session or an unknown BindFor, so
                // the caller cannot tell them apart.
                return null;
            }

        }
    }
}
