/*
 * Three ASP.NET code-behind pages each keep one master list: roles, states and TPA sponsor
 * records. On page load each page decodes the Navigation query value and reads the matching
 * View_NavigationPermission row for the current role or user. It copies that row's four permission
 * flags into hidden fields, and any failure there sends the browser to the access-denied anchor of
 * Default.aspx. The static WebMethods return null when the session check fails; otherwise they
 * read rows through VeltaVex.AlertMessage.FillDataTable and map them into AppCode.BO objects, or
 * write through a stored procedure whose first parameter carries the record ID back. Saves and
 * deletes also check a per-page right named by the same permission columns, and every WebMethod
 * logs its errors through Common.GlobalMethods.WriteError and returns a value instead of throwing.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using AppCode.BO;
using Database.Common;
using Database.DatabaseHelper;

namespace SelriNo.Navigation.SoftwareInfo
{
    /// <summary>
    /// Role list page: the instance members load the page's permission flags into hidden fields,
    /// and the static WebMethods list and fetch roles from View_RoleDetail, save through
    /// Pro_User_RoleDetail, and soft-delete rows of User_RoleDetail.
    /// </summary>
    public class RoleDetail : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.HiddenField hdfroleid;
        /// <summary>
        /// hdfadd, hdfupdate, hdfprint and hdfdelete receive the text of the P_Save, P_Update,
        /// P_Print and P_Delete columns in SetPermissionDetail; as hidden fields their values are
        /// rendered into the page for the client side to read.
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField hdfadd;
        protected System.Web.UI.WebControls.HiddenField hdfupdate;
        protected System.Web.UI.WebControls.HiddenField hdfprint;
        protected System.Web.UI.WebControls.HiddenField hdfdelete;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Response.Redirect(string) ends the response, so a failed session check never reaches
            // the permission lookup below.
            if (!Common.GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                // A missing Navigation key throws NullReferenceException on ToString; a
                // non-numeric value throws FormatException; a value outside -32768 to 32767 throws
                // OverflowException in ToInt16. All three land in the catch below.
                int Navigation = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                System.Data.DataTable AuthorityTable;
                // UserType 0 looks up permissions by the login's RoleID, and any other value looks
                // them up by UserID, so the same navigation entry can be granted per role or per
                // user.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                {
                    AuthorityTable = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + Navigation.ToString() + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID.ToString() + "");
                }
                else
                {
                    AuthorityTable = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + Navigation.ToString() + " and UserID=" + Common.GlobalProperties.UserLogin.UserID.ToString() + "");
                }
                // SetPermissionDetail rethrows when the table has no rows, which is what turns a
                // missing permission row into the access-denied redirect.
                SetPermissionDetail(AuthorityTable);
            }
            catch (Exception)
            {
                // Any exception from the lookup, including a malformed Navigation value, ends here
                // without being logged.
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Copies the four permission columns of row 0 into the hidden fields and ignores any later
        /// rows. An empty table makes Rows[0] throw; that is logged with the RD-SPD tag and
        /// rethrown for Page_Load to handle. A NULL column becomes an empty string, since
        /// DBNull.ToString returns String.Empty.
        /// </summary>
        public void SetPermissionDetail(System.Data.DataTable navigationAuthority)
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
                Common.GlobalMethods.WriteError("RD-SPD-Error : " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns every row of View_RoleDetail as a RoleInfoList, or null when the session check
        /// fails. Text columns go through ToString, so NULL becomes "", but Active, RoleID and
        /// ThemeID go through Convert, which throws on NULL. Such a throw is logged and the roles
        /// mapped so far are returned: a NULL in the third row yields a list of two.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.RoleInfoList GetRoleDetail()
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            AppCode.BO.RoleInfoList RoleDetail = new AppCode.BO.RoleInfoList();
            try
            {
                string strSql = "select * from View_RoleDetail with (nolock)";
                System.Data.DataTable dtbl = new System.Data.DataTable();
                dtbl = VeltaVex.AlertMessage.FillDataTable(strSql);
                for (int i = 0; i < dtbl.Rows.Count; i++)
                {
                    AppCode.BO.RoleInfo RoleName = new AppCode.BO.RoleInfo();
                    RoleName.RoleName = dtbl.Rows[i]["RoleName"].ToString();
                    RoleName.RoleDetail = dtbl.Rows[i]["RoleDetail"].ToString();
                    RoleName.Theme = dtbl.Rows[i]["Theme"].ToString();
                    RoleName.Active = Convert.ToBoolean(dtbl.Rows[i]["Active"]);
                    RoleName.RoleID = Convert.ToInt32(dtbl.Rows[i]["RoleID"]);
                    RoleName.ThemeID = Convert.ToInt32(dtbl.Rows[i]["ThemeID"]);
                    RoleDetail.Add(RoleName);
                }
                return RoleDetail;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError("RD-GRD-Error : " + ex.Message);
                return RoleDetail;
            }
        }

        /// <summary>
        /// Copies each row matching ID into the same RoleInfo, so with several rows the last one
        /// wins. With no rows the caller gets a new RoleInfo that nothing from the view was written
        /// into. Null comes back only for a failed session; a conversion error is logged and the
        /// partly filled object is returned.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.RoleInfo GetRoleByID(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            AppCode.BO.RoleInfo RoleName = new AppCode.BO.RoleInfo();
            try
            {
                string strSql = "select * from View_RoleDetail with (nolock) where RoleID=" + ID + "";
                System.Data.DataTable dtbl = new System.Data.DataTable();
                dtbl = VeltaVex.AlertMessage.FillDataTable(strSql);
                for (int i = 0; i < dtbl.Rows.Count; i++)
                {
                    RoleName.RoleName = dtbl.Rows[i]["RoleName"].ToString();
                    RoleName.Theme = dtbl.Rows[i]["Theme"].ToString();
                    RoleName.RoleDetail = dtbl.Rows[i]["RoleDetail"].ToString();
                    RoleName.Active = Convert.ToBoolean(dtbl.Rows[i]["Active"]);
                    RoleName.RoleID = Convert.ToInt32(dtbl.Rows[i]["RoleID"]);
                    RoleName.ThemeID = Convert.ToInt32(dtbl.Rows[i]["ThemeID"]);
                }
                return RoleName;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError("RD-GRBID-Error : " + ex.Message);
                return RoleName;
            }
        }

        [System.Web.Services.WebMethod]
        public static AppCode.BO.MessageDetail Save(AppCode.BO.RoleInfo obj)
        {
            // The message is built before the session check but is discarded when that check
            // fails.
            AppCode.BO.MessageDetail Message = new AppCode.BO.MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/SoftwareInfo/RoleDetail.aspx", obj.RoleID == 0 ? "P_Save" : "P_Update"))
            {
                Message.MessageName = "Software Damage";
                return Message;
            }
            try
            {
                Database.Common.ParameterList paraList = new Database.Common.ParameterList();
                string proName = "Pro_User_RoleDetail";

                // @RoleID must stay at index 0. It is made InputOutput here and read back from
                // paraList[0] after execution, so adding a parameter ahead of it would change what
                // MessageID receives.
                paraList.Add(new Database.Common.SQLParameter("@RoleID", obj.RoleID));
                paraList[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;
                paraList.Add(new Database.Common.SQLParameter("@ThemeID", obj.ThemeID));
                paraList.Add(new Database.Common.SQLParameter("@RoleName", obj.RoleName));
                paraList.Add(new Database.Common.SQLParameter("@RoleDetail", obj.RoleDetail));
                paraList.Add(new Database.Common.SQLParameter("@Active", obj.Active));
                paraList.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                if (obj.RoleID == 0)
                {
                    paraList.Add(new Database.Common.SQLParameter("@Action", "I"));
                }
                else
                {
                    paraList.Add(new Database.Common.SQLParameter("@Action", "U"));
                }
                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(proName, paraList, 0);
                // MessageID takes the value held in @RoleID after the procedure has run, not the
                // obj.RoleID that was sent.
                Message.MessageID = Convert.ToInt32(paraList[0].ParameterValue);
                // The message text repeats the choice made above: RoleID 0 gives "Save Done", and
                // any other value gives "Modify Done".
                if (obj.RoleID == 0)
                {
                    Message.MessageName = "Save Done";
                }
                else
                {
                    Message.MessageName = "Modify Done";
                }
                return Message;
            }
            catch (Exception ex)
            {
                // MessageID keeps the value the new MessageDetail started with, so only this name
                // marks the failure.
                Message.MessageName = "Software Damage";
                Common.GlobalMethods.WriteError("RD-SA-Error : " + ex.Message);
                return Message;
            }
        }

        /// <summary>
        /// Soft-deletes a role: the User_RoleDetail row stays but gets Deleted=1, the current time
        /// in MAT and the login's UserID in MBY. Returns the text that AlertMessage.Insert hands
        /// back through its out parameter. Returns null when the session check or the P_Delete
        /// right fails, and an empty string after a logged exception.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string DeleteRoleByID(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            try
            {
                // The right check sits inside the try, so an exception thrown by HasRight is
                // logged and answered with "" rather than null.
                if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/SoftwareInfo/RoleDetail.aspx", "P_Delete"))
                    return null;
                string result = "";
                VeltaVex.AlertMessage.Insert("update User_RoleDetail set Deleted=1, MAT=getdate(),MBY='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "' where RoleID='" + ID.ToString() + "'", out result);
                return result;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }
    }

    /// <summary>
    /// State list page with the same permission loading as the role page. Its WebMethods read
    /// Master_StateDetail directly, save through Pro_Master_StateDetail, and delete a state only
    /// when no city row refers to it.
    /// </summary>
    public class StateInfoDetail : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.HiddenField hdfstateid;
        protected System.Web.UI.WebControls.HiddenField hdfadd;
        protected System.Web.UI.WebControls.HiddenField hdfupdate;
        protected System.Web.UI.WebControls.HiddenField hdfprint;
        protected System.Web.UI.WebControls.HiddenField hdfdelete;

        /// <summary>
        /// Runs the same lookup as the role page, except that the exception message is written to
        /// the error log before the access-denied redirect.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Common.GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                // A missing, non-numeric or out-of-Int16-range Navigation value throws here and is
                // logged in the catch below.
                int Navigation = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                System.Data.DataTable AuthorityTable;
                // The RoleID or UserID choice follows UserType exactly as on the role page.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                {
                    AuthorityTable = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + Navigation.ToString() + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID.ToString() + "");
                }
                else
                {
                    AuthorityTable = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission  with (nolock) where  NavigationID=" + Navigation.ToString() + " and UserID=" + Common.GlobalProperties.UserLogin.UserID.ToString() + "");
                }
                SetPermissionDetail(AuthorityTable);
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Reads only row 0; an empty permission table throws here, is logged without a tag, and is
        /// rethrown to Page_Load.
        /// </summary>
        public void SetPermissionDetail(System.Data.DataTable navigationAuthority)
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
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Lists every row of Master_StateDetail, mapping the State column to StateName along with
        /// Active and StateID. No Active or Deleted filter applies here, unlike the state list in
        /// TPASponser.BindComboBox. A NULL in Active or StateID is logged and the states mapped up
        /// to that row are returned.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.StateDetailList GetStateDetail()
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            AppCode.BO.StateDetailList State = new AppCode.BO.StateDetailList();
            try
            {
                string strSql = "select * from Master_StateDetail with (nolock)";
                System.Data.DataTable dtbl = new System.Data.DataTable();
                dtbl = VeltaVex.AlertMessage.FillDataTable(strSql);
                for (int i = 0; i < dtbl.Rows.Count; i++)
                {
                    AppCode.BO.StateDetail StateName = new AppCode.BO.StateDetail();
                    StateName.StateName = dtbl.Rows[i]["State"].ToString();
                    StateName.Active = Convert.ToBoolean(dtbl.Rows[i]["Active"]);
                    StateName.StateID = Convert.ToInt32(dtbl.Rows[i]["StateID"]);
                    State.Add(StateName);
                }
                return State;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return State;
            }
        }

        /// <summary>
        /// Fills one StateDetail from the rows whose StateID matches. The last matching row wins,
        /// and no match returns a new StateDetail with nothing copied into it. Null is returned
        /// only for a failed session.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.StateDetail GetStateByID(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            AppCode.BO.StateDetail StateName = new AppCode.BO.StateDetail();
            try
            {
                string strSql = "select * from Master_StateDetail with (nolock) where StateID=" + ID + "";
                System.Data.DataTable dtbl = new System.Data.DataTable();
                dtbl = VeltaVex.AlertMessage.FillDataTable(strSql);
                for (int i = 0; i < dtbl.Rows.Count; i++)
                {
                    StateName.StateName = dtbl.Rows[i]["State"].ToString();
                    StateName.Active = Convert.ToBoolean(dtbl.Rows[i]["Active"]);
                    StateName.StateID = Convert.ToInt32(dtbl.Rows[i]["StateID"]);
                }
                return StateName;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return StateName;
            }
        }

        [System.Web.Services.WebMethod]
        public static AppCode.BO.MessageDetail Save(AppCode.BO.StateDetail obj)
        {
            AppCode.BO.MessageDetail Message = new AppCode.BO.MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/SoftwareInfo/StateInfoDetail.aspx", obj.StateID == 0 ? "P_Save" : "P_Update"))
            {
                Message.MessageName = "";
                return Message;
            }
            try
            {
                Database.Common.ParameterList paraList = new Database.Common.ParameterList();
                string proName = "Pro_Master_StateDetail";

                // @StateID is parameter 0 and the only InputOutput one; MessageID is read back
                // from that index, so it must keep its position.
                paraList.Add(new Database.Common.SQLParameter("@StateID", obj.StateID));
                paraList[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;
                paraList.Add(new Database.Common.SQLParameter("@StateName", obj.StateName));
                paraList.Add(new Database.Common.SQLParameter("@Active", obj.Active));
                paraList.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                if (obj.StateID == 0)
                {
                    paraList.Add(new Database.Common.SQLParameter("@Action", "I"));
                }
                else
                {
                    paraList.Add(new Database.Common.SQLParameter("@Action", "U"));
                }
                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(proName, paraList, 0);
                Message.MessageID = Convert.ToInt32(paraList[0].ParameterValue);
                // StateID 0 gives "Save Done" and anything else "Modify Done", matching the action
                // chosen above.
                if (obj.StateID == 0)
                {
                    Message.MessageName = "Save Done";
                }
                else
                {
                    Message.MessageName = "Modify Done";
                }
                return Message;
            }
            catch (Exception ex)
            {
                Message.MessageName = "";
                Common.GlobalMethods.WriteError(ex.Message);
                return Message;
            }
        }

        /// <summary>
        /// Hard-deletes a state, but first checks Master_CityDetail for rows with this StateId. If
        /// any exist, the state is kept and MessageID 0 comes back with "State Exist in Another
        /// Filed". Otherwise the row is deleted and MessageID 1 with "Work Done" is returned.
        /// Example: StateID 4 with two city rows gives MessageID 0 and no delete.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.MessageDetail DeleteState(int StateID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            AppCode.BO.MessageDetail Message = new AppCode.BO.MessageDetail();
            // Without P_Delete the untouched MessageDetail is returned rather than null, so a
            // missing right and a failed session reach the caller differently.
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/SoftwareInfo/StateInfoDetail.aspx", "P_Delete"))
                return Message;
            try
            {
                string result = "";
                string strsql = "select * from Master_CityDetail with (nolock) where StateId=" + StateID + "";
                System.Data.DataTable dtbl = new System.Data.DataTable();
                dtbl = VeltaVex.AlertMessage.FillDataTable(strsql);
                if (dtbl.Rows.Count > 0)
                {
                    Message.MessageID = 0;
                    Message.MessageName = "State Exist in Another Filed";
                }
                else
                {
                    // The out result from Insert is not inspected; MessageID 1 is set whenever the
                    // call returns without throwing.
                    VeltaVex.AlertMessage.Insert("delete from Master_stateDetail where stateID=" + StateID + "", out result);
                    Message.MessageID = 1;
                    Message.MessageName = "Work Done";
                }
                return Message;
            }
            catch (Exception ex)
            {
                // An exception from the city query or the delete is logged, and the MessageDetail
                // goes back before any MessageID was set.
                Common.GlobalMethods.WriteError(ex.Message);
                return Message;
            }
        }
    }
    /// <summary>
    /// Sponsor list page for TPAMaster_TPADetail records, read through View_GridTPADetailSponser.
    /// Besides listing, fetching, saving and soft-deleting sponsors, it feeds the state and
    /// sponsor-type drop-downs through BindComboBox.
    /// </summary>
    public class TPASponser : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.HiddenField hdftpasponserid;
        protected System.Web.UI.WebControls.HiddenField hdfadd;
        protected System.Web.UI.WebControls.HiddenField hdfupdate;
        protected System.Web.UI.WebControls.HiddenField hdfprint;
        protected System.Web.UI.WebControls.HiddenField hdfdelete;

        /// <summary>
        /// Follows the role page exactly, including skipping the log before the access-denied
        /// redirect.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Common.GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                // Bad or missing Navigation values throw during decoding or ToInt16 and go to the
                // redirect in the catch.
                int Navigation = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                System.Data.DataTable AuthorityTable;
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                {
                    AuthorityTable = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + Navigation.ToString() + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID.ToString() + "");
                }
                else
                {
                    AuthorityTable = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + Navigation.ToString() + " and UserID=" + Common.GlobalProperties.UserLogin.UserID.ToString() + "");
                }
                SetPermissionDetail(AuthorityTable);
            }
            catch (Exception)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Reads only row 0; an empty permission table throws, is logged, and is rethrown to
        /// Page_Load.
        /// </summary>
        public void SetPermissionDetail(System.Data.DataTable navigationAuthority)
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
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Maps each row of View_GridTPADetailSponser into a TPADetailSponser. Contact and address
        /// columns go through ToString and become "" for NULL. The five ID columns and the four
        /// flag columns go through Convert and throw on NULL, which ends the loop with a logged
        /// error and a partial list.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.TPADetailSponserList GetTPADetailSponser()
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            AppCode.BO.TPADetailSponserList TPASponsor = new AppCode.BO.TPADetailSponserList();
            try
            {
                string strSql = "select * from View_GridTPADetailSponser with (nolock)";
                System.Data.DataTable dtbl = new System.Data.DataTable();
                dtbl = VeltaVex.AlertMessage.FillDataTable(strSql);
                for (int i = 0; i < dtbl.Rows.Count; i++)
                {
                    AppCode.BO.TPADetailSponser TPASponsorDetail = new AppCode.BO.TPADetailSponser();
                    TPASponsorDetail.TPASponsorID = Convert.ToInt32(dtbl.Rows[i]["TPASponsorID"]);
                    TPASponsorDetail.SponsorName = dtbl.Rows[i]["SponsorName"].ToString();
                    TPASponsorDetail.EmailID = dtbl.Rows[i]["EmailID"].ToString();
                    TPASponsorDetail.Address = dtbl.Rows[i]["Address"].ToString();
                    TPASponsorDetail.Fax = dtbl.Rows[i]["Fax"].ToString();
                    TPASponsorDetail.MobileNo = dtbl.Rows[i]["MobileNo"].ToString();
                    TPASponsorDetail.PhoneNo = dtbl.Rows[i]["PhoneNo"].ToString();
                    TPASponsorDetail.PostalCode = dtbl.Rows[i]["PostalCode"].ToString();
                    TPASponsorDetail.StateID = Convert.ToInt32(dtbl.Rows[i]["StateID"]);
                    TPASponsorDetail.CityID = Convert.ToInt32(dtbl.Rows[i]["CityID"]);
                    TPASponsorDetail.AreaID = Convert.ToInt32(dtbl.Rows[i]["AreaID"]);
                    TPASponsorDetail.ClaimFormat = dtbl.Rows[i]["ClaimFormat"].ToString();
                    TPASponsorDetail.SponsorTypeID = Convert.ToInt32(dtbl.Rows[i]["SponsorTypeID"]);
                    TPASponsorDetail.ScannedDocumentRequired = Convert.ToBoolean(dtbl.Rows[i]["ScannedDocumentRequired"]);
                    TPASponsorDetail.PriorAuthorizationMode = Convert.ToBoolean(dtbl.Rows[i]["PriorAuthorizationMode"]);
                    TPASponsorDetail.PersonName = dtbl.Rows[i]["PersonName"].ToString();
                    TPASponsorDetail.PersonDesignation = dtbl.Rows[i]["PersonDesignation"].ToString();
                    TPASponsorDetail.PersonMobile = dtbl.Rows[i]["PersonMobile"].ToString();
                    TPASponsorDetail.PersonEmail = dtbl.Rows[i]["PersonEmail"].ToString();
                    TPASponsorDetail.IsRateList = Convert.ToBoolean(dtbl.Rows[i]["IsRateList"]);
                    TPASponsorDetail.Active = Convert.ToBoolean(dtbl.Rows[i]["Active"]);
                    TPASponsor.Add(TPASponsorDetail);
                }
                return TPASponsor;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return TPASponsor;
            }
        }

        /// <summary>
        /// Fills one TPADetailSponser from the rows matching TPASponsorID, using the same
        /// conversions as the list method. The last matching row wins; no match returns a new
        /// object with no view data copied in. A conversion error is logged and the partly filled
        /// object is returned.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.TPADetailSponser GetTPASponserByID(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            AppCode.BO.TPADetailSponser TPASponsorDetail = new AppCode.BO.TPADetailSponser();
            try
            {
                string strSql = "select * from View_GridTPADetailSponser with (nolock) where TPASponsorID=" + ID + "";
                System.Data.DataTable dtbl = new System.Data.DataTable();
                dtbl = VeltaVex.AlertMessage.FillDataTable(strSql);
                for (int i = 0; i < dtbl.Rows.Count; i++)
                {
                    TPASponsorDetail.TPASponsorID = Convert.ToInt32(dtbl.Rows[i]["TPASponsorID"]);
                    TPASponsorDetail.SponsorName = dtbl.Rows[i]["SponsorName"].ToString();
                    TPASponsorDetail.EmailID = dtbl.Rows[i]["EmailID"].ToString();
                    TPASponsorDetail.Address = dtbl.Rows[i]["Address"].ToString();
                    TPASponsorDetail.Fax = dtbl.Rows[i]["Fax"].ToString();
                    TPASponsorDetail.MobileNo = dtbl.Rows[i]["MobileNo"].ToString();
                    TPASponsorDetail.PhoneNo = dtbl.Rows[i]["PhoneNo"].ToString();
                    TPASponsorDetail.PostalCode = dtbl.Rows[i]["PostalCode"].ToString();
                    TPASponsorDetail.StateID = Convert.ToInt32(dtbl.Rows[i]["StateID"]);
                    TPASponsorDetail.CityID = Convert.ToInt32(dtbl.Rows[i]["CityID"]);
                    TPASponsorDetail.AreaID = Convert.ToInt32(dtbl.Rows[i]["AreaID"]);
                    TPASponsorDetail.ClaimFormat = dtbl.Rows[i]["ClaimFormat"].ToString();
                    TPASponsorDetail.SponsorTypeID = Convert.ToInt32(dtbl.Rows[i]["SponsorTypeID"]);
                    TPASponsorDetail.ScannedDocumentRequired = Convert.ToBoolean(dtbl.Rows[i]["ScannedDocumentRequired"]);
                    TPASponsorDetail.PriorAuthorizationMode = Convert.ToBoolean(dtbl.Rows[i]["PriorAuthorizationMode"]);
                    TPASponsorDetail.PersonName = dtbl.Rows[i]["PersonName"].ToString();
                    TPASponsorDetail.PersonDesignation = dtbl.Rows[i]["PersonDesignation"].ToString();
                    TPASponsorDetail.PersonMobile = dtbl.Rows[i]["PersonMobile"].ToString();
                    TPASponsorDetail.PersonEmail = dtbl.Rows[i]["PersonEmail"].ToString();
                    TPASponsorDetail.IsRateList = Convert.ToBoolean(dtbl.Rows[i]["IsRateList"]);
                    TPASponsorDetail.Active = Convert.ToBoolean(dtbl.Rows[i]["Active"]);
                }
                return TPASponsorDetail;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return TPASponsorDetail;
            }
        }

        /// <summary>
        /// Saves a sponsor through Pro_Master_TPADetailSponser. TPASponsorID 0 inserts under P_Save
        /// and any other value updates under P_Update. On a denied right or an exception the
        /// MessageName is empty, just as in the state Save.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.MessageDetail Save(AppCode.BO.TPADetailSponser obj)
        {
            AppCode.BO.MessageDetail Message = new AppCode.BO.MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/SoftwareInfo/TPASponser.aspx", obj.TPASponsorID == 0 ? "P_Save" : "P_Update"))
            {
                Message.MessageName = "";
                return Message;
            }
            try
            {
                Database.Common.ParameterList paraList = new Database.Common.ParameterList();
                string proName = "Pro_Master_TPADetailSponser";

                // @TPASponsorID has to remain first: it is the InputOutput parameter, and
                // MessageID is read from paraList[0] after execution.
                paraList.Add(new Database.Common.SQLParameter("@TPASponsorID", obj.TPASponsorID));
                paraList[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;
                paraList.Add(new Database.Common.SQLParameter("@SponsorName", obj.SponsorName));
                paraList.Add(new Database.Common.SQLParameter("@EmailID", obj.EmailID));
                paraList.Add(new Database.Common.SQLParameter("@Address", obj.Address));
                paraList.Add(new Database.Common.SQLParameter("@Fax", obj.Fax));
                paraList.Add(new Database.Common.SQLParameter("@MobileNo", obj.MobileNo));
                paraList.Add(new Database.Common.SQLParameter("@PhoneNo", obj.PhoneNo));
                paraList.Add(new Database.Common.SQLParameter("@PostalCode", obj.PostalCode));
                paraList.Add(new Database.Common.SQLParameter("@StateID", obj.StateID));
                paraList.Add(new Database.Common.SQLParameter("@CityID", obj.CityID));
                paraList.Add(new Database.Common.SQLParameter("@AreaID", obj.AreaID));
                paraList.Add(new Database.Common.SQLParameter("@ClaimFormat", obj.ClaimFormat));
                paraList.Add(new Database.Common.SQLParameter("@SponsorTypeID", obj.SponsorTypeID));
                paraList.Add(new Database.Common.SQLParameter("@ScannedDocumentRequired", obj.ScannedDocumentRequired));
                paraList.Add(new Database.Common.SQLParameter("@PriorAuthorizationMode", obj.PriorAuthorizationMode));
                paraList.Add(new Database.Common.SQLParameter("@PersonName", obj.PersonName));
                paraList.Add(new Database.Common.SQLParameter("@PersonDesignation", obj.PersonDesignation));
                paraList.Add(new Database.Common.SQLParameter("@PersonMobile", obj.PersonMobile));
                paraList.Add(new Database.Common.SQLParameter("@PersonEmail", obj.PersonEmail));
                paraList.Add(new Database.Common.SQLParameter("@IsRateList", obj.IsRateList));
                paraList.Add(new Database.Common.SQLParameter("@Active", obj.Active));
                // @LoginID comes from the session's UserLogin rather than from obj, so the client
                // cannot choose it.
                paraList.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                if (obj.TPASponsorID == 0)
                {
                    paraList.Add(new Database.Common.SQLParameter("@Action", "I"));
                }
                else
                {
                    paraList.Add(new Database.Common.SQLParameter("@Action", "U"));
                }
                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(proName, paraList, 0);
                // MessageID is the value the procedure left in @TPASponsorID.
                Message.MessageID = Convert.ToInt32(paraList[0].ParameterValue);
                if (obj.TPASponsorID == 0)
                {
                    Message.MessageName = "Save Done";
                }
                else
                {
                    Message.MessageName = "Modify Done";
                }
                return Message;
            }
            catch (Exception ex)
            {
                Message.MessageName = "";
                Common.GlobalMethods.WriteError(ex.Message);
                return Message;
            }
        }

        /// <summary>
        /// Returns the list for one drop-down chosen by BindFor. "ddlstate" gives the active,
        /// non-deleted states. "ddlsponsortype" gives the View_HeadDetail rows whose HeadCode
        /// equals Code, preceded by a "Choose" entry. Any other BindFor, a failed session, or an
        /// exception returns null.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object BindComboBox(string BindFor, string Code)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            try
            {
                // The comparison is ordinal and case-sensitive: "DDLState" matches neither branch
                // and returns null.
                if (BindFor == "ddlstate")
                {
                    AppCode.BO.StateDetailList Statelist = new AppCode.BO.StateDetailList();
                    // Only StateName and StateID are filled for each state; Active is fixed by the
                    // filter.
                    string strsql = "select * from Master_StateDetail with (nolock) where Active='1' and Deleted=0";
                    System.Data.DataTable dtbl = new System.Data.DataTable();
                    dtbl = VeltaVex.AlertMessage.FillDataTable(strsql);
                    for (int i = 0; i < dtbl.Rows.Count; i++)
                    {
                        AppCode.BO.StateDetail Statelst = new AppCode.BO.StateDetail();
                        Statelst.StateName = dtbl.Rows[i]["State"].ToString();
                        Statelst.StateID = Convert.ToInt32(dtbl.Rows[i]["StateID"]);
                        Statelist.Add(Statelst);
                    }
                    return Statelist;
                }
                else if (BindFor == "ddlsponsortype")
                {
                    AppCode.BO.HeadDetailList SponsorTypeList = new AppCode.BO.HeadDetailList();
                    // A null Code becomes "" and each single quote is doubled before going inside
                    // the quoted literal, so a Code of a'b is sent as 'a''b'.
                    string strsql = "select * from View_HeadDetail with (nolock) where HeadCode='" + (Code ?? "").Replace("'", "''") + "'";
                    System.Data.DataTable dtbl = new System.Data.DataTable();
                    dtbl = VeltaVex.AlertMessage.FillDataTable(strsql);
                    for (int i = 0; i < dtbl.Rows.Count; i++)
                    {
                        AppCode.BO.HeadDetail SponsorTypeDetail = new AppCode.BO.HeadDetail();
                        SponsorTypeDetail.HeadDetailID = Convert.ToInt32(dtbl.Rows[i]["HeadDetailID"]);
                        SponsorTypeDetail.HeadDetailName = dtbl.Rows[i]["HeadDetailName"].ToString();
                        SponsorTypeList.Add(SponsorTypeDetail);
                    }
                    // The "Choose" entry with HeadDetailID 0 is inserted at index 0 after the
                    // loop, so it always heads the list, even when no head rows match.
                    AppCode.BO.HeadDetail SponsorTypeDetails = new AppCode.BO.HeadDetail();
                    SponsorTypeDetails.HeadDetailID = 0;
                    SponsorTypeDetails.HeadDetailName = "Choose";
                    SponsorTypeList.Insert(0, SponsorTypeDetails);
                    return SponsorTypeList;
                }
                else
                {
                    return null;
                }

            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Soft-deletes a sponsor by setting Deleted=1, MAT and MBY on the TPAMaster_TPADetail rows
        /// whose TpaSponsorID matches. It reports MessageID 1 with "Work Done" whenever Insert
        /// returns without throwing, whether or not a row matched. A missing P_Delete right returns
        /// an untouched MessageDetail, and a failed session returns null.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.MessageDetail DeleteTPASponser(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            AppCode.BO.MessageDetail Message = new AppCode.BO.MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/SoftwareInfo/TPASponser.aspx", "P_Delete"))
                return Message;
            try
            {
                string result = "";
                VeltaVex.AlertMessage.Insert("update TPAMaster_TPADetail set Deleted=1,MAT=getdate(),MBY='"+ Common.GlobalProperties.UserLogin.UserID.ToString() + "' where TpaSponsorID="+ID+"",out result);
                Message.MessageID = 1;
                Message.MessageName = "Work Done";
                return Message;
            }
            catch (Exception ex)
            {
                // An exception from Insert is logged, and the MessageDetail goes back without
                // MessageID or MessageName set.
                Common.GlobalMethods.WriteError(ex.Message);
                return Message;
            }
        }
    }
}
