/*
 * Backs a report dispatch page that lists bills whose reports are ready. Page_Load checks the
 * session, keeps the decoded navigation ID in the session and copies the permission row's four
 * flags into hidden fields, redirecting to access denied on any failure. GetPathologyDetail
 * returns bills booked in a date range, matched on patient text, with ReportValidation V or P, for
 * every permitted centre or just one. It also keeps the list in the session under
 * ReportingPathology for later requests. BindComboBox fills the centre dropdown from the user's
 * permitted active centres.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using VeltaVex;
using System.Data.SqlClient;
using System.Data;
namespace LabMS.Navigation.Reporting
{
    public partial class ReportDispath : System.Web.UI.Page
    {
        
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Common.GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                int NavigationId = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                // The ID is stored before the permission lookup, so it stays in the session even
                // when that lookup then fails and the user is redirected.
                Session["NavigationID"] = NavigationId;
                DataTable PermissionList = null;
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                    PermissionList = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationId + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID);
                else
                    PermissionList = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationId + " and UserID=" + Common.GlobalProperties.UserLogin.UserID);
                SetPermissionDetail(PermissionList);
            }
            catch (Exception Err)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }

        }
        /// <summary>
        /// Only row 0 is read. An empty table throws here, is logged and rethrown, and Page_Load
        /// then denies access.
        /// </summary>
        public  void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();
                hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();
                hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
                hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();
            }
            catch (Exception Err)// if any Excetion occurs
            {
                Common.GlobalMethods.WriteError(Err.Message);
                throw;
            }
        }
        /// <summary>
        /// CentreID 0 means every centre the user holds active permission for. Any other value adds
        /// an exact centre match inside that same permission subquery, so asking for a centre the
        /// user lacks returns nothing.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.PathologyDetailList GetPathologyDetail(string FromDate, string ToDate, string PatientFilter, int CentreID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            AppCode.BO.PathologyDetailList lstPathologyDetail = new AppCode.BO.PathologyDetailList();
            try
            {
                string safePatientFilter = (PatientFilter ?? "").Replace("'", "''");
                string SQL = "";
                // There is no row limit, and results come highest BillID first. Date input and the
                // exclusive ToDate-plus-one-day bound follow the same rules as the radiology list.
                if (CentreID == 0)
                    SQL = "select * from View_LabourtaryWorkloadDetailByBill with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID + "'  and Status=1) and BookingDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and patientbookingfilter like '%" + safePatientFilter + "%' and  ReportValidation in ('V','P')  order by BillID desc";
                else
                    SQL = "select * from View_LabourtaryWorkloadDetailByBill with (nolock) where CentreID='" + CentreID + "' and CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID + "'  and Status=1) and BookingDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and patientbookingfilter like '%" + safePatientFilter + "%' and  ReportValidation in ('V','P')  order by BillID desc";
                DataTable dtlData = AlertMessage.FillDataTable(SQL);
                for (int i = 0; i < dtlData.Rows.Count; i++)
                {
                    AppCode.BO.PathologyDetail objPathologyDetail = new AppCode.BO.PathologyDetail();
                    objPathologyDetail.BillID = Convert.ToInt32(dtlData.Rows[i]["BillID"]);
                    objPathologyDetail.UHID = dtlData.Rows[i]["UHID"].ToString();
                    objPathologyDetail.PatientName = dtlData.Rows[i]["PatientName"].ToString();
                    objPathologyDetail.Mobile = dtlData.Rows[i]["Mobile"].ToString();
                    objPathologyDetail.EmailID = dtlData.Rows[i]["EmailID"].ToString();
                    objPathologyDetail.Age = dtlData.Rows[i]["Age"].ToString();
                    objPathologyDetail.BloodGroup = dtlData.Rows[i]["BloodGroup"].ToString();
                    objPathologyDetail.TestList = dtlData.Rows[i]["TestList"].ToString();
                    objPathologyDetail.BillType = dtlData.Rows[i]["BillType"].ToString();
                    objPathologyDetail.BillNo = dtlData.Rows[i]["BillNo"].ToString();
                    objPathologyDetail.BillOpenDate = dtlData.Rows[i]["BillOpenDate"].ToString();
                    objPathologyDetail.CentreName = dtlData.Rows[i]["CentreName"].ToString();
                    objPathologyDetail.DoctorName = dtlData.Rows[i]["DoctorName"].ToString();
                    objPathologyDetail.Status = Convert.ToBoolean(dtlData.Rows[i]["Status"]);
                    objPathologyDetail.VerifiedStatus = Convert.ToBoolean(dtlData.Rows[i]["VerifiedStatus"]);
                    // ReportingStatus is false for every entry, since no column feeds it.
                    objPathologyDetail.ReportingStatus = false;
                    lstPathologyDetail.Add(objPathologyDetail);
                }
                // A successful call replaces the session copy. On an error the catch returns
                // before this line, so the session keeps the previous list.
                HttpContext.Current.Session["ReportingPathology"] = lstPathologyDetail;
                return lstPathologyDetail;// Return the list.
            }
            catch (Exception Err)// if any Excetion occurs
            {
                Common.GlobalMethods.WriteError(Err.Message);
                // The rows mapped before the error are returned.
                return lstPathologyDetail;
            }
        }

        [System.Web.Services.WebMethod]
        public static object BindComboBox(string BindFor, string Code)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())  return null;
            try
            {
                // Only ddlcentre is recognised. The list holds centres that are active, not
                // deleted and under a Status=1 permission, with a choose entry of ID 0 first, the
                // value GetPathologyDetail reads as all permitted centres.
                if (BindFor == "ddlcentre")
                {
                    AppCode.BO.CentreInfoDetailList lstSearchResult = new AppCode.BO.CentreInfoDetailList();
                    string SQL = "select * from Company_CentreDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + Common.GlobalProperties.UserLogin.UserID + "' and Status=1) and  Active=1 and Deleted=0";

                    DataTable dtlCompanyMaster = AlertMessage.FillDataTable(SQL);
                    for (int i = 0; i < dtlCompanyMaster.Rows.Count; i++)
                    {
                        AppCode.BO.CentreInfoDetail objCompanyDetail = new AppCode.BO.CentreInfoDetail();
                        objCompanyDetail.CentreID = Convert.ToInt32(dtlCompanyMaster.Rows[i]["CentreID"]);
                        objCompanyDetail.CentreName = dtlCompanyMaster.Rows[i]["CentreName"].ToString();
                        lstSearchResult.Add(objCompanyDetail);
                    }
                    AppCode.BO.CentreInfoDetail objallCompany = new AppCode.BO.CentreInfoDetail();
                    objallCompany.CentreID = 0;
                    objallCompany.CentreName = "choose";
                    lstSearchResult.Insert(0, objallCompany);

                    return lstSearchResult;
                }

                else
                    return null;
            }
            catch (Exception Err)// if any Excetion occurs
            {
                Common.GlobalMethods.WriteError(Err.Message);
                return null;
            }
        }
    }
}
