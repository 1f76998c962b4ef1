/*
 * Page for loading question rows from an uploaded Excel workbook into an online exam paper set.
 * Page_Load checks the session and the caller's permission for the navigation entry named in the
 * encrypted query string, then copies the save, update, delete and print flags into hidden fields.
 * From the client, BindComboBox supplies dropdown items. SaveData opens the workbook under
 * UploadDataFromExcel, reads the named sheet and passes its rows to SaveQuestion, which submits
 * each row to a stored procedure. The file is deleted only after a successful save.
 */
using AppCode.BO;
using Common;
using Database.Common;
using Database.DatabaseHelper;
using Security.BusinessLogic.UserAccess;
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LabMS.Navigation.About
{
    public partial class MasterFilling : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            // Response.Redirect ends the response here, so the permission lookup below runs only
            // for a live session.
            if (!GlobalProperties.SessionView())
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));
            try
            {
                // The decoded Navigation value must parse as a 16-bit integer. A missing
                // parameter, bad encoding or a value beyond short range throws and leads to the
                // access-denied redirect.
                int Head = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable navigationAuthority;
                // UserType 0 takes the permissions granted to the role; any other type takes those
                // granted to the individual user.
                if (GlobalProperties.UserLogin.UserType == 0)
                    navigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + Head.ToString() + " and RoleID=" + GlobalProperties.UserLogin.RoleID + "");
                else
                    navigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + Head.ToString() + " and UserID=" + GlobalProperties.UserLogin.UserID + "");
                SetPermissionDetail(navigationAuthority);
            }
            catch (Exception)
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                // An empty permission table makes Rows[0] throw. The exception is logged and
                // rethrown, so Page_Load redirects to access denied.
                hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();
                hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();
                hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
                hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();
            }
            catch (Exception objexception)
            {
                GlobalMethods.WriteError(objexception.Message);
                throw;
            }
        }


        [WebMethod]
        public static HeadDetailList BindComboBox(string BindFor,string Code)
        {
            HeadDetailList objResult = new HeadDetailList();
            // Without a session the list comes back empty, without even the Choose entry.
            if (!UserSession.CheckSession()) return objResult;

            if (BindFor == "ddlmasterfilling")
            {
                // A null Code is treated as empty, and doubled single quotes keep the value inside
                // the literal.
                string SSQL = "select * from View_HeadDetail with (nolock) where HeadCode='" + (Code ?? "").Replace("'", "''") + "'";

                DataTable objDT = VeltaVex.AlertMessage.FillDataTable(SSQL);

                for (int t = 0; t < objDT.Rows.Count; t++)
                {
                    HeadDetail objifo = new HeadDetail();
                    objifo.HeadDetailID = Convert.ToInt32(objDT.Rows[t]["HeadDetailID"]);
                    objifo.HeadDetailName = objDT.Rows[t]["HeadDetailName"].ToString();
                    objResult.Add(objifo);
                }

                HeadDetail objAll = new HeadDetail();
                objAll.HeadDetailID = 0;
                objAll.HeadDetailName = "Choose";
                // Inserted at index 0 after the loop, so the placeholder with ID 0 heads the list
                // ahead of the database rows.
                objResult.Insert(0, objAll);
                return objResult;
            }
            else
            return objResult;
        }
        [WebMethod]
        public static object SaveData(string FileName, string tablename, int SetID)
        {
            MessageDetail objResult = new MessageDetail();
            try
            {
              
                // An empty file name or a non-Excel extension returns this preset MessageID 0 / OK
                // result without importing anything.
                objResult.MessageID = 0;
                objResult.MessageName = "OK";
                string contentType = "";
                if (FileName != "")
                {
                     contentType = Path.GetExtension(FileName);
                    if (contentType.ToLower().Equals(".xls") || contentType.ToLower().Equals(".xlsx"))
                    {
                        string excelConnectionString = "";
                        // The extension test above ignores case but this one does not, so only a
                        // lowercase .xls uses the Jet provider; .XLS, .xlsx and .XLSX use ACE.
                        if (contentType == ".xls")
                            excelConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Extended Properties=Excel 8.0;";
                           else
                            excelConnectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Extended Properties=Excel 12.0;";

                        // PathUnder throws for names that resolve outside the upload folder, and
                        // the catch below turns that into an error message.
                        string filePath = PathUnder(HttpContext.Current.Server.MapPath("~/UploadDataFromExcel/"), FileName);
                        string constr = string.Format(excelConnectionString, filePath);
                        OleDbConnection con = new OleDbConnection(constr);

                        DataSet ds;
                        OleDbDataAdapter oda;

                        // Closing brackets are removed so the name stays within one bracketed
                        // identifier.
                        string SSQL = "SELECT * from [" + (tablename ?? "").Replace("]", "") + "]";
                        oda = new OleDbDataAdapter(SSQL, con);
                        ds = new DataSet();
                        // Fill opens the closed connection itself and closes it afterwards; only
                        // the first table of the DataSet is used.
                        oda.Fill(ds);
                        con.Close();

                        DataTable dt = ds.Tables[0];
                        MessageDetail saveResult = SaveQuestion(dt,SetID);
                        // A null result means SaveQuestion found no session. Both that and a
                        // failed save leave the uploaded file in place.
                        if (saveResult == null || saveResult.MessageName != "Save Done")
                        {
                            objResult.MessageName = "Questions were not saved";
                            return objResult;
                        }
                       File.Delete(filePath);
                        // Success returns an empty string instead of the MessageDetail, which is
                        // why the method's return type is object.
                        return "";
                    }
                    else
                        return objResult;

                }
                else
                    return objResult;

            }
            catch(Exception Ex)
            {
                GlobalMethods.WriteError(Ex.Message);
                // The exception text goes back as MessageName, so a rejected path, missing file or
                // unreadable sheet shows up to the caller.
                objResult.MessageName = Ex.Message;
                return objResult;
            }
        }

        /// <summary>
        /// Builds an absolute path for name inside baseFolder. The trailing separator stops a
        /// sibling such as UploadDataFromExcelOld from matching the prefix. With base
        /// C:\site\UploadDataFromExcel\, the name a.xls resolves inside and passes, while ..\a.xls
        /// resolves to C:\site\a.xls and throws UnauthorizedAccessException.
        /// </summary>
        private static string PathUnder(string baseFolder, string name)
        {
            string basePath = Path.GetFullPath(baseFolder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(basePath + name);
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                throw new UnauthorizedAccessException();
            return fullPath;
        }

        [WebMethod]
        public static MessageDetail SaveQuestion(DataTable dt,int SetID)
        {
            MessageDetail objResult = new MessageDetail();
            if (!UserSession.CheckSession()) return null;

            try
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    ParameterList objparamList = new ParameterList();
                    string ProcedureName = "Pro_SchoolMaster_QuestionPaperSubmit";
                    objparamList.Add(new SQLParameter("@QuestionID", 0));
                    // Each row is sent with QuestionID 0 as an InputOutput parameter and action I;
                    // the value returned in it is not read.
                    objparamList[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;
                    // Columns SRNO, QuestionName, OptionA to OptionC and AnswerKey are required. A
                    // sheet lacking one throws at the first row and ends the method with an empty
                    // MessageName.
                    objparamList.Add(new SQLParameter("@OrderNo", dt.Rows[i]["SRNO"]));
                    objparamList.Add(new SQLParameter("@PaperSetID", SetID));
                    objparamList.Add(new SQLParameter("@Question", dt.Rows[i]["QuestionName"]));
                    objparamList.Add(new SQLParameter("@Option1", dt.Rows[i]["OptionA"]));
                    objparamList.Add(new SQLParameter("@Option2", dt.Rows[i]["OptionB"]));
                    objparamList.Add(new SQLParameter("@Option3", dt.Rows[i]["OptionC"]));
                    try
                    {
                        // A sheet without an OptionD or OptionE column makes the row indexer
                        // throw. That option is then sent as an empty string, so three-option
                        // sheets still import.
                        objparamList.Add(new SQLParameter("@Option4", dt.Rows[i]["OptionD"]));
                    }
                    catch (Exception)
                    {
                        objparamList.Add(new SQLParameter("@Option4", ""));
                    }
                    try
                    {
                        objparamList.Add(new SQLParameter("@Option5", dt.Rows[i]["OptionE"]));
                    }
                    catch (Exception)
                    {
                        objparamList.Add(new SQLParameter("@Option5","" ));

                    }
                    objparamList.Add(new SQLParameter("@Answer", dt.Rows[i]["AnswerKey"]));
  
                    objparamList.Add(new SQLParameter("@Active", true));
                    objparamList.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                    objparamList.Add(new SQLParameter("@Action", "I"));
                    // Each row is executed separately; nothing in this method undoes rows already
                    // submitted if a later row fails.
                    ExecuteQuery.ExecuteNonQuery(ProcedureName, objparamList, Convert.ToInt32(0));

                }
                string msg = "";
                // Runs once after all rows and removes every question row with a null OrderNo
                // across all paper sets, not just SetID.
                string dQRY = "delete from OnlineExam_QuestionPaper where OrderNo is null";
                VeltaVex.AlertMessage.Insert(dQRY, out msg);
                // SaveData checks for this exact text before deleting the uploaded file.
                objResult.MessageName = "Save Done";
                return objResult;
            }
            catch (Exception Ex)
            {
                objResult.MessageName = "";
                GlobalMethods.WriteError(Ex.Message);
                return objResult;
            }
        }

    }
}
