/*
 * Receives many lab-transferred samples at once. The page load checks the session and navigation
 * rights, and copies the save, update, delete and print flags into hidden fields, while static web
 * methods answer client script calls. GetSampleReceivedDetail caches up to 100 sample rows under
 * the session key BulkSampleReceive, UpdateIsSampleCollect marks rows in that cached list, and
 * SaveSampleCollect writes them through the Pro_Labourtary_SampleReceiving procedure. For each
 * sample, BindSampleDetail first rewrites the ReceivingSample session key, and the save code reads
 * that key right after, so these calls must run in that order within one session.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using AppCode.BO;
using System.Globalization;
using Database.Common;
using Database.DatabaseHelper;
using VeltaVex;
using Security.BusinessLogic.UserAccess;


namespace LabMS.Navigation.PathologyWorking
{
    public partial class BulkReceiveSample : System.Web.UI.Page
    {

        #region ************Page_load Event***************

        /// <summary>
        /// Checks the session, then loads the rights row for the page named by the encoded
        /// Navigation query value. Any failure inside the try, such as a missing query value, a bad
        /// value or no rights row, sends the user to the access denied anchor.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Response.Redirect with one argument ends the response, so the rights lookup below
            // does not run for a session that fails this check.
            if (!Common.GlobalProperties.SessionView())
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));
            try
            {
                // Convert.ToInt16 throws for values outside the short range, and a missing
                // Navigation key makes ToString throw; both end in the catch below.
                int navigationId = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable dt;
                // A UserType of 0 looks rights up by role, and any other type looks them up by the
                // user's own ID.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                {
                    dt = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + navigationId + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID.ToString());
                }
                else
                {
                    dt = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + navigationId + " and UserID=" + Common.GlobalProperties.UserLogin.UserID.ToString());
                }
                // SetPermissionDetail rethrows when the table has no rows, so an empty result also
                // leads to the access denied redirect.
                SetPermissionDetail(dt);
            }
            catch (Exception)
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        #endregion

        /// <summary>
        /// Reads only the first row of the rights table; an empty table makes Rows[0] throw, and
        /// the error is logged and rethrown to Page_Load.
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                // Client script reads these hidden fields, which hold the string form of each flag
                // column, to decide which actions to allow.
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
        /// Get Sample Receive  Detail 
        /// </summary>
        [WebMethod]
        public static LabourtaryDetailList GetSampleReceivedDetail(string FromDate, string ToDate, string PatientFilter, string CentreID = "0")
        {
            // Returns null when the session check fails; otherwise it always returns a list, which
            // is empty when anything throws.
            if (!UserSession.CheckSession())
                return null;
            LabourtaryDetailList objIList = new LabourtaryDetailList();
            try
            {
                string query = string.Empty;
                // Quotes are doubled so that a quote typed in the filter stays inside the LIKE
                // literal. A null filter becomes empty, giving '%%', which matches every non-null
                // SampleNo.
                string filter = (PatientFilter ?? string.Empty).Replace("'", "''");
                string centre = (CentreID ?? string.Empty).Replace("'", "''");
                // A CentreID of "0" covers all centres the user holds an active permission for.
                // Any other value, including null (which becomes an empty string), adds an exact
                // match on that centre, still inside the permitted set. Both dates must be
                // dd/MM/yyyy. ToDate is moved one day forward and compared with <, so its whole
                // day is included: on the last day of a month, the bound becomes the first day of
                // the next month in yyyyMMdd form. At most 100 rows come back, highest BillID
                // first.
                if (CentreID == "0")
                    query = "select top 100 * from View_sampleCollectionbySample with (nolock)   where  IsLabTransfer=1 and CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where "
                        + "UserID='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and BookingDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and SampleNo like '%" + filter + "%'  order by billid desc";
                else
                    query = "select top 100 * from View_sampleCollectionbySample with (nolock)   where  IsLabTransfer=1 and CentreID='" + centre + "' and CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where "
                    + "UserID='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and BookingDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and SampleNo like '%" + filter + "%'  order by billid desc";

                DataTable dt = VeltaVex.AlertMessage.FillDataTable(query);

                // A DBNull in any Convert.ToInt32 or Convert.ToBoolean column throws, so one bad
                // row sends the whole call to the catch and an empty list.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    LabourtaryDetail objCDetail = new LabourtaryDetail();
                    objCDetail.BillID = Convert.ToInt32(dt.Rows[i]["BillID"]);
                    objCDetail.SCID = Convert.ToInt32(dt.Rows[i]["SCID"]);
                    objCDetail.OrderID = Convert.ToInt32(dt.Rows[i]["OrderID"]);
                    objCDetail.SampleID = Convert.ToInt32(dt.Rows[i]["SampleID"]);
                    objCDetail.SampleNo = dt.Rows[i]["SampleNo"].ToString();
                    objCDetail.PatientName = dt.Rows[i]["PatientName"].ToString();
                    objCDetail.TestCode = dt.Rows[i]["TestCode"].ToString();
                    objCDetail.TestName = dt.Rows[i]["TestName"].ToString();
                    objCDetail.UHID = dt.Rows[i]["UHID"].ToString();
                    objCDetail.Mobile = dt.Rows[i]["Mobile"].ToString();
                    objCDetail.EmailID = dt.Rows[i]["EmailID"].ToString();
                    objCDetail.OrderNo = dt.Rows[i]["OrderNo"].ToString();
                    objCDetail.Received = Convert.ToBoolean(dt.Rows[i]["Received"]);
                    objCDetail.Rejected = Convert.ToBoolean(dt.Rows[i]["Rejected"]);
                    objCDetail.RejectedDetail = dt.Rows[i]["RejectedDetail"].ToString();
                    // RejectedAt is filled from the RejectedByUser column.
                    objCDetail.RejectedAt = dt.Rows[i]["RejectedByUser"].ToString();
                    objCDetail.ReceivedDate = dt.Rows[i]["ReceivedDate"].ToString();
                    objCDetail.CollectionDate = dt.Rows[i]["CollectionDate"].ToString();
                    objCDetail.SampleName = dt.Rows[i]["SampleName"].ToString();
                    objCDetail.CentreName = dt.Rows[i]["CentreName"].ToString();
                    objCDetail.CentreCode = dt.Rows[i]["Code"].ToString();
                    objCDetail.ContainerNo = dt.Rows[i]["ContainerNo"].ToString();
                    objCDetail.ContainerRemark = dt.Rows[i]["ContainerRemark"].ToString();
                    // A bit column's ToString gives "True" or "False", which
                    // Convert.ToBoolean(string) parses; other text throws.
                    objCDetail.IsLabTransfer = Convert.ToBoolean(dt.Rows[i]["IsLabTransfer"].ToString());
                    objCDetail.IsSampleCollect = Convert.ToBoolean(dt.Rows[i]["IsSampleCollect"].ToString());
                    objCDetail.Container = dt.Rows[i]["Container"].ToString();
                    // Every row starts unmarked. Only UpdateIsSampleCollect sets this flag, and
                    // AddSampleCollection saves only rows where it is true.
                    objCDetail.ReceivedSample = false;
                    objIList.Add(objCDetail);
                }
                // The returned list is also the session copy that later calls index by position,
                // so the client's row index must follow this order.
                HttpContext.Current.Session["BulkSampleReceive"] = objIList;
                return objIList;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                // The session key is reset to an empty list, so a later bulk save finds no stale
                // rows to process.
                objIList = new LabourtaryDetailList();
                HttpContext.Current.Session["BulkSampleReceive"] = objIList;
                return objIList;
            }
        }


        /// <summary>
        /// Bind ComboBox Data 
        /// </summary>
        [WebMethod]
        public static object BindComboBox(string BindFor, string Code)
        {
            // Returns null when the session fails, when BindFor matches no known key, or when a
            // query throws. Each known key returns a list with a placeholder entry of ID 0
            // inserted at index 0.
            if (!UserSession.CheckSession())
                return null;
            try
            {
                // Lists active, non-deleted users; the placeholder here is "Choose" with UserID 0.
                if (BindFor == "ddlsampleboy")
                {
                    UserInfoList userList = new UserInfoList();
                    string Query = "select * from User_UserDetail with (nolock) where Active='1' and Deleted=0";
                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(Query);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        UserInfo oBObject = new UserInfo();
                        oBObject.UserName = dt.Rows[i]["UserName"].ToString();
                        oBObject.UserID = Convert.ToInt32(dt.Rows[i]["UserID"]);
                        userList.Add(oBObject);
                    }
                    UserInfo oInfoObject = new UserInfo();
                    oInfoObject.UserName = "Choose";
                    oInfoObject.UserID = 0;
                    userList.Insert(0, oInfoObject);
                    return userList;
                }
                // This key and the ddldoctor1 to ddldoctor3 keys run the same query on active
                // reporting doctors and build the same list, so all four dropdowns get identical
                // content.
                if (BindFor == "ddldoctor")
                {
                    ConsutantDetailList objILList = new ConsutantDetailList();
                    string Query = "select * from Doctor_DoctorDetail with (nolock) where Active='1' and Deleted=0 and IsReporting=1";
                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(Query);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        ConsutantDetail objILDetail = new ConsutantDetail();
                        objILDetail.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                        objILDetail.DoctorID = Convert.ToInt32(dt.Rows[i]["DoctorID"]);
                        objILList.Add(objILDetail);
                    }
                    ConsutantDetail objILDetail1 = new ConsutantDetail();
                    objILDetail1.DoctorID = 0;
                    objILDetail1.DoctorName = "choose";
                    objILList.Insert(0, objILDetail1);
                    return objILList;
                }
                if (BindFor == "ddldoctor1")
                {
                    ConsutantDetailList objILList = new ConsutantDetailList();
                    string Query = "select * from Doctor_DoctorDetail with (nolock) where Active='1' and Deleted=0 and IsReporting=1";
                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(Query);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        ConsutantDetail objILDetail = new ConsutantDetail();
                        objILDetail.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                        objILDetail.DoctorID = Convert.ToInt32(dt.Rows[i]["DoctorID"]);
                        objILList.Add(objILDetail);
                    }
                    ConsutantDetail objILDetail1 = new ConsutantDetail();
                    objILDetail1.DoctorID = 0;
                    objILDetail1.DoctorName = "choose";
                    objILList.Insert(0, objILDetail1);
                    return objILList;
                }
                if (BindFor == "ddldoctor2")
                {
                    ConsutantDetailList objILList = new ConsutantDetailList();
                    string Query = "select * from Doctor_DoctorDetail with (nolock) where Active='1' and Deleted=0 and IsReporting=1";
                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(Query);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        ConsutantDetail objILDetail = new ConsutantDetail();
                        objILDetail.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                        objILDetail.DoctorID = Convert.ToInt32(dt.Rows[i]["DoctorID"]);
                        objILList.Add(objILDetail);
                    }
                    ConsutantDetail objILDetail1 = new ConsutantDetail();
                    objILDetail1.DoctorID = 0;
                    objILDetail1.DoctorName = "choose";
                    objILList.Insert(0, objILDetail1);
                    return objILList;
                }
                if (BindFor == "ddldoctor3")
                {
                    ConsutantDetailList objILList = new ConsutantDetailList();
                    string Query = "select * from Doctor_DoctorDetail  with (nolock) where Active='1' and Deleted=0 and IsReporting=1";
                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(Query);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        ConsutantDetail objILDetail = new ConsutantDetail();
                        objILDetail.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                        objILDetail.DoctorID = Convert.ToInt32(dt.Rows[i]["DoctorID"]);
                        objILList.Add(objILDetail);
                    }
                    ConsutantDetail objILDetail1 = new ConsutantDetail();
                    objILDetail1.DoctorID = 0;
                    objILDetail1.DoctorName = "choose";
                    objILList.Insert(0, objILDetail1);
                    return objILList;
                }
                // Limits centres to those the current user has an active permission row for, and
                // to active, non-deleted centres.
                if (BindFor == "ddlcentre")
                {
                    CentreInfoDetailList _GIList = new CentreInfoDetailList();
                    string Query = "select * from Company_CentreDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "' and Status=1) and  Active=1 and Deleted=0";
                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(Query);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        CentreInfoDetail _GICatList = new CentreInfoDetail();
                        _GICatList.CentreID = Convert.ToInt32(dt.Rows[i]["CentreID"]);
                        _GICatList.CentreName = dt.Rows[i]["CentreName"].ToString();
                        _GIList.Add(_GICatList);
                    }
                    CentreInfoDetail _GINewCatList = new CentreInfoDetail();
                    _GINewCatList.CentreID = 0;
                    _GINewCatList.CentreName = "choose";
                    _GIList.Insert(0, _GINewCatList);
                    return _GIList;
                }

                // Any BindFor value not matched above falls through to null.
                return null;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }


        /// <summary>
        /// Save Sample Collection 
        /// </summary>
        [WebMethod]
        public static object SaveSampleCollect(LabourtaryDetail obj, string Action)
        {
            // The result object is created before the checks. A failed session returns null, while
            // a missing right returns this empty MessageDetail with its default MessageID. The
            // right checked is P_Save when obj.SCID is 0 and P_Update otherwise.
            MessageDetail obJResult = new MessageDetail();
            if (!UserSession.CheckSession())
                return null;
            if (!UserSession.HasRight("Navigation/PathologyWorking/BulkReceiveSample.aspx", obj.SCID == 0 ? "P_Save" : "P_Update"))
                return obJResult;
            try
            {
                // Action "R" rejects the single sample named by obj. Any other value receives
                // every row marked in the BulkSampleReceive session list. Either way, MessageID
                // becomes 1 on success and 0 on a caught failure.
                if (Action != "R")
                    obJResult.MessageID = AddSampleCollection(obj, Action);
                else
                    obJResult.MessageID = RejectSampleCollection(obj, Action);

                return obJResult;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Walks the cached bulk list and saves every row whose ReceivedSample mark is set. IDs
        /// come from the reloaded order lines, while the form values in obObj apply to every line:
        /// receiver, dates, container, flags and doctors. If the session key is missing, the null
        /// list throws here, and SaveSampleCollect catches it and returns null. Returns 0 at the
        /// first failure inside a sample, which stops the outer loop, so later marked rows are not
        /// attempted.
        /// </summary>
        public static int AddSampleCollection(LabourtaryDetail obObj, string Action)
        {
            LabourtaryDetailList objILList = (LabourtaryDetailList)HttpContext.Current.Session["BulkSampleReceive"];

            for (int count = 0; count < objILList.Count; count++)
            {
                if (objILList[count].ReceivedSample)
                {
                    // Called for its side effect: it replaces the ReceivingSample session key with
                    // this sample's order lines, and the next line reads that key back. If
                    // BindSampleDetail fails, it stores an empty list, so that sample is skipped
                    // without an error.
                    BindSampleDetail(objILList[count].BillID, objILList[count].SampleID);
                    LabourtaryDetailList objIList = (LabourtaryDetailList)HttpContext.Current.Session["ReceivingSample"];
                    try
                    {
                        for (int i = 0; i < objIList.Count; i++)
                        {
                            string message = "";
                            ParameterList colSqlParameters = new ParameterList();
                            string strInsertQuery = "Pro_Labourtary_SampleReceiving";
                            colSqlParameters.Add(new SQLParameter("@SCID", objIList[i].SCID));
                            colSqlParameters.Add(new SQLParameter("@OrderID", objIList[i].OrderID));
                            colSqlParameters.Add(new SQLParameter("@SampleBoyID", obObj.SampleBoyID));
                            colSqlParameters.Add(new SQLParameter("@SampleID", objIList[i].SampleID));
                            colSqlParameters.Add(new SQLParameter("@SampleNo", objIList[i].SampleNo));
                            colSqlParameters.Add(new SQLParameter("@Received", obObj.Received));
                            colSqlParameters.Add(new SQLParameter("@Rejected", obObj.Rejected));
                            colSqlParameters.Add(new SQLParameter("@RejectedDetail", obObj.RejectedDetail));
                            colSqlParameters.Add(new SQLParameter("@RejectedBy", obObj.RejectedBy));
                            // A null RejectedAt is replaced by the fixed literal value. Any other
                            // value, even an empty string, must parse as dd/MM/yyyy, or ParseExact
                            // throws and the method returns 0.
                            colSqlParameters.Add(new SQLParameter("@RejectedAt", obObj.RejectedAt == null ? DateTime.ParseExact("01/01/1900", "dd/MM/yyyy", CultureInfo.InvariantCulture) : DateTime.ParseExact(obObj.RejectedAt, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                            colSqlParameters.Add(new SQLParameter("@ReceivedDate", DateTime.ParseExact(obObj.ReceivedDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                            // A format with only HH:mm yields that time on the current date, so
                            // the time parameters carry today's date.
                            colSqlParameters.Add(new SQLParameter("@ReceivedTime", DateTime.ParseExact(obObj.ReceivedTime, "HH:mm", CultureInfo.InvariantCulture)));
                            colSqlParameters.Add(new SQLParameter("@CollectionDate", DateTime.ParseExact(obObj.CollectionDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                            colSqlParameters.Add(new SQLParameter("@CollectionTime", DateTime.ParseExact(obObj.CollectionTime, "HH:mm", CultureInfo.InvariantCulture)));
                            colSqlParameters.Add(new SQLParameter("@BillID", objIList[i].BillID));
                            colSqlParameters.Add(new SQLParameter("@ContainerNo", obObj.ContainerNo));
                            colSqlParameters.Add(new SQLParameter("@ContainerRemark", obObj.ContainerRemark));
                            colSqlParameters.Add(new SQLParameter("@IsLabTransfer", obObj.IsLabTransfer));
                            colSqlParameters.Add(new SQLParameter("@IsSampleCollect", obObj.IsSampleCollect));
                            // Existing lines (SCID above 0) get "R" when Action is "R" and "UR"
                            // otherwise; lines with SCID 0 or below get "I" for insert.
                            if (objIList[i].SCID > 0)
                            {
                                if (Action == "R")
                                    colSqlParameters.Add(new SQLParameter("@Action", "R"));
                                else
                                    colSqlParameters.Add(new SQLParameter("@Action", "UR"));
                            }
                            else
                                colSqlParameters.Add(new SQLParameter("@Action", "I"));
                            colSqlParameters.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                            ExecuteQuery.ExecuteNonQuery(strInsertQuery, colSqlParameters, 0);



                            // After the procedure call, the four doctor IDs from the form are
                            // written onto the order line; the message returned by Insert is not
                            // checked.
                            string Query = "update Bill_OrderDetail set CondDoctorID='" + obObj.DID1.ToString() + "',  Cond1DoctorID='" + obObj.DID2.ToString() + "',  Cond2DoctorID='" + obObj.DID3.ToString() + "',  Cond3DoctorID='" + obObj.DID4.ToString() + "' where OrderID='" + objIList[i].OrderID.ToString() + "'";
                            AlertMessage.Insert(Query, out message);

                        }
                    }
                    catch (Exception ex)
                    {
                        Common.GlobalMethods.WriteError(ex.Message);
                        return 0;
                    }
                }
            }
            // Returns 1 even when no row is marked or the cached list is empty.
            return 1;
        }

        /// <summary>
        /// Saves only the sample named by obObj.BillID and obObj.SampleID, not the session marks.
        /// SampleNo and BillID come from obObj instead of the reloaded lines, and existing lines
        /// get action "U" instead of "UR".
        /// </summary>
        public static int RejectSampleCollection(LabourtaryDetail obObj, string Action)
        {
            // As in AddSampleCollection, this call fills the ReceivingSample session key that is
            // read on the next line.
            BindSampleDetail(obObj.BillID, obObj.SampleID);
            LabourtaryDetailList objIList = (LabourtaryDetailList)HttpContext.Current.Session["ReceivingSample"];
            try
            {
                // Any exception in a line stops the loop and returns 0; lines sent before it are
                // not undone here.
                for (int i = 0; i < objIList.Count; i++)
                {
                    string message = "";
                    ParameterList colSqlParameters = new ParameterList();
                    string strInsertQuery = "Pro_Labourtary_SampleReceiving";
                    colSqlParameters.Add(new SQLParameter("@SCID", objIList[i].SCID));
                    colSqlParameters.Add(new SQLParameter("@OrderID", objIList[i].OrderID));
                    colSqlParameters.Add(new SQLParameter("@SampleBoyID", obObj.SampleBoyID));
                    colSqlParameters.Add(new SQLParameter("@SampleID", objIList[i].SampleID));
                    colSqlParameters.Add(new SQLParameter("@SampleNo", obObj.SampleNo));
                    colSqlParameters.Add(new SQLParameter("@Received", obObj.Received));
                    colSqlParameters.Add(new SQLParameter("@Rejected", obObj.Rejected));
                    colSqlParameters.Add(new SQLParameter("@RejectedDetail", obObj.RejectedDetail));
                    colSqlParameters.Add(new SQLParameter("@RejectedBy", obObj.RejectedBy));
                    colSqlParameters.Add(new SQLParameter("@RejectedAt", obObj.RejectedAt == null ? DateTime.ParseExact("01/01/1900", "dd/MM/yyyy", CultureInfo.InvariantCulture) : DateTime.ParseExact(obObj.RejectedAt, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                    colSqlParameters.Add(new SQLParameter("@ReceivedDate", DateTime.ParseExact(obObj.ReceivedDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                    colSqlParameters.Add(new SQLParameter("@ReceivedTime", DateTime.ParseExact(obObj.ReceivedTime, "HH:mm", CultureInfo.InvariantCulture)));
                    colSqlParameters.Add(new SQLParameter("@CollectionDate", DateTime.ParseExact(obObj.CollectionDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                    colSqlParameters.Add(new SQLParameter("@CollectionTime", DateTime.ParseExact(obObj.CollectionTime, "HH:mm", CultureInfo.InvariantCulture)));
                    colSqlParameters.Add(new SQLParameter("@BillID", obObj.BillID));
                    colSqlParameters.Add(new SQLParameter("@ContainerNo", obObj.ContainerNo));
                    colSqlParameters.Add(new SQLParameter("@ContainerRemark", obObj.ContainerRemark));
                    colSqlParameters.Add(new SQLParameter("@IsLabTransfer", obObj.IsLabTransfer));
                    colSqlParameters.Add(new SQLParameter("@IsSampleCollect", obObj.IsSampleCollect));
                    if (objIList[i].SCID > 0)
                    {
                        if (Action == "R")
                            colSqlParameters.Add(new SQLParameter("@Action", "R"));
                        else
                            colSqlParameters.Add(new SQLParameter("@Action", "U"));
                    }
                    else
                        colSqlParameters.Add(new SQLParameter("@Action", "I"));
                    colSqlParameters.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                    ExecuteQuery.ExecuteNonQuery(strInsertQuery, colSqlParameters, 0);

                    string Query = "update Bill_OrderDetail set CondDoctorID='" + obObj.DID1.ToString() + "',  Cond1DoctorID='" + obObj.DID2.ToString() + "',  Cond2DoctorID='" + obObj.DID3.ToString() + "',  Cond3DoctorID='" + obObj.DID4.ToString() + "' where OrderID='" + objIList[i].OrderID.ToString() + "'";
                    AlertMessage.Insert(Query, out message);
                }
                return 1;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// Loads every order line of one sample on one bill, stores the list under the
        /// ReceivingSample session key and returns it. It is both a client web method and the
        /// helper the save methods use. A failed session returns null without touching the session
        /// key.
        /// </summary>
        [WebMethod]
        public static LabourtaryDetailList BindSampleDetail(int BillID, int SampleID)
        {
            if (!UserSession.CheckSession())
                return null;
            LabourtaryDetailList objIList = new LabourtaryDetailList();
            try
            {
                string query = "select * from View_SampleReceiving with (nolock) where BillID='" + BillID.ToString() + "' and SampleID='" + SampleID.ToString() + "'  order by orderid desc";
                // Counts the distinct containers for this sample. For example, three lines in two
                // containers give a count of 2, which goes into every line's ContainerNo below.
                DataTable ds = VeltaVex.AlertMessage.FillDataTable("select distinct Container from View_SampleReceiving with (nolock)  where BillID='" + BillID.ToString() + "' and SampleID='" + SampleID.ToString() + "' ");
                DataTable dt = VeltaVex.AlertMessage.FillDataTable(query);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    LabourtaryDetail objCDetail = new LabourtaryDetail();
                    objCDetail.BillID = Convert.ToInt32(dt.Rows[i]["BillID"]);
                    objCDetail.SCID = Convert.ToInt32(dt.Rows[i]["SCID"]);
                    objCDetail.OrderID = Convert.ToInt32(dt.Rows[i]["OrderID"]);
                    objCDetail.SampleID = Convert.ToInt32(dt.Rows[i]["SampleID"]);
                    objCDetail.SampleNo = dt.Rows[i]["SampleNo"].ToString();
                    objCDetail.PatientName = dt.Rows[i]["PatientName"].ToString();
                    objCDetail.TestCode = dt.Rows[i]["TestCode"].ToString();
                    objCDetail.TestName = dt.Rows[i]["TestName"].ToString();
                    objCDetail.UHID = dt.Rows[i]["UHID"].ToString();
                    objCDetail.Mobile = dt.Rows[i]["Mobile"].ToString();
                    objCDetail.EmailID = dt.Rows[i]["EmailID"].ToString();
                    objCDetail.OrderNo = dt.Rows[i]["OrderNo"].ToString();
                    objCDetail.Received = Convert.ToBoolean(dt.Rows[i]["Received"]);
                    objCDetail.Rejected = Convert.ToBoolean(dt.Rows[i]["Rejected"]);
                    objCDetail.RejectedDetail = dt.Rows[i]["RejectedDetail"].ToString();
                    objCDetail.RejectedAt = dt.Rows[i]["RejectedByUser"].ToString();
                    objCDetail.ReceivedDate = dt.Rows[i]["ReceivedDate"].ToString();
                    objCDetail.CollectionDate = dt.Rows[i]["CollectionDate"].ToString();
                    objCDetail.SampleName = dt.Rows[i]["SampleName"].ToString();
                    objCDetail.CentreName = dt.Rows[i]["CentreName"].ToString();
                    objCDetail.CentreCode = dt.Rows[i]["Code"].ToString();
                    // Container holds the line's own container name, while ContainerNo holds the
                    // distinct-container count as text.
                    objCDetail.Container = dt.Rows[i]["Container"].ToString();
                    objCDetail.ContainerNo = ds.Rows.Count.ToString();
                    objIList.Add(objCDetail);
                }
                HttpContext.Current.Session["ReceivingSample"] = objIList;
                return objIList;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                // On any error the session key is reset to an empty list, so the save loops that
                // read it process no lines for this sample.
                objIList = new LabourtaryDetailList();
                HttpContext.Current.Session["ReceivingSample"] = objIList;
                return objIList;
            }
        }

        /// <summary>
        /// Returns a barcode or QR image for the given text, together with the group name of the
        /// sample's first test found. BID and SID go through int.Parse, so non-numeric text throws;
        /// this, like any other failure, returns a MessageDetail with both fields empty.
        /// </summary>
        [WebMethod]
        public static object Barcode(int Number, string type, string barcode, string SID, string BID)
        {
            if (!UserSession.CheckSession())
                return null;
            MessageDetail _GIList = new MessageDetail();
            try
            {
                // Follows the sample's collection rows to their orders, then to the ordered item
                // IDs, the test's GroupID and finally the group name; top 1 picks a single group
                // when several match.
                string dept = AlertMessage.Get_details("select top 1 groupname from Master_GroupDetail with (nolock) where GroupID=(select top 1 GroupID from LabMaster_Test with (nolock) where TestID in ( select ItemID from Bill_OrderDetail with (nolock) where OrderID in(select OrderID from Labourtary_SampleCollection with (nolock) where BillID=" + int.Parse(BID) + " and SampleID=" + int.Parse(SID) + ")))");
                byte[] data;
                // Type "B" produces a barcode; any other type produces a QR code.
                if (type == "B")
                    data = Common.GlobalMethods.CreateBarcode(barcode);
                else
                    data = Common.GlobalMethods.CreateQRCode(barcode);
                string imageBase = System.Convert.ToBase64String(data);
                // The image bytes are returned as a data URL labelled PNG, so the client can set
                // it as an image source directly.
                _GIList.MessageName = "data:image/png;base64," + imageBase + "";
                _GIList.MessageInfoDetail = dept;
                return _GIList;
            }
            catch (Exception ex)
            {
                _GIList.MessageName = "";
                _GIList.MessageInfoDetail = "";
                return _GIList;
            }
        }
        /// <summary>
        /// Marks rows of the cached bulk list for saving. Condition "A" sets Status on every row
        /// whose IsSampleCollect is not true; any other Condition sets only the row at index. A
        /// missing session list or an out-of-range index throws and returns an empty string;
        /// success returns "OK".
        /// </summary>
        [WebMethod]
        public static string UpdateIsSampleCollect(bool Status, string Condition, int index)
        {
            try
            {
                LabourtaryDetailList objILList = (LabourtaryDetailList)HttpContext.Current.Session["BulkSampleReceive"];
                if (Condition == "A")
                {
                    for (int i = 0; i < objILList.Count; i++)
                    {
                        // Under "A", rows with IsSampleCollect true keep their current mark; a
                        // call by index still sets them.
                        if (objILList[i].IsSampleCollect != true)
                            objILList[i].ReceivedSample = Status;
                    }
                }
                else
                {
                    objILList[index].ReceivedSample = Status;
                }
                // The list was changed in place, so this stores the same instance back under the
                // same key.
                HttpContext.Current.Session["BulkSampleReceive"] = objILList;
                return "OK";
            }
            catch (Exception ex)
            {
                return "";
            }
        }
    }
}
