/*
 * Serves a page that lists machine orders. Page_Load checks the session, decodes the Navigation
 * query value and looks up a permission row by role or by user, as MachineDetail does, but it only
 * requires that a row exists and reads no flags from it. BindMachineOrderDetail, called from page
 * script, reads View_Machine_OrderDetail for centres the current user holds with Status=1. It
 * limits rows to a date range that includes both end days and to a SampleNo substring, excludes
 * deleted rows, and maps each row into a MachineOrder.
 */
using AppCode.BO;
using Common;
using VeltaVex;
using Security.BusinessLogic.UserAccess;
using System;
using System.Data;
using System.Globalization;
using System.Web.Services;
using System.Web.UI;

namespace SelriNo.Navigation.Machine
{
    public class MachineOrderDetail : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!GlobalProperties.SessionView())
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));
            try
            {
                // A missing key or an out-of-range Int16 value throws here and ends in the
                // AccessDenied redirect.
                int navigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable dt = new DataTable();
                if (GlobalProperties.UserLogin.UserType == 0)
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + navigationID + " and RoleID=" + GlobalProperties.UserLogin.RoleID);
                else
                    dt = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + navigationID + " and UserID=" + GlobalProperties.UserLogin.UserID);                
                // A null result or an empty table means the user has no permission row for this
                // navigation entry.
                if (dt == null || dt.Rows.Count == 0)
                    Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
            catch (Exception)
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        [WebMethod]
        public static MachineOrderList BindMachineOrderDetail(string FromDate, string ToDate,string PatientFilter)
        {
            // Returns null for an expired session, unlike the empty list returned on query errors.
            if (!UserSession.CheckSession())
                return null;
            MachineOrderList obj = new MachineOrderList();
            try
            {
                // Both dates must be dd/MM/yyyy, otherwise ParseExact throws and an empty list
                // comes back. ToDate is moved one day ahead and compared with a strict less-than,
                // so every time on the last day is included; a ToDate on a month's 31st becomes
                // the 1st of the next month. PatientFilter is matched as a substring of SampleNo,
                // with single quotes doubled, and a null filter becomes an empty pattern that
                // matches any non-null SampleNo.
                string sqlqry = "select * from View_Machine_OrderDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" +
                    GlobalProperties.UserLogin.UserID + "'  and Status=1) and TransferDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) +
                    "' and TransferDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and SampleNo like '%" + (PatientFilter ?? "").Replace("'", "''") + "%' and Deleted=0";      
                                
                DataTable dtdetail = AlertMessage.FillDataTable(sqlqry);
                // Each row becomes one MachineOrder. A DBNull in ID, Age or CentreID makes
                // Convert.ToInt32 throw and stops the loop.
                for (int i = 0; i < dtdetail.Rows.Count; i++)
                {
                    MachineOrder info = new MachineOrder();
                    info.ID = Convert.ToInt32(dtdetail.Rows[i]["ID"]);
                    info.SampleNo = dtdetail.Rows[i]["SampleNo"].ToString();
                    info.TestCode = dtdetail.Rows[i]["TestCode"].ToString();
                    info.TestItemID = dtdetail.Rows[i]["TestItemID"].ToString();
                    info.TestItemName = dtdetail.Rows[i]["TestItemName"].ToString();
                    info.Name = dtdetail.Rows[i]["Name"].ToString();
                    info.DOB = dtdetail.Rows[i]["DOB"].ToString();
                    info.Age = Convert.ToInt32(dtdetail.Rows[i]["Age"]);
                    info.AgeType = dtdetail.Rows[i]["AgeType"].ToString();
                    info.Sex = dtdetail.Rows[i]["Sex"].ToString();
                    info.UHID = dtdetail.Rows[i]["UHID"].ToString();
                    info.Address = dtdetail.Rows[i]["Address"].ToString();
                    info.Mobile = dtdetail.Rows[i]["Mobile"].ToString();
                    info.PatientCategory = dtdetail.Rows[i]["PatientCategory"].ToString();
                    info.RefDoctor = dtdetail.Rows[i]["RefDoctor"].ToString();
                    info.VisitNumber =dtdetail.Rows[i]["VisitNumber"].ToString();
                    info.PlacerOrderNumber = dtdetail.Rows[i]["PlacerOrderNumber"].ToString();
                    info.PlacerGroupNumber = dtdetail.Rows[i]["PlacerGroupNumber"].ToString();
                    info.ServiceID = dtdetail.Rows[i]["ServiceID"].ToString();
                    info.ReqTime = dtdetail.Rows[i]["ReqTime"].ToString();
                    info.SpecimenTime = dtdetail.Rows[i]["SpecimenTime"].ToString();
                    info.CentreID = Convert.ToInt32(dtdetail.Rows[i]["CentreID"]);
                    // CentreID and CentreCode let the client tell apart orders from the different
                    // centres the user can see.
                    info.CentreCode = dtdetail.Rows[i]["CentreCode"].ToString();                    
                    obj.Add(info);
                }
                return obj;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                // Returns the orders mapped before the failure, so the client may get a partial
                // list without an error.
                return obj;
            }
        }
    }
}
