/*
 * Runs an ASP.NET page for defining investigation packages: a test record plus an ordered list of
 * member tests. Page_Load checks the session, looks up the user's permission row for this page,
 * copies the save/update/delete/print flags into hidden fields and clears the session-held member
 * list. Static page methods fill dropdowns, search tests and build that member list in
 * Session["ProfileTestList"] through GetProfileInvestigation, DeleteRow, ItemClear and
 * GetInvestigationByID. Save reads the same session list, not the posted one, and hands it to
 * SaveInvestigation or UpdateInvestigation. Each of those sends one TransactionQueryList of
 * stored-procedure calls, so the member list has to be built in the session before Save is called.
 */
using AppCode.BO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;


namespace LabMS.Navigation.Labourtary
{
    public partial class InvestigationPackage : System.Web.UI.Page
    {
        /// <summary>
        /// Runs on every request for the page. A missing session sends the user to Default.aspx;
        /// any failure while reading or applying permissions sends them to
        /// Default.aspx#AccessDenied instead.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // This check sits outside the try, so its redirect is not caught by the AccessDenied
            // handler below.
            if (!Common.GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            
            try
            {
                // The Navigation query value is decoded and converted to a 16-bit integer. A
                // missing parameter fails on ToString(), and a value above 32767 overflows; either
                // way the catch redirects to AccessDenied.
                int NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable dtauthority;
                // UserType 0 reads permissions by role; any other user type reads them by the
                // user's own ID.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                    dtauthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID);
                else
                    dtauthority = VeltaVex.AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID + " and UserID=" + Common.GlobalProperties.UserLogin.UserID);
                // Throws when the query returns no row, which is how a user with no permission
                // entry ends up at AccessDenied.
                SetPermissionDetail(dtauthority);
                // Clears the member list so a fresh page load does not carry items from an earlier
                // package into the next Save.
                Session["ProfileTestList"] = null;
            }
            catch (Exception)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }
        /// <summary>
        /// Copies the first row's P_Save, P_Update, P_Delete and P_Print values into hidden fields
        /// for the client script. With an empty table Rows[0] throws; the error is logged and
        /// rethrown so the caller can redirect.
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
        #region GetData

        /// <summary>
        /// Returns dropdown data for the control named in BindFor, which must be one of ddlgroup,
        /// ddlmachine, ddlsample or ddlreporttype. Any other name, a missing session, or a database
        /// error returns null, and errors are logged first.
        /// </summary>
        [WebMethod]
        public static object BindComboBox(string BindFor, string status)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            try
            {
                // Active, non-deleted groups. A placeholder "Choose" with ID 0 is added at index
                // 0, so two group rows come back as three entries with "Choose" first.
                if (BindFor == "ddlgroup")
                {
                    GroupInfoDetailList bk = new GroupInfoDetailList();
                    string strquery = "select * from Master_GroupDetail with (nolock) where Active=1 and Deleted=0";
                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(strquery);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        GroupInfoDetail data = new GroupInfoDetail();
                        data.GroupID = Convert.ToInt32(dt.Rows[i]["GroupID"]);
                        data.Groupname = dt.Rows[i]["Groupname"].ToString();
                        bk.Add(data);
                    }
                    GroupInfoDetail bkind = new GroupInfoDetail();
                    bkind.GroupID = 0;
                    bkind.Groupname = "Choose";
                    bk.Insert(0, bkind);
                    return bk;
                }
                else if (BindFor == "ddlmachine")
                {
                    // Same pattern for machines: active, non-deleted rows, then a "Choose" entry
                    // with ID 0 in front.
                    MachineInfoList bkm = new MachineInfoList();
                    string str = "select * from Machine_Machinedetail with (nolock) where Deleted=0 and active=1";
                    DataTable dtm = VeltaVex.AlertMessage.FillDataTable(str);
                    for (int i = 0; i < dtm.Rows.Count; i++)
                    {
                        MachineInfo data = new MachineInfo();
                        data.MachineID = Convert.ToInt32(dtm.Rows[i]["MachineID"]);
                        data.MachineName = dtm.Rows[i]["MachineName"].ToString();
                        bkm.Add(data);
                    }
                    MachineInfo ind = new MachineInfo();
                    ind.MachineID = 0;
                    ind.MachineName = "Choose";
                    bkm.Insert(0, ind);
                    return bkm;
                }
                else if (BindFor == "ddlsample")
                {
                    // Same pattern for sample types, with the "Choose" placeholder at index 0.
                    SampleInfoDetailList bks = new SampleInfoDetailList();
                    string str = "select * from LabMaster_SampleDetail with (nolock)  where Deleted=0 and Active=1";
                    DataTable dts = VeltaVex.AlertMessage.FillDataTable(str);
                    for (int i = 0; i < dts.Rows.Count; i++)
                    {
                        SampleInfoDetail data = new SampleInfoDetail();
                        data.SampleID = Convert.ToInt32(dts.Rows[i]["SampleID"]);
                        data.SampleName = dts.Rows[i]["SampleName"].ToString();
                        bks.Add(data);
                    }
                    SampleInfoDetail ind = new SampleInfoDetail();
                    ind.SampleID = 0;
                    ind.SampleName = "Choose";
                    bks.Insert(0, ind);
                    return bks;
                }
                else if (BindFor == "ddlreporttype")
                {
                    HeadDetailList lt = new HeadDetailList();
                    // status is used as the HeadCode filter. Null becomes an empty string and
                    // single quotes are doubled before the value is placed inside the quoted
                    // literal.
                    string str = "select * from View_HeadDetail with (nolock) where HeadCode='" + (status ?? "").Replace("'", "''") + "'";
                    DataTable dt = VeltaVex.AlertMessage.FillDataTable(str);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        HeadDetail data = new HeadDetail();
                        data.HeadDetailID = Convert.ToInt32(dt.Rows[i]["HeadDetailID"]);
                        data.HeadDetailName = dt.Rows[i]["HeadDetailName"].ToString();
                        lt.Add(data);

                    }
                    // This list has no "Choose" entry, unlike the other three, so the first real
                    // report type comes first.
                    return lt;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Feeds a test search box. Each match is returned as "TestName~TestID", for example
        /// "CBC~12", and the client splits it on the tilde. Only active, non-deleted plain tests
        /// match, so profiles and procedures are left out. There is no try/catch here, so a
        /// database error reaches the caller.
        /// </summary>
        [WebMethod]
        public static string[] SearchInvestigation(string InvestigationDetail)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return new string[0];
            List<string> kind_list = new List<string>();
            DataTable dt = new DataTable();
            // The term is wrapped in % for a contains match, with single quotes doubled. A null
            // term becomes "%%", which matches every non-null name.
            dt = VeltaVex.AlertMessage.FillDataTable("select * from LabMaster_Test with (nolock) where deleted=0 and Active=1 and IsProfile=0 and IsProcedure=0 and TestName like'%" + (InvestigationDetail ?? "").Replace("'", "''") + "%'");

            if (dt.Rows.Count > 0)
            {
                for (int sb = 0; sb < dt.Rows.Count; sb++)
                {
                    kind_list.Add(string.Format("{0}~{1}", dt.Rows[sb]["TestName"].ToString(), dt.Rows[sb]["TestID"].ToString()));
                }
            }



            return kind_list.ToArray();
        }
        /// <summary>
        /// Appends one test to the session member list and returns the whole list. It returns null
        /// when the test is already in the list, when there is no session, or on any error.
        /// </summary>
        [WebMethod]
        public static InvestigationItemInfoDetailList GetProfileInvestigation(int TestID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            try
            {
                // Duplicates are rejected by TestID through CheckTestIDExist, which reads the same
                // session list.
                if (CheckTestIDExist(TestID))
                    return null;
                InvestigationItemInfoDetailList tcond = (InvestigationItemInfoDetailList)HttpContext.Current.Session["ProfileTestList"] ?? new InvestigationItemInfoDetailList();
                InvestigationItemInfoDetail data = new InvestigationItemInfoDetail();
                data.TestID = TestID;
                // Name and code are fetched in two separate single-value lookups by TestID.
                data.TestName = VeltaVex.AlertMessage.Get_details("select TestName from LabMaster_Test with (nolock) where TestID=" + TestID);
                data.TestCode = VeltaVex.AlertMessage.Get_details("select TestCode from LabMaster_Test with (nolock) where TestID=" + TestID);
                // OrderNo is the count before the insert, so it is zero-based: the first item gets
                // 0 and the third gets 2.
                data.OrderNo = tcond.Count;
                // Both branches append. Inserting at index Count is the same as adding at the end.
                if (tcond.Count == 0)
                    tcond.Insert(0, data);
                else
                    tcond.Insert(tcond.Count, data);
                // Writes the list back to the session, which creates the list there the first time
                // a test is added.
                HttpContext.Current.Session["ProfileTestList"] = tcond;
                return tcond;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region Save
        /// <summary>
        /// Saves the package header and its members. TestID 0 means a new record and requires
        /// P_Save; any other value is an update and requires P_Update. A caller without the right
        /// gets a MessageDetail with an empty MessageName.
        /// </summary>
        [WebMethod]
        public static MessageDetail Save(InvestigationInfoDetail obj)
        {
            MessageDetail objmsg = new MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/Labourtary/InvestigationPackage_.aspx", obj.TestID == 0 ? "P_Save" : "P_Update"))
            {
                objmsg.MessageName = "";
                return objmsg;
            }
            try
            {

                // The member list always comes from the session. Any TestItemList the client
                // posted inside obj is replaced.
                InvestigationItemInfoDetailList tcond = (InvestigationItemInfoDetailList)HttpContext.Current.Session["ProfileTestList"];
                obj.TestItemList = tcond;

                // Builds comma-joined lists of member codes and IDs. Codes "A","B" with IDs 3 and
                // 7 give "A,B" and "3,7". TrimEnd drops a trailing comma, for example when the
                // last code is empty.
                string testcodelist = string.Join(",", obj.TestItemList.Select(c => c.TestCode).ToList()).TrimEnd(',');
                string testidlist = string.Join(",", obj.TestItemList.Select(c => c.TestID.ToString()).ToList()).TrimEnd(',');
                if (obj.TestID == 0)
                {
                    objmsg.MessageID = SaveInvestigation(obj, testcodelist, testidlist);
                    // SaveInvestigation returns 0 on failure, so "Save Done" is reported only when
                    // a positive new ID comes back.
                    objmsg.MessageName = objmsg.MessageID > 0 ? "Save Done" : "";
                }
                else
                {
                    // UpdateInvestigation rethrows its errors, so a failed update reaches the
                    // catch below and returns an empty MessageName. Reaching the next line means
                    // the update succeeded.
                    objmsg.MessageID = UpdateInvestigation(obj, testcodelist, testidlist);
                    objmsg.MessageName = "Modify Done";
                }
                return objmsg;
            }
            catch (Exception ex)
            {
                objmsg.MessageName = "";
                Common.GlobalMethods.WriteError(ex.Message);
                return objmsg;
            }
        }
        public static int SaveInvestigation(InvestigationInfoDetail obj, string testcodelist, string testidlist)
        {
            Database.Common.TransactionQueryList qur = new Database.Common.TransactionQueryList();
            try
            {

                Database.Common.TransactionQuery qur1 = new Database.Common.TransactionQuery();
                qur1.ProcedureName = "Pro_Investigation_InvestigationInfoDetail";

                // @TestID starts at 0 and is listed in PrimaryKeyList below. After ExecuteNonQuery
                // its value is read back as the new ID.
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@TestID", 0));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@TestCode", obj.TestCode));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@TestInitial", obj.TestInitial));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@TestName", obj.TestName));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@GroupID", obj.GroupID));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@MachineID", obj.MachineID));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@ReportDays", obj.ReportDays));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@OrderNo", obj.OrderNo));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@Comment", obj.Comment));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@Commenthtml", obj.Commenthtml));

                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@IsPrintComment", obj.IsPrintComment));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@SampleID", obj.SampleID));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@SpecialRpt", obj.SpecialRpt));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@NewPage", obj.NewPage));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@ShowInList", obj.ShowInList));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@TestWorksheet", obj.TestWorksheet));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@TestWorksheetRtf", obj.TestWorksheetRtf));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@TestFor", obj.TestFor));

                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@ReportType", obj.ReportType));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@DueDays", obj.DueDays));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@IsNabl", obj.IsNabl));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@IsBlank", obj.IsBlank));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@IsProfile", obj.IsProfile));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@IsHideLable", obj.IsHideLable));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@IsOutsource", obj.IsOutsource));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@Active", obj.Active));
                // @IsDiscount is always sent as 0, whatever the client posted.
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@IsDiscount", 0));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@IsProcedure", obj.IsProcedure));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@TATTime", obj.TATTime));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@TATAlarm", obj.TATAlarm));

                // The acting user is taken from the login session, not from obj.
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@Action", "I"));
                qur1.PrimaryKeyList.Add(new Database.Common.Key("@TestID"));

                // The header must be at index 0. Every member query below refers to it through
                // PrimaryKeyQueryIndex, and the return value is read from qur[0].
                qur.Add(qur1);
                // j is never changed, so every member query points at query 0, the header.
                int j = 0;
                if (obj.TestItemList != null && obj.TestItemList.Count > 0)
                {
                    for (int i = 0; i < obj.TestItemList.Count; i++)
                    {
                        Database.Common.TransactionQuery qur2 = new Database.Common.TransactionQuery();
                        qur2.ProcedureName = "Pro_Investigation_ProfileItemdetail";
                        qur2.SQLParameters.Add(new Database.Common.SQLParameter("@ProfileID", 0));
                        qur2.SQLParameters.Add(new Database.Common.SQLParameter("@ProfileTestID", 0));
                        // Pairs the member's @ProfileTestID with the header's @TestID key, so
                        // members are written against the new record's ID instead of the 0 placed
                        // here.
                        qur2.ForeignKeyList.Add(new Database.Common.ForeignKey("@ProfileTestID", "@TestID"));
                        // The stored order is one-based by list position, so the third item gets
                        // 3. The zero-based OrderNo set in GetProfileInvestigation is not sent.
                        qur2.SQLParameters.Add(new Database.Common.SQLParameter("@OrderNo", i + 1));
                        // Every member row receives the same full ID and code lists built in Save.
                        qur2.SQLParameters.Add(new Database.Common.SQLParameter("@TestIDList", testidlist));
                        qur2.SQLParameters.Add(new Database.Common.SQLParameter("@TestList", testcodelist));
                        qur2.SQLParameters.Add(new Database.Common.SQLParameter("@TestID", obj.TestItemList[i].TestID));
                        qur2.SQLParameters.Add(new Database.Common.SQLParameter("@Action", "I"));
                        qur2.PrimaryKeyQueryIndex = j;
                        qur.Add(qur2);
                    }
                }

                // All queued calls go through a single ExecuteNonQuery on the whole list.
                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(qur);
                return Convert.ToInt32(qur[0].SQLParameters.GetParameterByName("@TestID").ParameterValue);
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Updates an existing package in one batch. It sends the header with Action U, then a D
        /// call for the profile, then one call per session member. It returns obj.TestID unchanged
        /// and rethrows any error so that Save reports the failure.
        /// </summary>
        public static int UpdateInvestigation(InvestigationInfoDetail obj, string testcodelist, string testidlist)
        {
            Database.Common.TransactionQueryList qur = new Database.Common.TransactionQueryList();
            try
            {
                Database.Common.TransactionQuery qur1 = new Database.Common.TransactionQuery();
                qur1.ProcedureName = "Pro_Investigation_InvestigationInfoDetail";
                

                // The real ID is sent here, unlike the insert path, so no key needs to be read
                // back.
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@TestID", obj.TestID));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@TestCode", obj.TestCode));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@TestInitial", obj.TestInitial));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@TestName", obj.TestName));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@GroupID", obj.GroupID));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@MachineID", obj.MachineID));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@ReportDays", obj.ReportDays));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@OrderNo", obj.OrderNo));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@Comment", obj.Comment));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@Commenthtml", obj.Commenthtml));

                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@IsPrintComment", obj.IsPrintComment));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@SampleID", obj.SampleID));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@SpecialRpt", obj.SpecialRpt));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@NewPage", obj.NewPage));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@ShowInList", obj.ShowInList));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@TestWorksheet", obj.TestWorksheet));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@TestWorksheetRtf", obj.TestWorksheetRtf));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@TestFor", obj.TestFor));

                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@ReportType", obj.ReportType));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@DueDays", obj.DueDays));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@IsNabl", obj.IsNabl));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@IsBlank", obj.IsBlank));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@IsProfile", obj.IsProfile));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@IsHideLable", obj.IsHideLable));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@IsOutsource", obj.IsOutsource));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@Active", obj.Active));
                // As with insert, @IsDiscount is always 0.
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@IsDiscount", 0));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@IsProcedure", obj.IsProcedure));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@TATTime", obj.TATTime));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@TATAlarm", obj.TATAlarm));

                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                qur1.SQLParameters.Add(new Database.Common.SQLParameter("@Action", "U"));

                qur.Add(qur1);
                Database.Common.TransactionQuery qurD = new Database.Common.TransactionQuery();
                qurD.ProcedureName = "Pro_Investigation_ProfileItemdetail";
                qurD.SQLParameters.Add(new Database.Common.SQLParameter("@ProfileTestID", obj.TestID));
                qurD.SQLParameters.Add(new Database.Common.SQLParameter("@Action", "D"));
                qur.Add(qurD);
                if (obj.TestItemList != null && obj.TestItemList.Count > 0)
                {
                    for (int i = 0; i < obj.TestItemList.Count; i++)
                    {
                        Database.Common.TransactionQuery qur2 = new Database.Common.TransactionQuery();
                        qur2.ProcedureName = "Pro_Investigation_ProfileItemdetail";
                        int itemID;
                        if (obj.TestItemList[i].TestItemID > 0)
                        {
                            itemID = obj.TestItemList[i].ItemID;
                        }
                        else
                        {
                            itemID = 0;
                        }
                        // TestItemID holds the ProfileID loaded by GetInvestigationByID. Items
                        // added during this session through GetProfileInvestigation do not set it
                        // and take the insert branch below.
                        qur2.SQLParameters.Add(new Database.Common.SQLParameter("@ProfileID", obj.TestItemList[i].TestItemID));
                        qur2.SQLParameters.Add(new Database.Common.SQLParameter("@ProfileTestID", obj.TestID));
                        qur2.SQLParameters.Add(new Database.Common.SQLParameter("@OrderNo", i + 1));
                        // ISN and ItemName carry the stored TestIDList and TestList values loaded
                        // by GetInvestigationByID. Null, as on newly added items, is sent as an
                        // empty string. This path does not use the joined lists from Save.
                        qur2.SQLParameters.Add(new Database.Common.SQLParameter("@TestIDList", obj.TestItemList[i].ISN == null ? "" : (object)obj.TestItemList[i].ISN));
                        qur2.SQLParameters.Add(new Database.Common.SQLParameter("@TestList", obj.TestItemList[i].ItemName == null ? "" : (object)obj.TestItemList[i].ItemName));
                        qur2.SQLParameters.Add(new Database.Common.SQLParameter("@TestID", obj.TestItemList[i].TestID));
                        // Rows loaded from the database are updated and new ones inserted. Two
                        // loaded rows plus one added row give the actions U, U, I.
                        if (obj.TestItemList[i].TestItemID > 0)
                        {

                            itemID = obj.TestItemList[i].ItemID;
                            qur2.SQLParameters.Add(new Database.Common.SQLParameter("@Action", "U"));
                        }
                        else
                        {
                            itemID = 0;
                            qur2.SQLParameters.Add(new Database.Common.SQLParameter("@Action", "I"));
                        }
                        qur.Add(qur2);
                    }
                }

                // The header, the delete and the member calls execute together as one list.
                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(qur);
                return obj.TestID ;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
        #region GetDetails
        /// <summary>
        /// Returns up to 50 non-deleted rows with IsProcedure=1 for the grid, optionally filtered
        /// by name. Only the empty string takes the unfiltered branch. Null goes to the filtered
        /// branch and becomes "%%", which matches any non-null name.
        /// </summary>
        [WebMethod]
        public static InvestigationInfoDetailList GetInvestigationInfoDetail(string InvestigationDetail)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            InvestigationInfoDetailList st = new InvestigationInfoDetailList();
            try
            {
                string str = "";
                if (InvestigationDetail != "")
                    str = "select top 50 * from View_GridInvestigationInfoDetail with (nolock) where Deleted=0 and IsProcedure=1 and TestName like '%" + (InvestigationDetail ?? "").Replace("'", "''") + "%'";
                else
                    str = "select top 50 * from View_GridInvestigationInfoDetail with (nolock) where Deleted=0 and IsProcedure=1";
                // Each column is converted with Convert.ToInt32 or Convert.ToBoolean, so a NULL
                // value throws. The catch then returns the rows converted up to that point.
                DataTable dt = VeltaVex.AlertMessage.FillDataTable(str);
                for (int i = 0; i < dt.Rows.Count; i++)
                {

                    InvestigationInfoDetail data = new InvestigationInfoDetail();
                    data.TestID = Convert.ToInt32(dt.Rows[i]["TestID"]);
                    data.TestCode = dt.Rows[i]["TestCode"].ToString();
                    data.TestInitial = dt.Rows[i]["TestInitial"].ToString();
                    data.TestName = dt.Rows[i]["TestName"].ToString();
                    data.GroupID = Convert.ToInt32(dt.Rows[i]["GroupID"]);
                    data.MachineID = Convert.ToInt32(dt.Rows[i]["MachineID"]);
                    data.ReportDays = Convert.ToInt32(dt.Rows[i]["ReportDays"]);
                    data.OrderNo = Convert.ToInt32(dt.Rows[i]["OrderNo"]);
                    data.Comment = dt.Rows[i]["Comment"].ToString();
                    data.Commenthtml = dt.Rows[i]["Commenthtml"].ToString();
                    data.IsPrintComment = Convert.ToBoolean(dt.Rows[i]["IsPrintComment"]);
                    data.SampleID = Convert.ToInt32(dt.Rows[i]["SampleID"]);
                    data.SpecialRpt = dt.Rows[i]["SpecialRpt"].ToString();
                    data.NewPage = Convert.ToBoolean(dt.Rows[i]["NewPage"]);
                    data.ShowInList = Convert.ToBoolean(dt.Rows[i]["ShowInList"]);
                    data.TestWorksheet = dt.Rows[i]["TestWorksheet"].ToString();
                    data.TestWorksheetRtf = dt.Rows[i]["TestWorksheetRtf"].ToString();
                    data.TestFor = dt.Rows[i]["TestFor"].ToString();
                    data.ReportType = dt.Rows[i]["ReportType"].ToString();
                    data.DueDays = Convert.ToInt32(dt.Rows[i]["DueDays"]);
                    data.IsNabl = Convert.ToBoolean(dt.Rows[i]["IsNabl"]);
                    data.IsBlank = Convert.ToBoolean(dt.Rows[i]["IsBlank"]);
                    data.IsProfile = Convert.ToBoolean(dt.Rows[i]["IsProfile"]);
                    data.IsHideLable = Convert.ToBoolean(dt.Rows[i]["IsHideLable"]);
                    data.IsOutsource = Convert.ToBoolean(dt.Rows[i]["IsOutsource"]);
                    data.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    data.IsProcedure = Convert.ToBoolean(dt.Rows[i]["IsProcedure"]);
                    data.TATTime = dt.Rows[i]["TATTime"].ToString();
                    data.TATAlarm = dt.Rows[i]["TATAlarm"].ToString();

                    st.Add(data);
                }
                return st;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return st;
            }


        }

        /// <summary>
        /// Empties the session member list so a new package starts with no members. This method
        /// does not check the session first.
        /// </summary>
        [WebMethod]
        public static bool ItemClear()
        {
            try
            {
                HttpContext.Current.Session["ProfileTestList"] = null;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reports whether TestID is already in the session member list. A missing list counts as
        /// empty and returns false, and a missing session also returns false.
        /// </summary>
        [WebMethod]
        public static bool CheckTestIDExist(int TestID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return false;
            bool cond = false;
            InvestigationItemInfoDetailList tcond = (InvestigationItemInfoDetailList)HttpContext.Current.Session["ProfileTestList"] ?? new InvestigationItemInfoDetailList();
            cond = tcond.Any(w => w.TestID == TestID);
            return cond;
        }
        /// <summary>
        /// Loads one package for editing. Table 0 of the procedure result is the header, of which
        /// only the first row is read, and table 1 holds the member rows. The member list is also
        /// stored in the session so that a later Save updates those items.
        /// </summary>
        [WebMethod]
        public static InvestigationInfoDetail GetInvestigationByID(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            InvestigationInfoDetail st = new InvestigationInfoDetail();
            Database.Common.ParameterList list = new Database.Common.ParameterList();
            try
            {
                string str = "Pro_Investigation_ProfileInfoDetailByID";
                list.Add(new Database.Common.SQLParameter("@TestID", ID));
                DataSet dt = Database.DatabaseHelper.ExecuteQuery.ExecuteDataSet(str, list);
                // With no header row, st keeps its default values, TestID included, and the member
                // table is still read.
                if (dt.Tables[0].Rows.Count > 0)
                {

                    st.TestID = Convert.ToInt32(dt.Tables[0].Rows[0]["TestID"]);
                    st.TestCode = dt.Tables[0].Rows[0]["TestCode"].ToString();
                    st.TestInitial = dt.Tables[0].Rows[0]["TestInitial"].ToString();
                    st.TestName = dt.Tables[0].Rows[0]["TestName"].ToString();
                    st.GroupID = Convert.ToInt32(dt.Tables[0].Rows[0]["GroupID"]);
                    st.MachineID = Convert.ToInt32(dt.Tables[0].Rows[0]["MachineID"]);
                    st.ReportDays = Convert.ToInt32(dt.Tables[0].Rows[0]["ReportDays"]);
                    st.OrderNo = Convert.ToInt32(dt.Tables[0].Rows[0]["OrderNo"]);
                    st.Comment = dt.Tables[0].Rows[0]["Comment"].ToString();
                    st.Commenthtml = dt.Tables[0].Rows[0]["Commenthtml"].ToString();
                    st.IsPrintComment = Convert.ToBoolean(dt.Tables[0].Rows[0]["IsPrintComment"]);
                    st.SampleID = Convert.ToInt32(dt.Tables[0].Rows[0]["SampleID"]);
                    st.SpecialRpt = dt.Tables[0].Rows[0]["SpecialRpt"].ToString();
                    st.NewPage = Convert.ToBoolean(dt.Tables[0].Rows[0]["NewPage"]);
                    st.ShowInList = Convert.ToBoolean(dt.Tables[0].Rows[0]["ShowInList"]);
                    st.TestWorksheet = dt.Tables[0].Rows[0]["TestWorksheet"].ToString();
                    st.TestWorksheetRtf = dt.Tables[0].Rows[0]["TestWorksheetRtf"].ToString();
                    st.TestFor = dt.Tables[0].Rows[0]["TestFor"].ToString();
                    st.ReportType = dt.Tables[0].Rows[0]["ReportType"].ToString();
                    st.DueDays = Convert.ToInt32(dt.Tables[0].Rows[0]["DueDays"]);
                    st.IsNabl = Convert.ToBoolean(dt.Tables[0].Rows[0]["IsNabl"]);
                    st.IsBlank = Convert.ToBoolean(dt.Tables[0].Rows[0]["IsBlank"]);
                    st.IsProfile = Convert.ToBoolean(dt.Tables[0].Rows[0]["IsProfile"]);
                    st.IsHideLable = Convert.ToBoolean(dt.Tables[0].Rows[0]["IsHideLable"]);
                    st.IsOutsource = Convert.ToBoolean(dt.Tables[0].Rows[0]["IsOutsource"]);
                    st.Active = Convert.ToBoolean(dt.Tables[0].Rows[0]["Active"]);
                    st.IsProcedure = Convert.ToBoolean(dt.Tables[0].Rows[0]["IsProcedure"]);
                    st.TATTime = dt.Tables[0].Rows[0]["TATTime"].ToString();
                    st.TATAlarm = dt.Tables[0].Rows[0]["TATAlarm"].ToString();

                }

                st.TestItemList = new InvestigationItemInfoDetailList();
                // A result with fewer than two tables throws here. The error is logged and st is
                // returned without changing the session list.
                for (int i = 0; i < dt.Tables[1].Rows.Count; i++)
                {
                    st.TestItem = new InvestigationItemInfoDetail();
                    // ProfileID becomes TestItemID, which UpdateInvestigation uses to choose U
                    // over I. ProfileTestID is kept as ItemID.
                    st.TestItem.TestItemID = Convert.ToInt32(dt.Tables[1].Rows[i]["ProfileID"]);
                    st.TestItem.ItemID = Convert.ToInt32(dt.Tables[1].Rows[i]["ProfileTestID"]);
                    st.TestItem.TestID = Convert.ToInt32(dt.Tables[1].Rows[i]["TestID"]);
                    st.TestItem.OrderNo = Convert.ToInt32(dt.Tables[1].Rows[i]["OrderNo"]);
                    st.TestItem.ISN = dt.Tables[1].Rows[i]["TestIDList"].ToString();
                    st.TestItem.ItemName = dt.Tables[1].Rows[i]["TestList"].ToString();
                    // Each member needs two more single-value lookups by TestID for its code and
                    // name, so n members cost 2n extra queries.
                    st.TestItem.TestCode = VeltaVex.AlertMessage.Get_details("select TestCode from LabMaster_Test with (nolock) where TestID=" + Convert.ToInt32(dt.Tables[1].Rows[i]["TestID"]));
                    st.TestItem.TestName = VeltaVex.AlertMessage.Get_details("select TestName from LabMaster_Test with (nolock) where TestID=" + Convert.ToInt32(dt.Tables[1].Rows[i]["TestID"]));
                    st.TestItemList.Add(st.TestItem);
                }
                // The session list is replaced only after every row has been read, so a failure
                // midway leaves the earlier list in place.
                HttpContext.Current.Session["ProfileTestList"] = st.TestItemList;
                return st;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return st;

            }
        }

        /// <summary>
        /// Removes the member at RowIndex, which is its position in the session list as last
        /// returned to the client. It returns "0" when the list is empty, "1" after a removal, and
        /// null without a session.
        /// </summary>
        [WebMethod]
        public static string DeleteRow(int RowIndex)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            InvestigationItemInfoDetailList tcond = (InvestigationItemInfoDetailList)HttpContext.Current.Session["ProfileTestList"] ?? new InvestigationItemInfoDetailList();
            if (tcond.Count < 1)
                return "0";
            tcond.RemoveAt(RowIndex);
            HttpContext.Current.Session["ProfileTestList"] = tcond;

            return "1";
        }

        /// <summary>
        /// Marks a package as deleted after checking for P_Delete. Without the right, it returns a
        /// MessageDetail with nothing set. A package referenced by any Bill_OrderDetail row is
        /// refused with MessageID 0.
        /// </summary>
        [WebMethod]
        public static MessageDetail DeleteProfileByID(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            MessageDetail objmsg = new MessageDetail();
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/Labourtary/InvestigationPackage_.aspx", "P_Delete"))
                return objmsg;
            try
            {
                string msg = "";

                //check exists booking
                string str1 = "select * from Bill_OrderDetail with (nolock) where ItemID=" + ID;
                // Any row in Bill_OrderDetail whose ItemID equals this ID blocks the delete.
                DataTable dt = VeltaVex.AlertMessage.FillDataTable(str1);
                if (dt.Rows.Count > 0)
                {
                    objmsg.MessageID = 0;
                    objmsg.MessageName = "Investigation Use in Booking";
                }
                else
                {
                    // This is a soft delete. It sets Deleted=1 and records the time and user in
                    // MAT and MBY, so the row drops out of every Deleted=0 query above while
                    // staying in the table. MessageID 1 is set once Insert returns, without
                    // reading msg.
                    VeltaVex.AlertMessage.Insert("update LabMaster_Test set Deleted=1,MAT=getdate(),MBY='" + Common.GlobalProperties.UserLogin.UserID + "' where TestID=" + ID, out msg);
                    objmsg.MessageID = 1;
                    objmsg.MessageName = "Work Done";
                }
                return objmsg;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return objmsg;
            }
        }
        #endregion
    }
}
