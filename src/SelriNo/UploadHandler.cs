/*
 * Saves uploaded files under a folder of the site root named by the form value "forr", naming each
 * file after the form value "ID" plus the upload's extension. For each posted file, the handler
 * rejects .mkv, .mp4 and server-executable extensions and checks through IsInsideFolder that the
 * folder and target stay inside the root. It then replaces any existing file of that name and
 * writes the saved name to the response. Any exception is swallowed, so processing stops with no
 * error text.
 */
using System;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
namespace SelriNo
{
    public class UploadHandler : IHttpHandler
    {

       public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            try
            {
                if (context.Request.Files.Count > 0)
                {
                    HttpFileCollection files = context.Request.Files;
                    for (int i = 0; i < files.Count; i++)
                    {
                        string strFileName = "";
                        string resultval = "";
                        HttpPostedFile file = files[i];
                        string FORR = context.Request.Form["forr"];
                        var pageSubmit = context.Request.Form["ID"].Trim();
                        string filename1 = DateTime.Now.Date.ToString("dd-MMM-yyyy");
                        if (!string.IsNullOrEmpty(file.FileName) && FORR != "")
                        {
                            // A file name without '.' makes LastIndexOf return -1 and Substring
                            // throw, which ends processing of this file and all later ones.
                            string filename = file.FileName.Substring(0, file.FileName.LastIndexOf('.'));
                            string ext = System.IO.Path.GetExtension(file.FileName);
                            // The executable check uses the name that will be written (ID plus
                            // extension), not the name the client sent.
                            if (ext != ".mkv" && ext != ".mp4" && !IsServerExecutable(pageSubmit + ext))
                            {
                                strFileName = pageSubmit + ext;
                                string rootPath = System.Web.HttpContext.Current.Server.MapPath("/");
                                string path = rootPath + FORR + '/';
                                string sPath = string.Format("{0}/{1}", path, strFileName);
                                if (IsInsideFolder(rootPath, path) && IsInsideFolder(path, sPath))
                                {
                                    if (!System.IO.Directory.Exists(path))
                                        System.IO.Directory.CreateDirectory(path);
                                    // Deleting first lets a new upload with the same ID replace
                                    // the old file.
                                    if (System.IO.File.Exists(sPath))
                                        System.IO.File.Delete(sPath);
                                    file.SaveAs(sPath);
                                    resultval = strFileName;
                                    strFileName = FORR + '/' + strFileName;
                                }
                            }
                        }
                        // Written once per file with no separator; a skipped file adds nothing,
                        // since resultval stays empty.
                        context.Response.Write(resultval);
                    }
                }

            }
            catch
            {
            }
        }

        private static readonly string[] ServerExecutableExtensions =
        {
            ".aspx", ".asp", ".ashx", ".asmx", ".ascx", ".asax", ".asa", ".axd", ".cer", ".cdx",
            ".config", ".cshtml", ".vbhtml", ".master", ".svc", ".soap", ".rem", ".xoml",
            ".shtml", ".shtm", ".stm", ".idc", ".php", ".jsp", ".pl", ".cgi", ".exe", ".dll",
            ".bat", ".cmd", ".ps1", ".cs", ".vb", ".resx", ".browser", ".skin", ".sitemap"
        };

        private static bool IsServerExecutable(string name)
        {
            // Trailing dots and spaces are trimmed and case is ignored, so "a.ASPX." yields
            // ".aspx" and is caught.
            string ext = Path.GetExtension(name.TrimEnd('.', ' ')).ToLowerInvariant();
            return Array.IndexOf(ServerExecutableExtensions, ext) >= 0;
        }

        private static bool IsInsideFolder(string baseFolder, string candidate)
        {
            // GetFullPath resolves ".." segments, and the added separator keeps a sibling such as
            // "/site/up2" from passing as inside "/site/up".
            string basePath = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(candidate);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
