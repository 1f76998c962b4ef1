/*
 * Serves a page for maintaining clients and the centres they belong to. On load it decodes the
 * navigation ID from the query string, reads the matching permission row for the logged-in role or
 * user, and copies the save, update, delete and print flags into hidden fields for the page
 * script. The static web methods then answer script calls directly, without view state. They read
 * client rows from View_GridClientDetailList, fill the centre drop-down, test whether a client
 * code is taken, save through a stored procedure and soft-delete by flag. Each web method checks
 * the session before touching the database and returns null when it has lapsed.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Data;

using Security;
using Security.BusinessLogic.UserAccess;
using Common;
using AppCode.BO;


namespace LabMS.Navigation.SoftwareInfo
{
    public class ClientDetail : System.Web.UI.Page
    {
        protected HiddenField hdfclientid;
        /// <summary>
        /// These four hidden fields carry the permission flags that SetPermissionDetail writes;
        /// they are set only when Page_Load finds a permission row.
        /// </summary>
        protected HiddenField hdfadd;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;

        protected void Page_Load(object sender, EventArgs e)
        {

            // Response.Redirect with one argument ends the response, so without a session the
            // permission lookup below never runs; this call sits outside the try, so its end is
            // not turned into the access-denied redirect.
            if (!GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));

            try
            {
                // A missing Navigation value makes ToString throw NullReferenceException, and a
                // decoded value above 32767 makes Convert.ToInt16 overflow; the catch below turns
                // either into the access-denied redirect.
                int NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));

                DataTable authority;
                // Users of the role type are matched on their RoleID, all others on their own
                // UserID, so one navigation can carry different flags per role or per user.
                if (GlobalProperties.UserLogin.UserType == (int)UserType.WithRole)
                    authority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID.ToString() + " and RoleID=" + GlobalProperties.UserLogin.RoleID.ToString());
                else
                    authority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID.ToString() + " and UserID=" + GlobalProperties.UserLogin.UserID.ToString());

                // If no permission row came back, SetPermissionDetail rethrows, and the catch
                // sends the user to the AccessDenied anchor of the start page.
                SetPermissionDetail(authority);
            }
            catch (Exception)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }

        }
        /// <summary>
        /// Reads only the first row. An empty table makes Rows[0] throw, which is logged and
        /// rethrown for Page_Load to handle. Each flag is stored as its ToString text: a boolean
        /// column gives "True" or "False", and DBNull gives an empty string.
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


        #region WebServices
        /// <summary>
        /// A positive ID limits the result to one centre's clients; zero or a negative ID returns
        /// every row in the view. On any error the message is logged and the rows converted so far
        /// are returned, so the caller may get a partial list instead of an exception.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static CentreClientDetailList GetClientDetail(int ID)
        {
            if (!UserSession.CheckSession())
            { return null; }
            else
            {
                CentreClientDetailList CntrList = new CentreClientDetailList();
                try
                {
                    string strSql = "";
                    if (ID > 0)
                        strSql = "select * from View_GridClientDetailList with (nolock) where CentreID=" + ID.ToString();
                    else
                        strSql = "select * from View_GridClientDetailList with (nolock)";

                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(strSql);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        CentreClientDetail centreInfoDetail = new CentreClientDetail();
                        // ClientID is parsed from text, so a DBNull (empty text) throws
                        // FormatException and ends the loop at that row.
                        centreInfoDetail.ClientID = Convert.ToInt32(dt.Rows[i]["ClientID"].ToString());
                        centreInfoDetail.ClientCode = dt.Rows[i]["ClientCode"].ToString();
                        centreInfoDetail.ClientName = dt.Rows[i]["ClientName"].ToString();
                        centreInfoDetail.CentreName = dt.Rows[i]["CentreName"].ToString();
                        // The text must parse as True or False in any case. Text such as "1"
                        // throws FormatException.
                        centreInfoDetail.Active = Convert.ToBoolean(dt.Rows[i]["IsActive"].ToString());
                        CntrList.Add(centreInfoDetail);
                    }

                    return CntrList;

                }
                catch (Exception ex)
                {
                    GlobalMethods.WriteError(ex.Message);
                    return CntrList;
                }
            }
        }
        /// <summary>
        /// Looks up a single client by ClientID. The loop overwrites one object, so the last row
        /// wins. With no row the caller gets a default-constructed object rather than null, and an
        /// error returns whatever fields were set before it.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static CentreClientDetail GetClientDetailByID(int ID)
        {
            if (!UserSession.CheckSession())
            { return null; }
            else
            {
                CentreClientDetail InfoDetail = new CentreClientDetail();
                try
                {
                    string strSql = "select * from View_GridClientDetailList  with (nolock) where ClientID=" + ID.ToString();
                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(strSql);


                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        InfoDetail.ClientCode = dt.Rows[i]["ClientCode"].ToString();
                        InfoDetail.ClientName = dt.Rows[i]["ClientName"].ToString();
                        // These values are converted directly rather than through text, so a
                        // DBNull here throws InvalidCastException instead of FormatException.
                        InfoDetail.CentreID = Convert.ToInt32(dt.Rows[i]["CentreID"]);
                        InfoDetail.ClientID = Convert.ToInt32(dt.Rows[i]["ClientID"]);
                        InfoDetail.Active = Convert.ToBoolean(dt.Rows[i]["IsActive"].ToString());
                    }

                    return InfoDetail;

                }
                catch (Exception ex)
                {
                    GlobalMethods.WriteError(ex.Message);
                    return InfoDetail;
                }
            }
        }
        [System.Web.Services.WebMethod]
        public static MessageDetail Save(CentreClientDetail obj)
        {
            MessageDetail message = new MessageDetail();
            if (!UserSession.CheckSession())
            { return null; }
            else
            {

                if (!UserSession.HasRight("Navigation/SoftwareInfo/ClientDetail.aspx", obj.ClientID == 0 ? "P_Save" : "P_Update"))
                {
                    message.MessageName = "";
                    return message;
                }
                try
                {

                    Database.Common.ParameterList objParam = new Database.Common.ParameterList();
                    string sSQl = "Pro_Master_MasterClientDetail";
                    objParam.Add(new Database.Common.SQLParameter("@ClientID", obj.ClientID));
                    objParam[0].ParameterDirection = ParameterDirection.InputOutput;
                    objParam.Add(new Database.Common.SQLParameter("@CentreID", obj.CentreID));
                    objParam.Add(new Database.Common.SQLParameter("@ClientCode", obj.ClientCode));
                    objParam.Add(new Database.Common.SQLParameter("@ClientName", obj.ClientName));
                    objParam.Add(new Database.Common.SQLParameter("@Active", obj.Active));
                    // The login ID comes from the server session, not from the posted object, so
                    // the client cannot choose it.
                    objParam.Add(new Database.Common.SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                    if (obj.ClientID == 0)
                        objParam.Add(new Database.Common.SQLParameter("@Action", "I"));
                    else
                        objParam.Add(new Database.Common.SQLParameter("@Action", "U"));

                    Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(sSQl, objParam);

                    // Whatever the procedure leaves in @ClientID becomes MessageID. For an update
                    // this is typically the same ID that was sent.
                    message.MessageID = Convert.ToInt32(objParam[0].ParameterValue);
                    if (obj.ClientID == 0)
                        message.MessageName = "Save Done";
                    else
                        message.MessageName = "Modify Done";
                    return message;
                }
                catch (Exception ex)
                {
                    message.MessageName = "";
                    GlobalMethods.WriteError(ex.Message);
                    return message;
                }
            }
        }
        /// <summary>
        /// Only the "ddlcentre" key is served; any other key returns null. The query keeps centres
        /// that are active, not deleted, and granted to the current user with Status=1.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object BindComboBox(string BindFor)
        {
            if (!UserSession.CheckSession())
            { return null; }
            else if (BindFor == "ddlcentre")
            {
                CentreInfoDetailList ML3 = new CentreInfoDetailList();
                string sqlCmd = "select * from Company_CentreDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "' and Status=1) and  Active=1 and Deleted=0";
                DataTable table = VeltaVex.AlertMessage.FillDataTable(sqlCmd);
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    CentreInfoDetail Detail = new CentreInfoDetail();
                    Detail.CentreID = Convert.ToInt32(table.Rows[i]["CentreID"]);
                    Detail.CentreName = table.Rows[i]["CentreName"].ToString();
                    ML3.Add(Detail);
                }

                // The placeholder with CentreID 0 goes to index 0, so the list is never empty and
                // real centres start at index 1.
                var choose = new CentreInfoDetail { CentreID = 0, CentreName = "choose" };
                ML3.Insert(0, choose);

                return ML3;
            }
            else
                return null;
        }
        [System.Web.Services.WebMethod]
        public static string CodeExist(string Code)
        {
            if (!UserSession.CheckSession())
            { return null; }
            else
            {
                try
                {
                    // Quotes are doubled so a code such as O'B matches literally, and a null code
                    // is searched as empty. The count has no deleted-flag filter, so a
                    // soft-deleted client still holds its code. The method returns "OK" when the
                    // count text is not "0", and "" otherwise or on error.
                    string result = VeltaVex.AlertMessage.Get_details("select count(*) from Company_ClientDetail with (nolock) where ClientCode='" + (Code ?? "").Replace("'", "''") + "'");
                    if (result == "0")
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
        }
        [System.Web.Services.WebMethod]
        public static string DeleteDetailListByID(int ID)
        {
            if (!UserSession.CheckSession())
            { return null; }
            else
            {
                if (!UserSession.HasRight("Navigation/SoftwareInfo/ClientDetail.aspx", "P_Delete"))
                    return "";
                try
                {
                    string OUTPUT = "";
                    // This is a soft delete. The row stays, IsDeleted becomes 1, and MAT and MBY
                    // receive the server time and the current user ID. The OUTPUT text from Insert
                    // is passed back unchanged, while a missing right or an error gives "".
                    VeltaVex.AlertMessage.Insert("update Company_ClientDetail set IsDeleted=1, MAT=getdate(),MBY='" + GlobalProperties.UserLogin.UserID.ToString() + "' where ClientID='" + ID.ToString() + "'", out OUTPUT);
                    return OUTPUT;
                }
                catch (Exception ex)
                {
                    Common.GlobalMethods.WriteError(ex.Message);
                    return "";
                }
            }
        }
        #endregion

    }
}
