/*
 * Backs the waste entry page with page methods for listing, fetching one entry, saving, deleting
 * and filling the waste type dropdown. Page_Load checks the session, decodes the encrypted
 * Navigation value and writes the user's save, update, delete and print flags into hidden fields
 * for the client. Save and DeleteBioChemical also check rights on the server through
 * UserSession.HasRight against this page's path, so the hidden fields are not the only check.
 * Reads come from View_GridBioChemicalDetail. Inserts and updates go through
 * Pro_BioChemical_ChemicalDetail, and deletes flag the row in BioWaste_WasteDetail rather than
 * removing it.
 */
using AppCode.BO;
using Common;
using Database.Common;
using Database.DatabaseHelper;
using VeltaVex;
using Security;
using Security.BusinessLogic.UserAccess;
using System;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LabMS.Navigation.BioChemicalWaste
{
    public partial class BioChemicalWaste : System.Web.UI.Page
    {
        #region Page Events
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!GlobalProperties.SessionView())
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));
            try
            {
                // The decoded value is used only for the permission lookup and is not kept in
                // session; a bad or missing value ends in the access-denied redirect.
                int Navigation = Convert.ToInt16(Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable navigationAuthority;
                // Permissions come from the role for UserType 0 and from the user ID otherwise.
                if (GlobalProperties.UserLogin.UserType == 0)
                    navigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + Navigation + " and RoleID=" + GlobalProperties.UserLogin.RoleID + "");
                else
                    navigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + Navigation + " and UserID=" + GlobalProperties.UserLogin.UserID + "");

                SetPermissionDetail(navigationAuthority);
            }
            catch (Exception)
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }


        }

        /// <summary>
        /// Throws when no permission row exists, so Page_Load's catch turns a missing permission
        /// into an access-denied redirect.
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

        #region Get Data
        /// <summary>
        /// Lists every row of the view with no filter. A null in any numeric or Active column makes
        /// Convert throw; the error is logged, and the rows mapped before it are returned.
        /// </summary>
        [WebMethod]
        public static BioChemicalWasteDetailList GetwasteDetail()
        {
            if (!UserSession.CheckSession())
                return null;
            else
            {
                BioChemicalWasteDetailList List = new BioChemicalWasteDetailList();
                try
                {
                    string sSql = "select * from View_GridBioChemicalDetail with (nolock)";
                    DataTable dt = AlertMessage.FillDataTable(sSql);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        BioChemicalWasteDetail objGenorder = new BioChemicalWasteDetail();
                        objGenorder.WasteID = Convert.ToInt32(dt.Rows[i]["WasteID"]);
                        objGenorder.WasteTypeID = Convert.ToInt32(dt.Rows[i]["WasteTypeID"]);
                        objGenorder.WasteType = dt.Rows[i]["WasteType"].ToString();
                        objGenorder.GreenWaste = Convert.ToDecimal(dt.Rows[i]["GreenWaste"]);
                        objGenorder.YellowWaste = Convert.ToDecimal(dt.Rows[i]["YellowWaste"]);
                        objGenorder.RedWaste = Convert.ToDecimal(dt.Rows[i]["RedWaste"]);
                        objGenorder.BlueWaste = Convert.ToDecimal(dt.Rows[i]["BlueWaste"]);
                        objGenorder.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                        List.Add(objGenorder);
                    }

                    return List;
                }
                catch (Exception ex)
                {
                    GlobalMethods.WriteError(ex.Message);
                    return List;
                }
            }
        }

        /// <summary>
        /// Returns a single object even though it loops. Each row overwrites the same fields, so
        /// the last row wins, and when no row matches the caller gets a default object with WasteID
        /// 0. On error it logs and returns whatever was filled so far.
        /// </summary>
        [WebMethod]
        public static BioChemicalWasteDetail GetWasteByID(int ID)
        {
            if (!UserSession.CheckSession())
                return null;
            else
            {
                BioChemicalWasteDetail List = new BioChemicalWasteDetail();
                try
                {
                    string sSql = "select * from View_GridBioChemicalDetail with (nolock) where WasteID=" + ID + "";
                    DataTable dt = AlertMessage.FillDataTable(sSql);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        List.WasteID = Convert.ToInt32(dt.Rows[i]["WasteID"]);
                        List.WasteTypeID = Convert.ToInt32(dt.Rows[i]["WasteTypeID"]);
                        List.WasteType = dt.Rows[i]["WasteType"].ToString();
                        List.GreenWaste = Convert.ToDecimal(dt.Rows[i]["GreenWaste"]);
                        List.YellowWaste = Convert.ToDecimal(dt.Rows[i]["YellowWaste"]);
                        List.RedWaste = Convert.ToDecimal(dt.Rows[i]["RedWaste"]);
                        List.BlueWaste = Convert.ToDecimal(dt.Rows[i]["BlueWaste"]);
                        List.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    }

                    return List;
                }
                catch (Exception ex)
                {
                    GlobalMethods.WriteError(ex.Message);
                    return List;
                }
            }
        }



        /// <summary>
        /// WasteID 0 means a new entry: it needs the P_Save right and is sent with action I. Any
        /// other ID needs P_Update and is sent with action U. Without the right the reply has an
        /// empty MessageName and a default MessageID. On failure MessageName is also empty, so
        /// clients recognise success by the Save Done or Modify Done text.
        /// </summary>
        [WebMethod]
        public static MessageDetail Save(BioChemicalWasteDetail obj)
        {
            MessageDetail AlertMsg = new MessageDetail();
            if (!UserSession.CheckSession())
                return null;
            else
            {
                if (!UserSession.HasRight("Navigation/BioChemicalWaste/BioChemicalWaste.aspx", obj.WasteID == 0 ? "P_Save" : "P_Update"))
                {
                    AlertMsg.MessageName = "";
                    return AlertMsg;
                }
                try
                {
                    ParameterList oparalist = new ParameterList();
                    string str = "Pro_BioChemical_ChemicalDetail";
                    // @WasteID must stay first in the list, because index 0 is used both to mark
                    // it InputOutput and to read it back after the call.
                    oparalist.Add(new SQLParameter("@WasteID", obj.WasteID));
                    oparalist[0].ParameterDirection = ParameterDirection.InputOutput;
                    oparalist.Add(new SQLParameter("@WasteTypeID", obj.WasteTypeID));
                    oparalist.Add(new SQLParameter("@GreenWaste", obj.GreenWaste));
                    oparalist.Add(new SQLParameter("@RedWaste", obj.RedWaste));
                    oparalist.Add(new SQLParameter("@YellowWaste", obj.YellowWaste));
                    oparalist.Add(new SQLParameter("@BlueWaste", obj.BlueWaste));
                    oparalist.Add(new SQLParameter("@Active", obj.Active));
                    oparalist.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));

                    if(obj.WasteID == 0) 
                        oparalist.Add(new SQLParameter("@Action", "I"));
                    else
                        oparalist.Add(new SQLParameter("@Action", "U"));

                    ExecuteQuery.ExecuteNonQuery(str, oparalist, 0);
                    // The value the procedure leaves in @WasteID is passed to the client as
                    // MessageID.
                    AlertMsg.MessageID = Convert.ToInt32(oparalist[0].ParameterValue);

                    if (obj.WasteID == 0)
                        AlertMsg.MessageName = "Save Done";
                    else
                        AlertMsg.MessageName = "Modify Done";

                    return AlertMsg;
                }
                catch (Exception ex)
                {
                    AlertMsg.MessageName = "";
                    GlobalMethods.WriteError(ex.Message);
                    return AlertMsg;
                }
            }
        }

        /// <summary>
        /// Only BindFor "ddlwastetype" is handled; any other value returns an empty list. Code
        /// selects the head group, with its quotes doubled and null turned into empty text. Errors
        /// return null rather than an empty list.
        /// </summary>
        [WebMethod]
        public static object BindComboBox(string BindFor, string Code)
        {
            HeadDetailList List = new HeadDetailList();
            if (!UserSession.CheckSession())
                return null;
            else
            {
                try
                {

                    if (BindFor == "ddlwastetype")
                    {
                        string sSql = "select * from View_HeadDetail with (nolock) where HeadCode='" + (Code ?? "").Replace("'", "''") + "'";

                        DataTable dt = AlertMessage.FillDataTable(sSql);
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            HeadDetail OHeadDetail = new HeadDetail();
                            OHeadDetail.HeadDetailID = Convert.ToInt32(dt.Rows[i]["HeadDetailID"]);
                            OHeadDetail.HeadDetailName = dt.Rows[i]["HeadDetailName"].ToString();
                            List.Add(OHeadDetail);
                        }

                        return List;
                    }
                    return List;
                }
                catch (Exception ex)
                {
                    GlobalMethods.WriteError(ex.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// Requires P_Delete; without it the reply is a MessageDetail with no ID or name set.
        /// </summary>
        [WebMethod]
        public static MessageDetail DeleteBioChemical(int ID)
        {
            if (!UserSession.CheckSession())
                return null;
            else
            {
                MessageDetail obj = new MessageDetail();
                if (!UserSession.HasRight("Navigation/BioChemicalWaste/BioChemicalWaste.aspx", "P_Delete"))
                    return obj;
                try
                {
                    string strError = "";
                    // Soft delete: the row stays but is flagged Deleted, stamped with the database
                    // clock as modification time and the user ID as modifier.
                    AlertMessage.Insert(@"update BioWaste_WasteDetail set Deleted=1,MAT=getdate(),MBY='" + GlobalProperties.UserLogin.UserID.ToString() + "' where WasteID=" + ID + "", out strError);
                    // MessageID 1 and "Work Done" are reported whenever Insert returns without
                    // throwing.
                    obj.MessageID = 1;
                    obj.MessageName = "Work Done";
                    return obj;
                }
                catch (Exception ex)
                {
                    GlobalMethods.WriteError(ex.Message);
                    return obj;
                }
            }
        }
        #endregion
    }
}
