/*
 * Serves a sample-receiving page that checks navigation rights on load and offers page methods for
 * the client. GetSampleReceivedDetail searches samples by centre rights, booking-date range and
 * patient text. BindComboBox fills a sample-collector list and four doctor lists. GetSampleDetail
 * loads one sample's number and its collection and received dates and times, creating a sample
 * number when none is stored. SaveSampleCollect checks the save or update right, stores the sample
 * through AddSampleCollection, then writes four doctor IDs onto the order. GetSampleDetail returns
 * dd/MM/yyyy and HH:mm strings, and AddSampleCollection parses exactly those formats, so the
 * client must send them back unchanged.
 */
using Common;
using Database;
using Database.Common;
using Database.DatabaseHelper;
using System;
using System.Linq;
using System.Net.Mail;
using System.Web;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using System.Web.Configuration;
using System.Web.Security;
using Security.BusinessLogic.UserAccess;
using AppCode.BO;
using Security;
using VeltaVex;
using CrystalDecisions.CrystalReports.Engine;
using System.Globalization;

namespace SelriNo.Navigation.LabourtaryWorking
{
    public class SampleReceiving : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl EditHeadTitle;
        /// <summary>
        /// Hold permission flags as text for client script; only hdfadd, hdfupdate, hdfdelete and
        /// hdfprint are assigned in this class.
        /// </summary>
        protected HiddenField hdfadd;
        protected HiddenField hdforderid;
        protected HiddenField hdfid;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Redirect ends the response, so the permission lookup runs only with a session view.
            if (!Common.GlobalProperties.SessionView()) Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));

            try
            {
                // A missing Navigation key or a decoded value outside the Int16 range throws and
                // leads to the access-denied redirect. Unlike the reporting page, the ID is not
                // stored in session here.
                int navigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable navigationAuthority;

                // UserType 0 is checked against its role's rights; other types are checked against
                // rights granted to the user.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                    navigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + navigationID.ToString() + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID);
                else
                    navigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + navigationID.ToString() + " and UserID=" + Common.GlobalProperties.UserLogin.UserID);
                // An empty permission table makes SetPermissionDetail throw, which redirects to
                // access denied.
                SetPermissionDetail(navigationAuthority);
            }
            catch (Exception ex)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Reads only the first row; a DBNull flag becomes an empty string, and an empty table
        /// raises an index error.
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
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                // Rethrows after logging so Page_Load's catch can redirect to access denied.
                throw;
            }
        }

        /// <summary>
        /// FromDate and ToDate must be exactly dd/MM/yyyy. Any other form makes ParseExact throw,
        /// and the method logs the error and returns an empty list. Returns null when the session
        /// check fails.
        /// </summary>
        [WebMethod]
        public static LabourtaryDetailList GetSampleReceivedDetail(string FromDate, string ToDate, string PatientFilter)
        {
            if (!UserSession.CheckSession()) return null;

            LabourtaryDetailList obColls = new LabourtaryDetailList();
            try
            {
                // Doubling apostrophes keeps search text such as O'Neil inside the SQL literal. A
                // null filter becomes empty, giving like '%%'. Any % or _ the user types still
                // acts as a like wildcard.
                PatientFilter = (PatientFilter ?? "").Replace("'", "''");
                // Only centres where the logged-in user has an active permission row are searched,
                // and top 50 with order by orderid desc keeps the 50 highest order IDs. The upper
                // bound is ToDate plus one day with a strict less-than. For ToDate day D, every
                // booking time on D is therefore included, and day D+1 is excluded.
                string Qry = "select top 50 * from View_SampleReceiving with (nolock) " +
                             " where CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1)" +
                             " and BookingDate " +
                             " >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and PatientFilter like '%" + PatientFilter + "%' order by orderid desc";
                DataTable dt = AlertMessage.FillDataTable(Qry);
                // A row with DBNull in an int or bool column throws here, and the rows added
                // before it are still returned.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    LabourtaryDetail obColl = new LabourtaryDetail();

                    obColl.BillID = Convert.ToInt32(dt.Rows[i]["BillID"]);
                    obColl.SCID = Convert.ToInt32(dt.Rows[i]["SCID"]);
                    obColl.OrderID = Convert.ToInt32(dt.Rows[i]["OrderID"]);
                    obColl.SampleID = Convert.ToInt32(dt.Rows[i]["SampleID"]);
                    obColl.SampleNo = dt.Rows[i]["SampleNo"].ToString();
                    obColl.PatientName = dt.Rows[i]["PatientName"].ToString();
                    obColl.TestCode = dt.Rows[i]["TestCode"].ToString();
                    obColl.TestName = (dt.Rows[i]["TestName"].ToString());
                    obColl.UHID = (dt.Rows[i]["UHID"].ToString());
                    obColl.Mobile = dt.Rows[i]["Mobile"].ToString();
                    obColl.EmailID = dt.Rows[i]["EmailID"].ToString();
                    obColl.OrderNo = (dt.Rows[i]["OrderNo"].ToString());
                    obColl.Received = Convert.ToBoolean(dt.Rows[i]["Received"]);
                    obColl.Rejected = Convert.ToBoolean(dt.Rows[i]["Rejected"]);
                    obColl.RejectedDetail = dt.Rows[i]["RejectedDetail"].ToString();
                    obColl.RejectedAt = dt.Rows[i]["RejectedByUser"].ToString();
                    obColl.ReceivedDate = dt.Rows[i]["ReceivedDate"].ToString();
                    obColl.CollectionDate = dt.Rows[i]["CollectionDate"].ToString();
                    obColl.SampleName = dt.Rows[i]["SampleName"].ToString();
                    obColl.CentreName = dt.Rows[i]["CentreName"].ToString();
                    obColl.CentreCode = dt.Rows[i]["Code"].ToString();
                    obColls.Add(obColl);
                }
                return obColls;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return obColls;
            }
        }

        /// <summary>
        /// BindFor picks the list. Any unmatched value, or a failed query, returns null.
        /// </summary>
        [WebMethod]
        public static object BindComboBox(string BindFor, string Code)
        {
            if (!UserSession.CheckSession()) return null;

            try
            {
                // The sample-collector list holds active users and has no placeholder entry.
                if (BindFor == "ddlsampleboy")
                {
                    UserInfoList obColls = new UserInfoList();
                    // Only users with Active='1' are offered.
                    string Qry = "select * from User_UserDetail with (nolock) where Active='1'";
                    DataTable dt = AlertMessage.FillDataTable(Qry);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        UserInfo obColl = new UserInfo();
                        obColl.UserName = dt.Rows[i]["UserName"].ToString();
                        obColl.UserID = Convert.ToInt32(dt.Rows[i]["UserID"]);
                        obColls.Add(obColl);
                    }
                    return obColls;
                }
                else if (BindFor == "ddldoctor")
                {
                    ConsutantDetailList obColls = new ConsutantDetailList();
                    string Qry = "select * from Doctor_DoctorDetail with (nolock) where Active='1'";
                    DataTable dt = AlertMessage.FillDataTable(Qry);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        ConsutantDetail obColl = new ConsutantDetail();
                        obColl.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                        obColl.DoctorID = Convert.ToInt32(dt.Rows[i]["DoctorID"]);
                        obColls.Add(obColl);
                    }
                    // The placeholder, with DoctorID 0 and text "choose", is inserted at index 0
                    // after the rows are read, so it always comes first.
                    ConsutantDetail objc = new ConsutantDetail();
                    objc.DoctorID = 0;
                    objc.DoctorName = "choose";
                    obColls.Insert(0, objc);
                    return obColls;
                }
                else if (BindFor == "ddldoctor1")
                {
                    ConsutantDetailList obColls = new ConsutantDetailList();
                    string Qry = "select * from Doctor_DoctorDetail with (nolock) where Active='1'";
                    DataTable dt = AlertMessage.FillDataTable(Qry);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        ConsutantDetail obColl = new ConsutantDetail();
                        obColl.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                        obColl.DoctorID = Convert.ToInt32(dt.Rows[i]["DoctorID"]);
                        obColls.Add(obColl);
                    }
                    ConsutantDetail objc = new ConsutantDetail();
                    objc.DoctorID = 0;
                    objc.DoctorName = "choose";
                    obColls.Insert(0, objc);
                    return obColls;
                }
                else if (BindFor == "ddldoctor2")
                {
                    ConsutantDetailList obColls = new ConsutantDetailList();
                    string Qry = "select * from Doctor_DoctorDetail with (nolock) where Active='1'";
                    DataTable dt = AlertMessage.FillDataTable(Qry);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        ConsutantDetail obColl = new ConsutantDetail();
                        obColl.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                        obColl.DoctorID = Convert.ToInt32(dt.Rows[i]["DoctorID"]);
                        obColls.Add(obColl);
                    }
                    ConsutantDetail objc = new ConsutantDetail();
                    objc.DoctorID = 0;
                    objc.DoctorName = "choose";
                    obColls.Insert(0, objc);
                    return obColls;
                }
                else if (BindFor == "ddldoctor3")
                {
                    ConsutantDetailList obColls = new ConsutantDetailList();
                    string Qry = "select * from Doctor_DoctorDetail with (nolock) where Active='1'";
                    DataTable dt = AlertMessage.FillDataTable(Qry);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        ConsutantDetail obColl = new ConsutantDetail();
                        obColl.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                        obColl.DoctorID = Convert.ToInt32(dt.Rows[i]["DoctorID"]);
                        obColls.Add(obColl);
                    }
                    ConsutantDetail objc = new ConsutantDetail();
                    objc.DoctorID = 0;
                    objc.DoctorName = "choose";
                    obColls.Insert(0, objc);
                    return obColls;
                }
                return null;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// ID is compared with the SCID column. Each value below comes from a separate single-value
        /// query on the same OrderID and SCID pair. Returns null on any failure or without a
        /// session.
        /// </summary>
        [WebMethod]
        public static object GetSampleDetail(string ID, string OrderID, string SampleID)
        {
            if (!UserSession.CheckSession()) return null;

            try
            {
                // Doubling apostrophes keeps each argument inside its quoted SQL literal; null
                // arguments become empty strings.
                ID = (ID ?? "").Replace("'", "''");
                OrderID = (OrderID ?? "").Replace("'", "''");
                SampleID = (SampleID ?? "").Replace("'", "''");

                LabourtaryDetail obj = new LabourtaryDetail();
                obj.SampleNo = AlertMessage.Get_details("select SampleNo from View_SampleReceiving with (nolock) where OrderID='" + OrderID + "' and SCID='" + ID + "'");

                // isnull(...,getdate()) gives the database's current time for a stored null. An
                // empty result is replaced with the web server's current date.
                String CollectionDate = AlertMessage.Get_details("select isnull(CollectionDate,getdate()) from View_SampleReceiving with (nolock) where OrderID='" + OrderID + "' and SCID='" + ID + "'");
                // The stored value is reformatted to dd/MM/yyyy, the same form AddSampleCollection
                // later parses.
                if (CollectionDate == "") CollectionDate = DateTime.Now.ToString("dd/MM/yyyy"); else CollectionDate = Convert.ToDateTime(CollectionDate).ToString("dd/MM/yyyy");
                obj.CollectionDate = CollectionDate;

                // Runs the same query as the date above and keeps only the time part, as 24-hour
                // HH:mm.
                String CollectionTime = AlertMessage.Get_details("select isnull(CollectionDate,getdate()) from View_SampleReceiving with (nolock) where OrderID='" + OrderID + "' and SCID='" + ID + "'");
                if (CollectionTime == "") CollectionTime = DateTime.Now.ToString("HH:mm"); else CollectionTime = Convert.ToDateTime(CollectionTime).ToString("HH:mm");
                obj.CollectionTime = CollectionTime;

                String ReceivedDate = AlertMessage.Get_details("select isnull(ReceivedDate,getdate()) from View_SampleReceiving with (nolock) where OrderID='" + OrderID + "' and SCID='" + ID + "'");
                // Received date follows the same pattern as collection: stored value, database
                // time for null, server date for an empty result.
                if (ReceivedDate == "") ReceivedDate = DateTime.Now.ToString("dd/MM/yyyy"); else ReceivedDate = Convert.ToDateTime(ReceivedDate).ToString("dd/MM/yyyy");
                obj.ReceivedDate = ReceivedDate;


                String ReceivedTime = AlertMessage.Get_details("select isnull(ReceivedDate,getdate()) from View_SampleReceiving with (nolock) where OrderID='" + OrderID + "' and SCID='" + ID + "'");
                if (ReceivedTime == "") ReceivedTime = DateTime.Now.ToString("HH:mm"); else ReceivedTime = Convert.ToDateTime(ReceivedTime).ToString("HH:mm");
                obj.ReceivedTime = ReceivedTime;

                obj.RejectedDetail = AlertMessage.Get_details("select RejectedDetail from View_SampleReceiving with (nolock) where OrderID='" + OrderID + "' and SCID='" + ID + "'");
                // BillID is needed only when a new sample number has to be generated below.
                string BillID = AlertMessage.Get_details("select BillID from Bill_OrderDetail where OrderID='" + OrderID + "'");

                // A new number is made only when none is stored. It is returned to the client, not
                // saved here; it reaches the database through @SampleNo if the client sends it
                // back to SaveSampleCollect.
                if (obj.SampleNo == "") obj.SampleNo = AlertMessage.Get_details("exec Number_GetSampleNumber '" + SampleID + "','" + BillID + "'");
                return obj;

            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns null without a session or on failure. Without the right, it returns an empty
        /// MessageDetail. Otherwise MessageID holds AddSampleCollection's result.
        /// </summary>
        [WebMethod]
        public static object SaveSampleCollect(LabourtaryDetail obj, string Action )
        {
            string iResult = "";
            MessageDetail msg = new MessageDetail();
            if (!UserSession.CheckSession()) return null;
            // SCID 0 marks a new record and needs P_Save; any other SCID needs P_Update.
            if (!UserSession.HasRight("Navigation/LabourtaryWorking/SampleReceiving.aspx", obj.SCID == 0 ? "P_Save" : "P_Update")) return msg;
            try
            {
                // The sample is saved first. If that throws, the catch returns null and the doctor
                // update below is skipped.
                msg.MessageID = AddSampleCollection(obj, Action);
                // DID1 to DID4 go to CondDoctorID, Cond1DoctorID, Cond2DoctorID and Cond3DoctorID
                // in that order; iResult is not inspected.
                AlertMessage.Insert("update Bill_OrderDetail set CondDoctorID='" + obj.DID1.ToString() + "',  Cond1DoctorID='" + obj.DID2.ToString() + "',  Cond2DoctorID='" + obj.DID3.ToString() + "',  Cond3DoctorID='" + obj.DID4.ToString() + "' where OrderID='" + obj.OrderID.ToString() + "'",out iResult);
                return msg;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }

        public static int AddSampleCollection(LabourtaryDetail obObj, string Action)
        {
            ParameterList obj = new ParameterList();
            try
            {
                string strProcedure = "Pro_Labourtary_SampleReceiving";
                // @SCID must stay first, because the result is read back from obj[0] after
                // execution.
                obj.Add(new SQLParameter("@SCID", obObj.SCID));
                obj.Add(new SQLParameter("@OrderID", obObj.OrderID));
                obj.Add(new SQLParameter("@SampleBoyID", obObj.SampleBoyID));
                obj.Add(new SQLParameter("@SampleID", obObj.SampleID));
                obj.Add(new SQLParameter("@SampleNo", obObj.SampleNo));
                obj.Add(new SQLParameter("@Received", obObj.Received));
                obj.Add(new SQLParameter("@Rejected", obObj.Rejected));
                obj.Add(new SQLParameter("@RejectedDetail", obObj.RejectedDetail));
                obj.Add(new SQLParameter("@RejectedBy", obObj.RejectedBy));
                // A null RejectedAt is sent as 01/01/1900. Any other value must be dd/MM/yyyy, so
                // an empty string throws FormatException.
                obj.Add(new SQLParameter("@RejectedAt", (obObj.RejectedAt == null) ? DateTime.ParseExact("01/01/1900", "dd/MM/yyyy", CultureInfo.InvariantCulture) : DateTime.ParseExact(obObj.RejectedAt, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                obj.Add(new SQLParameter("@ReceivedDate", DateTime.ParseExact(obObj.ReceivedDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                // Parsing HH:mm alone yields a DateTime on the current date with that time.
                obj.Add(new SQLParameter("@ReceivedTime", DateTime.ParseExact(obObj.ReceivedTime, "HH:mm", CultureInfo.InvariantCulture)));
                obj.Add(new SQLParameter("@CollectionDate", DateTime.ParseExact(obObj.CollectionDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                obj.Add(new SQLParameter("@CollectionTime", DateTime.ParseExact(obObj.CollectionTime, "HH:mm", CultureInfo.InvariantCulture)));
                obj.Add(new SQLParameter("@BillID", obObj.BillID));
                // A positive SCID sends "R" when Action is "R" and "U" for anything else. SCID 0
                // or below always sends "I", whatever Action holds.
                if (obObj.SCID > 0)
                {
                    if (Action == "R")
                        obj.Add(new SQLParameter("@Action", "R"));
                    else
                        obj.Add(new SQLParameter("@Action", "U"));
                }
                else
                    obj.Add(new SQLParameter("@Action", "I"));
                // Records the logged-in user's ID with every insert, update or R call.
                obj.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                ExecuteQuery.ExecuteNonQuery(strProcedure, obj, 0);
                return Convert.ToInt32(obj[0].ParameterValue);
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }
       
    }
}
