/*
 * Serves chart data to client script through a static web method; the page load itself does
 * nothing. After a session check, the method reads every row of the dashboard centre view and
 * turns each row into one item holding the centre name, test code, test count and a fixed colour.
 */
using VeltaVex;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;

namespace LabMS.Navigation.CentreInformation
{
    public partial class CentreInformation : System.Web.UI.Page
    {
        #region Page Event
        protected void Page_Load(object sender, EventArgs e)
        {
        }
        #endregion

        #region Get Data
        public class Getdata
        {
            public string TestCode { get; set; }
            public string Background { get; set; }
            public string Border { get; set; }
            public int DataNooftest { get; set; }
            public string CentreName { get; set; }
        }

        [System.Web.Services.WebMethod]


        public static object GetValues()
        {
            // A failed session check returns null rather than throwing, so callers must handle a
            // null result.
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            string strquery = "select * from View_DashboardCentreDetail";
            DataTable dsinvestigation = AlertMessage.FillDataTable(strquery);
            List<Getdata> lst = new List<Getdata>();
            for (int i = 0; i < dsinvestigation.Rows.Count; i++)
            {
                // Background and Border get the same fixed colour for every item. NoofTest is
                // converted through its string form, so a DBNull or non-numeric value throws
                // FormatException.
                Getdata ds = new Getdata()
                {

                    CentreName = dsinvestigation.Rows[i]["CentreName"].ToString(),
                    TestCode = dsinvestigation.Rows[i]["TestCode"].ToString(),
                    Background = "rgba(230,154,42,1)",
                    Border = "rgba(230,154,42,1)",
                    DataNooftest = Convert.ToInt32(dsinvestigation.Rows[i]["NoofTest"].ToString()),

                };
                lst.Add(ds);
            }
            // An empty view yields an empty list, not null.
            return lst;
        }
        #endregion
    }
}
