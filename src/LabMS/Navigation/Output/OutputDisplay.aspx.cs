/*
 * Shows a Crystal report built from the DataSet that the session holds under "DataInformation". If
 * there is none, the DataSet is rebuilt by running a procedure named in the query string. In that
 * DataSet, table 1 row 0 column 0 names the report file and table 0 feeds the main report. Table 2
 * feeds the first subreport when the name starts with "SUBRPT". Page load renders the report, the
 * export button renders it again as a PDF attachment, and unload releases the document, with
 * failures shown in the error panel.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Web;
using Database.Common;
using Security.BusinessLogic.Reports;

namespace LabMS.Navigation.Output
{
    public partial class OutputDisplay : Page
    {
        /// <summary>
        /// One report document per page instance. PrintReport loads it, and Page_Unload closes and
        /// disposes it.
        /// </summary>
        ReportDocument rDoc = new ReportDocument();

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!Common.GlobalProperties.SessionView())
                    Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));

                // Both flags false: when the "output" setting is not "New", the PDF is still
                // streamed, but inline and not as an attachment.
                PrintReport(false, false);
            }
            #region --Catch--
            catch (Exception ex)
            {
                pnlError.Visible = true;
                if (ex.Message.Contains("Report Location Is Invalid"))
                    lblErrorMessage.Text = "ReportPath Is Not Found and Some Access Denied";
                else
                    lblErrorMessage.Text = ex.Message;
            }
            #endregion
        }
        /// <summary>
        /// Releases the report document and ignores any error, so unloading cannot fail here.
        /// </summary>
        protected void Page_Unload(object sender, EventArgs e)
        {
            try
            {
                rDoc.Close();
                rDoc.Dispose();
            }
            #region Catch
            catch (Exception)
            { }
            #endregion
        }
        /// <summary>
        /// Resolves a report file name under ~/OutputReport/AllReports; any error is rethrown as a
        /// plain Exception that keeps only the message.
        /// </summary>
        public string RptPath(string Rpt)
        {
            try
            {
                return Path.Combine(HttpContext.Current.Server.MapPath("~/OutputReport/AllReports"), Rpt);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        private void PrintReport(bool IsPdf = true, bool dwnlod = true)
        {
            DataSet ds = (DataSet)HttpContext.Current.Session["DataInformation"];
            try
            {
                if (ds == null)
                {
                    try
                    {
                        // Each query-string key except the last becomes a procedure parameter,
                        // with its value passed through Security.Encryption.Decode. The last
                        // value, decoded, is the procedure name: with keys a, b and c, a and b are
                        // parameters and c supplies the name.
                        var queryString = Request.QueryString.AllKeys
                            .Select(key => new
                            {
                                Name = key.ToString(),
                                Value = Request.QueryString[key.ToString()],
                            }).ToArray();
                        Reports reports = new Reports();
                        if (queryString != null)
                        {
                            ParameterList param = new ParameterList();
                            for (int i = 0; i < queryString.Count() - 1; i++)
                                param.Add(new SQLParameter { ParameterName = queryString[i].Name, ParameterValue = Security.Encryption.Decode(queryString[i].Value) });
                            string SqlQuery = Security.Encryption.Decode(queryString[queryString.Count() - 1].Value);
                            // The procedure runs only if its name is listed in Menu_MenuProcedure;
                            // otherwise ds stays null. Errors in this block are swallowed and also
                            // leave ds null, so the first ds.Tables access throws into the outer
                            // catch.
                            if (Convert.ToInt32(VeltaVex.AlertMessage.Get_details("select count(*) from Menu_MenuProcedure with (nolock) where ProcedureName=@Name", new System.Data.SqlClient.SqlParameter("@Name", SqlQuery))) > 0)
                                ds = reports.GetReportDataMIS(SqlQuery, param);
                        }
                    }
                    catch { }
                }
                string output = ConfigurationManager.AppSettings["output"];
                // With "New" the report is only bound to the viewer. Any other value, including a
                // missing setting, first exports a PDF into the response.
                if (output == "New")
                {
                    rDoc.Load(RptPath(ds.Tables[1].Rows[0][0].ToString()));
                    rDoc.Refresh();
                    rDoc.SetDataSource(ds.Tables[0]);
                    // A report name shorter than six characters makes Substring throw, which ends
                    // in the error panel.
                    if (ds.Tables[1].Rows[0][0].ToString().Substring(0, 6).ToUpper() == "SUBRPT")
                        rDoc.Subreports[0].SetDataSource(ds.Tables[2]);
                    CrystalReportViewer1.SeparatePages = false;
                    CrystalReportViewer1.ReportSource = rDoc;
                    CrystalReportViewer1.RefreshReport();
                    CrystalReportViewer1.DataBind();
                }
                else
                {
                    rDoc.Load(RptPath(ds.Tables[1].Rows[0][0].ToString()));
                    rDoc.Refresh();
                    rDoc.SetDataSource(ds.Tables[0]);
                    if (ds.Tables[1].Rows[0][0].ToString().Substring(0, 6).ToUpper() == "SUBRPT")
                        rDoc.Subreports[0].SetDataSource(ds.Tables[2]);
                    CrystalReportViewer1.PrintMode = PrintMode.Pdf;
                    String fileName = "Contoso";
                    // dwnlod sets the attachment flag: the export button passes true and page load
                    // passes false.
                    rDoc.ExportToHttpResponse(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat, Response, dwnlod, fileName);
                    CrystalReportViewer1.SeparatePages = false;
                    CrystalReportViewer1.ReportSource = rDoc;
                    CrystalReportViewer1.RefreshReport();
                    CrystalReportViewer1.DataBind();
                }
            }
            #region --Catch--
            catch (Exception ex)
            {
                pnlError.Visible = true;
                // The invalid-location error is replaced by a fixed message; other messages are
                // shown as they are.
                if (ex.Message.Contains("Report Location Is Invalid"))
                    lblErrorMessage.Text = "ReportPath Is Not Found and Some Access Denied";
                else
                    lblErrorMessage.Text = ex.Message;
            }
            #endregion
        }
        protected void btnExport_Click(object sender, EventArgs e)
        {
            PrintReport();
        }

    }
}
