/*
 * Serves a JSON endpoint for bill-level lab results. Page_Load reads billid, type, status and
 * userid from the query string, checks userid with CheckApiUser, then branches on type to one of
 * three methods. getResult turns the rows of a stored procedure for one bill into result items.
 * validateResult runs a validation procedure for the bill and then answers with the bill workload
 * list, while GetBookingList answers with that list alone. Each method clears the response and
 * writes one serialized object as application/json, and any exception that reaches Page_Load
 * becomes a reply with Status "false" and a generic message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data;

namespace LabMS.ApiFiles.Labourtary
{
    /// <summary>
    /// Page that answers through Response.Write with JSON built by its methods; it has no fields,
    /// so each request works only from its query string.
    /// </summary>
    public class PatientShowResult : System.Web.UI.Page
    {
        /// <summary>
        /// Example: ?billid=15&amp;type=R&amp;status=1&amp;userid=7 passes the user check and calls
        /// getResult("15"); type=V would call validateResult("15", "1", "7"), and type=B lists all
        /// bills whatever billid holds.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // All four parameters must be present even when type R or B uses fewer of them;
                // for an absent key QueryString returns null, so ToString throws and the catch
                // writes the error reply.
                if (Request.QueryString["billid"].ToString() != null && Request.QueryString["type"].ToString() != null && Request.QueryString["status"].ToString() != null && Request.QueryString["userid"].ToString() != null)
                {
                    // The user check runs before any database work; a false result throws, and the
                    // catch turns that into the same generic reply as any other failure, so
                    // callers cannot tell a refused user from a crash. A type other than R, V or B
                    // writes no reply from this code.
                    if (!Security.BusinessLogic.UserAccess.UserSession.CheckApiUser(Request.QueryString["userid"]))
                        throw new UnauthorizedAccessException();
                    // result show
                    if (Request.QueryString["type"].ToString() == "R")
                        this.getResult(Request.QueryString["billid"].ToString());
                    else if (Request.QueryString["type"].ToString() == "V")
                        this.validateResult(Request.QueryString["billid"].ToString(), Request.QueryString["status"].ToString(), Request.QueryString["userid"].ToString());
                    else if (Request.QueryString["type"].ToString() == "B")
                        this.GetBookingList();
                }
            }
            catch (Exception)
            {
                // The caught exception is discarded here; only this fixed object with Status
                // "false" is sent back.
                AppCode.BO.PatientAPILabourtary objapi = new AppCode.BO.PatientAPILabourtary();
                objapi.Status = "false";
                objapi.Message = "Software Error Found";

                string JsonObj = Newtonsoft.Json.JsonConvert.SerializeObject(objapi);

                // Clear drops anything already buffered for this response so the body holds only
                // this JSON.
                Response.Clear();
                Response.ContentType = "application/json; charset=utf-8";
                Response.Write(JsonObj);
            }
        }


        #region All Method

        public void getResult(string BillID)
        {
            AppCode.BO.APIPathologyDetailList objData = new AppCode.BO.APIPathologyDetailList();
            Database.Common.ParameterList objParm = new Database.Common.ParameterList();
            string _strSP = "Pro_Labourtary_GetTestResultByBillID";

            objParm.Add(new Database.Common.SQLParameter("@BillID", BillID));

            // Rows are read forward once, and each becomes one APIPathologyDetail in the order the
            // procedure returns them.
            System.Data.DataTableReader dr = Database.DatabaseHelper.ExecuteQuery.ExecuteReader(_strSP, objParm);

            while (dr.Read())
            {
                AppCode.BO.APIPathologyDetail objData1 = new AppCode.BO.APIPathologyDetail();

                // Convert.ToInt32 and Convert.ToBoolean throw on DBNull, so a null in any numeric
                // or flag column aborts the whole reply and ends in Page_Load's error JSON; text
                // columns use ToString, which turns DBNull into an empty string.
                objData1.OrderID = Convert.ToInt32(dr["OrderID"]);
                objData1.ProfileID = Convert.ToInt32(dr["ProfileID"]);
                objData1.TestID = Convert.ToInt32(dr["TestID"]);
                objData1.ItemID = Convert.ToInt32(dr["ItemID"]);
                objData1.TestName = dr["TestName"].ToString();
                objData1.ISN = dr["ISN"].ToString();
                objData1.ItemOrder = Convert.ToInt32(dr["ItemOrder"]);
                objData1.ItemName = dr["ItemName"].ToString();
                objData1.DefaultResult = dr["DefaultResult"].ToString();
                objData1.FormatResult = dr["FormatResult"].ToString();
                objData1.Formula = dr["Formula"].ToString();
                objData1.IsOk = Convert.ToBoolean(dr["IsOk"]);
                objData1.IsFill = Convert.ToBoolean(dr["IsFill"]);
                objData1.IsPrint = Convert.ToBoolean(dr["IsPrint"]);
                objData1.IsHelp = Convert.ToBoolean(dr["IsHelp"]);
                objData1.IsDescriptive = Convert.ToBoolean(dr["IsDescriptive"]);
                objData1.IsFullLength = Convert.ToBoolean(dr["IsFullLength"]);
                // The DefaultResultRtf column is exposed under the property name
                // DefaultResultHtml.
                objData1.DefaultResultHtml = dr["DefaultResultRtf"].ToString();
                objData1.Unit = dr["Unit"].ToString();
                objData1.NormalRange = dr["NormalRange"].ToString();
                objData1.Flag = dr["Flag"].ToString();
                objData1.ValidateDocID = Convert.ToInt32(dr["ValidateDocID"]);
                objData1.AlarmRange = dr["AlarmRange"].ToString();
                objData1.INTCode = dr["INTCode"].ToString();
               


                objData.Add(objData1);

            }

            // An empty reader still reaches this point, so a bill with no rows gets Status "true"
            // and an empty Result list rather than an error.
            AppCode.BO.PatientResultDetail objapi = new AppCode.BO.PatientResultDetail();
            objapi.Status = "true";
            objapi.Message = "Result Detail Load SuccessFully";
            objapi.Result = objData;

            string JsonObj = Newtonsoft.Json.JsonConvert.SerializeObject(objapi);

            Response.Clear();
            Response.ContentType = "application/json; charset=utf-8";
            Response.Write(JsonObj);
        }
       

        /// <summary>
        /// Records a validation for the whole bill, then answers with the full bill workload list
        /// rather than with anything about that one bill.
        /// </summary>
        public void validateResult(string BillID, string status, string userid)
        {
            try
            {
                Database.Common.ParameterList objParm = new Database.Common.ParameterList();

                // The shared procedure Pro_Labourtary_ResultValidateDetail gets @Type "B" here and
                // "O" from the order-level page; apart from the id, that is the only difference
                // between the two calls.
                objParm.Add(new Database.Common.SQLParameter("@ID", BillID));
                objParm.Add(new Database.Common.SQLParameter("@Status", status));
                objParm.Add(new Database.Common.SQLParameter("@Type", "B"));

                // status and userid are passed through as received; the only check made on userid
                // is the earlier CheckApiUser.
                objParm.Add(new Database.Common.SQLParameter("@LoginID", userid));
                objParm.Add(new Database.Common.SQLParameter("@Action", "I"));

                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery("Pro_Labourtary_ResultValidateDetail", objParm, 0);

            }
            catch (Exception ex)
            {

                // The error text is logged and the exception rethrown with a bare throw, which
                // keeps its stack; Page_Load's catch then sends the generic reply, so no list is
                // sent when validation fails.
                Common.GlobalMethods.WriteError(ex.Message);

                throw;
            }
            AppCode.BO.PathologyDetailList Form = new AppCode.BO.PathologyDetailList();

            // The view is read in full, newest BillID first, with no filter on the bill just
            // validated; the query text is fixed, so nothing from the request enters it.
            string Query = "select * from View_LabourtaryWorkloadDetailByBill order by BillID desc";
            DataTable dt = VeltaVex.AlertMessage.FillDataTable(Query);

            // With rows the reply is a PatientAPILabourtary holding the list; with none it is a
            // PatientAPILogin whose properties are named status and message in lower case, so
            // clients must handle both shapes.
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    AppCode.BO.PathologyDetail Item = new AppCode.BO.PathologyDetail();
                    Item.BillID = Convert.ToInt32(dt.Rows[i]["BillID"]);
                    Item.UHID = dt.Rows[i]["UHID"].ToString();
                    Item.PatientName = dt.Rows[i]["PatientName"].ToString();
                    Item.Mobile = dt.Rows[i]["Mobile"].ToString();
                    Item.EmailID = dt.Rows[i]["EmailID"].ToString();
                    Item.Age = dt.Rows[i]["Age"].ToString();
                    Item.BloodGroup = dt.Rows[i]["BloodGroup"].ToString();
                    Item.TestList = dt.Rows[i]["TestList"].ToString();
                    Item.BillType = dt.Rows[i]["BillType"].ToString();
                    Item.BillNo = dt.Rows[i]["BillNo"].ToString();
                    Item.BillOpenDate = dt.Rows[i]["BillOpenDate"].ToString();
                    Item.CentreName = dt.Rows[i]["CentreName"].ToString();
                    Item.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                    // Status and VerifiedStatus are converted to bool, so a null in either column
                    // throws and ends in the error reply.
                    Item.Status =Convert.ToBoolean(dt.Rows[i]["Status"]);
                    Item.VerifiedStatus = Convert.ToBoolean(dt.Rows[i]["VerifiedStatus"]);
                    

                    Form.Add(Item);
                }

                AppCode.BO.PatientAPILabourtary objapi = new AppCode.BO.PatientAPILabourtary();
                objapi.Status = "true";
                objapi.Message = "Labourtary List SuccessFully";
                objapi.Result = Form;

                string JsonObj1 = Newtonsoft.Json.JsonConvert.SerializeObject(objapi);

                Response.Clear();
                Response.ContentType = "application/json; charset=utf-8";
                Response.Write(JsonObj1);
            }
            else
            {
                AppCode.BO.PatientAPILogin objapi = new AppCode.BO.PatientAPILogin();
                objapi.status = "false";
                objapi.message = "Do Data Available";

                string JsonObj = Newtonsoft.Json.JsonConvert.SerializeObject(objapi);

                Response.Clear();
                Response.ContentType = "application/json; charset=utf-8";
                Response.Write(JsonObj);
            }

        }

        /// <summary>
        /// Builds the same bill list that validateResult sends after validating, plus Recheck from
        /// the ReportValidation column; it uses none of the query-string values.
        /// </summary>
        public void GetBookingList()
        {
            AppCode.BO.PathologyDetailList Form = new AppCode.BO.PathologyDetailList();

            string Query = "select * from View_LabourtaryWorkloadDetailByBill order by BillID desc";
            DataTable dt = VeltaVex.AlertMessage.FillDataTable(Query);

            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    AppCode.BO.PathologyDetail Item = new AppCode.BO.PathologyDetail();
                    Item.BillID = Convert.ToInt32(dt.Rows[i]["BillID"]);
                    Item.UHID = dt.Rows[i]["UHID"].ToString();
                    Item.PatientName = dt.Rows[i]["PatientName"].ToString();
                    Item.Mobile = dt.Rows[i]["Mobile"].ToString();
                    Item.EmailID = dt.Rows[i]["EmailID"].ToString();
                    Item.Age = dt.Rows[i]["Age"].ToString();
                    Item.BloodGroup = dt.Rows[i]["BloodGroup"].ToString();
                    Item.TestList = dt.Rows[i]["TestList"].ToString();
                    Item.BillType = dt.Rows[i]["BillType"].ToString();
                    Item.BillNo = dt.Rows[i]["BillNo"].ToString();
                    Item.BillOpenDate = dt.Rows[i]["BillOpenDate"].ToString();
                    Item.CentreName = dt.Rows[i]["CentreName"].ToString();
                    Item.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                    Item.Status = Convert.ToBoolean(dt.Rows[i]["Status"]);
                    Item.VerifiedStatus = Convert.ToBoolean(dt.Rows[i]["VerifiedStatus"]);
                    // Only this method fills Recheck; the list sent after a validation leaves it
                    // unset.
                    Item.Recheck = dt.Rows[i]["ReportValidation"].ToString();

                    Form.Add(Item);
                }

                AppCode.BO.PatientAPILabourtary objapi = new AppCode.BO.PatientAPILabourtary();
                objapi.Status = "true";
                objapi.Message = "Labourtary List SuccessFully";
                objapi.Result = Form;

                string JsonObj1 = Newtonsoft.Json.JsonConvert.SerializeObject(objapi);

                Response.Clear();
                Response.ContentType = "application/json; charset=utf-8";
                Response.Write(JsonObj1);
            }
            else
            {
                AppCode.BO.PatientAPILogin objapi = new AppCode.BO.PatientAPILogin();
                objapi.status = "false";
                objapi.message = "Do Data Available";

                string JsonObj = Newtonsoft.Json.JsonConvert.SerializeObject(objapi);

                Response.Clear();
                Response.ContentType = "application/json; charset=utf-8";
                Response.Write(JsonObj);
            }
        }
        #endregion
    }

}
