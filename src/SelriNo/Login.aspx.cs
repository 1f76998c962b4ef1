/*
 * Signs users in against the View_LoginDetail view and loads their profile and settings into
 * Common.GlobalProperties. The page first requires a CompanyDetail session entry. On first load it
 * can refill the form from a "selrino" cookie and submit it itself. A successful login stamps
 * LastLogin, fills UserLogin, loads settings by role or by user, records an online-user row and
 * redirects to the dashboard, and it may store a cookie for a later automatic login. Static page
 * methods offer a login by user ID, a user grid list and the settings reload for client script.
 */
using AppCode;
using Database.Common;
using Newtonsoft.Json;
using Security.BusinessLogic.UserAccess;
using Security.BusinessObjects;
using Security.BusinessLogic.UserAccess;
using System;
using System.Data;
using System.Web;
using System.Data.SqlClient;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Net;

namespace SelriNo
{
    public partial class Login : System.Web.UI.Page
    {

        #region Page Event's
        /// <summary>
        /// Alert helper whose MessageShow displays the error and login messages on this page.
        /// </summary>
        VeltaVex.AlertMessage obj = new VeltaVex.AlertMessage();
        protected void Page_Load(object sender, EventArgs e)
        {

            // Visitors with no CompanyDetail entry in session go back to Default.aspx. This
            // Redirect overload ends the response, so nothing below runs for them.
            if (Session["CompanyDetail"] == null) Response.Redirect("Default.aspx");
            if (!IsPostBack)
            {
                // SavePasswordCookie writes this cookie when "remember me" was ticked. Its encoded
                // values are decoded into the text boxes, and the login handler is called directly
                // with null sender and args, as if the button had been clicked.
                HttpCookie cookie = Request.Cookies["selrino"];
                if (cookie != null)
                {
                    string host = Dns.GetHostName();
                    txtuserid.Text = Security.Encryption.Decode(cookie["Username"].ToString());
                    txtpass.Text = Security.Encryption.Decode(cookie["password"].ToString());
                    Btnlogin_Click(null, null);
                }
                // This runs even after an automatic login, because that path redirects with
                // endResponse false and the page keeps executing.
                getInformationDetail();
            }
        }
        #endregion

        #region Css Style
        public void getInformationDetail()
        {
            lblcompany.Text = Common.GlobalProperties.CompanyDetail.CompanyName;
            lblworking.Text = Common.GlobalProperties.CompanyDetail.SoftwareName;
            linklabel.InnerHtml = " <p style='font-size: 10px;'>Copyright &copy; " + DateTime.Now.Year.ToString() + "-" + (DateTime.Now.Year + 1).ToString() + " " + Common.GlobalProperties.CompanyDetail.SoftwareName + " Version 19.20.0. Developed and Designed by <a href=" + Common.GlobalProperties.CompanyDetail.Website + " target='_blank' style='color: #0093FF; font-weight: 800'> " + Common.GlobalProperties.CompanyDetail.CompanyName + "</a>";
            // The logo sits in a folder named after the file name up to its first dot, e.g.
            // "logo.png" gives "logo/logo.png".
            logo.Src = Common.GlobalProperties.CompanyDetail.CompanyLogo.Split('.')[0] + "/" + Common.GlobalProperties.CompanyDetail.CompanyLogo;

        } 
        #endregion

        #region UserLogin Method
        /// <summary>
        /// Reached both from the button and from Page_Load's cookie login. Any exception, including
        /// a DBNull read through Convert.ToInt32, ends in the generic error message.
        /// </summary>
        protected void Btnlogin_Click(object sender, EventArgs e)
        {
            try
            {

                DataTable dt = new DataTable();
                int count = 0;
                // Both values go in as SqlParameters. The typed password is trimmed and passed
                // through Security.Encryption.Encode first, so the view must hold the encoded
                // form.
                string strQuery = "select * from View_LoginDetail with (nolock) where LoginName=@Username and Password=@Password";

                using (SqlConnection con = new SqlConnection(Common.AppConfiguration.ConnectionString()))
                {
                    SqlCommand cmd = new SqlCommand(strQuery, con);
                    cmd.Parameters.Add(new SqlParameter("@Username", txtuserid.Text.Trim()));
                    cmd.Parameters.Add(new SqlParameter("@Password", Security.Encryption.Encode(txtpass.Text.Trim())));
                    // Fill opens and closes the connection by itself, and the using block disposes
                    // it afterwards.
                    SqlDataAdapter da2 = new SqlDataAdapter(cmd);
                    da2.Fill(dt);
                }
                if (dt.Rows.Count > 0)
                {

                    UserLogin objUserLogin = new UserLogin();
                    string result = "";
                    // The LastLogin update must report "1" before the session is built. Any other
                    // result leaves the method with no redirect and no message.
                    VeltaVex.AlertMessage.Insert("Update User_UserDetail set LastLogin=GETDATE() where UserID='" + Convert.ToInt32(dt.Rows[0]["UserID"]).ToString() + "'", out result);
                    if (result == "1")
                    {

                        // Only the first matching row is used if several rows share the login name
                        // and password.
                        objUserLogin.UserID = Convert.ToInt32(dt.Rows[0]["UserID"]);
                        objUserLogin.RoleID = Convert.ToInt32(dt.Rows[0]["RoleID"]);
                        objUserLogin.UserName = dt.Rows[0]["UserName"].ToString();
                        objUserLogin.LoginName = dt.Rows[0]["LoginName"].ToString();
                        objUserLogin.Password = dt.Rows[0]["Password"].ToString();
                        objUserLogin.Mobile = dt.Rows[0]["Mobile"].ToString();
                        objUserLogin.EmailID = dt.Rows[0]["EmailID"].ToString();
                        objUserLogin.UserType = Convert.ToInt32(dt.Rows[0]["UserType"]);
                        objUserLogin.DoctorID = Convert.ToInt32(dt.Rows[0]["DoctorID"]);
                        objUserLogin.CentreID = Convert.ToInt32(dt.Rows[0]["CentreID"]);
                        objUserLogin.CompanyID = Convert.ToInt32(dt.Rows[0]["CompanyID"]);
                        objUserLogin.DesignationID = Convert.ToInt32(dt.Rows[0]["DesignationID"]);
                        objUserLogin.StoreID = dt.Rows[0]["StoreID"].ToString();
                        objUserLogin.BillingCounterID = Convert.ToInt32(dt.Rows[0]["BillingCounterID"]);
                        objUserLogin.PharmacyCounterID = Convert.ToInt32(dt.Rows[0]["PharmacyCounterID"]);
                        objUserLogin.DepartmentID = Convert.ToInt32(dt.Rows[0]["DepartmentID"]);
                        objUserLogin.Signature = dt.Rows[0]["Signature"].ToString();
                        // This comes from the row read before the LastLogin update, so it holds
                        // the earlier value, not the time just written.
                        objUserLogin.LastLogin = dt.Rows[0]["LastLogin"].ToString();
                        objUserLogin.Photo = dt.Rows[0]["Photo"].ToString();
                        objUserLogin.RoleName = dt.Rows[0]["RoleName"].ToString();
                        objUserLogin.Detail = dt.Rows[0]["Detail"].ToString();
                        objUserLogin.Prefix = dt.Rows[0]["Prefix"].ToString();
                        objUserLogin.SessionID = Convert.ToInt32(dt.Rows[0]["SessionID"]);
                        objUserLogin.SoftwareCut = Convert.ToDecimal(dt.Rows[0]["SoftwareCut"]);
                        // UserLogin must be assigned before GetSettingDetail, which picks its
                        // query from UserType, RoleID and UserID on this object. If that call
                        // throws, control lands in the catch below after LastLogin has already
                        // been updated.
                        Common.GlobalProperties.UserLogin = objUserLogin;
                        GetSettingDetail();
                        string res = "";
                        // Each user keeps one Chat_OnlineUserDetail row. A count of "0" inserts it
                        // and any other result updates the existing row. Both paths store the
                        // encrypted hidden-field machine value, mark the row Active '1' and write
                        // today's date as yyyyMMdd in invariant culture.
                        string s = VeltaVex.AlertMessage.Get_details("select count(*) from Chat_OnlineUserDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "'");
                        if (s == "0")
                            VeltaVex.AlertMessage.Insert("insert into Chat_OnlineUserDetail (usermachine,userID,LoginDate,OnlineTime,LastLoginTime,Active) values('" + VeltaVex.AlertMessage.Encrypt(hdfum.Value.ToString()) + "','" + Common.GlobalProperties.UserLogin.UserID.ToString() + "','" + DateTime.Now.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "','" + DateTime.Now.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "','" + DateTime.Now.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "','1')", out res);
                        else
                            VeltaVex.AlertMessage.Insert("update Chat_OnlineUserDetail set LoginDate='" + DateTime.Now.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "',usermachine='" + VeltaVex.AlertMessage.Encrypt(hdfum.Value.ToString()) + "',OnlineTime='" + DateTime.Now.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "',LastLoginTime='" + DateTime.Now.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "',Active='1' where UserID='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "'", out res);

                        // endResponse false lets the handler go on, so SavePasswordCookie still
                        // adds its cookie to this redirect response.
                        Response.Redirect("~/Navigation/Dashboard/UserHome.aspx", false);
                        SavePasswordCookie();
                    }
                }
                else if (dt.Rows.Count == 0)
                {
                    // With no matching row, any saved cookie is expired by backdating it one day
                    // and sending it back. The next first visit then does not log in again with
                    // the same failed values.
                    HttpCookie cookie1 = HttpContext.Current.Request.Cookies["selrino"];
                    if (cookie1 != null)
                    {
                        cookie1.Expires = DateTime.Now.AddDays(-1);
                        HttpContext.Current.Response.SetCookie(cookie1);
                    }
                    obj.MessageShow("Invaild User ID!!", "Login Credentials,", "danger", this);
                }
                else if (count > 0)
                {
                    HttpCookie cookie1 = HttpContext.Current.Request.Cookies["selrino"];
                    if (cookie1 != null)
                    {
                        cookie1.Expires = DateTime.Now.AddDays(-1);
                        Response.SetCookie(cookie1);
                    }
                    obj.MessageShow("Invaild User ID!!", "Login Credentials,", "danger", this);
                }

            }
            catch (Exception)
            {
                obj.MessageShow("Software Error Found", "Login Credentials,", "danger", this);

            }

        }

        /// <summary>
        /// Stores the typed values, encoded with Security.Encryption.Encode, for 30 days, and
        /// Page_Load decodes them to log in again. Nothing is written when the box is unchecked,
        /// and an older cookie is left as it is.
        /// </summary>
        private void SavePasswordCookie()
        {
            if (chkRembme.Checked)
            {
                HttpCookie loginCookie = new HttpCookie("selrino");
                loginCookie.Values["Username"] = Security.Encryption.Encode(txtuserid.Text);
                loginCookie.Values["Password"] = Security.Encryption.Encode(txtpass.Text);
                loginCookie.Expires = DateTime.Now.AddDays(30);
                Response.SetCookie(loginCookie);
            }
        }

      
        #endregion

        #region MembershipAlertMessage
        /// <summary>
        /// Builds a reminder when the span from vs to ve is 1 to 3 days inclusive, e.g. values 2.5
        /// days apart give "...expired in 2.5 days...", while 0.5 or 4 days give an empty string.
        /// Both strings are parsed by Convert.ToDateTime in the current culture, which throws on
        /// text it cannot read.
        /// </summary>
        private string magdate(string vs, string ve)
        {
            DateTime vrdate = Convert.ToDateTime(ve);
            DateTime velddate = Convert.ToDateTime(vs);

            TimeSpan difference = vrdate.Subtract(velddate);
            var days = difference.TotalDays;
            string display = "";

            if (days >= 1 && days <= 3)
            {

                display = "Your Account will be expired in " + days.ToString() + " days. Please Contact Administrator.!!";
            }
            return display.Trim();
        }

        #endregion

        #region WebMethod's
        /// <summary>
        /// Page method that logs in by user ID alone. It fetches the stored LoginName and Password
        /// and reuses them unchanged in the same view query, so the password is not encoded again.
        /// A null lookup becomes DBNull, which matches no row under the default ANSI_NULLS setting,
        /// and the default MessageDetail comes back.
        /// </summary>
        [WebMethod]
        public static AppCode.BO.MessageDetail UserLogin(int User)
        {
            AppCode.BO.MessageDetail messageDetail = new AppCode.BO.MessageDetail();
            try
            {
                string name = VeltaVex.AlertMessage.Get_details("select LoginName from User_UserDetail where UserID='" + User.ToString() + "'");
                string pass = VeltaVex.AlertMessage.Get_details("select Password from User_UserDetail where UserID='" + User.ToString() + "'");
                string strQuery = "select * from View_LoginDetail with (nolock) where LoginName=@Username and Password=@Password";
                DataTable dt = new DataTable();
                using (SqlConnection con = new SqlConnection(Common.AppConfiguration.ConnectionString()))
                {
                    SqlCommand cmd = new SqlCommand(strQuery, con);
                    cmd.Parameters.Add(new SqlParameter("@Username", (object)name ?? DBNull.Value));
                    cmd.Parameters.Add(new SqlParameter("@Password", (object)pass ?? DBNull.Value));
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    da.Fill(dt);
                }
                if (dt.Rows.Count > 0)
                {

                    // Unlike the button handler, this path leaves CentreID and SoftwareCut unset
                    // and writes no online-user row or cookie.
                    UserLogin objUserLogin = new UserLogin();
                    string result = "";
                    VeltaVex.AlertMessage.Insert("Update User_UserDetail set LastLogin=GETDATE() where UserID='" + Convert.ToInt32(dt.Rows[0]["UserID"]).ToString() + "'", out result);
                    if (result == "1")
                    {

                        objUserLogin.UserID = Convert.ToInt32(dt.Rows[0]["UserID"]);
                        objUserLogin.RoleID = Convert.ToInt32(dt.Rows[0]["RoleID"]);
                        objUserLogin.UserName = dt.Rows[0]["UserName"].ToString();
                        objUserLogin.LoginName = dt.Rows[0]["LoginName"].ToString();
                        objUserLogin.Password = dt.Rows[0]["Password"].ToString();
                        objUserLogin.Mobile = dt.Rows[0]["Mobile"].ToString();
                        objUserLogin.EmailID = dt.Rows[0]["EmailID"].ToString();
                        objUserLogin.UserType = Convert.ToInt32(dt.Rows[0]["UserType"]);
                        objUserLogin.DoctorID = Convert.ToInt32(dt.Rows[0]["DoctorID"]);
                        objUserLogin.CompanyID = Convert.ToInt32(dt.Rows[0]["CompanyID"]);
                        objUserLogin.DesignationID = Convert.ToInt32(dt.Rows[0]["DesignationID"]);
                        objUserLogin.StoreID = dt.Rows[0]["StoreID"].ToString();
                        objUserLogin.BillingCounterID = Convert.ToInt32(dt.Rows[0]["BillingCounterID"]);
                        objUserLogin.PharmacyCounterID = Convert.ToInt32(dt.Rows[0]["PharmacyCounterID"]);
                        objUserLogin.DepartmentID = Convert.ToInt32(dt.Rows[0]["DepartmentID"]);
                        objUserLogin.Signature = dt.Rows[0]["Signature"].ToString();
                        objUserLogin.LastLogin = dt.Rows[0]["LastLogin"].ToString();
                        objUserLogin.Photo = dt.Rows[0]["Photo"].ToString();
                        objUserLogin.RoleName = dt.Rows[0]["RoleName"].ToString();
                        objUserLogin.Detail = dt.Rows[0]["Detail"].ToString();
                        objUserLogin.Prefix = dt.Rows[0]["Prefix"].ToString();
                        objUserLogin.SessionID = Convert.ToInt32(dt.Rows[0]["SessionID"]);
                        Common.GlobalProperties.UserLogin = objUserLogin;
                        // MessageName is set before GetSettingDetail runs. If that call throws,
                        // the catch resets MessageName to "" and MessageID to 0, so callers see a
                        // failure.
                        messageDetail.MessageName = "login success";
                        GetSettingDetail();
                    }
                }
                return messageDetail;
            }
            catch (Exception ex)
            {
                messageDetail.MessageID = 0;
                messageDetail.MessageName = "";
                Common.GlobalMethods.WriteError(ex.Message);
                return messageDetail;
            }
        }
        /// <summary>
        /// Returns one UserInfo per row of View_UserGridDetail, with the four Fingure columns as
        /// text. The list is created before the try, so after an error the rows added so far are
        /// still returned once the message is logged.
        /// </summary>
        [WebMethod]
        public static AppCode.BO.UserInfoList GetUserDetail()
        {
            AppCode.BO.UserInfoList objList = new AppCode.BO.UserInfoList();
            try
            {
                string strQuery = "select * from View_UserGridDetail with (nolock)";
                DataTable dt = VeltaVex.AlertMessage.FillDataTable(strQuery);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    AppCode.BO.UserInfo User = new AppCode.BO.UserInfo();
                    User.UserID = Convert.ToInt32(dt.Rows[i]["UserID"]);
                    User.UserName = dt.Rows[i]["UserName"].ToString();
                    User.Fingure1 = dt.Rows[i]["Fingure1"].ToString();
                    User.Fingure2 = dt.Rows[i]["Fingure2"].ToString();
                    User.Fingure3 = dt.Rows[i]["Fingure3"].ToString();
                    User.Fingure4 = dt.Rows[i]["Fingure4"].ToString();
                    objList.Add(User);
                }
                return objList;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);

                return objList;
            }
        }
        [WebMethod]
        public static void GetSettingDetail()
        {
            try
            {
                AppCode.BO.SettingInfoList setList = new AppCode.BO.SettingInfoList();
                string strQuery = "";
                // UserType 0 takes settings by role and any other type by user ID. UserLogin must
                // already be set, or this line throws NullReferenceException, which is logged and
                // rethrown.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                    strQuery = "select * from View_SettingPermissionDetail with (nolock) where RoleID='" + Common.GlobalProperties.UserLogin.RoleID.ToString() + "'";
                else
                    strQuery = "select * from View_SettingPermissionDetail with (nolock) where  UserID='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "'";

                DataTable dt = VeltaVex.AlertMessage.FillDataTable(strQuery);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    AppCode.BO.SettingInfo settingInfo = new AppCode.BO.SettingInfo();
                    settingInfo.SettingID = Convert.ToInt32(dt.Rows[i]["SettingID"]);
                    settingInfo.SettingCode = dt.Rows[i]["SettingCode"].ToString();
                    settingInfo.SettingDetail = dt.Rows[i]["SettingDetail"].ToString();
                    settingInfo.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    setList.Add(settingInfo);
                }
                // The list is assigned only after every row converts, so a failure leaves the
                // previous SettingDetail in place.
                Common.GlobalProperties.SettingDetail = setList;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }
        #endregion
    }
}
