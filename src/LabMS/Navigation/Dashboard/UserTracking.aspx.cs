/*
 * Shows which pages users have reached. Page_Load checks the session, looks up the caller's
 * permissions for the encoded navigation ID (by role when UserType is 0, otherwise by user) and
 * stores them in hidden fields, redirecting on any failure. Two page methods serve the browser.
 * BindComboBox fills a user drop-down whose first entry, ID 0, stands for no choice.
 * GetTrackingInfoDetail returns tracking rows, newest first, for the chosen user, or for everyone
 * when that 0 entry is sent.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using Common;
using Database.Common;
using Database.DatabaseHelper;
using AppCode.BO;
using Security.BusinessLogic.UserAccess;
using VeltaVex;
namespace LabMS.Navigation.Dashboard
{
    public partial class UserTracking : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            // A missing session redirects to the start page before the permission lookup.
            if (!GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                // The decoded navigation ID must fit a 16-bit integer; a missing or unparsable
                // value throws and ends in the access-denied redirect.
                int NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable NavigationPermission;
                if (GlobalProperties.UserLogin.UserType == 0)
                    NavigationPermission = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID + " and RoleID=" + GlobalProperties.UserLogin.RoleID.ToString());
                else
                    NavigationPermission = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID + " and UserID=" + GlobalProperties.UserLogin.UserID.ToString());

                SetPermissionDetail(NavigationPermission);
            }
            catch (Exception ex)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Set Permission Detail 
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                // Only the first permission row is read; no row means an exception that is logged,
                // rethrown and turned into a redirect by Page_Load.
                hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();
                hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();
                hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
                hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Bind Combo Box
        /// </summary>
        /// <param name="BindFor"></param>
        /// <returns></returns>
        [System.Web.Services.WebMethod]
        public static object BindComboBox(string BindFor, string Code)
        {

            // Without a valid session the browser gets null instead of a list.
            if (!UserSession.CheckSession())
                return null;

            try
            {
                // Only the "ddluser" key is handled; any other BindFor value returns null.
                if (BindFor == "ddluser")
                {
                    UserInfoList ddlList = new UserInfoList();
                    // Only users marked Active='1' are listed, in whatever order the database
                    // returns them.
                    string Condition = "select * from User_UserDetail with (nolock) where Active='1'";
                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(Condition);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        UserInfo objCombo = new UserInfo();
                        objCombo.UserName = dt.Rows[i]["UserName"].ToString();
                        // A null or non-numeric UserID throws; the catch logs it and the whole
                        // call returns null.
                        objCombo.UserID = Convert.ToInt32(dt.Rows[i]["UserID"]);
                        ddlList.Add(objCombo);
                    }
                    // A placeholder with ID 0 is put at index 0, so three active users come back
                    // as four items, and 0 means no user chosen.
                    UserInfo objCombo1 = new UserInfo();
                    objCombo1.UserName = "Choose";
                    objCombo1.UserID = 0;
                    ddlList.Insert(0, objCombo1);
                    return ddlList;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return null;
            }

        }

        /// <summary>
        /// Get Tracker Details  
        /// </summary>
        /// <returns></returns>
        [System.Web.Services.WebMethod]
        public static SampleInfoDetailList GetTrackingInfoDetail(int UserID)
        {
            if (!UserSession.CheckSession())
                return null;
            SampleInfoDetailList objSList = new SampleInfoDetailList();
            try
            {
                string query = "";
                // The placeholder's 0, or any non-positive ID, drops the user filter and returns
                // every user's non-deleted tracks; a positive ID such as 7 limits them to user 7.
                if (UserID > 0)
                    query = "select * from software_UserTracking with (nolock) where UserID=" + UserID + " and Deleted=0 order by trackid desc";
                else
                    query = "select * from software_UserTracking with (nolock) where  Deleted=0 order by trackid desc";
                DataTable dtDetail = VeltaVex.AlertMessage.FillDataTable(query);

                for (int i = 0; i < dtDetail.Rows.Count; i++)
                {
                    // The sample DTO is reused here: SampleName carries the Navigation column and
                    // Container carries ReachDate as text.
                    SampleInfoDetail objSample = new SampleInfoDetail();
                    objSample.SampleName = dtDetail.Rows[i]["Navigation"].ToString();
                    objSample.Container = dtDetail.Rows[i]["ReachDate"].ToString();
                    objSList.Add(objSample);
                }
                return objSList;
            }
            catch (Exception ex)
            {

                // The list was created before the query, so a failure part-way returns the rows
                // already added instead of null.
                GlobalMethods.WriteError(ex.Message);
                return objSList;
            }
        }




    }
}
