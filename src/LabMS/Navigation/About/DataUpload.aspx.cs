/*
 * Reads Excel workbooks into a DataSet through OLE DB, in two ways. The SaveData web method works
 * only in a live session: it opens a workbook already under the application root, reads the sheet
 * or range the caller names, then deletes the file. BtnImport_Click needs the P_Save right: it
 * saves an uploaded workbook into the Navigation/About folder, reads Sheet1$, then deletes it.
 * Both pick the Jet 4.0 provider for .xls and the ACE 12.0 provider otherwise. PathUnder keeps the
 * file that SaveData resolves inside the application root.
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
using ZXing;

namespace LabMS.Navigation.About
{
    public partial class DataUpload : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        [WebMethod]
        public static object SaveData(string FileName,string tablename)
        {
            MessageDetail objResult = new MessageDetail();
            // Without a session the caller gets null instead of a MessageDetail.
            if (!UserSession.CheckSession()) return null;
            try
            {

                // An empty name or a non-Excel extension returns this "OK" object unchanged; a
                // completed read returns "" instead.
                objResult.MessageID = 0;
                objResult.MessageName = "OK";
                string contentType = "";
                if (FileName != "")
                {
                    contentType = Path.GetExtension(FileName);
                    if (contentType.ToLower().Equals(".xls") || contentType.ToLower().Equals(".xlsx"))
                    {
                        string excelConnectionString = "";
                        if (contentType == ".xls")
                            excelConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Extended Properties=Excel 8.0;";
                        else
                            excelConnectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Extended Properties=Excel 12.0;";

                        // A name that resolves outside the root makes PathUnder throw; the catch
                        // below reports that as the message.
                        string filePath = PathUnder(HttpContext.Current.Server.MapPath("~/"), FileName);
                        string constr = string.Format(excelConnectionString, filePath);
                        OleDbConnection con = new OleDbConnection(constr);

                        DataSet ds;
                        OleDbDataAdapter oda;

                        // Removing "]" keeps the name from closing the bracket early, e.g.
                        // "Sheet1$" gives SELECT * from [Sheet1$]; a null name gives [].
                        string SSQL = "SELECT * from [" + (tablename ?? "").Replace("]", "") + "]";
                        oda = new OleDbDataAdapter(SSQL, con);
                        ds = new DataSet();
                        // Fill opens the closed connection itself and closes it again when done.
                        oda.Fill(ds);
                        con.Close();

                        // The file is removed only after a successful read; if anything above
                        // throws, it stays on disk.
                        File.Delete(filePath);
                        return "";
                    }
                    else
                        return objResult;

                }
                else
                    return objResult;

            }
            catch (Exception objException)
            {
                // The exception text is logged and returned in MessageName, while MessageID stays
                // 0.
                GlobalMethods.WriteError(objException.Message);
                objResult.MessageName = objException.Message;
                return objResult;
            }
        }

        /// <summary>
        /// Adding a trailing separator stops the prefix check from matching a sibling folder, e.g.
        /// C:\site2 when the base is C:\site. GetFullPath collapses ".." segments first, so with
        /// base C:\site\ and name ..\a.xls the result C:\a.xls fails the check and throws.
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
        protected void BtnImport_Click(object sender, EventArgs e)
        {
            string FilePath = "";
            string FileName="";
   
            string contentType = "";
            try
            {
                if (!UserSession.HasRight("Navigation/About/DataUpload.aspx", "P_Save"))
                    return;
                FileName = FileUpload1.FileName;
                if (FileName != "")
                {

                    contentType = System.IO.Path.GetExtension(FileUpload1.PostedFile.FileName);
                    // The stored file takes the name sent by the client, placed under the
                    // Navigation/About folder.
                    FilePath = @"~\Navigation\About\" + FileName;
                    if (contentType.ToLower().Equals(".xls") || contentType.ToLower().Equals(".xlsx"))
                    {

                        FileUpload1.SaveAs(Server.MapPath(FilePath));
                        string excelConnectionString = "";
                        if (contentType == ".xls")
                        {
                            excelConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Extended Properties=Excel 8.0;";
                        }
                        else
                            excelConnectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Extended Properties=Excel 12.0;";

                        // This relative MapPath resolves against the requesting page's folder,
                        // Navigation/About, which is the same file that SaveAs wrote.
                        string constr = string.Format(excelConnectionString, Server.MapPath(Path.GetFileName(FileUpload1.PostedFile.FileName.ToString())));
                        OleDbConnection con = new OleDbConnection(constr);

                        DataSet ds;
                        OleDbDataAdapter oda;

                        
                        string SSQL = "SELECT * from [Sheet1$]";
                        oda = new OleDbDataAdapter(SSQL, con);
                        ds = new DataSet();
                        oda.Fill(ds);
                        con.Close();

                        File.Delete(Server.MapPath(FilePath));
                        return;
                    }
                    else
                        return;

                }
                else
                    return;

            }
            catch (Exception objException)
            {
                // Deletes whatever was saved before the failure; File.Delete does not throw when
                // the file was never written.
                if (FileName.Length > 0)
                {
                    File.Delete(Server.MapPath(FilePath));
                }
                return;
            }
        }
    }
}
