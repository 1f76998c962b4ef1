/*
 * Serves a page for maintaining lab investigation profiles, where a profile is a LabMaster_Test
 * row flagged IsProfile that groups other, non-profile tests. Page_Load checks the session, copies
 * the caller's navigation permissions into hidden fields and clears the session key
 * "ProfileTestList". That key then holds the working list of member tests, which the static web
 * methods share: GetProfileInvestigation and DeleteRow edit it, CheckTestIDExist stops a test
 * being added twice, GetInvestigationByID replaces it with a stored profile's members, and
 * ItemClear empties it. Save reads the list and passes it to SaveInvestigation or
 * UpdateInvestigation, which send the profile row and its member rows to the database in one
 * ExecuteNonQuery call.
 */
using AppCode.BO;
using Common;
using Database.Common;
using Security.BusinessLogic.UserAccess;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using VeltaVex;

namespace SelriNo.Navigation.Labourtary
{
    /// <summary>
    /// Code-behind whose page instance is used only while the page loads; every other method is
    /// static and shares state across calls through the session list and the database.
    /// </summary>
    public class InvestigationProfile : Page
    {
        protected HiddenField hdftestid;
        /// <summary>
        /// These four fields receive the string form of the P_Save, P_Update, P_Delete and P_Print
        /// columns for the client. Save and DeleteProfileByID recheck the save, update and delete
        /// rights on the server through UserSession.HasRight.
        /// </summary>
        protected HiddenField hdfadd;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;

        protected void Page_Load(object sender, EventArgs e)
        {
            // This check sits before the try block, so a missing session goes to the start page
            // rather than to the access-denied anchor. The one-argument Redirect ends the
            // response, so nothing below it runs.
            if (!GlobalProperties.SessionView()) Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            try
            {
                // The Navigation query value is decoded and then narrowed with Convert.ToInt16. A
                // missing parameter, a value that fails to decode or parse, or one outside
                // -32768..32767 throws, and the catch below sends the user to the access-denied
                // anchor.
                int NavigationID = Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));
                DataTable permissionDetail;
                // Users of type 0 get the rights stored against their role; any other type gets
                // the rights stored against its own user ID.
                if (GlobalProperties.UserLogin.UserType == 0) permissionDetail = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationID + " and RoleID=" + GlobalProperties.UserLogin.RoleID);
                else permissionDetail = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationID + " and UserID=" + GlobalProperties.UserLogin.UserID);

                // If no permission row matches, SetPermissionDetail throws and the catch denies
                // access, so a matching row in View_NavigationPermission is what lets the page
                // open at all.
                this.SetPermissionDetail(permissionDetail);
                // The list is cleared on every load, postbacks included, so a freshly opened page
                // never shows member tests left over from an earlier profile in the same session.
                HttpContext.Current.Session["ProfileTestList"] = null;
            }
            catch (Exception)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Copies the four permission columns of the first row into the hidden fields and ignores
        /// any further rows. An empty table or a missing column throws; the error is logged and
        /// rethrown so Page_Load can redirect to the access-denied anchor.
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
        /// Returns the option list for the drop-down named by BindFor. The group, machine and
        /// sample lists hold only active, undeleted rows and start with a "Choose" entry whose ID
        /// is 0, so a stored 0 means nothing was picked. An unknown BindFor, an invalid session or
        /// any error returns null.
        /// </summary>
        [WebMethod]
        public static object BindComboBox(string BindFor, string status)
        {
            if (!UserSession.CheckSession()) return null;
            try
            {
                if (BindFor == "ddlgroup")
                {
                    GroupInfoDetailList lstGroupInfoDetailList = new GroupInfoDetailList();
                    String sqlCmd = "select * from Master_GroupDetail with (nolock) where Active=1 and Deleted=0";
                    DataTable _objDataTable = AlertMessage.FillDataTable(sqlCmd);
                    for (int i = 0; i < _objDataTable.Rows.Count; i++)
                    {
                        var _objGroupInfoDetail = new GroupInfoDetail();
                        _objGroupInfoDetail.GroupID = Convert.ToInt32(_objDataTable.Rows[i]["GroupID"]);
                        _objGroupInfoDetail.Groupname = (_objDataTable.Rows[i]["Groupname"]).ToString();
                        lstGroupInfoDetailList.Add(_objGroupInfoDetail);
                    }
                    // The placeholder is inserted at index 0 after the loop so that it sits above
                    // all database rows.
                    var objGroupInfoDetail = new GroupInfoDetail();
                    objGroupInfoDetail.GroupID = 0;
                    objGroupInfoDetail.Groupname = "Choose";
                    lstGroupInfoDetailList.Insert(0, objGroupInfoDetail);
                    return lstGroupInfoDetailList;
                }
                // The machine and sample branches follow the same pattern as the group branch,
                // each reading its own table.
                if (BindFor == "ddlmachine")
                {
                    MachineInfoList lstmachineInfoList = new MachineInfoList();
                    String sqlCmd = "select * from Machine_Machinedetail with (nolock) where Deleted=0 and active=1";
                    DataTable _objMachineTable = AlertMessage.FillDataTable(sqlCmd);
                    for (int i = 0; i < _objMachineTable.Rows.Count; i++)
                    {
                        var _objMachineInfo = new MachineInfo();
                        _objMachineInfo.MachineID = Convert.ToInt32(_objMachineTable.Rows[i]["MachineID"]);
                        _objMachineInfo.MachineName = (_objMachineTable.Rows[i]["MachineName"]).ToString();
                        lstmachineInfoList.Add(_objMachineInfo);
                    }
                    var objMachineInfo = new MachineInfo();
                    objMachineInfo.MachineID = 0;
                    objMachineInfo.MachineName = "Choose";
                    lstmachineInfoList.Insert(0, objMachineInfo);
                    return lstmachineInfoList;
                }
                if (BindFor == "ddlsample")
                {
                    SampleInfoDetailList lstSampleInfoDetailList = new SampleInfoDetailList();
                    String sqlCmd = "select * from LabMaster_SampleDetail with (nolock)  where Deleted=0 and Active=1";
                    DataTable _objMachineTable = AlertMessage.FillDataTable(sqlCmd);
                    for (int i = 0; i < _objMachineTable.Rows.Count; i++)
                    {
                        var _objSampleInfo = new SampleInfoDetail();
                        _objSampleInfo.SampleID = Convert.ToInt32(_objMachineTable.Rows[i]["SampleID"]);
                        _objSampleInfo.SampleName = (_objMachineTable.Rows[i]["SampleName"]).ToString();
                        lstSampleInfoDetailList.Add(_objSampleInfo);
                    }
                    var objSampleInfo = new SampleInfoDetail();
                    objSampleInfo.SampleID = 0;
                    objSampleInfo.SampleName = "Choose";
                    lstSampleInfoDetailList.Insert(0, objSampleInfo);
                    return lstSampleInfoDetailList;
                }
                if (BindFor == "ddlreporttype")
                {
                    HeadDetailList lstHeadDetailList = new HeadDetailList();
                    // Here status is the HeadCode to match. Single quotes are doubled, so O'X
                    // becomes O''X inside the literal, and null is treated as an empty code.
                    String sqlCmd = "select * from View_HeadDetail with (nolock) where HeadCode='" + (status ?? "").Replace("'", "''") + "'";
                    DataTable _objMachineTable = AlertMessage.FillDataTable(sqlCmd);
                    for (int i = 0; i < _objMachineTable.Rows.Count; i++)
                    {
                        var _objHeadDetail = new HeadDetail();
                        _objHeadDetail.HeadDetailID = Convert.ToInt32(_objMachineTable.Rows[i]["HeadDetailID"]);
                        _objHeadDetail.HeadDetailName = (_objMachineTable.Rows[i]["HeadDetailName"]).ToString();
                        lstHeadDetailList.Add(_objHeadDetail);
                    }
                    // This list has no "Choose" entry, and a head code that matches nothing
                    // returns an empty list rather than null.
                    return lstHeadDetailList;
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
        /// Feeds an autocomplete with active, undeleted tests that are not themselves profiles, so
        /// a profile cannot be added as a member. Each entry has the form "name~id": a test named
        /// Glucose with ID 17 gives "Glucose~17", and the client must split on the tilde. A null or
        /// empty search text makes the pattern '%%', which matches every such test whose name is
        /// not null. No match returns an empty array.
        /// </summary>
        [WebMethod]
        public static string[] SearchInvestigation(string InvestigationDetail)
        {
            if (!UserSession.CheckSession()) return null;
            string InvestigationName = "";
            List<string> Result = new List<string>();
            System.Data.DataTable _objDataTable = new System.Data.DataTable();
            _objDataTable = AlertMessage.FillDataTable("select * from LabMaster_Test with (nolock) where deleted=0 and Active=1 and IsProfile=0 and TestName like'%" + (InvestigationDetail ?? "").Replace("'", "''") + "%'");
            if (_objDataTable.Rows.Count > 0)
            {
                for (int i = 0; i < _objDataTable.Rows.Count; i++)
                {
                    Result.Add(String.Format("{0}~{1}", _objDataTable.Rows[i]["TestName"].ToString(), _objDataTable.Rows[i]["TestID"].ToString()));
                }
            }
            return Result.ToArray();
        }

        /// <summary>
        /// Appends the chosen test to the session list and returns the whole list so the client can
        /// redraw it. A test already in the list makes the method return null and leaves the list
        /// unchanged; any error also returns null.
        /// </summary>
        [WebMethod]
        public static InvestigationItemInfoDetailList GetProfileInvestigation(int TestID)
        {
            if (!UserSession.CheckSession()) return null;
            try
            {
                if (CheckTestIDExist(TestID)) return null;
                // A missing session list starts as a new, empty one.
                var _objInvestigationItemInfoDetailList = (InvestigationItemInfoDetailList)HttpContext.Current.Session["ProfileTestList"] ?? new InvestigationItemInfoDetailList();
                var _objInvestigationItemInfo = new InvestigationItemInfoDetail();
                _objInvestigationItemInfo.TestID = TestID;
                // The name and the code are read with two separate single-value lookups on the
                // same row.
                _objInvestigationItemInfo.TestName = AlertMessage.Get_details("select TestName from LabMaster_Test with (nolock) where TestID=" + TestID + "");
                _objInvestigationItemInfo.TestCode = AlertMessage.Get_details("select TestCode from LabMaster_Test with (nolock) where TestID=" + TestID + "");
                // OrderNo is the list length before the insert, so session items are numbered from
                // 0 (the first gets 0, the second 1). The order actually stored is recomputed from
                // list position in SaveInvestigation and UpdateInvestigation.
                _objInvestigationItemInfo.OrderNo = _objInvestigationItemInfoDetailList.Count;
                // Inserting at index 0 of an empty list and at Count of a non-empty one both
                // append, so the new test always goes to the end.
                if (_objInvestigationItemInfoDetailList.Count == 0) _objInvestigationItemInfoDetailList.Insert(0, _objInvestigationItemInfo);
                else _objInvestigationItemInfoDetailList.Insert(_objInvestigationItemInfoDetailList.Count, _objInvestigationItemInfo);
                // Writing the list back is needed so that a list created here becomes the shared
                // session list.
                HttpContext.Current.Session["ProfileTestList"] = _objInvestigationItemInfoDetailList;
                return _objInvestigationItemInfoDetailList;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Handles both insert and update. A TestID of 0 means a new profile and needs the P_Save
        /// right; any other value needs P_Update. Without the right the method returns a message
        /// with an empty name and changes nothing.
        /// </summary>
        [WebMethod]
        public static MessageDetail Save(InvestigationInfoDetail obj)
        {
            if (!UserSession.CheckSession()) return null;
            var messageDetail = new MessageDetail();
            if (!UserSession.HasRight("Navigation/Labourtary/InvestigationProfile.aspx", obj.TestID == 0 ? "P_Save" : "P_Update"))
            {
                messageDetail.MessageName = "";
                return messageDetail;
            }
            try
            {
                // The member list comes from the session, not from the object the client sent, so
                // any TestItemList in the request is replaced. If the session list is null, the
                // Select calls below throw and the catch returns an empty message name.
                var _objInvestigationItemInfoDetailList = (InvestigationItemInfoDetailList)HttpContext.Current.Session["ProfileTestList"];
                obj.TestItemList = _objInvestigationItemInfoDetailList;
                // Builds comma-separated codes and IDs in list order: items (CBC, 5) and (LFT, 9)
                // give "CBC,LFT" and "5,9". TrimEnd drops the trailing comma that appears when the
                // last item's code is empty or null.
                String TestCodeList = String.Join(",", obj.TestItemList.Select(c => c.TestCode).ToList()).TrimEnd(',');
                String TestIDList = String.Join(",", obj.TestItemList.Select(c => c.TestID.ToString()).ToList()).TrimEnd(',');
                if (obj.TestID == 0)
                {
                    messageDetail.MessageID = SaveInvestigation(obj, TestCodeList, TestIDList);
                    // SaveInvestigation returns 0 when it fails, so only a positive new ID counts
                    // as saved.
                    messageDetail.MessageName = messageDetail.MessageID > 0 ? "Save Done" : "";
                }
                else
                {
                    messageDetail.MessageID = UpdateInvestigation(obj, TestCodeList, TestIDList);
                    // The update is always reported as done because UpdateInvestigation rethrows
                    // on failure, which sends control to the catch below instead.
                    messageDetail.MessageName = "Modify Done";
                }
                return messageDetail;
            }
            catch (Exception ex)
            {
                messageDetail.MessageName = "";
                GlobalMethods.WriteError(ex.Message);
                return messageDetail;
            }
        }

        public static int SaveInvestigation(InvestigationInfoDetail obj, string testcodelist, string testidlist)
        {
            var transactionQueryListParent = new TransactionQueryList();
            try
            {
                var transactionQuery = new TransactionQuery();
                transactionQuery.ProcedureName = "Pro_Investigation_InvestigationInfoDetail";
                // @TestID starts at 0 for a new profile, and the parent query runs with action
                // "I".
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@TestID", 0));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@TestCode", obj.TestCode));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@TestInitial", obj.TestInitial));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@TestName", obj.TestName));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@GroupID", obj.GroupID));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@MachineID", obj.MachineID));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@ReportDays", obj.ReportDays));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@OrderNo", obj.OrderNo));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@Comment", obj.Comment));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@Commenthtml", obj.Commenthtml));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@IsPrintComment", obj.IsPrintComment));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@SampleID", obj.SampleID));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@SpecialRpt", obj.SpecialRpt));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@NewPage", obj.NewPage));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@ShowInList", obj.ShowInList));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@TestWorksheet", obj.TestWorksheet));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@TestWorksheetRtf", obj.TestWorksheetRtf));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@TestFor", obj.TestFor));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@ReportType", obj.ReportType));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@DueDays", obj.DueDays));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@IsNabl", obj.IsNabl));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@IsBlank", obj.IsBlank));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@IsProfile", obj.IsProfile));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@IsHideLable", obj.IsHideLable));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@IsOutsource", obj.IsOutsource));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@Active", obj.Active));
                // @IsDiscount is sent as 0 whatever the object holds, here and in
                // UpdateInvestigation.
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@IsDiscount", 0));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@IsProcedure", obj.IsProcedure));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@TATTime", obj.TATTime));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@TATAlarm", obj.TATAlarm));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@LoginID", GlobalProperties.UserLogin.UserID));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@Action", "I"));
                // The children's ForeignKey entries refer to this key by its name, @TestID.
                transactionQuery.PrimaryKeyList.Add(new Key(keyName: "@TestID"));
                transactionQueryListParent.Add(transactionQuery);
                // QueryIndex stays 0 because the profile query is the first entry in the list and
                // every child refers back to it.
                Int32 QueryIndex = 0;
                // A null or empty member list still saves the profile row on its own.
                if (obj.TestItemList != null)
                {
                    if (obj.TestItemList.Count > 0)
                    {
                        for (int i = 0; i < obj.TestItemList.Count; i++)
                        {
                            var transactionQuerychild = new TransactionQuery();
                            transactionQuerychild.ProcedureName = "Pro_Investigation_ProfileItemdetail";
                            transactionQuerychild.SQLParameters.Add(new SQLParameter(parameterName: "@ProfileID", 0));
                            transactionQuerychild.SQLParameters.Add(new SQLParameter(parameterName: "@ProfileTestID", 0));
                            transactionQuerychild.ForeignKeyList.Add(new ForeignKey(foreignKeyName: "@ProfileTestID", primaryKeyName: "@TestID"));
                            // Member order is stored 1-based by list position, so the third item
                            // gets 3, whatever 0-based OrderNo the session held.
                            transactionQuerychild.SQLParameters.Add(new SQLParameter(parameterName: "@OrderNo", i + 1));
                            // Every child receives the complete ID list and code list, not only
                            // its own test.
                            transactionQuerychild.SQLParameters.Add(new SQLParameter(parameterName: "@TestIDList", testidlist));
                            transactionQuerychild.SQLParameters.Add(new SQLParameter(parameterName: "@TestList", testcodelist));
                            transactionQuerychild.SQLParameters.Add(new SQLParameter(parameterName: "@TestID", obj.TestItemList[i].TestID));
                            transactionQuerychild.SQLParameters.Add(new SQLParameter(parameterName: "@Action", "I"));
                            transactionQuerychild.PrimaryKeyQueryIndex = QueryIndex;
                            transactionQueryListParent.Add(transactionQuerychild);
                        }
                    }
                }
                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(transactionQueryListParent);
                // Index 0 is the profile query added first; its @TestID value after execution is
                // converted to int and returned.
                return Convert.ToInt32(transactionQueryListParent[0].SQLParameters.GetParameterByName("@TestID").ParameterValue);
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return 0;
            }
        }

        public static int UpdateInvestigation(InvestigationInfoDetail obj, string testcodelist, string testidlist)
        {
            var transactionQueryList = new TransactionQueryList();
            try
            {
                var transactionQuery = new TransactionQuery();
                transactionQuery.ProcedureName = "Pro_Investigation_InvestigationInfoDetail";
                // No primary key is declared here, unlike SaveInvestigation, because the profile's
                // ID is already known and is passed directly to every child.
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@TestID", obj.TestID));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@TestCode", obj.TestCode));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@TestInitial", obj.TestInitial));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@TestName", obj.TestName));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@GroupID", obj.GroupID));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@MachineID", obj.MachineID));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@ReportDays", obj.ReportDays));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@OrderNo", obj.OrderNo));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@Comment", obj.Comment));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@Commenthtml", obj.Commenthtml));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@IsPrintComment", obj.IsPrintComment));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@SampleID", obj.SampleID));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@SpecialRpt", obj.SpecialRpt));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@NewPage", obj.NewPage));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@ShowInList", obj.ShowInList));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@TestWorksheet", obj.TestWorksheet));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@TestWorksheetRtf", obj.TestWorksheetRtf));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@TestFor", obj.TestFor));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@ReportType", obj.ReportType));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@DueDays", obj.DueDays));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@IsNabl", obj.IsNabl));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@IsBlank", obj.IsBlank));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@IsProfile", obj.IsProfile));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@IsHideLable", obj.IsHideLable));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@IsOutsource", obj.IsOutsource));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@Active", obj.Active));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@IsDiscount", 0));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@IsProcedure", obj.IsProcedure));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@TATTime", obj.TATTime));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@TATAlarm", obj.TATAlarm));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@LoginID", GlobalProperties.UserLogin.UserID));
                transactionQuery.SQLParameters.Add(new SQLParameter(parameterName: "@Action", "U"));
                transactionQueryList.Add(transactionQuery);
                var transactionQueryDelete = new TransactionQuery();
                transactionQueryDelete.ProcedureName = "Pro_Investigation_ProfileItemdetail";
                // This call carries only @ProfileTestID and @Action, with no @ProfileID or
                // @TestID.
                transactionQueryDelete.SQLParameters.Add(new SQLParameter(parameterName: "@ProfileTestID", obj.TestID));
                transactionQueryDelete.SQLParameters.Add(new SQLParameter(parameterName: "@Action", "D"));
                transactionQueryList.Add(transactionQueryDelete);
                if (obj.TestItemList != null)
                {
                    if (obj.TestItemList.Count > 0)
                    {
                        for (int i = 0; i < obj.TestItemList.Count; i++)
                        {
                            var transactionQuerychild = new TransactionQuery();
                            transactionQuerychild.ProcedureName = "Pro_Investigation_ProfileItemdetail";
                            // TestItemID holds the stored ProfileID for members loaded by
                            // GetInvestigationByID. A positive value sends the member as an update
                            // of that row; otherwise it is sent as an insert.
                            transactionQuerychild.SQLParameters.Add(new SQLParameter(parameterName: "@ProfileID", obj.TestItemList[i].TestItemID));
                            transactionQuerychild.SQLParameters.Add(new SQLParameter(parameterName: "@ProfileTestID", obj.TestID));
                            // Order comes from position, 1-based, so members removed with
                            // DeleteRow leave no gaps in the stored order.
                            transactionQuerychild.SQLParameters.Add(new SQLParameter(parameterName: "@OrderNo", i + 1));
                            // Unlike inserts from SaveInvestigation, each member here sends its
                            // own ISN and ItemName as the list values, with null replaced by an
                            // empty string.
                            transactionQuerychild.SQLParameters.Add(new SQLParameter(parameterName: "@TestIDList", obj.TestItemList[i].ISN == null ? "" : obj.TestItemList[i].ISN));
                            transactionQuerychild.SQLParameters.Add(new SQLParameter(parameterName: "@TestList", obj.TestItemList[i].ItemName == null ? "" : obj.TestItemList[i].ItemName));
                            transactionQuerychild.SQLParameters.Add(new SQLParameter(parameterName: "@TestID", obj.TestItemList[i].TestID));
                            if (obj.TestItemList[i].TestItemID > 0)
                            {
                                transactionQuerychild.SQLParameters.Add(new SQLParameter(parameterName: "@Action", "U"));
                            }
                            else
                            {
                                transactionQuerychild.SQLParameters.Add(new SQLParameter(parameterName: "@Action", "I"));
                            }
                            transactionQueryList.Add(transactionQuerychild);
                        }
                    }
                }
                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(transactionQueryList);
                return obj.TestID;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Lists up to 50 undeleted profiles for the grid, filtered by a name substring. An empty
        /// string skips the filter. Null is not equal to "", so it takes the LIKE branch, becomes
        /// '%%' and matches every profile whose name is not null. On error the rows read so far are
        /// logged and returned.
        /// </summary>
        [WebMethod]
        public static InvestigationInfoDetailList GetInvestigationInfoDetail(string InvestigationDetail)
        {
            if (!UserSession.CheckSession()) return null;
            var _objInvestigationInfoDetailList = new InvestigationInfoDetailList();
            try
            {
                string sqlCmd = "";
                if (InvestigationDetail != "") sqlCmd = "select top 50 * from View_GridInvestigationInfoDetail with (nolock) where Deleted=0 and IsProfile=1 and TestName like '%" + (InvestigationDetail ?? "").Replace("'", "''") + "%'";
                else sqlCmd = "select top 50 * from View_GridInvestigationInfoDetail with (nolock) where Deleted=0 and IsProfile=1";

                DataTable _objDataTable = AlertMessage.FillDataTable(sqlCmd);
                // A NULL in any numeric or flag column makes Convert throw on DBNull, which ends
                // the loop and returns the partial list through the catch.
                for (int i = 0; i < _objDataTable.Rows.Count; i++)
                {
                    var _objInvestigationInfoDetail = new InvestigationInfoDetail();
                    _objInvestigationInfoDetail.TestID = Convert.ToInt32(_objDataTable.Rows[i]["TestID"]);
                    _objInvestigationInfoDetail.TestCode = _objDataTable.Rows[i]["TestCode"].ToString();
                    _objInvestigationInfoDetail.TestInitial = _objDataTable.Rows[i]["TestInitial"].ToString();
                    _objInvestigationInfoDetail.TestName = _objDataTable.Rows[i]["TestName"].ToString();
                    _objInvestigationInfoDetail.GroupID = Convert.ToInt32(_objDataTable.Rows[i]["GroupID"]);
                    _objInvestigationInfoDetail.MachineID = Convert.ToInt32(_objDataTable.Rows[i]["MachineID"]);
                    _objInvestigationInfoDetail.ReportDays = Convert.ToInt32(_objDataTable.Rows[i]["ReportDays"]);
                    _objInvestigationInfoDetail.OrderNo = Convert.ToInt32(_objDataTable.Rows[i]["OrderNo"]);
                    _objInvestigationInfoDetail.Comment = _objDataTable.Rows[i]["Comment"].ToString();
                    _objInvestigationInfoDetail.Commenthtml = _objDataTable.Rows[i]["Commenthtml"].ToString();
                    _objInvestigationInfoDetail.IsPrintComment = Convert.ToBoolean(_objDataTable.Rows[i]["IsPrintComment"]);
                    _objInvestigationInfoDetail.SampleID = Convert.ToInt32(_objDataTable.Rows[i]["SampleID"]);
                    _objInvestigationInfoDetail.SpecialRpt = _objDataTable.Rows[i]["SpecialRpt"].ToString();
                    _objInvestigationInfoDetail.NewPage = Convert.ToBoolean(_objDataTable.Rows[i]["NewPage"]);
                    _objInvestigationInfoDetail.ShowInList = Convert.ToBoolean(_objDataTable.Rows[i]["ShowInList"]);
                    _objInvestigationInfoDetail.TestWorksheet = _objDataTable.Rows[i]["TestWorksheet"].ToString();
                    _objInvestigationInfoDetail.TestWorksheetRtf = _objDataTable.Rows[i]["TestWorksheetRtf"].ToString();
                    _objInvestigationInfoDetail.TestFor = _objDataTable.Rows[i]["TestFor"].ToString();
                    _objInvestigationInfoDetail.ReportType = _objDataTable.Rows[i]["ReportType"].ToString();
                    _objInvestigationInfoDetail.DueDays = Convert.ToInt32(_objDataTable.Rows[i]["DueDays"]);
                    _objInvestigationInfoDetail.IsNabl = Convert.ToBoolean(_objDataTable.Rows[i]["IsNabl"]);
                    _objInvestigationInfoDetail.IsBlank = Convert.ToBoolean(_objDataTable.Rows[i]["IsBlank"]);
                    _objInvestigationInfoDetail.IsProfile = Convert.ToBoolean(_objDataTable.Rows[i]["IsProfile"]);
                    _objInvestigationInfoDetail.IsHideLable = Convert.ToBoolean(_objDataTable.Rows[i]["IsHideLable"]);
                    _objInvestigationInfoDetail.IsOutsource = Convert.ToBoolean(_objDataTable.Rows[i]["IsOutsource"]);
                    _objInvestigationInfoDetail.Active = Convert.ToBoolean(_objDataTable.Rows[i]["Active"]);
                    _objInvestigationInfoDetail.IsProcedure = Convert.ToBoolean(_objDataTable.Rows[i]["IsProcedure"]);
                    _objInvestigationInfoDetail.TATTime = _objDataTable.Rows[i]["TATTime"].ToString();
                    _objInvestigationInfoDetail.TATAlarm = _objDataTable.Rows[i]["TATAlarm"].ToString();
                    _objInvestigationInfoDetailList.Add(_objInvestigationInfoDetail);
                }
                return _objInvestigationInfoDetailList;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return _objInvestigationInfoDetailList;
            }
        }

        /// <summary>
        /// Empties the shared member list, for example before a new profile is started. It returns
        /// false only if setting the session value throws.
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
        /// Returns true when the session list already holds TestID; a missing list counts as empty.
        /// GetProfileInvestigation calls it before adding a test, and the client can also call it
        /// directly. An invalid session returns false, the same result as not found.
        /// </summary>
        [WebMethod]
        public static bool CheckTestIDExist(int TestID)
        {
            if (!UserSession.CheckSession()) return false;
            var exists = false;
            var _objInvestigationItemInfoDetailList = (InvestigationItemInfoDetailList)HttpContext.Current.Session["ProfileTestList"] ?? new InvestigationItemInfoDetailList();
            exists = _objInvestigationItemInfoDetailList.Any(w => w.TestID == TestID);
            return exists;
        }

        /// <summary>
        /// Loads one profile for editing through Pro_Investigation_ProfileInfoDetailByID, which
        /// must return two tables: the profile row first and its member rows second. The member
        /// rows become the new session list, so later adds, deletes and the Save call all work on
        /// this profile's members. On error the object filled so far is logged and returned, and
        /// the session stays as it was.
        /// </summary>
        [WebMethod]
        public static InvestigationInfoDetail GetInvestigationByID(int ID)
        {
            if (!UserSession.CheckSession()) return null;
            var _objInvestigationInfoDetail = new InvestigationInfoDetail();
            ParameterList collection = new ParameterList();
            try
            {
                string procedureName = "Pro_Investigation_ProfileInfoDetailByID";
                collection.Add(new SQLParameter("@TestID", ID));
                DataSet _objDataSet = Database.DatabaseHelper.ExecuteQuery.ExecuteDataSet(procedureName, collection);
                // If no profile row comes back, the header fields keep their defaults, but the
                // member table is still read.
                if (_objDataSet.Tables[0].Rows.Count > 0)
                {
                    _objInvestigationInfoDetail.TestID = Convert.ToInt32(_objDataSet.Tables[0].Rows[0]["TestID"]);
                    _objInvestigationInfoDetail.TestCode = _objDataSet.Tables[0].Rows[0]["TestCode"].ToString();
                    _objInvestigationInfoDetail.TestInitial = _objDataSet.Tables[0].Rows[0]["TestInitial"].ToString();
                    _objInvestigationInfoDetail.TestName = _objDataSet.Tables[0].Rows[0]["TestName"].ToString();
                    _objInvestigationInfoDetail.GroupID = Convert.ToInt32(_objDataSet.Tables[0].Rows[0]["GroupID"]);
                    _objInvestigationInfoDetail.MachineID = Convert.ToInt32(_objDataSet.Tables[0].Rows[0]["MachineID"]);
                    _objInvestigationInfoDetail.ReportDays = Convert.ToInt32(_objDataSet.Tables[0].Rows[0]["ReportDays"]);
                    _objInvestigationInfoDetail.OrderNo = Convert.ToInt32(_objDataSet.Tables[0].Rows[0]["OrderNo"]);
                    _objInvestigationInfoDetail.Comment = _objDataSet.Tables[0].Rows[0]["Comment"].ToString();
                    _objInvestigationInfoDetail.Commenthtml = _objDataSet.Tables[0].Rows[0]["Commenthtml"].ToString();
                    _objInvestigationInfoDetail.IsPrintComment = Convert.ToBoolean(_objDataSet.Tables[0].Rows[0]["IsPrintComment"]);
                    _objInvestigationInfoDetail.SampleID = Convert.ToInt32(_objDataSet.Tables[0].Rows[0]["SampleID"]);
                    _objInvestigationInfoDetail.SpecialRpt = _objDataSet.Tables[0].Rows[0]["SpecialRpt"].ToString();
                    _objInvestigationInfoDetail.NewPage = Convert.ToBoolean(_objDataSet.Tables[0].Rows[0]["NewPage"]);
                    _objInvestigationInfoDetail.ShowInList = Convert.ToBoolean(_objDataSet.Tables[0].Rows[0]["ShowInList"]);
                    _objInvestigationInfoDetail.TestWorksheet = _objDataSet.Tables[0].Rows[0]["TestWorksheet"].ToString();
                    _objInvestigationInfoDetail.TestWorksheetRtf = _objDataSet.Tables[0].Rows[0]["TestWorksheetRtf"].ToString();
                    _objInvestigationInfoDetail.TestFor = _objDataSet.Tables[0].Rows[0]["TestFor"].ToString();
                    _objInvestigationInfoDetail.ReportType = _objDataSet.Tables[0].Rows[0]["ReportType"].ToString();
                    _objInvestigationInfoDetail.DueDays = Convert.ToInt32(_objDataSet.Tables[0].Rows[0]["DueDays"]);
                    _objInvestigationInfoDetail.IsNabl = Convert.ToBoolean(_objDataSet.Tables[0].Rows[0]["IsNabl"]);
                    _objInvestigationInfoDetail.IsBlank = Convert.ToBoolean(_objDataSet.Tables[0].Rows[0]["IsBlank"]);
                    _objInvestigationInfoDetail.IsProfile = Convert.ToBoolean(_objDataSet.Tables[0].Rows[0]["IsProfile"]);
                    _objInvestigationInfoDetail.IsHideLable = Convert.ToBoolean(_objDataSet.Tables[0].Rows[0]["IsHideLable"]);
                    _objInvestigationInfoDetail.IsOutsource = Convert.ToBoolean(_objDataSet.Tables[0].Rows[0]["IsOutsource"]);
                    _objInvestigationInfoDetail.Active = Convert.ToBoolean(_objDataSet.Tables[0].Rows[0]["Active"]);
                    _objInvestigationInfoDetail.IsProcedure = Convert.ToBoolean(_objDataSet.Tables[0].Rows[0]["IsProcedure"]);
                    _objInvestigationInfoDetail.TATTime = _objDataSet.Tables[0].Rows[0]["TATTime"].ToString();
                    _objInvestigationInfoDetail.TATAlarm = _objDataSet.Tables[0].Rows[0]["TATAlarm"].ToString();
                }
                _objInvestigationInfoDetail.TestItemList = new InvestigationItemInfoDetailList();
                for (int i = 0; i < _objDataSet.Tables[1].Rows.Count; i++)
                {
                    // TestItem is reused as a holder for each row while the list keeps every item,
                    // so after the loop TestItem refers to the last member.
                    _objInvestigationInfoDetail.TestItem = new InvestigationItemInfoDetail();
                    // ProfileID goes into TestItemID, which UpdateInvestigation later checks to
                    // choose an update over an insert.
                    _objInvestigationInfoDetail.TestItem.TestItemID = Convert.ToInt32(_objDataSet.Tables[1].Rows[i]["ProfileID"]);
                    _objInvestigationInfoDetail.TestItem.ItemID = Convert.ToInt32(_objDataSet.Tables[1].Rows[i]["ProfileTestID"]);
                    _objInvestigationInfoDetail.TestItem.TestID = Convert.ToInt32(_objDataSet.Tables[1].Rows[i]["TestID"]);
                    _objInvestigationInfoDetail.TestItem.OrderNo = Convert.ToInt32(_objDataSet.Tables[1].Rows[i]["OrderNo"]);
                    _objInvestigationInfoDetail.TestItem.ISN = _objDataSet.Tables[1].Rows[i]["TestIDList"].ToString();
                    _objInvestigationInfoDetail.TestItem.ItemName = _objDataSet.Tables[1].Rows[i]["TestList"].ToString();
                    // Code and name come from two extra lookups per member, so a profile with n
                    // members costs 2n further queries.
                    _objInvestigationInfoDetail.TestItem.TestCode = AlertMessage.Get_details("select TestCode from LabMaster_Test with (nolock) where TestID=" + Convert.ToInt32(_objDataSet.Tables[1].Rows[i]["TestID"]) + "");
                    _objInvestigationInfoDetail.TestItem.TestName = AlertMessage.Get_details("select TestName from LabMaster_Test with (nolock) where TestID=" + Convert.ToInt32(_objDataSet.Tables[1].Rows[i]["TestID"]) + "");
                    _objInvestigationInfoDetail.TestItemList.Add(_objInvestigationInfoDetail.TestItem);
                }
                // This replaces any earlier list, including tests added before the profile was
                // opened.
                HttpContext.Current.Session["ProfileTestList"] = _objInvestigationInfoDetail.TestItemList;
                return _objInvestigationInfoDetail;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return _objInvestigationInfoDetail;
            }
        }

        /// <summary>
        /// Removes the member at the zero-based position RowIndex from the session list and returns
        /// "1". The remaining items keep their session OrderNo values; only the stored order is
        /// renumbered, at save time.
        /// </summary>
        [WebMethod]
        public static string DeleteRow(int RowIndex)
        {
            if (!UserSession.CheckSession()) return null;
            var _objInvestigationItemInfoDetailList = (InvestigationItemInfoDetailList)HttpContext.Current.Session["ProfileTestList"] ?? new InvestigationItemInfoDetailList();
            // This check comes first, so an empty or missing list returns "0" without touching the
            // session.
            if (_objInvestigationItemInfoDetailList.Count < 1) return "0";
            _objInvestigationItemInfoDetailList.RemoveAt(RowIndex);
            HttpContext.Current.Session["ProfileTestList"] = _objInvestigationItemInfoDetailList;
            return "1";
        }

        /// <summary>
        /// Soft-deletes a profile by setting Deleted, MAT and MBY on its LabMaster_Test row.
        /// Without P_Delete, a fresh MessageDetail is returned untouched. If any Bill_OrderDetail
        /// row uses this ID as its ItemID, the delete is refused with MessageID 0; otherwise the
        /// method returns MessageID 1. Errors are logged and return whatever message was set so
        /// far.
        /// </summary>
        [WebMethod]
        public static MessageDetail DeleteProfileByID(int ID)
        {
            if (!UserSession.CheckSession()) return null;
            var _objMessageDetail = new MessageDetail();
            if (!UserSession.HasRight("Navigation/Labourtary/InvestigationProfile.aspx", "P_Delete")) return _objMessageDetail;
            try
            {
                string outResult = "";
                // Any booking line for this ID blocks the delete, whatever the state of that
                // booking.
                string sqlcmd = "select * from Bill_OrderDetail with (nolock) where ItemID=" + ID + "";
                DataTable Billdt = AlertMessage.FillDataTable(sqlcmd);
                if (Billdt.Rows.Count > 0)
                {
                    _objMessageDetail.MessageID = 0;
                    _objMessageDetail.MessageName = "Investigation Use in Booking";
                }
                else
                {
                    // Only the profile row is flagged and its member rows are left as they are;
                    // GetInvestigationInfoDetail stops listing the profile because it filters on
                    // Deleted=0.
                    AlertMessage.Insert("update LabMaster_Test set Deleted=1,MAT=getdate(),MBY='" + GlobalProperties.UserLogin.UserID + "' where TestID=" + ID + "", out outResult);
                    _objMessageDetail.MessageID = 1;
                    _objMessageDetail.MessageName = "Work Done";
                }
                return _objMessageDetail;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return _objMessageDetail;
            }
        }
    }
}
