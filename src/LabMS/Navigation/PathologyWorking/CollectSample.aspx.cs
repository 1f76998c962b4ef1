/*
 * Code-behind for the sample collection and receiving page. Page_Load checks the session and
 * copies the caller's save, update, delete and print rights into hidden fields for the page
 * script. The static web methods serve AJAX calls: list recent samples, fill the user and doctor
 * dropdowns, load one sample's dates and number, and save the receiving details. BindSampleDetail
 * stores the rows of one bill and sample in Session["ReceivingSample"], and AddSampleCollection
 * writes exactly those rows, so BindSampleDetail must run earlier in the same session before
 * SaveSampleCollect can save anything. Barcode returns a barcode or QR image as a data URI
 * together with a group name.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Globalization;
using VeltaVex;
using AppCode.BO;
using System.Data;
using System.Web.Services;
using Newtonsoft.Json;
using Security.BusinessLogic.UserAccess;
using Database.Common;
using Database.DatabaseHelper;

namespace LabMS.Navigation.PathologyWorking
{
    public partial class CollectSample : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The redirect sits outside the try, so an expired session goes to the start page
            // rather than to the access-denied anchor.
            if (!Common.GlobalProperties.SessionView())
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            }

            try
            {
                // A missing Navigation parameter throws on ToString(), and a decoded value that is
                // not numeric or falls outside the Int16 range throws in Convert.ToInt16. Both
                // cases reach the catch below and end on the access-denied page.
                int intPageID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                
                DataTable navigationAuthority;
                // UserType 0 looks up permissions by the user's role; any other type looks them up
                // by the user's own ID.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                    navigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + intPageID + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID);
                else
                    navigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + intPageID + " and UserID=" + Common.GlobalProperties.UserLogin.UserID);

                // No permission row for this page counts as no access. SetPermissionDetail handles
                // that case by redirecting.
                SetPermissionDetail(navigationAuthority);
            }
            catch (Exception)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }


        }


    
        /// <summary>
        /// Only the first row is read. An empty table makes Rows[0] throw, and the error is logged
        /// before the user is sent to access denied. The values are copied with ToString(), so the
        /// hidden fields hold whatever text form the view returns for each flag.
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                hdfadd.Value = (navigationAuthority.Rows[0]["P_Save"]).ToString();
                hdfupdate.Value = (navigationAuthority.Rows[0]["P_Update"]).ToString();
                hdfdelete.Value = (navigationAuthority.Rows[0]["P_Delete"]).ToString();
                hdfprint.Value = (navigationAuthority.Rows[0]["P_Print"]).ToString();
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }

        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a quoted SQL literal; for example
        /// O'Neil becomes O''Neil. A null value becomes an empty string.
        /// </summary>
        private static string SqlValue(string value)
        {
            if (value == null)
                return "";
            return value.Replace("'", "''");
        }

        [WebMethod]
        public static LabourtaryDetailList GetSampleReceivedDetail(string FromDate, string ToDate, string PatientFilter) {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
           
            LabourtaryDetailList obj = new LabourtaryDetailList();

            try {
                // Shows at most 50 rows, newest bill first, and only for centres where this user
                // has an active permission row. Both dates must be in dd/MM/yyyy form and are sent
                // as yyyyMMdd. One day is added to ToDate and compared with "<", so a ToDate of
                // day d covers all of day d up to midnight. A null PatientFilter becomes '%%',
                // which drops the patient condition for rows with a non-null PatientFilter.
                string strQuery = "select top 50 * from View_sampleCollectionbySample with (nolock)   where CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and BookingDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and PatientFilter like '%" + SqlValue(PatientFilter) + "%'  order by billid desc";
                DataTable dt = AlertMessage.FillDataTable(strQuery);

                for(int i=0;i<dt.Rows.Count;i++) {
                    LabourtaryDetail objDetail = new LabourtaryDetail();

                    objDetail.BillID = Convert.ToInt32(dt.Rows[i]["BillID"]);
                    objDetail.SCID = Convert.ToInt32(dt.Rows[i]["SCID"]);
                    objDetail.OrderID = Convert.ToInt32(dt.Rows[i]["OrderID"]);
                    objDetail.SampleID = Convert.ToInt32(dt.Rows[i]["SampleID"]);
                    objDetail.SampleNo = dt.Rows[i]["SampleNo"].ToString();
                    objDetail.PatientName = dt.Rows[i]["PatientName"].ToString();
                    objDetail.TestCode = dt.Rows[i]["TestCode"].ToString();
                    objDetail.TestName = dt.Rows[i]["TestName"].ToString();
                    objDetail.UHID = dt.Rows[i]["UHID"].ToString();
                    objDetail.Mobile = dt.Rows[i]["Mobile"].ToString();
                    objDetail.EmailID = dt.Rows[i]["EmailID"].ToString();
                    objDetail.OrderNo = dt.Rows[i]["OrderNo"].ToString();
                    objDetail.Received = Convert.ToBoolean(dt.Rows[i]["Received"]);
                    objDetail.Rejected = Convert.ToBoolean(dt.Rows[i]["Rejected"]);
                    objDetail.RejectedDetail = dt.Rows[i]["RejectedDetail"].ToString();
                    // RejectedAt is filled from the RejectedByUser column of the view, not from a
                    // date column.
                    objDetail.RejectedAt = dt.Rows[i]["RejectedByUser"].ToString();
                    objDetail.ReceivedDate = dt.Rows[i]["ReceivedDate"].ToString();
                    objDetail.CollectionDate = dt.Rows[i]["CollectionDate"].ToString();
                    objDetail.SampleName = dt.Rows[i]["SampleName"].ToString();
                    objDetail.CentreName = dt.Rows[i]["CentreName"].ToString();
                    objDetail.CentreCode = dt.Rows[i]["Code"].ToString();
                    objDetail.ContainerNo = dt.Rows[i]["ContainerNo"].ToString();
                    objDetail.ContainerRemark = dt.Rows[i]["ContainerRemark"].ToString();
                    // These two flags go through their string form, so Convert.ToBoolean needs
                    // "True" or "False". A DBNull gives an empty string, which throws and ends the
                    // loop at that row.
                    objDetail.IsLabTransfer = Convert.ToBoolean(dt.Rows[i]["IsLabTransfer"].ToString());
                    objDetail.IsSampleCollect = Convert.ToBoolean(dt.Rows[i]["IsSampleCollect"].ToString());
                    objDetail.Container= dt.Rows[i]["Container"].ToString();
                    obj.Add(objDetail);
                }
                return obj;

            }
            catch(Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return obj;

            }

        }


        [WebMethod]
        public static object BindComboBox(string BindFor, string Code)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            try
            {
                // Sample collector list: all users with Active '1' and Deleted 0. No placeholder
                // entry is added.
                if (BindFor == "ddlsampleboy")
                {
                    UserInfoList objlist = new UserInfoList();
                    string strQuery = "select * from User_UserDetail with (nolock) where Active='1' and Deleted=0";
                    DataTable dt = AlertMessage.FillDataTable(strQuery);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        UserInfo obj1 = new UserInfo();
                        obj1.UserName = dt.Rows[i]["UserName"].ToString();
                        obj1.UserID = Convert.ToInt32(dt.Rows[i]["UserID"]);
                        objlist.Add(obj1);
                    }
                    return objlist;
                }

                else if (BindFor == "ddldoctor")
                {
                    ConsutantDetailList objlist = new ConsutantDetailList();
                    // Lists active, non-deleted doctors with IsReporting=1.
                    string strQuery = "select * from Doctor_DoctorDetail with (nolock) where Active='1' and Deleted=0 and IsReporting=1";
                    DataTable dt = AlertMessage.FillDataTable(strQuery);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        ConsutantDetail obj1 = new ConsutantDetail();
                        obj1.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                        obj1.DoctorID = Convert.ToInt32(dt.Rows[i]["DoctorID"]);
                        objlist.Add(obj1);
                    }
                    // Puts a placeholder with DoctorID 0 at index 0, so the dropdown starts on
                    // "choose" and 0 means no doctor.
                    ConsutantDetail obj2 = new ConsutantDetail();
                    obj2.DoctorID = 0;
                    obj2.DoctorName = "choose";
                    objlist.Insert(0, obj2);
                    return objlist;
                }


                else if (BindFor == "ddldoctor1")
                {
                    ConsutantDetailList objlist = new ConsutantDetailList();
                    string strQuery = "select * from Doctor_DoctorDetail with (nolock) where Active='1' and Deleted=0 and IsReporting=1";
                    DataTable dt = AlertMessage.FillDataTable(strQuery);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        ConsutantDetail obj1 = new ConsutantDetail();
                        obj1.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                        obj1.DoctorID = Convert.ToInt32(dt.Rows[i]["DoctorID"]);
                        objlist.Add(obj1);
                    }
                    ConsutantDetail obj2 = new ConsutantDetail();
                    obj2.DoctorID = 0;
                    obj2.DoctorName = "choose";
                    objlist.Insert(0, obj2);
                    return objlist;
                }

                else if (BindFor == "ddldoctor2")
                {
                    ConsutantDetailList objlist = new ConsutantDetailList();
                    string strQuery = "select * from Doctor_DoctorDetail with (nolock) where Active='1' and Deleted=0 and IsReporting=1";
                    DataTable dt = AlertMessage.FillDataTable(strQuery);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        ConsutantDetail obj1 = new ConsutantDetail();
                        obj1.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                        obj1.DoctorID = Convert.ToInt32(dt.Rows[i]["DoctorID"]);
                        objlist.Add(obj1);
                    }
                    ConsutantDetail obj2 = new ConsutantDetail();
                    obj2.DoctorID = 0;
                    obj2.DoctorName = "choose";
                    objlist.Insert(0, obj2);
                    return objlist;
                }

                else if (BindFor == "ddldoctor3")
                {
                    ConsutantDetailList objlist = new ConsutantDetailList();
                    string strQuery = "select * from Doctor_DoctorDetail  with (nolock) where Active='1' and Deleted=0 and IsReporting=1";
                    DataTable dt = AlertMessage.FillDataTable(strQuery);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        ConsutantDetail obj1 = new ConsutantDetail();
                        obj1.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                        obj1.DoctorID = Convert.ToInt32(dt.Rows[i]["DoctorID"]);
                        objlist.Add(obj1);
                    }
                    ConsutantDetail obj2 = new ConsutantDetail();
                    obj2.DoctorID = 0;
                    obj2.DoctorName = "choose";
                    objlist.Insert(0, obj2);
                    return objlist;
                }

                return null;
               

            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return null;
            }

        }
        [WebMethod]
        public static object GetSampleDetail(string ID,string BillID,string SampleID) {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            try {
                LabourtaryDetail objDetail = new LabourtaryDetail();

                objDetail.SampleNo = AlertMessage.Get_details("select SampleNo from View_SampleReceiving with (nolock) where BillID='" + SqlValue(BillID) + "' and SampleID='"+SqlValue(SampleID)+"' and SCID='"+SqlValue(ID)+"'");
                // isnull(...,getdate()) turns a null collection date into the database server's
                // current time. If Get_details returns an empty string, the web server's current
                // time is used instead. The date is then formatted as dd/MM/yyyy, the form
                // AddSampleCollection parses back.
                string CollectionDate = AlertMessage.Get_details("select isnull(CollectionDate,getdate()) from View_SampleReceiving  with (nolock) where BillID='"+SqlValue(BillID)+"' and SampleID='"+SqlValue(SampleID)+"' and SCID='"+SqlValue(ID)+"'");
                if (CollectionDate == "")
                    CollectionDate = DateTime.Now.ToString("dd/MM/yyyy");
                else
                    CollectionDate = Convert.ToDateTime(CollectionDate).ToString("dd/MM/yyyy");
                objDetail.CollectionDate = CollectionDate;


                // Same query as the collection date, formatted as HH:mm for the separate time
                // field that AddSampleCollection parses with "HH:mm".
                string CollectionTime = AlertMessage.Get_details("select isnull(CollectionDate,getdate()) from View_SampleReceiving with (nolock) where BillID='" + SqlValue(BillID) + "' and SampleID='" + SqlValue(SampleID) + "' and SCID='" + SqlValue(ID) + "'");
                if (CollectionTime == "")
                    CollectionTime = DateTime.Now.ToString("HH:mm");
                else
                    CollectionTime = Convert.ToDateTime(CollectionTime).ToString("HH:mm");
                objDetail.CollectionTime = CollectionTime;

                
                



                // The received date follows the same fallback rules as the collection date.
                string ReceivedDate  = AlertMessage.Get_details("select isnull(ReceivedDate,getdate()) from View_SampleReceiving with (nolock) where BillID='" + SqlValue(BillID) + "' and SampleID='" + SqlValue(SampleID) + "' and SCID='" + SqlValue(ID) + "'");
                if(ReceivedDate=="")
                    ReceivedDate = DateTime.Now.ToString("dd/MM/yyyy");
                else
                    ReceivedDate = Convert.ToDateTime(ReceivedDate).ToString("dd/MM/yyyy");
                objDetail.ReceivedDate = ReceivedDate;


                string ReceivedTime = AlertMessage.Get_details("select isnull(ReceivedDate,getdate()) from View_SampleReceiving with (nolock) where BillID='" + SqlValue(BillID) + "' and SampleID='" + SqlValue(SampleID) + "' and SCID='" + SqlValue(ID) + "'");
                if (ReceivedTime == "")
                    ReceivedTime = DateTime.Now.ToString("HH:mm");
                else
                    ReceivedTime = Convert.ToDateTime(ReceivedTime).ToString("HH:mm");
                objDetail.ReceivedTime = ReceivedTime;


                objDetail.RejectedDetail = AlertMessage.Get_details("select RejectedDetail from View_SampleReceiving with (nolock) where BillID='" + SqlValue(BillID) + "' and SampleID='" + SqlValue(SampleID) + "' and SCID='" + SqlValue(ID) + "'");
                // If no sample number is stored yet, one is produced by Number_GetSampleNumber.
                // SampleID is passed first and BillID second.
                if (objDetail.SampleNo == "")
                    objDetail.SampleNo = AlertMessage.Get_details("exec Number_GetSampleNumber '"+SqlValue(SampleID)+"','"+SqlValue(BillID)+"'");

                
               
                return objDetail;
            }
            catch(Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return null;

            }

        }
        [WebMethod]
        public static object SaveSampleCollect(LabourtaryDetail obj,string Action) {

            MessageDetail obMessageDetail = new MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            // The right is chosen from the posted object: SCID 0 needs P_Save, and any other SCID
            // needs P_Update.
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/PathologyWorking/CollectSample.aspx", obj.SCID == 0 ? "P_Save" : "P_Update"))
                return obMessageDetail;
            try
            {
               
                  obMessageDetail.MessageID =  AddSampleCollection(obj, Action);
                 
             
                
                return obMessageDetail;


            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return null;
            }

        }


        /// <summary>
        /// Writes every row stored in Session["ReceivingSample"]. Row keys (SCID, OrderID,
        /// SampleID) come from the session list, while every other value comes from the single
        /// posted object, so all rows of the sample get the same dates, sample number and status.
        /// Returns 1 after the loop finishes, which includes an empty list, and 0 on any exception.
        /// Rows handled in earlier iterations have already been executed when a later one throws,
        /// and this method does not undo them.
        /// </summary>
        public static int AddSampleCollection(LabourtaryDetail obObj, string Action)
        {
            // If BindSampleDetail has not run in this session, Lst is null. Lst.Count then throws
            // inside the try, and the method returns 0.
            LabourtaryDetailList Lst = (LabourtaryDetailList)HttpContext.Current.Session["ReceivingSample"];
            try
            {
                
                    for (int i = 0; i < Lst.Count; i++)
                {

                    string ID = "";
                    ParameterList oblistSQLParameter = new ParameterList();
                    string ApplicationChildProcedure = "Pro_Labourtary_SampleReceiving";
                    
                    oblistSQLParameter.Add(new SQLParameter("@SCID", Lst[i].SCID));
                    oblistSQLParameter.Add(new SQLParameter("@OrderID", Lst[i].OrderID));
                    oblistSQLParameter.Add(new SQLParameter("@SampleBoyID", obObj.SampleBoyID));
                    oblistSQLParameter.Add(new SQLParameter("@SampleID", Lst[i].SampleID));                    
                    oblistSQLParameter.Add(new SQLParameter("@SampleNo", obObj.SampleNo));                    
                    oblistSQLParameter.Add(new SQLParameter("@Received", obObj.Received));
                    oblistSQLParameter.Add(new SQLParameter("@Rejected", obObj.Rejected));                    
                    oblistSQLParameter.Add(new SQLParameter("@RejectedDetail", obObj.RejectedDetail));
                    oblistSQLParameter.Add(new SQLParameter("@RejectedBy", obObj.RejectedBy));
                    // A null RejectedAt is sent as 01/01/1900. Any other value must be exact
                    // dd/MM/yyyy or the parse throws.
                    oblistSQLParameter.Add(new SQLParameter("@RejectedAt", obObj.RejectedAt == null ? DateTime.ParseExact("01/01/1900","dd/MM/yyyy", CultureInfo.InvariantCulture) : DateTime.ParseExact(obObj.RejectedAt, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                    // Dates must be exact dd/MM/yyyy and times exact HH:mm, the formats
                    // GetSampleDetail produces. A mismatch throws and the method returns 0.
                    oblistSQLParameter.Add(new SQLParameter("@ReceivedDate", DateTime.ParseExact(obObj.ReceivedDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                    oblistSQLParameter.Add(new SQLParameter("@ReceivedTime", DateTime.ParseExact(obObj.ReceivedTime, "HH:mm", CultureInfo.InvariantCulture)));
                    oblistSQLParameter.Add(new SQLParameter("@CollectionDate", DateTime.ParseExact(obObj.CollectionDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                    oblistSQLParameter.Add(new SQLParameter("@CollectionTime", DateTime.ParseExact(obObj.CollectionTime, "HH:mm", CultureInfo.InvariantCulture)));
                    oblistSQLParameter.Add(new SQLParameter("@BillID", obObj.BillID));                    
                    oblistSQLParameter.Add(new SQLParameter("@ContainerNo", obObj.ContainerNo));
                    oblistSQLParameter.Add(new SQLParameter("@ContainerRemark", obObj.ContainerRemark));
                    oblistSQLParameter.Add(new SQLParameter("@IsLabTransfer", obObj.IsLabTransfer));
                    oblistSQLParameter.Add(new SQLParameter("@IsSampleCollect", obObj.IsSampleCollect));
                  
                   
                    // A row with an existing SCID is updated, or gets "R" when the caller passes
                    // Action "R". An SCID of 0 or less is inserted with "I".
                    if (Lst[i].SCID > 0)
                    {
                        if (Action == "R")
                            oblistSQLParameter.Add(new SQLParameter("@Action", "R"));
                        else
                            oblistSQLParameter.Add(new SQLParameter("@Action", "U"));


                    }
                    else
                        oblistSQLParameter.Add(new SQLParameter("@Action", "I"));
                    oblistSQLParameter.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));

                    ExecuteQuery.ExecuteNonQuery(ApplicationChildProcedure, oblistSQLParameter, 0);

                   
                    // Copies the four chosen doctors onto the order row in order: DID1 to
                    // CondDoctorID, DID2 to Cond1DoctorID, DID3 to Cond2DoctorID, and DID4 to
                    // Cond3DoctorID. This runs once for each row of the session list.
                    AlertMessage.Insert("update Bill_OrderDetail set CondDoctorID='"+obObj.DID1.ToString()+"',  Cond1DoctorID='"+obObj.DID2.ToString()+"',  Cond2DoctorID='"+obObj.DID3.ToString()+"',  Cond3DoctorID='"+obObj.DID4.ToString()+"' where OrderID='"+Lst[i].OrderID.ToString()+"'", out ID);

                }
                    return 1;

                
            }
           
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return 0;
            }

        }

        [WebMethod]
        public static LabourtaryDetailList BindSampleDetail(int BillID, int SampleID)
        {

            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            LabourtaryDetailList obj = new LabourtaryDetailList();

            try
            {
                string strQuery = "select * from View_SampleReceiving with (nolock) where BillID='" + BillID.ToString() + "' and SampleID='" + SampleID.ToString() + "'  order by orderid desc";
                // Counts the distinct containers for this bill and sample. The count is written
                // into ContainerNo on every row; for example, two distinct containers give "2" on
                // each row.
                DataTable ContainerNo = VeltaVex.AlertMessage.FillDataTable("select distinct Container from View_SampleReceiving with (nolock)  where BillID='"+BillID.ToString()+"' and SampleID='"+SampleID.ToString()+"' ");
                DataTable dt = AlertMessage.FillDataTable(strQuery);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    LabourtaryDetail objDetail = new LabourtaryDetail();

                    objDetail.BillID = Convert.ToInt32(dt.Rows[i]["BillID"]);
                    objDetail.SCID = Convert.ToInt32(dt.Rows[i]["SCID"]);
                    objDetail.OrderID = Convert.ToInt32(dt.Rows[i]["OrderID"]);
                    objDetail.SampleID = Convert.ToInt32(dt.Rows[i]["SampleID"]);
                    objDetail.SampleNo = dt.Rows[i]["SampleNo"].ToString();
                    objDetail.PatientName = dt.Rows[i]["PatientName"].ToString();
                    objDetail.TestCode = dt.Rows[i]["TestCode"].ToString();
                    objDetail.TestName = dt.Rows[i]["TestName"].ToString();
                    objDetail.UHID = dt.Rows[i]["UHID"].ToString();
                    objDetail.Mobile = dt.Rows[i]["Mobile"].ToString();
                    objDetail.EmailID = dt.Rows[i]["EmailID"].ToString();
                    objDetail.OrderNo = dt.Rows[i]["OrderNo"].ToString();
                    objDetail.Received = Convert.ToBoolean(dt.Rows[i]["Received"]);
                    objDetail.Rejected = Convert.ToBoolean(dt.Rows[i]["Rejected"]);
                    objDetail.RejectedDetail = dt.Rows[i]["RejectedDetail"].ToString();
                    objDetail.RejectedAt = dt.Rows[i]["RejectedByUser"].ToString();
                    objDetail.ReceivedDate = dt.Rows[i]["ReceivedDate"].ToString();
                    objDetail.CollectionDate = dt.Rows[i]["CollectionDate"].ToString();
                    objDetail.SampleName = dt.Rows[i]["SampleName"].ToString();
                    objDetail.CentreName = dt.Rows[i]["CentreName"].ToString();
                    objDetail.CentreCode = dt.Rows[i]["Code"].ToString();
                    objDetail.Container = dt.Rows[i]["Container"].ToString();
                    objDetail.ContainerNo = ContainerNo.Rows.Count.ToString();

                    
                    obj.Add(objDetail);
                    
                }
                // Overwrites any earlier list and runs only when every row converts. On an
                // exception, a partial list is returned and the previous session list stays in
                // place.
                HttpContext.Current.Session["ReceivingSample"] = obj;

                return obj;

            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return obj;

            }
           
            

        }
        [WebMethod]
        public static object Barcode(int Number, string type, string barcode, string SID, string BID) {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            MessageDetail obMessageDetail = new MessageDetail();

            try {

                // Finds the group name by walking from the sample's collection rows to their
                // orders, then to the ordered test items, then to the first test's GroupID. Each
                // step takes only the top row.
                string SampleName = AlertMessage.Get_details("select top 1 groupname from Master_GroupDetail with (nolock) where GroupID=(select top 1 GroupID from LabMaster_Test with (nolock) where TestID in ( select ItemID from Bill_OrderDetail with (nolock) where OrderID in(select OrderID from Labourtary_SampleCollection with (nolock) where BillID='" + SqlValue(BID) + "' and SampleID='" + SqlValue(SID) + "')))");
                            



                 byte[] ImageData;

                // Type "B" gives a barcode; any other value gives a QR code for the same text.
                if (type == "B")
                    ImageData = Common.GlobalMethods.CreateBarcode(barcode);
                else
                    ImageData = Common.GlobalMethods.CreateQRCode(barcode);




                string base64String = Convert.ToBase64String(ImageData);
                // Prefixed as a data URI so the client can set it directly as an image source.
                obMessageDetail.MessageName = "data:image/png;base64," + base64String;
                obMessageDetail.MessageInfoDetail = SampleName;
                return obMessageDetail;

            }
            catch(Exception) {
                // On any failure both fields are empty strings, so the client gets no image and no
                // group name instead of an error.
                obMessageDetail.MessageName = "";
                obMessageDetail.MessageInfoDetail = "";
                return obMessageDetail;

            }
        }
    }
}
