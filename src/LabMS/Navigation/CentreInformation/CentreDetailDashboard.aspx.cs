/*
 * Supplies the centre dashboard with summary figures and bill lists through static page methods.
 * GetInformationDetail and GetPieDetail both call Pro_DashboardFilterInformation_Centre with the
 * user ID, a period Type, dates parsed from dd/MM/yyyy to DateTime, and a centre ID. They then
 * copy the thirteen totals of the result into DashboardDetail. GetBillDetail reads
 * View_BillBalanceDetail for one centre, with the period chosen by Type. Every page method returns
 * null when the session check fails; the page itself checks the session only on its first load.
 */
using AppCode.BO;
using Common;
using Database.Common;
using Database.DatabaseHelper;
using VeltaVex;
using Security;
using Security.BusinessLogic.UserAccess;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LabMS.Navigation.CentreInformation
{
    public class CentreDetailDashboard : System.Web.UI.Page
    {
        AlertMessage obj = new AlertMessage();
        #region Page Events
        protected void Page_Load(object sender, EventArgs e)
        {
            // The session check runs only on the initial request; postbacks skip it.
            if (!IsPostBack)
            {
                if (!GlobalProperties.SessionView())
                    Response.Redirect(ResolveClientUrl("~/Default.aspx"));
            }
        }
        #endregion

        #region Get Data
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

        /// <summary>
        /// Returns one DashboardDetail. Each result row overwrites the same object, so the last row
        /// wins, and with no rows the fields stay unset. Any failure, including a date not in
        /// dd/MM/yyyy form, is logged with the UH-GID prefix and returns null.
        /// </summary>
        [WebMethod]
        public static object GetInformationDetail(string Type, string FromDate, string ToDate, int CentreID)
        {

            if (!UserSession.CheckSession())
                return null;
            else
            {

                ParameterList oparalist = new ParameterList();

                try
                {
                    string str = "Pro_DashboardFilterInformation_Centre";

              

                    oparalist.Add(new SQLParameter("@UserID", GlobalProperties.UserLogin.UserID));
                    oparalist.Add(new SQLParameter("@Type", Type));
                    // The dates go to the procedure as DateTime values with no day added, unlike
                    // GetBillDetail; how ToDate bounds the range is decided inside the procedure.
                    oparalist.Add(new SQLParameter("@FromDate", DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                    oparalist.Add(new SQLParameter("@ToDate", DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                    oparalist.Add(new SQLParameter("@CentreID", CentreID));

                    DataTableReader dr = ExecuteQuery.ExecuteReader(str,oparalist);
                    DashboardDetail obj = new DashboardDetail();
                    // The reader is read to the end, and only the listed columns are mapped; a
                    // missing column throws into the catch.
                    while (dr.Read())
                    {
                        obj.TotalBooking = dr["TotalBooking"].ToString();
                        obj.TotalBookingAmount = dr["TotalBookingAmount"].ToString();
                        obj.TotalCollection = dr["TotalCollection"].ToString();
                        obj.TotalBalance = dr["TotalBalance"].ToString();
                        obj.NewPatient = dr["NewPatient"].ToString();
                        obj.OldPatient = dr["OldPatient"].ToString();
                        obj.TotalReceipt = dr["TotalReceipt"].ToString();
                        obj.TotalRefund = dr["TotalRefund"].ToString();
                        obj.TotalSampleCollect = dr["TotalSampleCollect"].ToString();
                        obj.TotalSampleReceive = dr["TotalSampleReceive"].ToString();
                        obj.TotalReportIncomplete = dr["TotalReportIncomplete"].ToString();
                        obj.TotalReportcomplete = dr["TotalReportcomplete"].ToString();
                        obj.TotalReportValidate = dr["TotalReportValidate"].ToString();
                    }


                    return obj;
                }
                catch (Exception ex)
                {
                    GlobalMethods.WriteError("UH-GID-Error : " + ex.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// Uses the same procedure and parameters as GetInformationDetail but returns a list, with
        /// one Add per row read. Errors are logged with the UH-GPD prefix and return null.
        /// </summary>
        [WebMethod]
        public static DashboardDetailList GetPieDetail(string Type, string FromDate, string ToDate, int CentreID)
        {
            if (!UserSession.CheckSession())
                return null;

            else
            {
                ParameterList oparalist = new ParameterList();
                try
                {
                    DashboardDetailList obj = new DashboardDetailList();
                    string str = "Pro_DashboardFilterInformation_Centre";

               

                    oparalist.Add(new SQLParameter("@UserID", GlobalProperties.UserLogin.UserID));
                    oparalist.Add(new SQLParameter("@Type", Type));
                    oparalist.Add(new SQLParameter("@FromDate", DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                    oparalist.Add(new SQLParameter("@ToDate", DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                    oparalist.Add(new SQLParameter("@CentreID", CentreID));
                    DataTableReader dr = ExecuteQuery.ExecuteReader(str, oparalist);

                    DashboardDetail outobj = new DashboardDetail();
                    while (dr.Read())
                    {
                        outobj.TotalBooking = dr["TotalBooking"].ToString();
                        outobj.TotalBookingAmount = dr["TotalBookingAmount"].ToString();
                        outobj.TotalCollection = dr["TotalCollection"].ToString();
                        outobj.TotalBalance = dr["TotalBalance"].ToString();
                        outobj.NewPatient = dr["NewPatient"].ToString();
                        outobj.OldPatient = dr["OldPatient"].ToString();
                        outobj.TotalReceipt = dr["TotalReceipt"].ToString();
                        outobj.TotalRefund = dr["TotalRefund"].ToString();
                        outobj.TotalSampleCollect = dr["TotalSampleCollect"].ToString();
                        outobj.TotalSampleReceive = dr["TotalSampleReceive"].ToString();
                        outobj.TotalReportIncomplete = dr["TotalReportIncomplete"].ToString();
                        outobj.TotalReportcomplete = dr["TotalReportcomplete"].ToString();
                        outobj.TotalReportValidate = dr["TotalReportValidate"].ToString();
                        obj.Add(outobj);
                    }


                    return obj;
                }
                catch (Exception ex)
                {
                    GlobalMethods.WriteError("UH-GPD-Error : " + ex.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// Type picks the period. D and C use the given dates, with ToDate extended by one day
        /// under a strict less-than so the whole last day is included. W, M and Y use the last 7,
        /// 30 and 365 days up to the database's current time and ignore FromDate and ToDate. Any
        /// other Type leaves the query text empty. Errors are logged, and the list built so far is
        /// returned.
        /// </summary>
        [WebMethod]
        public static LabOrderBookingList GetBillDetail(string Type, string FromDate, string ToDate, int CentreID)
        {
            if (!UserSession.CheckSession())
                return null;
            else
            {
                LabOrderBookingList List = new LabOrderBookingList();
                try
                {
                    string sSql = "";
                    // D and C build the same date filter; their query texts differ only in
                    // spacing.
                    if (Type == "D")
                        sSql = "select * from View_BillBalanceDetail with (nolock) where CentreID =" + CentreID + " and BookingDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' order by status,billid desc";
                    else if (Type == "W")
                        sSql = "select * from View_BillBalanceDetail with (nolock) where CentreID =" + CentreID + " and BookingDate  Between   DateAdd(DD,-7,GETDATE() ) and GETDATE() order by status,billid desc";
                    else if (Type == "M")
                        sSql = "select * from View_BillBalanceDetail with (nolock) where CentreID =" + CentreID + " and BookingDate  Between  DateAdd(DD,-30,GETDATE() ) and GETDATE() order by status,billid desc";
                    else if (Type == "Y")
                        sSql = "select * from View_BillBalanceDetail with (nolock) where CentreID =" + CentreID + " and BookingDate  Between  DateAdd(DD,-365,GETDATE() ) and GETDATE()  order by status,billid desc";
                    else if (Type == "C")
                        sSql = "select * from View_BillBalanceDetail with (nolock) where CentreID =" + CentreID + " and BookingDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "'  order by status,billid desc";

                    DataTable dt = AlertMessage.FillDataTable(sSql);

                    // No PBP setting is consulted here, so bills of every status in the period are
                    // returned.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        LabOrderBooking OLabOrderBooking = new LabOrderBooking();
                        OLabOrderBooking.BillID = Convert.ToInt32(dt.Rows[i]["BillID"]);
                        OLabOrderBooking.BillNo = dt.Rows[i]["BillNo"].ToString();
                        OLabOrderBooking.Status = dt.Rows[i]["Status"].ToString();
                        OLabOrderBooking.Statusclear = dt.Rows[i]["Statusclear"].ToString();
                        OLabOrderBooking.UHID = dt.Rows[i]["UHID"].ToString();
                        OLabOrderBooking.PatientName = dt.Rows[i]["PatientName"].ToString();
                        OLabOrderBooking.Mobile = dt.Rows[i]["Mobile"].ToString();
                        OLabOrderBooking.EmailID = dt.Rows[i]["EmailID"].ToString();
                        // BookingDate is formatted as dd/MM/yyyy for display, matching the format
                        // the date parameters use.
                        OLabOrderBooking.BillOpenDate = Convert.ToDateTime(dt.Rows[i]["BookingDate"]).ToString("dd/MM/yyyy");
                        OLabOrderBooking.NetAmount = dt.Rows[i]["NetAmount"].ToString();
                        OLabOrderBooking.TotalPaidAmount = dt.Rows[i]["TotalPaid"].ToString();
                        OLabOrderBooking.CentreName = dt.Rows[i]["CentreName"].ToString();
                        OLabOrderBooking.Code = dt.Rows[i]["Code"].ToString();
                        List.Add(OLabOrderBooking);
                    }

                    return List;
                }
                catch (Exception ex)
                {
                    GlobalMethods.WriteError(ex.Message);
                    return List;
                }
            }
        }

        #endregion
    }
}
