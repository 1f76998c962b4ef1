/*
 * Runs an ASP.NET page that lists outsourced pathology bills and lets staff attach outsource
 * reports, record validation and open a print view. Page_Load decodes the navigation ID from the
 * query string and stores it in session. It then loads the user's permission row, by role when
 * UserType is 0 and by user otherwise, and copies its flags into hidden fields and the print flag
 * into session. The static web methods are called from client script and read that session state.
 * For example, PrintPathologyBillByReport needs NavigationID and WorkloadPrint, so the page must
 * have loaded earlier in the same session. GetWorkloadDetail feeds the grid, and the other methods
 * write through stored procedures or pass identifiers to other pages through session.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LabMS.Navigation.PathologyWorking
{
    public partial class WorkloadByOutsource : System.Web.UI.Page
    {
        /// <summary>
        /// The session check sits outside the try block, so its redirect ends the response before
        /// any permission lookup. Any failure inside the try, including a missing or undecodable
        /// Navigation parameter, sends the user to the access-denied anchor instead.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Common.GlobalProperties.SessionView())
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            }
            try
            {
                // A missing Navigation parameter makes ToString throw on null. A decoded value
                // outside the Int16 range (-32768..32767) makes Convert.ToInt16 throw
                // OverflowException. Both cases fall to the catch below.
                int navigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));    
                System.Web.HttpContext.Current.Session["NavigationID"] = navigationID;
           
                System.Data.DataTable dtPermission;
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                {
                    // Users with UserType 0 get permissions through their role. Every other user
                    // type is matched on its own UserID.
                    dtPermission = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + navigationID + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID + "");
                }

                else
                {
                    dtPermission = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + navigationID + " and UserID=" + Common.GlobalProperties.UserLogin.UserID + "");
                }

                // When the view returns no row, SetPermissionDetail fails on Rows[0] and rethrows,
                // so Page_Load redirects to access denied.
                SetPermissionDetail(dtPermission);
            }
            catch (Exception)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }          
        }

        public void SetPermissionDetail(System.Data.DataTable navigationAuthority)
        {
            try
            {
                // Only the first returned row is used, even if several roles or users match.
                hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();
                hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();
                hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
                hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();

                // PrintPathologyBillByReport compares this session string with "True". Any other
                // text, such as an empty value, sends it down the branch that records no print
                // event.
                HttpContext.Current.Session["WorkloadPrint"] = navigationAuthority.Rows[0]["P_Print"].ToString();


            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                // The rethrow keeps the original stack and hands control back to Page_Load's
                // catch.
                throw;
            }
        }


        /// <summary>
        /// Selects a bill for the resulting page. The client navigates to the returned relative
        /// URL, and that page reads the bill from session.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string ShowDetail(int BillID)
        {
            // The order, group and sample keys are cleared so values left from an earlier
            // selection cannot combine with the new BillID.
            HttpContext.Current.Session["OrderID"] = null;
            HttpContext.Current.Session["GroupID"] = null;
            HttpContext.Current.Session["SampleID"] = null;
            HttpContext.Current.Session["BillID"] = null;

            HttpContext.Current.Session["BillID"] = BillID;
            return "PathologyResulting.aspx?" + Security.Encryption.Encode("aLEX mORGAN dOE");

        }


        /// <summary>
        /// Returns null when the session check fails. On any other failure it returns whatever rows
        /// were mapped before the error, which may be none.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.PathologyDetailList GetWorkloadDetail(string FromDate, string ToDate, string PatientFilter)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            AppCode.BO.PathologyDetailList objList = new AppCode.BO.PathologyDetailList();
            try
            {
                // Single quotes are doubled so the filter stays inside the SQL literal. A null
                // filter becomes empty, giving like '%%', which matches every non-null
                // patientbookingfilter.
                string safeFilter = (PatientFilter ?? "").Replace("'", "''");

                // Both dates must be in dd/MM/yyyy format, or ParseExact throws and an empty list
                // comes back. The upper bound is ToDate plus one day, exclusive, so the whole
                // ToDate day is included. Results are limited to outsourced bills at centres where
                // the user has an active permission, and to the 50 highest BillIDs.
                string querrynew = "select top 50  * from View_LabourtaryWorkloadOutsource with (nolock) where IsOutsource<>0 and CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID + "'  and Status=1) and BookingDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and patientbookingfilter like '%" + safeFilter + "%' order by BillID desc";


                System.Data.DataTable dtresult = VeltaVex.AlertMessage.FillDataTable(querrynew);


                // Convert.ToInt32 and Convert.ToBoolean throw on DBNull. A null BillID,
                // OutSourceID, Status or VerifiedStatus therefore ends the loop, and the outer
                // catch returns the rows already added.
                for (int i = 0; i < dtresult.Rows.Count; i++)
                {
                    AppCode.BO.PathologyDetail objPhar = new AppCode.BO.PathologyDetail();
                    
                    objPhar.BillID = Convert.ToInt32(dtresult.Rows[i]["BillID"]);
                    objPhar.OutsourceID = Convert.ToInt32(dtresult.Rows[i]["OutSourceID"]);
                    objPhar.OutsourceReport = dtresult.Rows[i]["OutSourceReport"].ToString();
                 
                    
                    objPhar.UHID = dtresult.Rows[i]["UHID"].ToString();
                    objPhar.PatientName = dtresult.Rows[i]["PatientName"].ToString();
                    objPhar.Mobile = dtresult.Rows[i]["Mobile"].ToString();
                    objPhar.EmailID = dtresult.Rows[i]["EmailID"].ToString();
                    objPhar.Age = dtresult.Rows[i]["Age"].ToString();
                    objPhar.BloodGroup = dtresult.Rows[i]["BloodGroup"].ToString();
                    objPhar.TestList = dtresult.Rows[i]["OutsourceTestList"].ToString();
                    objPhar.BillType = dtresult.Rows[i]["BillType"].ToString();
                    objPhar.BillNo = dtresult.Rows[i]["BillNo"].ToString();
                    objPhar.BillOpenDate = dtresult.Rows[i]["BillOpenDate"].ToString();
                    objPhar.CentreName = dtresult.Rows[i]["CentreName"].ToString();
                    objPhar.DoctorName = dtresult.Rows[i]["DoctorName"].ToString();
                    objPhar.Status = Convert.ToBoolean(dtresult.Rows[i]["Status"]);
                    objPhar.VerifiedStatus = Convert.ToBoolean(dtresult.Rows[i]["VerifiedStatus"]);
                    objPhar.Recheck = dtresult.Rows[i]["ReportValidation"].ToString();
                    // This inner try keeps a bad receive or turnaround value from dropping the
                    // row. Only TATTimer falls back to the message below.
                    try
                    {


                        // Takes the date part of ReceiveDate and the time part of ReceiveTime and
                        // joins them into one timestamp. A DBNull in either column throws here.
                        string TimeReceive = Convert.ToDateTime(dtresult.Rows[i]["ReceiveDate"]).ToString("dd/MM/yyyy") + " " + Convert.ToDateTime(dtresult.Rows[i]["ReceiveTime"]).ToString("HH:mm:ss");
                        DateTime dtReceive = DateTime.ParseExact(TimeReceive, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

                        // TATTime is read as hours:minutes. For example, "24:30" gives Th=24 and
                        // Tm=30, so the TimeSpan below is one day and thirty minutes. A value
                        // without a colon throws on index [1] and is caught.
                        int Th = Convert.ToInt32(dtresult.Rows[i]["TATTime"].ToString().Split(':')[0]);
                        int Tm = Convert.ToInt32(dtresult.Rows[i]["TATTime"].ToString().Split(':')[1]);

                        TimeSpan objTS = new TimeSpan(Th, Tm, 0);

                        DateTime dtRecive = dtReceive + objTS;
                        // Subtracts the current server time from the due time, so the result turns
                        // negative once the turnaround time has passed.
                        TimeSpan Timer = dtRecive - DateTime.Now;


                        // Hours are truncated from TotalHours so that days show as hours. For
                        // example, 25h 5m 7s left gives "25H:5M:7S". Ninety minutes overdue gives
                        // TotalHours -1.5, so the text is "-1H:-30M:0S".
                        objPhar.TATTimer = ((int)Timer.TotalHours).ToString() + "H:" + Timer.Minutes.ToString() + "M:" + Timer.Seconds.ToString() + "S";
                    }
                    catch (Exception exd)
                    {
                        Common.GlobalMethods.WriteError(exd.Message);
                        objPhar.TATTimer = "Sample Detail Missing";

                    }

                    objList.Add(objPhar);
                }



                return objList;
            }
            catch (Exception ex)
            {
                // A failure partway through still returns the partly filled list, so the client
                // cannot tell a short result from an error.
                Common.GlobalMethods.WriteError(ex.Message);
                return objList;
            }
        }

  

  

     
        /// <summary>
        /// Returns null unless the session is valid and the user holds P_Print on this page.
        /// Otherwise it returns an output URL, "Error" for a non-positive ID, or an exception
        /// message.
        /// </summary>
        [System.Web.Services.WebMethod]

        public static string PrintPathologyBillByReport(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession() || !Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/PathologyWorking/WorkloadByOutsource.aspx", "P_Print"))
                return null;

            try
            {
                bool URFStatus = false;

                // The Where already keeps only active rows, so URFStatus ends up true exactly when
                // any active URF setting exists.
                foreach (AppCode.BO.SettingInfo item in Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "URF" && o.Active == true))
                {
                    URFStatus = item.Active;

                }

                // With URF off, the page-load print flag decides between a recorded print
                // (header/footer "1") and an unrecorded preview (header/footer "0").
                if (!URFStatus)
                {
                    if (Convert.ToString(HttpContext.Current.Session["WorkloadPrint"]) == "True")
                    {

                        // The print event is recorded before the ID check, so an ID of 0 or below
                        // still reaches the procedure and then returns "Error".
                        ReportPrintValidate(ID, true);

                        if (ID > 0)
                        {

                            System.Web.HttpContext.Current.Session["DataInformation"] = null;
                            // The procedure name is looked up by the NavigationID that Page_Load
                            // stored. If that session value is missing, the ToString call in the
                            // URL below throws, and the catch returns the exception text.
                            System.Web.HttpContext.Current.Session["Procedure"] = VeltaVex.AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + System.Web.HttpContext.Current.Session["NavigationID"] + "'");
                            HttpContext.Current.Session["ID"] = ID;

                           // Each query value is encoded separately before being appended.
                           // ResolveUrl turns the app-relative path into one the browser can
                           // follow.
                           return ((Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?@NavigationID="+ Security.Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString()) + "&@ID=" + Security.Encryption.Encode(ID.ToString()) + "&@H=" + Security.Encryption.Encode("1") + "&@F=" + Security.Encryption.Encode("1") + "&ProcedureName=" + Security.Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));
                           
                        }
                        else
                        {
                            return "Error";
                        }                      
                    }
                    else
                    {
                        // This branch stores no ID and clears no DataInformation. It passes "0"
                        // for both H and F and skips the print record.
                        System.Web.HttpContext.Current.Session["Procedure"] = VeltaVex.AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + System.Web.HttpContext.Current.Session["NavigationID"] + "'");
                        return ((Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=" + Security.Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString()) + "&@ID=" + Security.Encryption.Encode(ID.ToString()) + "&@H=" + Security.Encryption.Encode("0") + "&@F=" + Security.Encryption.Encode("0") + "&ProcedureName=" + Security.Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));
                    }
                }
                else
                {

                    // With URF on, the printing path runs whether or not WorkloadPrint is "True".
                    ReportPrintValidate(ID, true);
                    if (ID > 0)
                    {

                        System.Web.HttpContext.Current.Session["DataInformation"] = null;
                        System.Web.HttpContext.Current.Session["Procedure"] = VeltaVex.AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + System.Web.HttpContext.Current.Session["NavigationID"] + "'");
                        HttpContext.Current.Session["ID"] = ID;

                        return ((Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=" + Security.Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString()) + "&@ID=" + Security.Encryption.Encode(ID.ToString()) + "&@H=" + Security.Encryption.Encode("1") + "&@F=" + Security.Encryption.Encode("1") + "&ProcedureName=" + Security.Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));
                    }
                    else
                    {
                        return "Error";
                    }                   
                }
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                // The exception message itself becomes the return value, so the client receives it
                // in place of a URL.
                return ex.Message;
            }
        }

        /// <summary>
        /// Records a bill-level validation through Pro_Labourtary_ResultValidateDetail. It returns
        /// "" when the row was written, "OK" when it was skipped, "error" on failure and null
        /// without a session.
        /// </summary>
        [System.Web.Services.WebMethod]

        public static string ReportValidate(int BillID, Boolean Status)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            try
            {
                bool URFStatus = false;

                foreach (AppCode.BO.SettingInfo item in Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "URF" && o.Active == true))
                {
                    URFStatus = item.Active;

                }

                if (!URFStatus)
                {
                    // When URF is off, only a user linked to a doctor on one of the bill's order
                    // lines may validate, unless the ADV setting is active.
                    string DoctorID = VeltaVex.AlertMessage.Get_details("select DoctorID from user_UserDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID + "' ");

                    // A DoctorID of "0" is replaced before the count below, so it does not match
                    // order lines whose doctor columns hold 0.
                    if (DoctorID == "0")
                        DoctorID = "9999999";

                    string RDDCount = "0";
                    string DoctorCount = "0";

                    bool CheckStatus = false;

                    // Like the URF loop, this sets CheckStatus true exactly when any active ADV
                    // setting exists.
                    foreach (AppCode.BO.SettingInfo item in Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "ADV" && o.Active == true))
                    {
                        CheckStatus = item.Active;

                    }

                    // Counts the order lines in which any of the four doctor columns equals the
                    // user's DoctorID. An active ADV setting skips the count and uses "#", which
                    // is non-zero.
                    if (!CheckStatus)
                        RDDCount = VeltaVex.AlertMessage.Get_details("select count(*) from Bill_OrderDetail with (nolock) where BillID='" + BillID + "' and (CondDoctorID='" + DoctorID + "' or Cond1DoctorID='" + DoctorID + "' or Cond2DoctorID ='" + DoctorID + "' or Cond3DoctorID='" + DoctorID + "')");
                    else
                        RDDCount = "#";

                    // A count of "0" skips the write and falls through to return "OK".
                    if (RDDCount != "0")
                    {
                        Database.Common.ParameterList objParam = new Database.Common.ParameterList();
                        objParam.Add(new Database.Common.SQLParameter("@ID", BillID));
                        objParam.Add(new Database.Common.SQLParameter("@Status", Status));
                        objParam.Add(new Database.Common.SQLParameter("@Type", "B"));
                        objParam.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                        objParam.Add(new Database.Common.SQLParameter("@Action", "I"));

                        Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery("Pro_Labourtary_ResultValidateDetail", objParam, 0);
                        return "";
                    }
                }
                else
                {
                    // With URF on, validation is recorded without the doctor check.
                    Database.Common.ParameterList objParam = new Database.Common.ParameterList();
                    objParam.Add(new Database.Common.SQLParameter("@ID", BillID));
                    objParam.Add(new Database.Common.SQLParameter("@Status", Status));
                    objParam.Add(new Database.Common.SQLParameter("@Type", "B"));
                    objParam.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                    objParam.Add(new Database.Common.SQLParameter("@Action", "I"));

                    Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery("Pro_Labourtary_ResultValidateDetail", objParam, 0);
                    return "";

                }

                return "OK";


            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return "error";
            }
        }






        /// <summary>
        /// Records a print event for the given ID through Pro_Labourtary_ResultPrintDetail, with
        /// Type "B" and Action "I". Unlike the other methods it rethrows. When
        /// PrintPathologyBillByReport is the caller, that caller's catch turns the exception into
        /// the returned message.
        /// </summary>
        [System.Web.Services.WebMethod]

        public static string ReportPrintValidate(int OrderID, Boolean Status)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession() || !Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/PathologyWorking/WorkloadByOutsource.aspx", "P_Print"))
                return null;

            try
            {

                Database.Common.ParameterList objParam = new Database.Common.ParameterList();
                objParam.Add(new Database.Common.SQLParameter("@ID", OrderID));
                objParam.Add(new Database.Common.SQLParameter("@Status", Status));
                objParam.Add(new Database.Common.SQLParameter("@Type", "B"));
                objParam.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                objParam.Add(new Database.Common.SQLParameter("@Action", "I"));

                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery("Pro_Labourtary_ResultPrintDetail", objParam, 0);
                return "";
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }

        }






        /// <summary>
        /// Returns null without a session. Without the right it returns a MessageDetail with an
        /// empty name: P_Save is checked when outsouceID is 0 and P_Update otherwise.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object UploadOutsourceReport(string reportfile, int BillID, int outsouceID)
        {
            AppCode.BO.MessageDetail objDetail = new AppCode.BO.MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/PathologyWorking/WorkloadByOutsource.aspx", outsouceID == 0 ? "P_Save" : "P_Update"))
            {
                objDetail.MessageName = "";
                return objDetail;
            }

            string message = "";
            try
            {
                Database.Common.ParameterList objParam = new Database.Common.ParameterList();
                string procedure = "Pro_Outsource_OutsourceDetail";

                objParam.Add(new Database.Common.SQLParameter("@OutSourceID", outsouceID));

                // Because @OutSourceID is InputOutput, the procedure can return the saved ID,
                // which is read back after execution.
                objParam[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;

                objParam.Add(new Database.Common.SQLParameter("@BillID", BillID));
                objParam.Add(new Database.Common.SQLParameter("@OutsourceReport", reportfile));
                objParam.Add(new Database.Common.SQLParameter("@IsActive", 1));
                objParam.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));


                // Insert or update is chosen from existing active, undeleted outsource rows for
                // the bill, not from outsouceID. An outsouceID of 0 therefore still updates when
                // such a row exists.
                string Status = VeltaVex.AlertMessage.Get_details("select count(*) from outsource_OutsourceDetail where BillID='" + BillID + "' and ISDeleted=0 and IsActive=1");


                if (Status == "0")
                    objParam.Add(new Database.Common.SQLParameter("@Action", "I"));
                else
                    objParam.Add(new Database.Common.SQLParameter("@Action", "U"));


                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(procedure, objParam, 0);


                // MessageName is empty on every path, so callers can tell outcomes apart only
                // through MessageID, which is taken from the returned output parameter.
                objDetail.MessageID = Convert.ToInt32(objParam[0].ParameterValue);
                objDetail.MessageName = message;

                return objDetail;
            }
            catch (Exception ex)
            {
                objDetail.MessageName = "";
                Common.GlobalMethods.WriteError(ex.Message);
                return objDetail;
            }

        }


    }
}
