/*
 * Patient login endpoint that answers with JSON instead of a rendered page. Page_Load takes
 * username and password from the query string and passes them to get. get looks up one matching
 * patient row and writes either a success object with the patient's ID, UHID, name and mobile, or
 * a failure object. Each write path clears the response buffer first, so the JSON replaces any
 * page output.
 */
using Common;
using VeltaVex;
using Newtonsoft.Json;
using Security.BusinessLogic.UserAccess;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LabMS.ApiFiles
{
    public partial class ApiPatientlogin : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // When either parameter is absent, the indexer yields null and ToString throws.
                // The request is then answered by the catch block with the error JSON rather than
                // the login-failed JSON.
                if (Request.QueryString["username"].ToString() != null && Request.QueryString["password"].ToString() != null)
                {
                    get(Request.QueryString["username"].ToString(), Request.QueryString["password"].ToString());
                }

            }
            catch (Exception ex)
            {
                var file = new AppCode.BO.PatientFailAPILogin()
                {
                    status = "false",
                    message = "Software Error Found",
                    result = new AppCode.BO.ResultObject()
                };
                string json = JsonConvert.SerializeObject(file);
                Response.Clear();
                Response.ContentType = "application/json; charset=utf-8";
                Response.Write(json);
            }

        }
        public void get(string username, string password)

        {
            string fileContent = "";
            // Both values go into T-SQL string literals after passing through SqlText. top 1
            // limits the result to a single patient even if several rows share the same
            // credentials.
            String yearqry = "select top 1 * from Patient_PatientDetail " +
                " where Username='" + SqlText(username) + "' and Password='" + SqlText(password) + "'";

            DataTable dt = VeltaVex.AlertMessage.FillDataTable(yearqry);
            if (dt.Rows.Count > 0)
            {

                // Because of top 1, the loop runs at most once, so only one JSON object is
                // written.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    var file = new AppCode.BO.PatientAPILogin()
                    {
                        status = "true",
                        message = "Login SuccessFully",
                        result = new AppCode.BO.PatientDetail()
                        {
                            PatientID= Convert.ToInt32(dt.Rows[i]["PatientID"]),
                            UHID = dt.Rows[i]["UHID"].ToString(),
                            PatientName= dt.Rows[i]["PatientName"].ToString(),
                            Mobile= dt.Rows[i]["Mobile"].ToString(),
                        }
                        
                    };
                    fileContent = JsonConvert.SerializeObject(file);
                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write(fileContent);
                    

                }
            }
            else
            {
                var file = new AppCode.BO.PatientFailAPILogin()
                {
                    status = "false",
                    message = "Login Failed",
                    result = new AppCode.BO.ResultObject()
                };
                fileContent = JsonConvert.SerializeObject(file);
                Response.Clear();
                Response.ContentType = "application/json; charset=utf-8";
                Response.Write(fileContent);
            }
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted literal, e.g. ab'c
        /// becomes ab''c; null becomes an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return (value ?? "").Replace("'", "''");
        }
    }
}
