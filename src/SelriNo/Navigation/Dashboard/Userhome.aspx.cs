/*
 * Backs the user dashboard: Page_Load shows a welcome once per session, and three web methods
 * return figures for the client script. GetInformationDetail and GetPieDetail both run
 * Pro_DashboardFilterInformation with the caller's UserID, the Type code and a date range parsed
 * as dd/MM/yyyy. The first returns one summary object, and the second returns one object per
 * result row. GetBillDetail builds a query over View_BillBalanceDetail, limited to centres the
 * user may see, and chooses the date range from Type. All three return null when the session check
 * fails.
 */
namespace SelriNo.Navigation.Dashboard
{
    using Common;
    using AppCode.BO;
    using System;
    using System.Data;
    using System.Globalization;
    using System.Net;
    using System.Web.Services;
    using System.Web.UI;
    using VeltaVex;
    using Security.BusinessLogic.UserAccess;
    using Database.DatabaseHelper;
    using Database.Common;

    public class Userhome : Page
    {
        public class Getdata
        {
            public string Label { get; set; }
            public string Background { get; set; }
            public string Border { get; set; }
            public int Datao { get; set; }
            public int Datai { get; set; }
            public int Datae { get; set; }
            public int Datam { get; set; }
            public int Dataz { get; set; }
            public int Dataopen { get; set; }
            public string Tag { get; set; }
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                if (!GlobalProperties.SessionView())
                    Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
                // The homemag session flag is set before the message is shown, so the welcome
                // appears once per session rather than on every visit to the page.
                if (Session["homemag"] == null)
                {
                    // Dns.GetHostName gives the name of the machine running this code, not the
                    // client's address, and that name is appended after the user name in the
                    // welcome.
                    string ip = Dns.GetHostName();
                    Session["homemag"] = "11";
                    obj.MessageShow("Welcome to " + GlobalProperties.UserLogin.UserName + " " + ip, "Software Dashboard", "success", this);
                }
            }

        }   
        private AlertMessage obj = new AlertMessage();
        #region Get Dashboard Detail

        [WebMethod]
        public static object GetInformationDetail(string Type, string FromDate, string ToDate)
        {
            // A failed check returns null to the client script rather than redirecting as
            // Page_Load does.
            if (!UserSession.CheckSession()) return null;
            ParameterList oParameterList = new ParameterList();
            try
            {
                string oCommandText = "Pro_DashboardFilterInformation";
                oParameterList.Add(new SQLParameter("@UserID", GlobalProperties.UserLogin.UserID));
                oParameterList.Add(new SQLParameter("@Type", Type));
                // ParseExact with the invariant culture requires each date as a two-digit day, a
                // two-digit month and a four-digit year, slash separated. A one-digit day or an
                // empty string throws FormatException, which is logged and returned as null.
                oParameterList.Add(new SQLParameter("@FromDate", DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                oParameterList.Add(new SQLParameter("@ToDate", DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                DataTableReader oSqlDataReader = ExecuteQuery.ExecuteReader(oCommandText, oParameterList);
                DashboardDetail dashboard = new DashboardDetail();
                // Each row overwrites the same object, so only the last row's figures survive.
                // With no rows, the new object is returned unfilled.
                while (oSqlDataReader.Read())
                {
                    dashboard.TotalBooking = oSqlDataReader["TotalBooking"].ToString();
                    dashboard.TotalBookingAmount = oSqlDataReader["TotalBookingAmount"].ToString();
                    dashboard.TotalCollection = oSqlDataReader["TotalCollection"].ToString();
                    dashboard.TotalBalance = oSqlDataReader["TotalBalance"].ToString();
                    dashboard.NewPatient = oSqlDataReader["NewPatient"].ToString();
                    dashboard.OldPatient = oSqlDataReader["OldPatient"].ToString();
                    dashboard.TotalReceipt = oSqlDataReader["TotalReceipt"].ToString();
                    dashboard.TotalRefund = oSqlDataReader["TotalRefund"].ToString();
                    dashboard.TotalSampleCollect = oSqlDataReader["TotalSampleCollect"].ToString();
                    dashboard.TotalSampleReceive = oSqlDataReader["TotalSampleReceive"].ToString();
                    dashboard.TotalReportIncomplete = oSqlDataReader["TotalReportIncomplete"].ToString();
                    dashboard.TotalReportcomplete = oSqlDataReader["TotalReportcomplete"].ToString();
                    dashboard.TotalReportValidate = oSqlDataReader["TotalReportValidate"].ToString();
                }
                return dashboard;
            }
            catch (Exception ex)
            {
                // The UH-GID prefix marks errors from this method in the log, apart from UH-GPD in
                // GetPieDetail.
                GlobalMethods.WriteError("UH-GID-Error : " + ex.Message);
                return null;
            }
        }

        #endregion
        #region Get Pie Detail

        [WebMethod]
        public static DashboardDetailList GetPieDetail(string Type, string FromDate, string ToDate)
        {
            if (!UserSession.CheckSession()) return null;
            ParameterList oParameterList = new ParameterList();
            try
            {
                DashboardDetailList dashboardDetailList = new DashboardDetailList();
                string oCommandText = "Pro_DashboardFilterInformation";
                oParameterList.Add(new SQLParameter("@UserID", GlobalProperties.UserLogin.UserID));
                oParameterList.Add(new SQLParameter("@Type", Type));
                oParameterList.Add(new SQLParameter("@FromDate", DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                oParameterList.Add(new SQLParameter("@ToDate", DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                DataTableReader oSqlDataReader = ExecuteQuery.ExecuteReader(oCommandText, oParameterList);
                DashboardDetail Data;
                while (oSqlDataReader.Read())
                {
                    Data = new DashboardDetail();
                    Data.TotalBooking = oSqlDataReader["TotalBooking"].ToString();
                    Data.TotalBookingAmount = oSqlDataReader["TotalBookingAmount"].ToString();
                    Data.TotalCollection = oSqlDataReader["TotalCollection"].ToString();
                    Data.TotalBalance = oSqlDataReader["TotalBalance"].ToString();
                    Data.NewPatient = oSqlDataReader["NewPatient"].ToString();
                    Data.OldPatient = oSqlDataReader["OldPatient"].ToString();
                    Data.TotalReceipt = oSqlDataReader["TotalReceipt"].ToString();
                    Data.TotalRefund = oSqlDataReader["TotalRefund"].ToString();
                    Data.TotalSampleCollect = oSqlDataReader["TotalSampleCollect"].ToString();
                    Data.TotalSampleReceive = oSqlDataReader["TotalSampleReceive"].ToString();
                    Data.TotalReportIncomplete = oSqlDataReader["TotalReportIncomplete"].ToString();
                    Data.TotalReportcomplete = oSqlDataReader["TotalReportcomplete"].ToString();
                    Data.TotalReportValidate = oSqlDataReader["TotalReportValidate"].ToString();
                    dashboardDetailList.Add(Data);
                }
                return dashboardDetailList;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError("UH-GPD-Error : " + ex.Message);
                return null;
            }
        }
        #endregion
        #region Get Bill Detail

        [WebMethod]
        public static LabOrderBookingList GetBillDetail(string Type, string FromDate, string ToDate)
        {
            if (!UserSession.CheckSession()) return null;
            // The list is created before the try so the catch can return it. On an error, the
            // client gets the rows converted so far, possibly none, instead of null.
            LabOrderBookingList liClient = new LabOrderBookingList();
            try
            {
                // Types W, M and Y ignore both date arguments and take the last 7, 30 or 365 days
                // up to the database server's current time from GETDATE. Every branch keeps only
                // centres where the caller has a permission row with Status 1, and sorts by
                // status, then by bill ID descending. Any other Type leaves CommandText empty.
                string CommandText = "";
                // Types D and C build the same range: from FromDate at midnight up to, but not
                // including, the day after ToDate, so every booking on ToDate counts. With both
                // dates equal, the range covers exactly one full day. Both dates go into the SQL
                // as yyyyMMdd text.
                if (Type == "D")
                    CommandText = "select * from View_BillBalanceDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and BookingDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' order by status,billid desc";
                else if (Type == "W")
                    CommandText = "select * from View_BillBalanceDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and BookingDate  Between   DateAdd(DD,-7,GETDATE() ) and GETDATE() order by status,billid desc";
                else if (Type == "M")
                    CommandText = "select * from View_BillBalanceDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and BookingDate  Between  DateAdd(DD,-30,GETDATE() ) and GETDATE() order by status,billid desc";
                else if (Type == "Y")
                    CommandText = "select * from View_BillBalanceDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and BookingDate  Between  DateAdd(DD,-365,GETDATE() ) and GETDATE()  order by status,billid desc";
                else if (Type == "C")
                    CommandText = "select * from View_BillBalanceDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and BookingDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "'  order by status,billid desc";

                DataTable liDataTable = AlertMessage.FillDataTable(CommandText);
                for (int i = 0; i < liDataTable.Rows.Count; i++)
                {
                    LabOrderBooking client = new LabOrderBooking();
                    client.BillID = Convert.ToInt32(liDataTable.Rows[i]["BillID"]);
                    client.BillNo = liDataTable.Rows[i]["BillNo"].ToString();
                    client.Status = liDataTable.Rows[i]["Status"].ToString();
                    client.Statusclear = liDataTable.Rows[i]["Statusclear"].ToString();
                    client.UHID = liDataTable.Rows[i]["UHID"].ToString();
                    client.PatientName = liDataTable.Rows[i]["PatientName"].ToString();
                    client.Mobile = liDataTable.Rows[i]["Mobile"].ToString();
                    client.EmailID = liDataTable.Rows[i]["EmailID"].ToString();
                    // BookingDate is sent as dd/MM/yyyy text. A null BookingDate throws, which
                    // ends the loop through the catch with the rows built so far.
                    client.BillOpenDate = Convert.ToDateTime(liDataTable.Rows[i]["BookingDate"]).ToString("dd/MM/yyyy");
                    client.NetAmount = liDataTable.Rows[i]["NetAmount"].ToString();
                    client.TotalPaidAmount = liDataTable.Rows[i]["TotalPaid"].ToString();
                    client.CentreName = liDataTable.Rows[i]["CentreName"].ToString();
                    client.Code = liDataTable.Rows[i]["Code"].ToString();
                    liClient.Add(client);
                }
                return liClient;
            }
            catch (Exception ex)
            {
                // Errors here are logged without a method prefix, unlike the errors of the other
                // two web methods.
                GlobalMethods.WriteError(ex.Message);
                return liClient;
            }

        }
        #endregion
    }
}
