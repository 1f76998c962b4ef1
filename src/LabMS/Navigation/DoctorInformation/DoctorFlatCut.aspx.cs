/*
 * Backs a page where a user picks a doctor and centre, loads bills with no row in
 * Doctor_AccountCutDetail, ticks some of them, applies one cut percentage to them and saves the
 * result. Page_Load decodes the Navigation query value, reads the caller's permission row and
 * copies its flags into hidden fields. The page methods share one list kept in session under
 * "DoctorCut". GetWorkloadDetail creates that list. savecutstatusDetail sets each row's Status,
 * CalculateAmount fills the cut values of rows whose Status is true, and SaveDoctorCut writes
 * those same rows, so GetWorkloadDetail must run before the other three in a session.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data;
using System.Web.Services;
using AppCode.BO;
using Common;
using VeltaVex;

namespace LabMS.Navigation.DoctorInformation
{
    public partial class DoctorFlatCut : System.Web.UI.Page
    {
        /// <summary>
        /// With a session view present, the decoded navigation id picks one permission row, which
        /// decides the page's save, update, delete and print flags.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));

            // Any failure in this block sends the user to the AccessDenied anchor. That covers a
            // missing Navigation value, a decoded value Convert.ToInt16 cannot turn into a 16-bit
            // number, and an empty permission table, which SetPermissionDetail rethrows.
            try
            {
                int ID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                System.Web.HttpContext.Current.Session["NavigationID"] = ID;
                DataTable dt = new System.Data.DataTable();
                // UserType 0 looks up permissions by the user's role; every other user type looks
                // them up by the user's own id.
                if (GlobalProperties.UserLogin.UserType == 0)
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + ID.ToString() + " and RoleID=" + GlobalProperties.UserLogin.RoleID.ToString());
                else
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + ID.ToString() + " and UserID=" + GlobalProperties.UserLogin.UserID.ToString());
                SetPermissionDetail(dt);

            }
            catch (Exception)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }

        }
        /// <summary>
        /// Only the first row is read, and extra rows are ignored. An empty table makes Rows[0]
        /// throw, which is logged and rethrown so Page_Load can deny access. P_Print is also kept
        /// in session under "WorkloadPrint" besides its hidden field.
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();
                hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();
                hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
                hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();
                System.Web.HttpContext.Current.Session["WorkloadPrint"] = navigationAuthority.Rows[0]["P_Print"].ToString();
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns null when CheckSession fails. FromDate and ToDate must be dd/MM/yyyy or
        /// ParseExact throws and the empty list is returned. The upper bound is ToDate plus one day
        /// with a strict less-than, so bookings at any time on ToDate are included: a ToDate of day
        /// D becomes BookingDate &lt; D+1 in yyyyMMdd form. At most 50 bills come back, newest
        /// BillID first.
        /// </summary>
        [WebMethod]
        public static PathologyDetailList GetWorkloadDetail(string FromDate, string ToDate, string PatientFilter,Int32 DoctorID,int CentreID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            PathologyDetailList _ServeDetailList = new PathologyDetailList();
            
            try
            {
                string query = "";
                // CentreID 0 means every centre the user holds a Status=1 permission for. A
                // non-zero id narrows the result to that one centre, and it still returns rows
                // only if the user is permitted there.
                if (CentreID == 0)
                {
                    query = "select top 50  * from View_DoctorCutDetail with (nolock) where DoctorID='" + DoctorID.ToString() + "' and BillID not in (select BillID from Doctor_AccountCutDetail with (nolock)) and  CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and BookingDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' order by BillID desc";
                }
                else
                {
                    query = "select top 50  * from View_DoctorCutDetail with (nolock) where DoctorID='"+DoctorID.ToString()+"'  and BillID not in (select BillID from Doctor_AccountCutDetail with (nolock)) and centreID='" + CentreID.ToString() + "' and CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and BookingDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' order by BillID desc";
                }

                DataTable dt = AlertMessage.FillDataTable(query);

                // BillOpenDate becomes dd/MM/yyyy text, and both amounts are parsed from their
                // text form. The cut percentage and amount start at 0, so a fresh load drops any
                // values calculated earlier.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    PathologyDetail _ServeDetail = new PathologyDetail();
                    _ServeDetail.BillID = Convert.ToInt32(dt.Rows[i]["BillID"]);
                    _ServeDetail.UHID = dt.Rows[i]["UHID"].ToString();
                    _ServeDetail.PatientName = dt.Rows[i]["PatientName"].ToString();
                    _ServeDetail.Mobile = dt.Rows[i]["Mobile"].ToString();
                    _ServeDetail.EmailID = dt.Rows[i]["EmailID"].ToString();
                    _ServeDetail.Age = dt.Rows[i]["Age"].ToString();
                    _ServeDetail.TestList = dt.Rows[i]["TestList"].ToString();
                    _ServeDetail.BillType = dt.Rows[i]["BillType"].ToString();
                    _ServeDetail.BillNo = dt.Rows[i]["BillNo"].ToString();
                    _ServeDetail.BillOpenDate = Convert.ToDateTime(dt.Rows[i]["BillOpenDate"]).ToString("dd/MM/yyyy");
                    _ServeDetail.CentreName = dt.Rows[i]["CentreName"].ToString();
                    _ServeDetail.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                    _ServeDetail.BillAmount =Convert.ToDouble(dt.Rows[i]["BillAmount"].ToString());
                    _ServeDetail.PaidAmount = Convert.ToDouble(dt.Rows[i]["PaidAmount"].ToString());
                    _ServeDetail.StatusCut = false;
                    _ServeDetail.DoctorCutPer = 0;
                    _ServeDetail.DoctorCutAmount = 0;
                    _ServeDetailList.Add(_ServeDetail);
                }
                // Keeping the list in session lets the other page methods address rows by their
                // index in this list without the client sending the rows back.
                System.Web.HttpContext.Current.Session["DoctorCut"] = _ServeDetailList;
                return _ServeDetailList;
            }
            catch (Exception ex)
            {
                // On failure the empty list is returned and session is not updated, so the later
                // methods still see whatever list was stored before.
                GlobalMethods.WriteError(ex.Message);
                return _ServeDetailList;
            }
        }

        /// <summary>
        /// Type "0" bases the cut on BillAmount and any other value bases it on PaidAmount. Only
        /// rows whose Status is true get the new percentage and amount; other rows keep theirs. For
        /// example, Percentage "10" with Type "0" on a bill of 1500 gives DoctorCutAmount 1500 * 10
        /// / 100 = 150.
        /// </summary>
        [WebMethod]
        public static object CalculateAmount(string Type,string Percentage)
        {

            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            // If GetWorkloadDetail has not stored a list, this is null. The loop then throws
            // inside try, and the catch logs the error and returns null.
            PathologyDetailList _ServeDetailList = (PathologyDetailList)System.Web.HttpContext.Current.Session["DoctorCut"];
            try
            {
                for (int i = 0; i < _ServeDetailList.Count; i++)
                {
                    if (_ServeDetailList[i].Status)
                    {

                        _ServeDetailList[i].DoctorCutPer = Convert.ToDouble(Percentage);
                        if (Type == "0")
                            _ServeDetailList[i].DoctorCutAmount = _ServeDetailList[i].BillAmount * Convert.ToDouble(Percentage) / 100;
                        else
                            _ServeDetailList[i].DoctorCutAmount = _ServeDetailList[i].PaidAmount * Convert.ToDouble(Percentage) / 100;
                    }
                }
                System.Web.HttpContext.Current.Session["DoctorCut"] = _ServeDetailList;
                return _ServeDetailList;
            }

            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return _ServeDetailList;
            }
        }

        /// <summary>
        /// Index -1 applies Status to every row at once. Any other value is a position in the
        /// session list and sets only that row. Status decides which rows CalculateAmount changes
        /// and SaveDoctorCut writes.
        /// </summary>
        [WebMethod]
        public static object savecutstatusDetail(int index, bool Status)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            PathologyDetailList _ServeDetailList = (PathologyDetailList)System.Web.HttpContext.Current.Session["DoctorCut"];
            try
            {


                if (index == -1)
                {
                    for (int i = 0; i < _ServeDetailList.Count; i++)
                    {
                        _ServeDetailList[i].Status = Status;
                    }
                }
                else
                {
                    _ServeDetailList[index].Status = Status;
                }
                // Writing the list back keeps the ticked state in session for the next calculate
                // or save call.
                System.Web.HttpContext.Current.Session["DoctorCut"] = _ServeDetailList;
                return _ServeDetailList;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return _ServeDetailList;
            }
        }

        /// <summary>
        /// This method checks the P_Save right for this page instead of only the session, and
        /// answers MessageID 0 when the right is missing. On success it returns a string and on
        /// failure a MessageDetail, so callers must handle both shapes.
        /// </summary>
        [WebMethod]
        public static object SaveDoctorCut(Int32 DoctorID, string Type)
        {
            MessageDetail objMessageDetail = new MessageDetail();
            try
            {
                if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/DoctorInformation/DoctorFlatCut.aspx", "P_Save"))
                {
                    objMessageDetail.MessageID = 0;
                    return objMessageDetail;
                }
                PathologyDetailList _ServeDetailList = (PathologyDetailList)System.Web.HttpContext.Current.Session["DoctorCut"];


                Database.Common.TransactionQueryList _TransactionQueryList = new Database.Common.TransactionQueryList();
                // One insert call (@Action "I") is queued for each ticked row. It carries that
                // row's bill, amounts and calculated cut, plus the DoctorID and Type passed to
                // this method. The whole list is then sent to ExecuteNonQuery in a single call.
                for (int i = 0; i < _ServeDetailList.Count; i++)
                {
                    if (_ServeDetailList[i].Status)
                    {

                        Database.Common.TransactionQuery _TransactionQuery = new Database.Common.TransactionQuery();
                        _TransactionQuery.ProcedureName = "Pro_Doctor_DoctorCutDetail";
                        _TransactionQuery.SQLParameters.Add(new Database.Common.SQLParameter("@DoctorVoucherID", 0));
                        _TransactionQuery.SQLParameters.Add(new Database.Common.SQLParameter("@DoctorID", DoctorID));
                        _TransactionQuery.SQLParameters.Add(new Database.Common.SQLParameter("BillID", _ServeDetailList[i].BillID));
                        _TransactionQuery.SQLParameters.Add(new Database.Common.SQLParameter("@Type", Type));
                        _TransactionQuery.SQLParameters.Add(new Database.Common.SQLParameter("@BillAmount", _ServeDetailList[i].BillAmount));
                        _TransactionQuery.SQLParameters.Add(new Database.Common.SQLParameter("@PaidAmount", _ServeDetailList[i].PaidAmount));
                        _TransactionQuery.SQLParameters.Add(new Database.Common.SQLParameter("@CutPercentage", _ServeDetailList[i].DoctorCutPer));
                        _TransactionQuery.SQLParameters.Add(new Database.Common.SQLParameter("@CutAmount", _ServeDetailList[i].DoctorCutAmount));
                        _TransactionQuery.SQLParameters.Add(new Database.Common.SQLParameter("@IsActive", 1));
                        _TransactionQuery.SQLParameters.Add(new Database.Common.SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                        _TransactionQuery.SQLParameters.Add(new Database.Common.SQLParameter("@Action", "I"));
                        _TransactionQueryList.Add(_TransactionQuery);
                    }
                }

                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(_TransactionQueryList);

                // The result is the @DoctorVoucherID of the first queued call, which was passed in
                // as 0. When no row is ticked, the list is empty, [0] throws, and the catch
                // answers MessageID 0 with "Software Error".
                return _TransactionQueryList[0].SQLParameters.GetParameterByName("@DoctorVoucherID").ParameterValue.ToString();
            }
            catch (Exception ex)
            {
                objMessageDetail.MessageID = 0;
                objMessageDetail.MessageName = "Software Error";
                GlobalMethods.WriteError(ex.Message);
                return objMessageDetail;
            }

        }
        /// <summary>
        /// Returns null when CheckSession fails, when BindFor matches neither case, or on any
        /// error. Each list gets a placeholder with id 0 at index 0; for the centre list, 0 is the
        /// value GetWorkloadDetail treats as "all permitted centres".
        /// </summary>
        [WebMethod]
        public static object BindComboBox(string BindFor, string Code)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            try
            {
                

                // Lists active, non-deleted doctors with IsReporting=0 that belong to centre Code
                // or to CentreID 0. Each entry is labelled "code |name". Single quotes in Code are
                // doubled before it goes into the query text, and a null Code is treated as empty.
                if (BindFor == "ddldoctor")
                {
                    ConsutantDetailList _QualificationDetailList = new ConsutantDetailList();
                    string query = "select * from Doctor_DoctorDetail with (nolock) where IsReporting=0 and (CentreID='" + (Code ?? "").Replace("'", "''") + "' or CentreID=0) and Active='1' and Deleted=0";
                    DataTable dt = AlertMessage.FillDataTable(query);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        ConsutantDetail _QualificationDetail = new ConsutantDetail();
                        _QualificationDetail.DoctorName = dt.Rows[i]["DoctorCode"].ToString() + " |" + dt.Rows[i]["DoctorName"].ToString();
                        _QualificationDetail.DoctorID = Convert.ToInt32(dt.Rows[i]["DoctorID"]);

                        _QualificationDetailList.Add(_QualificationDetail);
                    }
                    ConsutantDetail _QualificationDetail1 = new ConsutantDetail();
                    _QualificationDetail1.DoctorName = "Choose";
                    _QualificationDetail1.DoctorID = 0;

                    _QualificationDetailList.Insert(0, _QualificationDetail1);

                    return _QualificationDetailList;

                }
                else if (BindFor == "ddlcentre")
                {
                    // Lists only active, non-deleted centres for which the user holds a Status=1
                    // permission row, which is the same rule GetWorkloadDetail applies to bills.
                    CentreInfoDetailList _ClassData1DetailList = new CentreInfoDetailList();
                    string Query = "select * from Company_CentreDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "' and Status=1) and  Active=1 and Deleted=0";
                    DataTable dt = AlertMessage.FillDataTable(Query);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        CentreInfoDetail _ClassData1Detail = new CentreInfoDetail();
                        _ClassData1Detail.CentreID = Convert.ToInt32(dt.Rows[i]["CentreID"]);
                        _ClassData1Detail.CentreName = dt.Rows[i]["CentreName"].ToString();

                        _ClassData1DetailList.Add(_ClassData1Detail);
                    }
                    CentreInfoDetail _ClassData1Detail1 = new CentreInfoDetail();
                    _ClassData1Detail1.CentreID = 0;
                    _ClassData1Detail1.CentreName = "choose";

                    _ClassData1DetailList.Insert(0, _ClassData1Detail1);

                    return _ClassData1DetailList;

                }       
            
                return null;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return null;
            }


        }
    }
}
