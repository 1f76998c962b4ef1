/*
 * Backs a page for recording whether radiology orders have arrived at the modality or were
 * rejected. Page_Load admits the user only with a session and a permission row for this navigation
 * entry, and copies that row's save, update, delete and print flags into hidden fields for the
 * page script. The static web methods serve that script: one lists up to 50 recent orders in a
 * date range from the user's permitted centres, one fetches or allocates a modality number, one
 * saves arrival or rejection through a stored procedure and then writes four doctor IDs onto the
 * order, and one fills the doctor dropdowns.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using VeltaVex;
using System.Data.SqlClient;
using Newtonsoft.Json.Converters;
using Database.Common;

namespace LabMS.Navigation.RadiologyWorking
{
    public partial class RadiologyModilityArrive : System.Web.UI.Page
    {
        
        /// <summary>
        /// Response.Redirect ends the response, so a user without a session never reaches the
        /// permission lookup.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Common.GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                // A missing Navigation value, a decode failure or a number outside the Int16 range
                // throws here and lands in the catch below, which treats it as access denied.
                int NavigationId = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable PermissionList = null;
                // UserType 0 looks permissions up by role and any other type by the individual
                // user ID; both read the same view filtered to this navigation entry.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                    PermissionList = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationId + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID);
                else
                    PermissionList = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationId + " and UserID=" + Common.GlobalProperties.UserLogin.UserID);
                // An empty result makes SetPermissionDetail throw, and the catch below turns that
                // into the access-denied redirect.
                SetPermissionDetail(PermissionList);
            }
            catch (Exception Err)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }

        }
        /// <summary>
        /// Only the first row is read, and each flag is written as its string form. With no rows,
        /// Rows[0] throws, the message is logged and the exception is rethrown to Page_Load.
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
            catch (Exception Err)// if any Excetion occurs
            {
                Common.GlobalMethods.WriteError(Err.Message);
                throw;
            }
        }
        /// <summary>
        /// Returns at most 50 rows, highest OrderID first, so older bookings in a wide date range
        /// are cut off. Null means the session check failed; an empty list means no match or an
        /// error.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static AppCode.BO.RadiologyDetailList GetModilityReceivedDetail(string FromDate, string ToDate,string PatientFilter)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;
            AppCode.BO.RadiologyDetailList lstRadiologyDetail = new AppCode.BO.RadiologyDetailList();
            try
            {
                // Doubling single quotes keeps the filter text inside the quoted LIKE literal. A
                // null filter becomes empty, and the pattern '%%' then matches every non-null
                // patientbookingfilter.
                string safePatientFilter = (PatientFilter ?? "").Replace("'", "''");
                // Both dates must be dd/MM/yyyy or ParseExact throws. The upper bound is ToDate
                // plus one day, exclusive: with equal From and To dates, every booking on that day
                // is included whatever its time. The subquery keeps only centres where the user's
                // permission has Status=1.
                string SQL = "select top 50 * from View_ModilityArrive with (nolock)  where CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID + "'  and Status=1) and BookingDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and patientbookingfilter like '%" + safePatientFilter + "%'  order by orderid desc";
                DataTable dtlData = AlertMessage.FillDataTable(SQL);
                // A DBNull in an integer or boolean column makes Convert throw partway through the
                // loop.
                for (int i = 0; i < dtlData.Rows.Count; i++)
                {
                    AppCode.BO.RadiologyDetail objRadiologyDetail = new AppCode.BO.RadiologyDetail();

                    objRadiologyDetail.BillID = Convert.ToInt32(dtlData.Rows[i]["BillID"]);
                    objRadiologyDetail.RRID = Convert.ToInt32(dtlData.Rows[i]["RRID"]);
                    objRadiologyDetail.OrderID = Convert.ToInt32(dtlData.Rows[i]["OrderID"]);
                    objRadiologyDetail.ModilityNo = dtlData.Rows[i]["ModilityNo"].ToString();
                    objRadiologyDetail.PatientName = dtlData.Rows[i]["PatientName"].ToString();
                    objRadiologyDetail.TestCode = dtlData.Rows[i]["TestCode"].ToString();
                    objRadiologyDetail.TestName = dtlData.Rows[i]["TestName"].ToString();
                    objRadiologyDetail.UHID = dtlData.Rows[i]["UHID"].ToString();
                    objRadiologyDetail.Mobile = dtlData.Rows[i]["Mobile"].ToString();
                    objRadiologyDetail.EmailID = dtlData.Rows[i]["EmailID"].ToString();
                    objRadiologyDetail.OrderNo = dtlData.Rows[i]["OrderNo"].ToString();
                    objRadiologyDetail.Arrived = Convert.ToBoolean(dtlData.Rows[i]["Arrived"]);
                    objRadiologyDetail.Rejected = Convert.ToBoolean(dtlData.Rows[i]["Rejected"]);
                    objRadiologyDetail.RejectedDetail = dtlData.Rows[i]["RejectedDetail"].ToString();
                    objRadiologyDetail.RejectedAt = dtlData.Rows[i]["RejectedByUser"].ToString();
                    objRadiologyDetail.CentreName = dtlData.Rows[i]["CentreName"].ToString();
                    objRadiologyDetail.CentreCode = dtlData.Rows[i]["Code"].ToString();
                    objRadiologyDetail.Urgent = Convert.ToBoolean(dtlData.Rows[i]["IsUrgent"]);
                    objRadiologyDetail.DoctorName = dtlData.Rows[i]["DoctorName"].ToString();
                    
                    lstRadiologyDetail.Add(objRadiologyDetail);
                }
                return lstRadiologyDetail;// Return the list.
            }
            catch (Exception Err)// if any Excetion occurs
            {
                Common.GlobalMethods.WriteError(Err.Message);
                // Whatever was added before the exception is returned; a date that fails to parse
                // therefore yields an empty list.
                return lstRadiologyDetail;
            }
        }
        /// <summary>
        /// Both IDs are compared as quoted strings with single quotes doubled, and both lookups use
        /// the same RRID/OrderID pair.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object GetModilityDetail(string ID,string OrderID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;// if Session Variables are not set then return.	
            try
            {
                string safeID = (ID ?? "").Replace("'", "''");
                string safeOrderID = (OrderID ?? "").Replace("'", "''");
                AppCode.BO.RadiologyDetail objModilityDetail = new AppCode.BO.RadiologyDetail();
                objModilityDetail.ModilityNo = AlertMessage.Get_details("select ModilityNo from View_ModilityArrive with (nolock) where OrderID='" + safeOrderID + "' and RRID='" + safeID + "'");
                // The rejection detail is read from View_SampleReceiving, not from the view that
                // supplies the number.
                objModilityDetail.RejectedDetail = AlertMessage.Get_details("select RejectedDetail from View_SampleReceiving with (nolock) where OrderID='" + safeOrderID + "' and RRID='" + safeID + "'");
                // An order with no stored modality number gets one from the numbering procedure,
                // so the dialog has a number to show before the first save.
                if (objModilityDetail.ModilityNo == "")
                    objModilityDetail.ModilityNo = AlertMessage.Get_details("exec Number_GetMobilityNumber ");
                return objModilityDetail;
            }
            catch (Exception Err)// if any Excetion occurs
            {
                Common.GlobalMethods.WriteError(Err.Message);
                return null;
            }
        }

        /// <summary>
        /// The right checked depends on RRID: 0 means a new record and needs P_Save, any other
        /// value needs P_Update. Without the right, an empty MessageDetail is returned, which
        /// differs from the null returned for a lost session.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object SaveModilityCollect(AppCode.BO.RadiologyDetail obj, string Action,int DID,int DID1,int DID2, int DID3)
        {
            AppCode.BO.MessageDetail msgObj = new AppCode.BO.MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession()) return null;// if Session Variables are not set then return.	
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/RadiologyWorking/RadiologyModilityArrive.aspx", obj.RRID == 0 ? "P_Save" : "P_Update")) return msgObj;
            try
            {
              
                // The procedure runs first; if it throws, the doctor update below is skipped and
                // null is returned. MessageID is the value read back from @RRID.
                msgObj.MessageID = AddModilityArrivedCollection(obj , Action);
                string outputStanValue = "";
                // The four doctor IDs are written to the order whatever Action was, including 0
                // for a dropdown left on its first entry.
                VeltaVex.AlertMessage.Insert("update Bill_OrderDetail set ConddoctorID='" + DID + "',Cond1doctorID='" + DID1 + "',Cond2doctorID='" + DID2 + "',Cond3doctorID='" + DID3 + "' where OrderID='" + obj.OrderID + "' ", out outputStanValue);

                return msgObj;
            }
            catch (Exception Err)// if any Excetion occurs
            {
                Common.GlobalMethods.WriteError(Err.Message);
                return null;
            }
        }
        public static int AddModilityArrivedCollection(AppCode.BO.RadiologyDetail obObj, string Action)        {
            ParameterList _param = new ParameterList();
            try
            {
                var SPName = "Pro_Labourtary_ModilityArrive";// Stored Procedure

                _param.Add(new Database.Common.SQLParameter("@RRID", obObj.RRID));
                _param.Add(new Database.Common.SQLParameter("@OrderID", obObj.OrderID));
                _param.Add(new Database.Common.SQLParameter("@ModilityNo", obObj.ModilityNo));
                _param.Add(new Database.Common.SQLParameter("@Arrived", obObj.Arrived));
                _param.Add(new Database.Common.SQLParameter("@Rejected", obObj.Rejected));
                _param.Add(new Database.Common.SQLParameter("@RejectedDetail", obObj.RejectedDetail));
                _param.Add(new Database.Common.SQLParameter("@RejectedBy", obObj.RejectedBy));
                // A null RejectedAt is sent as a fixed placeholder string, not as a database null.
                _param.Add(new Database.Common.SQLParameter("@RejectedAt", obObj.RejectedAt == null ? "1/1/1900 00:00" : obObj.RejectedAt));
                // The doctor, result and status parameters are fixed on this page; only the
                // arrival and rejection fields come from the caller.
                _param.Add(new Database.Common.SQLParameter("@DoctorID", 0));
                _param.Add(new Database.Common.SQLParameter("@Result", ""));
                _param.Add(new Database.Common.SQLParameter("@ResultDate", "1/1/1900 00:00"));
                _param.Add(new Database.Common.SQLParameter("@ResultTime", "1/1/1900 00:00"));
                _param.Add(new Database.Common.SQLParameter("@Status", "B"));
                _param.Add(new Database.Common.SQLParameter("@BillID", obObj.BillID));
                if (obObj.RRID > 0)
                {
                    if (Action == "R")
                        _param.Add(new Database.Common.SQLParameter("@Action", "R"));
                    else
                        _param.Add(new Database.Common.SQLParameter("@Action", "U"));
                }
                else
                    _param.Add(new Database.Common.SQLParameter("@Action", "I"));
                _param.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(SPName, _param, 0);
                return Convert.ToInt32(_param[0].ParameterValue);
            }
            catch (Exception Err)// if any Excetion occurs
            {
                throw;
            }
        }
        /// <summary>
        /// All four doctor dropdown names get the same list: active doctors with a "choose" entry
        /// of ID 0 at index 0. The branches differ only in the BindFor value they match, and any
        /// other value returns null.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object BindComboBox(string BindFor, string Code)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())  return null;
            try
            {
                if (BindFor == "ddldoctor")
                {
                    AppCode.BO.ConsutantDetailList lstConsutantDetail = new AppCode.BO.ConsutantDetailList();
                    string SQL = "select * from Doctor_DoctorDetail with (nolock) where Active='1'";
                    DataTable dtlCAHG = AlertMessage.FillDataTable(SQL);
                    for (int i = 0; i < dtlCAHG.Rows.Count; i++)
                    {
                        AppCode.BO.ConsutantDetail objCAHG = new AppCode.BO.ConsutantDetail();
                        objCAHG.DoctorName = dtlCAHG.Rows[i]["DoctorName"].ToString();
                        objCAHG.DoctorID = Convert.ToInt32(dtlCAHG.Rows[i]["DoctorID"]);
                        lstConsutantDetail.Add(objCAHG);
                    }
                    AppCode.BO.ConsutantDetail objallCAHG = new AppCode.BO.ConsutantDetail();
                    objallCAHG.DoctorID = 0;
                    objallCAHG.DoctorName = "choose";
                    // The insert runs after the loop, so the choose entry is first even when the
                    // query returns no doctors.
                    lstConsutantDetail.Insert(0, objallCAHG);
                    return lstConsutantDetail;
                }
                if (BindFor == "ddldoctor1")
                {
                    AppCode.BO.ConsutantDetailList lstConsutantDetail = new AppCode.BO.ConsutantDetailList();
                    string SQL = "select * from Doctor_DoctorDetail with (nolock) where Active='1'";
                    DataTable dtlCAHG = AlertMessage.FillDataTable(SQL);
                    for (int i = 0; i < dtlCAHG.Rows.Count; i++)
                    {
                        AppCode.BO.ConsutantDetail objCAHG = new AppCode.BO.ConsutantDetail();
                        objCAHG.DoctorName = dtlCAHG.Rows[i]["DoctorName"].ToString();
                        objCAHG.DoctorID = Convert.ToInt32(dtlCAHG.Rows[i]["DoctorID"]);
                        lstConsutantDetail.Add(objCAHG);
                    }
                    AppCode.BO.ConsutantDetail objallCAHG = new AppCode.BO.ConsutantDetail();
                    objallCAHG.DoctorID = 0;
                    objallCAHG.DoctorName = "choose";
                    lstConsutantDetail.Insert(0, objallCAHG);
                    return lstConsutantDetail;
                }
                if (BindFor == "ddldoctor2")
                {
                    AppCode.BO.ConsutantDetailList lstConsutantDetail = new AppCode.BO.ConsutantDetailList();
                    string SQL = "select * from Doctor_DoctorDetail with (nolock) where Active='1'";
                    DataTable dtlCAHG = AlertMessage.FillDataTable(SQL);
                    for (int i = 0; i < dtlCAHG.Rows.Count; i++)
                    {
                        AppCode.BO.ConsutantDetail objCAHG = new AppCode.BO.ConsutantDetail();
                        objCAHG.DoctorName = dtlCAHG.Rows[i]["DoctorName"].ToString();
                        objCAHG.DoctorID = Convert.ToInt32(dtlCAHG.Rows[i]["DoctorID"]);
                        lstConsutantDetail.Add(objCAHG);
                    }
                    AppCode.BO.ConsutantDetail objallCAHG = new AppCode.BO.ConsutantDetail();
                    objallCAHG.DoctorID = 0;
                    objallCAHG.DoctorName = "choose";
                    lstConsutantDetail.Insert(0, objallCAHG);
                    return lstConsutantDetail;
                }
                if (BindFor == "ddldoctor3")
                {
                    AppCode.BO.ConsutantDetailList lstConsutantDetail = new AppCode.BO.ConsutantDetailList();
                    string SQL = "select * from Doctor_DoctorDetail with (nolock) where Active='1'";
                    DataTable dtlCAHG = AlertMessage.FillDataTable(SQL);
                    for (int i = 0; i < dtlCAHG.Rows.Count; i++)
                    {
                        AppCode.BO.ConsutantDetail objCAHG = new AppCode.BO.ConsutantDetail();
                        objCAHG.DoctorName = dtlCAHG.Rows[i]["DoctorName"].ToString();
                        objCAHG.DoctorID = Convert.ToInt32(dtlCAHG.Rows[i]["DoctorID"]);
                        lstConsutantDetail.Add(objCAHG);
                    }
                    AppCode.BO.ConsutantDetail objallCAHG = new AppCode.BO.ConsutantDetail();
                    objallCAHG.DoctorID = 0;
                    objallCAHG.DoctorName = "choose";
                    lstConsutantDetail.Insert(0, objallCAHG);
                    return lstConsutantDetail;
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
