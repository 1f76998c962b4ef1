/*
 * Returns the website column of every company detail row as JSON. get loads the rows into a
 * DataTable, Json.NET serializes it as an array of row objects, and that text replaces the
 * buffered page output.
 */
using Common;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LabMS.ApiFiles
{
    public partial class MainURLReturn : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            
            // Exceptions are discarded here, so a failed query writes no JSON from this page.
            try
            {
              

                    get();
            }
            catch (Exception ex)
            {
            }
        }
        public void get()
        {
            
            var file = VeltaVex.AlertMessage.FillDataTable("select website from Company_CompanyDetail");

               string     fileContent = JsonConvert.SerializeObject(file);
                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write(fileContent);
          
        }
    }
}
