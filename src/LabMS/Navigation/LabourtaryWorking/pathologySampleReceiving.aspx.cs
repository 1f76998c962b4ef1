/*
 * Backs a sample-receiving page whose load step checks the session and per-navigation permissions,
 * copying the save, update, delete and print flags into hidden fields for page script. The static
 * web methods are called from script. They list received samples in a date range, fill the user
 * and doctor drop-downs, load one sample's number and dates, and render a barcode image.
 * BindSampleDetail stores the orders of one bill and sample in session under "ReceivingSample",
 * and SaveSampleCollect then writes every stored order through AddSampleCollection, so a bind must
 * come before a save in the same session. Lookups are string-built queries over views, and
 * failures are logged and turned into null, empty or zero results.
 */
using AppCode.BO;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Globalization;
using Database;
using Database.Common;
using Database.DatabaseHelper;

namespace LabMS.Navigation.LabourtaryWorking
{
    public class PathologySampleReceiving : System.Web.UI.Page
    {
        protected HtmlGenericControl EditHeadTitle;
        /// <summary>
        /// hdfadd, hdfupdate, hdfdelete and hdfprint receive the P_Save, P_Update, P_Delete and
        /// P_Print values in SetPermissionDetail, so page script can show or hide actions.
        /// </summary>
        protected HiddenField hdfadd;
        protected HiddenField hdforderid;
        protected HiddenField hdfbillid;
        protected HiddenField hdfid;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Response.Redirect with one argument ends the response, so the permission lookup
            // below does not run when there is no session.
            if (!(Common.GlobalProperties.SessionView()))
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));

            try
            {
                // A missing Navigation parameter, a value that does not decode, or a number
                // outside the Int16 range throws here and ends in the catch, which redirects to
                // AccessDenied.
                int navigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable navigationAuthority;
                // Users of type 0 get the permissions of their role, and all other user types get
                // the permissions stored for their own user ID.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                {
                    navigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + navigationID +
                    " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID);
                }
                else
                {
                    navigationAuthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID="
                   + navigationID + " and UserID=" + Common.GlobalProperties.UserLogin.UserID);
                }

                // An empty permission table makes SetPermissionDetail throw, which is logged there
                // and rethrown, so a user with no permission row is sent to AccessDenied.
                SetPermissionDetail(navigationAuthority);
            }
            catch (Exception)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Reads only the first row, and rethrows after logging so Page_Load can treat a missing
        /// row as denied access.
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
                throw;
            }
        }
        /// <summary>
        /// Doubles each single quote so the value can sit inside a single-quoted SQL literal, so
        /// a'b becomes a''b; null becomes an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }
        /// <summary>
        /// Returns null when the session check fails. Otherwise it returns at most 50 rows, limited
        /// to centres the user holds with Status 1 and ordered newest bill first.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static LabourtaryDetailList GetSampleReceivedDetail(string FromDate, string ToDate, string PatientFilter)
        {
            if (!(Security.BusinessLogic.UserAccess.UserSession.CheckSession()))
                return null;
            LabourtaryDetailList objResult = new LabourtaryDetailList();
            try
            {
                PatientFilter = SqlText(PatientFilter);
                // Both dates must be dd/MM/yyyy and are rewritten as yyyyMMdd. ToDate is moved one
                // day forward and compared with <, so a ToDate of the 5th becomes a bound of the
                // 6th and bookings at any time on the 5th pass. An empty PatientFilter gives like
                // '%%'.
                string QueryString = "select top 50 * from View_sampleCollectionbySample with (nolock)   where CentreID in " +
                    "(select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID +
                    "'  and Status=1) and BookingDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and BookingDate < '"
                + DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and PatientFilter like '%"
                + PatientFilter + "%'  order by billid desc";
                DataTable dt = VeltaVex.AlertMessage.FillDataTable(QueryString);
                // A DBNull in a column converted with Convert.ToInt32 or Convert.ToBoolean throws,
                // and the catch returns the rows added before the failing one.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    LabourtaryDetail list = new LabourtaryDetail();
                    list.BillID = Convert.ToInt32(dt.Rows[i]["BillID"]);
                    list.SCID = Convert.ToInt32(dt.Rows[i]["SCID"]);
                    list.OrderID = Convert.ToInt32(dt.Rows[i]["OrderID"]);
                    list.SampleID = Convert.ToInt32(dt.Rows[i]["SampleID"]);
                    list.SampleNo = dt.Rows[i]["SampleNo"].ToString();
                    list.PatientName = dt.Rows[i]["PatientName"].ToString();
                    list.TestCode = dt.Rows[i]["TestCode"].ToString();
                    list.TestName = dt.Rows[i]["TestName"].ToString();
                    list.UHID = dt.Rows[i]["UHID"].ToString();
                    list.Mobile = dt.Rows[i]["Mobile"].ToString();
                    list.EmailID = dt.Rows[i]["EmailID"].ToString();
                    list.OrderNo = dt.Rows[i]["OrderNo"].ToString();
                    list.Received = Convert.ToBoolean(dt.Rows[i]["Received"]);
                    list.Rejected = Convert.ToBoolean(dt.Rows[i]["Rejected"]);
                    list.RejectedDetail = dt.Rows[i]["RejectedDetail"].ToString();
                    // In this listing RejectedAt carries the RejectedByUser column.
                    list.RejectedAt = dt.Rows[i]["RejectedByUser"].ToString();
                    list.ReceivedDate = dt.Rows[i]["ReceivedDate"].ToString();
                    list.CollectionDate = dt.Rows[i]["CollectionDate"].ToString();
                    list.SampleName = dt.Rows[i]["SampleName"].ToString();
                    list.CentreName = dt.Rows[i]["CentreName"].ToString();
                    list.CentreCode = dt.Rows[i]["Code"].ToString();
                    list.ContainerNo = dt.Rows[i]["ContainerNo"].ToString();
                    list.ContainerRemark = dt.Rows[i]["ContainerRemark"].ToString();
                    // These two go through ToString, so Convert.ToBoolean(string) needs "True" or
                    // "False", and a DBNull turns into an empty string that throws.
                    list.IsLabTransfer = Convert.ToBoolean(dt.Rows[i]["IsLabTransfer"].ToString());
                    list.IsSampleCollect = Convert.ToBoolean(dt.Rows[i]["IsSampleCollect"].ToString());
                    list.Container = dt.Rows[i]["Container"].ToString();
                    objResult.Add(list);
                }
                return objResult;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return objResult;
            }
        }

        /// <summary>
        /// BindFor picks the list. "ddlsampleboy" returns active, non-deleted users, and the four
        /// doctor keys each run the same reporting-doctor query. An unknown key, a failed session
        /// check or an exception all return null.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object BindComboBox(string BindFor, string Code)
        {

            if (!(Security.BusinessLogic.UserAccess.UserSession.CheckSession()))
                return null;
            try
            {
                if (BindFor == "ddlsampleboy")
                {
                    UserInfoList objResult = new UserInfoList();
                    string QueryString = "select * from User_UserDetail with (nolock) where Active='1' and Deleted=0";
                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(QueryString);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        UserInfo list = new UserInfo();
                        list.UserName = dt.Rows[i]["UserName"].ToString();
                        list.UserID = Convert.ToInt32(dt.Rows[i]["UserID"]);
                        objResult.Add(list);
                    }
                    return objResult;
                }
                else if (BindFor == "ddldoctor")
                {
                    ConsutantDetailList objResult = new ConsutantDetailList();
                    string QueryString = "select * from Doctor_DoctorDetail with (nolock) where Active='1' and Deleted=0 and IsReporting=1";
                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(QueryString);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {

                        ConsutantDetail list = new ConsutantDetail();
                        list.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                        list.DoctorID = Convert.ToInt32(dt.Rows[i]["DoctorID"]);
                        objResult.Add(list);
                    }
                    ConsutantDetail list1 = new ConsutantDetail();
                    list1.DoctorID = 0;
                    list1.DoctorName = "choose";
                    // The "choose" entry with DoctorID 0 is inserted after the loop at index 0, so
                    // it is first whatever the row count. With no doctors it is the only entry.
                    objResult.Insert(0, list1);
                    return objResult;
                }
                
                else if (BindFor == "ddldoctor1")
                {
                    ConsutantDetailList objResult = new ConsutantDetailList();
                    string QueryString = "select * from Doctor_DoctorDetail with (nolock) where Active='1' and Deleted=0 and IsReporting=1";
                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(QueryString);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        ConsutantDetail list = new ConsutantDetail();
                        list.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                        list.DoctorID = Convert.ToInt32(dt.Rows[i]["DoctorID"]);
                        objResult.Add(list);
                    }
                    ConsutantDetail list1 = new ConsutantDetail();
                    list1.DoctorID = 0;
                    list1.DoctorName = "choose";
                    objResult.Insert(0, list1);
                    return objResult;
                }

                else if (BindFor == "ddldoctor2")
                {
                    ConsutantDetailList objResult = new ConsutantDetailList();
                    string QueryString = "select * from Doctor_DoctorDetail with (nolock) where Active='1' and Deleted=0 and IsReporting=1";
                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(QueryString);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {

                        ConsutantDetail list = new ConsutantDetail();
                        list.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                        list.DoctorID = Convert.ToInt32(dt.Rows[i]["DoctorID"]);
                        objResult.Add(list);
                    }
                    ConsutantDetail list1 = new ConsutantDetail();
                    list1.DoctorID = 0;
                    list1.DoctorName = "choose";
                    objResult.Insert(0, list1);
                    return objResult;
                }

                else if (BindFor == "ddldoctor3")
                {
                    ConsutantDetailList objResult = new ConsutantDetailList();
                    string QueryString = "select * from Doctor_DoctorDetail  with (nolock) where Active='1' and Deleted=0 and IsReporting=1";
                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(QueryString);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {

                        ConsutantDetail list = new ConsutantDetail();
                        list.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                        list.DoctorID = Convert.ToInt32(dt.Rows[i]["DoctorID"]);
                        objResult.Add(list);
                    }
                    ConsutantDetail list1 = new ConsutantDetail();
                    list1.DoctorID = 0;
                    list1.DoctorName = "choose";
                    objResult.Insert(0, list1);
                    return objResult;
                }
                
                else
                {
                    // Unmatched BindFor values fall through to null.
                    return null;
                }
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Each field is a separate scalar query on View_SampleReceiving keyed by bill, sample and
        /// SCID. The date and time pairs read the same column twice and format it as dd/MM/yyyy and
        /// HH:mm, the formats AddSampleCollection parses back.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object GetSampleDetail(string ID, string BillID, string SampleID)
        {
            if (!(Security.BusinessLogic.UserAccess.UserSession.CheckSession()))

                return null;

            try
            {
                ID = SqlText(ID);
                BillID = SqlText(BillID);
                SampleID = SqlText(SampleID);
                LabourtaryDetail objpatient = new LabourtaryDetail();
                objpatient.SampleNo = VeltaVex.AlertMessage.Get_details("select SampleNo from View_SampleReceiving with (nolock) where BillID='" + BillID + "' and SampleID='" + SampleID + "' and SCID='" + ID + "'");
                // isnull gives the database server's current time when no collection date is
                // stored. An empty result falls back to the web server's DateTime.Now instead.
                string CollectionDate = VeltaVex.AlertMessage.Get_details("select isnull(CollectionDate,getdate()) from View_SampleReceiving  with (nolock) where BillID='" + BillID + "' and SampleID='" + SampleID + "' and SCID='" + ID + "'");
                // Convert.ToDateTime parses the returned text with the current culture before
                // reformatting it.
                if (CollectionDate == "") CollectionDate = DateTime.Now.ToString("dd/MM/yyyy"); else CollectionDate = Convert.ToDateTime(CollectionDate).ToString("dd/MM/yyyy");
                objpatient.CollectionDate = CollectionDate;
                string CollectionTime = VeltaVex.AlertMessage.Get_details("select isnull(CollectionDate,getdate()) from View_SampleReceiving with (nolock) where BillID='" + BillID + "' and SampleID='" + SampleID + "' and SCID='" + ID + "'");
                if (CollectionTime == "") CollectionTime = DateTime.Now.ToString("HH:mm"); else CollectionTime = Convert.ToDateTime(CollectionTime).ToString("HH:mm");
                objpatient.CollectionTime = CollectionTime;
                string ReceivedDate = VeltaVex.AlertMessage.Get_details("select isnull(ReceivedDate,getdate()) from View_SampleReceiving with (nolock) where BillID='" + BillID + "' and SampleID='" + SampleID + "' and SCID='" + ID + "'");
                if (ReceivedDate == "") ReceivedDate = DateTime.Now.ToString("dd/MM/yyyy"); else ReceivedDate = Convert.ToDateTime(ReceivedDate).ToString("dd/MM/yyyy");
                objpatient.ReceivedDate = ReceivedDate;
                string ReceivedTime = VeltaVex.AlertMessage.Get_details("select isnull(ReceivedDate,getdate()) from View_SampleReceiving with (nolock) where BillID='" + BillID + "' and SampleID='" + SampleID + "' and SCID='" + ID + "'");
                if (ReceivedTime == "") ReceivedTime = DateTime.Now.ToString("HH:mm"); else ReceivedTime = Convert.ToDateTime(ReceivedTime).ToString("HH:mm");
                objpatient.ReceivedTime = ReceivedTime;
                // The sample number and rejection detail are copied as returned, with no fallback
                // except the numbering step below.
                objpatient.RejectedDetail = VeltaVex.AlertMessage.Get_details("select RejectedDetail from View_SampleReceiving with (nolock) where BillID='" + BillID + "' and SampleID='" + SampleID + "' and SCID='" + ID + "'");
                // An unnumbered sample gets a number from Number_GetSampleNumber, called with the
                // sample ID first and the bill ID second.
                if (objpatient.SampleNo == "")
                    objpatient.SampleNo = VeltaVex.AlertMessage.Get_details("exec Number_GetSampleNumber '" + SampleID + "','" + BillID + "'");
                return objpatient;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }
        /// <summary>
        /// The right checked is P_Save when obj.SCID is 0 and P_Update otherwise. Without it an
        /// empty MessageDetail is returned rather than null, so the caller can tell a denied save
        /// from a lost session. obj.SCID is read outside the try, so a null obj is not caught here.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object SaveSampleCollect(LabourtaryDetail obj, string Action)
        {
            MessageDetail objMesssage = new MessageDetail();

            if (!(Security.BusinessLogic.UserAccess.UserSession.CheckSession()))
                return null;
            if (!(Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/LabourtaryWorking/pathologySampleReceiving.aspx", obj.SCID == 0 ? "P_Save" : "P_Update")))
                return objMesssage;
            try
            {
                // MessageID is 1 when every stored order was written and 0 when
                // AddSampleCollection caught an error.
                objMesssage.MessageID = AddSampleCollection(obj, Action);
                return objMesssage;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Iterates the list that BindSampleDetail left in session. Each order supplies only its
        /// SCID, OrderID and SampleID, and every other value comes from obObj. One save therefore
        /// applies the same receipt, rejection, dates, containers and doctors to every order of the
        /// sample.
        /// </summary>
        public static int AddSampleCollection(LabourtaryDetail obObj, string Action)
        {

            // With no list in session the cast gives null, and objObject.Count throws inside the
            // try, so the method logs and returns 0 without writing anything.
            LabourtaryDetailList objObject = (LabourtaryDetailList)HttpContext.Current.Session["ReceivingSample"];
            try
            {
                for (int i = 0; i < objObject.Count; i++)
                {
                    string QueryStatus = "";
                    ParameterList objParamList = new ParameterList();
                    string PROCEDURE_NAME = "Pro_Labourtary_SampleReceiving";
                    objParamList.Add(new SQLParameter("@SCID", objObject[i].SCID));
                    objParamList.Add(new SQLParameter("@OrderID", objObject[i].OrderID));
                    objParamList.Add(new SQLParameter("@SampleBoyID", obObj.SampleBoyID));
                    objParamList.Add(new SQLParameter("@SampleID", objObject[i].SampleID));
                    objParamList.Add(new SQLParameter("@SampleNo", obObj.SampleNo));
                    objParamList.Add(new SQLParameter("@Received", obObj.Received));
                    objParamList.Add(new SQLParameter("@Rejected", obObj.Rejected));
                    objParamList.Add(new SQLParameter("@RejectedDetail", obObj.RejectedDetail));
                    objParamList.Add(new SQLParameter("@RejectedBy", obObj.RejectedBy));
                    // A null RejectedAt is sent as the fixed value parsed from the literal instead
                    // of failing. Any other value must be dd/MM/yyyy.
                    objParamList.Add(new SQLParameter("@RejectedAt", obObj.RejectedAt == null ? DateTime.ParseExact("01/01/1900", "dd/MM/yyyy", CultureInfo.InvariantCulture) : DateTime.ParseExact(obObj.RejectedAt, "dd/MM/yyyy", CultureInfo.InvariantCulture)));

                    // Dates and times go as separate DateTime parameters. Parsing "HH:mm" alone
                    // gives today's date with that time. A value in another format throws
                    // FormatException, which is caught and returns 0.
                    objParamList.Add(new SQLParameter("@ReceivedDate", DateTime.ParseExact(obObj.ReceivedDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                    objParamList.Add(new SQLParameter("@ReceivedTime", DateTime.ParseExact(obObj.ReceivedTime, "HH:mm", CultureInfo.InvariantCulture)));
                    objParamList.Add(new SQLParameter("@CollectionDate", DateTime.ParseExact(obObj.CollectionDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                    objParamList.Add(new SQLParameter("@CollectionTime", DateTime.ParseExact(obObj.CollectionTime, "HH:mm", CultureInfo.InvariantCulture)));
                    objParamList.Add(new SQLParameter("@BillID", obObj.BillID));
                    objParamList.Add(new SQLParameter("@ContainerNo", obObj.ContainerNo));
                    objParamList.Add(new SQLParameter("@ContainerRemark", obObj.ContainerRemark));
                    objParamList.Add(new SQLParameter("@IsLabTransfer", obObj.IsLabTransfer));
                    objParamList.Add(new SQLParameter("@IsSampleCollect", obObj.IsSampleCollect));
                   
                    // An existing row (SCID > 0) sends "R" only when the caller passed "R" and "U"
                    // for anything else. A new row always sends "I", so SCID 12 with Action "X"
                    // sends "U".
                    if (objObject[i].SCID > 0)
                    {
                        if (Action == "R")
                            objParamList.Add(new SQLParameter("@Action", "R"));
                        else
                            objParamList.Add(new SQLParameter("@Action", "U"));
                    }
                    else
                        objParamList.Add(new SQLParameter("@Action", "I"));

                    objParamList.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));

                    // Each order is written by its own call, so an exception on a later order
                    // leaves earlier orders already written while the method returns 0.
                    ExecuteQuery.ExecuteNonQuery(PROCEDURE_NAME, objParamList);
                    // DID1 to DID4 go to CondDoctorID, Cond1DoctorID, Cond2DoctorID and
                    // Cond3DoctorID in that order. Each is turned to text and quote-doubled, and
                    // QueryStatus is not read afterwards.
                    VeltaVex.AlertMessage.Insert("update Bill_OrderDetail set CondDoctorID='"+ SqlText(Convert.ToString(obObj.DID1)) + "',  Cond1DoctorID='" + SqlText(Convert.ToString(obObj.DID2)) + "',  Cond2DoctorID='" + SqlText(Convert.ToString(obObj.DID3)) + "',  Cond3DoctorID='" + SqlText(Convert.ToString(obObj.DID4)) + "' where OrderID='"+ objObject[i].OrderID +"'", out QueryStatus);
                }
                // An empty session list skips the loop and still returns 1 with nothing written.
                return 1;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// Loads every order for the bill and sample, newest order first, and replaces the session
        /// list that a later save writes back. If a row fails to convert, the catch returns the
        /// partial list and the session keeps whatever list it held before.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static LabourtaryDetailList BindSampleDetail(int BillID, int SampleID)
        {
            if (!(Security.BusinessLogic.UserAccess.UserSession.CheckSession()))
                return null;

            LabourtaryDetailList objResult = new LabourtaryDetailList();
            try
            {
                string QueryString = "select * from View_SampleReceiving with (nolock) where BillID='" + BillID + "' and SampleID='" + SampleID + "'  order by orderid desc";

                // Counts the distinct containers of the sample. With containers A, A and B this
                // gives two rows, and each order's ContainerNo becomes "2".
                DataTable dt1 = VeltaVex.AlertMessage.FillDataTable("select distinct Container from View_SampleReceiving with (nolock)  where BillID='" + BillID + "' and SampleID='" + SampleID + "' ");

                DataTable dt = VeltaVex.AlertMessage.FillDataTable(QueryString);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    LabourtaryDetail list = new LabourtaryDetail();
                    list.BillID = Convert.ToInt32(dt.Rows[i]["BillID"]);
                    list.SCID = Convert.ToInt32(dt.Rows[i]["SCID"]);
                    list.OrderID = Convert.ToInt32(dt.Rows[i]["OrderID"]);
                    list.SampleID = Convert.ToInt32(dt.Rows[i]["SampleID"]);
                    list.SampleNo = dt.Rows[i]["SampleNo"].ToString();
                    list.PatientName = dt.Rows[i]["PatientName"].ToString();
                    list.TestCode = dt.Rows[i]["TestCode"].ToString();
                    list.TestName = dt.Rows[i]["TestName"].ToString();
                    list.UHID = dt.Rows[i]["UHID"].ToString();
                    list.Mobile = dt.Rows[i]["Mobile"].ToString();
                    list.EmailID = dt.Rows[i]["EmailID"].ToString();
                    list.OrderNo = dt.Rows[i]["OrderNo"].ToString();
                    list.Received = Convert.ToBoolean(dt.Rows[i]["Received"]);
                    list.Rejected = Convert.ToBoolean(dt.Rows[i]["Rejected"]);
                    list.RejectedDetail = dt.Rows[i]["RejectedDetail"].ToString();
                    list.RejectedAt = dt.Rows[i]["RejectedByUser"].ToString();
                    list.ReceivedDate = dt.Rows[i]["ReceivedDate"].ToString();
                    list.CollectionDate = dt.Rows[i]["CollectionDate"].ToString();
                    list.SampleName = dt.Rows[i]["SampleName"].ToString();
                    list.CentreName = dt.Rows[i]["CentreName"].ToString();
                    list.CentreCode = dt.Rows[i]["Code"].ToString();
                    list.Container = dt.Rows[i]["Container"].ToString();
                    list.ContainerNo = dt1.Rows.Count.ToString();
                    
                    objResult.Add(list);
                }
                // Stored only after every row converts, so a save always works on a complete list
                // from the last successful bind.
                HttpContext.Current.Session["ReceivingSample"] = objResult;
                return objResult;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return objResult;
            }
        }
        /// <summary>
        /// type "B" renders a barcode and any other value renders a QR code. The image bytes are
        /// returned as a base64 data URI labelled image/png. Any exception returns empty strings
        /// instead of null.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object Barcode(int Number, string type, string barcode, string SID, string BID)
        {
            if (!(Security.BusinessLogic.UserAccess.UserSession.CheckSession()))
                return null;
            MessageDetail objResult = new MessageDetail();
            try
            {
                SID = SqlText(SID);
                BID = SqlText(BID);
                // The nested selects go from the sample's orders to their test items and then to
                // the first test's group. The group name, not a date, ends up in
                // MessageInfoDetail.
                string InfoDate = VeltaVex.AlertMessage.Get_details("select top 1 groupname from Master_GroupDetail with (nolock) where GroupID=(select top 1 GroupID from LabMaster_Test with (nolock) where TestID in ( select ItemID from Bill_OrderDetail with (nolock) where OrderID in" +
                    "(select OrderID from Labourtary_SampleCollection with (nolock) where BillID='" + BID + "' and SampleID='" + SID + "')))");
                byte[] barcodeBytes;

                if (type == "B")
                {
                    barcodeBytes = Common.GlobalMethods.CreateBarcode(barcode);
                }
                else
                {
                    barcodeBytes = Common.GlobalMethods.CreateQRCode(barcode);
                }
                string Images = Convert.ToBase64String(barcodeBytes);
                objResult.MessageName = "data:image/png;base64," + Images;
                objResult.MessageInfoDetail = InfoDate;

                return objResult;
            }
            catch (Exception)
            {
                objResult.MessageName = "";
                objResult.MessageInfoDetail = "";
                return objResult;
            }
        }
    }
}
