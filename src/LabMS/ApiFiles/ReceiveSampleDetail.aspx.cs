/*
 * Answers sample-receiving requests as JSON in two modes. When scid, billid and sampleid are all
 * present, getSampleDetail looks up one sample's number, collection and receipt times and
 * rejection detail, each by its own query against View_SampleReceiving. If any of those parameters
 * is missing, or anything in that lookup throws, Page_Load falls back to get, which lists every
 * row of the sample collection view. The fixed error object is written only when that fallback
 * also throws.
 */
using AppCode.BO;
using Common;
using Database.Common;
using Database.DatabaseHelper;
using VeltaVex;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Web.UI;

namespace LabMS.ApiFiles
{
    public partial class ReceiveSampleDetail : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // A missing parameter makes its ToString call throw. That sends control to the
                // catch, and so to the full list in get rather than to an error.
                if (Request.QueryString["scid"].ToString() != null && Request.QueryString["billid"].ToString() != null && Request.QueryString["sampleid"].ToString() != null)
                {
                    getSampleDetail(Request.QueryString["scid"].ToString(), Request.QueryString["billid"].ToString(), Request.QueryString["sampleid"].ToString());
                }
            }
            catch (Exception)
            {
                // This fallback also runs when getSampleDetail throws, so a failed lookup for one
                // sample returns the whole list. getSampleDetail writes nothing until it has
                // finished, so no partial body comes before the list.
                try
                {
                    get();
                }
                catch (Exception)
                {
                    ReceiveSampleDetailInfo resObj = new ReceiveSampleDetailInfo();
                    resObj.Status = "false";
                    resObj.Message = "Software Error Found";
                    string json = JsonConvert.SerializeObject(resObj);
                    Response.Clear();
                    Response.ContentType = "application/json; charset=utf-8";
                    Response.Write(json);
                    return;
                }

            }
        }

        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public void getSampleDetail(string ID, string BillID, string SampleID)
        {
            // All three values go into quoted literals in every query below, so each is escaped
            // once here, e.g. 5'1 becomes 5''1.
            ID = EscapeSql(ID);
            BillID = EscapeSql(BillID);
            SampleID = EscapeSql(SampleID);
            LabourtaryDetail objDetail = new LabourtaryDetail();

            // Every field below is a separate query with the same BillID, SampleID and SCID
            // filter.
            objDetail.SampleNo = AlertMessage.Get_details("select SampleNo from View_SampleReceiving where BillID='" + BillID + "' and SampleID='" + SampleID + "' and SCID='" + ID + "'");
            // isnull substitutes the server's current time when CollectionDate is null. The query
            // runs once to test for an empty reply and again to use the value, and an empty reply
            // falls back to the fixed date. The text is parsed by Convert.ToDateTime under the
            // current culture and reformatted as day/month/year.
            objDetail.CollectionDate = Convert.ToDateTime(AlertMessage.Get_details("select isnull(CollectionDate,getdate()) from View_SampleReceiving where BillID='" + BillID + "' and SampleID='" + SampleID + "' and SCID='" + ID + "'") != "" ? AlertMessage.Get_details("select isnull(CollectionDate,getdate()) from View_SampleReceiving where BillID='" + BillID + "' and SampleID='" + SampleID + "' and SCID='" + ID + "'") : "01/01/1900").ToString("dd/MM/yyyy");
            // For the time, an empty reply falls back to 00:00, which Convert.ToDateTime reads as
            // midnight today, so the field comes out as 00:00 under HH:mm.
            objDetail.CollectionTime = Convert.ToDateTime(AlertMessage.Get_details("select isnull(CollectionDate,getdate()) from View_SampleReceiving where BillID='" + BillID + "' and SampleID='" + SampleID + "' and SCID='" + ID + "'") != "" ? AlertMessage.Get_details("select isnull(CollectionDate,getdate()) from View_SampleReceiving where BillID='" + BillID + "' and SampleID='" + SampleID + "' and SCID='" + ID + "'") : "00:00").ToString("HH:mm");
            // Follows the same pattern as the collection fields: a null ReceivedDate becomes the
            // server's current time, and an empty reply falls back to the fixed date or 00:00.
            objDetail.ReceivedDate = Convert.ToDateTime(AlertMessage.Get_details("select isnull(ReceivedDate,getdate()) from View_SampleReceiving where BillID='" + BillID + "' and SampleID='" + SampleID + "' and SCID='" + ID + "'") != "" ? AlertMessage.Get_details("select isnull(ReceivedDate,getdate()) from View_SampleReceiving where BillID='" + BillID + "' and SampleID='" + SampleID + "' and SCID='" + ID + "'") : "01/01/1900").ToString("dd/MM/yyyy");
            objDetail.ReceivedTime = Convert.ToDateTime(AlertMessage.Get_details("select isnull(ReceivedDate,getdate()) from View_SampleReceiving where BillID='" + BillID + "' and SampleID='" + SampleID + "' and SCID='" + ID + "'") != "" ? AlertMessage.Get_details("select isnull(ReceivedDate,getdate()) from View_SampleReceiving where BillID='" + BillID + "' and SampleID='" + SampleID + "' and SCID='" + ID + "'") : "00:00").ToString("HH:mm");
            objDetail.RejectedDetail = AlertMessage.Get_details("select RejectedDetail from View_SampleReceiving where BillID='" + BillID + "' and SampleID='" + SampleID + "' and SCID='" + ID + "'");
            // An empty SampleNo is replaced by the result of Number_GetSampleNumber, called with
            // the sample id first and the bill id second.
            if (objDetail.SampleNo == "")
                objDetail.SampleNo = AlertMessage.Get_details("exec Number_GetSampleNumber '" + SampleID + "','" + BillID + "'");

            RevertReceiveSampleDetailInfo sampDetail = new RevertReceiveSampleDetailInfo();
            sampDetail.Status = "true";
            sampDetail.Message = "Sample Detail Revert Successfully";
            sampDetail.Result = objDetail;

            string json = JsonConvert.SerializeObject(sampDetail);
            Response.Clear();
            Response.ContentType = "application/json; charset=utf-8";
            Response.Write(json);
        }

        public void get()
        {
            LabourtaryDetailList objDoctorList = new LabourtaryDetailList();
            // Lists every row of View_sampleCollectionbySample, highest bill id first, with no
            // filter taken from the request.
            string sql2 = "select * from View_sampleCollectionbySample  order by billid desc";
            DataTable dt2 = AlertMessage.FillDataTable(sql2);
            if (dt2.Rows.Count > 0)
            {
                for (int i = 0; i < dt2.Rows.Count; i++)
                {
                    LabourtaryDetail objDetail = new LabourtaryDetail();
                    objDetail.BillID = Convert.ToInt32(dt2.Rows[i]["BillID"]);
                    // The integer and boolean columns go through Convert, which throws on DBNull
                    // and sends control to Page_Load's inner catch. Text columns become empty
                    // strings instead.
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
                    // RejectedAt is read from the RejectedByUser column, and CentreCode, below,
                    // from the Code column.
                    objDetail.RejectedAt = dt2.Rows[i]["RejectedByUser"].ToString();
                    objDetail.ReceivedDate = dt2.Rows[i]["ReceivedDate"].ToString();
                    objDetail.CollectionDate = dt2.Rows[i]["CollectionDate"].ToString();
                    objDetail.SampleName = dt2.Rows[i]["SampleName"].ToString();
                    objDetail.CentreName = dt2.Rows[i]["CentreName"].ToString();
                    objDetail.CentreCode = dt2.Rows[i]["Code"].ToString();
                    objDoctorList.Add(objDetail);
                }
                ReceiveSampleDetailInfo resObj = new ReceiveSampleDetailInfo();
                resObj.Status = "true";
                resObj.Message = "Sample List Received SuccessFully";
                resObj.Result = objDoctorList;
                string json = JsonConvert.SerializeObject(resObj);
                Response.Clear();
                Response.ContentType = "application/json; charset=utf-8";
                Response.Write(json);
            }
            else
            {
                // An empty view gets a separate blank response type with a false status and no
                // result.
                ReceiveSampleBlankDetailInfo resObj = new ReceiveSampleBlankDetailInfo();
                resObj.Status = "false";
                resObj.Message = "Do Data Available";
                string json = JsonConvert.SerializeObject(resObj);
                Response.Clear();
                Response.ContentType = "application/json; charset=utf-8";
                Response.Write(json);
            }
        }
    }
}
