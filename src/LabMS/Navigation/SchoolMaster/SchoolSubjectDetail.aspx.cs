/*
 * Maintains the subject master through a permission-gated page plus page methods that list, fetch,
 * save, soft-delete and code-check rows of OnlineExam_SubjectDetail. Page_Load finds the
 * navigation permission row for the user's role or user ID and writes its save, update, delete and
 * print flags into hidden fields for the client. The write methods also check the matching right
 * on the server through HasRight, and Save chooses P_Save or P_Update by whether SubjectID is 0.
 * Lists and lookups read rows directly, while Save goes through the Pro_SchoolMaster_SubjectDetail
 * procedure.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;

namespace LabMS.Navigation.SchoolMaster
{
    public class SchoolSubjectDetail : System.Web.UI.Page
    {
        protected HiddenField hdfsubjectid;
        protected HiddenField hdfadd;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;

        protected void Page_Load(object sender, EventArgs e)
        {
			if (!Common.GlobalProperties.SessionView()) Response.Redirect(ResolveClientUrl("~/Default.aspx"));
            try
            {
				// A missing or undecodable Navigation value, or one outside the Int16 range,
				// throws and is redirected to the access-denied anchor.
				int ID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable navigationAuthority;
                // UserType 0 is matched by role, and other types by user ID.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                    navigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + ID + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID.ToString());
                else
                    navigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission  with (nolock) where  NavigationID=" + ID + " and UserID=" + Common.GlobalProperties.UserLogin.UserID.ToString());
                // An empty permission table throws in SetPermissionDetail, which also ends at the
                // access-denied redirect.
                SetPermissionDetail(navigationAuthority);
            }
            catch (Exception ex)
            {
				Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Copies the first permission row's flags into the hidden fields; any error is logged and
        /// rethrown to Page_Load.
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
                throw;
            }
        }
        [System.Web.Services.WebMethod]
        public static string DeleteSubjectByID(int ID)
        {
			if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
			// Without the delete right, the call returns an empty string and nothing is changed.
			if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/SchoolMaster/SchoolSubjectDetail.aspx", "P_Delete")) return "";
			try
            {
                string msg = "";
                // Performs a soft delete that stamps MAT and MBY. A subject still used by any
                // non-deleted OnlineExam_ClassSubjectDetail row matches no row and stays as it is.
                // Whatever text Insert puts in msg is returned to the client.
                VeltaVex.AlertMessage.Insert("update OnlineExam_SubjectDetail set Deleted=1, MAT=getdate(),MBY='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "' where SubjectID='" + ID.ToString() + "' and SubjectID not in (select SubjectID from OnlineExam_ClassSubjectDetail where Deleted=0)", out msg);
                return msg;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return "";
            }
        }
        [System.Web.Services.WebMethod]
        public static AppCode.BO.SchoolMasterDetailInfoList GetSubjectDetail()
        {
			if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
			AppCode.BO.SchoolMasterDetailInfoList Detail = new AppCode.BO.SchoolMasterDetailInfoList();
            try
            {
                // Deleted rows are left out; inactive ones are still listed with their Active
                // flag.
                string sql = "select * from OnlineExam_SubjectDetail with (nolock) where Deleted=0";
                DataTable dtData = VeltaVex.AlertMessage.FillDataTable(sql);
                for (int i = 0; i < dtData.Rows.Count; i++)
                {
                    AppCode.BO.SchoolMasterDetailInfo obj = new AppCode.BO.SchoolMasterDetailInfo();
                    obj.SubjectCode = dtData.Rows[i]["Code"].ToString();
                    obj.SubjectName = dtData.Rows[i]["SubjectName"].ToString();
                    obj.Active = Convert.ToBoolean(dtData.Rows[i]["Active"]);
                    obj.SubjectID = Convert.ToInt32(dtData.Rows[i]["SubjectID"]);
                    Detail.Add(obj);
                }
                return Detail;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return Detail;
            }
        }
        [System.Web.Services.WebMethod]
        public static AppCode.BO.SchoolMasterDetailInfo GetSubjectByID(int ID)
        {
			if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
			AppCode.BO.SchoolMasterDetailInfo Detail = new AppCode.BO.SchoolMasterDetailInfo();
            try
            {
                // There is no Deleted filter here, so a soft-deleted subject can still be loaded;
                // an unknown ID returns the default object with SubjectID 0.
                string sql = "select * from OnlineExam_SubjectDetail with (nolock) where SubjectID=" + ID.ToString();
                DataTable dtData = VeltaVex.AlertMessage.FillDataTable(sql);
                for (int i = 0; i < dtData.Rows.Count; i++)
                {
                    Detail.SubjectCode = dtData.Rows[i]["Code"].ToString();
                    Detail.SubjectName = dtData.Rows[i]["SubjectName"].ToString();
                    Detail.Active = Convert.ToBoolean(dtData.Rows[i]["Active"]);
                    Detail.SubjectID = Convert.ToInt32(dtData.Rows[i]["SubjectID"]);
                }
                return Detail;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return Detail;
            }
        }
        [System.Web.Services.WebMethod]
        public static AppCode.BO.MessageDetail Save(AppCode.BO.SchoolMasterDetailInfo obj)
        {
            AppCode.BO.MessageDetail Message = new AppCode.BO.MessageDetail();
			if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
			// SubjectID 0 means a new subject and needs P_Save, while any other ID is an update
			// and needs P_Update. A refusal returns an empty MessageName, the same as a failed
			// save.
			if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/SchoolMaster/SchoolSubjectDetail.aspx", obj.SubjectID == 0 ? "P_Save" : "P_Update"))
			{
				Message.MessageName = "";
				return Message;
			}
			try
            {
                Database.Common.ParameterList parameterlist = new Database.Common.ParameterList();
                string spName = "Pro_SchoolMaster_SubjectDetail";
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@SubjectID", ParameterValue = obj.SubjectID });
                // InputOutput lets the procedure return the subject ID, which is new on insert,
                // into MessageID.
                parameterlist[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@Code", ParameterValue = obj.SubjectCode });
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@SubjectName", ParameterValue = obj.SubjectName });
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@Active", ParameterValue = obj.Active });
                parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@LoginID", ParameterValue = Common.GlobalProperties.UserLogin.UserID });
               
                if (obj.SubjectID == 0)
                    parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@Action", ParameterValue = "I" });
                else
                    parameterlist.Add(new Database.Common.SQLParameter() { ParameterName = "@Action", ParameterValue = "U" });
				Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(spName, parameterlist, 0);
                Message.MessageID = Convert.ToInt32(parameterlist[0].ParameterValue);
                if (obj.SubjectID == 0)
                    Message.MessageName = "Save Done";
                else
                    Message.MessageName = "Modify Done";
                return Message;
            }
            catch (Exception ex)
            {
                // An empty MessageName marks failure to the client.
                Message.MessageName = "";
                Common.GlobalMethods.WriteError(ex.Message);
                return Message;
            }
        }
        [System.Web.Services.WebMethod]
        public static string CodeExist(string Code)
        {
			if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
			try
            {
                // Counts every row with this code, deleted ones included; quotes are doubled, and
                // a null code searches for an empty one.
                string sql = VeltaVex.AlertMessage.Get_details("select count(*) from OnlineExam_SubjectDetail with (nolock) where Code='" + (Code ?? "").Replace("'", "''") + "'");
                // An empty string means the code is unused and 'OK' means it is taken; a failed
                // query also returns an empty string.
                if (sql == "0")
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
    }
}
