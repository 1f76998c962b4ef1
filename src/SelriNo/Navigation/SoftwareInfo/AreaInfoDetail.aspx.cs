/*
 * Backs a page for maintaining areas, each tied to a city. Page_Load sends users without a session
 * view to Default.aspx and decodes the Navigation query value into a NavigationID. It then loads
 * the matching permission row for the user's role or user ID and copies its save, update, delete
 * and print flags into hidden fields for client script. The static page methods list, read, save
 * and soft-delete areas and fill the city dropdown. Save and DeleteAreaByID also check the same
 * rights on the server through HasRight, using this page's path.
 */
using System;
using System.Data.SqlTypes;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace SelriNo.Navigation.SoftwareInfo
{
    public partial class AreaInfoDetail : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Response.Redirect with one argument ends the response here, so the rest of Page_Load
            // does not run for a user without a session view.
            if (!Common.GlobalProperties.SessionView()) Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                // Any failure here, such as a missing Navigation value, text that does not decode,
                // or a number outside the Int16 range, drops to the catch and redirects to the
                // AccessDenied anchor.
                int NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                System.Data.DataTable dt;
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                    dt = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID.ToString() + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID.ToString());
                else
                    dt = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID.ToString() + " and UserID=" + Common.GlobalProperties.UserLogin.UserID.ToString());
                SetPermissionDetail(dt); ;
            }
            catch (Exception)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Reads only the first permission row. With no row, Rows[0] throws and the error is logged
        /// and rethrown, so Page_Load's catch redirects to AccessDenied rather than showing the
        /// page without permission flags.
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
            catch (Exception exc)
            {
                Common.GlobalMethods.WriteError(exc.Message);
                throw;
            }
        }
        #region methods

        /// <summary>
        /// Lists every row of the area grid view with its city, for the page's table.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.AreaDetailList GetAreaDetail()
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            AppCode.BO.AreaDetailList cols = new AppCode.BO.AreaDetailList();
            try
            {
                string _SQL = "select * from View_GridAreaDetail with (nolock)";
                System.Data.DataTable dt = VeltaVex.AlertMessage.FillDataTable(_SQL);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    AppCode.BO.AreaDetail obj = new AppCode.BO.AreaDetail();
                    obj.CityName = dt.Rows[i]["City"].ToString();
                    obj.AreaName = dt.Rows[i]["Area"].ToString();
                    obj.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    obj.CityID = Convert.ToInt32(dt.Rows[i]["CityID"]);
                    obj.AreaID = Convert.ToInt32(dt.Rows[i]["AreaID"]);
                    cols.Add(obj);
                }
                return cols;
            }
            catch (Exception exc)
            {
                Common.GlobalMethods.WriteError(exc.Message);
                return cols;
            }
        }
        /// <summary>
        /// Copies the row for one AreaID. When none matches, the new object goes back with its
        /// default values; when several match, the last one wins.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.AreaDetail GetAreaByID(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            AppCode.BO.AreaDetail obj = new AppCode.BO.AreaDetail();
            try
            {
                string _SQL = "select * from View_GridAreaDetail with (nolock) where AreaID=" + ID.ToString();
                System.Data.DataTable dt = VeltaVex.AlertMessage.FillDataTable(_SQL);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    obj.CityName = dt.Rows[i]["City"].ToString();
                    obj.AreaName = dt.Rows[i]["Area"].ToString();
                    obj.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    obj.CityID = Convert.ToInt32(dt.Rows[i]["CityID"]);
                    obj.AreaID = Convert.ToInt32(dt.Rows[i]["AreaID"]);
                }
                return obj;
            }
            catch (Exception exc)
            {
                Common.GlobalMethods.WriteError(exc.Message);
                return obj;
            }
        }
        [System.Web.Services.WebMethod]
        public static AppCode.BO.MessageDetail Save(AppCode.BO.AreaDetail obj)
        {
            AppCode.BO.MessageDetail msg = new AppCode.BO.MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            // An AreaID of 0 means a new area, so it needs P_Save; any other ID is an update and
            // needs P_Update. Without the right, the reply carries an empty MessageName.
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/SoftwareInfo/AreaInfoDetail.aspx", obj.AreaID == 0 ? "P_Save" : "P_Update"))
            {
                msg.MessageName = "";
                return msg;
            }
            try
            {
                    string _SP = "Pro_Master_AreaDetail";
                    Database.Common.ParameterList _ParameterList = new Database.Common.ParameterList();
                    _ParameterList.Add(new Database.Common.SQLParameter("@AreaID", obj.AreaID));
                    // @AreaID goes in as InputOutput so the value the procedure returns can be
                    // read back after the call.
                    _ParameterList[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;
                    _ParameterList.Add(new Database.Common.SQLParameter("@CityID", obj.CityID));
                    _ParameterList.Add(new Database.Common.SQLParameter("@AreaName", obj.AreaName));
                    _ParameterList.Add(new Database.Common.SQLParameter("@Active", obj.Active));
                    _ParameterList.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                    // The same AreaID test picks the procedure's action: "I" for 0, "U" otherwise.
                    if (obj.AreaID == 0)
                        _ParameterList.Add(new Database.Common.SQLParameter("@Action", "I"));
                    else
                        _ParameterList.Add(new Database.Common.SQLParameter("@Action", "U"));
                    Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(_SP, _ParameterList, 0);
                    // MessageID takes whatever value the procedure left in @AreaID after
                    // executing.
                    msg.MessageID = Convert.ToInt32(_ParameterList[0].ParameterValue);
                    if (obj.AreaID == 0)
                        msg.MessageName = "Save Done";
                    else
                        msg.MessageName = "Modify Done";
                return msg;
            }
            catch (Exception)
            {
                // A failed save is reported with an empty MessageName and is not logged.
                msg.MessageName = "";
                return msg;
            }
        }
        /// <summary>
        /// Fills the city dropdown with all active, non-deleted cities when BindFor is "ddlcity". A
        /// lapsed session or any other BindFor gives an empty list, not null, and no "Choose" entry
        /// is added.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.CityDetailList BindComboBox(string BindFor)
        {
            AppCode.BO.CityDetailList cols = new AppCode.BO.CityDetailList();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return cols;

            if (BindFor == "ddlcity")
            {
                string _SQL = "select * from Master_CityDetail with (nolock) where Active='1' and Deleted=0";
                System.Data.DataTable dt = VeltaVex.AlertMessage.FillDataTable(_SQL);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    AppCode.BO.CityDetail obj = new AppCode.BO.CityDetail();
                    obj.CityName = dt.Rows[i]["City"].ToString();
                    obj.CityID = Convert.ToInt32(dt.Rows[i]["CityID"]);
                    cols.Add(obj);
                }
            }
            return cols;
        }
        [System.Web.Services.WebMethod]
        public static AppCode.BO.MessageDetail DeleteAreaByID(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            AppCode.BO.MessageDetail mst = new AppCode.BO.MessageDetail();
            // Without P_Delete, the reply is a MessageDetail left at its defaults.
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/SoftwareInfo/AreaInfoDetail.aspx", "P_Delete")) return mst;
            try
            {
                string _SQL1 = "";
                // Deletion is soft: the row stays, with Deleted set to 1 and the modifying user
                // and time stored, so queries filtering on Deleted=0 no longer see it. The reply
                // reports MessageID 1 even when no row has that AreaID.
                VeltaVex.AlertMessage.Insert("update Master_AreaDetail set Deleted=1,MAT=getdate(),MBY='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "' where AreaID=" + ID.ToString(), out _SQL1);
                        mst.MessageID = 1;
                        mst.MessageName = "Work Done";
                return mst;
            }
            catch (Exception exc)
            {
                Common.GlobalMethods.WriteError(exc.Message);
                return mst;
            }
        }
        #endregion
    }
}
