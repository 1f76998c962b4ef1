/*
 * Lists validated pathology bills for the user's permitted centres and keeps that list in session
 * so the client can tick bills in it. Ticked bills are turned into Crystal Reports PDFs that are
 * queued for email or SMS. Page_Load stores the navigation ID in session and copies the permission
 * flags into hidden fields. GetPathologyDetail must run next, because
 * Session["ReportingPathology"] holds the list that PathologyReportingStatus, setreportingvalues,
 * EmailSent and SMSSent read and change. GenerateReportPDF uses the stored navigation ID to find
 * the report procedure and template, exports the PDF under OutputReport/pdf, and returns either
 * the disk path or a public URL. SaveEmailDetail and SaveSMSDetail insert the queue rows through
 * stored procedures.
 */
using System;
using System.Data;
using CrystalDecisions.CrystalReports.Engine;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Globalization;
using CrystalDecisions.Shared;
using System.Web;
using System.IO;
using AppCode.BO;
using Database.DatabaseHelper;
using VeltaVex;
using Security.BusinessLogic.Reports;

namespace LabMS.Navigation.Reporting
{
    public class PathologyReporting : System.Web.UI.Page
    {
        protected HtmlGenericControl EditHeadTitle;
        /// <summary>
        /// These hidden fields carry the permission flags set in SetPermissionDetail to the client
        /// script.
        /// </summary>
        protected HiddenField hdfadd;
        protected HiddenField hdfbillid;
        protected HiddenField hdfid;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Common.GlobalProperties.SessionView()) Response.Redirect(ResolveClientUrl("~/Default.aspx"));
            try
            {
                int ID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                // Stored in session so the static page methods, which have no page instance, can
                // look up the report procedure for this navigation entry.
                Session["NavigationID"] = ID;
                DataTable navigationAuthority;
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                    navigationAuthority =
                        AlertMessage.FillDataTable(
                            "select * from View_NavigationPermission with (nolock) where NavigationID=" + ID +
                            " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID);
                else
                    navigationAuthority =
                        AlertMessage.FillDataTable(
                            "select * from View_NavigationPermission with (nolock) where  NavigationID=" + ID +
                            " and UserID=" + Common.GlobalProperties.UserLogin.UserID);
                // An empty result makes SetPermissionDetail throw, and the catch below turns that
                // into the access-denied redirect.
                SetPermissionDetail(navigationAuthority);
            }
            catch (Exception)
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Copies the first permission row's save, update, print and delete flags into hidden
        /// fields; a table with no rows throws on Rows[0], and the error is logged and rethrown to
        /// Page_Load.
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();
                hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();
                hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();
                hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }
        [System.Web.Services.WebMethod]
        public static PathologyDetailList GetPathologyDetail(string FromDate, string ToDate, string PatientFilter, int CentreID)

        {
			// Returns null without a valid session.
			if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
			PathologyDetailList Detail = new PathologyDetailList();
            try
            {
                string sql = "";
                // Doubling single quotes keeps the filter inside the LIKE string literal; a null
                // filter becomes empty, giving '%%', which matches every non-null
                // patientbookingfilter.
                string safeFilter = (PatientFilter ?? "").Replace("'", "''");

                // CentreID 0, the 'choose' entry from BindComboBox, means all centres the user
                // holds an active permission for; any other value narrows the search to that
                // centre, and still only if it is permitted.
                if (CentreID == 0)
                {
                    // Dates arrive as dd/MM/yyyy and are sent as yyyyMMdd. The end bound is the
                    // day after ToDate with a strict less-than, so bookings at any time on ToDate
                    // are included; a ToDate of the 5th becomes BookingDate before the 6th. Only
                    // ReportValidation V or P rows are listed, newest BillID first.
                    sql =
                        "select * from View_LabourtaryWorkloadDetailByBill with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" +
                        Common.GlobalProperties.UserLogin.UserID + "'" +
                        "  and Status=1) and BookingDate " +
                        " >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) +
                        "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) +
                        "' and patientbookingfilter like '%" + safeFilter + "%' and  ReportValidation in ('V','P')  order by BillID desc";
                }
                else
                {
                    sql =
                        "select * from View_LabourtaryWorkloadDetailByBill with (nolock) where CentreID='" + CentreID +
                        "' and CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" +
                        Common.GlobalProperties.UserLogin.UserID + "'" +
                        "  and Status=1) and BookingDate " +
                        " >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) +
                        "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) +
                        "' and patientbookingfilter like '%" + safeFilter + "%' and  ReportValidation in ('V','P')  order by BillID desc";
                }
                DataTable dtData = AlertMessage.FillDataTable(sql);
                for (int i = 0; i < dtData.Rows.Count; i++)
                {
                    PathologyDetail obj = new PathologyDetail();
                    // BillID, Status and VerifiedStatus must be non-null in every row, or the
                    // Convert calls throw and the catch takes over.
                    obj.BillID = Convert.ToInt32(dtData.Rows[i]["BillID"]);
                    obj.UHID = dtData.Rows[i]["UHID"].ToString();
                    obj.PatientName = dtData.Rows[i]["PatientName"].ToString();
                    obj.Mobile = dtData.Rows[i]["Mobile"].ToString();
                    obj.EmailID = dtData.Rows[i]["EmailID"].ToString();
                    obj.Age = dtData.Rows[i]["Age"].ToString();
                    obj.BloodGroup = dtData.Rows[i]["BloodGroup"].ToString();
                    obj.TestList = dtData.Rows[i]["TestList"].ToString();
                    obj.BillType = dtData.Rows[i]["BillType"].ToString();
                    obj.BillNo = dtData.Rows[i]["BillNo"].ToString();
                    obj.BillOpenDate = dtData.Rows[i]["BillOpenDate"].ToString();
                    obj.CentreName = dtData.Rows[i]["CentreName"].ToString();
                    obj.DoctorName = dtData.Rows[i]["DoctorName"].ToString();
                    obj.Status = Convert.ToBoolean(dtData.Rows[i]["Status"]);
                    obj.VerifiedStatus = Convert.ToBoolean(dtData.Rows[i]["VerifiedStatus"]);
                    // Every bill starts unticked; the client ticks bills through
                    // PathologyReportingStatus or setreportingvalues.
                    obj.ReportingStatus = false;
                    Detail.Add(obj);
                }
                // The session copy is the list the later send methods act on; it is replaced on
                // each search, and only when the whole loop succeeds.
                HttpContext.Current.Session["ReportingPathology"] = Detail;
                return Detail;
            }
            catch (Exception ex)
            {
                // A date in the wrong format or a failed row conversion returns whatever was built
                // so far, which is empty if ParseExact failed, and leaves the earlier session list
                // in place.
                Common.GlobalMethods.WriteError(ex.Message);
                return Detail;
            }
        }
        [System.Web.Services.WebMethod]

        public static string PrintPathologyBillByReport(int ID)
        {
			if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
			try
            {
                // Non-positive IDs are refused before any session state is touched.
                if (ID <= 0) return "Error";
                HttpContext.Current.Session["DataInformation"] = null;

                // The procedure name and bill ID are kept in session and also encoded into the
                // URL; the H and F flags in the URL are fixed at 1.
                HttpContext.Current.Session["Procedure"] =
                    AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"] + "'");
                HttpContext.Current.Session["ID"] = ID;
                // Returns an application-relative URL to OutputDisplay.aspx, with each parameter
                // value passed through Security.Encryption.Encode.
                return ((System.Web.UI.Control)HttpContext.Current.Handler)
                    .ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=" +
                                Security.Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString()) +
                                "&@ID=" + Security.Encryption.Encode(ID.ToString()) +
                                "&@H=" + Security.Encryption.Encode("1") + "&@F=" + Security.Encryption.Encode("1") +
                                "&ProcedureName=" + Security.Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                // On failure the exception text is returned in place of a URL.
                return ex.Message;
            }
        }
        [System.Web.Services.WebMethod]

        public static PathologyDetailList PathologyReportingStatus(bool Status, int ID)
        {
            try
            {
                var Detail = (PathologyDetailList)HttpContext.Current.Session["ReportingPathology"];
                // If no cached bill has this BillID, FindIndex gives -1 and the indexer throws; a
                // missing session list throws too. Both are logged and rethrown.
                int index = Detail.FindIndex(c => c.BillID == ID);
                Detail[index].ReportingStatus = Status;
                HttpContext.Current.Session["ReportingPathology"] = Detail;
                return Detail;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Ticks or unticks every cached bill at once, for example from a select-all box; like
        /// PathologyReportingStatus, it throws when no search has filled the session list.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static PathologyDetailList setreportingvalues(bool Status)
        {
            try
            {
                var Detail = (PathologyDetailList)HttpContext.Current.Session["ReportingPathology"];
                for (int i = 0; i < Detail.Count; i++)
                    Detail[i].ReportingStatus = Status;
                HttpContext.Current.Session["ReportingPathology"] = Detail;
                return Detail;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }
        /// <summary>
        /// For each ticked bill, builds a timestamped PDF and queues an email row with it as the
        /// attachment. Bills whose PDF could not be made are skipped without notice, and an empty
        /// string is returned either way.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static String EmailSent(bool status)
        {
            var Page = "";
            try
            {
                PathologyDetailList Detail = (PathologyDetailList)HttpContext.Current.Session["ReportingPathology"];
                for (int i = 0; i < Detail.Count; i++)
                {
                    if (Detail[i].ReportingStatus)
                    {
                        // With default flags, GenerateReportPDF returns the disk path, which
                        // becomes the attachment path later read by the email sender.
                        var path = GenerateReportPDF(Detail[i].BillID);
                        if (path == "")
                            continue;
                        // The fields match the Email_SendMailDetail columns that EmailReporting
                        // reads; EmailStatus false with zero counts is the state that page treats
                        // as pending, and ESID 0 goes in as the InputOutput key.
                        EmailSendDetail obj = new EmailSendDetail();
                        obj.ESID = 0;
                        obj.EmailStatus = false;
                        obj.EmailSuccessCount = 0;
                        obj.EmailFailCount = 0;
                        obj.Message = "PFA";
                        obj.EmailID = Detail[i].EmailID;
                        obj.Subject = "Pathology Report";
                        obj.Detail = "Information Detail";
                        obj.Attatchment = path;
                        obj.Active = true;
                        // Failures inside SaveEmailDetail are logged and swallowed, so the loop
                        // goes on with the next bill.
                        SaveEmailDetail(obj);
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(" EmailSent : " + Page + "::" + ex.Message);
                return ex.Message;
            }
        }
        /// <summary>
        /// Makes the same pass as EmailSent, but asks GenerateReportPDF for a public URL and queues
        /// it as the SMS link detail.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static String SMSSent(bool status)
        {
            var Page = "";
            try
            {
                PathologyDetailList SmsDetail = (PathologyDetailList)HttpContext.Current.Session["ReportingPathology"];
                for (int i = 0; i < SmsDetail.Count; i++)
                {
                    if (SmsDetail[i].ReportingStatus)
                    {
                        // With IsSMS true, the return value is the absolute URL of the timestamped
                        // file rather than its disk path.
                        var Path = GenerateReportPDF(SmsDetail[i].BillID,false,true);
                        if (Path == "")
                            continue;
                        SMSReportingDetail obj = new SMSReportingDetail();
                        obj.SSID = 0;
                        obj.SMSStatus = false;
                        obj.SuccessCount = 0;
                        obj.FailCount = 0;
                        obj.Message = "PFA";
                        obj.Mobile = SmsDetail[i].Mobile;
                        obj.Message = "Pathology Report";
                        obj.Detail = "Information Detail";
                        // LinkDetail carries the URL, so the SMS points to the exported PDF
                        // instead of attaching a file.
                        obj.LinkDetail = Path;
                        obj.IsAttatchment = true;
                        SaveSMSDetail(obj);
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError("SMSSent : " + Page + "::" + ex.Message);
                return ex.Message;
            }
        }
        /// <summary>
        /// Inserts an SMS queue row through Pro_SMS_SendSMSDetail with action I. Returns null
        /// without a session, and an empty string both after success and after a logged failure.
        /// </summary>
        private static String SaveSMSDetail(SMSReportingDetail obj)
        {
            MessageDetail Message = new MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            try
            {
                Database.Common.ParameterList parameterlist = new Database.Common.ParameterList();
                String spName = "Pro_SMS_SendSMSDetail";
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@SSID", ParameterValue = obj.SSID });
                // The key is the first parameter and is InputOutput so the procedure can hand back
                // the new row's ID.
                parameterlist[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@SMSStatus", ParameterValue = obj.SMSStatus });
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@SuccessCount", ParameterValue = obj.SuccessCount });
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@FailCount", ParameterValue = obj.FailCount });
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@Message", ParameterValue = obj.Message });
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@Mobile", ParameterValue = obj.Mobile });
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@Detail", ParameterValue = obj.Detail });
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@LinkDetail", ParameterValue = obj.LinkDetail });
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@LoginID", ParameterValue = Common.GlobalProperties.UserLogin.UserID });

                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@Action", ParameterValue = "I" });

				Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(spName, parameterlist, 0);
                Message.MessageID = Convert.ToInt32(parameterlist[0].ParameterValue);
                return "";
            }
            catch (Exception ex)
            {
                Message.MessageName = "";

                Common.GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }
        /// <summary>
        /// Follows the same pattern as SaveSMSDetail for the email queue, through
        /// Pro_Email_SendMailDetail.
        /// </summary>
        private static String SaveEmailDetail(EmailSendDetail obj)
        {
            MessageDetail Message = new MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            try
            {
                Database.Common.ParameterList parameterlist = new Database.Common.ParameterList();
                String spName = "Pro_Email_SendMailDetail";
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@ESID", ParameterValue = obj.ESID });
                parameterlist[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@EmailStatus", ParameterValue = obj.EmailStatus });
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@EmailSuccessCount", ParameterValue = obj.EmailSuccessCount });
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@EmailFailCount", ParameterValue = obj.EmailFailCount });
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@Message", ParameterValue = obj.Message });
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@EmailID", ParameterValue = obj.EmailID });
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@Subject", ParameterValue = obj.Subject });
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@Detail", ParameterValue = obj.Detail });
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@Attatchment", ParameterValue = obj.Attatchment });
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@LoginID", ParameterValue = Common.GlobalProperties.UserLogin.UserID });

                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@Action", ParameterValue = "I" });

				Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(spName, parameterlist, 0);
                Message.MessageID = Convert.ToInt32(parameterlist[0].ParameterValue);
                return "";
            }
            catch (Exception ex)
            {
                Message.MessageName = "";

                Common.GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }
        /// <summary>
        /// Renders one bill with the report procedure mapped to the session's navigation ID; the
        /// procedure's second table names the template file and its first table supplies the data.
        /// Returns an empty string on any failure. Otherwise it returns the absolute URL when IsSMS
        /// is set, and the disk path of the PDF in every other case.
        /// </summary>
        private static String GenerateReportPDF(int BillID,bool IsEmail=false,bool IsSMS=false)
        {
            var Path = "";
            try
            {
                var Procedure =
                 AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"] + "'");

                Database.Common.ParameterList parameterlist = new Database.Common.ParameterList();
                // @H and @F are both fixed at 1, the same values PrintPathologyBillByReport puts
                // in its URL.
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@ID", ParameterValue = BillID.ToString() });
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@NavigationID", ParameterValue = HttpContext.Current.Session["NavigationID"].ToString() });
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@H", ParameterValue = 1 });
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@F", ParameterValue = 1 });

                DataSet DsData = new DataSet();
                var Reports = new Reports();
                DsData = Reports.GetReportDataMIS(Procedure, parameterlist);
                var rptReport = new ReportDocument();
                // The template name comes from Tables[1], row 0, column 0; a result with fewer
                // tables or no row throws, and the method returns an empty string.
                var reportpath = System.IO.Path.Combine(HttpContext.Current.Server.MapPath("~/OutputReport/AllReports"), DsData.Tables[1].Rows[0][0].ToString());
                rptReport.Load(reportpath);
                rptReport.SetDataSource(DsData.Tables[0]);
                var file = "";
                // The email case always writes one fixed file name, so each call overwrites the
                // last file. The other case names the file BillID_ddMMyyyyHHmmss.pdf, so bill 12
                // gives "12_" followed by the time stamp.
                if (IsEmail)
                {
                    file = HttpContext.Current.Server.MapPath("../../OutputReport/pdf/Pathologyreporting.pdf");
                }
                else
                {
                    // Path keeps the relative form because the SMS URL is built from it below.
                    Path = "../../OutputReport/pdf/" + BillID + "_" + DateTime.Now.ToString("ddMMyyyyHHmmss") + ".pdf";
                    file = HttpContext.Current.Server.MapPath(Path);
                }
                // An existing file is deleted first; forcing collection and pending finalizers
                // lets earlier report objects release their file handles. A failed delete is only
                // logged, and the export is still tried.
                if (File.Exists(file))
                {
                    try
                    {
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        File.Delete(file);
                    }
                    catch (Exception ex)
                    {
                        Common.GlobalMethods.WriteError("Pathology GenerateReportPDF In Delete : " + ex.Message);
                    }
                }
                try
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    rptReport.ExportToDisk(ExportFormatType.PortableDocFormat, file);
                    // Close and Dispose run only after a successful export.
                    rptReport.Close();
                    rptReport.Dispose();
                }
                catch (Exception ex)
                {
                    Common.GlobalMethods.WriteError("Pathology GenerateReportPDF In Export : " + ex.Message);
                    // An empty string tells EmailSent and SMSSent to skip this bill.
                    return "";
                }  
                String str = "PFA";
                if (!IsEmail)
                    str = HttpContext.Current.Request.Url.AbsoluteUri.Replace(HttpContext.Current.Request.Url.PathAndQuery, "/") + HttpContext.Current.Request.ApplicationPath.Substring(1) + Path.Substring(5);
                // Only IsSMS returns the URL; both other cases return the disk path.
                if (IsSMS)
                    return str;
                else
                    return file;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError("Pathology GenerateReportPDF : " + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Only BindFor 'ddlcentre' is handled; any other value returns null.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static Object BindComboBox(string BindFor, string Code)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            try
            {
                if (BindFor == "ddlcentre")
                {
                    CentreInfoDetailList Detail = new CentreInfoDetailList();
                    // Lists active, non-deleted centres that the user holds an active permission
                    // for.
                    String sql = "select * from Company_CentreDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail" +
                       " where UserID='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "' and Status=1) and  Active=1 and Deleted=0";
                    DataTable dtData = AlertMessage.FillDataTable(sql);
                    for (int i = 0; i < dtData.Rows.Count; i++)
                    {
                        CentreInfoDetail obj = new CentreInfoDetail();
                        obj.CentreID = Convert.ToInt32(dtData.Rows[i]["CentreID"]);
                        obj.CentreName = dtData.Rows[i]["CentreName"].ToString();
                        Detail.Add(obj);
                    }
                    // A leading entry with CentreID 0 labelled 'choose' is inserted at index 0,
                    // and GetPathologyDetail reads 0 as all permitted centres.
                    CentreInfoDetail ob = new CentreInfoDetail();
                    ob.CentreID = 0;
                    ob.CentreName = "choose";
                    Detail.Insert(0, ob);
                    return Detail;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }
    }
}
