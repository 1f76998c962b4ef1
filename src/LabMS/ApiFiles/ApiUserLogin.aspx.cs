/*
 * Serves a JSON login endpoint. Page_Load takes the username and password from the query string
 * and passes them to get. get looks up at most one user row, plus its role name, whose login name
 * and encoded password match; both values are placed into the SQL text after SqlText doubles their
 * quotes. A match writes a success object with the user's details and stores the user ID in
 * session; no match writes a "Login Failed" object. Any exception, including a missing parameter,
 * is caught in Page_Load and answered with a "Software Error Found" object.
 */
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
    public partial class ApiUserLogin : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // If either parameter is absent, the indexer yields null and ToString throws, so
                // control goes to the catch below instead of skipping the call.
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
                // Clearing first drops anything get had already buffered before it threw, so the
                // reply holds only this JSON.
                Response.Clear();
                Response.ContentType = "application/json; charset=utf-8";
                Response.Write(json);
            }

        }
        public void get(string username, string password)
        {
            
            string fileContent = "";
            // The password is compared in its Encode form, so the column must hold encoded values;
            // the RoleName subquery pulls the role's name from User_RoleDetail alongside the user
            // row.
            String yearqry = "select top 1 *,(select RoleName from User_RoleDetail where RoleID=User_UserDetail.Roleid) as RoleName  from User_UserDetail " +
                " where LoginName='" + SqlText(username) + "' and Password='" + SqlText(Security.Encryption.Encode(password)) + "'";

            DataTable dt = VeltaVex.AlertMessage.FillDataTable(yearqry);
            if (dt.Rows.Count > 0)
            {

                // With "top 1" the loop runs at most once, which is why every field reads row 0.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Password is sent as an empty string, so the stored value is never echoed
                    // back.
                    var file = new AppCode.BO.UserApiLogin()
                    {
                        status = "true",
                        message = "Login SuccessFully",
                        result = new Security.BusinessObjects.UserLogin()
                        {
                            UserID = Convert.ToInt32(dt.Rows[0]["UserID"]),
                            RoleID = Convert.ToInt32(dt.Rows[0]["RoleID"]),
                            UserName = dt.Rows[0]["UserName"].ToString(),
                            LoginName = dt.Rows[0]["LoginName"].ToString(),
                            Password = "",
                            Mobile = dt.Rows[0]["Mobile"].ToString(),
                            EmailID = dt.Rows[0]["EmailID"].ToString(),
                            UserType = Convert.ToInt32(dt.Rows[0]["UserType"]),
                            DoctorID = Convert.ToInt32(dt.Rows[0]["DoctorID"]),
                            CentreID = Convert.ToInt32(dt.Rows[0]["CentreID"]),
                            CompanyID = Convert.ToInt32(dt.Rows[0]["CompanyID"]),
                            DesignationID = Convert.ToInt32(dt.Rows[0]["DesignationID"]),
                            StoreID = dt.Rows[0]["StoreID"].ToString(),
                            BillingCounterID = Convert.ToInt32(dt.Rows[0]["BillingCounterID"]),
                            PharmacyCounterID = Convert.ToInt32(dt.Rows[0]["PharmacyCounterID"]),
                            DepartmentID = Convert.ToInt32(dt.Rows[0]["DepartmentID"]),
                            Signature = dt.Rows[0]["Signature"].ToString(),
                            LastLogin = dt.Rows[0]["LastLogin"].ToString(),
                            Photo = dt.Rows[0]["Photo"].ToString(),
                            RoleName = dt.Rows[0]["RoleName"].ToString(),
                        }

                    };
                    // The logged-in user's ID is kept in session under "ApiLoginID" for the rest
                    // of this session.
                    Session["ApiLoginID"] = file.result.UserID;
                    fileContent = JsonConvert.SerializeObject(file);
                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write(fileContent);


                }
            }
            else
            {
                // No matching row, meaning a wrong name or password, gives a failure object with
                // an empty result.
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
        /// Doubles each single quote so a value stays inside its SQL literal, e.g. O'Neil becomes
        /// O''Neil; null becomes an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return (value ?? "").Replace("'", "''");
        }
    }
}
