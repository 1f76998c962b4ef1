/*
 * Serves a patient's bill history as JSON. Page_Load reads the PID query value and passes it to
 * get, which queries the workload view for that patient, maps each row to a PathologyDetail and
 * writes the list. Each response path clears the output buffer and sets a JSON content type before
 * writing. Any exception raised while loading or mapping ends in Page_Load's catch, which writes a
 * fixed error object instead.
 */
using System;
using System.Web.UI;
using System.Data;
using AppCode.BO;
using System.Data.SqlClient;
using Newtonsoft.Json;
using System.Security.Cryptography;
using Common;
using Database.Common;
using Security.BusinessLogic.Reports;
using CrystalDecisions.CrystalReports.Engine;
using System.Drawing.Printing;
using CrystalDecisions.Shared;
using CrystalDecisions.Web;
using Database.DatabaseHelper;
using VeltaVex;


namespace LabMS.ApiFiles
{
    public partial class PatientInfoDetail : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // If PID is absent, the indexer yields null and the ToString call throws, so a
                // missing parameter reaches the catch below instead of skipping the call. An empty
                // PID still goes through to get.
                if (Request.QueryString["PID"].ToString() != null)
                {
                    get(Request.QueryString["PID"].ToString());
                }
            }
            catch (Exception)
            {
                // Reached for a missing PID or for any exception thrown inside get, such as a
                // failed query or a conversion error on a row.
                PatientAPILabourtary loginDetail = new PatientAPILabourtary();
                loginDetail.Status = "false";
                loginDetail.Message = "Software Error Found";
                string json = JsonConvert.SerializeObject(loginDetail);
                Response.Clear();
                Response.ContentType = "application/json; charset=utf-8";
                Response.Write(json);
            }
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside the quoted literal it is joined
        /// into, e.g. O'Neil becomes O''Neil. Null passes through unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public void get(string pid)
        {
            PathologyDetailList objDoctorList = new PathologyDetailList();
            // Rows come back with the highest BillID first, and that order is kept in the returned
            // list.
            string sql2 = "select * from View_LabourtaryWorkloadDetailByBill  where PatientID='" + EscapeSql(pid) + "' order by BillID desc";
            DataTable dt2 = AlertMessage.FillDataTable(sql2);
            if (dt2.Rows.Count > 0)
            {
                for (int i = 0; i < dt2.Rows.Count; i++)
                {
                    PathologyDetail objDetail = new PathologyDetail();
                    // Convert.ToInt32 and Convert.ToBoolean throw on a DBNull value, which
                    // abandons the whole list and lands in Page_Load's catch. The ToString calls
                    // instead turn DBNull into an empty string.
                    objDetail.BillID = Convert.ToInt32(dt2.Rows[i]["BillID"]);
                    objDetail.UHID = dt2.Rows[i]["UHID"].ToString();
                    objDetail.PatientName = dt2.Rows[i]["PatientName"].ToString();
                    objDetail.Mobile = dt2.Rows[i]["Mobile"].ToString();
                    objDetail.EmailID = dt2.Rows[i]["EmailID"].ToString();
                    objDetail.Age = dt2.Rows[i]["Age"].ToString();
                    objDetail.BloodGroup = dt2.Rows[i]["BloodGroup"].ToString();
                    objDetail.TestList = dt2.Rows[i]["TestList"].ToString();
                    objDetail.BillType = dt2.Rows[i]["BillType"].ToString();
                    objDetail.BillNo = dt2.Rows[i]["BillNo"].ToString();
                    objDetail.BillOpenDate = dt2.Rows[i]["BillOpenDate"].ToString();
                    objDetail.CentreName = dt2.Rows[i]["CentreName"].ToString();
                    objDetail.DoctorName = dt2.Rows[i]["DoctorName"].ToString();
                    objDetail.Status = Convert.ToBoolean(dt2.Rows[i]["Status"]);
                    objDetail.VerifiedStatus = Convert.ToBoolean(dt2.Rows[i]["VerifiedStatus"]);
                    objDoctorList.Add(objDetail);
                }
                // The success object carries the full mapped list in Result alongside a true
                // status.
                PatientAPILabourtary loginDetail = new PatientAPILabourtary();
                loginDetail.Status = "true";
                loginDetail.Message = "Labourtary List SuccessFully";
                loginDetail.Result = objDoctorList;
                string json = JsonConvert.SerializeObject(loginDetail);
                Response.Clear();
                Response.ContentType = "application/json; charset=utf-8";
                Response.Write(json);
            }
            else
            {
                // The empty case uses a different response type, with lowercase status and message
                // members and no result list.
                PatientAPILogin loginDetail = new PatientAPILogin();
                loginDetail.status = "false";
                loginDetail.message = "Do Data Available";
                string json = JsonConvert.SerializeObject(loginDetail);
                Response.Clear();
                Response.ContentType = "application/json; charset=utf-8";
                Response.Write(json);
            }
        }
    }
}
