/*
 * Serves a query-string JSON endpoint for the radiology workload screen. Page_Load requires six
 * parameters, checks userid with CheckApiUser, and then dispatches on type: V verifies an order,
 * MA records a modality arrival and B lists bookings. SaveModilityArrive sends a RadiologyDetail
 * through AddModilityArrivedCollection to the Pro_Labourtary_ModilityArrive stored procedure,
 * updates the order's doctor columns, and then calls GetBookingList, so a successful MA call
 * answers with the refreshed booking list. Each handler clears Response and writes a
 * Newtonsoft-serialized object with a Status and Message. validateResult follows the same pattern
 * for bill validation against the pathology workload view.
 */
using AppCode.BO;
using Database.DatabaseHelper;
using VeltaVex;
using Database.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
namespace LabMS.ApiFiles.Radiology
{
    public partial class RadiologyWorkloadApi : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // All six parameters are required, even for type B, which uses none of them. A
                // missing key makes its ToString call throw, so the request ends in the catch
                // block with the generic error JSON.
                if (Request.QueryString["orderid"].ToString() != null && Request.QueryString["rrid"].ToString() != null && Request.QueryString["billid"].ToString() != null && Request.QueryString["type"].ToString() != null && Request.QueryString["status"].ToString() != null && Request.QueryString["userid"].ToString() != null)
                {
                    // A rejected user raises UnauthorizedAccessException, which the catch below
                    // turns into the same "Software Error Found" reply, so callers cannot tell a
                    // bad user from other failures.
                    if (!Security.BusinessLogic.UserAccess.UserSession.CheckApiUser(Request.QueryString["userid"]))
                        throw new UnauthorizedAccessException();
                    // The match is case-sensitive. V, MA and B are handled; any other type writes
                    // nothing. Convert.ToBoolean on status accepts only "True" or "False" in any
                    // case, so status=1 throws FormatException and lands in the catch.
                    if (Request.QueryString["type"].ToString() == "V")
                        GetValidate(Request.QueryString["orderid"].ToString(), Convert.ToBoolean(Request.QueryString["status"]), Convert.ToInt32(Request.QueryString["userid"]));
                    else if (Request.QueryString["type"].ToString() == "MA")
                        SaveModilityArrive(Convert.ToInt32(Request.QueryString["orderid"]), Convert.ToInt32(Request.QueryString["billid"]), Convert.ToInt32(Request.QueryString["rrid"]), Convert.ToInt32(Request.QueryString["userid"]), Convert.ToBoolean(Request.QueryString["status"]));
                    else if (Request.QueryString["type"].ToString() == "B")
                        GetBookingList();
                }
            }
            catch (Exception)
            {
                // Every exception raised in Page_Load, including those from GetValidate and
                // GetBookingList, ends here with Status "false".
                PatientAPILabourtary lerrormsg = new PatientAPILabourtary();
                lerrormsg.Status = "false";
                lerrormsg.Message = "Software Error Found";
                string jsonre = Newtonsoft.Json.JsonConvert.SerializeObject(lerrormsg);
                // Clearing first discards any output a handler buffered before it failed, so the
                // client receives only the error object.
                Response.Clear();
                Response.ContentType = "application/json; charset=utf-8";
                Response.Write(jsonre);
                return;
            }
        }
        /// <summary>
        /// Errors are logged and swallowed here rather than reaching Page_Load. After a failure no
        /// JSON is written, because GetBookingList is skipped.
        /// </summary>
        public void SaveModilityArrive(int orderid, int billid, int rrid, int userid, bool checkedstatus)
        {
            MessageDetail Result = new MessageDetail();
            try
            {
                RadiologyDetail robj = new RadiologyDetail();
                robj.RRID = rrid;
                robj.OrderID = orderid;
                // Only arrival state is recorded. Modality number and all rejection fields are
                // sent as empty or false.
                robj.ModilityNo = "";
                robj.Arrived = checkedstatus;
                robj.Rejected = false;
                robj.RejectedDetail = "";
                robj.RejectedBy = 0;
                robj.BillID = billid;
                // The action code is "S", which AddModilityArrivedCollection maps to "U" when rrid
                // is above zero and to "I" otherwise.
                Result.MessageID = AddModilityArrivedCollection(robj, "S", userid);
                // Takes the doctorid from the first row the query returns and assigns it as
                // ConddoctorID, resetting the three Cond columns to 0 for this order.
                string doctorid = AlertMessage.Get_details("select top 1 doctorid from doctor_doctorDetail");
                string sql = "";
                AlertMessage.Insert("update Bill_OrderDetail set ConddoctorID='" + doctorid + "',Cond1doctorID='0',Cond2doctorID='0',Cond3doctorID='0' where OrderID='" + robj.OrderID.ToString() + "' ", out sql);
                // Writes the refreshed arrival list, or the "Do Data Available" reply if the view
                // is empty, as the response to the MA call.
                GetBookingList();
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
            }
        }
        public static int AddModilityArrivedCollection(RadiologyDetail obObj, string Action, int userid)
        {
            ParameterList coll = new ParameterList();
            try
            {
                String storedProcedure = "Pro_Labourtary_ModilityArrive";
                coll.Add(new SQLParameter("@RRID", obObj.RRID));
                coll.Add(new SQLParameter("@OrderID", obObj.OrderID));
                coll.Add(new SQLParameter("@ModilityNo", obObj.ModilityNo));
                coll.Add(new SQLParameter("@Arrived", obObj.Arrived));
                coll.Add(new SQLParameter("@Rejected", obObj.Rejected));
                coll.Add(new SQLParameter("@RejectedDetail", obObj.RejectedDetail));
                coll.Add(new SQLParameter("@RejectedBy", obObj.RejectedBy));
                // A null RejectedAt is sent as the string 1/1/1900 00:00. The result fields below
                // are always sent with the same fixed values.
                coll.Add(new SQLParameter("@RejectedAt", obObj.RejectedAt == null ? "1/1/1900 00:00" : obObj.RejectedAt));
                coll.Add(new SQLParameter("@DoctorID", 0));
                coll.Add(new SQLParameter("@Result", ""));
                coll.Add(new SQLParameter("@ResultDate", "1/1/1900 00:00"));
                coll.Add(new SQLParameter("@ResultTime", "1/1/1900 00:00"));
                coll.Add(new SQLParameter("@BillID", obObj.BillID));
                // The Action value is derived from RRID and the requested action. Examples: RRID 0
                // with any action gives "I"; RRID 5 with "R" gives "R"; RRID 5 with "S" gives "U".
                if (obObj.RRID > 0)
                {
                    if (Action == "R")
                        coll.Add(new SQLParameter("@Action", "R"));
                    else
                        coll.Add(new SQLParameter("@Action", "U"));
                }
                else
                    coll.Add(new SQLParameter("@Action", "I"));
                coll.Add(new SQLParameter("@LoginID", userid));
                ExecuteQuery.ExecuteNonQuery(storedProcedure, coll, 0);
                // Converts whatever value coll[0], the @RRID parameter, holds after execution;
                // SaveModilityArrive stores it as MessageID.
                return Convert.ToInt32(coll[0].ParameterValue);
            }
            catch (Exception)
            {
                // Rethrows with the original stack trace so the caller's catch can log it.
                throw;
            }
        }
        public void GetValidate(string OrderID, bool checkstatus, int userid)
        {
            APIPathologyDetailList SearchResult = new APIPathologyDetailList();
            string sql = "";
            // Doubles single quotes before the value is placed in quotes in the SQL text, so 12'3
            // becomes 12''3. A null OrderID becomes an empty string.
            string safeOrderID = (OrderID ?? "").Replace("'", "''");
            // LISVerified is written as 1 or 0 from checkstatus, and VerifiedBy records the
            // calling user for the order.
            VeltaVex.AlertMessage.Insert("update Bill_OrderDetail set LISVerified=" +(checkstatus ? 1 : 0) + " ,VerifiedBy=" + userid.ToString() + " where OrderID='" + safeOrderID + "'", out sql);
            PatientResultDetail uListResult = new PatientResultDetail();
            uListResult.Status = "true";
            uListResult.Message = "Result Detail Load SuccessFully";
            // SearchResult is never filled, so the reply always carries an empty result list
            // alongside Status "true".
            uListResult.Result = SearchResult;
            string json1111re = Newtonsoft.Json.JsonConvert.SerializeObject(uListResult);
            Response.Clear();
            Response.ContentType = "application/json; charset=utf-8";
            Response.Write(json1111re);
        }
        /// <summary>
        /// Records a validation against a bill through Pro_Labourtary_ResultValidateDetail with
        /// Type "B" and Action "I". It then returns the whole pathology workload list, not just
        /// that bill.
        /// </summary>
        public void validateResult(string BillID, string status, string userid)
        {
            try
            {
                ParameterList coll = new ParameterList();
                coll.Add(new SQLParameter("@ID", BillID));
                coll.Add(new SQLParameter("@Status", status));
                coll.Add(new SQLParameter("@Type", "B"));
                coll.Add(new SQLParameter("@LoginID",userid));
                coll.Add(new SQLParameter("@Action", "I"));
                ExecuteQuery.ExecuteNonQuery("Pro_Labourtary_ResultValidateDetail", coll, 0);
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                // Unlike SaveModilityArrive, this logs and then rethrows, so the listing below
                // runs only after the procedure succeeds.
                throw;
            }
            PathologyDetailList SearchResult = new PathologyDetailList();
            // Reads every row of the view, ordered by highest BillID first, with no filtering by
            // bill or user.
            string sql = "select * from View_LabourtaryWorkloadDetailByBill order by BillID desc";
            DataTable dtbl = VeltaVex.AlertMessage.FillDataTable(sql);
            if (dtbl.Rows.Count > 0)
            {
                for (int i = 0; i < dtbl.Rows.Count; i++)
                {
                    PathologyDetail phardetail = new PathologyDetail();
                    phardetail.BillID = Convert.ToInt32(dtbl.Rows[i]["BillID"]);
                    phardetail.UHID = dtbl.Rows[i]["UHID"].ToString();
                    phardetail.PatientName = dtbl.Rows[i]["PatientName"].ToString();
                    phardetail.Mobile = dtbl.Rows[i]["Mobile"].ToString();
                    phardetail.EmailID = dtbl.Rows[i]["EmailID"].ToString();
                    phardetail.Age = dtbl.Rows[i]["Age"].ToString();
                    phardetail.BloodGroup = dtbl.Rows[i]["BloodGroup"].ToString();
                    phardetail.TestList = dtbl.Rows[i]["TestList"].ToString();
                    phardetail.BillType = dtbl.Rows[i]["BillType"].ToString();
                    phardetail.BillNo = dtbl.Rows[i]["BillNo"].ToString();
                    phardetail.BillOpenDate = dtbl.Rows[i]["BillOpenDate"].ToString();
                    phardetail.CentreName = dtbl.Rows[i]["CentreName"].ToString();
                    phardetail.DoctorName = dtbl.Rows[i]["DoctorName"].ToString();
                    // Convert.ToBoolean throws on DBNull, and nothing in this method catches it,
                    // so a null Status or VerifiedStatus aborts the listing.
                    phardetail.Status =Convert.ToBoolean(dtbl.Rows[i]["Status"]);
                    phardetail.VerifiedStatus = Convert.ToBoolean(dtbl.Rows[i]["VerifiedStatus"]);
                    SearchResult.Add(phardetail);
                }
                PatientAPILabourtary uListResult = new PatientAPILabourtary();
                uListResult.Status = "true";
                uListResult.Message = "Labourtary List SuccessFully";
                uListResult.Result = SearchResult;
                string json1111re = Newtonsoft.Json.JsonConvert.SerializeObject(uListResult);
                Response.Clear();
                Response.ContentType = "application/json; charset=utf-8";
                Response.Write(json1111re);
            }
            else
            {
                // The empty-result reply uses PatientAPILogin, whose lowercase status and message
                // properties serialize as lowercase JSON keys, unlike the capitalized keys of the
                // success reply.
                PatientAPILogin uListResult = new PatientAPILogin();
                uListResult.status = "false";
                uListResult.message = "Do Data Available";
                string json1 = Newtonsoft.Json.JsonConvert.SerializeObject(uListResult);
                Response.Clear();
                Response.ContentType = "application/json; charset=utf-8";
                Response.Write(json1);
            }
        }
        public void GetBookingList()
        {
            RadiologyDetailList SearchResult = new RadiologyDetailList();
            // Lists every row of View_ModilityArrive ordered by highest orderid first. The MA
            // handler relies on this query to return the updated state.
            string sql = "select * from View_ModilityArrive order by orderid desc";
            DataTable dtbl = VeltaVex.AlertMessage.FillDataTable(sql);
            if (dtbl.Rows.Count > 0)
            {
                for (int i = 0; i < dtbl.Rows.Count; i++)
                {
                    RadiologyDetail phardetail = new RadiologyDetail();
                    // Each Convert.ToInt32 and Convert.ToBoolean in this loop throws on a DBNull
                    // column. From Page_Load that produces the generic error reply; from
                    // SaveModilityArrive it is only logged.
                    phardetail.BillID = Convert.ToInt32(dtbl.Rows[i]["BillID"]);
                    phardetail.RRID = Convert.ToInt32(dtbl.Rows[i]["RRID"]);
                    phardetail.OrderID = Convert.ToInt32(dtbl.Rows[i]["OrderID"]);
                    phardetail.ModilityNo = dtbl.Rows[i]["ModilityNo"].ToString();
                    phardetail.PatientName = dtbl.Rows[i]["PatientName"].ToString();
                    phardetail.TestCode = dtbl.Rows[i]["TestCode"].ToString();
                    phardetail.TestName = dtbl.Rows[i]["TestName"].ToString();
                    phardetail.UHID = dtbl.Rows[i]["UHID"].ToString();
                    phardetail.Mobile = dtbl.Rows[i]["Mobile"].ToString();
                    phardetail.EmailID = dtbl.Rows[i]["EmailID"].ToString();
                    phardetail.OrderNo = dtbl.Rows[i]["OrderNo"].ToString();
                    phardetail.Arrived = Convert.ToBoolean(dtbl.Rows[i]["Arrived"]);
                    phardetail.Rejected = Convert.ToBoolean(dtbl.Rows[i]["Rejected"]);
                    phardetail.RejectedDetail = dtbl.Rows[i]["RejectedDetail"].ToString();
                    phardetail.RejectedAt = dtbl.Rows[i]["RejectedByUser"].ToString();
                    phardetail.CentreName = dtbl.Rows[i]["CentreName"].ToString();
                    // The view's Code column fills CentreCode, and IsUrgent below fills Urgent;
                    // the other fields use matching column names.
                    phardetail.CentreCode = dtbl.Rows[i]["Code"].ToString();
                    phardetail.Urgent = Convert.ToBoolean(dtbl.Rows[i]["IsUrgent"]);
                    phardetail.DoctorName = dtbl.Rows[i]["DoctorName"].ToString();
                    SearchResult.Add(phardetail);
                }
                PatientAPIRadiology uListResult = new PatientAPIRadiology();
                uListResult.Status = "true";
                uListResult.Message = "Radiology List SuccessFully";
                uListResult.Result = SearchResult;
                string json1111re = Newtonsoft.Json.JsonConvert.SerializeObject(uListResult);
                Response.Clear();
                Response.ContentType = "application/json; charset=utf-8";
                Response.Write(json1111re);
            }
            else
            {
                // Same empty reply shape as validateResult, with lowercase keys and Status
                // "false".
                PatientAPILogin uListResult = new PatientAPILogin();
                uListResult.status = "false";
                uListResult.message = "Do Data Available";
                string json1 = Newtonsoft.Json.JsonConvert.SerializeObject(uListResult);
                Response.Clear();
                Response.ContentType = "application/json; charset=utf-8";
                Response.Write(json1);
            }
        }
    }
}
