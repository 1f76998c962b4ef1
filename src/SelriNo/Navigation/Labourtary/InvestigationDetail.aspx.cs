/*
 * Serves a page for maintaining test definitions in LabMaster_Test and their item rows in
 * LabMaster_TestItem, along with item help texts and normal ranges. Page_Load checks the session
 * and the navigation permission, then writes the save, update, delete and print flags into hidden
 * fields. All other work is done by static methods, most of them web methods called from client
 * script. Session["TestItemList"] holds the working list of item rows: GetInvestigationByID fills
 * it, AddRow, DeleteRow and GetInvestigationItemDetail edit it by row index, and ItemClear,
 * EmptyRecord and every page load clear it. Save ignores the item list the client sends and writes
 * this session list instead. It passes new tests to SaveInvestigation and existing ones to
 * UpdateInvestigation, which queue stored procedure calls and run them in one ExecuteNonQuery
 * call, while most other methods run concatenated SQL through AlertMessage.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using AppCode.BO;
using Database;
using DatabaseHelper = Database.DatabaseHelper;
using Database.Common;
using System.Data.SqlClient;
using Common;
using VeltaVex;
using Security;
using UserAccess = Security.BusinessLogic.UserAccess;


namespace SelriNo.Navigation.Labourtary
{
    using BO = AppCode.BO;

    public partial class InvestigationDetail : System.Web.UI.Page
    {
        #region PageLoadEvent

        /// <summary>
        /// Runs on every request to the page, postbacks included. A request without a valid session
        /// is sent to the start page first. Otherwise the Navigation query value is decoded to a
        /// menu id and the matching permission row is loaded into the hidden fields. Any failure
        /// inside the try ends in the access-denied redirect. Examples are a missing Navigation
        /// value, a value that does not decode to a number, or no permission row.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The permission lookup below reads GlobalProperties.UserLogin, so the session check
            // has to come first.
            if (!GlobalProperties.SessionView())
                Response.Redirect(ResolveClientUrl("~/Default.aspx"));
            try
            {
                // Convert.ToInt16 limits the decoded menu id to the short range. A decoded value
                // above 32767 throws and leads to the access-denied redirect; the result is then
                // widened to int.
                int menuid = Convert.ToInt16(Encryption.Decode(Request.QueryString["Navigation"].ToString()));

                DataTable dtPermission;
                // UserType 0 looks permissions up by role, and any other user type looks them up
                // by the individual user id. Both queries read the same view, so
                // SetPermissionDetail sees the same columns either way.
                if (GlobalProperties.UserLogin.UserType == 0)
                {
                    dtPermission = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + menuid + " and RoleID=" + GlobalProperties.UserLogin.RoleID + "");
                }
                else
                {

                    dtPermission = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + menuid + " and UserID=" + GlobalProperties.UserLogin.UserID + "");
                }
                SetPermissionDetail(dtPermission);
                // Each page load starts with no item list in session, so rows edited on an earlier
                // visit do not carry into this one; GetInvestigationByID or AddRow create the next
                // list.
                Session["TestItemList"] = null;
            }
            catch (Exception)
            {
                // One target covers every failure in the try, so a bad link and a missing
                // permission row look the same to the user.
                Response.Redirect(ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Copies the four permission flags of the first row into hidden fields for client script
        /// to read; any rows beyond the first are ignored. An empty table makes Rows[0] throw, and
        /// the error is logged and rethrown so that Page_Load turns it into the access-denied
        /// redirect.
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
                GlobalMethods.WriteError("Error Code:IDSPD ----" + ex.Message);
                throw;
            }
        }
        #endregion

        #region ItemClear

        /// <summary>
        /// Drops the working item list from session, so the next AddRow, cell edit or Save starts
        /// from nothing. Unlike EmptyRecord it runs without the session check. It returns false
        /// only if touching the session throws.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static bool ItemClear()
        {
            try
            {
                HttpContext.Current.Session["TestItemList"] = null;
                return true;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError("Error Code:IDIC ----" + ex.Message);
                return false;
            }
        }

        #endregion

        #region GetInvestigationInfoDetail

        /// <summary>
        /// Lists non-profile tests for the grid. Detail "C" caps the result at 50 rows, and any
        /// other Detail value returns every match. Empty search text drops the name filter;
        /// otherwise TestName must contain the text anywhere, with single quotes doubled by
        /// EscapeSql. Null search text passes the != "" test, EscapeSql returns null, and the
        /// concatenation inserts nothing, which gives like '%%'.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static InvestigationInfoDetailList GetInvestigationInfoDetail(string InvestigationDetail, string Detail)
        {
            if (!UserAccess.UserSession.CheckSession()) return null;
            InvestigationInfoDetailList technicianList = new InvestigationInfoDetailList();
            try
            {
                string strQuery = "";

                // Any Detail other than exactly "C", null included, takes the unlimited branch.
                if (Detail == "C")
                {
                    if (InvestigationDetail != "")
                        strQuery = "select top 50 * from View_GridInvestigationInfoDetail with (nolock) where IsProfile=0 and TestName like '%" + EscapeSql(InvestigationDetail) + "%'";
                    else
                        strQuery = "select top 50 * from View_GridInvestigationInfoDetail with (nolock) where IsProfile=0";
                }
                else
                {
                    if (InvestigationDetail != "")
                        strQuery = "select * from View_GridInvestigationInfoDetail with (nolock) where IsProfile=0 and TestName like '%" + EscapeSql(InvestigationDetail) + "%'";
                    else
                        strQuery = "select * from View_GridInvestigationInfoDetail with (nolock) where IsProfile=0";
                }
                DataTable dt = AlertMessage.FillDataTable(strQuery);

                // Each view row becomes one InvestigationInfoDetail. Convert.ToInt32 and
                // Convert.ToBoolean throw on a DBNull column, and the catch then returns the rows
                // converted so far. The caller can therefore get a shorter list with no error
                // signal apart from the log entry.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    InvestigationInfoDetail obj = new InvestigationInfoDetail();
                    obj.TestID = Convert.ToInt32(dt.Rows[i]["TestID"]);
                    obj.TestCode = dt.Rows[i]["TestCode"].ToString();
                    obj.TestInitial = dt.Rows[i]["TestInitial"].ToString();
                    obj.TestName = dt.Rows[i]["TestName"].ToString();
                    obj.GroupName = dt.Rows[i]["GroupName"].ToString();
                    obj.DepartmentName = dt.Rows[i]["DepartmentName"].ToString();
                    obj.SampleName = dt.Rows[i]["SampleName"].ToString();
                    obj.MachineName = dt.Rows[i]["MachineName"].ToString();
                    obj.GroupID = Convert.ToInt32(dt.Rows[i]["GroupID"]);
                    obj.MachineID = Convert.ToInt32(dt.Rows[i]["MachineID"]);
                    obj.ReportDays = Convert.ToInt32(dt.Rows[i]["ReportDays"]);
                    obj.OrderNo = Convert.ToInt32(dt.Rows[i]["OrderNo"]);
                    obj.Comment = dt.Rows[i]["Comment"].ToString();
                    obj.Commenthtml = dt.Rows[i]["Commenthtml"].ToString();
                    obj.IsPrintComment = Convert.ToBoolean(dt.Rows[i]["IsPrintComment"]);
                    obj.SampleID = Convert.ToInt32(dt.Rows[i]["SampleID"]);
                    obj.SpecialRpt = dt.Rows[i]["SpecialRpt"].ToString();
                    obj.NewPage = Convert.ToBoolean(dt.Rows[i]["NewPage"]);
                    obj.ShowInList = Convert.ToBoolean(dt.Rows[i]["ShowInList"]);
                    obj.TestWorksheet = dt.Rows[i]["TestWorksheet"].ToString();
                    obj.TestWorksheetRtf = dt.Rows[i]["TestWorksheetRtf"].ToString();
                    obj.TestFor = dt.Rows[i]["TestFor"].ToString();
                    obj.ReportType = dt.Rows[i]["ReportType"].ToString();
                    obj.DueDays = Convert.ToInt32(dt.Rows[i]["DueDays"]);
                    obj.IsNabl = Convert.ToBoolean(dt.Rows[i]["IsNabl"]);
                    obj.IsBlank = Convert.ToBoolean(dt.Rows[i]["IsBlank"]);
                    obj.IsProfile = Convert.ToBoolean(dt.Rows[i]["IsProfile"]);
                    obj.IsHideLable = Convert.ToBoolean(dt.Rows[i]["IsHideLable"]);
                    obj.IsOutsource = Convert.ToBoolean(dt.Rows[i]["IsOutsource"]);
                    obj.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                    obj.IsProcedure = Convert.ToBoolean(dt.Rows[i]["IsProcedure"]);
                    obj.TATTime = dt.Rows[i]["TATTime"].ToString();
                    obj.TATAlarm = dt.Rows[i]["TATAlarm"].ToString();
                    technicianList.Add(obj);
                }
                return technicianList;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError("Error Code:IDGIID ----" + ex.Message);
                return technicianList;
            }
        }

        #endregion

        #region GetInvestigationByID

        /// <summary>
        /// Loads one test and its item rows through a stored procedure that returns two result
        /// sets: table 0 holds the test and table 1 its items. The item list is also stored in
        /// Session["TestItemList"], where it becomes the working copy that the row-editing methods
        /// change and that Save later writes back. Without a session the method returns null.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static InvestigationInfoDetail GetInvestigationByID(int ID)
        {
            if (!UserAccess.UserSession.CheckSession()) return null;
            InvestigationInfoDetail obj = new InvestigationInfoDetail();
            ParameterList param = new ParameterList();
            try
            {
                string SPName = "Pro_Investigation_InvestigationInfoDetailByID";
                param.Add(new SQLParameter("@TestID", ID));
                // Tables[1] is read even when Tables[0] is empty, so the procedure has to return
                // both result sets; a missing second table throws and lands in the catch.
                DataSet dset = DatabaseHelper.ExecuteQuery.ExecuteDataSet(SPName, param);

                // When no test row comes back, the returned object keeps its default values,
                // TestID included. Table 1 is still read and its items are still put in session.
                if (dset.Tables[0].Rows.Count > 0)
                {
                    obj.TestID = Convert.ToInt32(dset.Tables[0].Rows[0]["TestID"]);
                    obj.TestCode = dset.Tables[0].Rows[0]["TestCode"].ToString();
                    obj.TestInitial = dset.Tables[0].Rows[0]["TestInitial"].ToString();
                    obj.TestName = dset.Tables[0].Rows[0]["TestName"].ToString();
                    obj.GroupID = Convert.ToInt32(dset.Tables[0].Rows[0]["GroupID"]);
                    obj.MachineID = Convert.ToInt32(dset.Tables[0].Rows[0]["MachineID"]);
                    obj.ReportDays = Convert.ToInt32(dset.Tables[0].Rows[0]["ReportDays"]);
                    obj.OrderNo = Convert.ToInt32(dset.Tables[0].Rows[0]["OrderNo"]);
                    obj.Comment = dset.Tables[0].Rows[0]["Comment"].ToString();
                    obj.Commenthtml = dset.Tables[0].Rows[0]["Commenthtml"].ToString();
                    obj.IsPrintComment = Convert.ToBoolean(dset.Tables[0].Rows[0]["IsPrintComment"]);
                    obj.SampleID = Convert.ToInt32(dset.Tables[0].Rows[0]["SampleID"]);
                    obj.SpecialRpt = dset.Tables[0].Rows[0]["SpecialRpt"].ToString();
                    obj.NewPage = Convert.ToBoolean(dset.Tables[0].Rows[0]["NewPage"]);
                    obj.ShowInList = Convert.ToBoolean(dset.Tables[0].Rows[0]["ShowInList"]);
                    obj.TestWorksheet = dset.Tables[0].Rows[0]["TestWorksheet"].ToString();
                    obj.TestWorksheetRtf = dset.Tables[0].Rows[0]["TestWorksheetRtf"].ToString();
                    obj.TestFor = dset.Tables[0].Rows[0]["TestFor"].ToString();
                    obj.ReportType = dset.Tables[0].Rows[0]["ReportType"].ToString();
                    obj.DueDays = Convert.ToInt32(dset.Tables[0].Rows[0]["DueDays"]);
                    obj.IsNabl = Convert.ToBoolean(dset.Tables[0].Rows[0]["IsNabl"]);
                    obj.IsBlank = Convert.ToBoolean(dset.Tables[0].Rows[0]["IsBlank"]);
                    obj.IsProfile = Convert.ToBoolean(dset.Tables[0].Rows[0]["IsProfile"]);
                    obj.IsHideLable = Convert.ToBoolean(dset.Tables[0].Rows[0]["IsHideLable"]);
                    obj.IsOutsource = Convert.ToBoolean(dset.Tables[0].Rows[0]["IsOutsource"]);
                    obj.Active = Convert.ToBoolean(dset.Tables[0].Rows[0]["Active"]);
                    obj.IsProcedure = Convert.ToBoolean(dset.Tables[0].Rows[0]["IsProcedure"]);
                    obj.TATTime = dset.Tables[0].Rows[0]["TATTime"].ToString();
                    obj.TATAlarm = dset.Tables[0].Rows[0]["TATAlarm"].ToString();
                }

                // obj.TestItem serves as a scratch slot for each new item before it is added to
                // the list; after the loop it still refers to the last item read.
                obj.TestItemList = new InvestigationItemInfoDetailList();

                for (int i = 0; i < dset.Tables[1].Rows.Count; i++)
                {
                    obj.TestItem = new InvestigationItemInfoDetail();
                    obj.TestItem.TestItemID = Convert.ToInt32(dset.Tables[1].Rows[i]["TestItemID"]);
                    obj.TestItem.TestID = Convert.ToInt32(dset.Tables[1].Rows[i]["TestID"]);
                    obj.TestItem.ItemID = Convert.ToInt32(dset.Tables[1].Rows[i]["ItemID"]);
                    obj.TestItem.CopyID = Convert.ToInt32(dset.Tables[1].Rows[i]["CopyID"]);
                    obj.TestItem.CopyItemID = Convert.ToInt32(dset.Tables[1].Rows[i]["CopyItemID"]);
                    obj.TestItem.Method = dset.Tables[1].Rows[i]["Method"].ToString();
                    obj.TestItem.NormalExtra1 = dset.Tables[1].Rows[i]["NormalExtra1"].ToString();
                    obj.TestItem.NormalExtra2 = dset.Tables[1].Rows[i]["NormalExtra2"].ToString();
                    obj.TestItem.NormalExtra3 = dset.Tables[1].Rows[i]["NormalExtra3"].ToString();
                    obj.TestItem.NormalExtra4 = dset.Tables[1].Rows[i]["NormalExtra4"].ToString();
                    obj.TestItem.OrderNo = Convert.ToInt32(dset.Tables[1].Rows[i]["OrderNo"]);
                    obj.TestItem.ISN = dset.Tables[1].Rows[i]["ISN"].ToString();
                    obj.TestItem.ItemName = dset.Tables[1].Rows[i]["ItemName"].ToString();
                    obj.TestItem.Result = dset.Tables[1].Rows[i]["Result"].ToString();
                    obj.TestItem.Resulthtml = dset.Tables[1].Rows[i]["Resulthtml"].ToString();
                    obj.TestItem.IsDescriptive = Convert.ToBoolean(dset.Tables[1].Rows[i]["IsDescriptive"]);
                    obj.TestItem.IsFullLength = Convert.ToBoolean(dset.Tables[1].Rows[i]["IsFullLength"]);
                    obj.TestItem.Unit = dset.Tables[1].Rows[i]["Unit"].ToString();
                    obj.TestItem.NormalRange = dset.Tables[1].Rows[i]["NormalRange"].ToString();
                    obj.TestItem.NormalMale = dset.Tables[1].Rows[i]["NormalMale"].ToString();
                    obj.TestItem.NormalFemale = dset.Tables[1].Rows[i]["NormalFemale"].ToString();
                    obj.TestItem.Normal1 = dset.Tables[1].Rows[i]["Normal1"].ToString();
                    obj.TestItem.Normal6 = dset.Tables[1].Rows[i]["Normal6"].ToString();
                    obj.TestItem.Normal12 = dset.Tables[1].Rows[i]["Normal12"].ToString();
                    obj.TestItem.NormalQuater = dset.Tables[1].Rows[i]["NormalQuater"].ToString();
                    obj.TestItem.NormalDay = dset.Tables[1].Rows[i]["NormalDay"].ToString();
                    obj.TestItem.AlarmRange = dset.Tables[1].Rows[i]["AlarmRange"].ToString();
                    obj.TestItem.Formula = dset.Tables[1].Rows[i]["Formula"].ToString();
                    obj.TestItem.FormatResult = dset.Tables[1].Rows[i]["FormatResult"].ToString();
                    obj.TestItem.INTCode = dset.Tables[1].Rows[i]["INTCode"].ToString();
                    // DBNull converts to an empty string, so an empty flag column falls back to
                    // false instead of making Convert.ToBoolean throw. The same pattern repeats
                    // for the other style flags and IsDeleted.
                    obj.TestItem.IsHelp = Convert.ToBoolean(dset.Tables[1].Rows[i]["IsHelp"].ToString() == "" ? false : dset.Tables[1].Rows[i]["IsHelp"]);
                    obj.TestItem.IsBold = Convert.ToBoolean(dset.Tables[1].Rows[i]["IsBold"].ToString() == "" ? false : dset.Tables[1].Rows[i]["IsBold"]);
                    obj.TestItem.IsMethod = Convert.ToBoolean(dset.Tables[1].Rows[i]["IsMethod"].ToString() == "" ? false : dset.Tables[1].Rows[i]["IsMethod"]);
                    obj.TestItem.IsItalic = Convert.ToBoolean(dset.Tables[1].Rows[i]["IsItalic"].ToString() == "" ? false : dset.Tables[1].Rows[i]["IsItalic"]);
                    obj.TestItem.IsHeading = Convert.ToBoolean(dset.Tables[1].Rows[i]["IsHeading"].ToString() == "" ? false : dset.Tables[1].Rows[i]["IsHeading"]);
                    obj.TestItem.IsUnderLine = Convert.ToBoolean(dset.Tables[1].Rows[i]["IsUnderLine"].ToString() == "" ? false : dset.Tables[1].Rows[i]["IsUnderLine"]);
                    obj.TestItem.IsDeleted = Convert.ToBoolean(dset.Tables[1].Rows[i]["IsDeleted"].ToString() == "" ? false : dset.Tables[1].Rows[i]["IsDeleted"]);
                    // A missing DeleteUserID falls back to 1 rather than 0.
                    obj.TestItem.DeleteUserID = Convert.ToInt32(dset.Tables[1].Rows[i]["DeleteUserID"].ToString() == "" ? 1 : dset.Tables[1].Rows[i]["DeleteUserID"]);
                    obj.TestItem.HelpCode = dset.Tables[1].Rows[i]["HelpCode"].ToString();
                    obj.TestItem.TestCode = dset.Tables[1].Rows[i]["TestCode"].ToString();
                    obj.TestItemList.Add(obj.TestItem);
                }
                // Storing the list here ties the edit session to this test. AddRow, DeleteRow and
                // GetInvestigationItemDetail all index into this list by the row positions the
                // client passes, so the client grid and this list have to stay in the same order.
                HttpContext.Current.Session["TestItemList"] = obj.TestItemList;
                return obj;
            }
            catch (Exception ex)
            {
                // On error the partly filled object is returned, and the session list is left as
                // it was before the call, because the store above has not run.
                GlobalMethods.WriteError("Error Code:IDGIBI ----" + ex.Message);
                return obj;
            }
        }

        #endregion

        #region UpdateInvestigation

        /// <summary>
        /// Builds one stored procedure call with action "U" for the test and one call per item row,
        /// then runs the whole list in one ExecuteNonQuery call. Rows with a positive TestItemID
        /// are sent with action "U" and all other rows with "I". The method returns the incoming
        /// TestID, and errors are logged and rethrown so that Save can report them.
        /// </summary>
        public static int UpdateInvestigation(InvestigationInfoDetail obj)
        {
            TransactionQueryList queryList = new TransactionQueryList();
            try
            {
                TransactionQuery query = new TransactionQuery();
                query.ProcedureName = "Pro_Investigation_InvestigationInfoDetail";
                query.SQLParameters.Add(new SQLParameter("@TestID", obj.TestID));
                query.SQLParameters.Add(new SQLParameter("@TestCode", obj.TestCode));
                query.SQLParameters.Add(new SQLParameter("@TestInitial", obj.TestInitial));
                query.SQLParameters.Add(new SQLParameter("@TestName", obj.TestName));
                query.SQLParameters.Add(new SQLParameter("@GroupID", obj.GroupID));
                query.SQLParameters.Add(new SQLParameter("@MachineID", obj.MachineID));
                query.SQLParameters.Add(new SQLParameter("@ReportDays", obj.ReportDays));
                query.SQLParameters.Add(new SQLParameter("@OrderNo", obj.OrderNo));
                query.SQLParameters.Add(new SQLParameter("@Comment", obj.Comment));
                
                query.SQLParameters.Add(new SQLParameter("@Commenthtml", obj.Commenthtml));
                query.SQLParameters.Add(new SQLParameter("@IsPrintComment", obj.IsPrintComment));
                query.SQLParameters.Add(new SQLParameter("@SampleID", obj.SampleID));
                // A null SpecialRpt is sent as "0" here, while SaveInvestigation passes the value
                // as it is.
                query.SQLParameters.Add(new SQLParameter("@SpecialRpt", (obj.SpecialRpt == null ? "0" : obj.SpecialRpt)));
                query.SQLParameters.Add(new SQLParameter("@NewPage", obj.NewPage));
                
                query.SQLParameters.Add(new SQLParameter("@ShowInList", obj.ShowInList));
                query.SQLParameters.Add(new SQLParameter("@TestWorksheet", obj.TestWorksheet));
                query.SQLParameters.Add(new SQLParameter("@TestWorksheetRtf", obj.TestWorksheetRtf));
                query.SQLParameters.Add(new SQLParameter("@TestFor", obj.TestFor));
                query.SQLParameters.Add(new SQLParameter("@ReportType", obj.ReportType));
                query.SQLParameters.Add(new SQLParameter("@DueDays", obj.DueDays));
               
                query.SQLParameters.Add(new SQLParameter("@IsNabl", obj.IsNabl));
                query.SQLParameters.Add(new SQLParameter("@IsBlank", obj.IsBlank));
                query.SQLParameters.Add(new SQLParameter("@IsProfile", obj.IsProfile));
                query.SQLParameters.Add(new SQLParameter("@IsHideLable", obj.IsHideLable));
                
                query.SQLParameters.Add(new SQLParameter("@IsOutsource", obj.IsOutsource));
                query.SQLParameters.Add(new SQLParameter("@Active", obj.Active));
                query.SQLParameters.Add(new SQLParameter("@IsDiscount", obj.IsDiscount));
                query.SQLParameters.Add(new SQLParameter("@IsProcedure", obj.IsProcedure));               
                query.SQLParameters.Add(new SQLParameter("@TATTime", obj.TATTime));
                query.SQLParameters.Add(new SQLParameter("@TATAlarm", obj.TATAlarm));
                // @LoginID comes from the logged-in user, not from the object sent by the client.
                query.SQLParameters.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                query.SQLParameters.Add(new SQLParameter("@Action", "U"));

                queryList.Add(query);
              
                // A null or empty item list queues no item calls, so only the test row is sent.
                if (obj.TestItemList != null && obj.TestItemList.Count > 0)
                {
                    for (int i = 0; i < obj.TestItemList.Count; i++)
                    {
                        // The Result markers "{C}" and "{I}" carry the html body of a comment or
                        // an insert. The marker row's html is parked in Session["Comment"] or
                        // Session["Insert"] and the row's own fields are cleared; the parameter
                        // choice further down then restores the marker and html from session. Any
                        // other row resets both session keys and is sent with an empty Resulthtml
                        // and IsDescriptive false.
                        if (obj.TestItemList[i].Result == "{C}")
                        {
                            HttpContext.Current.Session["Comment"] = obj.TestItemList[i].Resulthtml.ToString();
                            obj.TestItemList[i].Result = "";
                            obj.TestItemList[i].Resulthtml = "";
                            obj.TestItemList[i].IsDescriptive = false;
                        }
                        else if (obj.TestItemList[i].Result == "{I}")
                        {
                            HttpContext.Current.Session["Insert"] = obj.TestItemList[i].Resulthtml.ToString();
                            obj.TestItemList[i].Result = "";
                            obj.TestItemList[i].Resulthtml = "";
                            obj.TestItemList[i].IsDescriptive = false;
                        }
                        else
                        {
                            HttpContext.Current.Session["Insert"] = "";
                            HttpContext.Current.Session["Comment"] = "";
                            obj.TestItemList[i].Result = obj.TestItemList[i].Result;
                            obj.TestItemList[i].Resulthtml = "";
                            obj.TestItemList[i].IsDescriptive = false;
                        }
                        
                        TransactionQuery query1 = new TransactionQuery();
                        query1.ProcedureName = "Pro_Investigation_InvestigationItemInfoDetail";
                        int ID;
                        // Existing rows, those with a positive TestItemID, keep their stored
                        // ItemID; new rows send 0.
                        if (obj.TestItemList[i].TestItemID > 0)
                        {
                            ID = obj.TestItemList[i].ItemID;
                        }
                        else
                        {
                            ID = 0;
                        }
                        query1.SQLParameters.Add(new SQLParameter("@TestItemID", obj.TestItemList[i].TestItemID));                       
                        query1.SQLParameters.Add(new SQLParameter("@TestID", obj.TestID));
                        query1.SQLParameters.Add(new SQLParameter("@ItemID", ID));
                        // Zero defaults for OrderNo, CopyID and CopyItemID become the 1-based row
                        // position. For example, the third row (i = 2) with OrderNo 0 is sent with
                        // OrderNo 3, and a row that already has OrderNo 7 keeps 7.
                        query1.SQLParameters.Add(new SQLParameter("@OrderNo", (obj.TestItemList[i].OrderNo == 0 ? i + 1 : obj.TestItemList[i].OrderNo)));
                        query1.SQLParameters.Add(new SQLParameter("@CopyID", (obj.TestItemList[i].CopyID == 0 ? i + 1 : obj.TestItemList[i].CopyID)));
                        query1.SQLParameters.Add(new SQLParameter("@CopyItemID", (obj.TestItemList[i].CopyItemID == 0 ? i + 1 : obj.TestItemList[i].CopyItemID)));
                    
                        query1.SQLParameters.Add(new SQLParameter("@ISN", (obj.TestItemList[i].ISN == null ? "" : obj.TestItemList[i].ISN)));
                        query1.SQLParameters.Add(new SQLParameter("@ItemName", (obj.TestItemList[i].ItemName == null ? "" : obj.TestItemList[i].ItemName)));

                        // Only the last row is checked for a parked comment, so only it can be
                        // written with "{C}". Every earlier row is checked for a parked insert and
                        // can be written with "{I}". In both cases IsDescriptive goes out as 1 and
                        // Resulthtml comes from session rather than from the row, whose html was
                        // cleared above.
                        if (i == obj.TestItemList.Count - 1)
                        {
                            if (HttpContext.Current.Session["Comment"] != null && HttpContext.Current.Session["Comment"].ToString() != "")
                            {
                                query1.SQLParameters.Add(new SQLParameter("@Result", "{C}"));
                                query1.SQLParameters.Add(new SQLParameter("@Resulthtml", HttpContext.Current.Session["Comment"].ToString()));
                                query1.SQLParameters.Add(new SQLParameter("@IsDescriptive", 1));
                            }
                            else
                            {

                                query1.SQLParameters.Add(new SQLParameter("@Result", (obj.TestItemList[i].Result == null ? "" : obj.TestItemList[i].Result)));
                                query1.SQLParameters.Add(new SQLParameter("@Resulthtml", (obj.TestItemList[i].Resulthtml == null ? "" : obj.TestItemList[i].Resulthtml)));
                                query1.SQLParameters.Add(new SQLParameter("@IsDescriptive", obj.TestItemList[i].IsDescriptive));
                            }
                        }
                        else
                        {
                            if (HttpContext.Current.Session["Insert"] != null && HttpContext.Current.Session["Insert"].ToString() != "")
                            {
                                query1.SQLParameters.Add(new SQLParameter("@Result", "{I}"));
                                query1.SQLParameters.Add(new SQLParameter("@Resulthtml", HttpContext.Current.Session["Insert"].ToString()));
                                query1.SQLParameters.Add(new SQLParameter("@IsDescriptive", 1));
                            }
                            else
                            {
                                query1.SQLParameters.Add(new SQLParameter("@Result", (obj.TestItemList[i].Result == null ? "" : obj.TestItemList[i].Result)));
                                query1.SQLParameters.Add(new SQLParameter("@Resulthtml", (obj.TestItemList[i].Resulthtml == null ? "" : obj.TestItemList[i].Resulthtml)));
                                query1.SQLParameters.Add(new SQLParameter("@IsDescriptive", obj.TestItemList[i].IsDescriptive));
                            }
                        }
                        
                        query1.SQLParameters.Add(new SQLParameter("@IsFullLength", obj.TestItemList[i].IsFullLength));

                        query1.SQLParameters.Add(new SQLParameter("@Unit", (obj.TestItemList[i].Unit == null ? "" : obj.TestItemList[i].Unit)));
                        query1.SQLParameters.Add(new SQLParameter("@NormalRange", (obj.TestItemList[i].NormalRange == null ? "" : obj.TestItemList[i].NormalRange)));
                        
                        query1.SQLParameters.Add(new SQLParameter("@NormalMale", (obj.TestItemList[i].NormalMale == null ? "" : obj.TestItemList[i].NormalMale)));
                        query1.SQLParameters.Add(new SQLParameter("@NormalFemale", (obj.TestItemList[i].NormalFemale == null ? "" : obj.TestItemList[i].NormalFemale)));

                        query1.SQLParameters.Add(new SQLParameter("@Normal1", (obj.TestItemList[i].Normal1 == null ? "" : obj.TestItemList[i].Normal1)));
                        query1.SQLParameters.Add(new SQLParameter("@Normal6", (obj.TestItemList[i].Normal6 == null ? "" : obj.TestItemList[i].Normal6)));
                        query1.SQLParameters.Add(new SQLParameter("@Normal12", (obj.TestItemList[i].Normal12 == null ? "" : obj.TestItemList[i].Normal12)));
                        query1.SQLParameters.Add(new SQLParameter("@NormalQuater", (obj.TestItemList[i].NormalQuater == null ? "" : obj.TestItemList[i].NormalQuater)));
                        query1.SQLParameters.Add(new SQLParameter("@NormalDay", (obj.TestItemList[i].NormalDay == null ? "" : obj.TestItemList[i].NormalDay)));
                        query1.SQLParameters.Add(new SQLParameter("@NormalExtra1", (obj.TestItemList[i].NormalExtra1 == null ? "" : obj.TestItemList[i].NormalExtra1)));
                        query1.SQLParameters.Add(new SQLParameter("@NormalExtra2", (obj.TestItemList[i].NormalExtra2 == null ? "" : obj.TestItemList[i].NormalExtra2)));
                        query1.SQLParameters.Add(new SQLParameter("@NormalExtra3", (obj.TestItemList[i].NormalExtra3 == null ? "" : obj.TestItemList[i].NormalExtra3)));
                        query1.SQLParameters.Add(new SQLParameter("@NormalExtra4", (obj.TestItemList[i].NormalExtra4 == null ? "" : obj.TestItemList[i].NormalExtra4)));

                        query1.SQLParameters.Add(new SQLParameter("@AlarmRange", (obj.TestItemList[i].AlarmRange == null ? "" : obj.TestItemList[i].AlarmRange)));
                        query1.SQLParameters.Add(new SQLParameter("@Formula", (obj.TestItemList[i].Formula == null ? "" : obj.TestItemList[i].Formula)));
                        query1.SQLParameters.Add(new SQLParameter("@FormatResult", (obj.TestItemList[i].FormatResult == null ? "" : obj.TestItemList[i].FormatResult)));
                        query1.SQLParameters.Add(new SQLParameter("@INTCode", (obj.TestItemList[i].INTCode == null ? "" : obj.TestItemList[i].INTCode)));

                        query1.SQLParameters.Add(new SQLParameter("@IsHelp", obj.TestItemList[i].IsHelp));
                        query1.SQLParameters.Add(new SQLParameter("@IsBold", obj.TestItemList[i].IsBold));
                        query1.SQLParameters.Add(new SQLParameter("@IsMethod", obj.TestItemList[i].IsMethod));
                        query1.SQLParameters.Add(new SQLParameter("@IsItalic", obj.TestItemList[i].IsItalic));
                        query1.SQLParameters.Add(new SQLParameter("@IsHeading", obj.TestItemList[i].IsHeading));
                        query1.SQLParameters.Add(new SQLParameter("@IsUnderLine", obj.TestItemList[i].IsUnderLine));

                        query1.SQLParameters.Add(new SQLParameter("@HelpCode", (obj.TestItemList[i].HelpCode == null ? "" : obj.TestItemList[i].HelpCode)));
                        query1.SQLParameters.Add(new SQLParameter("@TestCode", (obj.TestItemList[i].TestCode == null ? "" : obj.TestItemList[i].TestCode)));
                        query1.SQLParameters.Add(new SQLParameter("@Method", (obj.TestItemList[i].Method == null ? "" : obj.TestItemList[i].Method)));
                       


                        // The action follows the same TestItemID test used for @ItemID above: a
                        // positive id updates the stored row, and anything else inserts a new one.
                        if (obj.TestItemList[i].TestItemID > 0)
                        {
                            ID = obj.TestItemList[i].ItemID;
                            query1.SQLParameters.Add(new SQLParameter("@Action", "U"));
                        }
                        else
                        {

                            ID = 0;
                            query1.SQLParameters.Add(new SQLParameter("@Action", "I"));
                        }
                        queryList.Add(query1);
                    }
                }
                // All queued calls run through one ExecuteNonQuery call, in list order with the
                // test first and then the items.
                DatabaseHelper.ExecuteQuery.ExecuteNonQuery(queryList);
                return obj.TestID;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError("Error Code:IDUI ----" + ex.Message);
                throw;
            }
        }

#endregion

        #region Save

        /// <summary>
        /// Entry point for the client's save button. It checks the session, then the right that
        /// matches the action, then writes the test and the session item list. The returned message
        /// carries the test id and "Save Done" or "Modify Done"; a failure returns an empty
        /// MessageName. A missing session returns null even though a message object was already
        /// created.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static MessageDetail Save(InvestigationInfoDetail obj)
        {
            MessageDetail Obj = new MessageDetail();
            if (!UserAccess.UserSession.CheckSession()) return null;
            // The required right depends on the action: P_Save for a new test (TestID 0) and
            // P_Update for an existing one. A denial returns an empty MessageName with the default
            // MessageID, which is the same shape the catch returns on failure.
            if (!UserAccess.UserSession.HasRight("Navigation/Labourtary/InvestigationDetail.aspx", obj.TestID == 0 ? "P_Save" : "P_Update"))
            {
                Obj.MessageName = "";
                return Obj;
            }
            try
            {               
                // The item list sent by the client is replaced with the session copy. Item rows
                // therefore reach the database only through the list built by
                // GetInvestigationByID, AddRow and GetInvestigationItemDetail. When there is no
                // session list, obj.TestItemList becomes null and only the test row is written.
                InvestigationItemInfoDetailList ItemsList = (InvestigationItemInfoDetailList)HttpContext.Current.Session["TestItemList"];
                obj.TestItemList = ItemsList;

                if (obj.TestID == 0)
                {
                    // MessageID carries the test id: the value read back by SaveInvestigation for
                    // a new test, or the existing TestID for an update.
                    Obj.MessageID = SaveInvestigation(obj);
                    Obj.MessageName = "Save Done";
                }
                else
                {
                    Obj.MessageID = UpdateInvestigation(obj);
                    Obj.MessageName = "Modify Done";
                }
                return Obj;
            }
            catch (Exception ex)
            {
                Obj.MessageName = "";
                GlobalMethods.WriteError("Error Code:IDS ----" + ex.Message);
                return Obj;
            }
        }

        public static int SaveInvestigation(InvestigationInfoDetail obj)
        {
            TransactionQueryList queryList = new TransactionQueryList();
            try
            {
                TransactionQuery query = new TransactionQuery();
                query.ProcedureName = "Pro_Investigation_InvestigationInfoDetail";
                query.SQLParameters.Add(new SQLParameter("@TestID", 0));
                query.SQLParameters.Add(new SQLParameter("@TestCode", obj.TestCode));
                query.SQLParameters.Add(new SQLParameter("@TestInitial", obj.TestInitial));
                query.SQLParameters.Add(new SQLParameter("@TestName", obj.TestName));
                query.SQLParameters.Add(new SQLParameter("@GroupID", obj.GroupID));
                query.SQLParameters.Add(new SQLParameter("@MachineID", obj.MachineID));
                query.SQLParameters.Add(new SQLParameter("@ReportDays", obj.ReportDays));
                query.SQLParameters.Add(new SQLParameter("@OrderNo", obj.OrderNo));
                query.SQLParameters.Add(new SQLParameter("@Comment", obj.Comment));
                query.SQLParameters.Add(new SQLParameter("@Commenthtml", obj.Commenthtml));
                query.SQLParameters.Add(new SQLParameter("@IsPrintComment", obj.IsPrintComment));
                query.SQLParameters.Add(new SQLParameter("@SampleID", obj.SampleID));
                query.SQLParameters.Add(new SQLParameter("@SpecialRpt", obj.SpecialRpt));
                query.SQLParameters.Add(new SQLParameter("@NewPage", obj.NewPage));
                query.SQLParameters.Add(new SQLParameter("@ShowInList", obj.ShowInList));
                query.SQLParameters.Add(new SQLParameter("@TestWorksheet", obj.TestWorksheet));
                query.SQLParameters.Add(new SQLParameter("@TestWorksheetRtf", obj.TestWorksheetRtf));
                query.SQLParameters.Add(new SQLParameter("@TestFor", obj.TestFor));
                query.SQLParameters.Add(new SQLParameter("@ReportType", obj.ReportType));
                query.SQLParameters.Add(new SQLParameter("@DueDays", obj.DueDays));
                query.SQLParameters.Add(new SQLParameter("@IsNabl", obj.IsNabl));
                query.SQLParameters.Add(new SQLParameter("@IsBlank", obj.IsBlank));
                query.SQLParameters.Add(new SQLParameter("@IsProfile", obj.IsProfile));
                query.SQLParameters.Add(new SQLParameter("@IsHideLable", obj.IsHideLable));
                query.SQLParameters.Add(new SQLParameter("@IsOutsource", obj.IsOutsource));
                query.SQLParameters.Add(new SQLParameter("@Active", obj.Active));
                query.SQLParameters.Add(new SQLParameter("@IsDiscount", obj.IsDiscount));
                query.SQLParameters.Add(new SQLParameter("@IsProcedure", obj.IsProcedure));
                query.SQLParameters.Add(new SQLParameter("@TATTime", obj.TATTime));
                query.SQLParameters.Add(new SQLParameter("@TATAlarm", obj.TATAlarm));
                query.SQLParameters.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                query.SQLParameters.Add(new SQLParameter("@Action", "I"));
                // Declares @TestID as the key this query produces; the same parameter is read back
                // once the list has run.
                query.PrimaryKeyList.Add(new Key("@TestID"));
                queryList.Add(query);
                // indexNumber stays 0, so every item call points at the test call, which is always
                // the first entry in queryList.
                int indexNumber = 0;
                if (obj.TestItemList != null && obj.TestItemList.Count > 0)
                {
                    for (int i = 0; i < obj.TestItemList.Count; i++)
                    {                       
                        TransactionQuery query1 = new TransactionQuery();
                        query1.ProcedureName = "Pro_Investigation_InvestigationItemInfoDetail";
                        query1.SQLParameters.Add(new SQLParameter("@TestItemID", 0));
                        query1.SQLParameters.Add(new SQLParameter("@TestID", 0));
                        // Links this call's @TestID to the @TestID key of the query at
                        // PrimaryKeyQueryIndex instead of the fixed 0 added just above.
                        query1.ForeignKeyList.Add(new ForeignKey("@TestID", "@TestID"));
                        // ItemID and OrderNo are renumbered from the list position on insert,
                        // whatever the row holds: the first row gets 1 and the fifth gets 5.
                        // CopyID and CopyItemID are sent as stored, 0 included. Result and
                        // Resulthtml go out as the row holds them, without the marker handling
                        // that UpdateInvestigation applies.
                        query1.SQLParameters.Add(new SQLParameter("@ItemID", (i + 1)));
                        query1.SQLParameters.Add(new SQLParameter("@OrderNo", (i + 1)));
                        query1.SQLParameters.Add(new SQLParameter("@CopyID", obj.TestItemList[i].CopyID));
                        query1.SQLParameters.Add(new SQLParameter("@CopyItemID", obj.TestItemList[i].CopyItemID));
                        query1.SQLParameters.Add(new SQLParameter("@ISN", (obj.TestItemList[i].ISN == null ? "" : obj.TestItemList[i].ISN)));
                        query1.SQLParameters.Add(new SQLParameter("@ItemName", (obj.TestItemList[i].ItemName == null ? "" : obj.TestItemList[i].ItemName)));
                        query1.SQLParameters.Add(new SQLParameter("@Result", (obj.TestItemList[i].Result == null ? "" : obj.TestItemList[i].Result)));
                        query1.SQLParameters.Add(new SQLParameter("@Resulthtml", (obj.TestItemList[i].Resulthtml == null ? "" : obj.TestItemList[i].Resulthtml)));
                        query1.SQLParameters.Add(new SQLParameter("@IsDescriptive", obj.TestItemList[i].IsDescriptive));
                        query1.SQLParameters.Add(new SQLParameter("@IsFullLength", obj.TestItemList[i].IsFullLength));
                        query1.SQLParameters.Add(new SQLParameter("@Unit", (obj.TestItemList[i].Unit == null ? "" : obj.TestItemList[i].Unit)));
                        query1.SQLParameters.Add(new SQLParameter("@NormalRange", (obj.TestItemList[i].NormalRange == null ? "" : obj.TestItemList[i].NormalRange)));
                        query1.SQLParameters.Add(new SQLParameter("@NormalMale", (obj.TestItemList[i].NormalMale == null ? "" : obj.TestItemList[i].NormalMale)));
                        query1.SQLParameters.Add(new SQLParameter("@NormalFemale", (obj.TestItemList[i].NormalFemale == null ? "" : obj.TestItemList[i].NormalFemale)));

                        query1.SQLParameters.Add(new SQLParameter("@Normal1", (obj.TestItemList[i].Normal1 == null ? "" : obj.TestItemList[i].Normal1)));
                        query1.SQLParameters.Add(new SQLParameter("@Normal6", (obj.TestItemList[i].Normal6 == null ? "" : obj.TestItemList[i].Normal6)));
                        query1.SQLParameters.Add(new SQLParameter("@Normal12", (obj.TestItemList[i].Normal12 == null ? "" : obj.TestItemList[i].Normal12)));
                        query1.SQLParameters.Add(new SQLParameter("@NormalQuater", (obj.TestItemList[i].NormalQuater == null ? "" : obj.TestItemList[i].NormalQuater)));
                        query1.SQLParameters.Add(new SQLParameter("@NormalDay", (obj.TestItemList[i].NormalDay == null ? "" : obj.TestItemList[i].NormalDay)));
                        query1.SQLParameters.Add(new SQLParameter("@NormalExtra1", (obj.TestItemList[i].NormalExtra1 == null ? "" : obj.TestItemList[i].NormalExtra1)));
                        query1.SQLParameters.Add(new SQLParameter("@NormalExtra2", (obj.TestItemList[i].NormalExtra2 == null ? "" : obj.TestItemList[i].NormalExtra2)));
                        query1.SQLParameters.Add(new SQLParameter("@NormalExtra3", (obj.TestItemList[i].NormalExtra3 == null ? "" : obj.TestItemList[i].NormalExtra3)));
                        query1.SQLParameters.Add(new SQLParameter("@NormalExtra4", (obj.TestItemList[i].NormalExtra4 == null ? "" : obj.TestItemList[i].NormalExtra4)));

                        query1.SQLParameters.Add(new SQLParameter("@AlarmRange", (obj.TestItemList[i].AlarmRange == null ? "" : obj.TestItemList[i].AlarmRange)));
                        query1.SQLParameters.Add(new SQLParameter("@Formula", (obj.TestItemList[i].Formula == null ? "" : obj.TestItemList[i].Formula)));
                        query1.SQLParameters.Add(new SQLParameter("@FormatResult", (obj.TestItemList[i].FormatResult == null ? "" : obj.TestItemList[i].FormatResult)));
                        query1.SQLParameters.Add(new SQLParameter("@INTCode", (obj.TestItemList[i].INTCode == null ? "" : obj.TestItemList[i].INTCode)));

                        query1.SQLParameters.Add(new SQLParameter("@IsHelp", obj.TestItemList[i].IsHelp));
                        query1.SQLParameters.Add(new SQLParameter("@IsBold", obj.TestItemList[i].IsBold));
                        query1.SQLParameters.Add(new SQLParameter("@IsMethod", obj.TestItemList[i].IsMethod));
                        query1.SQLParameters.Add(new SQLParameter("@IsItalic", obj.TestItemList[i].IsItalic));
                        query1.SQLParameters.Add(new SQLParameter("@IsHeading", obj.TestItemList[i].IsHeading));
                        query1.SQLParameters.Add(new SQLParameter("@IsUnderLine", obj.TestItemList[i].IsUnderLine));

                        query1.SQLParameters.Add(new SQLParameter("@HelpCode", (obj.TestItemList[i].HelpCode == null ? "" : obj.TestItemList[i].HelpCode)));
                        query1.SQLParameters.Add(new SQLParameter("@TestCode", (obj.TestItemList[i].TestCode == null ? "" : obj.TestItemList[i].TestCode)));
                        query1.SQLParameters.Add(new SQLParameter("@Method", (obj.TestItemList[i].Method == null ? "" : obj.TestItemList[i].Method)));
                        query1.SQLParameters.Add(new SQLParameter("@Action", "I"));
                        query1.PrimaryKeyQueryIndex = indexNumber;
                        queryList.Add(query1);
                    }
                }

                DatabaseHelper.ExecuteQuery.ExecuteNonQuery(queryList);

                // The first query's @TestID started at 0; the value converted here is whatever the
                // execution left in that parameter.
                return Convert.ToInt32(queryList[0].SQLParameters.GetParameterByName("@TestID").ParameterValue);
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError("Error Code:IDSI ----" + ex.Message);
                throw;
            }
        }

        #endregion

        #region BindComboBox

        /// <summary>
        /// Fills one client dropdown chosen by BindFor. Most lists come from active, non-deleted
        /// master rows; for "ddlreporttype" they come from head details whose HeadCode equals
        /// status. An unknown BindFor, a missing session or any error returns null, so the caller
        /// has to handle null as well as a list.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object BindComboBox(string BindFor, string status)
        {
            if (!UserAccess.UserSession.CheckSession()) return null;
            try
            {
                if (BindFor == "ddlgroup")
                {
                    GroupInfoDetailList GroupList = new GroupInfoDetailList();
                    string strQuery = "select * from Master_GroupDetail with (nolock) where Active=1 and Deleted=0";
                    DataTable dt = AlertMessage.FillDataTable(strQuery);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        GroupInfoDetail obj = new GroupInfoDetail();
                        obj.GroupID = Convert.ToInt32(dt.Rows[i]["GroupID"]);
                        obj.Groupname = dt.Rows[i]["Groupname"].ToString();
                        GroupList.Add(obj);
                    }
                    // The "Choose" entry with id 0 is inserted after the loop at index 0, so it
                    // always comes first. A selected id of 0 therefore means nothing was chosen;
                    // every branch below follows the same pattern.
                    GroupInfoDetail objnew = new GroupInfoDetail();
                    objnew.GroupID = 0;
                    objnew.Groupname = "Choose";
                    GroupList.Insert(0, objnew);
                    return GroupList;
                }
                else if (BindFor == "ddlmethod")
                {
                    BO.BOMethodList MethodList = new BO.BOMethodList();
                    string strQuery = "select * from Method_MethodDetail with (nolock) where isActive=1 and isDeleted=0";
                    DataTable dt = AlertMessage.FillDataTable(strQuery);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        BO.BOMethod obj = new BO.BOMethod();
                        obj.MethodID = Convert.ToInt32(dt.Rows[i]["MethodID"]);
                        // The method's display text comes from the Name column of the method
                        // table.
                        obj.MethodName = dt.Rows[i]["Name"].ToString();
                        MethodList.Add(obj);
                    }
                    BO.BOMethod objnew = new BO.BOMethod();
                    objnew.MethodID = 0;
                    objnew.MethodName = "Choose";
                    MethodList.Insert(0, objnew);
                    return MethodList;
                }
                else if (BindFor == "ddlcommentHead")
                {
                    CommentInfoDetailList CommentList = new CommentInfoDetailList();
                    string strQuery = "select * from LabMaster_CommentDetail with (nolock) where Active=1 and Deleted=0";
                    DataTable dt = AlertMessage.FillDataTable(strQuery);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        CommentInfoDetail obj = new CommentInfoDetail();
                        obj.CommentID = Convert.ToInt32(dt.Rows[i]["CommentID"]);
                        obj.CommentHead = dt.Rows[i]["CommentHead"].ToString();
                        CommentList.Add(obj);
                    }
                    CommentInfoDetail objnew = new CommentInfoDetail();
                    objnew.CommentID = 0;
                    objnew.CommentHead = "Choose";
                    CommentList.Insert(0, objnew);
                    return CommentList;
                }
                else if (BindFor == "ddlmachine")
                {
                    MachineInfoList MachineRegistrationList = new MachineInfoList();
                    string strQuery = "select * from Machine_Machinedetail with (nolock) where Active=1 and  Deleted=0";
                    DataTable dt = AlertMessage.FillDataTable(strQuery);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        MachineInfo obj = new MachineInfo();
                        obj.MachineID = Convert.ToInt32(dt.Rows[i]["MachineID"]);
                        obj.MachineName = dt.Rows[i]["MachineName"].ToString();                        
                        MachineRegistrationList.Add(obj);
                    }
                    MachineInfo objnew = new MachineInfo();
                    objnew.MachineID = 0;
                    objnew.MachineName = "Choose";
                    MachineRegistrationList.Insert(0, objnew);
                    return MachineRegistrationList;
                }
                else if (BindFor == "ddlsample")
                {
                    SampleInfoDetailList SampleList = new SampleInfoDetailList();
                    string strQuery = "select * from LabMaster_SampleDetail with (nolock)  where Active=1 and Deleted=0";
                    DataTable dt = AlertMessage.FillDataTable(strQuery);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        SampleInfoDetail obj = new SampleInfoDetail();
                        obj.SampleID = Convert.ToInt32(dt.Rows[i]["SampleID"]);
                        obj.SampleName = dt.Rows[i]["SampleName"].ToString();
                        SampleList.Add(obj);
                    }
                    SampleInfoDetail objnew = new SampleInfoDetail();
                    objnew.SampleID = 0;
                    objnew.SampleName = "Choose";
                    SampleList.Insert(0, objnew);
                    return SampleList;
                }
                else if (BindFor == "ddlreporttype")
                {
                    HeadDetailList HeadList = new HeadDetailList();
                    // status is used only in this branch, as the HeadCode to match, with single
                    // quotes doubled.
                    string strQuery = "select * from View_HeadDetail with (nolock) where HeadCode='" + EscapeSql(status) + "'";
                    DataTable dt = AlertMessage.FillDataTable(strQuery);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        HeadDetail obj = new HeadDetail();
                        obj.HeadDetailID = Convert.ToInt32(dt.Rows[i]["HeadDetailID"]);
                        obj.HeadDetailName = dt.Rows[i]["HeadDetailName"].ToString();
                        HeadList.Add(obj);
                    }
                    HeadDetail objnew = new HeadDetail();
                    objnew.HeadDetailID = 0;
                    objnew.HeadDetailName = "Choose";
                    HeadList.Insert(0, objnew);
                    return HeadList;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError("Error Code:IDBCB ----" + ex.Message);
                return null;
            }
        }

        #endregion

        #region AddRow

        /// <summary>
        /// Inserts an empty item directly after the row at RowIndex in the session list and stores
        /// the list back. For example, with five rows and RowIndex 2, the new row lands at index 3,
        /// and with RowIndex 4 it lands at the end. A missing or empty list forces RowIndex to -1,
        /// so the row goes in at index 0. An index past the end makes Insert throw and returns "0";
        /// success returns "1".
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string AddRow(int RowIndex)
        {
            if (!UserAccess.UserSession.CheckSession()) return null;
            try
            {
                InvestigationItemInfoDetailList ItemsList = (InvestigationItemInfoDetailList)HttpContext.Current.Session["TestItemList"] ?? new InvestigationItemInfoDetailList();
               
                if (ItemsList.Count == 0)
                    RowIndex = -1;
                InvestigationItemInfoDetail Items = new InvestigationItemInfoDetail();
                ItemsList.Insert((RowIndex + 1), Items);
                HttpContext.Current.Session["TestItemList"] = ItemsList;
                return "1";
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError("Error Code:IDAR ----" + ex.Message);
                return "0";
            }
        }

        #endregion

        #region GetInvestigationItemDetail

        /// <summary>
        /// Applies one cell edit from the client grid to the session list and returns the whole
        /// list. A value starting with "$" names a test code whose items are spliced in at
        /// RowIndex, and a value starting with "#" names a test code whose copied rows are removed.
        /// Any other value is written to the property named by ColName; an unknown ColName changes
        /// nothing but still stores and returns the list.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object GetInvestigationItemDetail(string ColName, string ColValue, int RowIndex)
        {
            if (!UserAccess.UserSession.CheckSession()) return null;
            // A missing or empty list gets one blank row, so that row 0 can be edited before any
            // AddRow call. A list created here reaches session only through the store at the end
            // of the method.
            InvestigationItemInfoDetailList ItemsList = (InvestigationItemInfoDetailList)HttpContext.Current.Session["TestItemList"] ?? new InvestigationItemInfoDetailList();
            if (ItemsList.Count == 0)
            {
                InvestigationItemInfoDetail obj = new InvestigationItemInfoDetail();
                ItemsList.Insert(0, obj);
            }
            try
            {
                // Substring(0, 1) throws on an empty or null ColValue, and the catch then repeats
                // the plain property assignment. Clearing a cell to "" therefore still updates the
                // row.
                if (ColValue.Substring(0, 1) == "$")
                {
                    string code = ColValue.Substring(1, ColValue.Length - 1);
                    ItemsList = GetInvestigationadvance(code, RowIndex);
                }
                else if (ColValue.Substring(0, 1) == "#")
                {
                    string code = ColValue.Substring(1, ColValue.Length - 1);
                    ItemsList = GetRemoveInvestigationadvance(code, RowIndex);
                }
                else
                {
                    // Each check is independent, and at most one matches because the names differ.
                    // The grid column "NormalQuarter" maps to the property NormalQuater. OrderNo
                    // and the four style flags are parsed, so non-numeric or non-boolean text
                    // throws here. The catch repeats the same parse, and that second exception
                    // leaves the method.
                    if (ColName == "ItemName") ItemsList[RowIndex].ItemName = ColValue;
                    if (ColName == "OrderNo") ItemsList[RowIndex].OrderNo = Convert.ToInt32(ColValue);
                    if (ColName == "ISN") ItemsList[RowIndex].ISN = ColValue;
                    if (ColName == "Method") ItemsList[RowIndex].Method = ColValue;
                    if (ColName == "Result") ItemsList[RowIndex].Result = ColValue;
                    if (ColName == "Unit") ItemsList[RowIndex].Unit = ColValue;
                    if (ColName == "NormalRange") ItemsList[RowIndex].NormalRange = ColValue;
                    if (ColName == "NormalMale") ItemsList[RowIndex].NormalMale = ColValue;
                    if (ColName == "NormalFemale") ItemsList[RowIndex].NormalFemale = ColValue;
                    if (ColName == "Normal1") ItemsList[RowIndex].Normal1 = ColValue;
                    if (ColName == "Normal6") ItemsList[RowIndex].Normal6 = ColValue;
                    if (ColName == "Normal12") ItemsList[RowIndex].Normal12 = ColValue;
                    if (ColName == "NormalQuarter") ItemsList[RowIndex].NormalQuater = ColValue;
                    if (ColName == "NormalDay") ItemsList[RowIndex].NormalDay = ColValue;
                    if (ColName == "AlarmRange") ItemsList[RowIndex].AlarmRange = ColValue;
                    if (ColName == "Formula") ItemsList[RowIndex].Formula = ColValue;
                    if (ColName == "FormatResult") ItemsList[RowIndex].FormatResult = ColValue;
                    if (ColName == "INTCode") ItemsList[RowIndex].INTCode = ColValue;
                    if (ColName == "HelpCode") ItemsList[RowIndex].HelpCode = ColValue;
                    if (ColName == "IsBold") ItemsList[RowIndex].IsBold = Convert.ToBoolean(ColValue);
                    if (ColName == "IsItalic") ItemsList[RowIndex].IsItalic = Convert.ToBoolean(ColValue);
                    if (ColName == "IsHeading") ItemsList[RowIndex].IsHeading = Convert.ToBoolean(ColValue);
                    if (ColName == "IsUnderLine") ItemsList[RowIndex].IsUnderLine = Convert.ToBoolean(ColValue);
                    if (ColName == "NormalExtra1") ItemsList[RowIndex].NormalExtra1 = ColValue;
                    if (ColName == "NormalExtra2") ItemsList[RowIndex].NormalExtra2 = ColValue;
                    if (ColName == "NormalExtra3") ItemsList[RowIndex].NormalExtra3 = ColValue;
                    if (ColName == "NormalExtra4") ItemsList[RowIndex].NormalExtra4 = ColValue;
                }
            }
            catch (Exception)
            {
                if (ColName == "ItemName") ItemsList[RowIndex].ItemName = ColValue;
                if (ColName == "OrderNo") ItemsList[RowIndex].OrderNo = Convert.ToInt32(ColValue);
                if (ColName == "ISN") ItemsList[RowIndex].ISN = ColValue;
                if (ColName == "Method") ItemsList[RowIndex].Method = ColValue;
                if (ColName == "Result") ItemsList[RowIndex].Result = ColValue;
                if (ColName == "Unit") ItemsList[RowIndex].Unit = ColValue;
                if (ColName == "NormalRange") ItemsList[RowIndex].NormalRange = ColValue;
                if (ColName == "NormalMale") ItemsList[RowIndex].NormalMale = ColValue;
                if (ColName == "NormalFemale") ItemsList[RowIndex].NormalFemale = ColValue;
                if (ColName == "Normal1") ItemsList[RowIndex].Normal1 = ColValue;
                if (ColName == "Normal6") ItemsList[RowIndex].Normal6 = ColValue;
                if (ColName == "Normal12") ItemsList[RowIndex].Normal12 = ColValue;
                if (ColName == "NormalQuarter") ItemsList[RowIndex].NormalQuater = ColValue;
                if (ColName == "NormalDay") ItemsList[RowIndex].NormalDay = ColValue;
                if (ColName == "AlarmRange") ItemsList[RowIndex].AlarmRange = ColValue;
                if (ColName == "Formula") ItemsList[RowIndex].Formula = ColValue;
                if (ColName == "FormatResult") ItemsList[RowIndex].FormatResult = ColValue;
                if (ColName == "INTCode") ItemsList[RowIndex].INTCode = ColValue;
                if (ColName == "HelpCode") ItemsList[RowIndex].HelpCode = ColValue;
                if (ColName == "IsBold") ItemsList[RowIndex].IsBold = Convert.ToBoolean(ColValue);
                if (ColName == "IsItalic") ItemsList[RowIndex].IsItalic = Convert.ToBoolean(ColValue);
                if (ColName == "IsHeading") ItemsList[RowIndex].IsHeading = Convert.ToBoolean(ColValue);
                if (ColName == "IsUnderLine") ItemsList[RowIndex].IsUnderLine = Convert.ToBoolean(ColValue);
                if (ColName == "NormalExtra1") ItemsList[RowIndex].NormalExtra1 = ColValue;
                if (ColName == "NormalExtra2") ItemsList[RowIndex].NormalExtra2 = ColValue;
                if (ColName == "NormalExtra3") ItemsList[RowIndex].NormalExtra3 = ColValue;
                if (ColName == "NormalExtra4") ItemsList[RowIndex].NormalExtra4 = ColValue;
            }
            // The list written here becomes the session entry; after a "$" or "#" branch it is the
            // same list those helpers already stored.
            HttpContext.Current.Session["TestItemList"] = ItemsList;
            return ItemsList;
        }

#endregion

        #region EmptyRecord

        /// <summary>
        /// Has the same effect as ItemClear, but returns false without a session instead of
        /// touching it.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static bool EmptyRecord()
        {
            if (!UserAccess.UserSession.CheckSession()) return false;
            try
            {
                HttpContext.Current.Session["TestItemList"] = null;
                return true;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError("Error Code:IDGIID ----" + ex.Message);
                return false;
            }
        }

        #endregion

        #region DeleteRow

        /// <summary>
        /// Removes one grid row. The stored item row whose TestItemID equals the ItemID argument is
        /// deleted from the database at once, and then the row at RowIndex leaves the session list.
        /// The last remaining row is never removed, and "0" is returned instead. A missing session
        /// list or an out-of-range RowIndex throws and returns ""; in the second case the database
        /// delete has already run.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string DeleteRow(int RowIndex,int ItemID)
        {
            try
            {
                if (!UserAccess.UserSession.CheckSession()) return null;
                string id = "";
                InvestigationItemInfoDetailList ItemsList = (InvestigationItemInfoDetailList)HttpContext.Current.Session["TestItemList"];
                if (ItemsList.Count > 1)
                {
                    // An ItemID that matches no stored row deletes nothing, and only the session
                    // row is removed.
                    AlertMessage.Insert("delete from LabMaster_TestItem where TestItemID='" + ItemID.ToString() + "'", out id);
                    ItemsList.RemoveAt(RowIndex);
                    HttpContext.Current.Session["TestItemList"] = ItemsList;
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError("Error Code:IDDR ----" + ex.Message);
                return "";
            }
        }

        #endregion

        #region GetWorksheetDetail

        /// <summary>
        /// Returns the two worksheet columns of one test joined by "~", plain text first, for
        /// example "abc~&lt;p&gt;abc&lt;/p&gt;", so a caller has to split at that character. Each
        /// column is read with its own query. Errors are logged and rethrown rather than turned
        /// into a return value.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string GetWorksheetDetail(int ID)
        {
            try
            {
                if (!UserAccess.UserSession.CheckSession()) return null;
                string WorkSheetdetail = AlertMessage.Get_details("select TestWorksheet from LabMaster_Test with (nolock) where TestID=" + ID.ToString() + "");
                string worksheethtml = AlertMessage.Get_details("select TestWorksheetRtf from LabMaster_Test with (nolock) where TestID=" + ID.ToString() + "");
                return WorkSheetdetail+"~"+ worksheethtml;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError("Error Code:IDGWD ----" + ex.Message);
                throw;
            }
        }

        #endregion

        #region SaveworksheetDetail

        /// <summary>
        /// Overwrites both worksheet columns of the test whose TestID equals ID, doubling single
        /// quotes in each. It returns the id that AlertMessage.Insert hands back through its out
        /// parameter. Errors are logged and rethrown, unlike Save, which folds them into its
        /// message.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string SaveworksheetDetail(int ID, string worksheet, string worksheethtml)
        {
            try
            {
                if (!UserAccess.UserSession.CheckSession()) return null;
                string id = "";
                AlertMessage.Insert("update LabMaster_Test set  TestWorksheet='" + EscapeSql(worksheet) + "',  TestWorksheetRtf='" + EscapeSql(worksheethtml) + "' where TestID=" + ID.ToString(), out id);
                return id;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError("Error Code:IDSWSD ----" + ex.Message);
                throw;
            }
        }

        #endregion

        #region GetInsertDetail

        /// <summary>
        /// Returns the insert html of one item only when its Result is the "{I}" marker, which
        /// SaveInsertDetail and UpdateInvestigation write; for any other result it returns an empty
        /// string.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string GetInsertDetail(int ID)
        {
            try
            {
                if (!UserAccess.UserSession.CheckSession()) return null;
                // Result and Resulthtml come from two separate queries on the same TestItemID.
                string result = AlertMessage.Get_details("select Result from LabMaster_Testitem with (nolock) where TestItemID=" + ID.ToString() + "");
                string Inserthtml = AlertMessage.Get_details("select Resulthtml from LabMaster_Testitem with (nolock) where TestItemID=" + ID.ToString() + "");
                if (result == "{I}")
                    return Inserthtml;
                else
                    return "";
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError("Error Code:IDGID ----" + ex.Message);
                throw;
            }
        }

        #endregion

        #region SaveInsertDetail

        /// <summary>
        /// Marks one item as an insert: Result becomes "{I}", IsDescriptive 1 and IsFulllength 0,
        /// and the html is stored with single quotes doubled. The row is picked by TestItemID,
        /// while the comment methods below pick theirs by TestID and the highest ItemID.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string SaveInsertDetail(int ID, string Inserthtml)
        {
            try
            {
                if (!UserAccess.UserSession.CheckSession()) return null;
                string id = "";
                AlertMessage.Insert("update LabMaster_TestItem set  Result='{I}',IsDescriptive=1,IsFulllength=0,  ResultHtml='" + EscapeSql(Inserthtml) + "' where TestItemID=" + ID.ToString(), out id);
                return id;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError("Error Code:IDSID ----" + ex.Message);
                throw;
            }
        }

        #endregion

        #region GetCommentDetail

        /// <summary>
        /// Reads the comment html from the item with the highest ItemID of the test, which is the
        /// same row SaveResultDetail writes. It does not check for the "{C}" marker, so it returns
        /// whatever Resulthtml that row holds.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string GetCommentDetail(int ID)
        {
            try
            {
                if (!UserAccess.UserSession.CheckSession()) return null;
                
                string Commenthtml = AlertMessage.Get_details("select Resulthtml from LabMaster_Testitem where TestID=" + ID.ToString() + " and ItemID=(select MAX(ItemID) from LabMaster_Testitem with (nolock) where TestID=" + ID.ToString() + ")");
           
                return Commenthtml;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError("Error Code:IDGCD ----" + ex.Message);
                throw;
            }
        }

        #endregion

        #region SaveResultDetail

        /// <summary>
        /// Marks the highest-ItemID item of test ID as the comment row: Result becomes "{C}",
        /// IsDescriptive 1 and IsFulllength 1, and the html is stored in ResultHtml. For a test
        /// with no items the MAX subquery yields null, which matches no row, so nothing is updated.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string SaveResultDetail(int ID, string Commenthtml)
        {
            try
            {
                if (!UserAccess.UserSession.CheckSession()) return null;
                string id = "";
                AlertMessage.Insert("update LabMaster_TestItem set  Result='{C}',IsDescriptive=1,IsFulllength=1,  ResultHtml='" + EscapeSql(Commenthtml) + "' where TestID=" + ID.ToString() + " and ItemID=(select MAX(ItemID) from LabMaster_Testitem where TestID=" + ID.ToString() + " )", out id);
                return id;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError("Error Code:IDSRD ----" + ex.Message);
                throw;
            }
        }

        #endregion

        #region GetItemHelpDetail

        /// <summary>
        /// Lists help entries whose ItemID equals ID. A DBNull in HelpID, ItemID, TestID or
        /// IsHelpFullLength makes the conversion throw, and the rows read so far are returned after
        /// the error is logged.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static ItemHelpDetailList GetItemHelpDetail(int ID)
        {
            if (!UserAccess.UserSession.CheckSession()) return null;
            ItemHelpDetailList technicianList = new ItemHelpDetailList();
            try
            {
                                
                string strQuery = "select * from LabMaster_TestItemHelp with (nolock) where ItemID=" + ID.ToString() + "";
                DataTable dt = AlertMessage.FillDataTable(strQuery);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    ItemHelpDetail obj = new ItemHelpDetail();
                    obj.HelpText = dt.Rows[i]["HelpText"].ToString();
                    obj.HelpDetail = dt.Rows[i]["HelpDetail"].ToString();
                    obj.Helphtml = dt.Rows[i]["Helphtml"].ToString();
                    obj.HelpID = Convert.ToInt32(dt.Rows[i]["HelpID"]);
                    obj.IsHelpFullLength = Convert.ToBoolean(dt.Rows[i]["IsHelpFullLength"]);
                    obj.ItemID = Convert.ToInt32(dt.Rows[i]["ItemID"]);
                    obj.TestID = Convert.ToInt32(dt.Rows[i]["TestID"]);
                    technicianList.Add(obj);
                }
                return technicianList;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError("Error Code:IDGIHD ----" + ex.Message);
                return technicianList;
            }
        }

        #endregion

        #region SaveHelpDetail

        [System.Web.Services.WebMethod]
        public static MessageDetail SaveHelpDetail(int HelpID, int TestID, int ItemID, string Help, string Helphtml)
        {
            MessageDetail Obj = new MessageDetail();

            try
            {
                ParameterList param = new ParameterList();
                string SPName = "Pro_LabMaster_HelpDetail";
                param.Add(new SQLParameter("@HelpID", HelpID));
                // param[0] is @HelpID only because it was added first; reordering the Add calls
                // would change which parameter gets the direction and which one is read back
                // below.
                param[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;
                param.Add(new SQLParameter("@TestID", TestID));
                param.Add(new SQLParameter("@ItemID", ItemID));
                param.Add(new SQLParameter("@Help", Help));
                param.Add(new SQLParameter("@Helphtml", Helphtml));
                param.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                if (HelpID == 0)
                    param.Add(new SQLParameter("@Action", "I"));
                else

                    param.Add(new SQLParameter("@Action", "U"));

                DatabaseHelper.ExecuteQuery.ExecuteNonQuery(SPName, param, 0);
                Obj.MessageID = Convert.ToInt32(param[0].ParameterValue);
                if (HelpID == 0)
                    Obj.MessageName = "Save Done";
                else
                    Obj.MessageName = "Modify Done";

                return Obj;
            }
            catch (Exception ex)
            {
                Obj.MessageName = "";
                GlobalMethods.WriteError("Error Code:IDSHD ----" + ex.Message);
                return Obj;
            }
        }

        #endregion

        #region DeleteHelpDetail

        /// <summary>
        /// Removes the help row outright instead of flagging it, while ranges and tests are
        /// soft-deleted by setting a flag.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string DeleteHelpDetail(int HelpID)
        {
            try
            {
                if (!UserAccess.UserSession.CheckSession()) return null;
                string id = "";
                AlertMessage.Insert("Delete LabMaster_TestItemHelp where HelpID=" + HelpID.ToString() + "", out id);
                return id;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError("Error Code:IDDHD ----" + ex.Message);
                throw;
            }
        }

        #endregion

        #region CodeExist

        /// <summary>
        /// Checks a test code against undeleted tests. An empty string means no undeleted test uses
        /// the code; otherwise the id of such a test is returned. Deleted tests are ignored, so a
        /// code used only by deleted tests counts as free. Errors also return "".
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string CodeExist(string Code)
        {
            if (!UserAccess.UserSession.CheckSession()) return null;
            try
            {              
                string s1 = AlertMessage.Get_details("select count(*) from LabMaster_Test with (nolock) where Deleted=0 and TestCode='" + EscapeSql(Code) + "'");
                // The count arrives as text, so the comparison is with the string "0".
                if (s1 == "0")
                    return "";
                else
                    return AlertMessage.Get_details("select testid from LabMaster_Test with (nolock) where Deleted=0 and TestCode='" + EscapeSql(Code) + "'");
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError("Error Code:IDCE ----" + ex.Message);
                return "";
            }
        }

        #endregion

        #region Supported Function

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal built by
        /// concatenation: it's becomes it''s. Null stays null, and concatenating null adds nothing,
        /// so the literal ends up empty.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Splices the item rows of another test, found by code, into the session list in place of
        /// the row at RowIndex, keeping their order, and appends one blank row at the end. For
        /// example, with list [A, B, C], RowIndex 1 and a code yielding X and Y, B is removed, X
        /// goes to index 1 and Y to index 2. That gives [A, X, Y, C] and then [A, X, Y, C, blank].
        /// A code with no items leaves the list unchanged.
        /// </summary>
        public static InvestigationItemInfoDetailList GetInvestigationadvance(string code, int RowIndex)
        {
            try
            {
                InvestigationItemInfoDetailList ItemsList = (InvestigationItemInfoDetailList)HttpContext.Current.Session["TestItemList"];              
                
                InvestigationItemInfoDetailList ItemsListNew = new InvestigationItemInfoDetailList();
                InvestigationItemInfoDetailList newlist = GetInvestigtionItemStructure(code);
                bool addrow = false;
                InvestigationItemInfoDetail inew = null;
                for (int i = 0; i < newlist.Count; i++)
                {
                    inew = new InvestigationItemInfoDetail();
                    InvestigationItemInfoDetail iOldobj = newlist[i];
                    // The first source row takes over the slot of the row that held the "$" code,
                    // and each later one goes right after the previous insert. The spliced rows
                    // keep every field of the source rows, TestItemID and CopyID included.
                    if (i == 0)
                        ItemsList.RemoveAt(RowIndex);
                    else
                        RowIndex = RowIndex + 1;

                    ItemsList.Insert(RowIndex, iOldobj);
                    addrow = true;
                }

                if (addrow)
                {
                    // The blank row goes at the very end of the list, not directly after the
                    // spliced rows.
                    ItemsList.Add(new InvestigationItemInfoDetail());
                    RowIndex = RowIndex + 1;
                }
                HttpContext.Current.Session["TestItemList"] = ItemsList;
                return ItemsList;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the item rows of the test with the given code through a stored procedure, using
        /// table 0 only. It maps them like the item loop of GetInvestigationByID, with the same
        /// fallbacks for empty flags and DeleteUserID. It returns null without a session and
        /// rethrows any error.
        /// </summary>
        public static InvestigationItemInfoDetailList GetInvestigtionItemStructure(string Code)
        {
            try
            {
                // A null return here makes the callers' Count or [0] access throw, which
                // GetInvestigationItemDetail then catches.
                if (!UserAccess.UserSession.CheckSession()) return null;
                InvestigationInfoDetail obj = new InvestigationInfoDetail();
                ParameterList param = new ParameterList();
                string SPName = "Pro_Investigation_InvestigationItemDetailByCode";
                param.Add(new SQLParameter("@TestCode", Code));
                DataSet dset = DatabaseHelper.ExecuteQuery.ExecuteDataSet(SPName, param);

                obj.TestItemList = new InvestigationItemInfoDetailList();

                for (int i = 0; i < dset.Tables[0].Rows.Count; i++)
                {
                    obj.TestItem = new InvestigationItemInfoDetail();
                    obj.TestItem.TestItemID = Convert.ToInt32(dset.Tables[0].Rows[i]["TestItemID"]);
                    obj.TestItem.TestID = Convert.ToInt32(dset.Tables[0].Rows[i]["TestID"]);
                    obj.TestItem.ItemID = Convert.ToInt32(dset.Tables[0].Rows[i]["ItemID"]);
                    obj.TestItem.OrderNo = Convert.ToInt32(dset.Tables[0].Rows[i]["OrderNo"]);
                    obj.TestItem.CopyID = Convert.ToInt32(dset.Tables[0].Rows[i]["CopyID"]);
                    obj.TestItem.CopyItemID = Convert.ToInt32(dset.Tables[0].Rows[i]["CopyItemID"]);
                    obj.TestItem.ISN = dset.Tables[0].Rows[i]["ISN"].ToString();

                    obj.TestItem.Method = dset.Tables[0].Rows[i]["Method"].ToString();
                    obj.TestItem.NormalExtra1 = dset.Tables[0].Rows[i]["NormalExtra1"].ToString();
                    obj.TestItem.NormalExtra2 = dset.Tables[0].Rows[i]["NormalExtra2"].ToString();
                    obj.TestItem.NormalExtra3 = dset.Tables[0].Rows[i]["NormalExtra3"].ToString();
                    obj.TestItem.NormalExtra4 = dset.Tables[0].Rows[i]["NormalExtra4"].ToString();

                    obj.TestItem.ItemName = dset.Tables[0].Rows[i]["ItemName"].ToString();
                    obj.TestItem.Result = dset.Tables[0].Rows[i]["Result"].ToString();
                    obj.TestItem.Resulthtml = dset.Tables[0].Rows[i]["Resulthtml"].ToString();
                    obj.TestItem.IsDescriptive = Convert.ToBoolean(dset.Tables[0].Rows[i]["IsDescriptive"]);
                    obj.TestItem.IsFullLength = Convert.ToBoolean(dset.Tables[0].Rows[i]["IsFullLength"]);
                    obj.TestItem.Unit = dset.Tables[0].Rows[i]["Unit"].ToString();
                    obj.TestItem.NormalRange = dset.Tables[0].Rows[i]["NormalRange"].ToString();
                    obj.TestItem.NormalMale = dset.Tables[0].Rows[i]["NormalMale"].ToString();
                    obj.TestItem.NormalFemale = dset.Tables[0].Rows[i]["NormalFemale"].ToString();
                    obj.TestItem.Normal1 = dset.Tables[0].Rows[i]["Normal1"].ToString();
                    obj.TestItem.Normal6 = dset.Tables[0].Rows[i]["Normal6"].ToString();
                    obj.TestItem.Normal12 = dset.Tables[0].Rows[i]["Normal12"].ToString();
                    obj.TestItem.NormalQuater = dset.Tables[0].Rows[i]["NormalQuater"].ToString();
                    obj.TestItem.NormalDay = dset.Tables[0].Rows[i]["NormalDay"].ToString();
                    obj.TestItem.AlarmRange = dset.Tables[0].Rows[i]["AlarmRange"].ToString();
                    obj.TestItem.Formula = dset.Tables[0].Rows[i]["Formula"].ToString();
                    obj.TestItem.FormatResult = dset.Tables[0].Rows[i]["FormatResult"].ToString();
                    obj.TestItem.INTCode = dset.Tables[0].Rows[i]["INTCode"].ToString();

                    obj.TestItem.IsHelp = Convert.ToBoolean(dset.Tables[0].Rows[i]["IsHelp"].ToString() == "" ? false : dset.Tables[0].Rows[i]["IsHelp"]);
                    obj.TestItem.IsBold = Convert.ToBoolean(dset.Tables[0].Rows[i]["IsBold"].ToString() == "" ? false : dset.Tables[0].Rows[i]["IsBold"]);
                    obj.TestItem.IsMethod = Convert.ToBoolean(dset.Tables[0].Rows[i]["IsMethod"].ToString() == "" ? false : dset.Tables[0].Rows[i]["IsMethod"]);
                    obj.TestItem.IsItalic = Convert.ToBoolean(dset.Tables[0].Rows[i]["IsItalic"].ToString() == "" ? false : dset.Tables[0].Rows[i]["IsItalic"]);
                    obj.TestItem.IsHeading = Convert.ToBoolean(dset.Tables[0].Rows[i]["IsHeading"].ToString() == "" ? false : dset.Tables[0].Rows[i]["IsHeading"]);
                    obj.TestItem.IsUnderLine = Convert.ToBoolean(dset.Tables[0].Rows[i]["IsUnderLine"].ToString() == "" ? false : dset.Tables[0].Rows[i]["IsUnderLine"]);
                    obj.TestItem.IsDeleted = Convert.ToBoolean(dset.Tables[0].Rows[i]["IsDeleted"].ToString() == "" ? false : dset.Tables[0].Rows[i]["IsDeleted"]);
                    obj.TestItem.DeleteUserID = Convert.ToInt32(dset.Tables[0].Rows[i]["DeleteUserID"].ToString() == "" ? 1 : dset.Tables[0].Rows[i]["DeleteUserID"]);
                    obj.TestItem.HelpCode = dset.Tables[0].Rows[i]["HelpCode"].ToString();
                    obj.TestItem.TestCode = dset.Tables[0].Rows[i]["TestCode"].ToString();
                
                    obj.TestItemList.Add(obj.TestItem);
                }
                return obj.TestItemList;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Undoes a splice. It reads the items of the test with the given code, takes the CopyID of
        /// the first one and removes every session row with that CopyID. It then runs a stored
        /// procedure call with action "D" for that CopyID under the TestID of the first remaining
        /// row. A code with no items makes objnewlist[0] throw, and removing every row makes
        /// ItemsList[0] throw; both exceptions reach the caller's catch.
        /// </summary>
        public static InvestigationItemInfoDetailList GetRemoveInvestigationadvance(string code, int RowIndex)
        {
            try
            {
                TransactionQueryList queryList = new TransactionQueryList();
                InvestigationItemInfoDetailList ItemsList = (InvestigationItemInfoDetailList)HttpContext.Current.Session["TestItemList"];
                InvestigationItemInfoDetailList objnewlist = GetInvestigtionItemStructure(code);
                // Matching is by CopyID alone, so any session row sharing that CopyID is removed,
                // whatever test it came from.
                ItemsList.RemoveAll(li => li.CopyID == objnewlist[0].CopyID);
                                
                TransactionQuery query1 = new TransactionQuery();
                query1.ProcedureName = "Pro_Investigation_InvestigationItemInfoDeleteDetail";
                query1.SQLParameters.Add(new SQLParameter("@TestID",ItemsList[0].TestID));
                query1.SQLParameters.Add(new SQLParameter("@CopyID", objnewlist[0].CopyID));
                query1.SQLParameters.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                query1.SQLParameters.Add(new SQLParameter("@Action", "D"));
                queryList.Add(query1);

                // The database call runs before the session entry is reassigned. The returned list
                // is stored again by GetInvestigationItemDetail.
                DatabaseHelper.ExecuteQuery.ExecuteNonQuery(queryList);

                HttpContext.Current.Session["TestItemList"] = ItemsList;
                return ItemsList;

            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion


        #region DeleteInvestigationByID

        /// <summary>
        /// Soft-deletes a test unless a booking uses it. Any Bill_OrderDetail row whose ItemID
        /// equals the test id blocks the delete, with MessageID 0 and a message for the client.
        /// Otherwise Deleted is set to 1, MAT gets the current time and MBY the user id, and
        /// MessageID is 1. A missing P_Delete right returns a MessageDetail with default fields,
        /// and errors are logged and return whatever Obj holds at that point.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static MessageDetail DeleteInvestigationByID(int ID)
        {           
            if (!UserAccess.UserSession.CheckSession()) return null;
            MessageDetail Obj = new MessageDetail();
            if (!UserAccess.UserSession.HasRight("Navigation/Labourtary/InvestigationDetail.aspx", "P_Delete")) return Obj;
            try
            {
                string id = "";
                string str = "select * from Bill_OrderDetail with (nolock) where ItemID=" + ID + "";
                DataTable table = AlertMessage.FillDataTable(str);
                // A single booking row is enough to block the delete; the rows themselves are not
                // read.
                if (table.Rows.Count > 0)
                {
                    Obj.MessageID = 0;
                    Obj.MessageName = "Investigation Use in Booking";
                }
                else
                {
                    AlertMessage.Insert("update LabMaster_Test set Deleted=1,MAT=getdate(),MBY='" + GlobalProperties.UserLogin.UserID + "' where TestID=" + ID.ToString(), out id);
                    Obj.MessageID =1;
                    Obj.MessageName = "Work Done";

                }

                return Obj;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return Obj;
            }
        }

        #endregion

        #region GetSampleDetail

        /// <summary>
        /// Reports the SampleRequired value of the group whose id is ID through MessageName as
        /// text, with null turned into 0 by isnull. MessageID is 1 whenever the query runs without
        /// error.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static MessageDetail GetSampleDetail(int ID)
        {
            if (!UserAccess.UserSession.CheckSession()) return null;
            MessageDetail Obj = new MessageDetail();
            try
            {
                string id = "";
                string s1 = AlertMessage.Get_details("select isnull(SampleRequired,0) as SampleRequired from Master_GroupDetail with (nolock) where groupID='" + ID.ToString() + "'");
                Obj.MessageID = 1;
                Obj.MessageName = s1;
                return Obj;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return Obj;
            }
        }

        #endregion

        #region SaveRangeDetail

        [System.Web.Services.WebMethod]
        public static MessageDetail SaveRangeDetail(ItemRangeDetail Objrange)
        {
            MessageDetail Obj = new MessageDetail();

            try
            {
                ParameterList param = new ParameterList();
                string SPName = "Pro_LabMaster_RangeDetail";
                param.Add(new SQLParameter("@RangeID", Objrange.RangeID));
                param[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;
                param.Add(new SQLParameter("@TestID", Objrange.TestID));
                param.Add(new SQLParameter("@ItemID", Objrange.ItemID));
                param.Add(new SQLParameter("@FromAge", Objrange.FromAge));
                param.Add(new SQLParameter("@FromAgeType", Objrange.FromAgeType));
                param.Add(new SQLParameter("@ToAge", Objrange.ToAge));
                param.Add(new SQLParameter("@ToAgeType", Objrange.ToAgeType));
                param.Add(new SQLParameter("@Gender", Objrange.Gender));
                param.Add(new SQLParameter("@NormalRange", Objrange.NormalRange));
                param.Add(new SQLParameter("@LoginID", GlobalProperties.UserLogin.UserID));
                if (Objrange.RangeID == 0)
                    param.Add(new SQLParameter("@Action", "I"));
                else

                    param.Add(new SQLParameter("@Action", "U"));

                DatabaseHelper.ExecuteQuery.ExecuteNonQuery(SPName, param, 0);
                Obj.MessageID = Convert.ToInt32(param[0].ParameterValue);
                if (Objrange.RangeID == 0)
                    Obj.MessageName = "Save Done";
                else
                    Obj.MessageName = "Modify Done";

                return Obj;
            }
            catch (Exception ex)
            {
                Obj.MessageName = "";
                GlobalMethods.WriteError("Error Code:IDSRD ----" + ex.Message);
                return Obj;
            }
        }

        #endregion

        #region GetItemRangeDetail

        /// <summary>
        /// Returns the ranges of one item that are not flagged deleted. Active is filled from the
        /// IsActive column, and ranges with IsActive false are still returned. A DBNull in RangeID,
        /// ItemID, TestID or IsActive stops the loop, and the rows read so far are returned.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static object GetItemRangeDetail(int ID)
        {
            if (!UserAccess.UserSession.CheckSession()) return null;
            ItemRangeDetailList technicianList = new ItemRangeDetailList();
            try
            {

                string strQuery = "select * from LabMaster_Range with (nolock) where ItemID=" + ID.ToString() + " and IsDeleted=0";
                DataTable dt = AlertMessage.FillDataTable(strQuery);

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    ItemRangeDetail obj = new ItemRangeDetail();
                    obj.FromAge = dt.Rows[i]["FromAge"].ToString();
                    obj.FromAgeType = dt.Rows[i]["FromAgeType"].ToString();
                    obj.ToAge = dt.Rows[i]["ToAge"].ToString();
                    obj.ToAgeType = dt.Rows[i]["ToAgeType"].ToString();
                    obj.Gender = dt.Rows[i]["Gender"].ToString();
                    obj.NormalRange = dt.Rows[i]["NormalRange"].ToString();
                    obj.RangeID = Convert.ToInt32(dt.Rows[i]["RangeID"]);
                    obj.Active = Convert.ToBoolean(dt.Rows[i]["IsActive"]);
                    obj.ItemID = Convert.ToInt32(dt.Rows[i]["ItemID"]);
                    obj.TestID = Convert.ToInt32(dt.Rows[i]["TestID"]);
                    technicianList.Add(obj);
                }
                return technicianList;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError("Error Code:IDGIRD ----" + ex.Message);
                return technicianList;
            }
        }

        #endregion

        #region DeleteRangeDetail

        /// <summary>
        /// Flags the range as deleted and records the time and user instead of removing the row, so
        /// GetItemRangeDetail stops listing it. Errors are logged and rethrown.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static string DeleteRangeDetail(int RangeID)
        {
            try
            {
                if (!UserAccess.UserSession.CheckSession()) return null;
                string id = "";
                AlertMessage.Insert("update  LabMaster_Range set IsDeleted=1, MAT=getdate(),MBY='" + GlobalProperties.UserLogin.UserID.ToString() + "' where RangeID=" + RangeID.ToString(), out id);
                return id;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError("Error Code:IDDHD ----" + ex.Message);
                throw;
            }
        }

        #endregion
    }
}
