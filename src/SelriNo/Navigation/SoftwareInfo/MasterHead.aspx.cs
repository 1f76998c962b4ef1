/*
 * Serves the master head page. Page load maps the user's navigation permissions into hidden
 * fields, and static web methods list undeleted heads, fetch one head, save through a stored
 * procedure, test whether a head code is taken, and soft-delete a head. Deletion only takes effect
 * for a head that no undeleted row in the head list detail table still references. The delete
 * method returns the ID reported by the insert helper rather than a message object.
 */
using AppCode.BO;
using Common;
using Database.Common;
using Database.DatabaseHelper;
using VeltaVex;
using Security.BusinessLogic.UserAccess;
using Security;
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;

namespace SelriNo.Navigation.SoftwareInfo
{
    public class MasterHead : Page
    {
        protected HiddenField hdfheadid;
        /// <summary>
        /// These four fields receive the P_ permission columns as text from SetPermissionDetail,
        /// for the page script.
        /// </summary>
        protected HiddenField hdfadd;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;

        #region PageLoad

        protected void Page_Load(object sender, EventArgs e)
        {
            // With no session the user is redirected home; the one-argument Redirect stops the
            // rest of the load.
            if (!(GlobalProperties.SessionView()))
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));
            }
            try
            {
                // A missing or undecodable Navigation value, or one outside the Int16 range,
                // throws and ends in the access-denied redirect.
                int nav = Convert.ToInt16(Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable dt;
                // Role permissions apply when UserType is 0; otherwise permissions are looked up
                // by the user's own ID.
                if (GlobalProperties.UserLogin.UserType == 0)
                {
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + nav + " and RoleID=" + GlobalProperties.UserLogin.RoleID + "");
                }
                else
                {
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + nav + " and UserID=" + GlobalProperties.UserLogin.UserID + "");
                }
                SetPermissionDetail(dt);
            }
            catch (Exception ex)
            {                
                 Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));//Access Denied 
            }
        }

        /// <summary>
        /// Uses only the first permission row. A failure is logged and rethrown, so Page_Load's
        /// catch handles the redirect.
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
        #endregion

        #region Web Method

        /// <summary>
        /// Returns null with no session, and "" with no delete right or on error. Otherwise it
        /// returns the id string that AlertMessage.Insert hands back.
        /// </summary>
        [WebMethod]
        public static string DeleteHeadByID(int ID)
        {
            if (!(UserSession.CheckSession())) { return null; }
            if (!UserSession.HasRight("Navigation/SoftwareInfo/MasterHead.aspx", "P_Delete")) { return ""; }
            try
            {
                string id = "";

                // The NOT IN subquery means no row is updated while an undeleted list row still
                // refers to this head, so the delete quietly does nothing in that case rather than
                // raising an error.
                AlertMessage.Insert((@"update Master_HeadDetail set Deleted=1, MAT=getdate(),MBY='" + GlobalProperties.UserLogin.UserID + "' where HeadID='"+ID+ "' and HeadID not in (select HeadID from Master_HeadListdetail where Deleted=0)"), out id);
                return id;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Lists only heads with Deleted=0. A conversion error is logged, and the heads gathered so
        /// far are returned.
        /// </summary>
        [WebMethod]
        public static HeadDetailList GetHeadDetail()
        {
            if (!(UserSession.CheckSession())) { return null; }
            HeadDetailList obj = new HeadDetailList();
            try
            {

                string strQry = @"select * from Master_HeadDetail with (nolock) where Deleted=0";

                DataTable dt = AlertMessage.FillDataTable(strQry);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    HeadDetail objBE = new HeadDetail();
                    objBE.HeadCode = dt.Rows[i]["HeadCode"].ToString();
                    objBE.HeadName = dt.Rows[i]["HeadName"].ToString();
                    objBE.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    objBE.HeadID = Convert.ToInt32(dt.Rows[i]["HeadID"]);

                    obj.Add(objBE);
                }
                return obj;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return obj;
            }
        }


        /// <summary>
        /// There is no Deleted filter, so a soft-deleted head can still be fetched by its ID. The
        /// last matching row wins, and no match gives a default HeadDetail.
        /// </summary>
        [WebMethod]
        public static HeadDetail GetHeadByID(int ID)
        {
            if (!(UserSession.CheckSession())) { return null; }
            HeadDetail obj = new HeadDetail();
            try
            {

                string strQry = @"select * from Master_HeadDetail with (nolock) where HeadID=" + ID;

                DataTable dt = AlertMessage.FillDataTable(strQry);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    obj.HeadCode = dt.Rows[i]["HeadCode"].ToString();
                    obj.HeadName = dt.Rows[i]["HeadName"].ToString();
                    obj.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    obj.HeadID = Convert.ToInt32(dt.Rows[i]["HeadID"]);

                }
                return obj;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return obj;
            }
        }

        [WebMethod]
        public static MessageDetail Save(HeadDetail obj)
        {
            MessageDetail o = new MessageDetail();
            if (!(UserSession.CheckSession())) { return null; }
            // HeadID 0 is an insert that needs P_Save; any other ID is an update that needs
            // P_Update. A refusal returns an empty MessageName.
            if (!UserSession.HasRight("Navigation/SoftwareInfo/MasterHead.aspx", obj.HeadID == 0 ? "P_Save" : "P_Update"))
            {
                o.MessageName = "";
                return o;
            }
            try
            {
                ParameterList parameters = new ParameterList();

                string strSP = "Pro_Master_HeadDetail";

                parameters.Add(new SQLParameter("@HeadID",obj.HeadID));
                parameters[0].ParameterDirection = ParameterDirection.InputOutput;
                parameters.Add(new SQLParameter("@HeadCode",obj.HeadCode));
                parameters.Add(new SQLParameter("@HeadName",obj.HeadName));
                parameters.Add(new SQLParameter("@Active",obj.Active));
                parameters.Add(new SQLParameter("@LoginID",GlobalProperties.UserLogin.UserID));


                if (obj.HeadID == 0)
                    parameters.Add(new SQLParameter("@Action", "I"));
                else
                    parameters.Add(new SQLParameter("@Action", "U"));
                ExecuteQuery.ExecuteNonQuery(strSP, parameters, ExecuteQuery.DataBaseType.ApplicationConnection);
                o.MessageID = Convert.ToInt32(parameters[0].ParameterValue);
                if (obj.HeadID == 0)
                    o.MessageName = "Save Done";
                else
                    o.MessageName = "Modify Done";

                return o;
            }
            catch (Exception ex)
            {
                // Errors are logged and reported with an empty MessageName, the same signal the
                // client gets for a refused right.
                o.MessageName = "";
                GlobalMethods.WriteError(ex.Message);
                return o;
            }
        }

        [WebMethod]
        public static string CodeExist(string Code)
        {
            if (!(UserSession.CheckSession())) { return null; }
            try
            {
                // Counts heads with this code, deleted ones included. Quotes are doubled and a
                // null code becomes empty, so a null Code searches for HeadCode=''. "OK" means the
                // code is taken, while "" means it is free or the lookup failed.
                string strQry = @"select count(*) from Master_HeadDetail with (nolock) where HeadCode='" + (Code ?? "").Replace("'", "''") + "'";
                string count = AlertMessage.Get_details(strQry);
                if (count == "0")
                    return "";
                else
                    return "OK";
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }
        #endregion

    }
}
