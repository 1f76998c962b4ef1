/*
 * Serves a page and its AJAX web methods for choosing which centres a given user may access.
 * Page_Load decodes the navigation id from the query string and loads the current user's
 * permission row for it, by role when UserType is 0 and by user otherwise. It copies the save,
 * update, delete and print flags into hidden fields; any failure redirects to the access-denied
 * anchor. FillCentreDetail builds the target user's centre list and caches it in session under
 * "PermissionCentreList", which UpdateDetail then edits and SaveCentrePermissionList writes to the
 * database, so FillCentreDetail must run first in the same session.
 */
using Common;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using AppCode.BO;
using Database.DatabaseHelper;
using Database.Common;
using System.Web.Services;
using Newtonsoft.Json;
using VeltaVex;

namespace LabMS.Navigation.SoftwareInfo
{
    public class AssignCentrePermission : System.Web.UI.Page
    {
        /// <summary>
        /// These four hidden fields carry the permission flags from SetPermissionDetail to client
        /// script; they are filled only when Page_Load gets past the lookup.
        /// </summary>
        protected HiddenField hdfadd;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;

        protected void Page_Load(object sender, EventArgs e)
        {
            // This redirect sits outside the try, and Response.Redirect(string) ends the response,
            // so the lookup below does not run without a session view.
            if (!GlobalProperties.SessionView())
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));

            try
            {
                // A missing "Navigation" parameter throws on ToString, and a decoded number
                // outside the Int16 range (-32768 to 32767) throws OverflowException; both land in
                // the catch and redirect.
                Int32 NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable dt;
                if (GlobalProperties.UserLogin.UserType == 0)
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID + " and RoleID=" + GlobalProperties.UserLogin.RoleID + "");
                else
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID + " and UserID=" + GlobalProperties.UserLogin.UserID + "");
                // When no permission row matches, Rows[0] throws inside SetPermissionDetail, which
                // rethrows, so an unlisted user is redirected as access denied.
                SetPermissionDetail(dt);
            }
            catch (Exception)
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Reads only the first row of the table; it logs and rethrows rather than leaving the
        /// flags half set, so the caller decides how to react.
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
                GlobalMethods.WriteError(ex.Message);
                throw;
            }

        }

        [WebMethod]
        public static Object FillUserDetail()
        {
            // A failed session check returns null rather than an empty list, so the client must
            // treat null and an empty result differently.
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            else
            {
                UserInfoList _detail = new UserInfoList();
                try
                {
                    String query = "select * from View_UserGridDetail with (nolock) where Active=1";
                    DataTable dt = AlertMessage.FillDataTable(query);
                    // Each active row becomes one UserInfo; a DBNull in any Int32 or Boolean
                    // column makes Convert throw, and the catch then returns only the rows
                    // converted so far.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        UserInfo list = new UserInfo();
                        list.UserID = Convert.ToInt32(dt.Rows[i]["UserID"]);
                        list.RoleID = Convert.ToInt32(dt.Rows[i]["RoleID"]);
                        list.RoleName = dt.Rows[i]["RoleName"].ToString();
                        list.UserName = dt.Rows[i]["UserName"].ToString();
                        list.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                        list.CentreName = dt.Rows[i]["CentreName"].ToString();
                        list.Designation = dt.Rows[i]["Designation"].ToString();
                        list.Counter = dt.Rows[i]["BillingCounter"].ToString();
                        list.StoreName = dt.Rows[i]["StoreName"].ToString();
                        list.LoginName = dt.Rows[i]["LoginName"].ToString();
                        list.Mobile = dt.Rows[i]["Mobile"].ToString();
                        list.EmailID = dt.Rows[i]["EmailID"].ToString();
                        list.UserType = Convert.ToInt32(dt.Rows[i]["UserType"]);
                        list.DoctorID = Convert.ToInt32(dt.Rows[i]["DoctorID"]);
                        list.CompanyID = Convert.ToInt32(dt.Rows[i]["CompanyID"]);
                        list.DesignationID = Convert.ToInt32(dt.Rows[i]["DesignationID"]);
                        list.StoreID = dt.Rows[i]["StoreID"].ToString();
                        list.BillingCounterID = Convert.ToInt32(dt.Rows[i]["BillingCounterID"]);
                        list.PharmacyCounterID = Convert.ToInt32(dt.Rows[i]["PharmacyCounterID"]);
                        list.DepartmentID = Convert.ToInt32(dt.Rows[i]["DepartmentID"]);
                        list.Signature = dt.Rows[i]["Signature"].ToString();
                        list.AllowSignature = Convert.ToBoolean(dt.Rows[i]["AllowSignature"]);
                        list.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                        list.LastLogin = dt.Rows[i]["LastLogin"].ToString();
                        list.Photo = dt.Rows[i]["Photo"].ToString();
                        _detail.Add(list);
                    }
                    return _detail;
                }
                catch (Exception ex)
                {
                    GlobalMethods.WriteError(ex.Message);
                    return _detail;
                }
            }
        }

        [WebMethod]
        public static Object FillCentreDetail(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            else
            {
                CentreInfoDetailList _detail = new CentreInfoDetailList();
                try
                {
                    // Status is 1 only when the user has a permission row for the centre whose
                    // Status is not 0; with no row the comparison is against NULL and yields 0.
                    // CPID is that row's id, or 0 when there is none. For example, centre 5 with
                    // row CPID 12 and Status 1 gives ID 12 and Active true, while centre 6 with no
                    // row gives ID 0 and Active false.
                    String query = "select CentreID,Code,CentreName,Mobile,EmailID ,case when ((select Status from Company_CentrePermissionDetail with (nolock) where UserID='" + ID + "' and CentreID=Company_CentreDetail.CentreID)<>0) then 1 else 0 end as Status ,"
                   + "case when ((select CPID from Company_CentrePermissionDetail with (nolock) where UserID='" + ID + "' and CentreID=Company_CentreDetail.CentreID)>0)then (select CPID from Company_CentrePermissionDetail with (nolock) where UserID='" + ID + "' and CentreID=Company_CentreDetail.CentreID) else 0 end as CPID"
                   + " from  Company_CentreDetail with (nolock) where Active=1 and Deleted=0 ";

                    DataTable dt = AlertMessage.FillDataTable(query);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        CentreInfoDetail list = new CentreInfoDetail();
                        // ID holds CPID, so 0 marks a centre that has no saved permission yet;
                        // SaveCentrePermissionList inserts such entries and updates the others.
                        list.ID = Convert.ToInt32(dt.Rows[i]["CPID"]);
                        list.CentreID = Convert.ToInt32(dt.Rows[i]["CentreID"]);
                        list.CentreName = dt.Rows[i]["CentreName"].ToString();
                        list.Code = dt.Rows[i]["Code"].ToString();
                        list.Mobile = dt.Rows[i]["Mobile"].ToString();
                        list.EmailID = dt.Rows[i]["EmailID"].ToString();
                        list.Active = Convert.ToBoolean(dt.Rows[i]["Status"]);
                        _detail.Add(list);
                    }
                    // The session list is replaced only after every row converts; if an exception
                    // occurs, the previous cached list stays in session while the partial list is
                    // returned.
                    HttpContext.Current.Session["PermissionCentreList"] = _detail;
                    return _detail;
                }
                catch (Exception ex)
                {
                    GlobalMethods.WriteError(ex.Message);
                    return _detail;
                }
            }
        }

        [WebMethod]
        public static Object UpdateDetail(Int32 ID, Boolean Status)
        {
            try
            {
                CentreInfoDetailList _details = (CentreInfoDetailList)HttpContext.Current.Session["PermissionCentreList"];
                // Entries are matched by CentreID, not by the CPID in ID. A missing session list
                // or an unknown centre (FindIndex gives -1) throws, and the catch returns null.
                int Index = _details.FindIndex(ll => ll.CentreID == ID);
                _details[Index].Active = Status;
                HttpContext.Current.Session["PermissionCentreList"] = _details;
                return _details;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        [WebMethod]
        public static String SaveCentrePermissionList(Int32 ID)
        {
            try
            {
                String Result = "";
                bool failed = false;

                CentreInfoDetailList _detail = (CentreInfoDetailList)HttpContext.Current.Session["PermissionCentreList"];
                bool canSave = Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/SoftwareInfo/AssignCentrePermission.aspx", "P_Save");
                bool canUpdate = Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/SoftwareInfo/AssignCentrePermission.aspx", "P_Update");
                // Entries with an existing row (ID > 0) need P_Update and new entries need P_Save.
                // If any entry lacks its right, null is returned before anything is written.
                if ((!canUpdate && _detail.Any(x => x.ID > 0)) || (!canSave && _detail.Any(x => x.ID <= 0)))
                    return null;
                for (int i = 0; i < _detail.Count; i++)
                {
                    MessageDetail _msg = new MessageDetail();
                    // The session is checked before each entry, so if it lapses partway, earlier
                    // entries stay saved and null is returned.
                    if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                        return null;
                    else
                    {
                        try
                        {
                            ParameterList list = new ParameterList();
                            string query = "Pro_Master_CentrePermissionDetail";
                            list.Add(new SQLParameter("@CPID", _detail[i].ID));
                            // @CPID is InputOutput so the procedure can hand back a row id, which
                            // is read into MessageID after the call.
                            list[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;
                            list.Add(new SQLParameter("@CentreID", _detail[i].CentreID));
                            list.Add(new SQLParameter("@UserID", ID));
                            list.Add(new SQLParameter("@Active", _detail[i].Active));
                            list.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                            // The action follows the same ID > 0 test used by the rights check
                            // above, so each entry is authorised for the action it gets.
                            if (_detail[i].ID > 0)
                                list.Add(new SQLParameter("@Action", "U"));
                            else
                                list.Add(new SQLParameter("@Action", "I"));

                            ExecuteQuery.ExecuteNonQuery(query, list, 0);
                            _msg.MessageID = Convert.ToInt32(list[0].ParameterValue);
                        }
                        catch (Exception ex)
                        {
                            _msg.MessageName = "";
                            failed = true;
                            GlobalMethods.WriteError("Centre Permission Detail " + ex.Message);
                        }
                    }
                }
                // On success the caller gets an empty string; any failed entry turns into this
                // exception instead, with the successful entries already committed.
                if (failed)
                    throw new InvalidOperationException("Centre Permission Detail could not be saved.");
                return Result;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
