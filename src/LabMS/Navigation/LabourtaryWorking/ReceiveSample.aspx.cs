/*
 * Runs the sample-receiving screen: Page_Load checks the session and copies the user's navigation
 * permissions into hidden fields for client script, and the static web methods answer client
 * calls. GetSampleReceivedDetail lists samples for a booking-date range, BindComboBox fills the
 * user and doctor dropdowns, and GetSampleDetail gives the dates, times and sample number for one
 * sample. BindSampleDetail loads every order row for a bill and sample and keeps that list in
 * session state under "ReceivingSample". SaveSampleCollect then calls AddSampleCollection, which
 * writes each row of that session list, so BindSampleDetail must run earlier in the same session.
 * Barcode turns text into an image data URI.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using Security;
using Security.BusinessLogic.UserAccess;
using Common;
using System.Web.Services;
using System.Web.UI.HtmlControls;
using Database;
using AppCode.BO;
using System.Web.Script.Services;
using Database.Common;
using System.IO.Compression;
using Database.DatabaseHelper;
using VeltaVex;

namespace LabMS.Navigation.LabourtaryWorking
{
    public class ReceiveSample : System.Web.UI.Page
    {
        #region Properties

        protected HtmlGenericControl EditHeadTitle;
        /// <summary>
        /// SetPermissionDetail fills hdfadd, hdfupdate, hdfdelete and hdfprint from the P_Save,
        /// P_Update, P_Delete and P_Print columns so client script can read them.
        /// </summary>
        protected HiddenField hdfadd;
        protected HiddenField hdforderid;
        protected HiddenField hdfbillid;
        protected HiddenField hdfid;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;

        #endregion Properties
        #region Initialization
        protected void Page_Load(object sender, EventArgs e)
        {
            //on is not a postback ot not in session redirect to login page
            if (!GlobalProperties.SessionView())
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));
            // Every failure inside this block, including a permission lookup that finds no row,
            // ends in the access-denied redirect below.
            try
            {
                //get Navigation Id from request uery and convert to interger
                int id = Convert.ToInt16(Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable tblPermission;
                //get all parameter for permission setting
                //if user is admin then get permission from UserID else get From Role
                if (GlobalProperties.UserLogin.UserType == (int)UserTypeInfo.Admin)
                    //get admin permission from view
                    tblPermission = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + id + " and RoleID=" + GlobalProperties.UserLogin.RoleID);
                else
                    //get usr permission from view
                    tblPermission = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + id + " and UserID=" + GlobalProperties.UserLogin.UserID);
                //pass the permission table into function which will set all permission detail on hidden field
                SetPermissionDetail(tblPermission);

            }
            catch (Exception)
            {
               
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Function to Set all Parameter of user in Hidden Field
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {

            try
            {


                //assign all fetch parameter of user
                hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();
                hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();
                hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
                hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();

            }
            catch (Exception ex)
            {

                GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }
#endregion

        /// <summary>
        /// Doubles every single quote so that it is read as a literal quote inside the '...' string
        /// literals the queries build; for example a'b becomes a''b. A null value is returned as
        /// null.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        [WebMethod]
        public static LabourtaryDetailList GetSampleReceivedDetail(string FromDate,string ToDate,string PatientFilter)
        {

          

            // When the session check fails, the client gets null instead of a list.
            if (!UserSession.CheckSession())
                return null;
            LabourtaryDetailList obj = new LabourtaryDetailList();
            try
            {
                PatientFilter = EscapeSqlText(PatientFilter);
                // Returns at most 50 rows, newest bill first, and only for centres where the user
                // has an active (Status=1) permission row. Both dates must be in dd/MM/yyyy form
                // and are rewritten as yyyyMMdd. ToDate is moved forward one day and used as an
                // exclusive bound, so bookings at any time on the ToDate day still pass the <
                // test. PatientFilter is wrapped in % for a substring match, so an empty filter
                // puts no limit on the text. A date in any other format throws FormatException,
                // and the catch then returns an empty list.
                string strSQL = "select top 50 * from View_sampleCollectionbySample with (nolock) " +
                    "  where CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and BookingDate " +
                    " >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' " +
                    "and PatientFilter like '%" + PatientFilter + "%'  order by billid desc";
                DataTable tblDetail = AlertMessage.FillDataTable(strSQL);
                // Each row becomes one LabourtaryDetail. RejectedAt is filled from the
                // RejectedByUser column and CentreCode from the Code column. A DBNull in any
                // column passed to Convert.ToInt32 or Convert.ToBoolean throws.
                for (int i = 0; i < tblDetail.Rows.Count; i++)
                {
                    LabourtaryDetail info = new LabourtaryDetail();
                    info.BillID = Convert.ToInt32(tblDetail.Rows[i]["BillID"]);
                    info.SCID = Convert.ToInt32(tblDetail.Rows[i]["SCID"]);
                    info.OrderID = Convert.ToInt32(tblDetail.Rows[i]["OrderID"]);
                    info.SampleID = Convert.ToInt32(tblDetail.Rows[i]["SampleID"]);
                    info.SampleNo = tblDetail.Rows[i]["SampleNo"].ToString();
                    info.PatientName = tblDetail.Rows[i]["PatientName"].ToString();
                    info.TestCode = tblDetail.Rows[i]["TestCode"].ToString();
                    info.TestName = tblDetail.Rows[i]["TestName"].ToString();
                    info.UHID = tblDetail.Rows[i]["UHID"].ToString();
                    info.Mobile = tblDetail.Rows[i]["Mobile"].ToString();
                    info.EmailID = tblDetail.Rows[i]["EmailID"].ToString();
                    info.OrderNo= tblDetail.Rows[i]["OrderNo"].ToString();
                    info.Received = Convert.ToBoolean(tblDetail.Rows[i]["Received"]);
                    info.Rejected = Convert.ToBoolean(tblDetail.Rows[i]["Rejected"]);
                    info.RejectedDetail = tblDetail.Rows[i]["RejectedDetail"].ToString();
                    info.RejectedAt = tblDetail.Rows[i]["RejectedByUser"].ToString();
                    info.ReceivedDate = tblDetail.Rows[i]["ReceivedDate"].ToString();
                    info.CollectionDate = tblDetail.Rows[i]["CollectionDate"].ToString();
                    info.SampleName = tblDetail.Rows[i]["SampleName"].ToString();
                    info.CentreName = tblDetail.Rows[i]["CentreName"].ToString();
                    info.CentreCode = tblDetail.Rows[i]["Code"].ToString();
                    info.ContainerNo = tblDetail.Rows[i]["ContainerNo"].ToString();
                    info.ContainerRemark = tblDetail.Rows[i]["ContainerRemark"].ToString();
                    // These two flags are converted from their string form. A DBNull value gives
                    // "", and Convert.ToBoolean throws FormatException on that.
                    info.IsLabTransfer = Convert.ToBoolean(tblDetail.Rows[i]["IsLabTransfer"].ToString());
                    info.IsSampleCollect=Convert.ToBoolean(tblDetail.Rows[i]["IsSampleCollect"].ToString());
                    info.Container = tblDetail.Rows[i]["Container"].ToString();
                    obj.Add(info);
                }
                return obj;
            }
            catch (Exception ex)
            {
                // The returned list keeps the rows that were added before the exception, so the
                // client may receive a partial list.
                GlobalMethods.WriteError(ex.Message);
                return obj;
            }
        }

        /// <summary>
        /// BindFor picks the dropdown to fill. "ddlsampleboy" returns active, non-deleted users
        /// with no placeholder entry. Each "ddldoctor" variant returns the same list of active
        /// reporting doctors, headed by a placeholder. Any other value, and any exception, returns
        /// null.
        /// </summary>
        [WebMethod]
        public static Object BindComboBox(string BindFor,string Code)
        {
            if (!UserSession.CheckSession())
                return null;
            try
            {
               
                if (BindFor == "ddlsampleboy")
                {
                    UserInfoList obj = new UserInfoList();
                    string strSQL = "select * from User_UserDetail with (nolock) where Active='1' and Deleted=0";
                    DataTable tblDetail = AlertMessage.FillDataTable(strSQL);
                    for (int i = 0; i < tblDetail.Rows.Count; i++)
                    {
                        UserInfo info = new UserInfo();
                        info.UserName = tblDetail.Rows[i]["UserName"].ToString();
                        info.UserID = Convert.ToInt32(tblDetail.Rows[i]["UserID"]);
                        obj.Add(info);
                    }
                    return obj;
                }
                 if (BindFor == "ddldoctor")
                 {
                     ConsutantDetailList obj = new ConsutantDetailList();
                    string strSQL = "select * from Doctor_DoctorDetail with (nolock) where Active='1' and Deleted=0 and IsReporting=1";
                     DataTable tblDetail = AlertMessage.FillDataTable(strSQL);
                     for (int i = 0; i < tblDetail.Rows.Count; i++)
                     {
                         ConsutantDetail info = new ConsutantDetail();
                         info.DoctorName = tblDetail.Rows[i]["DoctorName"].ToString();
                         info.DoctorID = Convert.ToInt32(tblDetail.Rows[i]["DoctorID"]);
                         obj.Add(info);
                     }
                     // A placeholder with DoctorID 0 is inserted at index 0, so it appears before
                     // every real doctor in the dropdown.
                     ConsutantDetail info1 = new ConsutantDetail();
                     info1.DoctorID = 0;
                     info1.DoctorName = "choose";
                     obj.Insert(0, info1);
                     return obj;
                 }
                 // Same query and placeholder as "ddldoctor"; each dropdown id has its own branch
                 // with identical output.
                 if (BindFor == "ddldoctor1")
                 {
                     ConsutantDetailList obj = new ConsutantDetailList();
                    string strSQL = "select * from Doctor_DoctorDetail with (nolock) where Active='1' and Deleted=0 and IsReporting=1";
                     DataTable tblDetail = AlertMessage.FillDataTable(strSQL);
                     for (int i = 0; i < tblDetail.Rows.Count; i++)
                     {
                         ConsutantDetail info = new ConsutantDetail();
                         info.DoctorName = tblDetail.Rows[i]["DoctorName"].ToString();
                         info.DoctorID = Convert.ToInt32(tblDetail.Rows[i]["DoctorID"]);
                         obj.Add(info);
                     }
                     ConsutantDetail info1 = new ConsutantDetail();
                     info1.DoctorID = 0;
                     info1.DoctorName = "choose";
                     obj.Insert(0, info1);
                     return obj;
                 }
                 if (BindFor == "ddldoctor2")
                 {
                     ConsutantDetailList obj = new ConsutantDetailList();
                    string strSQL = "select * from Doctor_DoctorDetail with (nolock) where Active='1' and Deleted=0 and IsReporting=1";
                     DataTable tblDetail = AlertMessage.FillDataTable(strSQL);
                     for (int i = 0; i < tblDetail.Rows.Count; i++)
                     {
                         ConsutantDetail info = new ConsutantDetail();
                         info.DoctorName = tblDetail.Rows[i]["DoctorName"].ToString();
                         info.DoctorID = Convert.ToInt32(tblDetail.Rows[i]["DoctorID"]);
                         obj.Add(info);
                     }
                     ConsutantDetail info1 = new ConsutantDetail();
                     info1.DoctorID = 0;
                     info1.DoctorName = "choose";
                     obj.Insert(0, info1);
                     return obj;
                 }
                 if (BindFor == "ddldoctor3")
                 {
                     ConsutantDetailList obj = new ConsutantDetailList();
                    string strSQL = "select * from Doctor_DoctorDetail  with (nolock) where Active='1' and Deleted=0 and IsReporting=1";
                     DataTable tblDetail = AlertMessage.FillDataTable(strSQL);
                     for (int i = 0; i < tblDetail.Rows.Count; i++)
                     {
                         ConsutantDetail info = new ConsutantDetail();
                         info.DoctorName = tblDetail.Rows[i]["DoctorName"].ToString();
                         info.DoctorID = Convert.ToInt32(tblDetail.Rows[i]["DoctorID"]);
                         obj.Add(info);
                     }
                     ConsutantDetail info1 = new ConsutantDetail();
                     info1.DoctorID = 0;
                     info1.DoctorName = "choose";
                     obj.Insert(0, info1);
                     return obj;
                 }



                return null;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }

        [WebMethod]

        public static object GetSampleDetail(string ID, string BillID, string SampleID)
        {
            // Each value is read by its own query keyed on BillID, SampleID and SCID, with all
            // three escaped first.
            if (!UserSession.CheckSession())
                return null;
            try
            {
                ID = EscapeSqlText(ID);
                BillID = EscapeSqlText(BillID);
                SampleID = EscapeSqlText(SampleID);
                LabourtaryDetail obj = new LabourtaryDetail();
                obj.SampleNo=AlertMessage.Get_details("select SampleNo from View_SampleReceiving with (nolock) where BillID='"+BillID+"' and SampleID='"+SampleID+"' and SCID='"+ID+"'");
                // isnull(..., getdate()) makes a stored null date come back as the database
                // server's current time. If the lookup yields an empty string, the web server's
                // current date is used instead.
                string CollectionDate = AlertMessage.Get_details("select isnull(CollectionDate,getdate()) from View_SampleReceiving  with (nolock) where BillID='" + BillID + "' and SampleID='" + SampleID + "' and SCID='" + ID + "'");
                if (CollectionDate == "")
                    CollectionDate = DateTime.Now.ToString("dd/MM/yyyy");
                else
                    CollectionDate = Convert.ToDateTime(CollectionDate).ToString("dd/MM/yyyy");

                obj.CollectionDate = CollectionDate;
                // The same column is read again, this time to take only the HH:mm part. Date and
                // time are sent separately in the dd/MM/yyyy and HH:mm forms that
                // AddSampleCollection parses back.
                string CollectionTime = AlertMessage.Get_details("select isnull(CollectionDate,getdate()) from View_SampleReceiving with (nolock) where BillID='" + BillID + "' and SampleID='" + SampleID + "' and SCID='" + ID + "'");
                if (CollectionTime == "")
                    CollectionTime = DateTime.Now.ToString("HH:mm");
                else
                    CollectionTime = Convert.ToDateTime(CollectionTime).ToString("HH:mm");
                obj.CollectionTime = CollectionTime;
                string ReceivedDate = AlertMessage.Get_details("select isnull(ReceivedDate,getdate()) from View_SampleReceiving with (nolock) where BillID='" + BillID + "' and SampleID='" + SampleID + "' and SCID='" + ID + "'");
                if (ReceivedDate == "")
                    ReceivedDate = DateTime.Now.ToString("dd/MM/yyyy");
                else
                    ReceivedDate = Convert.ToDateTime(ReceivedDate).ToString("dd/MM/yyyy");
                obj.ReceivedDate = ReceivedDate;
                string ReceivedTime = AlertMessage.Get_details("select isnull(ReceivedDate,getdate()) from View_SampleReceiving with (nolock) where BillID='" + BillID + "' and SampleID='" + SampleID + "' and SCID='" + ID + "'");
                if (ReceivedTime == "")
                    ReceivedTime = DateTime.Now.ToString("HH:mm");
                else
                    ReceivedTime = Convert.ToDateTime(ReceivedTime).ToString("HH:mm");
                obj.ReceivedTime = ReceivedTime;
                obj.RejectedDetail = AlertMessage.Get_details("select RejectedDetail from View_SampleReceiving with (nolock) where BillID='" + BillID + "' and SampleID='" + SampleID + "' and SCID='" + ID + "'");
                // When no sample number is stored yet, the Number_GetSampleNumber procedure
                // supplies one from the sample and bill ids.
                if(obj.SampleNo=="")
                    obj.SampleNo = AlertMessage.Get_details("exec Number_GetSampleNumber '"+SampleID+"','"+BillID+"'");
                return obj;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }

        [WebMethod]
        public static object SaveSampleCollect(LabourtaryDetail obj,string Action)
        {
            MessageDetail mObj = new MessageDetail();
            if (!UserSession.CheckSession())
                return null;
            // The right checked depends on the posted SCID: 0 requires P_Save and any other value
            // requires P_Update. Without that right, an empty MessageDetail is returned and
            // nothing is saved.
            if (!UserSession.HasRight("Navigation/LabourtaryWorking/ReceiveSample.aspx", obj.SCID == 0 ? "P_Save" : "P_Update"))
                return mObj;
            try
            {
                // MessageID becomes 1 when all rows were written and 0 when AddSampleCollection
                // caught an error.
                mObj.MessageID = AddSampleCollection(obj,Action);
                return mObj;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Uses the list that BindSampleDetail stored in session. If no list is stored,
        /// ReceiveObj.Count throws NullReferenceException and the method returns 0.
        /// </summary>
        public static int AddSampleCollection(LabourtaryDetail obObj,string Action)
        {
            LabourtaryDetailList ReceiveObj = (LabourtaryDetailList)(System.Web.HttpContext.Current.Session["ReceivingSample"]);
            try
            {
                // Only SCID, OrderID and SampleID come from each session row. All other values
                // come from the single posted object, so every order of the bill and sample gets
                // the same sample number, dates, container and rejection data. Rows written before
                // an exception are not undone here.
                for (int id=0; id < ReceiveObj.Count; id++)
                {
                    string strMessage="";
                    ParameterList param = new ParameterList();
                    string cmdText = "Pro_Labourtary_SampleReceiving";
                    param.Add(new SQLParameter("@SCID", ReceiveObj[id].SCID));
                    param.Add(new SQLParameter("@OrderID", ReceiveObj[id].OrderID));
                   param.Add(new SQLParameter("@SampleBoyID", obObj.SampleBoyID));
                    param.Add(new SQLParameter("@SampleID", ReceiveObj[id].SampleID));
                    param.Add(new SQLParameter("@SampleNo", obObj.SampleNo));
                    param.Add(new SQLParameter("@Received", obObj.Received));
                    param.Add(new SQLParameter("@Rejected", obObj.Rejected));
                    param.Add(new SQLParameter("@RejectedDetail", obObj.RejectedDetail));
                    param.Add(new SQLParameter("@RejectedBy", obObj.RejectedBy));
                    // A null RejectedAt is sent as 01/01/1900. Any other value must be dd/MM/yyyy,
                    // or FormatException makes the whole save return 0.
                    param.Add(new SQLParameter("@RejectedAt", obObj.RejectedAt==null ? DateTime.ParseExact("01/01/1900", "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) : DateTime.ParseExact(obObj.RejectedAt, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                    param.Add(new SQLParameter("@ReceivedDate",DateTime.ParseExact(obObj.ReceivedDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                    // Parsing only HH:mm gives a DateTime on the current date with that time. The
                    // procedure receives the date part and the time part as separate parameters.
                    param.Add(new SQLParameter("@ReceivedTime", DateTime.ParseExact(obObj.ReceivedTime, "HH:mm", System.Globalization.CultureInfo.InvariantCulture)));
                    param.Add(new SQLParameter("@CollectionDate",DateTime.ParseExact(obObj.CollectionDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                    param.Add(new SQLParameter("@CollectionTime", DateTime.ParseExact(obObj.CollectionTime, "HH:mm", System.Globalization.CultureInfo.InvariantCulture)));
                    param.Add(new SQLParameter("@BillID", obObj.BillID));
                    param.Add(new SQLParameter("@ContainerNo", obObj.ContainerNo));
                    param.Add(new SQLParameter("@ContainerRemark", obObj.ContainerRemark));
                    param.Add(new SQLParameter("@IsLabTransfer", obObj.IsLabTransfer));
                    param.Add(new SQLParameter("@IsSampleCollect", obObj.IsSampleCollect));
                    // Rows that already have a receiving record (SCID > 0) get "R" when Action is
                    // "R" and "U" for any other Action. Rows without a record get "I".
                    if (ReceiveObj[id].SCID> 0)
                    {
                        if(Action=="R")
                        param.Add(new SQLParameter("@Action","R"));
                        else
                        param.Add(new SQLParameter("@Action", "U"));
                    }
                    else
                    {
                        param.Add(new SQLParameter("@Action", "I"));
                    }

                    param.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                    ExecuteQuery.ExecuteNonQuery(cmdText, param);


                    // After each row is saved, the four doctor ids DID1 to DID4 are written to
                    // that row's order in Bill_OrderDetail.
                    AlertMessage.Insert("update Bill_OrderDetail set CondDoctorID='" + obObj.DID1.ToString() + "',  Cond1DoctorID='" + obObj.DID2.ToString() + "',  Cond2DoctorID='" + obObj.DID3.ToString() + "',  Cond3DoctorID='" + obObj.DID4.ToString() + "' where OrderID='"+ReceiveObj[id].OrderID.ToString()+"'",out strMessage);


                }
                // Also returned when the session list is empty, because the loop then writes
                // nothing.
                return 1;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Loads every order row for the bill and sample, newest order first, and fills a smaller
        /// set of fields than GetSampleReceivedDetail.
        /// </summary>
        [WebMethod]
        public static LabourtaryDetailList BindSampleDetail(int BillID,int SampleID)
        {
            if (!UserSession.CheckSession())
                return null;
            LabourtaryDetailList obj = new LabourtaryDetailList();
            try
            {


                string strSQL = "select * from View_SampleReceiving where BillID='" + BillID.ToString() + "' and SampleID='" + SampleID.ToString() + "'  order by orderid desc";
                DataTable tblDetail = AlertMessage.FillDataTable(strSQL);
                for (int i = 0; i < tblDetail.Rows.Count; i++)
                {
                    LabourtaryDetail info = new LabourtaryDetail();
                    info.BillID = Convert.ToInt32(tblDetail.Rows[i]["BillID"]);
                    info.SCID = Convert.ToInt32(tblDetail.Rows[i]["SCID"]);
                    info.OrderID = Convert.ToInt32(tblDetail.Rows[i]["OrderID"]);
                    info.SampleID = Convert.ToInt32(tblDetail.Rows[i]["SampleID"]);
                    info.SampleNo = tblDetail.Rows[i]["SampleNo"].ToString();
                    info.PatientName = tblDetail.Rows[i]["PatientName"].ToString();
                    info.TestCode = tblDetail.Rows[i]["TestCode"].ToString();
                    info.TestName = tblDetail.Rows[i]["TestName"].ToString();
                    info.UHID = tblDetail.Rows[i]["UHID"].ToString();
                    info.Mobile = tblDetail.Rows[i]["Mobile"].ToString();
                    info.EmailID = tblDetail.Rows[i]["EmailID"].ToString();
                    info.OrderNo = tblDetail.Rows[i]["OrderNo"].ToString();
                    info.Received = Convert.ToBoolean(tblDetail.Rows[i]["Received"]);
                    info.Rejected = Convert.ToBoolean(tblDetail.Rows[i]["Rejected"]);
                    info.RejectedDetail = tblDetail.Rows[i]["RejectedDetail"].ToString();
                    info.RejectedAt = tblDetail.Rows[i]["RejectedByUser"].ToString();
                    info.ReceivedDate = tblDetail.Rows[i]["ReceivedDate"].ToString();
                    info.CollectionDate = tblDetail.Rows[i]["CollectionDate"].ToString();
                    info.SampleName = tblDetail.Rows[i]["SampleName"].ToString();
                    info.CentreName = tblDetail.Rows[i]["CentreName"].ToString();
                    info.CentreCode = tblDetail.Rows[i]["Code"].ToString();
                    obj.Add(info);
                }
                // Each call replaces the stored list, so a later save applies to the bill and
                // sample most recently bound in this session. When an exception occurs, this line
                // is skipped and the previous list stays in session.
                System.Web.HttpContext.Current.Session["ReceivingSample"] = obj;
                return obj;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return obj;
            }
        }
        /// <summary>
        /// A type of "B" produces a linear barcode and any other value produces a QR code. The
        /// bytes are returned as a base64 data URI labelled image/png, so the client can use the
        /// result directly as an image source. Any exception returns an empty string.
        /// </summary>
        [WebMethod]
        public static string Barcode(int Number,string type,string barcode)
        {
            try
            {
                byte[] BarcodeBytes;
                if (type == "B")
                    BarcodeBytes = GlobalMethods.CreateBarcode(barcode);
                else
                    BarcodeBytes = GlobalMethods.CreateQRCode(barcode);
                string ImageString = Convert.ToBase64String(BarcodeBytes);
                return "data:image/png;base64," + ImageString;
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
