/*
 * Serves a page that shows lab bills with a status above zero and lets the user print or email a
 * report for one of them. Page_Load decodes the Navigation query value, puts it in
 * Session["NavigationID"] and copies the caller's four permission flags into hidden fields.
 * PrintPathologyBillByReport later reads that session value, so it relies on a page load earlier
 * in the same session. GetPathologyDetail caches its bill list in Session["ReportingPathology"],
 * which ReportingUpdate and EmailSent read back. EmailSent goes through SendMail to
 * GenerateReportPDF, which renders a Crystal report to a fixed temp PDF; SendMail then attaches
 * that same file.
 */
using Common;
using Database;
using Database.Common;
using Database.DatabaseHelper;
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Web;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using System.Web.Configuration;
using System.Web.Security;
using Security.BusinessLogic.UserAccess;
using AppCode.BO;
using Security;
using VeltaVex;
using CrystalDecisions.Shared;
using Security.BusinessLogic.Reports;
using CommReporting = Security.BusinessLogic.Reports.Reports;
using CrystalDecisions.Web;
using CrystalDecisions.CrystalReports.Engine;

namespace SelriNo.Navigation.LabourtaryWorking
{
    public class ReportingSending : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl EditHeadTitle;
        /// <summary>
        /// Hold permission flags as text for client script; only hdfadd, hdfupdate, hdfdelete and
        /// hdfprint are assigned in this class.
        /// </summary>
        protected HiddenField hdfadd;
        protected HiddenField hdfbillid;
        protected HiddenField hdfid;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Response.Redirect with one argument ends the response, so nothing below runs for a
            // request without a session view.
            if (!Common.GlobalProperties.SessionView()) Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));

            try
            {
                // A missing Navigation key fails on ToString, and a decoded value outside the
                // Int16 range (-32768 to 32767) fails in Convert.ToInt16. Either failure lands in
                // the catch below and redirects to the access-denied anchor.
                int navigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                // PrintPathologyBillByReport reads this value to look up the report procedure and
                // to build its URL.
                HttpContext.Current.Session["NavigationID"] = navigationID;
                DataTable navigationAuthority;

                // UserType 0 takes its rights from the login's role; any other type takes rights
                // granted to the user directly.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                    navigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + navigationID.ToString() + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID);
                else
                    navigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + navigationID.ToString() + " and UserID=" + Common.GlobalProperties.UserLogin.UserID);
                // An empty permission table makes SetPermissionDetail throw, which redirects to
                // access denied.
                SetPermissionDetail(navigationAuthority);
            }
            catch (Exception ex)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Reads only the first row, and fails with an index error when there is none; a DBNull
        /// flag becomes an empty string.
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
                Common.GlobalMethods.WriteError(ex.Message);
                // Rethrows after logging so Page_Load's catch can send the user to the
                // access-denied page.
                throw;
            }
        }

        /// <summary>
        /// Returns null when the session check fails. If a row fails to convert, the list built so
        /// far is returned and the session cache is left unchanged.
        /// </summary>
        [WebMethod]
        public static PathologyDetailList GetPathologyDetail()
        {
            if (!UserSession.CheckSession()) return null;

            PathologyDetailList obColls = new PathologyDetailList();

            try
            {
                // Newest bills come first because of the BillID desc order.
                string Qry = "select * from View_LabourtaryWorkloadDetailByBill with (nolock) where status>0 order by BillID desc";
                DataTable dt = AlertMessage.FillDataTable(Qry);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    PathologyDetail obColl = new PathologyDetail();

                    obColl.BillID = Convert.ToInt32(dt.Rows[i]["BillID"]);
                    obColl.UHID = dt.Rows[i]["UHID"].ToString();
                    obColl.PatientName = dt.Rows[i]["PatientName"].ToString();
                    obColl.Mobile = dt.Rows[i]["Mobile"].ToString();
                    obColl.EmailID = dt.Rows[i]["EmailID"].ToString();
                    obColl.Age = dt.Rows[i]["Age"].ToString();
                    obColl.BloodGroup = dt.Rows[i]["BloodGroup"].ToString();
                    obColl.TestList = dt.Rows[i]["TestList"].ToString();
                    obColl.BillType = (dt.Rows[i]["BillType"].ToString());
                    obColl.BillNo = (dt.Rows[i]["BillNo"].ToString());
                    obColl.BillOpenDate = dt.Rows[i]["BillOpenDate"].ToString();
                    obColl.CentreName = dt.Rows[i]["CentreName"].ToString();
                    obColl.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                    // Convert.ToBoolean throws on DBNull, which ends the loop early through the
                    // catch.
                    obColl.Status = Convert.ToBoolean(dt.Rows[i]["Status"]);
                    obColl.VerifiedStatus = Convert.ToBoolean(dt.Rows[i]["VerifiedStatus"]);
                    // Every row starts as not reported.
                    obColl.ReportingStatus = false;
                    obColls.Add(obColl);
                }

                // Each call replaces the cached list that ReportingUpdate and EmailSent read.
                HttpContext.Current.Session["ReportingPathology"] = obColls;
                return obColls;
            }
            catch (Exception ex)
            {
                return obColls;
            }
        }

        /// <summary>
        /// Returns null without a session, "Error" for a non-positive ID, the output-page URL on
        /// success, or the exception text on failure.
        /// </summary>
        [WebMethod]
        public static string PrintPathologyBillByReport(Int32 ID)
        {
            if (!UserSession.CheckSession()) return null;

            try
            {
                if (ID <= 0) return "Error";

                HttpContext.Current.Session["DataInformation"] = null;
                // If NavigationID was never stored in session, the ToString calls in the URL throw
                // and the method returns the exception message.
                HttpContext.Current.Session["Procedure"] = AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"] + "'");
                HttpContext.Current.Session["ID"] = ID;

                // The current handler is cast to Control only to reach ResolveUrl, which turns "~"
                // into the application root. The navigation ID, bill ID and procedure name are
                // each encoded separately.
                return ((Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=" + Security.Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString()) + "&@ID=" + Security.Encryption.Encode(ID.ToString()) + "&ProcedureName=" + Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return ex.Message;
            }
        }

        /// <summary>
        /// Gives back whatever GetPathologyDetail last cached in session; casting an absent entry
        /// yields null rather than throwing.
        /// </summary>
        [WebMethod]
        public static PathologyDetailList ReportingUpdate(Boolean Status,Int32 ID)
        { 
            try
            {
                PathologyDetailList obColl = (PathologyDetailList)HttpContext.Current.Session["ReportingPathology"];
                return obColl;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns null without a session. Otherwise it returns an empty string whenever nothing
        /// throws, whatever SendMail reports. The i argument is passed to SendMail as the booking
        /// ID.
        /// </summary>
        [WebMethod]
        public static string EmailSent(Int32 i, Int32 FormID)
        {
            if (!UserSession.CheckSession()) return null;
            String MsgResult = "";
            try
            {
                PathologyDetailList obColl = (PathologyDetailList)HttpContext.Current.Session["ReportingPathology"];
                AppCode.BO.EmailDetail objMaster = new AppCode.BO.EmailDetail();
                objMaster = GetEmailDetail(1);
                // MsgResult is kept outside the try so the catch can include SendMail's result in
                // the log line.
                MsgResult = SendMail(1, "reports@lab.example", i, FormID);

                return "";
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(" EmailSent : " + MsgResult + "::" + ex.Message);
                return ex.Message;
            }
        }

        /// <summary>
        /// Each row overwrites the same object, so the last row wins. With no rows, a default
        /// object comes back. On an exception, the object comes back as far as it was filled.
        /// </summary>
        public static AppCode.BO.EmailDetail GetEmailDetail(Int32 ID)
        {
            AppCode.BO.EmailDetail objMaster = new AppCode.BO.EmailDetail();
            try
            {
                string Qry = "select * from View_GridEmailDetail with (nolock) where EmailSetupID=" + ID.ToString();
                DataTable dt = AlertMessage.FillDataTable(Qry);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    objMaster.EmailSetupID = Convert.ToInt32(dt.Rows[i]["EmailSetupID"]);
                    objMaster.CentreID = Convert.ToInt32(dt.Rows[i]["CentreID"]);
                    objMaster.EmailID = dt.Rows[i]["EmailID"].ToString();
                    objMaster.Password = dt.Rows[i]["Password"].ToString();
                    objMaster.SMTP = dt.Rows[i]["SMTP"].ToString();
                    objMaster.Port = dt.Rows[i]["Port"].ToString();
                    objMaster.IsDefault = Convert.ToBoolean(dt.Rows[i]["IsDefault"]);
                    objMaster.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                }
                return objMaster;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return objMaster;
            }
        }

        /// <summary>
        /// Returns "" when the PDF could not be made, "0" after a send, or the exception text.
        /// </summary>
        private static string SendMail(int EmailSetupID, string SentToID, int BookingID, int FormID)
        {
            try
            {
                // In email mode GenerateReportPDF writes the fixed temp file and returns "PFA",
                // which becomes the message body below.
                string pdfFilePath = GenerateReportPDF(BookingID, FormID, true);
                if (pdfFilePath == "")
                    return "";
                // A missing AppSettings key makes ToString throw, which is caught and returned as
                // the error text.
                String FromID = ConfigurationManager.AppSettings["EmailUser"].ToString();
                String Password = ConfigurationManager.AppSettings["EmailPassword"].ToString();
                
                MailMessage msg = new MailMessage();
                msg.To.Add(SentToID);
                msg.From = new MailAddress(FromID, FromID, System.Text.Encoding.UTF8);
                msg.Subject = "Reporting Sending";
                msg.SubjectEncoding = System.Text.Encoding.UTF8;
                msg.Body = pdfFilePath;
                // Uses the same relative path as GenerateReportPDF's email branch, so both resolve
                // to one file for the same request.
                msg.Attachments.Add(new Attachment(HttpContext.Current.Server.MapPath("../../Report/temp/PurchaseOrder.pdf")));
                msg.BodyEncoding = System.Text.Encoding.UTF8;
                msg.IsBodyHtml = true;
                msg.Priority = MailPriority.High;

                NetworkCredential Credentials = new NetworkCredential(FromID, Password);
                SmtpClient client = new SmtpClient();
                client.EnableSsl = true;
                client.UseDefaultCredentials = false;
                client.Credentials = Credentials;
                client.Host = ConfigurationManager.AppSettings["EmailHost"].ToString();
                // The port is fixed at 587 with SSL on; only the host comes from configuration.
                client.Port = 587;
                client.Send(msg);
                client.Dispose();

                // Disposing the attachments closes the stream on the temp PDF, so the next export
                // can delete and overwrite it.
                msg.Attachments.Clear();
                msg.Attachments.Dispose();
                msg.Dispose();

                return "0";
            }
            catch (Exception e)
            {
                Common.GlobalMethods.WriteError("SendMail : " + e.Message);
                return e.Message;
            }
        }

        private static string GenerateReportPDF(Int32 BookingID, int FormID, Boolean IsEmail = false)
        {
            string PDFFilename = "";
            try
            {
                string _Procedure = "usp_REPORT_PurchaseOrder";
                ParameterList parameterDetail = new ParameterList();
                parameterDetail.Add(new Database.Common.SQLParameter() { ParameterName = "@ID", ParameterValue = BookingID.ToString() });
                parameterDetail.Add(new Database.Common.SQLParameter() { ParameterName = "@FormID", ParameterValue = FormID.ToString() });

                DataSet ds = new DataSet();
                CommReporting obCommon = new CommReporting();
                DataSet dataSet = obCommon.GetReportDataMIS(_Procedure, parameterDetail);

                ReportDocument crytalReport = new ReportDocument();
                // With fewer than two tables or an empty table 1, this throws and the outer catch
                // returns "".
                var filePath = Path.Combine(HttpContext.Current.Server.MapPath("~/Report/MasterReport"), dataSet.Tables[1].Rows[0][0].ToString());

                crytalReport.Load(filePath);
                crytalReport.SetDataSource(dataSet.Tables[0]);

                string purchaseOrderPath;
                if (IsEmail)
                {
                    purchaseOrderPath = HttpContext.Current.Server.MapPath("../../Report/temp/PurchaseOrder.pdf");

                }
                else
                {
                    // The ../../ path is resolved against the current request's folder by MapPath.
                    PDFFilename = "../../Report/temp/" + DateTime.Now.ToString("ddmmyyyyhhmmss") + ".pdf";
                    purchaseOrderPath = HttpContext.Current.Server.MapPath(PDFFilename);
                }

                if (File.Exists(purchaseOrderPath))
                {
                    try
                    {
                        // Running finalizers first releases handles that unreferenced objects may
                        // still hold on the old file. A failed delete is only logged, and the
                        // export is still attempted.
                        System.GC.Collect();
                        System.GC.WaitForPendingFinalizers();
                        System.IO.File.Delete(purchaseOrderPath);
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.WriteError("Purchase Order GenerateReportPDF In Delete : " + ex.Message);
                    }
                }

                try
                {
                    System.GC.Collect();
                    System.GC.WaitForPendingFinalizers();

                    // A failed export returns "" at once, so SendMail never attaches a file from
                    // this call.
                    crytalReport.ExportToDisk(ExportFormatType.PortableDocFormat, purchaseOrderPath);
                    crytalReport.Close();
                    crytalReport.Dispose();
                }
                catch (Exception ex)
                {
                    GlobalMethods.WriteError("Purchase Order GenerateReportPDF In Export : " + ex.Message);
                    return "";
                }

                String myUrl = "PFA";
                if (!IsEmail)
                    myUrl = HttpContext.Current.Request.Url.AbsoluteUri.Replace(HttpContext.Current.Request.Url.PathAndQuery, "/") + HttpContext.Current.Request.ApplicationPath.Substring(1) + PDFFilename.Substring(5);
                return myUrl;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError("Purchase Order GenerateReportPDF : " + ex.Message);
                return "";
            }
        }
    }
}
