/*
 * Serves static page methods that client script calls for dropdown data, navigation search, the
 * user profile, notifications, theme, server date and usage tracking. Most of them first ask
 * UserSession.CheckSession and return null when it fails. They then scope their queries by the
 * logged-in user held in GlobalProperties.UserLogin: by role when UserType is 0 and by user when
 * it is 1. Rows come back through VeltaVex.AlertMessage helpers or a local SqlConnection with
 * SqlParameters, and are copied column by column into AppCode.BO objects. Caught exceptions are
 * mostly logged through GlobalMethods.WriteError and turned into null, empty or partial results
 * rather than rethrown.
 */
using Common;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace SelriNo
{
    public class MainHelper : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Returns the active, non-deleted cities of one state for the city dropdown, but only when
        /// BindFor is "ddlcity"; any other value yields null.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object BindCity(string BindFor, int StateID)
        {
            // A lapsed session returns null, the same value as an unknown BindFor or a caught
            // exception, so the client cannot tell these cases apart.
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            try
            {
                if (BindFor == "ddlcity")
                {
                    AppCode.BO.CityDetailList cols = new AppCode.BO.CityDetailList();
                    // StateID is an int, so the text added to the query is always an integer.
                    string _SQL = "select * from Master_CityDetail with (nolock) where Active=1 and Deleted=0 and stateID=" + StateID.ToString();
                    System.Data.DataTable dt = VeltaVex.AlertMessage.FillDataTable(_SQL);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        AppCode.BO.CityDetail obj = new AppCode.BO.CityDetail();
                        obj.CityID = Convert.ToInt32(dt.Rows[i]["CityID"]);
                        obj.CityName = dt.Rows[i]["City"].ToString();
                        cols.Add(obj);
                    }
                    // A placeholder with CityID 0 is inserted at index 0 after the loop, so the
                    // dropdown opens on "Choose"; for a state with two cities the list holds three
                    // entries.
                    AppCode.BO.CityDetail obj1 = new AppCode.BO.CityDetail();
                    obj1.CityID = 0;
                    obj1.CityName = "Choose";
                    cols.Insert(0, obj1);
                    return cols;
                }
                return null;
            }
            catch (Exception exc)
            {
                Common.GlobalMethods.WriteError(exc.Message);
                return null;
            }
        }
        /// <summary>
        /// Works like BindCity one level down: BindFor must be "ddlarea", areas are filtered by
        /// CityID, and a "Choose" entry with AreaID 0 is put first.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object BindArea(string BindFor, int CityID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            try
            {
                if (BindFor == "ddlarea")
                {
                    AppCode.BO.AreaDetailList cols = new AppCode.BO.AreaDetailList();
                    string _SQL = "select * from Master_AreaDetail with (nolock) where Active=1 and Deleted=0 and CityID=" + CityID.ToString();
                    System.Data.DataTable dt = VeltaVex.AlertMessage.FillDataTable(_SQL);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        AppCode.BO.AreaDetail obj = new AppCode.BO.AreaDetail();
                        obj.AreaID = Convert.ToInt32(dt.Rows[i]["AreaID"]);
                        obj.AreaName = dt.Rows[i]["Area"].ToString();
                        cols.Add(obj);
                    }
                    AppCode.BO.AreaDetail obj1 = new AppCode.BO.AreaDetail();
                    obj1.AreaID = 0;
                    obj1.AreaName = "Choose";
                    cols.Insert(0, obj1);
                    return cols;
                }
                return null;
            }
            catch (Exception exc)
            {
                Common.GlobalMethods.WriteError(exc.Message);
                return null;
            }
        }

        /// <summary>
        /// Searches navigation entries whose name contains the given text, limited to what the
        /// current role or user may see, and returns each one as a "name-url" string.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string[] GetNavigationLink(string Navigation)
        {
            string Position = "";
            List<string> Items = new List<string>();
            System.Data.DataTable dt = new System.Data.DataTable();
            string _SQL = null;
            // UserType 0 filters the view by RoleId and UserType 1 by userId; any other type
            // leaves _SQL null, so no query runs and the result is an empty array.
            if (GlobalProperties.UserLogin.UserType == 0)
            {
                _SQL = "select * from View_Navigation with (nolock) where Navigation like '%' + @Navigation + '%' and  RoleId=" + GlobalProperties.UserLogin.RoleID.ToString();
            }
            else if (GlobalProperties.UserLogin.UserType == 1)
            {
                _SQL = "select * from View_Navigation with (nolock) where Navigation like '%' + @Navigation + '%' and   userId=" + GlobalProperties.UserLogin.UserID.ToString();
            }
            if (_SQL != null)
            {
                using (SqlConnection sqlCon = new SqlConnection(Common.AppConfiguration.ConnectionString()))
                {
                    SqlCommand cmd = new SqlCommand(_SQL, sqlCon);
                    // A null Navigation is sent as an empty string, which makes the pattern '%%'
                    // and so matches every entry with a name that the role or user can reach.
                    cmd.Parameters.Add(new SqlParameter("@Navigation", (object)(Navigation ?? "")));
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    da.Fill(dt);
                }
            }
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Session["Navigation"] must hold a value whenever any row matches, because it
                    // is read for each row and prefixed to the row's path.
                    string currentpath= HttpContext.Current.Session["Navigation"].ToString();   
                    // For a row with Navigation "Area", Path "Info.aspx" and a session prefix
                    // "../", the item is "Area-../Info.aspx?Navigation=" followed by the encoded
                    // NavigationID, which pages such as AreaInfoDetail decode on load.
                    Items.Add(string.Format("{0}-{1}", dt.Rows[i]["Navigation"].ToString(), currentpath+ dt.Rows[i]["Path"].ToString() + "?Navigation=" + Security.Encryption.Encode(dt.Rows[i]["NavigationID"].ToString())));
                }
            }

            return Items.ToArray();
        }

        /// <summary>
        /// Hands back the current login object as it is, with no session check; the catch yields
        /// null.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object userprofile()
        {
            try
            {
                return GlobalProperties.UserLogin;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Stores the given file name as the current user's Photo.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object SaveProfile(string FileName)
        {
            AppCode.BO.MessageDetail msg = new AppCode.BO.MessageDetail();
            try
            {
                string UserID = Common.GlobalProperties.UserLogin.UserID.ToString();
                using (SqlConnection sqlCon = new SqlConnection(Common.AppConfiguration.ConnectionString()))
                {
                    SqlCommand cmd = new SqlCommand("update User_UserDetail set Photo=@Photo where UserID=" + UserID, sqlCon);
                    cmd.Parameters.Add(new SqlParameter("@Photo", (object)(FileName ?? "")));
                    sqlCon.Open();
                    cmd.ExecuteNonQuery();
                }
                msg.MessageID = 1;
                msg.MessageName = "Update Picture";
                // On success the caller gets the current UserLogin object, not msg; only the
                // failure path returns the MessageDetail, with MessageID 0.
                return GlobalProperties.UserLogin;
            }
            catch (Exception)
            {
                msg.MessageID = 0;
                msg.MessageName = "Software Error";
                return msg;
            }
        }

        /// <summary>
        /// Returns the detail rows of one head code for a set of dropdowns. BindFor only gates the
        /// call, Code picks the rows, and no "Choose" entry is added.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object BindComboBox(string BindFor, string Code)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            try
            {
                // Any BindFor outside these nine names returns null without touching the database.
                if (BindFor == "ddlextraby" || BindFor == "ddltitle" || BindFor == "ddldiscountby" || BindFor == "ddlcardmachine" || BindFor == "ddlpaymode" || BindFor == "ddlewallettype" || BindFor == "ddlchequebank" || BindFor == "ddlcardbank" || BindFor == "ddlpatientcategory")
                {
                    AppCode.BO.HeadDetailList cols = new AppCode.BO.HeadDetailList();
                    string _SQL = "select * from View_HeadDetail with (nolock) where HeadCode=@HeadCode";
                    System.Data.DataTable dt = new System.Data.DataTable();
                    using (SqlConnection sqlCon = new SqlConnection(Common.AppConfiguration.ConnectionString()))
                    {
                        SqlCommand cmd = new SqlCommand(_SQL, sqlCon);
                        cmd.Parameters.Add(new SqlParameter("@HeadCode", (object)(Code ?? "")));
                        SqlDataAdapter da = new SqlDataAdapter(cmd);
                        da.Fill(dt);
                    }
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        AppCode.BO.HeadDetail obj = new AppCode.BO.HeadDetail();
                        obj.HeadDetailID = Convert.ToInt32(dt.Rows[i]["HeadDetailID"]);
                        obj.HeadDetailName = dt.Rows[i]["HeadDetailName"].ToString();
                        cols.Add(obj);
                    }
                    return cols;
                }
                return null;
            }
            catch (Exception exc)
            {
                Common.GlobalMethods.WriteError(exc.Message);
                return null;
            }
        }
        /// <summary>
        /// Lists the active notifications for the current role, newest NotificationID first.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.NotificationChatDetailList GetNotificationDetail()
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            AppCode.BO.NotificationChatDetailList cols = new AppCode.BO.NotificationChatDetailList();
            try
            {
                string _SQL = "select * from View_GridNotificationDetail with (nolock) where Active=1 and RoleID=" + GlobalProperties.UserLogin.RoleID.ToString() + " order by NotificationID desc";
                System.Data.DataTable dt = VeltaVex.AlertMessage.FillDataTable(_SQL);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    AppCode.BO.NotificationChatDetail obj = new AppCode.BO.NotificationChatDetail();
                    obj.NotificationID = Convert.ToInt32(dt.Rows[i]["NotificationID"]);
                    obj.RoleID = Convert.ToInt32(dt.Rows[i]["RoleID"]);
                    obj.RoleName = dt.Rows[i]["RoleName"].ToString();
                    obj.Notification = dt.Rows[i]["Notification"].ToString();
                    obj.NotificationDate = dt.Rows[i]["NotificationDate"].ToString();
                    obj.NotificationTime = dt.Rows[i]["NotificationTime"].ToString();
                    obj.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    obj.NotificationIcon = dt.Rows[i]["NotificationIcon"].ToString();
                    cols.Add(obj);
                }
                return cols;
            }
            catch (Exception exc)
            {
                Common.GlobalMethods.WriteError(exc.Message);
                // cols is declared outside the try, so a failure part way through the rows returns
                // the notifications mapped so far rather than null.
                return cols;
            }
        }
        /// <summary>
        /// Builds a '*'-separated string from today's occasion and from whether today matches the
        /// day and month of the current user's DOB.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string GetOccation()
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            try
            {
                string st = "";
                string _SQL = "select top 1 * from Occation_OccationDetail with (nolock) where active=1 and Deleted=0 and FDate='";
                // Formatting the current time as dd/MM/yyyy and parsing it back drops the time of
                // day; the final yyyyMMdd text is today's date in the form the query compares with
                // FDate.
                _SQL = _SQL + DateTime.ParseExact(DateTime.Now.ToString("dd/MM/yyyy"), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "'";
                System.Data.DataTable dt = VeltaVex.AlertMessage.FillDataTable(_SQL);
                if (dt.Rows.Count > 0)
                {
                    st = dt.Rows[0]["Occasion"].ToString();
                    st = st + "*" + dt.Rows[0]["Detail"].ToString();
                }
                // Takes the day and month of DOB as text (style 103), appends the current year
                // from getdate, converts that to a date and compares it with today, so the count
                // is nonzero when DOB falls on today's day and month.
                string _SQL1 = "select count(*) from User_UserDetail with (nolock) where  convert(date,((convert(varchar(6),DOB,103)+right(convert(varchar(11),getdate(),103),4))))='" + DateTime.ParseExact(DateTime.Now.ToString("dd/MM/yyyy"), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "' ";
                string DOB = VeltaVex.AlertMessage.Get_details(_SQL1);
                // Get_details returns text, so the count is compared with "0". With an occasion
                // found the result is "Occasion*Detail*" or "Occasion*Detail*HB"; with none it is
                // "*" or "*HB", so the client can split on '*' in either case.
                if (DOB == "0")
                    st += "*";
                else
                    st += "*HB";

                return st;
            }
            catch (Exception exc)
            {
                Common.GlobalMethods.WriteError(exc.Message);
                return "";
            }
        }
        /// <summary>
        /// Builds the CSS class list for the page wrapper from the ThemeID of the current role;
        /// ThemeID 3 gives "wrapper theme-3-active box-layout pimary-color-red".
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string GetThemeNow()
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            try
            {
                string st = "";
                st = VeltaVex.AlertMessage.Get_details("select ThemeID from User_RoleDetail with (nolock) where RoleID='" + GlobalProperties.UserLogin.RoleID.ToString() + "'");
                st = "wrapper theme-" + st + "-active box-layout pimary-color-red";
                return st;
            }
            catch (Exception exc)
            {
                Common.GlobalMethods.WriteError(exc.Message);
                return "";
            }
        }
        /// <summary>
        /// Returns the server clock's date as dd/MM/yyyy, not the client's.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string GetServerDate()
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            try
            {
                string st = "";
                st = System.DateTime.Now.ToString("dd/MM/yyyy");
                return st;
            }
            catch (Exception exc)
            {
                Common.GlobalMethods.WriteError(exc.Message);
                return "";
            }
        }

        /// <summary>
        /// Records a visit to the given navigation through Pro_Master_UserTracking when a TRACK
        /// setting is active.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string GetUserTrack(string navigation)
        {
            AppCode.BO.MessageDetail msg = new AppCode.BO.MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            try
            {
                Boolean check = false;
                // The filter already keeps only active TRACK settings, so check ends true when at
                // least one exists and stays false when none does.
                var list1 = from a1 in GlobalProperties.SettingDetail where a1.SettingCode == "TRACK" && a1.Active select a1;
                foreach (var reportdetail1 in list1)
                    check = reportdetail1.Active;

                if (check)
                {
                    string _SP = "Pro_Master_UserTracking";
                    Database.Common.ParameterList _ParameterList = new Database.Common.ParameterList();
                    _ParameterList.Add(new Database.Common.SQLParameter("@TrackingID", 0));
                    // @TrackingID is passed as InputOutput with 0, and its returned value is not
                    // read.
                    _ParameterList[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;
                    _ParameterList.Add(new Database.Common.SQLParameter("@Navigation", navigation));
                    _ParameterList.Add(new Database.Common.SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                    _ParameterList.Add(new Database.Common.SQLParameter("@Action", "I"));
                    Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(_SP, _ParameterList, 0);
                }
                // "Save" comes back whether or not tracking is on; only an exception turns the
                // reply into an empty string.
                return "Save";
            }
            catch (Exception exc)
            {
                msg.MessageName = "";
                Common.GlobalMethods.WriteError(exc.Message);
                return "";
            }
        }

        /// <summary>
        /// Answers "OK" for any usermachine value.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string SingleUserLogin(string usermachine)
        {
            try
            {
                return "OK";
            }
            catch (Exception)
            {
                return "Software Error";
            }
        }
    }
}
