/*
 * Produces a pathology report PDF for one bill and answers with a JSON link to it. Page_Load
 * parses billid and calls get, which relies on GenerateReportPDF returning either a public URL or
 * an empty string as its only failure signal. GenerateReportPDF loads the report data and the
 * template name from the database and exports the PDF to a fixed per-bill file under
 * OutputReport/pdf, replacing any earlier copy. It then builds the URL from the current request.
 * Every failure path writes the same Report Failed object with an empty result.
 */
using AppCode.BO;
using Common;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using Database.Common;
using Database.DatabaseHelper;
using VeltaVex;
using Newtonsoft.Json;
using Security.BusinessLogic.Reports;
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.UI;

namespace LabMS.ApiFiles
{
    public partial class PatientResultReport : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // A missing billid makes ToString throw, and a non-numeric one makes
                // Convert.ToInt32 throw. Both land in the catch below.
                if (Request.QueryString["billid"].ToString() != null)
                {
                    get(Convert.ToInt32(Request.QueryString["billid"].ToString()));
                }
            }
            catch (Exception)
            {
                PatientReportBlank loginDetail = new PatientReportBlank();
                loginDetail.status = "false";
                loginDetail.message = "Report Failed";
                ReportBlankObject loginDetail1 = new ReportBlankObject();
                loginDetail.result = loginDetail1;
                string json = JsonConvert.SerializeObject(loginDetail);
                Response.Clear();
                Response.ContentType = "application/json; charset=utf-8";
                Response.Write(json);
            }

        }

        public void get(int BillID)
        {
            string filePath = "";
            filePath = GenerateReportPDF(BillID);
            // An empty string is the only failure signal from GenerateReportPDF, which logs its
            // own errors and never rethrows them.
            if (filePath != "")
            {
                PatientReport loginDetail = new PatientReport();
                loginDetail.status = "true";
                loginDetail.message = "Report Generated";
                ReportObjectDetail loginDetail1 = new ReportObjectDetail();
                loginDetail1.pdflink = filePath;
                loginDetail.result = loginDetail1;
                filePath = JsonConvert.SerializeObject(loginDetail);
                Response.Clear();
                Response.ContentType = "application/json; charset=utf-8";
                Response.Write(filePath);
            }
            else
            {
                PatientReportBlank loginDetail = new PatientReportBlank();
                loginDetail.status = "false";
                loginDetail.message = "Report Failed";
                ReportBlankObject loginDetail1 = new ReportBlankObject();
                loginDetail.result = loginDetail1;
                filePath = JsonConvert.SerializeObject(loginDetail);
                Response.Clear();
                Response.ContentType = "application/json; charset=utf-8";
                Response.Write(filePath);
            }
        }

        private static string GenerateReportPDF(int BillID)
        {
            string filePath = "";
            try
            {
                // The stored procedure name comes from the Menu_MenuProcedure row for navigation
                // 59, the same value that is also passed as @NavigationID.
                string rptName = AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure where NavigationID='59'");

                ParameterList psList = new ParameterList();
                psList.Add(new SQLParameter() { ParameterName = "@ID", ParameterValue = BillID.ToString() });
                psList.Add(new SQLParameter() { ParameterName = "@NavigationID", ParameterValue = 59 });
                DataSet objDataSet = new DataSet();
                Reports objReport = new Reports();
                DataSet objDS = objReport.GetReportDataMIS(rptName, psList);
                CrystalDecisions.CrystalReports.Engine.ReportDocument objCRD = new CrystalDecisions.CrystalReports.Engine.ReportDocument();
                // Tables[0] holds the report rows, and the first cell of Tables[1] holds the
                // template file name, resolved under ~/OutputReport/AllReports. A missing second
                // table or row throws into the outer catch.
                string rptPath = System.IO.Path.Combine(System.Web.HttpContext.Current.Server.MapPath(@"~/OutputReport/AllReports"), objDS.Tables[1].Rows[0][0].ToString());
                objCRD.Load(rptPath);
                objCRD.SetDataSource(objDS.Tables[0]);
                if (objDS.Tables[0].Rows.Count > 0)
                {
                    string sPath = "";
                    // MapPath resolves this path relative to the requesting page, so for BillID 42
                    // the file is OutputReport/pdf/Pathologyreporting_42.pdf, one folder above
                    // ApiFiles. Each bill has one fixed file name, so every request replaces that
                    // bill's earlier PDF.
                    filePath = "../OutputReport/pdf/Pathologyreporting_" + BillID.ToString() + ".pdf";
                    sPath = System.Web.HttpContext.Current.Server.MapPath(filePath);
                    if (File.Exists(sPath))
                    {
                        try
                        {
                            // Forcing a collection and waiting for finalizers lets finalizable
                            // objects that may still hold the file release it. A failed delete is
                            // only logged, and the export is still attempted.
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            System.IO.File.Delete(sPath);
                        }
                        catch (Exception ex)
                        {
                            GlobalMethods.WriteError("Pathology GenerateReportPDF In Delete : " + ex.Message);
                        }

                    }

                    try
                    {
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        // An export failure is logged and turned into an empty result, which get
                        // reports as Report Failed.
                        objCRD.ExportToDisk(ExportFormatType.PortableDocFormat, sPath);
                        objCRD.Close();
                        objCRD.Dispose();
                    }
                    catch (Exception ex)
                    {
                        GlobalMethods.WriteError("Pathology GenerateReportPDF In Export : " + ex.Message);
                        return "";
                    }

                    sPath = HttpContext.Current.Request.Url.AbsoluteUri.Replace(HttpContext.Current.Request.Url.PathAndQuery, "/") + HttpContext.Current.Request.ApplicationPath.Substring(1) + filePath.Substring(3);
                    return sPath;

                }
                else
                {
                    return "";
                }
            }
            catch (Exception sqlex)
            {
                // Catches failures that happen before the export, such as the name lookup, the
                // data fetch or loading the template.
                GlobalMethods.WriteError("Pathology GenerateReportPDF : " + sqlex.Message);
                return "";
            }

        }

    }
}
