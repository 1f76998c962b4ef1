/*
 * Serves a radiology reporting page. Page_Load checks the session, decodes the Navigation query
 * value into a navigation ID, stores it in session, and copies the user's save, update, delete and
 * print flags into hidden fields for the client script. Static web methods then answer the page's
 * AJAX calls: they fill dropdowns from lookup tables, load the report for the OrderID and RRID
 * held in session, save the result through a stored procedure, clear it, and return a template's
 * help HTML.
 */
using System;
using System.Data;
using System.Web.Services;
using AppCode.BO;
using Security.BusinessLogic.UserAccess;
using System.Web;
using System.Web.UI.HtmlControls;

namespace LabMS.Navigation.RadiologyWorking
{
    public partial class RadiologyReporting : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            #region Check Valid User   
            // Visitors without a valid session are sent to the default page before the query
            // string is read.
            if (!Common.GlobalProperties.SessionView())
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));

            #endregion

            try
            {
                // Convert.ToInt16 limits the decoded ID to -32768..32767. A missing Navigation
                // parameter, an undecodable value or an out-of-range number throws and ends in the
                // catch below, which redirects to the access-denied anchor.
                int NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                HttpContext.Current.Session["NavigationID"] = NavigationID;
                // The redirect happens only when both OrderID and RRID are absent from session, so
                // either one is enough to continue.
                if (HttpContext.Current.Session["OrderID"] == null && HttpContext.Current.Session["RRID"] == null)
                {
                    Response.Redirect(ResolveClientUrl("~/Default.aspx"));

                }
                DataTable NavigationAuthority;
                // UserType 0 looks up permissions by role; any other user type looks them up by
                // the individual UserID.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                    NavigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID.ToString());
                else
                    NavigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID + " and UserID=" + Common.GlobalProperties.UserLogin.UserID.ToString());
                // SetPermissionDetail reads row 0, so an empty permission result throws there and
                // Page_Load's catch redirects to access-denied.
                SetPermissionDetail(NavigationAuthority);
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


                // The flags reach the client as text. SaveReporting and DeleteResult check rights
                // again through HasRight and do not read these fields.
                this.hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();
                this.hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();
                this.hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
                this.hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();


            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                // The exception is rethrown after logging so that the caller's catch decides what
                // happens, which in Page_Load is the access-denied redirect.
                throw;

            }

        }
        [WebMethod]
        public static object BindComboBox(string BindFor, string Code)
        {
            if (!UserSession.CheckSession())
                return null;

            try
            {
                // A null Code becomes empty, and single quotes are doubled so the value stays
                // inside the quoted SQL literal; for example O'Neil becomes O''Neil.
                string SafeCode = (Code ?? string.Empty).Replace("'", "''");

                // For "ddltemplate", Code is read as a TestID and the method returns that test's
                // help entries keyed by HelpID, with no placeholder entry added.
                if (BindFor == "ddltemplate")
                {
                    HeadDetailList HeadDetailList = new HeadDetailList();
                    string str = "select * from LabMaster_TestItemHelp with (nolock) where TestID='" + SafeCode + "'";
                    System.Data.DataTable dt = VeltaVex.AlertMessage.FillDataTable(str);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        HeadDetail HeadDetail = new HeadDetail();
                        HeadDetail.HeadDetailID = Convert.ToInt32(dt.Rows[i]["HelpID"]);
                        HeadDetail.HeadDetailName = (dt.Rows[i]["HelpText"].ToString());
                        HeadDetailList.Add(HeadDetail);

                    }

                    return HeadDetailList;


                }


                else if (BindFor == "ddlresultstatus" || BindFor == "ddlguardiantitle" || BindFor == "ddlguardianrelation" || BindFor == "ddlidtype" || BindFor == "ddlcaste" || BindFor == "ddlreligion" || BindFor == "ddlmartialstatus" || BindFor == "ddlbloodgroup" || BindFor == "ddloccupation" || BindFor == "ddlnationality" || BindFor == "ddlmlctype" || BindFor == "ddlkinrelation" || BindFor == "ddlpatientcategory")
                {
                    // Every dropdown name listed above runs the same View_HeadDetail lookup
                    // filtered by HeadCode = Code. BindFor only picks the branch; Code alone
                    // decides which rows come back.
                    HeadDetailList HeadDetailList = new HeadDetailList();
                    string str = "select * from View_HeadDetail with (nolock) where HeadCode='" + SafeCode + "'";

                    System.Data.DataTable dt = VeltaVex.AlertMessage.FillDataTable(str);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        HeadDetail HeadDetail = new HeadDetail();
                        HeadDetail.HeadDetailID = Convert.ToInt32(dt.Rows[i]["HeadDetailID"]);
                        HeadDetail.HeadDetailName = (dt.Rows[i]["HeadDetailName"].ToString());
                        HeadDetail.HeadDetailCode = (dt.Rows[i]["HeadDetailCode"].ToString());
                        HeadDetailList.Add(HeadDetail);

                    }

                    // A placeholder with ID 0, name "Not Fill" and code "B" is inserted at index 0
                    // so it is listed first. It is present even when the query returns no rows.
                    HeadDetail GenderS = new HeadDetail();
                    GenderS.HeadDetailID = 0;
                    GenderS.HeadDetailName = "Not Fill";
                    GenderS.HeadDetailCode = "B";
                    HeadDetailList.Insert(0, GenderS);

                    return HeadDetailList;
                }
                else
                {
                    // An unknown BindFor returns null, the same value returned for a failed
                    // session check or an error, so the client cannot tell these cases apart.
                    return null;
                }
            }
            catch (Exception ex)
            {

                Common.GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }


        [WebMethod]
        public static AppCode.BO.RadiologyDetail GetStructure()
        {
            if (!UserSession.CheckSession())
                return null;
            RadiologyDetail RadiologyDetail = new RadiologyDetail();


            try
            {

                // Convert.ToInt32 turns a missing session value into 0, so the query then matches
                // on 0.
                int OrderID = Convert.ToInt32(HttpContext.Current.Session["OrderID"]);
                int RRID = Convert.ToInt32(HttpContext.Current.Session["RRID"]);

                string DoctorID = VeltaVex.AlertMessage.Get_details("select DoctorID from User_UserDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "'");
                var strSQL = "select * from View_RadiologyReporting with (nolock) Where RRID='" + RRID + "' and OrderID='" + OrderID + "' order by orderid desc";
                System.Data.DataTable dt = VeltaVex.AlertMessage.FillDataTable(strSQL);
                // Each row overwrites the same object, so the last row wins. With no rows, an
                // empty RadiologyDetail is returned rather than null.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    RadiologyDetail.RRID = Convert.ToInt32(dt.Rows[i]["RRID"]);
                    RadiologyDetail.OrderID = Convert.ToInt32(dt.Rows[i]["OrderID"]);
                    RadiologyDetail.ItemID = Convert.ToInt32(dt.Rows[i]["ItemID"]);
                    RadiologyDetail.ModilityNo = (dt.Rows[i]["ModilityNo"].ToString());
                    RadiologyDetail.PatientName = (dt.Rows[i]["PatientName"].ToString());
                    RadiologyDetail.TestCode = (dt.Rows[i]["TestCode"].ToString());
                    RadiologyDetail.TestName = (dt.Rows[i]["TestName"].ToString());
                    RadiologyDetail.UHID = (dt.Rows[i]["UHID"].ToString());
                    RadiologyDetail.Mobile = (dt.Rows[i]["Mobile"].ToString());
                    RadiologyDetail.EmailID = (dt.Rows[i]["EmailID"].ToString());
                    RadiologyDetail.OrderNo = (dt.Rows[i]["OrderNo"].ToString());
                    // Convert.ToBoolean throws on a DBNull column, and the catch turns that into a
                    // null return.
                    RadiologyDetail.Status = Convert.ToBoolean(dt.Rows[i]["Status"]);
                    RadiologyDetail.VerifiedStatus = Convert.ToBoolean(dt.Rows[i]["VerifiedStatus"]);
                    RadiologyDetail.Urgent = Convert.ToBoolean(dt.Rows[i]["Urgent"]);
                    RadiologyDetail.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                    RadiologyDetail.CentreName = dt.Rows[i]["CentreName"].ToString();
                    RadiologyDetail.CentreCode = dt.Rows[i]["Code"].ToString();
                    RadiologyDetail.Result = dt.Rows[i]["Result"].ToString();
                    RadiologyDetail.DoctorName = (dt.Rows[i]["DoctorName"].ToString());
                    RadiologyDetail.ResultStatus = (dt.Rows[i]["ResultStatus"].ToString());


                }
                return RadiologyDetail;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return null;
            }

        }

        [WebMethod]
        public static object SaveReporting(string OrderID, string ID, string ReportResult, string Code, string Status)
        {
            // An ID of "0" marks a new report, so the caller needs P_Save; any other ID needs
            // P_Update.
            if (!UserSession.CheckSession() || !UserSession.HasRight("Navigation/RadiologyWorking/RadiologyReporting.aspx", ID == "0" ? "P_Save" : "P_Update"))
                return null;
            MessageDetail ResultMessage = new MessageDetail();

            Database.Common.ParameterList ParaList = new Database.Common.ParameterList();

            try
            {
                string StoreName = "Pro_Labourtary_ModilityArrive";
                // The return value is read from ParaList[0] after execution, so @RRID must stay
                // the first parameter added.
                ParaList.Add(new Database.Common.SQLParameter("@RRID", ID));
                ParaList.Add(new Database.Common.SQLParameter("@OrderID", OrderID));
                ParaList.Add(new Database.Common.SQLParameter("@ModilityNo", ""));
                ParaList.Add(new Database.Common.SQLParameter("@Arrived", 1));
                ParaList.Add(new Database.Common.SQLParameter("@Rejected", 0));
                ParaList.Add(new Database.Common.SQLParameter("@RejectedDetail", ""));
                ParaList.Add(new Database.Common.SQLParameter("@RejectedBy", ""));
                // RejectedAt is a fixed 01/01/1900 date, parsed with the invariant culture so the
                // server locale cannot change it.
                ParaList.Add(new Database.Common.SQLParameter("@RejectedAt", DateTime.ParseExact("01/01/1900", "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                ParaList.Add(new Database.Common.SQLParameter("@DoctorID", 0));

                ParaList.Add(new Database.Common.SQLParameter("@Result", ReportResult));

                // Formatting to "dd/MM/yyyy" and parsing back drops the time of day, leaving
                // today's date at midnight.
                ParaList.Add(new Database.Common.SQLParameter("@ResultDate", DateTime.ParseExact(DateTime.Now.ToString("dd/MM/yyyy"), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                // Parsing only "HH:mm" yields today's date with hours and minutes and zero
                // seconds; for example 14:37:52 becomes 14:37:00.
                ParaList.Add(new Database.Common.SQLParameter("@ResultTime", DateTime.ParseExact(DateTime.Now.ToString("HH:mm"), "HH:mm", System.Globalization.CultureInfo.InvariantCulture)));
                ParaList.Add(new Database.Common.SQLParameter("@BillID", 0));
                ParaList.Add(new Database.Common.SQLParameter("@Status", Status));
                ParaList.Add(new Database.Common.SQLParameter("@Action", Code));
                ParaList.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                // After this call, the returned value is taken from the first parameter and
                // converted to an integer.
                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(StoreName, ParaList, 0);
                return Convert.ToInt32(ParaList[0].ParameterValue);
            }
            catch (Exception)
            {
                throw;
            } 
        }

        [WebMethod]
        public static object DeleteResult(int ID , int OrderID)
        {
            if (!UserSession.CheckSession() || !UserSession.HasRight("Navigation/RadiologyWorking/RadiologyReporting.aspx", "P_Delete"))
                return null;
            MessageDetail ResultMessage = new MessageDetail();
            try
            {
                ResultMessage.MessageName = "";
                string Result = "";

               

                // Both updates filter by OrderID alone, so every reporting row of that order is
                // cleared. ResultStatus is set to 'B', the same code as BindComboBox's "Not Fill"
                // placeholder.
                VeltaVex.AlertMessage.Insert("update  Labourtary_RadiologyReporting set Result='',ResultDate=null,ResultTime=null,ResultStatus='B' where OrderID='" + OrderID.ToString() + "'", out Result);
                // The order's bill detail is reset in a separate statement. If this update fails,
                // the reporting rows above are already cleared.
                VeltaVex.AlertMessage.Insert("update  Bill_OrderDetail set LISVerified='0',LISActive=0 where OrderID='" + OrderID.ToString() + "'", out Result);

               
                // Result is overwritten by each Insert call, so only the second update's message
                // reaches the client.
                ResultMessage.MessageName = Result;
                return ResultMessage;
            }
            catch (Exception)
            {
                throw;
            }
        }

        [WebMethod]
        public static object GetHelpDetail(int HelpID)
        {
            // The help HTML for HelpID comes back in MessageName. HelpID matches the HeadDetailID
            // values that the "ddltemplate" branch of BindComboBox returns.
            MessageDetail ResultMessage = new MessageDetail();
            try
            {
                ResultMessage.MessageName = "";

                ResultMessage.MessageName= VeltaVex.AlertMessage.Get_details("select helphtml from LabMaster_TestItemHelp with (nolock) where HelpID='"+ HelpID .ToString()+ "'");
                return ResultMessage;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }

}
