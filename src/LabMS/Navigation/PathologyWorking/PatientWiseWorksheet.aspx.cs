/*
 * Runs a pathology worksheet page that lists bills patient by patient. On load it checks the
 * session, decodes the navigation id from the query string and looks up the save, update, delete
 * and print permissions, either by role or by user. It writes those permissions into hidden fields
 * for the client script. Two page methods serve the client: one returns up to 50 recent bills,
 * each with a countdown to its turnaround deadline, and the other prepares the session and returns
 * the URL of the output page for printing. PrintWorkSheet reads the NavigationID that Page_Load
 * stored in the session, so the page must have loaded in the same session first.
 */
using AppCode.BO;
using System;
using System.Data;
using System.Web.Services;
using System.Globalization;
using System.Web;
using Security.BusinessLogic.UserAccess;

namespace LabMS.Navigation.PathologyWorking
{
    public partial class PatientWiseWorksheet : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Common.GlobalProperties.SessionView()) Response.Redirect(ResolveClientUrl("~/Default.aspx"));

            try
            {
                // A missing or undecodable Navigation parameter, a failed query, or an empty
                // permission result rethrown by SetPermissionDetail all end in the catch, which
                // redirects to the access-denied anchor.
                int Navigation = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                // PrintWorkSheet later reads this session value to find the procedure name and to
                // build the output URL.
                System.Web.HttpContext.Current.Session["NavigationID"] = Navigation;
                DataTable dtPermission;
                // A UserType of 0 reads permissions for the role; any other value reads them for
                // the individual user.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                    dtPermission = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + Navigation + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID + "");
                else
                    dtPermission = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + Navigation + " and UserID=" + Common.GlobalProperties.UserLogin.UserID + "");

                SetPermissionDetail(dtPermission);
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
                // Only the first row is used. An empty table throws here, and the error is logged
                // and rethrown so that Page_Load redirects.
                hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();
                hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();
                hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
                hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();
                System.Web.HttpContext.Current.Session["WorkloadPrint"] = navigationAuthority.Rows[0]["P_Print"].ToString();
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }
        
        [WebMethod]
        public static PathologyDetailList GetWorkloadDetail(string FromDate, string ToDate, string PatientFilter)
        {
            // A failed session check returns null rather than an empty list, so the client can
            // tell the two apart.
            if(!UserSession.CheckSession()) return null;
            PathologyDetailList Detail = new PathologyDetailList();
            try
            {
                // The dates arrive as dd/MM/yyyy and are rewritten as yyyyMMdd. ToDate is moved
                // one day forward and compared with <, so bookings from the whole ToDate day are
                // included. Single quotes in the filter are doubled before the contains match. The
                // results are capped at the 50 highest BillIDs. A date that fails to parse throws
                // and lands in the outer catch, which returns an empty list.
                string Query = "select top 50  * from View_LabourtaryWorkloadDetailByBill with (nolock) " +
                "where CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID + "'  and Status=1) and " +
                "BookingDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and BookingDate < '" +
                DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and patientbookingfilter like '%" + (PatientFilter ?? "").Replace("'", "''") + "%' order by BillID desc";

                DataTable dtBooking = VeltaVex.AlertMessage.FillDataTable(Query);

                for (int i = 0; i < dtBooking.Rows.Count; i++)
                {
                    PathologyDetail pathologyDetail = new PathologyDetail();
                    pathologyDetail.BillID = Convert.ToInt32(dtBooking.Rows[i]["BillID"]);
                    pathologyDetail.UHID = dtBooking.Rows[i]["UHID"].ToString();
                    pathologyDetail.PatientName = dtBooking.Rows[i]["PatientName"].ToString();
                    pathologyDetail.Mobile = dtBooking.Rows[i]["Mobile"].ToString();
                    pathologyDetail.EmailID = dtBooking.Rows[i]["EmailID"].ToString();
                    pathologyDetail.Age = dtBooking.Rows[i]["Age"].ToString();
                    pathologyDetail.BloodGroup = dtBooking.Rows[i]["BloodGroup"].ToString();
                    pathologyDetail.TestList = dtBooking.Rows[i]["TestList"].ToString();
                    pathologyDetail.BillType = dtBooking.Rows[i]["BillType"].ToString();
                    pathologyDetail.BillNo = dtBooking.Rows[i]["BillNo"].ToString();

                    pathologyDetail.BillOpenDate = dtBooking.Rows[i]["BillOpenDate"].ToString();
                    
                    pathologyDetail.CentreName = dtBooking.Rows[i]["CentreName"].ToString();
                    pathologyDetail.DoctorName = dtBooking.Rows[i]["DoctorName"].ToString();

                    // A non-boolean or null value throws here. The outer catch then returns only
                    // the rows added before this one.
                    pathologyDetail.Status = Convert.ToBoolean(dtBooking.Rows[i]["Status"]);
                    pathologyDetail.VerifiedStatus = Convert.ToBoolean(dtBooking.Rows[i]["VerifiedStatus"]);
                    pathologyDetail.Recheck = dtBooking.Rows[i]["ReportValidation"].ToString();

                    try
                    {
                        // The receive date and time sit in separate columns. The date part of one
                        // and the time part of the other are joined into a string and parsed back
                        // into a single DateTime.
                        string receiveDateTime = Convert.ToDateTime( dtBooking.Rows[i]["ReceiveDate"]).ToString("dd/MM/yyyy") + " " + Convert.ToDateTime(dtBooking.Rows[i]["ReceiveTime"]).ToString("HH:mm:ss");
                        DateTime receivedDateTime = DateTime.ParseExact(receiveDateTime, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);

                        // TATTime must be "hours:minutes" text. For example, "24:30" adds 24h 30m
                        // to the receive time. A value with no colon or with non-numeric parts
                        // throws, and the timer then reads "Sample Detail Missing".
                        int hours = Convert.ToInt32(dtBooking.Rows[i]["TATTime"].ToString().Split(':')[0]);
                        int minutes = Convert.ToInt32(dtBooking.Rows[i]["TATTime"].ToString().Split(':')[1]);
                        TimeSpan timeToAdd = new TimeSpan(hours, minutes, 0);
                        DateTime dueDateTime = receivedDateTime.Add(timeToAdd);
                        TimeSpan TATTime = dueDateTime-DateTime.Now;
                        // This gives the time left until the deadline. With 90.5 minutes left it
                        // shows "1H:30M:30S". Once a bill is overdue every part turns negative,
                        // and (int) truncates toward zero: 30 minutes overdue gives "0H:-30M:0S".
                        pathologyDetail.TATTimer = (int)TATTime.TotalHours + "H:" + TATTime.Minutes + "M:" + TATTime.Seconds + "S";
                    }
                    catch (Exception ex)
                    {
                        Common.GlobalMethods.WriteError(ex.Message);
                        pathologyDetail.TATTimer = "Sample Detail Missing";
                    }
                    Detail.Add(pathologyDetail);
                }
                return Detail;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return Detail;
            }
        }


        [WebMethod]
        public static string PrintWorkSheet(int ID, string Type)
        {
            if (!UserSession.CheckSession())
                return null;

            try
            {
                // If ID is zero or negative the method returns the literal "Error", and if an
                // exception occurs it returns the message text. The client therefore has to tell
                // these strings apart from a URL.
                if (ID > 0)
                {
                    // DataInformation is cleared so the output page does not pick up data left
                    // from an earlier request.
                    HttpContext.Current.Session["DataInformation"] = null;
                    HttpContext.Current.Session["Procedure"] = VeltaVex.AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"] + "'");

                    HttpContext.Current.Session["ID"] = ID;
                   // NavigationID, ID, Type and the procedure name are each encoded before being
                   // placed in the query string of the output page.
                   return ((System.Web.UI.Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=" + Security.Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString()) + "&@ID=" + Security.Encryption.Encode(ID.ToString()) + "&@Type=" + Security.Encryption.Encode(Type.ToString()) + "&ProcedureName=" + Security.Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));
                }
                else
                {
                    return "Error";
                }
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return ex.Message;
            }
        }
    }
}
