/*
 * Imports multiple-choice questions from an uploaded Excel sheet into a chosen paper set, and
 * lists the questions already stored for a set. Page_Load and SetPermissionDetail check the
 * session and copy the page's permission flags into hidden fields. For an import, SaveData
 * resolves the file name inside the UploadDataFromExcel folder through GetUploadFilePath and reads
 * the named sheet over OLE DB into a DataTable. It passes that table to SaveQuestion, which calls
 * the insert procedure once per row, and deletes the file only when that save reports success.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security;
using AppCode.BO;
using System.Data;
using System.Data.SqlClient;
using System.Net.Mime;
using System.Data.OleDb;
using System.IO;



namespace LabMS.Navigation.SchoolMaster
{
    public partial class SchoolQuestionuploadDetail : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            // A request without a session is redirected to the start page, and the redirect ends
            // the response.
            if (!Common.GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                // Any failure from here on, such as a missing Navigation key or no permission row,
                // lands in the catch and redirects to the access-denied anchor.
                int NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable dtRight;
                if (Common.GlobalProperties.UserLogin.UserType == 0) //Role Wise
                    dtRight = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID);
                else //User Wise
                    dtRight = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID + " and UserID=" + Common.GlobalProperties.UserLogin.UserID);

                SetPermissionDetail(dtRight);
            }
            catch (Exception)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Copies the first permission row's four flags into hidden fields; an empty table throws,
        /// the error is logged, and the rethrow reaches Page_Load.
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
            catch (Exception EX)
            {

                Common.GlobalMethods.WriteError(EX.Message);
                throw;
            }
        }


        /// <summary>
        /// Lists the active, undeleted questions of one paper set with their five options, their
        /// answer, and OrderNo as SNO. The query has no ORDER BY, so row order is whatever the
        /// database returns. Null means no session, and an error returns the rows built so far.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static SchoolMasterDetailInfoList GetQuestionDetail(int SetID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            SchoolMasterDetailInfoList list = new SchoolMasterDetailInfoList();
            try
            {
                string query = "select * from OnlineExam_QuestionPaper with (nolock) where PaperSetID='" + SetID + "' and Deleted=0 and Active=1";

                DataTable dt = VeltaVex.AlertMessage.FillDataTable(query);
                for (int i = 0; i <= dt.Rows.Count - 1; i++)
                {
                    var data = new SchoolMasterDetailInfo();
                    data.Question = dt.Rows[i]["Question"].ToString();
                    data.Option1 = dt.Rows[i]["Option1"].ToString();
                    data.Option2 = dt.Rows[i]["Option2"].ToString();
                    data.Option3 = dt.Rows[i]["Option3"].ToString();
                    data.Option4 = dt.Rows[i]["Option4"].ToString();
                    data.Option5 = dt.Rows[i]["Option5"].ToString();
                    data.Answer = dt.Rows[i]["Answer"].ToString();
                    data.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    data.QuestionID = Convert.ToInt32(dt.Rows[i]["QuestionID"]);
                    data.SNO = Convert.ToInt32(dt.Rows[i]["OrderNo"]);
                    list.Add(data);
                }
                return list;
            }
            catch (Exception EX)
            {

                Common.GlobalMethods.WriteError(EX.Message);
                return list;
            }
        }

        /// <summary>
        /// Only ddlpaperset is handled, listing every row of the paper-set view by name and ID; any
        /// other BindFor, or a missing session, gives an empty list.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static HeadDetailList BindComboBox(string BindFor)
        {
            HeadDetailList headdetailList = new HeadDetailList();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return headdetailList;

            if (BindFor == "ddlpaperset")
            {
                string query = "select * from View_OnlineExamPaperSetDetail with (nolock)";

                DataTable dt = VeltaVex.AlertMessage.FillDataTable(query);
                for (int i = 0; i <= dt.Rows.Count - 1; i++)
                {
                    var headdetail = new HeadDetail();
                    headdetail.HeadName = dt.Rows[i]["PaperSetName"].ToString();
                    headdetail.HeadID = Convert.ToInt32(dt.Rows[i]["PaperSetID"]);
                    headdetailList.Add(headdetail);
                }
            }

            return headdetailList;
        }

        /// <summary>
        /// Returns object because the reply differs by outcome. It is null without a session, and a
        /// MessageDetail reading OK when FileName is empty, is not .xls or .xlsx, or resolves
        /// outside the upload folder. A failed SaveQuestion result is passed back, a successful
        /// import returns an empty string, and an error returns a MessageDetail holding the
        /// exception text.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object SaveData(string FileName, string tablename,int SetID)
        {
            var message = new MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            try
            {

                message.MessageID = 0;
                message.MessageName = "OK";
                string extension = "";
                if (FileName != "")
                {

                    extension = Path.GetExtension(FileName);
                    if (extension.ToLower().Equals(".xls") || extension.ToLower().Equals(".xlsx"))
                    {
                        string Xlsconstring = "";
                        // The provider follows the extension: an exact .xls uses Jet 4.0 with
                        // Excel 8.0, and the other accepted files use ACE 12.0 with Excel 12.0.
                        if (extension == ".xls")
                            Xlsconstring = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Extended Properties=Excel 8.0;";
                        else
                            Xlsconstring = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Extended Properties=Excel 12.0;";
                        // A name that leads outside the UploadDataFromExcel folder gives null, and
                        // the default OK reply is returned without opening anything.
                        string filePath = GetUploadFilePath(HttpContext.Current.Server.MapPath("~/UploadDataFromExcel/"), FileName);
                        if (filePath == null)
                            return message;
                        string constr = string.Format(Xlsconstring, filePath);
                        OleDbConnection connection = new OleDbConnection(constr);
                        DataSet ds;
                        OleDbDataAdapter oda;

                        // Any ] in the sheet name is doubled so the whole name stays one bracketed
                        // identifier; Sheet1$ becomes SELECT * from [Sheet1$].
                        var query = "SELECT * from [" + (tablename ?? "").Replace("]", "]]") + "]";
                        oda = new OleDbDataAdapter(query, connection);
                        ds = new DataSet();
                        oda.Fill(ds);
                        connection.Close();
                        // Only the first table of the DataSet is passed on. With the provider's
                        // default header handling, the sheet's first row supplies the column names
                        // SaveQuestion looks up.
                        DataTable items = ds.Tables[0];

                        var result = SaveQuestion(items, SetID);
                        // The uploaded file is deleted only after SaveQuestion reports Save Done;
                        // null or an empty MessageName returns that result and leaves the file in
                        // place.
                        if (result == null || string.IsNullOrEmpty(result.MessageName))
                            return result;
                        File.Delete(filePath);
                        return "";
                    }

                    return message;

                }
                return message;
            }
            catch (Exception EX)
            {
                Common.GlobalMethods.WriteError(EX.Message);
                message.MessageName = EX.Message;
                return message;
            }
        }

        /// <summary>
        /// Returns the full path of fileName inside folder, or null when it resolves elsewhere. The
        /// root gets a trailing separator so the prefix test is exact: with root C:\site\Upload\,
        /// ..\web.config resolves to C:\site\web.config and is rejected, and a sibling
        /// C:\site\Upload2\x cannot match. The test ignores case.
        /// </summary>
        private static string GetUploadFilePath(string folder, string fileName)
        {
            string root = Path.GetFullPath(folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(root, fileName));
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
        }

        /// <summary>
        /// Calls the insert procedure once per DataTable row with the given SetID and Active true.
        /// SRNO, QuestionName, OptionA to OptionC and AnswerKey must exist as columns. If one is
        /// missing, the error is logged, an empty MessageName is returned, and rows inserted before
        /// it stay.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static MessageDetail SaveQuestion(DataTable dt, int SetID)
        {
            var list = new MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            try
            {
                for (int i = 0; i <= dt.Rows.Count - 1; i++) {
                    var parameter = new Database.Common.ParameterList();
                    var proc = "Pro_SchoolMaster_QuestionPaperSubmit";

                    parameter.Add(new Database.Common.SQLParameter("@QuestionID", 0));
                    parameter[0].ParameterDirection = ParameterDirection.InputOutput;
                    parameter.Add(new Database.Common.SQLParameter("@OrderNo", dt.Rows[i]["SRNO"]));
                    parameter.Add(new Database.Common.SQLParameter("@PaperSetID", SetID));
                    parameter.Add(new Database.Common.SQLParameter("@Question", dt.Rows[i]["QuestionName"]));
                    parameter.Add(new Database.Common.SQLParameter("@Option1", dt.Rows[i]["OptionA"]));
                    parameter.Add(new Database.Common.SQLParameter("@Option2", dt.Rows[i]["OptionB"]));
                    parameter.Add(new Database.Common.SQLParameter("@Option3", dt.Rows[i]["OptionC"]));
                    // The DataRow indexer throws for a missing column, so a sheet without OptionD
                    // or OptionE still imports, with an empty string for that option.
                    try
                    {
                        parameter.Add(new Database.Common.SQLParameter("@Option4", dt.Rows[i]["OptionD"]));
                    }
                    catch (Exception)
                    {
                        parameter.Add(new Database.Common.SQLParameter("@Option4", ""));
                    }

                    try
                    {
                        parameter.Add(new Database.Common.SQLParameter("@Option5", dt.Rows[i]["OptionE"]));
                    }
                    catch (Exception)
                    {
                        parameter.Add(new Database.Common.SQLParameter("@Option5", ""));
                    }

                    parameter.Add(new Database.Common.SQLParameter("@Answer", dt.Rows[i]["AnswerKey"]));
                    parameter.Add(new Database.Common.SQLParameter("@Active",true));
                    parameter.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                    parameter.Add(new Database.Common.SQLParameter("@Action", "I"));

                    Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(proc, parameter, 0);
                }
                var message = "";
                // This delete is not limited to SetID: it removes every OnlineExam_QuestionPaper
                // row whose OrderNo is null, and its message is not checked.
                VeltaVex.AlertMessage.Insert("delete from OnlineExam_QuestionPaper where OrderNo is null",out message);
                list.MessageName = "Save Done";
                return list;
            }
            catch (Exception EX)
            {

                list.MessageName = "";
                Common.GlobalMethods.WriteError(EX.Message);
                return (list);
            }
        }
    }
}
