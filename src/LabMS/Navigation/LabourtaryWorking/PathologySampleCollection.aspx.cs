/*
 * Serves a page where lab staff receive pathology samples that were transferred from collection
 * centres. Page_Load checks the session and loads the caller's permission row for the decoded
 * Navigation query value. It copies that row's save, update, delete and print flags into hidden
 * fields for the client script. The static web methods answer AJAX calls: listing transferred
 * samples, filling dropdowns, loading one sample's dates, loading the orders of a bill and sample,
 * saving, and rendering barcode images. BindSampleDetail must run before SaveSampleCollect in the
 * same session, because AddSampleCollection saves whatever order list BindSampleDetail left in
 * Session["ReceivingSample"].
 */
using AppCode.BO;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace LabMS.Navigation.LabourtaryWorking
{
    public partial class PathologySampleCollection : System.Web.UI.Page
    {
        /// <summary>
        /// Runs on every request for the page. Any failure inside the try sends the user to the
        /// AccessDenied anchor of Default.aspx. Such failures include a missing Navigation value, a
        /// value that fails to decode or convert, and an empty permission table.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The session check sits outside the try, so a lapsed session goes to the plain
            // Default page and not to the AccessDenied anchor.
            if (!Common.GlobalProperties.SessionView())
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));
            try
            {

                // Request.QueryString returns null for a missing key, so ToString throws here.
                // Convert.ToInt16 throws OverflowException for a decoded number outside
                // -32768..32767, and FormatException for non-numeric text. Both land in the catch
                // below.
                int nav_Index = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable PM_PermissionByNav;
                // A UserType of 0 is matched on its RoleID. Any other type is matched on its own
                // UserID, so non-zero users get per-user rows from the same view.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                {
                    String strQuery_Admin = "select * from View_NavigationPermission with (nolock) " +
                                        "where NavigationID=" + nav_Index + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID;

                    PM_PermissionByNav = VeltaVex.AlertMessage.FillDataTable(strQuery_Admin);
                }
                else
                {
                    String strQuery = "select * from View_NavigationPermission with (nolock) " +
                                        "where  NavigationID=" + nav_Index + " and UserID=" + Common.GlobalProperties.UserLogin.UserID;
                    PM_PermissionByNav = VeltaVex.AlertMessage.FillDataTable(strQuery);
                }
                // Must come after one of the two queries has filled the table, since it reads row
                // 0 directly.
                SetPermissionDetail(PM_PermissionByNav);

            }
            catch (Exception)
            {
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Copies the first row's P_Save, P_Update, P_Delete and P_Print values as text into hidden
        /// fields; any further rows are ignored. An empty table makes Rows[0] throw
        /// IndexOutOfRangeException. That error is logged, then rethrown so that Page_Load's catch
        /// turns it into the access-denied redirect.
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                hdfadd.Value = (navigationAuthority.Rows[0]["P_Save"].ToString());
                hdfupdate.Value = (navigationAuthority.Rows[0]["P_Update"].ToString());
                hdfdelete.Value = (navigationAuthority.Rows[0]["P_Delete"].ToString());
                hdfprint.Value = (navigationAuthority.Rows[0]["P_Print"].ToString());
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                // A bare throw keeps the original stack trace for the caller's catch.
                throw;
            }

        }

        /// <summary>
        /// Doubles every single quote so the value stays inside one quoted SQL literal when
        /// concatenated; for example O'Neil becomes O''Neil. Null is returned as null and not
        /// turned into an empty string.
        /// </summary>
        private static string SafeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns at most 100 lab-transferred samples for the caller's permitted centres, highest
        /// BillID first. FromDate and ToDate must be dd/MM/yyyy; ParseExact throws on any other
        /// shape, and the catch then returns the empty list. Without a session it returns null.
        /// This lets the client tell a lapsed session apart from an error, which gives an empty or
        /// partial list.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static LabourtaryDetailList GetSampleReceivedDetail(string FromDate, string ToDate, string PatientFilter,string CentreID="0")
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            LabourtaryDetailList objS = new LabourtaryDetailList();
            try
            {
                // Both text arguments that go inside quotes in the query are quote-doubled first;
                // the dates are rebuilt from parsed values, so they never carry raw input.
                PatientFilter = SafeSql(PatientFilter);
                CentreID = SafeSql(CentreID);
                string query = string.Empty;
                // CentreID "0" (also the default when the caller omits it) means every centre the
                // user holds an active permission for. Any other value adds an exact CentreID
                // match on top of that permission filter. The date bounds become yyyyMMdd text,
                // and ToDate gets one extra day so that the strict "<" still includes the whole
                // last day. PatientFilter is matched anywhere inside SampleNo, so an empty filter
                // matches every row.
                if (CentreID == "0")
                    query = "select top 100 * from View_sampleCollectionbySample with (nolock)   where  IsLabTransfer=1 and CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and BookingDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and SampleNo like '%" + PatientFilter + "%'  order by billid desc";
                else
                    query = "select top 100 * from View_sampleCollectionbySample with (nolock)   where  IsLabTransfer=1 and CentreID='" + CentreID + "' and CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and BookingDate >= '" + DateTime.ParseExact(FromDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and BookingDate < '" + DateTime.ParseExact(ToDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "' and SampleNo like '%" + PatientFilter + "%'  order by billid desc";

                // The loop below maps each view row to a LabourtaryDetail. A DBNull in BillID,
                // SCID, OrderID, SampleID, Received or Rejected makes Convert throw, and the catch
                // then returns only the rows mapped before that one.
                DataTable dtBookingList = VeltaVex.AlertMessage.FillDataTable(query);
                for (int i = 0; i < dtBookingList.Rows.Count; i++)
                {
                    LabourtaryDetail objLD = new LabourtaryDetail();
                    objLD.BillID =Convert.ToInt32(dtBookingList.Rows[i]["BillID"]);
                    objLD.SCID = Convert.ToInt32(dtBookingList.Rows[i]["SCID"]);
                    objLD.OrderID = Convert.ToInt32(dtBookingList.Rows[i]["OrderID"]);
                    objLD.SampleID = Convert.ToInt32(dtBookingList.Rows[i]["SampleID"]);
                    objLD.SampleNo = dtBookingList.Rows[i]["SampleNo"].ToString();
                    objLD.PatientName = dtBookingList.Rows[i]["PatientName"].ToString();
                    objLD.TestCode = dtBookingList.Rows[i]["TestCode"].ToString();
                    objLD.TestName = dtBookingList.Rows[i]["TestName"].ToString();
                    objLD.UHID = dtBookingList.Rows[i]["UHID"].ToString();
                    objLD.Mobile = dtBookingList.Rows[i]["Mobile"].ToString();
                    objLD.EmailID = dtBookingList.Rows[i]["EmailID"].ToString();
                    objLD.OrderNo = dtBookingList.Rows[i]["OrderNo"].ToString();
                    objLD.Received = Convert.ToBoolean(dtBookingList.Rows[i]["Received"]);
                    objLD.Rejected = Convert.ToBoolean(dtBookingList.Rows[i]["Rejected"]);
                    objLD.RejectedDetail = dtBookingList.Rows[i]["RejectedDetail"].ToString();
                    // RejectedAt is filled from the RejectedByUser column, not from a date column.
                    objLD.RejectedAt = dtBookingList.Rows[i]["RejectedByUser"].ToString();
                    objLD.ReceivedDate = dtBookingList.Rows[i]["ReceivedDate"].ToString();
                    objLD.CollectionDate= dtBookingList.Rows[i]["CollectionDate"].ToString();
                    objLD.SampleName = dtBookingList.Rows[i]["SampleName"].ToString();
                    objLD.CentreName = dtBookingList.Rows[i]["CentreName"].ToString();
                    objLD.CentreCode = dtBookingList.Rows[i]["Code"].ToString();
                    objLD.ContainerNo = dtBookingList.Rows[i]["ContainerNo"].ToString();
                    objLD.ContainerRemark= dtBookingList.Rows[i]["ContainerRemark"].ToString();
                    // These two go through ToString, so Convert.ToBoolean(string) needs "True" or
                    // "False" in any case. A bit column's ToString gives exactly that, but a
                    // numeric text value such as "1" throws FormatException.
                    objLD.IsLabTransfer = Convert.ToBoolean(dtBookingList.Rows[i]["IsLabTransfer"].ToString());
                    objLD.IsSampleCollect = Convert.ToBoolean(dtBookingList.Rows[i]["IsSampleCollect"].ToString());
                    objLD.Container= dtBookingList.Rows[i]["Container"].ToString();
                    objS.Add(objLD);
                }
                return objS;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return objS;
            }
        }

        /// <summary>
        /// Chooses a dropdown source by the BindFor key and returns its list as object for JSON.
        /// ddldoctor, ddldoctor1, ddldoctor2 and ddldoctor3 run the same reporting-doctor query and
        /// give identical lists. An unknown key, a lapsed session or any exception returns null.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object BindComboBox(String BindFor, string Code)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            try
            {
                // The sample-boy list holds every active, non-deleted user and, unlike the other
                // lists, gets no "choose" entry at its head.
                if (BindFor == "ddlsampleboy")
                {
                    UserInfoList obj_UIL = new UserInfoList();
                    string srvQuery = "select * from User_UserDetail with (nolock) where Active='1' and Deleted=0";
                    DataTable dtService = VeltaVex.AlertMessage.FillDataTable(srvQuery);
                    for (int p = 0; p < dtService.Rows.Count; p++)
                    {
                        UserInfo obj_UI = new UserInfo();
                        obj_UI.UserName = dtService.Rows[p]["UserName"].ToString();
                        obj_UI.UserID = Convert.ToInt32(dtService.Rows[p]["UserID"]);
                        obj_UIL.Add(obj_UI);
                    }
                    return obj_UIL;
                }

                else if (BindFor == "ddldoctor")
                {
                    // Active, non-deleted doctors with IsReporting=1.
                    ConsutantDetailList obj_CTL = new ConsutantDetailList();
                    string srvQuery = "select * from Doctor_DoctorDetail with (nolock) where Active='1' and Deleted=0 and IsReporting=1";
                    DataTable dtService = VeltaVex.AlertMessage.FillDataTable(srvQuery);
                    for (int p = 0; p < dtService.Rows.Count; p++)
                    {
                        ConsutantDetail obj_CT = new ConsutantDetail();
                        obj_CT.DoctorName = dtService.Rows[p]["DoctorName"].ToString();
                        obj_CT.DoctorID = Convert.ToInt32(dtService.Rows[p]["DoctorID"]);
                        obj_CTL.Add(obj_CT);
                    }
                    // Inserting at index 0 puts a "choose" entry with DoctorID 0 first, so the
                    // client can treat ID 0 as no doctor selected.
                    ConsutantDetail objCT = new ConsutantDetail();
                    objCT.DoctorID = 0;
                    objCT.DoctorName = "choose";
                    obj_CTL.Insert(0, objCT);
                    return obj_CTL;
                }
                else if (BindFor == "ddldoctor1")
                    {
                        ConsutantDetailList obj_CTL = new ConsutantDetailList();
                        string srvQuery = "select * from Doctor_DoctorDetail with (nolock) where Active='1' and Deleted=0 and IsReporting=1";
                        DataTable dtService = VeltaVex.AlertMessage.FillDataTable(srvQuery);
                        for (int p = 0; p < dtService.Rows.Count; p++)
                        {
                            ConsutantDetail obj_CT = new ConsutantDetail();
                            obj_CT.DoctorName = dtService.Rows[p]["DoctorName"].ToString();
                            obj_CT.DoctorID = Convert.ToInt32(dtService.Rows[p]["DoctorID"]);
                            obj_CTL.Add(obj_CT);
                        }
                        ConsutantDetail objCT = new ConsutantDetail();
                        objCT.DoctorID = 0;
                        objCT.DoctorName = "choose";
                        obj_CTL.Insert(0, objCT);
                        return obj_CTL;
                    }
                    else if (BindFor == "ddldoctor2")
                    {
                        ConsutantDetailList obj_CTL = new ConsutantDetailList();
                        string srvQuery = "select * from Doctor_DoctorDetail with (nolock) where Active='1' and Deleted=0 and IsReporting=1";
                        DataTable dtService = VeltaVex.AlertMessage.FillDataTable(srvQuery);
                        for (int p = 0; p < dtService.Rows.Count; p++)
                        {
                            ConsutantDetail obj_CT = new ConsutantDetail();
                            obj_CT.DoctorName = dtService.Rows[p]["DoctorName"].ToString();
                            obj_CT.DoctorID = Convert.ToInt32(dtService.Rows[p]["DoctorID"]);
                            obj_CTL.Add(obj_CT);
                        }
                        ConsutantDetail objCT = new ConsutantDetail();
                        objCT.DoctorID = 0;
                        objCT.DoctorName = "choose";
                        obj_CTL.Insert(0, objCT);
                        return obj_CTL;
                    }
                    else if (BindFor == "ddldoctor3")
                    {
                        ConsutantDetailList obj_CTL = new ConsutantDetailList();
                        string srvQuery = "select * from Doctor_DoctorDetail  with (nolock) where Active='1' and Deleted=0 and IsReporting=1";
                        DataTable dtService = VeltaVex.AlertMessage.FillDataTable(srvQuery);
                        for (int p = 0; p < dtService.Rows.Count; p++)
                        {
                            ConsutantDetail obj_CT = new ConsutantDetail();
                            obj_CT.DoctorName = dtService.Rows[p]["DoctorName"].ToString();
                            obj_CT.DoctorID = Convert.ToInt32(dtService.Rows[p]["DoctorID"]);
                            obj_CTL.Add(obj_CT);
                        }
                        ConsutantDetail objCT = new ConsutantDetail();
                        objCT.DoctorID = 0;
                        objCT.DoctorName = "choose";
                        obj_CTL.Insert(0, objCT);
                        return obj_CTL;
                    }
                    else if (BindFor == "ddlcentre")
                    {
                        // Only centres the current user holds a Status=1 permission for, and that
                        // are themselves active and not deleted.
                        CentreInfoDetailList obj_ALI = new CentreInfoDetailList();
                        String strQuery = "select * from Company_CentreDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "' and Status=1) and  Active=1 and Deleted=0";
                        DataTable data = VeltaVex.AlertMessage.FillDataTable(strQuery);
                        for (int i = 0; i < data.Rows.Count; i++)
                        {
                            CentreInfoDetail objCD = new CentreInfoDetail();
                            objCD.CentreID = Convert.ToInt32(data.Rows[i]["CentreID"]);
                            objCD.CentreName = data.Rows[i]["CentreName"].ToString();
                            obj_ALI.Add(objCD);
                        }
                        // The leading "choose" entry carries CentreID 0. Sent back to
                        // GetSampleReceivedDetail, that value means all permitted centres.
                        CentreInfoDetail objc = new CentreInfoDetail();
                        objc.CentreID = 0;
                        objc.CentreName = "choose";
                        obj_ALI.Insert(0, objc);
                        return obj_ALI;
                    }
                    else return null;

                }
            
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return null;
            }

        }

        /// <summary>
        /// ID is the SCID of a received-sample row; together with BillID and SampleID it selects
        /// that row in View_SampleReceiving. Each field is fetched by its own single-value query.
        /// The dates and times come back as dd/MM/yyyy and HH:mm text, the exact formats
        /// AddSampleCollection later parses with ParseExact. A lapsed session or any exception
        /// returns null.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object GetSampleDetail(string ID, string BillID, string SampleID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            try
            {
                // All three values are placed inside quoted literals below, so their quotes are
                // doubled first.
                ID = SafeSql(ID);
                BillID = SafeSql(BillID);
                SampleID = SafeSql(SampleID);
                LabourtaryDetail obj_AI = new LabourtaryDetail();
                obj_AI.SampleNo = VeltaVex.AlertMessage.Get_details("select SampleNo from View_SampleReceiving with (nolock) where BillID='" + BillID + "' and SampleID='" + SampleID + "' and SCID='" + ID + "'");
                // isnull(...,getdate()) has the database give its own current time when
                // CollectionDate is null. When the returned text is empty, the web server's
                // current date is used instead. Otherwise the text is parsed with
                // Convert.ToDateTime in the current culture and reformatted.
                string CollectionDate = VeltaVex.AlertMessage.Get_details("select isnull(CollectionDate,getdate()) from View_SampleReceiving  with (nolock) where BillID='" + BillID + "' and SampleID='" + SampleID + "' and SCID='" + ID + "'");
                if (CollectionDate == "") CollectionDate = DateTime.Now.ToString("dd/MM/yyyy"); else CollectionDate = Convert.ToDateTime(CollectionDate).ToString("dd/MM/yyyy"); obj_AI.CollectionDate = CollectionDate;
                // Same query as the date above; only the HH:mm part is kept, so a 14:05 collection
                // comes out as "14:05".
                string CollectionTime = VeltaVex.AlertMessage.Get_details("select isnull(CollectionDate,getdate()) from View_SampleReceiving with (nolock) where BillID='" + BillID + "' and SampleID='" + SampleID + "' and SCID='" + ID + "'");
                if (CollectionTime == "") CollectionTime = DateTime.Now.ToString("HH:mm"); else CollectionTime = Convert.ToDateTime(CollectionTime).ToString("HH:mm"); obj_AI.CollectionTime = CollectionTime;
                // ReceivedDate and ReceivedTime follow the same pattern: the database fills in
                // getdate() for a null, and the web server's clock is used when the result is
                // empty.
                string ReceivedDate = VeltaVex.AlertMessage.Get_details("select isnull(ReceivedDate,getdate()) from View_SampleReceiving with (nolock) where BillID='" + BillID + "' and SampleID='" + SampleID + "' and SCID='" + ID + "'");
                if (ReceivedDate == "") ReceivedDate = DateTime.Now.ToString("dd/MM/yyyy"); else ReceivedDate = Convert.ToDateTime(ReceivedDate).ToString("dd/MM/yyyy"); obj_AI.ReceivedDate = ReceivedDate;
                string ReceivedTime = VeltaVex.AlertMessage.Get_details("select isnull(ReceivedDate,getdate()) from View_SampleReceiving with (nolock) where BillID='" + BillID + "' and SampleID='" + SampleID + "' and SCID='" + ID + "'");
                if (ReceivedTime == "") ReceivedTime = DateTime.Now.ToString("HH:mm"); else ReceivedTime = Convert.ToDateTime(ReceivedTime).ToString("HH:mm"); obj_AI.ReceivedTime = ReceivedTime;
                obj_AI.RejectedDetail = VeltaVex.AlertMessage.Get_details("select RejectedDetail from View_SampleReceiving with (nolock) where BillID='" + BillID + "' and SampleID='" + SampleID + "' and SCID='" + ID + "'");
                // When the row has no sample number yet, the Number_GetSampleNumber procedure is
                // called with SampleID then BillID to supply one. The client therefore always sees
                // a number to save.
                if(obj_AI.SampleNo=="")
                obj_AI.SampleNo = VeltaVex.AlertMessage.Get_details("exec Number_GetSampleNumber '" + SampleID + "','" + BillID + "'");

                return obj_AI;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return null;
            }

        }
        /// <summary>
        /// Checks the session, then the P_Save right when SCID is 0 (a new row) or P_Update
        /// otherwise. Lacking the right returns a MessageDetail whose MessageID was never set. A
        /// lapsed session or an exception returns null. Otherwise MessageID carries
        /// AddSampleCollection's result: 1 for success and 0 for failure.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object SaveSampleCollect(LabourtaryDetail obj, string Action)
        {
            MessageDetail objMSGD = new MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/LabourtaryWorking/PathologySampleCollection.aspx", obj.SCID == 0 ? "P_Save" : "P_Update"))
                return objMSGD;
            try
            {
                objMSGD.MessageID = AddSampleCollection(obj, Action);
                return objMSGD;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }
        

        /// <summary>
        /// Saves every order in the list BindSampleDetail stored in the session, taking SCID,
        /// OrderID and SampleID from each stored row. The sample number, dates, times, rejection,
        /// container and flag values all come from obObj, so each order of the sample gets the same
        /// form values. Returns 1 after the last row, including when the list is empty. If nothing
        /// was stored, OALL is null, the Count inside the try throws, and 0 is returned.
        /// </summary>
        public static int AddSampleCollection(LabourtaryDetail obObj, string Action)
        {
            LabourtaryDetailList OALL = (LabourtaryDetailList)HttpContext.Current.Session["ReceivingSample"];
            try
            {
                // The loop stops at the first exception and returns 0; calls already made for
                // earlier rows are not undone here.
                for (int i = 0; i < OALL.Count; i++)
                {
                    String MsgOut = "";
                    Database.Common.ParameterList objPL = new Database.Common.ParameterList();

                    // Call the stored procedure
                    String SPName = "Pro_Labourtary_SampleReceiving";
                    objPL.Add(new Database.Common.SQLParameter("@SCID", OALL[i].SCID));
                    objPL.Add(new Database.Common.SQLParameter("@OrderID", OALL[i].OrderID));
                    objPL.Add(new Database.Common.SQLParameter("@SampleBoyID", obObj.SampleBoyID));
                    objPL.Add(new Database.Common.SQLParameter("@SampleID", OALL[i].SampleID));
                    objPL.Add(new Database.Common.SQLParameter("@SampleNo", obObj.SampleNo));                    
                    objPL.Add(new Database.Common.SQLParameter("@Received", obObj.Received));
                    objPL.Add(new Database.Common.SQLParameter("@Rejected", obObj.Rejected));
                    objPL.Add(new Database.Common.SQLParameter("@RejectedDetail", obObj.RejectedDetail));
                    objPL.Add(new Database.Common.SQLParameter("@RejectedBy", obObj.RejectedBy));
                    // A null RejectedAt is sent as the fixed date written in the call. Any
                    // non-null value must be exact dd/MM/yyyy text, or ParseExact throws and the
                    // save returns 0.
                    objPL.Add(new Database.Common.SQLParameter("@RejectedAt", (obObj.RejectedAt == null) ? (DateTime.ParseExact("01/01/1900", "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)) : (DateTime.ParseExact(obObj.RejectedAt, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture))));
                    // The dates need exact dd/MM/yyyy and the times exact HH:mm with a 24-hour
                    // clock. Those are the shapes GetSampleDetail returns; "2:05 PM" or a
                    // single-digit day would throw and end the save with 0.
                    objPL.Add(new Database.Common.SQLParameter("@ReceivedDate", DateTime.ParseExact(obObj.ReceivedDate,"dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                    objPL.Add(new Database.Common.SQLParameter("@ReceivedTime", DateTime.ParseExact(obObj.ReceivedTime,"HH:mm", System.Globalization.CultureInfo.InvariantCulture)));
                    objPL.Add(new Database.Common.SQLParameter("@CollectionDate", DateTime.ParseExact(obObj.CollectionDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                    objPL.Add(new Database.Common.SQLParameter("@CollectionTime", DateTime.ParseExact(obObj.CollectionTime,"HH:mm", System.Globalization.CultureInfo.InvariantCulture)));
                    objPL.Add(new Database.Common.SQLParameter("@BillID",obObj.BillID));
                    objPL.Add(new Database.Common.SQLParameter("@ContainerNo", obObj.ContainerNo));
                    objPL.Add(new Database.Common.SQLParameter("@ContainerRemark", obObj.ContainerRemark));
                    objPL.Add(new Database.Common.SQLParameter("@IsLabTransfer", obObj.IsLabTransfer));
                    objPL.Add(new Database.Common.SQLParameter("@IsSampleCollect", obObj.IsSampleCollect));
                    // A stored SCID above 0 marks an existing row: Action "R" sends "R", and any
                    // other Action sends "U". An SCID of 0 or less always sends "I", whatever
                    // Action was. So a row with SCID 12 and Action "X" is sent as "U".
                    if (OALL[i].SCID > 0)
                        if(Action=="R")
                        objPL.Add(new Database.Common.SQLParameter("@Action", "R"));
                        else
                            objPL.Add(new Database.Common.SQLParameter("@Action", "U"));
                    else objPL.Add(new Database.Common.SQLParameter("@Action", "I"));
                    objPL.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                    Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(SPName, objPL, 0);
                    // After the procedure call, the four chosen doctor IDs are written onto that
                    // order. DID1 goes to CondDoctorID, DID2 to Cond1DoctorID, DID3 to
                    // Cond2DoctorID and DID4 to Cond3DoctorID. Each ID is converted to text and
                    // quote-doubled first.
                    VeltaVex.AlertMessage.Insert("update Bill_OrderDetail set CondDoctorID='" + SafeSql(Convert.ToString(obObj.DID1)) + "',  Cond1DoctorID='" + SafeSql(Convert.ToString(obObj.DID2)) + "',  Cond2DoctorID='" + SafeSql(Convert.ToString(obObj.DID3)) + "',  Cond3DoctorID='" + SafeSql(Convert.ToString(obObj.DID4)) + "' where OrderID='" + OALL[i].OrderID + "'", out MsgOut);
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
        /// Loads every View_SampleReceiving row for one bill and sample, highest OrderID first. It
        /// also stores the result in Session["ReceivingSample"] for AddSampleCollection to save.
        /// BillID and SampleID are ints, so only digits are concatenated into the SQL. The session
        /// is written only on success; after an exception the partial list is returned, and any
        /// earlier session list stays in place.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static LabourtaryDetailList BindSampleDetail(int BillID, int SampleID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            LabourtaryDetailList objS = new LabourtaryDetailList();
            try
            {
                string query = "select * from View_SampleReceiving with (nolock) where BillID='" + BillID.ToString() + "' and SampleID='" + SampleID + "'  order by orderid desc";
                // Counts the distinct Container values for the same bill and sample. Rows with
                // containers A, A and B give 2.
                DataTable dtCont = VeltaVex.AlertMessage.FillDataTable("select distinct Container from View_SampleReceiving with (nolock)  where BillID='" + BillID.ToString() + "' and SampleID='" + SampleID + "' ");                
                DataTable dtBookingList = VeltaVex.AlertMessage.FillDataTable(query);
                for (int i = 0; i < dtBookingList.Rows.Count; i++)
                {
                    LabourtaryDetail objLD = new LabourtaryDetail();
                    objLD.BillID = Convert.ToInt32(dtBookingList.Rows[i]["BillID"]);
                    objLD.SCID = Convert.ToInt32(dtBookingList.Rows[i]["SCID"]);
                    objLD.OrderID = Convert.ToInt32(dtBookingList.Rows[i]["OrderID"]);
                    objLD.SampleID = Convert.ToInt32(dtBookingList.Rows[i]["SampleID"]);
                    objLD.SampleNo = dtBookingList.Rows[i]["SampleNo"].ToString();
                    objLD.PatientName = dtBookingList.Rows[i]["PatientName"].ToString();
                    objLD.TestCode = dtBookingList.Rows[i]["TestCode"].ToString();
                    objLD.TestName = dtBookingList.Rows[i]["TestName"].ToString();
                    objLD.UHID = dtBookingList.Rows[i]["UHID"].ToString();
                    objLD.Mobile = dtBookingList.Rows[i]["Mobile"].ToString();
                    objLD.EmailID = dtBookingList.Rows[i]["EmailID"].ToString();
                    objLD.OrderNo = dtBookingList.Rows[i]["OrderNo"].ToString();
                    objLD.Received = Convert.ToBoolean(dtBookingList.Rows[i]["Received"]);
                    objLD.Rejected = Convert.ToBoolean(dtBookingList.Rows[i]["Rejected"]);
                    objLD.RejectedDetail = dtBookingList.Rows[i]["RejectedDetail"].ToString();
                    objLD.RejectedAt = dtBookingList.Rows[i]["RejectedByUser"].ToString();
                    objLD.ReceivedDate = dtBookingList.Rows[i]["ReceivedDate"].ToString();
                    objLD.CollectionDate = dtBookingList.Rows[i]["CollectionDate"].ToString();
                    objLD.SampleName = dtBookingList.Rows[i]["SampleName"].ToString();
                    objLD.CentreName = dtBookingList.Rows[i]["CentreName"].ToString();
                    objLD.CentreCode = dtBookingList.Rows[i]["Code"].ToString();
                    objLD.Container = dtBookingList.Rows[i]["Container"].ToString();
                    // Every row gets the same ContainerNo, the number of distinct containers, not
                    // a value from its own row.
                    objLD.ContainerNo = dtCont.Rows.Count.ToString();
                    objS.Add(objLD);
                }
                // Replaces any list from an earlier call, so a save always uses the bill and
                // sample that were bound last.
                HttpContext.Current.Session["ReceivingSample"] = objS;
                return objS;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return objS;
            }

        }
        /// <summary>
        /// Type "B" renders the text as a barcode; any other type renders a QR code. The image
        /// bytes are returned as a PNG data URL, and any exception gives an empty string. Unlike
        /// the other web methods, this one makes no session check.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string Barcode(int Number,string type,string barcode)
        {
            try
            {
                byte[] QRCode;
                if(type=="B")
                    QRCode = Common.GlobalMethods.CreateBarcode(barcode);
                else
                    QRCode = Common.GlobalMethods.CreateQRCode(barcode);
                // The base64 PNG wrapped in a data: URL can be put straight into an img src on the
                // client, with no second request.
                string imreBase64Data = Convert.ToBase64String(QRCode);
                string imgDataURL = string.Format("data:image/png;base64,{0}", imreBase64Data);
                return imgDataURL;
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
