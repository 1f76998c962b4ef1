/*
 * Serves the laboratory sample master page and the script calls it makes. Page_Load requires a
 * live session, decodes the navigation ID from the query string and loads the permission row by
 * role or by user. SetPermissionDetail copies that row's save, update, delete and print flags into
 * hidden fields for client script. The static web methods list non-deleted samples, fetch one by
 * ID, insert or update through a stored procedure, check whether a name is taken, and soft-delete.
 * Each web method first checks the session, and Save and DeleteSampleInfoByID also check the page
 * right on the server, so hiding buttons on the client is not the only guard.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Management;
using Database.DatabaseHelper;
using Security.BusinessLogic.UserAccess;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VeltaVex;
using System.Web.Services;
using AppCode.BO;
using Database.Common;

namespace SelriNo.Navigation.Labourtary
{
    public partial class SampleDetail : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // This check sits outside the try, so its redirect is not caught by the catch below
            // that sends users to AccessDenied.
            if (Common.GlobalProperties.SessionView() == false)
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                // A missing Navigation parameter, a failed decode or a value outside the Int16
                // range (-32768 to 32767) throws here, and the catch turns any of these into an
                // AccessDenied redirect.
                int NavID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable dt;
                // UserType 0 looks up permissions by role; any other value looks them up for the
                // individual user.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavID.ToString() + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID.ToString() + "");
                else
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavID.ToString() + " and UserID=" + Common.GlobalProperties.UserLogin.UserID.ToString() + "");
                // An empty result makes Rows[0] throw inside SetPermissionDetail, which rethrows,
                // so a user with no permission row is redirected to AccessDenied.
                SetPermissionDetail(dt);
            }
            catch (Exception)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Only the first row is read; each flag's column value is written as text into a hidden
        /// field. The bare throw keeps the original exception so Page_Load can deny access after
        /// the error is logged.
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                this.hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();
                this.hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();
                this.hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
                this.hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }
        #region WebMethod
        /// <summary>
        /// Returns null when the session has expired. If a row fails to convert, for example a null
        /// StartNumber, the error is logged and the samples built before that row are returned as a
        /// partial list.
        /// </summary>
        [WebMethod]
        public static SampleInfoDetailList GetSampleInfoDetail()
        {
            if (UserSession.CheckSession() == false)
                return null;
            SampleInfoDetailList LstSampleInfoDetail = new SampleInfoDetailList();
            try
            {
                string query = "select * from LabMaster_SampleDetail with (nolock) where Deleted=0";
                DataTable DtSampleInfoDetail = AlertMessage.FillDataTable(query);
                for (int i = 0; i < DtSampleInfoDetail.Rows.Count; i++)
                {
                    SampleInfoDetail SampleInfoDetail = new SampleInfoDetail();
                    SampleInfoDetail.SampleName = DtSampleInfoDetail.Rows[i]["SampleName"].ToString();
                    SampleInfoDetail.Container = DtSampleInfoDetail.Rows[i]["Container"].ToString();
                    SampleInfoDetail.Prefix = DtSampleInfoDetail.Rows[i]["Prefix"].ToString();
                    SampleInfoDetail.Format = DtSampleInfoDetail.Rows[i]["Format"].ToString();
                    SampleInfoDetail.StartNumber = Convert.ToInt32(DtSampleInfoDetail.Rows[i]["StartNumber"]);
                    SampleInfoDetail.Active = Convert.ToBoolean(DtSampleInfoDetail.Rows[i]["Active"]);
                    SampleInfoDetail.SampleID = Convert.ToInt32(DtSampleInfoDetail.Rows[i]["SampleID"]);
                    LstSampleInfoDetail.Add(SampleInfoDetail);
                }
                return LstSampleInfoDetail;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return LstSampleInfoDetail;
            }
        }
        /// <summary>
        /// Has no Deleted filter, so soft-deleted samples are still returned by ID. When no row
        /// matches, the result is an empty object with SampleID 0. If several rows matched, the
        /// last one would win.
        /// </summary>
        [WebMethod]

        public static SampleInfoDetail GetSampleInfoByID(int ID)
        {
            if (UserSession.CheckSession() == false)
                return null;
            SampleInfoDetail SampleInfoDetail = new SampleInfoDetail();
            try
            {
                string query = "select * from LabMaster_SampleDetail with (nolock) where SampleID=" + ID + "";
                DataTable DtSampleInfoDetail = AlertMessage.FillDataTable(query);
                for (int i = 0; i < DtSampleInfoDetail.Rows.Count; i++)
                {
                    SampleInfoDetail.SampleName = DtSampleInfoDetail.Rows[i]["SampleName"].ToString();
                    SampleInfoDetail.Container = DtSampleInfoDetail.Rows[i]["Container"].ToString();
                    SampleInfoDetail.Prefix = DtSampleInfoDetail.Rows[i]["Prefix"].ToString();
                    SampleInfoDetail.Format = DtSampleInfoDetail.Rows[i]["Format"].ToString();
                    SampleInfoDetail.StartNumber = Convert.ToInt32(DtSampleInfoDetail.Rows[i]["StartNumber"]);
                    SampleInfoDetail.Active = Convert.ToBoolean(DtSampleInfoDetail.Rows[i]["Active"]);
                    SampleInfoDetail.SampleID = Convert.ToInt32(DtSampleInfoDetail.Rows[i]["SampleID"]);
                }
                return SampleInfoDetail;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return SampleInfoDetail;
            }
        }
        [WebMethod]
        public static MessageDetail Save(SampleInfoDetail obj)
        {
            MessageDetail MsgDetail = new MessageDetail();
            if (UserSession.CheckSession() == false)
                return null;
            // SampleID 0 means a new record and needs P_Save; any other ID is an update and needs
            // P_Update. A refusal returns an empty MessageName, which is also what the catch
            // returns on failure.
            if (!UserSession.HasRight("Navigation/Labourtary/SampleDetail.aspx", obj.SampleID == 0 ? "P_Save" : "P_Update"))
            {
                MsgDetail.MessageName = "";
                return MsgDetail;
            }
            try
            {
                ParameterList param = new ParameterList();
                string ProName = "Pro_Master_SampleInfoDetail";
                param.Add(new SQLParameter("@SampleID", obj.SampleID));
                // @SampleID is input-output so that the procedure's value can be read back
                // afterwards into MessageID.
                param[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;
                param.Add(new SQLParameter("@SampleName", obj.SampleName));
                param.Add(new SQLParameter("@Container", obj.Container));
                param.Add(new SQLParameter("@Prefix", obj.Prefix));
                param.Add(new SQLParameter("@StartNumber", obj.StartNumber));
                param.Add(new SQLParameter("@Format", obj.Format));
                param.Add(new SQLParameter("@Active", obj.Active));
                param.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                // The action code must match the right checked above: "I" pairs with P_Save and
                // "U" pairs with P_Update.
                if (obj.SampleID == 0)
                    param.Add(new SQLParameter("@Action", "I"));
                else
                    param.Add(new SQLParameter("@Action", "U"));
                ExecuteQuery.ExecuteNonQuery(ProName, param, 0);
                // MessageID takes whatever value the procedure leaves in @SampleID.
                MsgDetail.MessageID = Convert.ToInt32(param[0].ParameterValue);
                if (obj.SampleID == 0) MsgDetail.MessageName = "Save Done";
                else MsgDetail.MessageName = "Modify Done";
                return MsgDetail;
            }
            catch (Exception ex)
            {
                MsgDetail.MessageName = "";
                Common.GlobalMethods.WriteError(ex.Message);
                return MsgDetail;
            }
        }
        [WebMethod]
        public static string CodeAvailable(string Code)
        {
            if (UserSession.CheckSession() == false)
                return null;
            try
            {
                // Null becomes an empty name, and each single quote is doubled so that a name
                // containing an apostrophe stays inside the SQL literal.
                string CodeCount = AlertMessage.Get_details("select count(*) from LabMaster_SampleDetail  with (nolock) where Deleted=0 and SampleName='" + (Code ?? "").Replace("'", "''") + "'");
                // "OK" means a non-deleted sample already uses this name; an empty string means it
                // is free. An error also returns an empty string.
                if (CodeCount == "0")
                    return "";
                else
                    return "OK";
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }
        [WebMethod]
        public static MessageDetail DeleteSampleInfoByID(int ID)
        {
            if (UserSession.CheckSession() == false)
                return null;
            MessageDetail MsgDetail = new MessageDetail();
            // Without the delete right, the caller gets a MessageDetail with no MessageName.
            if (!UserSession.HasRight("Navigation/Labourtary/SampleDetail.aspx", "P_Delete"))
                return MsgDetail;
            try
            {
                string retVal = "";
                // This is a soft delete: the row is kept and flagged Deleted=1, with the modifying
                // user and time recorded. GetSampleInfoDetail then hides the row, but
                // GetSampleInfoByID still returns it.
                AlertMessage.Insert("update LabMaster_SampleDetail set Deleted=1,MAT=getdate(),MBY='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "' where SampleID=" + ID.ToString() + "", out retVal);
                // Success is reported whether or not any row matched the ID.
                MsgDetail.MessageID = 1;
                MsgDetail.MessageName = "Work Done";
                return MsgDetail;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return MsgDetail;
            }
        }
        #endregion
    }
}
