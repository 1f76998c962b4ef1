/*
 * Backs the radiology workload page. On load it checks the session, decodes the Navigation query
 * value, and copies the caller's save, update, delete and print rights for that navigation into
 * hidden fields. Most other members are static WebMethod page methods. GetWorkloadDetail lists up
 * to 50 reports from the user's permitted centres within a booking-date range. ShowDetail puts an
 * order into session and returns the reporting page link, PrintRadiologyBillByReport renders an
 * order's results as printable HTML, and validateOrder and DeleteResult change verification and
 * result state. The list, print, verify and delete methods check the session again on the server
 * through UserSession, and the last three also check the matching right.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using AppCode;
using Database;
using Common;
using Database.DatabaseHelper;
using AppCode.BO;
using Database.Common;
using Security.BusinessLogic.UserAccess;
using System.Net.Mail;
using Security;
using Newtonsoft.Json;
using System.Data;



namespace LabMS.Navigation.RadiologyWorking
{
    public partial class RadiologyWorkload : System.Web.UI.Page
    {
        /// <summary>
        /// Runs on every request, postbacks included. Without a session it redirects home before
        /// any permission lookup; Response.Redirect with the default endResponse stops the page by
        /// throwing ThreadAbortException.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));

            // Any failure here ends in the access-denied redirect. That includes a missing
            // Navigation query value (NullReferenceException on ToString), a value that
            // Encryption.Decode or Convert.ToInt16 rejects, and no matching permission row.
            try
            {
                // Convert.ToInt16 limits the decoded id to -32768..32767. A larger number throws
                // OverflowException and leads to access denied, even though the variable is an
                // int.
                int NavigationID = Convert.ToInt16(Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable NavigationAuthority;

                // UserType 0 looks up permissions by the user's RoleID; any other type looks them
                // up by the individual UserID.
                if (GlobalProperties.UserLogin.UserType == 0)
                    NavigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID + " and RoleID=" + GlobalProperties.UserLogin.RoleID.ToString());
                else
                    NavigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID + " and UserID=" + GlobalProperties.UserLogin.UserID.ToString());

                this.SetPermissionDetail(NavigationAuthority);
            }
            catch (Exception)
            {

                // The #AccessDenied fragment is added to the home page URL; the exception rethrown
                // by SetPermissionDetail also ends here.
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));

            }
        }


        /// <summary>
        /// Copies the first row's P_Save, P_Update, P_Delete and P_Print values as strings into
        /// hidden fields so they reach the rendered page; P_Save lands in hdfadd. An empty table
        /// makes Rows[0] throw, and the error is logged and rethrown, which Page_Load turns into
        /// the access-denied redirect. Rows after the first are ignored.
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
            catch (Exception Ex)
            {
                GlobalMethods.WriteError(Ex.Message);
                throw;
            }
        }



        #region Result

        /// <summary>
        /// Returns null when the session check fails; otherwise it returns a list that may be
        /// empty, partial or complete. Dates arrive as dd/MM/yyyy and are rewritten as yyyyMMdd, an
        /// unseparated form that SQL Server reads the same way under any language setting.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.RadiologyDetailList GetWorkloadDetail(string FromDate, string ToDate, string PatientFilter)
        {
            if (!UserSession.CheckSession())
                return null;

            // Created before the try so that the catch can still return it, holding whatever rows
            // were added before a failure.
            AppCode.BO.RadiologyDetailList objlist = new AppCode.BO.RadiologyDetailList();

            // A date string that does not match dd/MM/yyyy makes ParseExact throw. The catch logs
            // it and returns the still-empty list, so a bad date looks the same to the client as
            // no data.
            try
            {
                string Drr = VeltaVex.AlertMessage.Get_details("select DoctorID from User_UserDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'");
                // FromDate is an inclusive lower bound. ToDate is moved one day ahead and compared
                // with <, so bookings at any time on the ToDate are included; setting both dates
                // to the same day covers that day's midnight up to the next midnight. Only centres
                // the user holds with Status=1 count. PatientFilter becomes a contains-match: null
                // is treated as empty, giving '%%', and each single quote is doubled so it stays a
                // literal character. top 50 with orderid desc keeps the 50 highest OrderIDs.
                string Querycommand = "select top 50 * from View_RadiologyReporting with (nolock) Where  CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and BookingDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and patientbookingfilter like '%" + (PatientFilter ?? "").Replace("'", "''") + "%'  order by orderid desc";


                DataTable Result = VeltaVex.AlertMessage.FillDataTable(Querycommand);

                // Each row becomes one RadiologyDetail. Convert.ToInt32 and Convert.ToBoolean
                // throw on a DBNull column, which jumps to the catch and returns only the rows
                // added before the failing one. String columns use ToString, so nulls become empty
                // strings instead.
                for (int i = 0; i < Result.Rows.Count; i++)
                {
                    AppCode.BO.RadiologyDetail objdetail = new AppCode.BO.RadiologyDetail();
                    objdetail.RRID = Convert.ToInt32(Result.Rows[i]["RRID"]);
                    objdetail.OrderID = Convert.ToInt32(Result.Rows[i]["OrderID"]);
                    objdetail.ItemID = Convert.ToInt32(Result.Rows[i]["ItemID"]);


                    objdetail.ModilityNo = Result.Rows[i]["ModilityNo"].ToString();


                    objdetail.PatientName = Result.Rows[i]["PatientName"].ToString();
                    objdetail.TestCode = Result.Rows[i]["TestCode"].ToString();
                    objdetail.TestName = Result.Rows[i]["TestName"].ToString();
                    objdetail.UHID = Result.Rows[i]["UHID"].ToString();
                    objdetail.Mobile = Result.Rows[i]["Mobile"].ToString();
                    objdetail.EmailID = Result.Rows[i]["EmailID"].ToString();
                    objdetail.OrderNo = Result.Rows[i]["OrderNo"].ToString();
                    objdetail.Status = Convert.ToBoolean(Result.Rows[i]["Status"]);
                    objdetail.VerifiedStatus = Convert.ToBoolean(Result.Rows[i]["VerifiedStatus"]);
                    objdetail.Urgent = Convert.ToBoolean(Result.Rows[i]["Urgent"]);
                    objdetail.DoctorName = Result.Rows[i]["DoctorName"].ToString();
                    objdetail.CentreName = Result.Rows[i]["CentreName"].ToString();
                    objdetail.CentreCode = Result.Rows[i]["Code"].ToString();

                    objdetail.Result = Result.Rows[i]["Result"].ToString();
                    objdetail.DoctorName = Result.Rows[i]["DoctorName"].ToString();
                    objdetail.ResultStatus = Result.Rows[i]["ResultStatus"].ToString();
                    // BookingDate goes back to the client in the same dd/MM/yyyy form that the
                    // date filters accept.
                    objdetail.BookingDate = Convert.ToDateTime(Result.Rows[i]["BookingDate"]).ToString("dd/MM/yyyy");
                    objlist.Add(objdetail);
                }
                return objlist;
            }
            catch (Exception Ex)
            {
                GlobalMethods.WriteError(Ex.Message);
                return objlist;
            }
        }

        /// <summary>
        /// Keeps the chosen OrderID and RRID in server session, overwriting any previous pair. It
        /// then finds the NavigationID of the menu entry whose path contains
        /// RadiologyReporting.aspx. It returns a relative link whose Navigation value is passed
        /// through Encryption.Encode, matching the Navigation value that Page_Load passes through
        /// Encryption.Decode.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string ShowDetail(int OrderID, int RRID)
        {
            HttpContext.Current.Session["OrderID"] = OrderID;
            HttpContext.Current.Session["RRID"] = RRID;
            string NavID = VeltaVex.AlertMessage.Get_details("select NavigationID from Menu_Navigation with (nolock) where path like '%RadiologyReporting.aspx%'");
            return "RadiologyReporting.aspx?Navigation=" + Encryption.Encode(NavID);
        }

        #endregion Result

        #region Floating Help For Result
        /// <summary>
        /// Puts the helphtml text of the given HelpID into a MessageDetail's MessageName; any
        /// exception is rethrown to the caller unchanged.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object GetHelpDetail(int HelpID)
        {
            AppCode.BO.MessageDetail objMessageDetail = new AppCode.BO.MessageDetail();
            try
            {
                objMessageDetail.MessageName = "";
                objMessageDetail.MessageName = VeltaVex.AlertMessage.Get_details("select helphtml from LabMaster_TestItemHelp with (nolock) where HelpID='" + HelpID.ToString() + "'");


                return objMessageDetail;

            }
            catch (Exception)
            {

                throw;
            }
        }
        #endregion


        #region SaveReportDetail

        public static object SaveReporting(string OrderID, string ID, string ReportResult, string Code)
        {
            AppCode.BO.MessageDetail objMessageDetail = new AppCode.BO.MessageDetail();

            ParameterList _parameterList = new ParameterList();

            try
            {
                string _query = "Pro_Labourtary_ModilityArrive";
                _parameterList.Add(new SQLParameter("@RRID", ID));
                _parameterList.Add(new SQLParameter("@OrderID", OrderID));
                _parameterList.Add(new SQLParameter("@ModilityNo", ""));
                _parameterList.Add(new SQLParameter("@Arrived", 1));
                _parameterList.Add(new SQLParameter("@Rejected", 0));
                _parameterList.Add(new SQLParameter("@RejectedDetail", ""));
                _parameterList.Add(new SQLParameter("@RejectedBy", ""));
                _parameterList.Add(new SQLParameter("@RejectedAt", DateTime.ParseExact("01/01/1900", "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                _parameterList.Add(new SQLParameter("@DoctorID", 0));
                _parameterList.Add(new SQLParameter("@Result", ReportResult));
                // Formatting DateTime.Now as dd/MM/yyyy and parsing it back strips the time,
                // leaving today at midnight. The next line parses only HH:mm, which gives today's
                // date with hours and minutes and drops seconds, so 14:37:52 becomes 14:37:00.
                _parameterList.Add(new SQLParameter("@ResultDate", DateTime.ParseExact(DateTime.Now.ToString("dd/MM/yyyy"), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                _parameterList.Add(new SQLParameter("@ResultTime", DateTime.ParseExact(DateTime.Now.ToString("HH:mm"), "HH:mm", System.Globalization.CultureInfo.InvariantCulture)));
                _parameterList.Add(new SQLParameter("@BillID", 0));
                _parameterList.Add(new SQLParameter("@Action", Code));
                _parameterList.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                ExecuteQuery.ExecuteNonQuery(_query, _parameterList, 0);


                // After execution, the first parameter, @RRID, is read back and converted to int.
                // A value that cannot convert makes Convert.ToInt32 throw, and the catch rethrows
                // it.
                return Convert.ToInt32(_parameterList[0].ParameterValue);
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        #region  Print Bill
        /// <summary>
        /// Returns null without a session or the P_Print right for this page. The OrderID must also
        /// belong to a centre the user holds with Status=1; otherwise no rows come back and the
        /// method returns an empty string.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string PrintRadiologyBillByReport(int ID)
        {

            StringBuilder sb = new StringBuilder();
            if (!UserSession.CheckSession() || !UserSession.HasRight("Navigation/RadiologyWorking/RadiologyWorkload.aspx", "P_Print"))
                return null;
            try
            {
                sb.Length = 0;

                string Querycommand = "select * from View_reportRadiologyDetail with (nolock) where OrderID='" + ID.ToString() + "' and OrderID in (select OrderID from View_RadiologyReporting with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1))";

                DataTable dt = VeltaVex.AlertMessage.FillDataTable(Querycommand);
                // Each row whose Result is non-empty adds a complete report block (letterhead,
                // rule, title, patient details, test line, result, signatures, end marker).
                // Several items under one order therefore print one after another. Rows with an
                // empty Result add nothing, and if every row is empty the string returned is
                // empty.
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {

                        if (dt.Rows[i]["Result"].ToString() != "")
                        {
                            sb.Append("<center>");
                            sb.Append("<table class='nav-justified' style='font-family:Arial; width:800px;border-collapse:collapse;'>");

                            // Empty 10%-wide cells span the four header rows on both sides,
                            // keeping the letterhead text in the centre column.
                            sb.Append("<tr><td align='center' rowspan='4'style='width:10%' ></td>");

                            sb.Append("<td align='center' style='font-size:13pt;'>");
                            // Database text is HTML-encoded before it is inserted, so characters
                            // such as < or & print as text rather than being read as markup.
                            sb.Append("<strong>" + HttpUtility.HtmlEncode(dt.Rows[i]["CompanyName"].ToString().ToUpper()) + "</strong></td>");
                            sb.Append("<td align='center' rowspan='4'style='width:10%' ></td></tr>");

                            sb.Append("<tr><td align='center' style='font-size:11pt;'><strong>" + HttpUtility.HtmlEncode(dt.Rows[i]["OwnerName"].ToString()) + "</strong></td></tr>");
                            sb.Append("<tr><td align='center' style='font-size:11pt;'><strong>" + HttpUtility.HtmlEncode(dt.Rows[i]["Address"].ToString()) + "</strong></td></tr>");
                            // The phone line joins Mobile and EmergencyMobile with a comma, and
                            // the email and website become mailto and href links.
                            sb.Append("<tr><td align='center' style='font-size:11pt;'><strong>Ph No. " + HttpUtility.HtmlEncode(dt.Rows[i]["Mobile"].ToString()) + "," + HttpUtility.HtmlEncode(dt.Rows[i]["EmergencyMobile"].ToString()) + " <a href='mailto:" + HttpUtility.HtmlEncode(dt.Rows[i]["EmailID"].ToString()) + "'> " + HttpUtility.HtmlEncode(dt.Rows[i]["EmailID"].ToString()) + " </a> <a href='" + HttpUtility.HtmlEncode(dt.Rows[i]["Website"].ToString()) + "'>" + HttpUtility.HtmlEncode(dt.Rows[i]["Website"].ToString()) + "</a></strong></td></tr>");
                            sb.Append("</table>");

                            sb.Append("<table class='nav-justified' style='font-family:Times New Roman; width:800px;border-collapse:collapse;'>");
                            sb.Append(" <tr>");
                            sb.Append("<td align='left'style='width:100%;border-color: #000000; border-width: 2px;border-top-style: solid;border-bottom-style: none;border-left-style: none; border-right-style: none;'></td>");
                            sb.Append("</tr>");
                            sb.Append("</table>");


                            sb.Append("<table class='nav-justified' style='font-family:Times New Roman; width:800px;border-collapse:collapse;'>");
                            sb.Append("<tr>");

                            sb.Append("<td align='Center'style='width:90%; padding:5px; border-color: #000000; border-width: 1px;border-top-style: none;border-bottom-style: none;border-left-style: none; border-right-style: none;font-size:14pt;'><b>Radiology Report</ b></td>");
                            sb.Append("<td align='right'style='width:10%; padding:5px; border-color: #000000; border-width: 1px;border-top-style: none;border-bottom-style: none;border-left-style: none; border-right-style: none;font-size:14pt;'></td>");
                            sb.Append("</tr>");
                            sb.Append("</table>");

                            sb.Append("<table class='nav-justified' style='font-family:Times New Roman; width:800px;border-collapse:collapse;'>");
                            sb.Append("<tr>");
                            sb.Append("<td align='left'style='width:12%;padding-left: 5px; border-color: #000000; border-width: 1px;border-top-style: solid;border-bottom-style: none;border-left-style: none; border-right-style: none;font-size:10pt;'><b>UHID No.</b></td>");
                            sb.Append("<td align='left'style='width:23%;padding-left: 5px; border-color: #000000; border-width: 1px;border-top-style: solid;border-bottom-style: none;border-left-style: none; border-right-style: none;font-size:10pt;'><b>:&nbsp;</b>" + HttpUtility.HtmlEncode(dt.Rows[i]["UHID"].ToString()) + "</td>");
                            sb.Append("<td align='left'style='width:12%;padding-left: 5px; border-color: #000000; border-width: 1px;border-top-style: solid;border-bottom-style: none;border-left-style: none; border-right-style: none;font-size:10pt;'><b>Reporting Date </b></td>");
                            // Reporting Date is the time of printing, while the Date cell below
                            // comes from the stored BillOpenDate.
                            sb.Append("<td align='left'style='width:18%;padding-left: 5px; border-color: #000000; border-width: 1px;border-top-style: solid;border-bottom-style: none;border-left-style: none; border-right-style: none;font-size:10pt;'><b>: " + DateTime.Now.ToString("dd/MM/yyyy HH:mm") + "&nbsp;</b></td>");
                            sb.Append("</tr>");
                            sb.Append("<tr>");
                            sb.Append("<td align='left'style='width:12%;padding-left: 5px; border-color: #000000; border-width: 1px;border-top-style: none;border-bottom-style: none;border-left-style: none; border-right-style: none;font-size:10pt;'><b>Patient Name</b></td>");
                            sb.Append("<td align='left'style='width:23%;padding-left: 5px; border-color: #000000; border-width: 1px;border-top-style: none;border-bottom-style: none;border-left-style: none; border-right-style: none;font-size:10pt;'><b>:&nbsp;</b>" + HttpUtility.HtmlEncode(dt.Rows[i]["PatientName"].ToString()) + "</td>");
                            sb.Append("<td align='left'style='width:12%;padding-left: 5px; border-color: #000000; border-width: 1px;border-top-style: none;border-bottom-style: none;border-left-style: none; border-right-style: none;font-size:10pt;'><b>Date</b></td>");
                            // BillOpenDate is turned into a string and parsed back by
                            // Convert.ToDateTime under the server culture. An empty value throws
                            // FormatException, which reaches the catch that returns the message
                            // text.
                            sb.Append("<td align='left'style='width:18%;padding-left: 5px; border-color: #000000; border-width: 1px;border-top-style: none;border-bottom-style: none;border-left-style: none; border-right-style: none;font-size:10pt;'><b>:&nbsp;</b>" + Convert.ToDateTime(dt.Rows[i]["BillOpenDate"].ToString()).ToString("dd/MM/yyyy HH:mm") + "</td>");
                            sb.Append("</tr>");
                            sb.Append("<tr>");
                            sb.Append("<td align='left'style='width:12%;padding-left: 5px; border-color: #000000; border-width: 1px;border-top-style: none;border-bottom-style: none;border-left-style: none; border-right-style: none;font-size:10pt;'><b>Kin Name</b></td>");
                            sb.Append("<td align='left'style='width:23%;padding-left: 5px; border-color: #000000; border-width: 1px;border-top-style: none;border-bottom-style: none;border-left-style: none; border-right-style: none;font-size:10pt;'><b>:&nbsp;</b>" + HttpUtility.HtmlEncode(dt.Rows[i]["GuardianName"].ToString()) + "</td>");
                            sb.Append("<td align='left'style='width:12%;padding-left: 5px; border-color: #000000; border-width: 1px;border-top-style: none;border-bottom-style: none;border-left-style: none; border-right-style: none;font-size:10pt;'><b>Age/Gender</b></td>");

                            string AgeInfo = "";
                            AgeInfo = dt.Rows[i]["AgeYear"].ToString();
                            string SexInfo = "";
                            // GenderID M, F and O map to Male, Female and Other. Any other code
                            // leaves SexInfo empty, so an AgeYear of 25 prints as 25Y / with
                            // nothing after the slash, while F prints as 25Y / Female.
                            if (dt.Rows[i]["GenderID"].ToString() == "M")
                                SexInfo = "Male";
                            if (dt.Rows[i]["GenderID"].ToString() == "F")
                                SexInfo = "Female";
                            if (dt.Rows[i]["GenderID"].ToString() == "O")
                                SexInfo = "Other";
                            sb.Append("<td align='left'style='width:18%;padding-left: 5px; border-color: #000000; border-width: 1px;border-top-style: none;border-bottom-style: none;border-left-style: none; border-right-style: none;font-size:10pt;'><b>:&nbsp;</b>" + HttpUtility.HtmlEncode(dt.Rows[i]["AgeYear"].ToString()) + "Y <b> / </b>" + SexInfo + "</td>");
                            sb.Append("</tr>");
                            sb.Append("<tr>");
                            sb.Append("<td align='left' style='width:12%; padding-left: 5px; border-color: #000000; border-width: 1px;border-top-style: none;border-bottom-style: none;border-left-style: none; border-right-style: none;font-size:10pt;'><b>Address</b></td>");
                            sb.Append("<td align='left' colspan='3'style='width:53%; padding-left: 5px; border-color: #000000; border-width: 1px;border-top-style: none;border-bottom-style: none;border-left-style: none; border-right-style: none;font-size:10pt;'><b>:&nbsp;</b>" + HttpUtility.HtmlEncode(dt.Rows[i]["PAddress"].ToString()) + "</td>");
                            sb.Append("</tr>");

                            sb.Append("<tr>");
                            sb.Append("<td align='left' style='width:12%; padding-left: 5px; border-color: #000000; border-width: 1px;border-top-style: none;border-bottom-style: none;border-left-style: none; border-right-style: none;font-size:10pt;'></td>");
                            sb.Append("<td align='left' colspan='3'style='width:53%; padding-left: 5px; border-color: #000000; border-width: 1px;border-top-style: none;border-bottom-style: none;border-left-style: none; border-right-style: none;font-size:10pt;'><b>:&nbsp;</b>EmailID :<b>" + HttpUtility.HtmlEncode(dt.Rows[i]["PEmailID"].ToString()) + " ,&nbsp;</b> Contact No.:&nbsp;<b>" + HttpUtility.HtmlEncode(dt.Rows[i]["PMobile"].ToString()) + "</b></td>");
                            sb.Append("</tr>");
                            sb.Append("</table>");
                            sb.Append("<table class='nav-justified' style='font-family:Times New Roman; width:800px;border-collapse:collapse;'>");
                            sb.Append(" <tr>");
                            sb.Append("<td align='left'style='width:100%;border-color: #000000; border-width: 2px;border-top-style: solid;border-bottom-style: none;border-left-style: none; border-right-style: none;'></td>");
                            sb.Append("</tr>");
                            sb.Append("</table>");
                            sb.Append("<table class='nav-justified' style='font-family:Times New Roman; width:800px;border-collapse:collapse;'>");
                            sb.Append("<tr>");
                            // Department, group and test names are joined with | into one bold
                            // line above the result.
                            sb.Append("<td align='left'style=' padding-left: 5px; border-color: #000000; border-width: 1px;border-top-style: solid;border-bottom-style: none;border-left-style: none; border-right-style: none;font-size:10pt;'><b> Department : " + HttpUtility.HtmlEncode(dt.Rows[i]["DepartmentName"].ToString()) + " |  GroupName :  " + HttpUtility.HtmlEncode(dt.Rows[i]["Groupname"].ToString()) + " |  TestName : " + HttpUtility.HtmlEncode(dt.Rows[i]["TestName"].ToString()) + "</b></td>");
                            sb.Append("</tr>");
                            sb.Append("<tr>");
                            sb.Append("<td align='left'style=' padding-left: 5px; border-color: #000000; border-width: 1px;border-top-style: solid;border-bottom-style: none;border-left-style: none; border-right-style: none;font-size:10pt;'><br />" + dt.Rows[i]["Result"].ToString() + "</td>");
                            sb.Append("</tr>");



                            sb.Append("</table>");

                            // Three line breaks leave space above the user and doctor signature
                            // row.
                            sb.Append("<br><br><br>");
                            sb.Append("<table class='nav-justified' style='font-family:Times New Roman; width:800px;border-collapse:collapse;'>");
                            sb.Append("<tr>");

                            sb.Append("<td align='left'style='width:50%; padding-left: 5px; border-color: #000000; border-width: 1px;border-top-style: none;border-bottom-style: none;border-left-style: none; border-right-style: none;font-size:10pt;'><b>USER:</b>" + HttpUtility.HtmlEncode(dt.Rows[i]["UserName"].ToString()) + "</td>");

                            sb.Append("<td align='right'style='width:50%; padding-left: 50px; border-color: #000000; border-width: 1px;border-top-style: none;border-bottom-style: none;border-left-style: none; border-right-style: none;font-size:10pt;'><b>Signature of the Doctor: " + HttpUtility.HtmlEncode(dt.Rows[i]["DoctorName"].ToString()) + "</td>");
                            sb.Append("</tr>");
                            sb.Append("</table>");
                            sb.Append("<table class='nav-justified' style='font-family:Times New Roman; width:800px;border-collapse:collapse;'>");
                            sb.Append("<tr>");
                            // An end-of-report line closes each block, separating consecutive
                            // results within one printout.
                            sb.Append("<td align='center'style='width:100%; padding-left: 5px; border-color: #000000; border-width: 0px;border-top-style: solid;border-bottom-style: none;border-left-style: none; border-right-style: none;font-size:8pt;'><b>~~~~~~ End Report ~~~~~~</b></td>");
                            sb.Append("<tr>");
                            sb.Append("</table>");
                            sb.Append("</center>");
                        }

                    }
                    return sb.ToString();
                }
                return "";
            }
            catch (Exception Ex)
            {

                // On failure the error is logged and its message is returned in place of HTML, so
                // the caller gets text rather than null or an exception.
                GlobalMethods.WriteError(Ex.Message);
                return Ex.Message;
            }
        }
        #endregion
        #region Verified Order
        /// <summary>
        /// Returns null without a session or the P_Update right. Validate true sets LISVerified to
        /// 1 and false sets it to 0; both cases record the current user in VerifiedBy on the
        /// Bill_OrderDetail rows of the order.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object validateOrder(int ID, Boolean Validate)
        {
            if (!UserSession.CheckSession() || !UserSession.HasRight("Navigation/RadiologyWorking/RadiologyWorkload.aspx", "P_Update"))
                return null;
            AppCode.BO.MessageDetail objMessageDetail = new AppCode.BO.MessageDetail();

            try
            {
                objMessageDetail.MessageName = "";

                string Error = "";

                int IsVerify = Validate ? 1 : 0;//Boolean to Integer
                VeltaVex.AlertMessage.Insert("update Bill_OrderDetail set LISVerified=" + IsVerify.ToString() + " ,VerifiedBy=" + GlobalProperties.UserLogin.UserID.ToString() + " where OrderID='" + ID.ToString() + "'", out Error);

                // ResultStatus changes only when the stored result text is non-empty: V when
                // verifying and C when unverifying. An order without result text keeps its
                // ResultStatus.
                if (VeltaVex.AlertMessage.Get_details("select result from Labourtary_RadiologyReporting with (nolock) where  OrderID='" + ID.ToString() + "'") != "")
                {
                    if (Validate)
                        VeltaVex.AlertMessage.Insert("update Labourtary_RadiologyReporting set ResultStatus='V' where OrderID='" + ID.ToString() + "'", out Error);
                    else
                        VeltaVex.AlertMessage.Insert("update Labourtary_RadiologyReporting set ResultStatus='C' where OrderID='" + ID.ToString() + "'", out Error);
                }


                // Each Insert overwrites Error, so MessageName carries the outcome of the last
                // statement run.
                objMessageDetail.MessageName = Error;

                return objMessageDetail;

            }
            catch (Exception)
            {

                throw;
            }
        }
        #endregion

        #region Delete Result
        /// <summary>
        /// Returns null without a session or the P_Delete right. The result is located by OrderID
        /// alone: its text is emptied and its date and time are set to null. Then the order's
        /// LISVerified and LISActive flags are both set to 0.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object DeleteResult(int ID, int OrderID)
        {
            if (!UserSession.CheckSession() || !UserSession.HasRight("Navigation/RadiologyWorking/RadiologyWorkload.aspx", "P_Delete"))
                return null;
            AppCode.BO.MessageDetail objMessageDetail = new AppCode.BO.MessageDetail();

            try
            {
                objMessageDetail.MessageName = "";

                string Error = "";


                VeltaVex.AlertMessage.Insert("update  Labourtary_RadiologyReporting set Result='',ResultDate=null,ResultTime=null where OrderID='" + OrderID.ToString() + "'", out Error);

                // This update runs after the first one whatever that one reported.
                VeltaVex.AlertMessage.Insert("update  Bill_OrderDetail set LISVerified='" + 0 + "',LISActive=0 where OrderID='" + OrderID.ToString() + "'", out Error);

                // The second Insert overwrote Error, so MessageName reflects only the
                // Bill_OrderDetail update.
                objMessageDetail.MessageName = Error;

                return objMessageDetail;

            }
            catch (Exception)
            {

                throw;
            }
        }
        #endregion
    }
}
