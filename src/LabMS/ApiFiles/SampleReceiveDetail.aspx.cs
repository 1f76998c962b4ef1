/*
 * Serves a JSON endpoint that marks each test row of one bill's sample as received. Page_Load
 * passes six query-string values to BindSampleDetail. BindSampleDetail checks the user, loads the
 * matching rows from View_SampleReceiving into the session under "ReceivingSample", then calls
 * SaveSampleDetail with the sample number and the collection date and time. SaveSampleDetail reads
 * that session list back and runs the Pro_Labourtary_SampleReceiving procedure once per row, so
 * the session write must happen first. The status string passes back up and becomes a Status
 * "true" or "false" response.
 */
using AppCode.BO;
using Common;
using Database.Common;
using Database.DatabaseHelper;
using VeltaVex;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Globalization;
using System.Web;

namespace LabMS.ApiFiles
{
    public partial class SampleReceiveDetail : System.Web.UI.Page
    {
        /// <summary>
        /// Writes one JSON object with Status and Message. Any result from BindSampleDetail other
        /// than "sample" gives the "false" reply, including a rejected user or a database error.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString["billid"].ToString() != null && Request.QueryString["sampleid"].ToString() != null && Request.QueryString["cdate"].ToString() != null && Request.QueryString["ctime"].ToString() != null && Request.QueryString["sampleno"].ToString() != null && Request.QueryString["userid"].ToString() != null)
            {
                string status = BindSampleDetail(Request.QueryString["billid"].ToString(), Request.QueryString["sampleid"].ToString(), Request.QueryString["cdate"].ToString(), Request.QueryString["ctime"].ToString(), Request.QueryString["sampleno"].ToString(), Request.QueryString["userid"].ToString());
                if (status == "sample")
                {
                    SampleReceiveSave resObj = new SampleReceiveSave();
                    resObj.Status = "true";
                    resObj.Message = "Sample Saved Successfully";
                    string json = JsonConvert.SerializeObject(resObj);
                    // Clearing first drops any buffered page output, so the response body holds
                    // only the JSON.
                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write(json);
                }
                else
                {
                    SampleReceiveSave resObj = new SampleReceiveSave();
                    resObj.Status = "false";
                    resObj.Message = "Sample Data Not Saved";
                    string json = JsonConvert.SerializeObject(resObj);
                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write(json);
                }
            }

        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example
        /// O'Neil becomes O''Neil. Null passes through as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns "sample" when the save reports "Success". It returns an empty string for a
        /// rejected user, a failed save or any exception, and an exception is logged by its message
        /// only.
        /// </summary>
        public string BindSampleDetail(string BillID, string SampleID, string datecollection, string timecollection, string sampleno, string userid)
        {
            LabourtaryDetailList objDoctorList = new LabourtaryDetailList();
            // The user check runs before any query, so a userid that fails it touches no data.
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckApiUser(userid))
                return "";
            try
            {
                string sql2 = "select * from View_SampleReceiving where BillID='" + EscapeSql(BillID) + "' and SampleID='" + EscapeSql(SampleID) + "'  order by orderid desc";
                DataTable dt2 = AlertMessage.FillDataTable(sql2);
                // Convert.ToInt32 and Convert.ToBoolean throw on a DBNull column, which sends
                // control to the catch below. String columns that hold DBNull become empty strings
                // through ToString.
                for (int i = 0; i < dt2.Rows.Count; i++)
                {
                    LabourtaryDetail objDetail = new LabourtaryDetail();
                    objDetail.BillID = Convert.ToInt32(dt2.Rows[i]["BillID"]);
                    objDetail.SCID = Convert.ToInt32(dt2.Rows[i]["SCID"]);
                    objDetail.OrderID = Convert.ToInt32(dt2.Rows[i]["OrderID"]);
                    objDetail.SampleID = Convert.ToInt32(dt2.Rows[i]["SampleID"]);
                    objDetail.SampleNo = dt2.Rows[i]["SampleNo"].ToString();
                    objDetail.PatientName = dt2.Rows[i]["PatientName"].ToString();
                    objDetail.TestCode = dt2.Rows[i]["TestCode"].ToString();
                    objDetail.TestName = dt2.Rows[i]["TestName"].ToString();
                    objDetail.UHID = dt2.Rows[i]["UHID"].ToString();
                    objDetail.Mobile = dt2.Rows[i]["Mobile"].ToString();
                    objDetail.EmailID = dt2.Rows[i]["EmailID"].ToString();
                    objDetail.OrderNo = dt2.Rows[i]["OrderNo"].ToString();
                    objDetail.Received = Convert.ToBoolean(dt2.Rows[i]["Received"]);
                    objDetail.Rejected = Convert.ToBoolean(dt2.Rows[i]["Rejected"]);
                    objDetail.RejectedDetail = dt2.Rows[i]["RejectedDetail"].ToString();
                    objDetail.RejectedAt = dt2.Rows[i]["RejectedByUser"].ToString();
                    objDetail.ReceivedDate = dt2.Rows[i]["ReceivedDate"].ToString();
                    objDetail.CollectionDate = dt2.Rows[i]["CollectionDate"].ToString();
                    objDetail.SampleName = dt2.Rows[i]["SampleName"].ToString();
                    objDetail.CentreName = dt2.Rows[i]["CentreName"].ToString();
                    objDetail.CentreCode = dt2.Rows[i]["Code"].ToString();
                    objDoctorList.Add(objDetail);
                }
                // SaveSampleDetail reads this list from the session instead of taking it as an
                // argument, so this assignment must come before the save call below.
                HttpContext.Current.Session["ReceivingSample"] = objDoctorList;

                // Only the sample number and the collection date and time are set here, and the
                // same values are applied to every row saved.
                LabourtaryDetail objReceiveDetail = new LabourtaryDetail();
                objReceiveDetail.SampleNo = sampleno;
                objReceiveDetail.CollectionDate = datecollection;
                objReceiveDetail.CollectionTime = timecollection;

                string Status = SaveSampleDetail(objReceiveDetail, userid, BillID, SampleID);
                if (Status == "Success")
                    return "sample";
                else
                    return "";
            }
            catch (Exception Ex)
            {
                GlobalMethods.WriteError(Ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Returns "Success" once the loop ends, even when the list is empty, so a bill and sample
        /// with no rows in the view is still reported as saved. Any exception gives "Fail".
        /// </summary>
        public string SaveSampleDetail(LabourtaryDetail obObj, string userid, string BillID, string SampleID)
        {
            LabourtaryDetailList objList = (LabourtaryDetailList)HttpContext.Current.Session["ReceivingSample"];

            try
            {
                for (int i = 0; i < objList.Count; i++)
                {
                    string status = "";
                    ParameterList objParam = new ParameterList();
                    string SP = "Pro_Labourtary_SampleReceiving";

                    objParam.Add(new SQLParameter("@SCID", objList[i].SCID));
                    objParam.Add(new SQLParameter("@OrderID", objList[i].OrderID));
                    objParam.Add(new SQLParameter("@SampleID", objList[i].SampleID));
                    objParam.Add(new SQLParameter("@SampleNo", obObj.SampleNo));
                    // Each row is saved as received and not rejected. The rejection and receipt
                    // dates are fixed at 1 January 1900, and the receipt time is fixed at
                    // midnight.
                    objParam.Add(new SQLParameter("@Received", 1));
                    objParam.Add(new SQLParameter("@Rejected", 0));
                    objParam.Add(new SQLParameter("@RejectedDetail", ""));
                    objParam.Add(new SQLParameter("@RejectedBy", 0));
                    objParam.Add(new SQLParameter("@RejectedAt", DateTime.ParseExact("01/01/1900", "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                    objParam.Add(new SQLParameter("@ReceivedDate", DateTime.ParseExact("01/01/1900", "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                    objParam.Add(new SQLParameter("@ReceivedTime", DateTime.ParseExact("00:00", "HH:mm", CultureInfo.InvariantCulture)));
                    // Both collection values must match their formats exactly: "05/03/2024" parses
                    // as 5 March and "14:30" as 2:30 pm. Values such as "2024-03-05" or "2:30 PM"
                    // throw a FormatException and give "Fail". Because these values are the same
                    // for every row, a bad value fails on the first pass, before any procedure
                    // call.
                    objParam.Add(new SQLParameter("@CollectionDate", DateTime.ParseExact(obObj.CollectionDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                    objParam.Add(new SQLParameter("@CollectionTime", DateTime.ParseExact(obObj.CollectionTime, "HH:mm", CultureInfo.InvariantCulture)));
                    objParam.Add(new SQLParameter("@BillID", BillID));
                    // The count is read again on every pass and chooses the procedure action: any
                    // result other than "0" selects "U", and zero selects "I". It filters by bill
                    // and sample rather than by row, so it reflects whatever earlier passes left
                    // in the table.
                    string CheckSampleExist = AlertMessage.Get_details("select count(*) from Labourtary_SampleCollection where BillID='" + EscapeSql(BillID) + "' and SampleID='" + EscapeSql(SampleID) + "' ");
                    if (CheckSampleExist != "0")
                    {
                        objParam.Add(new SQLParameter("@Action", "U"));
                    }
                    else
                        objParam.Add(new SQLParameter("@Action", "I"));
                    objParam.Add(new SQLParameter("@LoginID", userid));
                    ExecuteQuery.ExecuteNonQuery(SP, objParam, 0);
                }
                return ("Success");
            }
            catch (Exception ex)
            {
                return ("Fail");
            }
        }
    }

}
