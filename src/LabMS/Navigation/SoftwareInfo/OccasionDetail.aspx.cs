/*
 * Backs the occasion maintenance page. Page_Load decodes the Navigation query value and looks up
 * the user's permission row, by role for admins and by user ID for everyone else. It copies the
 * save, update, delete and print flags into hidden fields, and any failure sends the user to the
 * access-denied anchor. Four static web methods serve the page's calls: list all occasions, fetch
 * one by CID, insert or update through a stored procedure, and soft-delete. Each web method
 * returns null when the session check fails, and the write methods also check the page right for
 * their operation.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Globalization;

namespace LabMS.Navigation.SoftwareInfo
{
    public partial class OccasionDetail : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Response.Redirect with a single argument ends the response, so without a session
            // nothing below runs.
            if (!Common.GlobalProperties.SessionView()) Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                // A missing Navigation value, any exception from decoding, or a number outside the
                // Int16 range (40000, for example) throws here. The catch then sends the user to
                // the access-denied anchor.
                int Navigation = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable dtPermission;
                // Admins are matched on the permissions of their role; every other user type is
                // matched on permissions stored for the user ID itself.
                if (Common.GlobalProperties.UserLogin.UserType == Common.UserType.Admin)
                    dtPermission = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + Navigation.ToString() + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID.ToString() + "");
                else
                    dtPermission = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + Navigation.ToString() + " and UserID=" + Common.GlobalProperties.UserLogin.UserID.ToString() + "");

                // An empty permission table makes SetPermissionDetail throw, so a user with no row
                // for this navigation also ends on the access-denied redirect.
                SetPermissionDetail(dtPermission);
            }
            catch (Exception)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Copies the four permission columns of the first row into hidden fields as text so the
        /// rendered page carries them; any further rows are ignored. A table with no rows throws,
        /// and that exception is logged here.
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

                Common.GlobalMethods.WriteError(ex.Message);
                // Rethrowing lets Page_Load redirect; swallowing the exception would let the page
                // render with the flags unset.
                throw;
            }
        }

        #region Web Method

        /// <summary>
        /// Returns every row of the occasion grid view as a list. On any failure the error is
        /// logged and only the rows converted so far are returned. For example, a database null in
        /// FDate, Active or CID cuts the list short instead of raising an error to the caller.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.OccasionInfoDetailList GetOccasionDetail()
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            AppCode.BO.OccasionInfoDetailList OccasionList = new AppCode.BO.OccasionInfoDetailList();
            DataTable dt = null;
            try
            {
                string Query = "select * from View_GridOccasionDetail with (nolock)";

                dt = VeltaVex.AlertMessage.FillDataTable(Query);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    AppCode.BO.OccasionInfoDetail obj = new AppCode.BO.OccasionInfoDetail();

                    // The date is written as two-digit day, two-digit month and four-digit year,
                    // the same pattern Save parses back, so day 5 of month 3 starts as 05/03.
                    obj.FDate = Convert.ToDateTime(dt.Rows[i]["FDate"]).ToString("dd/MM/yyyy");
                    obj.Occasion = dt.Rows[i]["Occasion"].ToString();
                    obj.Detail = dt.Rows[i]["Detail"].ToString();
                    obj.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    obj.CID = Convert.ToInt32(dt.Rows[i]["CID"]);

                    OccasionList.Add(obj);

                }


                return OccasionList;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return OccasionList;
            }
        }
        /// <summary>
        /// Fetches the occasion whose CID equals ID. Every matching row is written into the same
        /// object, so with several matches the last one wins, and with none the caller gets an
        /// object holding only its defaults. Failures are logged and the object is returned as far
        /// as it was filled.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.OccasionInfoDetail GetOccasionByID(int ID)
        {

            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            AppCode.BO.OccasionInfoDetail Occasion = new AppCode.BO.OccasionInfoDetail();
            DataTable dt = null;
            try
            {
                string Query = "select * from View_GridOccasionDetail with (nolock) where CID=" + ID.ToString() + "";

                dt = VeltaVex.AlertMessage.FillDataTable(Query);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    Occasion.FDate = Convert.ToDateTime(dt.Rows[i]["FDate"]).ToString("dd/MM/yyyy");
                    Occasion.Occasion = dt.Rows[i]["Occasion"].ToString();
                    Occasion.Detail = dt.Rows[i]["Detail"].ToString();
                    Occasion.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    Occasion.CID = Convert.ToInt32(dt.Rows[i]["CID"]);
                }

                return Occasion;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return Occasion;
            }
        }

        /// <summary>
        /// Inserts when obj.CID is 0 and updates otherwise. A missing session returns null. A
        /// missing right and any failure both return an empty MessageName, so the message text
        /// cannot tell them apart.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.MessageDetail Save(AppCode.BO.OccasionInfoDetail obj)
        {
            AppCode.BO.MessageDetail md = new AppCode.BO.MessageDetail();

            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            // The right checked follows the operation: P_Save for a new record (CID 0) and
            // P_Update for an existing one.
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/SoftwareInfo/OccasionDetail.aspx", obj.CID == 0 ? "P_Save" : "P_Update"))
            {
                md.MessageName = "";
                return md;
            }
            try
            {
                Database.Common.ParameterList param = new Database.Common.ParameterList();
                string proceduereName = "Pro_Master_OccasionDetail";
                param.Add(new Database.Common.SQLParameter("@CID", obj.CID));
                // @CID must stay the first parameter. It is made InputOutput so the procedure can
                // hand a value back, and that value is read through param[0] after execution.
                param[0].ParameterDirection = ParameterDirection.InputOutput;
                // FDate must arrive in dd/MM/yyyy form. Any other form throws FormatException here
                // and ends in the catch with an empty MessageName.
                param.Add(new Database.Common.SQLParameter("@FDate", DateTime.ParseExact(obj.FDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                param.Add(new Database.Common.SQLParameter("@Occasion", obj.Occasion));
                param.Add(new Database.Common.SQLParameter("@Detail", obj.Detail));
                param.Add(new Database.Common.SQLParameter("@Active", obj.Active));
                param.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                if (obj.CID == 0)
                    param.Add(new Database.Common.SQLParameter("@Action", "I"));
                else
                    param.Add(new Database.Common.SQLParameter("@Action", "U"));

                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(proceduereName, param, (int)Database.CommonExecution.ExecutionType.Stored_Procedure);

                // MessageID carries whatever value the procedure left in @CID.
                md.MessageID = Convert.ToInt32(param[0].ParameterValue);

                if (obj.CID == 0)
                    md.MessageName = "Save Done";
                else
                    md.MessageName = "Modify Done";

                return md;
            }
            catch (Exception ex)
            {
                md.MessageName = "";
                Common.GlobalMethods.WriteError(ex.Message);
                return md;
            }
        }

        /// <summary>
        /// Soft-deletes an occasion by setting Deleted, the modification time and the modifying
        /// user on the row with the given CID. Without P_Delete it returns a message with MessageID
        /// and MessageName still at their defaults. Otherwise it reports MessageID 1 and Work Done
        /// whenever the update throws nothing, even when no row has that CID, because str is never
        /// read.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.MessageDetail DeleteOccasion(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            AppCode.BO.MessageDetail messageDetail = new AppCode.BO.MessageDetail();
            string str = string.Empty;
            try
            {
                if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/SoftwareInfo/OccasionDetail.aspx", "P_Delete")) return messageDetail;
                VeltaVex.AlertMessage.Insert("update Occation_OccationDetail set Deleted=1,MAT=getdate(),MBY='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "' where CID=" + ID.ToString() + "", out str);
                messageDetail.MessageID = 1;
                messageDetail.MessageName = "Work Done";

                return messageDetail;
            }
            catch (Exception ex)
            {
                // A failure is logged and gives back the same unset message as a missing right.
                Common.GlobalMethods.WriteError(ex.Message);
                return messageDetail;
            }
        }
        #endregion



    }
}
