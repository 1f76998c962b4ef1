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
                            string filename = file.FileName.Substring(0, file.FileName.LastIndexOf('.'));
                            string ext = System.IO.Path.GetExtension(file.FileName);
                            if (ext != ".mkv" && ext != ".mp4")
                            {
                                strFileName = pageSubmit + ext;
                                string rootPath = System.Web.HttpContext.Current.Server.MapPath("/");
                                string path = rootPath + FORR + '/';
                                string sPath = string.Format("{0}/{1}", path, strFileName);
                                if (IsInsideFolder(rootPath, path) && IsInsideFolder(path, sPath))
                                {
                                    if (!System.IO.Directory.Exists(path))
                                        System.IO.Directory.CreateDirectory(path);
                                    if (System.IO.File.Exists(sPath))
                                        System.IO.File.Delete(sPath);
                                    file.SaveAs(sPath);
                                    resultval = strFileName;
                                    strFileName = FORR + '/' + strFileName;
                                }
                            }
                        }
                        context.Response.Write(resultval);
                    }
                }

            }
            catch
            {
            }
        }

        private static bool IsInsideFolder(string baseFolder, string candidate)
        {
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
