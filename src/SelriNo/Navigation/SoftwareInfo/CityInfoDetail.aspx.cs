/*
 * Serves the city master page. On load it looks up the signed-in user's permission row for the
 * navigation entry named in the query string, and copies the save, update, delete and print flags
 * into hidden fields for the page's script. Static web methods then answer client calls: they list
 * cities, fetch one city, list active states for a dropdown, save a city through a stored
 * procedure, and soft-delete a city that no area row references. Every web method checks the
 * session first. Save and DeleteCityByID also check the page's rights on the server, so the hidden
 * flags are not the only gate.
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
    public class CityInfoDetail : Page
    {
        protected HiddenField hdfcityid;
        /// <summary>
        /// These four fields receive the text of the P_Save, P_Update, P_Delete and P_Print columns
        /// from SetPermissionDetail, for the client script to read.
        /// </summary>
        protected HiddenField hdfadd;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;

        #region PageLoad

        protected void Page_Load(object sender, EventArgs e)
        {
            // Without a session the user is sent to the start page. Response.Redirect with one
            // argument ends the response, so the permission lookup below does not run.
            if (!(GlobalProperties.SessionView()))
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));
            }
            try
            {
                // The Navigation value arrives encoded and is decoded, then converted to a 16-bit
                // number. A missing parameter, a failed decode or a value outside the Int16 range
                // throws, and the catch below turns that into the access-denied redirect.
                int nav = Convert.ToInt16(Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable dt;
                // A UserType of 0 reads permissions by role. Any other type reads rows granted to
                // the user directly.
                if (GlobalProperties.UserLogin.UserType == 0)
                {
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + nav + " and RoleID=" + GlobalProperties.UserLogin.RoleID + "");
                }
                else
                {
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + nav + " and UserID=" + GlobalProperties.UserLogin.UserID + "");
                }
                // When no permission row matches, SetPermissionDetail fails on Rows[0] and
                // rethrows, so the user lands on the access-denied anchor.
                SetPermissionDetail(dt);
            }
            catch (Exception ex)
            {                
                 Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));//Access Denied 
            }
        }

        /// <summary>
        /// Reads only the first row; any extra matching rows are ignored. Errors are logged and
        /// rethrown so that Page_Load's catch decides the outcome.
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
        /// Returns one CityDetail per row of the city grid view, each carrying its state name and
        /// ID. Without a session it returns null. If a row fails to convert, the error is logged
        /// and the cities added so far are returned, so the caller can get a partial list.
        /// </summary>
        [WebMethod]
        public static CityDetailList GetStateDetail()
        {
            if (!(UserSession.CheckSession())) { return null; }
            CityDetailList obj = new CityDetailList();
            try
            {

                string strQry = @"select * from View_GridCityDetail with (nolock)";

                DataTable dt = AlertMessage.FillDataTable(strQry);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    CityDetail objBE = new CityDetail();
                    objBE.StateName = dt.Rows[i]["State"].ToString();
                    objBE.CityName = dt.Rows[i]["City"].ToString();
                    objBE.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    objBE.StateID= Convert.ToInt32(dt.Rows[i]["StateID"]);
                    objBE.CityID = Convert.ToInt32(dt.Rows[i]["CityID"]);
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
        /// Fills one CityDetail from the matching rows, with the last row winning if several match.
        /// With no match it returns a fresh CityDetail with its default values. StateName is not
        /// filled here.
        /// </summary>
        [WebMethod]
        public static CityDetail GetCityByID(int ID)
        {
            if (!(UserSession.CheckSession())) { return null; }
            CityDetail obj = new CityDetail();
            try
            {

                string strQry = @"select * from View_GridCityDetail with (nolock) where CityID=" + ID;

                DataTable dt = AlertMessage.FillDataTable(strQry);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    obj.CityName = dt.Rows[i]["City"].ToString();
                    obj.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    obj.CityID = Convert.ToInt32(dt.Rows[i]["CityID"]);
                    obj.StateID = Convert.ToInt32(dt.Rows[i]["StateID"]);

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
        public static MessageDetail Save(CityDetail obj)
        {
            MessageDetail o = new MessageDetail();
            if (!(UserSession.CheckSession())) { return null; }
            // A CityID of 0 marks a new city, which needs P_Save; any other ID is an edit, which
            // needs P_Update. A refused right returns a message with an empty MessageName.
            if (!UserSession.HasRight("Navigation/SoftwareInfo/CityInfoDetail.aspx", obj.CityID == 0 ? "P_Save" : "P_Update"))
            {
                o.MessageName = "";
                return o;
            }
            try
            {
                ParameterList parameters = new ParameterList();

                string strSP = "Pro_Master_CityDetail";

                parameters.Add(new SQLParameter("@CityID",obj.CityID));
                parameters[0].ParameterDirection = ParameterDirection.InputOutput;
                parameters.Add(new SQLParameter("@StateID",obj.StateID));
                parameters.Add(new SQLParameter("@CityName",obj.CityName));
                parameters.Add(new SQLParameter("@Active",obj.Active));
                parameters.Add(new SQLParameter("@LoginID",GlobalProperties.UserLogin.UserID));


                if (obj.CityID == 0)
                    parameters.Add(new SQLParameter("@Action", "I"));
                else
                    parameters.Add(new SQLParameter("@Action", "U"));
                ExecuteQuery.ExecuteNonQuery(strSP, parameters, ExecuteQuery.DataBaseType.ApplicationConnection);
                // MessageID becomes whatever the procedure left in @CityID. For an edit of city 7
                // that is what came back for ID 7; for an insert it is the value the procedure
                // writes.
                o.MessageID = Convert.ToInt32(parameters[0].ParameterValue);
                if (obj.CityID == 0)
                    o.MessageName = "Save Done";
                else
                    o.MessageName = "Modify Done";

                return o;
            }
            catch (Exception ex)
            {
                // An empty MessageName signals failure here, just as for a refused right; this
                // catch does not log the error.
                o.MessageName = "";
                return o;
            }
        }

        /// <summary>
        /// Only "ddlstate" yields rows: active, undeleted states. Any other BindFor, or a missing
        /// session, returns an empty list rather than null.
        /// </summary>
        [WebMethod]
        public static StateDetailList BindComboBox(String BindFor)
        {
            StateDetailList oData = new StateDetailList();
            if (!(UserSession.CheckSession())) { return oData; }
            if (BindFor == "ddlstate")
            {
                string strQry = @"select * from Master_StateDetail with (nolock) where Active='1' and Deleted=0";
                DataTable dt = AlertMessage.FillDataTable(strQry);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    StateDetail obj = new StateDetail();
                    obj.StateName = dt.Rows[i]["State"].ToString();
                    obj.StateID =Convert.ToInt32(dt.Rows[i]["StateID"]);
                    oData.Add(obj);
                }
            }
            return oData;
        }
        
        [WebMethod]
        public static MessageDetail DeleteCityByID(int ID)
        {
            if (!(UserSession.CheckSession())) { return null; }
            MessageDetail obj = new MessageDetail();
            // A refused delete right returns MessageID 0 with "Access Denied" text, which the
            // client can show directly.
            if (!UserSession.HasRight("Navigation/SoftwareInfo/CityInfoDetail.aspx", "P_Delete"))
            {
                obj.MessageID = 0;
                obj.MessageName = "Access Denied";
                return obj;
            }
            try
            {
                string id = "";
                //for areadetial
                string qry = "select * from Master_AreaDetail with (nolock) where CityID=" + ID;
                DataTable dt = AlertMessage.FillDataTable(qry);
                if(dt.Rows.Count > 0)
                {
                    obj.MessageID = 0;
                    obj.MessageName = "City used in Area Master";
                }
                else
                {
                    // Soft delete: the row stays in place with Deleted set to 1 and the
                    // modification time and user recorded. MessageID 1 means done and 0 means
                    // refused.
                    AlertMessage.Insert((@"update Master_CityDetail set Deleted=1,MAT=getdate(),MBY='" + GlobalProperties.UserLogin.UserID + "' where CityID=" + ID), out id);
                    obj.MessageID = 1;
                    obj.MessageName = "Work Done";
                }
                return obj;
            }
            catch (Exception ex)
            {
                // On error the message object is returned as built so far, with no success text
                // set.
                GlobalMethods.WriteError(ex.Message);
                return obj;
            }
        }
       

        #endregion

    }
}
