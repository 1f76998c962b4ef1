/*
 * Backs a pathology result-entry page whose browser script calls static page methods that read and
 * write ASP.NET session state. Most methods choose a branch from which session keys are set,
 * checking OrderID (with ItemID) before BillID and then SampleID or GroupID. GetStructure loads
 * the editable result rows into Session["TestStructure"], overlays instrument results, and
 * recalculates them through FillResult. FillResult, SaveHelpDetail and FillRecheck then change
 * rows of that same list by index, so GetStructure must run before them. SaveResult queues delete
 * and insert procedure calls for the rows, sends them as one batch, and then saves SMS and email
 * records through SendSMS and SendMail.
 */
using AppCode.BO;
using Database.Common;
using Database.DatabaseHelper;
using Security;
using Security.BusinessLogic.UserAccess;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using Common;
using VeltaVex;
using System.Web.UI.HtmlControls;
using System.Drawing.Printing;
using System.Management;

namespace LabMS.Navigation.PathologyWorking
{
    public partial class PathologyResulting : System.Web.UI.Page
    {
        /// <summary>
        /// Server-side references to controls in the page markup; none of the methods in this class
        /// reads or writes them.
        /// </summary>
        protected HtmlForm form1;
        protected HtmlGenericControl EditHeadTitle;
        protected HiddenField hdfadd;
        protected HiddenField hdforderid;
        protected HiddenField hdfid;
        protected HiddenField hdfupdate;
        protected HiddenField hdfprint;
        protected HiddenField hdfdelete;

        #region [ Page Load  ]
        /// <summary>
        /// Runs only for requests for the page itself, not for the static page methods. It sends
        /// the user back to the start page when GlobalProperties.SessionView() reports no usable
        /// session. It also does so when neither OrderID nor BillID is in session, because every
        /// loader below needs one of those keys to choose its query.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            
            if (!Common.GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));

            // Response.Redirect with one argument ends the request, so this second check runs only
            // when the first one passed.
            if (HttpContext.Current.Session["OrderID"] == null && HttpContext.Current.Session["BillID"] == null)
            {
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));
            }
        }
        #endregion

        #region [ Page Method  ]
        [WebMethod]
        public static LabourtaryDetail GetPatientDetail()
        {

            LabourtaryDetail obj = new LabourtaryDetail();
            if (HttpContext.Current.Session["OrderID"] != null)
            {

                Int32 OrderID = Convert.ToInt32(HttpContext.Current.Session["OrderID"]);
                Int32 ItemID = Convert.ToInt32(HttpContext.Current.Session["ItemID"]);

                #region [ SP Call ]
                // The session check runs after the session values are read but before any database
                // call. On failure the caller gets null rather than an empty object, so the client
                // must handle both.
                if (!UserSession.CheckSession())
                    return null;

                ParameterList sqlList = new ParameterList();
                try
                {
                    String sqlCommand = "Pro_Labourtary_GetPathologyPatientDetail";

                    sqlList.Add(new SQLParameter("@ID", OrderID));
                    // The action code tells the shared procedure to treat @ID as an order ID; the
                    // bill branches reuse the same procedure with other codes.
                    sqlList.Add(new SQLParameter("@Action", 'O'));
                    DataTableReader objData = ExecuteQuery.ExecuteReader(sqlCommand, sqlList);

                    // Each row overwrites every field, so when the procedure returns several rows
                    // only the last one is kept. With no rows, the returned object keeps its
                    // default values.
                    while (objData.Read())
                    {

                        // OrderID is filled only in this branch; the bill branches fill BillID
                        // instead and leave OrderID at its default.
                        obj.OrderID = Convert.ToInt32(objData["OrderID"]);
                        obj.SampleNo = objData["SampleNo"].ToString();
                        obj.PatientName = objData["PatientName"].ToString();
                        obj.BillNo = objData["BillNo"].ToString();
                        obj.UHID = objData["UHID"].ToString();
                        obj.Mobile = objData["Mobile"].ToString();
                        obj.EmailID = objData["EmailID"].ToString();
                        obj.DoctorName = objData["DoctorName"].ToString();
                        obj.AgeSex = objData["AgeSex"].ToString();
                    }

                    return obj;
                }
                catch (Exception)
                {
                    throw;
                }
                #endregion

            }
            else if (HttpContext.Current.Session["BilliD"] != null  && HttpContext.Current.Session["GroupID"] == null)
            {

                // Convert.ToInt32 turns the boxed session value into the @ID parameter. A
                // non-numeric value throws and reaches the caller through the rethrow below.
                Int32 BillID = Convert.ToInt32(HttpContext.Current.Session["BillID"]);

                #region [ SP Call ]
                if (!UserSession.CheckSession())
                    return null;

                ParameterList sqlList = new ParameterList();
                try
                {
                    String sqlCommand = "Pro_Labourtary_GetPathologyPatientDetail";

                    sqlList.Add(new SQLParameter("@ID", BillID));
                    // 'B' selects the bill-level lookup in the shared procedure, with the bill ID
                    // as @ID.
                    sqlList.Add(new SQLParameter("@Action", 'B'));
                    DataTableReader objData = ExecuteQuery.ExecuteReader(sqlCommand, sqlList);

                    while (objData.Read())
                    {

                        obj.BillID = Convert.ToInt32(objData["BillID"]);
                    
                        obj.SampleNo = objData["SampleNo"].ToString();
                        obj.PatientName = objData["PatientName"].ToString();
                        obj.BillNo = objData["BillNo"].ToString();
                        obj.UHID = objData["UHID"].ToString();
                        obj.Mobile = objData["Mobile"].ToString();
                        obj.EmailID = objData["EmailID"].ToString();
                        obj.DoctorName = objData["DoctorName"].ToString();
                        obj.AgeSex = objData["AgeSex"].ToString();
                    }

                    return obj;
                }
                catch (Exception)
                {
                    throw;
                }
                #endregion

            }
            else if (HttpContext.Current.Session["BilliD"] != null && HttpContext.Current.Session["GroupID"] != null)
            {

                // Same bill ID source as the branch above; only the action code differs.
                Int32 BillID = Convert.ToInt32(HttpContext.Current.Session["BillID"]);
               
                #region [ SP Call ]
                if (!UserSession.CheckSession())
                    return null;

                ParameterList sqlList = new ParameterList();
                try
                {
                    String sqlCommand = "Pro_Labourtary_GetPathologyPatientDetail";

                    sqlList.Add(new SQLParameter("@ID", BillID));
                    // "BG" selects the bill-and-group lookup, but only the BillID is sent; the
                    // GroupID in session is not passed to the procedure.
                    sqlList.Add(new SQLParameter("@Action", "BG"));
                    DataTableReader objData = ExecuteQuery.ExecuteReader(sqlCommand, sqlList);

                    while (objData.Read())
                    {

                        obj.BillID = Convert.ToInt32(objData["BillID"]);
                     
                        obj.SampleNo = objData["SampleNo"].ToString();
                        obj.PatientName = objData["PatientName"].ToString();
                        obj.BillNo = objData["BillNo"].ToString();
                        obj.UHID = objData["UHID"].ToString();
                        obj.Mobile = objData["Mobile"].ToString();
                        obj.EmailID = objData["EmailID"].ToString();
                        obj.DoctorName = objData["DoctorName"].ToString();
                        obj.AgeSex = objData["AgeSex"].ToString();
                    }

                    return obj;
                }
                catch (Exception)
                {
                    throw;
                }
                #endregion

            }
            else
                return obj;
        }

        /// <summary>
        /// Loads the editable result rows for the current scope and caches them as
        /// Session["TestStructure"]. FillResult, SaveResult, SaveHelpDetail and FillRecheck later
        /// address that list by index. The branch is picked in order: OrderID with ItemID, then
        /// BillID alone, then BillID with SampleID, then BillID with GroupID. Each branch calls its
        /// own procedure but maps the same columns. With no matching keys, the empty list is
        /// returned and the session is not touched.
        /// </summary>
        [WebMethod]
        public static PathologyDetailList GetStructure()
        {
            PathologyDetailList objData = new PathologyDetailList();

            if (HttpContext.Current.Session["OrderID"] != null)
            {
                Int32 OrderID = Convert.ToInt32(HttpContext.Current.Session["OrderID"]);
                // The ItemID from session is passed as the @TestID filter alongside the order.
                Int32 ItemID = Convert.ToInt32(HttpContext.Current.Session["ItemID"]);

                #region [ SP Call ]
                if (!UserSession.CheckSession())
                    return null;

                ParameterList sqlList = new ParameterList();
                try
                {
                    String sqlCommand = "Pro_Labourtary_GetTestResultByOrderID";

                    sqlList.Add(new SQLParameter("@OrderID", OrderID));
                    sqlList.Add(new SQLParameter("@TestID", ItemID));
                    // The reader is consumed in full, and each row becomes one PathologyDetail in
                    // procedure order. That order fixes the index the client later sends to
                    // FillResult, SaveHelpDetail and FillRecheck.
                    DataTableReader objSData = ExecuteQuery.ExecuteReader(sqlCommand, sqlList);

                    while (objSData.Read())
                    {
                        PathologyDetail objSample = new PathologyDetail();

                        // Integer and boolean columns go through Convert, so a DBNull in any of
                        // them throws, and the exception is rethrown below. String columns use
                        // ToString, which turns DBNull into an empty string.
                        objSample.RowNumber = Convert.ToInt32(objSData["RowNumber"]);
                        objSample.BillOrderID = Convert.ToInt32(objSData["BillOrderID"]);
                        objSample.TestOrderID = Convert.ToInt32(objSData["TestOrderID"]);
                        objSample.ItemOrder = Convert.ToInt32(objSData["ItemOrderID"]);
                        objSample.ProfileID = Convert.ToInt32(objSData["ProfileID"]);
                        objSample.TestID = Convert.ToInt32(objSData["TestID"]);
                        objSample.ItemID = Convert.ToInt32(objSData["ItemID"]);

                        objSample.ProfileName = objSData["ProfileName"].ToString();
                        objSample.TestName = objSData["TestName"].ToString();
                        objSample.ItemName = objSData["ItemName"].ToString();
                        objSample.ISN = objSData["ISN"].ToString();
                        // The stored result and its HTML become the editable defaults. FillResult,
                        // SaveHelpDetail and the machine merge overwrite these two fields, and
                        // SaveResult writes them back.
                        objSample.DefaultResult = objSData["Result"].ToString();
                        objSample.DefaultResultHtml = objSData["ResultHtml"].ToString();
                        // Formula, NormalRange, FormatResult and AlarmRange drive FillResult's
                        // calculation, flag, number format and alarm message for this row. INTCode
                        // is the key matched against machine TestCode values.
                        objSample.Formula = objSData["Formula"].ToString();
                        objSample.Unit = objSData["Unit"].ToString();
                        objSample.NormalRange = objSData["NormalRange"].ToString();
                        objSample.FormatResult = objSData["FormatResult"].ToString();
                        objSample.AlarmRange = objSData["AlarmRange"].ToString();
                        objSample.Flag = objSData["Flag"].ToString();
                        objSample.INTCode = objSData["INTCode"].ToString();
                        objSample.IsHelp = Convert.ToBoolean(objSData["IsHelp"]);
                        objSample.IsDescriptive = Convert.ToBoolean(objSData["IsDescriptive"]);
                        objSample.IsFullLength = Convert.ToBoolean(objSData["IsFullLength"]);
                        objSample.ResultStatus = objSData["ResultStatus"].ToString();
                        objSample.Recheck = objSData["Recheck"].ToString();
                        objSample.Remark = objSData["Remark"].ToString();

                        objData.Add(objSample);
                    }

                    // The list must be in session before the machine merge runs, because
                    // FillResultFromInerfacingData and FillResult both read
                    // Session["TestStructure"] rather than taking the list as an argument.
                    HttpContext.Current.Session["TestStructure"] = objData;
                   
                    // Overlays instrument results on this same list object, so objData returned
                    // below already carries the machine values and their recalculated flags.
                    FillResultFromMachineInterfacing();

                    
                    return objData;
                }
                catch (Exception)
                {
                    throw;
                }
                #endregion
            }

            else if (HttpContext.Current.Session["BillID"] != null && HttpContext.Current.Session["SampleID"] == null && HttpContext.Current.Session["GroupID"] == null)
            {
                // Reached only when BillID is set and neither SampleID nor GroupID is, so the
                // bill-wide procedure receives just the bill ID.
                Int32 BillID = Convert.ToInt32(HttpContext.Current.Session["BillID"]);

                #region [ SP Call ]
                if (!UserSession.CheckSession())
                    return null;

                ParameterList sqlList = new ParameterList();
                try
                {
                    String sqlCommand = "Pro_Labourtary_GetTestResultByBillID";

                    sqlList.Add(new SQLParameter("@BillID", BillID));
                    DataTableReader objSData = ExecuteQuery.ExecuteReader(sqlCommand, sqlList);

                    while (objSData.Read())
                    {
                        PathologyDetail objSample = new PathologyDetail();

                        objSample.RowNumber = Convert.ToInt32(objSData["RowNumber"]);
                        objSample.BillOrderID = Convert.ToInt32(objSData["BillOrderID"]);
                        objSample.TestOrderID = Convert.ToInt32(objSData["TestOrderID"]);
                        objSample.ItemOrder = Convert.ToInt32(objSData["ItemOrderID"]);
                        objSample.ProfileID = Convert.ToInt32(objSData["ProfileID"]);
                        objSample.TestID = Convert.ToInt32(objSData["TestID"]);
                        objSample.ItemID = Convert.ToInt32(objSData["ItemID"]);

                        objSample.ProfileName = objSData["ProfileName"].ToString();
                        objSample.TestName = objSData["TestName"].ToString();
                        objSample.ItemName = objSData["ItemName"].ToString();
                        objSample.ISN = objSData["ISN"].ToString();
                        objSample.DefaultResult = objSData["Result"].ToString();
                        objSample.DefaultResultHtml = objSData["ResultHtml"].ToString();
                        objSample.Formula = objSData["Formula"].ToString();
                        objSample.Unit = objSData["Unit"].ToString();
                        objSample.NormalRange = objSData["NormalRange"].ToString();
                        objSample.FormatResult = objSData["FormatResult"].ToString();
                        objSample.AlarmRange = objSData["AlarmRange"].ToString();
                        objSample.Flag = objSData["Flag"].ToString();
                        objSample.INTCode = objSData["INTCode"].ToString();
                        objSample.IsHelp = Convert.ToBoolean(objSData["IsHelp"]);
                        objSample.IsDescriptive = Convert.ToBoolean(objSData["IsDescriptive"]);
                        objSample.IsFullLength = Convert.ToBoolean(objSData["IsFullLength"]);
                        objSample.ResultStatus = objSData["ResultStatus"].ToString();
                        objSample.Remark = objSData["Remark"].ToString();
                        objSample.Recheck = objSData["Recheck"].ToString();
                        

                        objData.Add(objSample);
                    }
                    HttpContext.Current.Session["TestStructure"] = objData;
                    // Same merge as the order branch. OrderID is absent here, so the machine
                    // lookup is keyed by BillID.
                    FillResultFromMachineInterfacing();
                    return objData;
                }
                catch (Exception)
                {
                    throw;
                }
                #endregion

            }
            else if (HttpContext.Current.Session["BillID"] != null && HttpContext.Current.Session["SampleID"] != null)
            {
                // SampleID takes precedence over GroupID. When both are set this branch runs and
                // the group branch below is never reached.
                Int32 BillID = Convert.ToInt32(HttpContext.Current.Session["BillID"]);
                Int32 SampleID = Convert.ToInt32(HttpContext.Current.Session["SampleID"]);

                #region [ SP Call ]
                if (!UserSession.CheckSession())
                    return null;

                ParameterList sqlList = new ParameterList();
                try
                {
                    // The sample-wise procedure takes both the bill ID and the sample ID.
                    String sqlCommand = "Pro_Labourtary_GetTestResultBySampleWise";

                    sqlList.Add(new SQLParameter("@BillID", BillID));
                    sqlList.Add(new SQLParameter("@SampleID", SampleID));
                    DataTableReader objSData = ExecuteQuery.ExecuteReader(sqlCommand, sqlList);

                    while (objSData.Read())
                    {
                        PathologyDetail objSample = new PathologyDetail();

                        objSample.RowNumber = Convert.ToInt32(objSData["RowNumber"]);
                        objSample.BillOrderID = Convert.ToInt32(objSData["BillOrderID"]);
                        objSample.TestOrderID = Convert.ToInt32(objSData["TestOrderID"]);
                        objSample.ItemOrder = Convert.ToInt32(objSData["ItemOrderID"]);
                        objSample.ProfileID = Convert.ToInt32(objSData["ProfileID"]);
                        objSample.TestID = Convert.ToInt32(objSData["TestID"]);
                        objSample.ItemID = Convert.ToInt32(objSData["ItemID"]);

                        objSample.ProfileName = objSData["ProfileName"].ToString();
                        objSample.TestName = objSData["TestName"].ToString();
                        objSample.ItemName = objSData["ItemName"].ToString();
                        objSample.ISN = objSData["ISN"].ToString();
                        objSample.DefaultResult = objSData["Result"].ToString();
                        objSample.DefaultResultHtml = objSData["ResultHtml"].ToString();
                        objSample.Formula = objSData["Formula"].ToString();
                        objSample.Unit = objSData["Unit"].ToString();
                        objSample.NormalRange = objSData["NormalRange"].ToString();
                        objSample.FormatResult = objSData["FormatResult"].ToString();
                        objSample.AlarmRange = objSData["AlarmRange"].ToString();
                        objSample.Flag = objSData["Flag"].ToString();
                        objSample.INTCode = objSData["INTCode"].ToString();
                        objSample.IsHelp = Convert.ToBoolean(objSData["IsHelp"]);
                        objSample.IsDescriptive = Convert.ToBoolean(objSData["IsDescriptive"]);
                        objSample.IsFullLength = Convert.ToBoolean(objSData["IsFullLength"]);
                        objSample.ResultStatus = objSData["ResultStatus"].ToString();
                        objSample.Recheck = objSData["Recheck"].ToString();
                        objSample.Remark = objSData["Remark"].ToString();

                        objData.Add(objSample);
                    }
                    HttpContext.Current.Session["TestStructure"] = objData;
                    FillResultFromMachineInterfacing();
                    return objData;
                }
                catch (Exception)
                {
                    throw;
                }
                #endregion
            }
            else if (HttpContext.Current.Session["BillID"] != null && HttpContext.Current.Session["GroupID"]  != null)
            {
                // Reached only with GroupID set and SampleID absent; both IDs go to the group-wise
                // procedure.
                Int32 BillID = Convert.ToInt32(HttpContext.Current.Session["BillID"]);
                Int32 GroupID = Convert.ToInt32(HttpContext.Current.Session["GroupID"]);

                #region [ SP Call ]
                if (!UserSession.CheckSession())
                    return null;

                ParameterList sqlList = new ParameterList();
                try
                {
                    String sqlCommand = "Pro_Labourtary_GetTestResultByGroupWise";

                    sqlList.Add(new SQLParameter("@BillID", BillID));
                    sqlList.Add(new SQLParameter("@GroupID", GroupID));
                    DataTableReader objSData = ExecuteQuery.ExecuteReader(sqlCommand, sqlList);

                    while (objSData.Read())
                    {
                        PathologyDetail objSample = new PathologyDetail();

                        objSample.RowNumber = Convert.ToInt32(objSData["RowNumber"]);
                        objSample.BillOrderID = Convert.ToInt32(objSData["BillOrderID"]);
                        objSample.TestOrderID = Convert.ToInt32(objSData["TestOrderID"]);
                        objSample.ItemOrder = Convert.ToInt32(objSData["ItemOrderID"]);
                        objSample.ProfileID = Convert.ToInt32(objSData["ProfileID"]);
                        objSample.TestID = Convert.ToInt32(objSData["TestID"]);
                        objSample.ItemID = Convert.ToInt32(objSData["ItemID"]);

                        objSample.ProfileName = objSData["ProfileName"].ToString();
                        objSample.TestName = objSData["TestName"].ToString();
                        objSample.ItemName = objSData["ItemName"].ToString();
                        objSample.ISN = objSData["ISN"].ToString();
                        objSample.DefaultResult = objSData["Result"].ToString();
                        objSample.DefaultResultHtml = objSData["ResultHtml"].ToString();
                        objSample.Formula = objSData["Formula"].ToString();
                        objSample.Unit = objSData["Unit"].ToString();
                        objSample.NormalRange = objSData["NormalRange"].ToString();
                        objSample.AlarmRange = objSData["AlarmRange"].ToString();
                        objSample.Flag = objSData["Flag"].ToString();
                        objSample.INTCode = objSData["INTCode"].ToString();
                        objSample.FormatResult = objSData["FormatResult"].ToString();
                        objSample.IsHelp = Convert.ToBoolean(objSData["IsHelp"]);
                        objSample.IsDescriptive = Convert.ToBoolean(objSData["IsDescriptive"]);
                        objSample.IsFullLength = Convert.ToBoolean(objSData["IsFullLength"]);
                        objSample.ResultStatus = objSData["ResultStatus"].ToString();
                        objSample.Recheck = objSData["Recheck"].ToString();
                        objSample.Remark = objSData["Remark"].ToString();

                       
                        objData.Add(objSample);
                    }
                    HttpContext.Current.Session["TestStructure"] = objData;
                    
                    FillResultFromMachineInterfacing();
                    return objData;
                }
                catch (Exception)
                {
                    throw;
                }
                #endregion
            }
            else
                return objData;
        }

        /// <summary>
        /// Applies one entered value to the row at index in the cached structure. It returns a
        /// message string when a check produced one, otherwise the whole updated list. The steps
        /// run in a fixed order: formula evaluation, normal-range flag on the unformatted value,
        /// number formatting, alarm check, then storing the value and marking related rows as OK.
        /// FillResultFromInerfacingData also calls it for machine values and ignores its return
        /// value.
        /// </summary>
        [WebMethod]
        public static object FillResult(int index,string result)
        {

            string retVal = "";

            // This is the list object cached by GetStructure, and every change below is made to it
            // in place. When GetStructure has not run, a text message comes back instead.
            PathologyDetailList PathologyData = (PathologyDetailList)HttpContext.Current.Session["TestStructure"];

            if (PathologyData == null)
                return "Please Select Valid Result Structure!!!";
            
            // Both flags are set before the final value is known. IsFill is set again below only
            // for a non-empty result, so an entry cleared by a formula still keeps IsFill true
            // from here.
            PathologyData[index].IsRecheck = true;
            PathologyData[index].IsFill = true;

            decimal rslt;
            // A formula is a string of tokens and operators such as A+B, optionally with
            // parentheses or an =value check at the end. GetColvalue resolves each token against
            // the Formula text of other rows in the same test.
            if (PathologyData[index].Formula.ToString() != "")
            {

              
                string strFormula = PathologyData[index].Formula.ToString();
                // Tritment adds up the value of every inner group evaluated. It is passed as the
                // fallback text for the last group, so it is what comes back when that last group
                // contains no operator.
                Double Tritment = 0;
                string fstartwith = strFormula;
                bool @continue = true;
                // Parentheses are resolved innermost first. Each pass finds the first ')' and the
                // nearest '(' before it, evaluates the text between them, and splices the number
                // back in. With A=1, B=2 and C=3, "((A+B)*C)" becomes "(3*C)" on the first pass
                // with Tritment 3, and the second pass evaluates "3*C" to 9.
                while (fstartwith.Contains("("))
                {

                    // Splitting on '(' gives one more piece than there are '(' characters, so
                    // Length - 1 == 1 means this is the last open parenthesis.
                    if (fstartwith.Split(new char[] { '(' }).Length - 1 == 1)
                        @continue = false;
                    int i = fstartwith.IndexOf(')');
                    int s = fstartwith.LastIndexOf('(', i);
                    string fquetionresult = fstartwith.Substring(s + 1, i - s - 1);
                    string frplcsstring = fstartwith.Substring(s, i - s + 1);
                    if (@continue == true)
                    {
                        double t = Convert.ToDouble(GetFormulaResult(result, fquetionresult, PathologyData, index).Replace("*", ""));
                        // Replace swaps every identical "(group)" at once, so a formula with two
                        // equal groups loses two '(' in one pass. It can then leave the loop with
                        // @continue still true.
                        fstartwith = fstartwith.Replace("(" + fquetionresult + ")", t.ToString());
                        Tritment = Tritment + t;
                        @continue = true;
                    }
                    else
                    {
                        // In the last pass every remaining parenthesis is dropped and the flat
                        // expression is evaluated. @continue stays false, so neither the '=' check
                        // nor the plain evaluation below runs.
                        string s_1 = fstartwith.Replace("(", "").Replace(")", "");
                        result = GetFormulaResult(Tritment.ToString(), s_1, PathologyData, index);
                        break;
                    }
                }
                // Reached with @continue true only when the loop never took its last-group branch,
                // which includes every formula without parentheses. For expr=value, expr is
                // evaluated and compared with value, and the result is cleared either way. With
                // A=60 and B=30, "A+B=100" gives 90, so retVal becomes "Your Input 90 < 100".
                if (@continue && fstartwith.Contains("="))
                {
                    int i = fstartwith.IndexOf('=');
                    string fquetionresult = fstartwith.Substring(0, i);
                    var str = GetFormulaResult(result, fquetionresult, PathologyData, index);
                    string i1 = fstartwith.Replace(fquetionresult + "=", "");
                    // The comparison is textual and ignores case, so "100" and "100.0" do not
                    // match and go on to the numeric message branch.
                    if (str.ToString().ToUpper() == i1.ToString().ToUpper())
                    {
                        result = "";
                    }
                    else
                    {
                        string tempmess = Convert.ToDouble(str.ToString()) <= Convert.ToDouble(i1.ToString()) ? "Your Input " + str + " < 100" : "Your Input " + str + " > 100";
                        result = "";
                        retVal = tempmess;
                    }
                }
                else if (@continue)
                    result = GetFormulaResult(result, fstartwith, PathologyData, index);
            }


          

            // The flag is computed before formatting, on the value the formula may have changed.
            // CheckNormalRange returns "" for non-numeric input, so text results never get a flag.
            PathologyData[index].Flag = CheckNormalRange(result, PathologyData[index].NormalRange);

            // Only numeric results are reformatted, with FormatResult used as a custom numeric
            // format string. An empty format becomes "0", which rounds to a whole number. For
            // example, FormatResult "0.00" turns 5.126 into "5.13", and with FormatResult empty
            // 5.6 becomes "6".
            if (result.Trim() != "" && decimal.TryParse(result, out rslt))
            {
                string x = PathologyData[index].FormatResult;
                if (x == "")
                    x = "0";

                double d;
                if (double.TryParse(result, out d))
                    result = string.Format("{0:" + x + "}", d);
            }

            // The alarm range is trimmed and upper-cased before checking, so "upto 50" matches the
            // UPTO form. Whenever an alarm range exists, retVal is overwritten with AlrmMsg, even
            // when that is empty. This drops any message set by the '=' check.
            if (PathologyData[index].AlarmRange.Trim() != "")
            {
                string AlrmMsg = "";
                string strAlarm = CheckAlarmRange(result, PathologyData[index].AlarmRange.Trim().ToUpper());
                if (strAlarm.Trim().Length > 1)
                {
                    // CheckAlarmRange returns a code: L- and G- carry the one-sided limit after
                    // the dash, LR and GR come from a two-sided range and report the whole range
                    // text, and U- carries the UPTO limit. For example, AlarmRange "2-8" with
                    // result 1 gives "LR-2", so the message ends with "2-8". A return without a
                    // known prefix leaves AlrmMsg empty.
                    if (strAlarm.Substring(0, 2) == "L-")
                        AlrmMsg = "Result exceeding your Lower Range " + strAlarm.Substring(2);
                    else if (strAlarm.Substring(0, 2) == "G-")
                        AlrmMsg = "Result exceeding your Upper Range " + strAlarm.Substring(2);
                    else if (strAlarm.Substring(0, 2) == "LR")
                        AlrmMsg = "Result exceeding your Lower Range " + PathologyData[index].AlarmRange.Trim();
                    else if (strAlarm.Substring(0, 2) == "GR")
                        AlrmMsg = "Result exceeding your Upper Range " + PathologyData[index].AlarmRange.Trim();
                    else if (strAlarm.Substring(0, 2) == "U-")
                        AlrmMsg = "Result exceeding your Upto Range " + strAlarm.Substring(2);

                }
                retVal = AlrmMsg;
            }

            // The value, possibly cleared or reformatted above, replaces the row's result. IsOk is
            // set on this row and then spread to related rows below.
            PathologyData[index].DefaultResult = result;
            PathologyData[index].IsOk = true;
            if (result.Trim() != "")
                PathologyData[index].IsFill = true;
            // For the {C}, {H} and {I} marker results the loaded IsFullLength is kept; any other
            // result resets it to false.
            if (PathologyData[index].DefaultResult == "{C}")
                PathologyData[index].IsFullLength = Convert.ToBoolean(PathologyData[index].IsFullLength);
            else if (PathologyData[index].DefaultResult == "{H}")
                PathologyData[index].IsFullLength = Convert.ToBoolean(PathologyData[index].IsFullLength);
            else if (PathologyData[index].DefaultResult == "{I}")
                PathologyData[index].IsFullLength = Convert.ToBoolean(PathologyData[index].IsFullLength);
            else
                PathologyData[index].IsFullLength = false;

            // A ProfileID above zero groups rows under a profile, and IsOk spreads to every row
            // sharing it. Otherwise IsOk spreads to every row sharing the TestID.
            if (PathologyData[index].ProfileID > 0)
                PathologyData.Where(ll => ll.ProfileID == PathologyData[index].ProfileID).ToList().ForEach(l => l.IsOk = true);
            else
                PathologyData.Where(ll => ll.TestID == PathologyData[index].TestID).ToList().ForEach(l => l.IsOk = true);

                // This assignment is outside the else and runs in both cases, writing the same
                // value as above.
                PathologyData[index].DefaultResult = result;
            

            // The same list is also stored under "BOTestResultItemList"; no method in this class
            // reads that key.
            HttpContext.Current.Session["BOTestResultItemList"] = PathologyData;

            // The caller receives either a string or the list, so the client must check which type
            // came back.
            if (retVal != "") return retVal; else return PathologyData;

        }

        /// <summary>
        /// Evaluates a flat formula strictly left to right with no operator precedence. It returns
        /// the number as text, or txt unchanged when there is nothing to evaluate. Characters
        /// between operators form a token; GetColvalue turns each token into a value, and
        /// Applyopration folds it into a running total starting from 0 with '+'. With A=1, B=2 and
        /// C=3, "A+B*C" gives (1+2)*3 = 9, not 7.
        /// </summary>
        private static string GetFormulaResult(string txt, string Formula,PathologyDetailList dt,int indx)
        {
           
                   
            string strcolvalue = "";
            string opration = "+";
            PathologyDetailList Data = dt;
           

            // With no list or an empty formula, the input comes back as-is. A one-character
            // formula also returns txt, because evaluation needs at least two characters.
            if (Data == null || Formula == "")
                return txt;
            
            if (!string.IsNullOrEmpty(Formula.ToString()))
            {
                if (Formula.Length > 1)
                {

                    strcolvalue = "";
                    opration = "+";

                    int loopcount1 = 0;
                    string fstartwith = Formula.ToString();
                    double valresult = 0;
                    // isconstant is true while a leading negative number is being read.
                    // isgetresult records that an operator was seen; without one txt is returned
                    // unchanged, so a formula like "AB" yields the entered value.
                    bool isconstant = false;
                    bool isgetresult = false;
                    // loopcount1 holds the position just after the last operator, so the default
                    // case re-reads the whole token from there up to the current character. A
                    // multi-character token is therefore built one character at a time.
                    for (int pintersionresult = 0; pintersionresult <= fstartwith.Length - 1; pintersionresult++)
                    {
                        int j = pintersionresult + 1;
                        string AC = fstartwith.Substring(pintersionresult, 1);
                        // Only the first character can start a negative constant; a '-' anywhere
                        // else is subtraction.
                        if (pintersionresult == 0)
                        {
                            if (AC.ToString() == "-")
                            {
                                strcolvalue = strcolvalue + AC;
                                isconstant = true;
                                continue;
                            }
                        }
                        else
                        {
                            // While in a negative constant, digits are appended. The first
                            // non-digit ends it and is then handled by the switch, so "-2*A" gives
                            // the token "-2" followed by '*'. A '.' falls to the default case,
                            // which re-reads from position 0, so "-2.5" still forms one token.
                            if (isconstant == true)
                            {
                                decimal val;
                                if (!decimal.TryParse(AC.ToString(), out val))
                                    isconstant = false;
                                else
                                {
                                    strcolvalue = strcolvalue + AC;
                                    continue;
                                }
                            }
                        }

                        // Each operator case closes the current token. It folds that token into
                        // valresult using the previous operator, then keeps its own operator for
                        // the next token.
                        switch (AC)
                        {
                            case "+":
                                loopcount1 = pintersionresult + 1;
                                string optrationnew = "+";
                                valresult = Applyopration(GetColvalue(strcolvalue, Data, indx), opration, valresult);
                                opration = optrationnew;
                                isgetresult = true;
                                break;
                            case "-":
                                loopcount1 = pintersionresult + 1;
                                string optration = "-";

                                valresult = Applyopration(GetColvalue(strcolvalue, Data, indx), opration, valresult);
                                opration = optration;
                                isgetresult = true;
                                break;
                            case "*":
                                loopcount1 = pintersionresult + 1;
                                string optration1 = "*";

                                valresult = Applyopration(GetColvalue(strcolvalue, Data, indx), opration, valresult);
                                opration = optration1;
                                isgetresult = true;
                                break;
                            case "/":
                                loopcount1 = pintersionresult + 1;
                                string optration2 = "/";
                                valresult = Applyopration(GetColvalue(strcolvalue, Data, indx), opration, valresult);
                                opration = optration2;
                                isgetresult = true;
                                break;
                            case "^":
                                loopcount1 = pintersionresult + 1;
                                string optration3 = "^";
                                valresult = Applyopration(GetColvalue(strcolvalue, Data, indx), opration, valresult);
                                opration = optration3;
                                isgetresult = true;
                                break;

                            // Any non-operator character extends the current token, which runs
                            // from loopcount1 up to and including this character.
                            default:
                                strcolvalue = fstartwith.Substring(loopcount1, j - loopcount1);

                                break;
                        }

                    }


                    // The last token has no operator after it, so it is folded in here with the
                    // last operator seen.
                    if (isgetresult == true)
                    {
                        txt = Applyopration(GetColvalue(strcolvalue, Data, indx), opration, valresult).ToString();
                    }
                   
                }

            }

            return txt;
        }

        /// <summary>
        /// Returns the flag for a numeric result against a normal range: "L" below, "H" above, ""
        /// inside. The accepted forms are "&gt;x", "&lt;x", "a-b" with the dash not first, and text
        /// holding upper-case UPTO followed by the limit. Examples: "10-20" with 25 gives "H" and
        /// with 8 gives "L", "&gt;4" with 3 gives "L", and "UPTO5" with 7 gives "H7". Parse
        /// failures in the two-sided or UPTO forms return "" through the outer catch.
        /// </summary>
        private static string CheckNormalRange(string txt, string NormalRange)
        {
            double s;
            try
            {
                // Non-numeric results, such as descriptive text or marker strings, get no flag.
                if (!double.TryParse(txt.ToString(), out s))
                    return "";
                string _str = NormalRange;
                if (_str.Trim() == "")
                    return "";
                // The first character decides the form, and leading spaces are not trimmed, so "
                // >4" is read as neither one-sided form and ends with no flag.
                string ch = _str.Substring(0, 1);
                if (ch == ">" || ch == "<")
                {
                    if (ch == ">")
                    {
                        try
                        {
                            // Replace removes every '>', and the rest is parsed as the lower
                            // limit, so ">4.5" flags results below 4.5 as "L" and never flags
                            // high.
                            Double nrl = Convert.ToDouble(_str.Replace(">", "").ToString());
                            txt = Convert.ToDouble(txt.ToString()) < nrl ? "L" : "";
                        }
                        catch
                        {
                            txt = "";
                        }
                    }
                    else if (ch == "<")
                    {
                        try
                        {
                            // This mirrors the '>' form: the text after '<' is the upper limit,
                            // and a result above it is flagged "H".
                            Double nrh = Convert.ToDouble(_str.Replace("<", "").ToString());
                            txt = Convert.ToDouble(txt.ToString()) > nrh ? "H" : "";
                        }
                        catch
                        {

                        }
                    }
                }
                else
                {
                    int i = _str.IndexOf("-");
                    double d;
                    if (double.TryParse(txt.ToString(), out d))
                    {
                        if (i > 0)
                        {
                            // For the two-sided form both bounds are inclusive, so 10 and 20 are
                            // both inside "10-20".
                            string[] strspt = _str.Split(new char[] { '-' });

                            if (strspt.Length == 2)
                            {

                                if (Convert.ToDouble(txt.ToString()) < Convert.ToDouble(strspt[0]) || Convert.ToDouble(txt.ToString()) > Convert.ToDouble(strspt[1]))
                                {
                                    if (Convert.ToDouble(txt.ToString()) < Convert.ToDouble(strspt[0]))
                                        txt = "L"; //as low
                                    else if (Convert.ToDouble(txt.ToString()) > Convert.ToDouble(strspt[1]))
                                        txt = "H"; //as High
                                }
                                else
                                    txt = "";
                            }


                        }
                        else if (!_str.IndexOf("UPTO").Equals(-1))
                        {
                            Double dpt = Convert.ToDouble(_str.Replace("UPTO", "").ToString());
                            txt = Convert.ToDouble(txt.ToString()) <= dpt ? "" : "H" + txt.ToString();
                        }
                        else
                            txt = "";
                    }
                }
                return txt;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Uses the same range forms as CheckNormalRange but returns a code that FillResult turns
        /// into a message. The codes are "L-" or "G-" plus the limit, "LR-" or "GR-" plus the
        /// crossed bound, "U-" plus the UPTO limit, and "" when inside. FillResult has already
        /// trimmed and upper-cased the range. Examples: "&gt;4" with 3 gives "L-4", and "2-8" with
        /// 9 gives "GR-8".
        /// </summary>
        private static string CheckAlarmRange(string txt, string AlarmRange)
        {
            decimal d;
            // Non-numeric or empty results return "" and raise no alarm.
            if (!decimal.TryParse(txt.ToString(), out d))

                return "";

            else
            {
                string _str = AlarmRange;

                if (_str.Trim() == "")
                    return "";
                else
                {

                    string ch = _str.Substring(0, 1);
                    if (ch == ">" || ch == "<")
                    {
                        if (ch == ">")
                        {
                            try
                            {
                                Double nrl = Convert.ToDouble(_str.Replace(">", "").ToString());
                                txt = Convert.ToDouble(txt.ToString()) < nrl ? "L-" + nrl.ToString() : "";
                            }
                            catch
                            {
                                txt = "";
                            }
                        }
                        else if (ch == "<")
                        {
                            try
                            {
                                Double nrh = Convert.ToDouble(_str.Replace("<", "").ToString());
                                txt = Convert.ToDouble(txt.ToString()) > nrh ? "G-" + nrh.ToString() : "";
                            }
                            catch
                            {

                            }
                        }
                    }
                    else if (_str.IndexOf("-") > 0)
                    {
                        string[] strspt = _str.Split(new char[] { '-' });

                        if (strspt.Length == 2)
                        {
                            if (Convert.ToDouble(txt.ToString()) < Convert.ToDouble(strspt[0]) || Convert.ToDouble(txt.ToString()) > Convert.ToDouble(strspt[1]))
                            {
                                if (Convert.ToDouble(txt.ToString()) < Convert.ToDouble(strspt[0]))
                                    txt = "LR-" + Convert.ToDouble(strspt[0]).ToString(); //as low
                                else if (Convert.ToDouble(txt.ToString()) > Convert.ToDouble(strspt[1]))
                                    txt = "GR-" + Convert.ToDouble(strspt[1]).ToString(); //as High
                            }
                            else
                                txt = "";
                        }




                    }
                    else if (!_str.IndexOf("UPTO").Equals(-1))
                    {
                        // A value at the limit is accepted; above it the code is "U-" plus the
                        // limit, so "UPTO50" with 60 gives "U-50".
                        Double dpt = Convert.ToDouble(_str.Replace("UPTO", "").ToString());
                        txt = Convert.ToDouble(txt.ToString()) <= dpt ? "" : "U-" + dpt.ToString();
                    }
                    // A range in none of these forms, such as one starting with '-', returns the
                    // input value unchanged, which FillResult treats as no alarm.
                    return txt;
                }
            }
        }
         
        
        /// <summary>
        /// Resolves one formula token to text. Among rows with the same TestID as row indx, it
        /// takes the first whose Formula equals the token ignoring case and returns that row's
        /// DefaultResult without a leading '*'. With no match, the empty catch leaves strspl empty,
        /// and the token itself is returned if it parses as a number, otherwise "". For example,
        /// token "2" gives "2", and a token whose row holds "*13" gives "13".
        /// </summary>
        private static string GetColvalue(string ColString,PathologyDetailList rDt,int indx)
        {
            string strspl = "";
            try
            {
                

                strspl = rDt.Where(k=>k.TestID==rDt[indx].TestID).FirstOrDefault(r => r.Formula.ToUpper() == ColString.ToUpper()).DefaultResult.ToString();
            }
            catch
            {


            }
            double val;
            // An empty DefaultResult on a matched row falls through to the numeric check as well,
            // so a referenced row with no result becomes "" and then 0 in Applyopration.
            return (strspl != "" ? (strspl.Substring(0, 1) == "*" ? strspl.Substring(1, strspl.Length - 1) : strspl) : ((double.TryParse(ColString, out val)) ? ColString : ""));
        }
        /// <summary>
        /// Combines the running total with one operand: total+v, total-v, total*v, total/v, or
        /// total raised to v. Here v is the operand parsed as a double, and any non-numeric operand
        /// counts as 0. Division by zero follows double arithmetic and gives infinity or NaN
        /// without throwing. An unrecognised operator returns v itself. For example, total 8 with
        /// operand "2" and "^" gives 64.
        /// </summary>
        private static double Applyopration(string strcolvalue, string opration, double FormulaValue)
        {
            double ChkValDobuple;
            double Value;

            if (!double.TryParse(strcolvalue, out ChkValDobuple))
            {
                strcolvalue = "0";
            }
            Value = Convert.ToDouble(strcolvalue);
            switch (opration)
            {
                case "+":
                    Value = FormulaValue + Value;
                        break;
                    
                case "-":
                    Value = FormulaValue - Value;
                        break;
                    
                case "*":
                    Value = FormulaValue * Value;
                   break;
                case "/":
                    Value = FormulaValue / Value;
                        break;
                    
                case "^":
                   Value = Math.Pow(FormulaValue, Value);
                    break;
            }
            return Value;
        }

        /// <summary>
        /// Writes every row of the cached structure back to the database and then saves SMS and
        /// email records. The branch follows the same session-key order as GetStructure. Each
        /// branch proceeds only while an active AVRM setting exists; otherwise the reply carries a
        /// not-authorized message with MessageID 0. Inside a branch, an optional delete call, a
        /// second delete call and one insert per row are queued and sent in one ExecuteNonQuery
        /// call. An exception inside that try returns null.
        /// </summary>
        [WebMethod]
        public static MessageDetail SaveResult(string IsValid,string RStatus,string RDoctorID,string ResultRemark)
        {
            PathologyDetailList Data = (PathologyDetailList)HttpContext.Current.Session["TestStructure"];
            // The bill and centre are looked up from the first row's BillOrderID and come back as
            // text. The centre query uses isnull to fall back to 0 when the bill has no centre.
            string BillID = AlertMessage.Get_details("select BillID from Bill_OrderDetail with (nolock) where Orderid='" + Data[0].BillOrderID.ToString() + "'");
            string CentreID = AlertMessage.Get_details("select top 1 isnull((select top 1 CentreID from Bill_BillDetail with (nolock) where BillID=Bill_OrderDetail.BillID),0)   from Bill_OrderDetail with (nolock) where Orderid='" + Data[0].BillOrderID.ToString() + "'");
            MessageDetail obj = new MessageDetail();
            if (HttpContext.Current.Session["OrderID"] != null)
            {
              
                string IsRstatus = AlertMessage.Get_details("select Count(*) from Labourtary_PathologyReporting where OrderID='" + Convert.ToInt32(HttpContext.Current.Session["OrderID"]).ToString() + "' and ResultStatus in ('B','I','C')");
                bool IsValue = false;
                // IsValue ends true when at least one AVRM setting is active; the Where already
                // filters on Active, so the loop can only assign true.
                var list = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "AVRM" && o.Active == true);
                foreach (var l in list)
                    IsValue = l.Active;

                if (IsValue)
                {
                    ParameterList lstParam = new ParameterList();
                    TransactionQueryList tqry = new TransactionQueryList();
                    try
                    {
                        // An IsValid other than "0" adds an extra delete call with action "V". It
                        // is queued ahead of the "D" delete, and both come before the inserts.
                        if (IsValid != "0")
                        {
                            ParameterList lstParams = new ParameterList();
                            lstParams.Add(new SQLParameter("@ID", Data[0].BillOrderID));
                            lstParams.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                            lstParams.Add(new SQLParameter("@Action", "V"));

                            tqry.Add(new TransactionQuery { ProcedureName = "Pro_Labourtary_ResultDetailDelete", SQLParameters = lstParams });


                        }

                        ParameterList lstParamss = new ParameterList();
                        lstParamss.Add(new SQLParameter("@ID", Data[0].BillOrderID));
                        lstParamss.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                        lstParamss.Add(new SQLParameter("@Action", "D"));

                        tqry.Add(new TransactionQuery { ProcedureName = "Pro_Labourtary_ResultDetailDelete", SQLParameters = lstParamss });

                     
                        // One insert is queued per row, with @TestResultID 0 and @Action "I". The
                        // remark, status and reporting doctor come from the caller and apply to
                        // every row.
                        foreach (var l in Data)
                        {
                        #region [SPCALL]
                        lstParam = new ParameterList();
                        string strSql = "Pro_Labourtary_ResultDetail";


                        lstParam.Add(new SQLParameter("@TestResultID",0));
                        lstParam.Add(new SQLParameter("@Remark", ResultRemark));
                        lstParam.Add(new SQLParameter("@BillID", BillID));
                        lstParam.Add(new SQLParameter("@OrderID", l.BillOrderID));
                        // Formatting DateTime.Now as "dd/MM/yyyy" and parsing it back drops the
                        // time, giving today at midnight. The next line parses only "HH:mm", which
                        // gives today's date at the current hour and minute with seconds cut off.
                        lstParam.Add(new SQLParameter("@ResultDate",DateTime.ParseExact(DateTime.Now.ToString("dd/MM/yyyy"), "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                        lstParam.Add(new SQLParameter("@ResultTime", DateTime.ParseExact(DateTime.Now.ToString("HH:mm"), "HH:mm", CultureInfo.InvariantCulture)));
                        lstParam.Add(new SQLParameter("@ProfileID", l.ProfileID));
                        lstParam.Add(new SQLParameter("@TestID", l.TestID));
                        lstParam.Add(new SQLParameter("@ItemID", l.ItemID));
                        lstParam.Add(new SQLParameter("@TestResult", l.DefaultResult));
                        // HTML is saved only for help rows and for the {H}, {I} and {C} marker
                        // results. Carriage returns, newlines, tabs and the literal text \t\ are
                        // removed first, and every other row sends an empty string.
                        if (l.IsHelp || l.DefaultResult == "{H}" || l.DefaultResult == "{I}" || l.DefaultResult == "{C}")
                            lstParam.Add(new SQLParameter("@TestResulthtml", l.DefaultResultHtml.Replace("\r", "").Replace("\n", "").Replace("\t", "").Replace("\\t\\", "").Trim()));
                        else
                            lstParam.Add(new SQLParameter("@TestResulthtml", ""));
                        lstParam.Add(new SQLParameter("@Flag", l.Flag));
                        lstParam.Add(new SQLParameter("@IsDescriptive", l.IsDescriptive));
                        lstParam.Add(new SQLParameter("@IsFullLength", l.IsFullLength));
                        lstParam.Add(new SQLParameter("@NormalRange", l.NormalRange));
                        // MachineData is set only by the machine merge; rows without it send an
                        // empty string.
                        lstParam.Add(new SQLParameter("@MachineData", l.MachineData == null ? "" : l.MachineData));
                        lstParam.Add(new SQLParameter("@IsOk", l.IsOk));
                        lstParam.Add(new SQLParameter("@IsFill", l.IsFill));
                        lstParam.Add(new SQLParameter("@RStatus", RStatus));
                        lstParam.Add(new SQLParameter("@RDoctorID", RDoctorID));
                        lstParam.Add(new SQLParameter("@Recheck", l.Recheck));
                        lstParam.Add(new SQLParameter("@Action", "I"));
                        lstParam.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));

                        tqry.Add(new TransactionQuery { ProcedureName = strSql, SQLParameters = lstParam });
                        #endregion
                        }
                        // The whole queue goes to the database in one call. If it throws, the
                        // catch returns null and no SMS or email records are saved.
                        ExecuteQuery.ExecuteNonQuery(tqry);
                        int _CentreID = 0;
                        // TryParse leaves 0 when the text is not an integer, so a missing centre,
                        // doctor or bill ID reaches the notice methods as 0.
                        Int32.TryParse(CentreID, out _CentreID);

                        int _DoctorID = 0;
                        Int32.TryParse(RDoctorID, out _DoctorID);

                        int _BookingID = 0;
                        Int32.TryParse(BillID, out _BookingID);

                       // The returns of SendSMS and SendMail are not checked, and obj goes back
                       // with its default fields.
                       SendSMS(_BookingID, _CentreID, _DoctorID);

                     SendMail(_BookingID, _CentreID, _DoctorID);
                        return obj;

                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
                
                else
                {
                    // This not-authorized reply is the only non-null result that carries text; it
                    // falls through to the final return.
                    obj.MessageName = "You are Not Authorized !!!";
                    obj.MessageID = 0;
                }
                
            }
            else if (HttpContext.Current.Session["BillID"] != null && HttpContext.Current.Session["SampleID"] == null && HttpContext.Current.Session["GroupID"] == null)
            {

               string IsRstatus = AlertMessage.Get_details("select Count(*) from Labourtary_PathologyReporting where BillID='" + BillID + "' and ResultStatus in ('B','I','C')");
                bool IsValue = false;
                var list = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "AVRM" && o.Active == true);
                foreach (var l in list)
                    IsValue = l.Active;

                if (IsValue)
                {
                     
                    ParameterList lstParam = new ParameterList();
                    TransactionQueryList tqry = new TransactionQueryList();
                    try
                    {
                        // In the whole-bill branch both deletes are keyed by BillID, with the
                        // bill-level action codes "BV" and "BD" instead of per-order calls.
                        if (IsValid != "0")
                        {
                            ParameterList lstParams = new ParameterList();
                            lstParams.Add(new SQLParameter("@ID", BillID));
                            lstParams.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                            lstParams.Add(new SQLParameter("@Action", "BV"));

                            tqry.Add(new TransactionQuery { ProcedureName = "Pro_Labourtary_ResultDetailDelete", SQLParameters = lstParams });


                        }

                        ParameterList lstParamss = new ParameterList();
                        lstParamss.Add(new SQLParameter("@ID", BillID));
                        lstParamss.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                        lstParamss.Add(new SQLParameter("@Action", "BD"));

                        tqry.Add(new TransactionQuery { ProcedureName = "Pro_Labourtary_ResultDetailDelete", SQLParameters = lstParamss });

                     
                        // The insert loop matches the order branch field for field; only the
                        // delete calls queued above differ between branches.
                        foreach (var l in Data)
                        {
                            #region [ SPCALL ]
                            lstParam = new ParameterList();
                            string strSql = "Pro_Labourtary_ResultDetail";
                            
                            lstParam.Add(new SQLParameter("@TestResultID", 0));
                            lstParam.Add(new SQLParameter("@Remark", ResultRemark));
                            lstParam.Add(new SQLParameter("@BillID", BillID));
                            lstParam.Add(new SQLParameter("@OrderID", l.BillOrderID));
                            lstParam.Add(new SQLParameter("@ResultDate", DateTime.ParseExact(DateTime.Now.ToString("dd/MM/yyyy"), "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                            lstParam.Add(new SQLParameter("@ResultTime", DateTime.ParseExact(DateTime.Now.ToString("HH:mm"), "HH:mm", CultureInfo.InvariantCulture)));
                            lstParam.Add(new SQLParameter("@ProfileID", l.ProfileID));
                            lstParam.Add(new SQLParameter("@TestID", l.TestID));
                            lstParam.Add(new SQLParameter("@ItemID", l.ItemID));
                            lstParam.Add(new SQLParameter("@TestResult", l.DefaultResult));
                            if (l.IsHelp || l.DefaultResult == "{H}" || l.DefaultResult == "{I}" || l.DefaultResult == "{C}")
                                lstParam.Add(new SQLParameter("@TestResulthtml", l.DefaultResultHtml.Replace("\r", "").Replace("\n", "").Replace("\t", "").Replace("\\t\\", "").Trim()));
                            else
                                lstParam.Add(new SQLParameter("@TestResulthtml", ""));
                            lstParam.Add(new SQLParameter("@Flag", l.Flag));
                            lstParam.Add(new SQLParameter("@IsDescriptive", l.IsDescriptive));
                            lstParam.Add(new SQLParameter("@IsFullLength", l.IsFullLength));
                            lstParam.Add(new SQLParameter("@NormalRange", l.NormalRange));
                            lstParam.Add(new SQLParameter("@MachineData", l.MachineData == null ? "" : l.MachineData));
                            lstParam.Add(new SQLParameter("@IsOk", l.IsOk));
                            lstParam.Add(new SQLParameter("@IsFill", l.IsFill));
                            lstParam.Add(new SQLParameter("@RStatus", RStatus));
                            lstParam.Add(new SQLParameter("@RDoctorID", RDoctorID));
                            lstParam.Add(new SQLParameter("@Recheck", l.Recheck));
                            lstParam.Add(new SQLParameter("@Action", "I"));
                            lstParam.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));

                            tqry.Add(new TransactionQuery { ProcedureName = strSql, SQLParameters = lstParam });
                            #endregion
                        }
                        ExecuteQuery.ExecuteNonQuery(tqry);
                        int _CentreID = 0;
                        Int32.TryParse(CentreID, out _CentreID);

                        int _DoctorID = 0;
                        Int32.TryParse(RDoctorID, out _DoctorID);

                        int _BookingID = 0;
                        Int32.TryParse(BillID, out _BookingID);

                        SendSMS(_BookingID, _CentreID, _DoctorID);

                        SendMail(_BookingID, _CentreID, _DoctorID);
                        return obj;

                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
                else
                {
                    obj.MessageName = "You are Not Authorized !!!";
                    obj.MessageID = 0;
                }
            }
            else if (HttpContext.Current.Session["BillID"] != null && HttpContext.Current.Session["SampleID"] != null)
            {
               
                string IsRstatus = AlertMessage.Get_details("select Count(*) from Labourtary_PathologyReporting where BillID='" + BillID + "' and ResultStatus in ('B','I','C')");
                bool IsValue = false;
                var list = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "AVRM" && o.Active == true);
                foreach (var l in list)
                    IsValue = l.Active;

                if (IsValue)
                {
                    ParameterList lstParam = new ParameterList();
                    TransactionQueryList tqry = new TransactionQueryList();
                    try
                    {
                        if (IsValid != "0")
                        {
                            // Sample-wise and group-wise saves queue the optional delete and the
                            // "D" delete once per row, keyed by each row's BillOrderID. Rows that
                            // share an order ID queue the same delete more than once.
                            foreach (var l in Data)
                            {
                                ParameterList lstParams = new ParameterList();
                                lstParams.Add(new SQLParameter("@ID", l.BillOrderID));
                                lstParams.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                                lstParams.Add(new SQLParameter("@Action", "V"));

                                tqry.Add(new TransactionQuery { ProcedureName = "Pro_Labourtary_ResultDetailDelete", SQLParameters = lstParams });
                            }
                        }

                        foreach (var l in Data)
                        {
                            ParameterList lstParamss = new ParameterList();
                            lstParamss.Add(new SQLParameter("@ID", l.BillOrderID));
                            lstParamss.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                            lstParamss.Add(new SQLParameter("@Action", "D"));

                            tqry.Add(new TransactionQuery { ProcedureName = "Pro_Labourtary_ResultDetailDelete", SQLParameters = lstParamss });
                        }
                    
                        foreach (var l in Data)
                        {
                            #region [ SPCALL ]
                              lstParam = new ParameterList();
                            string strSql = "Pro_Labourtary_ResultDetail";


                                lstParam.Add(new SQLParameter("@TestResultID", 0));
                                lstParam.Add(new SQLParameter("@Remark", ResultRemark));
                                lstParam.Add(new SQLParameter("@BillID", BillID));
                                lstParam.Add(new SQLParameter("@OrderID", l.BillOrderID));
                                lstParam.Add(new SQLParameter("@ResultDate", DateTime.ParseExact(DateTime.Now.ToString("dd/MM/yyyy"), "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                                lstParam.Add(new SQLParameter("@ResultTime", DateTime.ParseExact(DateTime.Now.ToString("HH:mm"), "HH:mm", CultureInfo.InvariantCulture)));
                                lstParam.Add(new SQLParameter("@ProfileID", l.ProfileID));
                                lstParam.Add(new SQLParameter("@TestID", l.TestID));
                                lstParam.Add(new SQLParameter("@ItemID", l.ItemID));
                                lstParam.Add(new SQLParameter("@TestResult", l.DefaultResult));
                                if (l.IsHelp || l.DefaultResult == "{H}" || l.DefaultResult == "{I}" || l.DefaultResult == "{C}")
                                    lstParam.Add(new SQLParameter("@TestResulthtml", l.DefaultResultHtml.Replace("\r", "").Replace("\n", "").Replace("\t", "").Replace("\\t\\", "").Trim()));
                                else
                                    lstParam.Add(new SQLParameter("@TestResulthtml", ""));
                                lstParam.Add(new SQLParameter("@Flag", l.Flag));
                                lstParam.Add(new SQLParameter("@IsDescriptive", l.IsDescriptive));
                                lstParam.Add(new SQLParameter("@IsFullLength", l.IsFullLength));
                                lstParam.Add(new SQLParameter("@NormalRange", l.NormalRange));
                                lstParam.Add(new SQLParameter("@MachineData", l.MachineData == null ? "" : l.MachineData));
                                lstParam.Add(new SQLParameter("@IsOk", l.IsOk));
                                lstParam.Add(new SQLParameter("@IsFill", l.IsFill));
                                lstParam.Add(new SQLParameter("@RStatus", RStatus));
                                lstParam.Add(new SQLParameter("@RDoctorID", RDoctorID));
                                lstParam.Add(new SQLParameter("@Recheck", l.Recheck));
                                lstParam.Add(new SQLParameter("@Action", "I"));
                                lstParam.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));

                                tqry.Add(new TransactionQuery { ProcedureName = strSql, SQLParameters = lstParam });
                            #endregion

                        }
                        ExecuteQuery.ExecuteNonQuery(tqry);
                        int _CentreID = 0;
                        Int32.TryParse(CentreID, out _CentreID);

                        int _DoctorID = 0;
                        Int32.TryParse(RDoctorID, out _DoctorID);

                        int _BookingID = 0;
                        Int32.TryParse(BillID, out _BookingID);

                        SendSMS(_BookingID, _CentreID, _DoctorID);

                        SendMail(_BookingID, _CentreID, _DoctorID);
                        return obj;

                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
                else
                {
                    obj.MessageName = "You are Not Authorized !!!";
                    obj.MessageID = 0;
                }
                
            }
            else if (HttpContext.Current.Session["BillID"] != null && HttpContext.Current.Session["GroupID"] != null)
            {
               
                string IsRstatus = AlertMessage.Get_details("select Count(*) from Labourtary_PathologyReporting where BillID='" + BillID + "' and ResultStatus in ('B','I','C')");

                bool IsValue = false;
                var list = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "AVRM" && o.Active == true);
                foreach (var l in list)
                    IsValue = l.Active;

                if (IsValue)
                {
                    ParameterList lstParam = new ParameterList();
                    TransactionQueryList tqry = new TransactionQueryList();
                    try
                    {
                        if (IsValid != "0")
                        {
                            // Same per-row delete pattern as the sample-wise branch, taken when
                            // GroupID is set and SampleID is not.
                            foreach (var l in Data)
                            {
                                ParameterList lstParams = new ParameterList();
                                lstParams.Add(new SQLParameter("@ID", l.BillOrderID));
                                lstParams.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                                lstParams.Add(new SQLParameter("@Action", "V"));

                                tqry.Add(new TransactionQuery { ProcedureName = "Pro_Labourtary_ResultDetailDelete", SQLParameters = lstParams });
                            }
                        }
                        foreach (var l in Data)
                        {
                            ParameterList lstParamss = new ParameterList();
                            lstParamss.Add(new SQLParameter("@ID", l.BillOrderID));
                            lstParamss.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                            lstParamss.Add(new SQLParameter("@Action", "D"));

                            tqry.Add(new TransactionQuery { ProcedureName = "Pro_Labourtary_ResultDetailDelete", SQLParameters = lstParamss });

                        }
                        foreach (var l in Data)
                        {
                            #region [ SPCALL ]
                              lstParam = new ParameterList();
                            string strSql = "Pro_Labourtary_ResultDetail";

                                lstParam.Add(new SQLParameter("@TestResultID", 0));
                                lstParam.Add(new SQLParameter("@Remark", ResultRemark));
                                lstParam.Add(new SQLParameter("@BillID", BillID));
                                lstParam.Add(new SQLParameter("@OrderID", l.BillOrderID));
                                lstParam.Add(new SQLParameter("@ResultDate", DateTime.ParseExact(DateTime.Now.ToString("dd/MM/yyyy"), "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                                lstParam.Add(new SQLParameter("@ResultTime", DateTime.ParseExact(DateTime.Now.ToString("HH:mm"), "HH:mm", CultureInfo.InvariantCulture)));
                                lstParam.Add(new SQLParameter("@ProfileID", l.ProfileID));
                                lstParam.Add(new SQLParameter("@TestID", l.TestID));
                                lstParam.Add(new SQLParameter("@ItemID", l.ItemID));
                                lstParam.Add(new SQLParameter("@TestResult", l.DefaultResult));
                                if (l.IsHelp || l.DefaultResult == "{H}" || l.DefaultResult == "{I}" || l.DefaultResult == "{C}")
                                    lstParam.Add(new SQLParameter("@TestResulthtml", l.DefaultResultHtml.Replace("\r", "").Replace("\n", "").Replace("\t", "").Replace("\\t\\", "").Trim()));
                                else
                                    lstParam.Add(new SQLParameter("@TestResulthtml", ""));
                                lstParam.Add(new SQLParameter("@Flag", l.Flag));
                                lstParam.Add(new SQLParameter("@IsDescriptive", l.IsDescriptive));
                                lstParam.Add(new SQLParameter("@IsFullLength", l.IsFullLength));
                                lstParam.Add(new SQLParameter("@NormalRange", l.NormalRange));
                                lstParam.Add(new SQLParameter("@MachineData", l.MachineData == null ? "" : l.MachineData));
                                lstParam.Add(new SQLParameter("@IsOk", l.IsOk));
                                lstParam.Add(new SQLParameter("@IsFill", l.IsFill));
                                lstParam.Add(new SQLParameter("@RStatus", RStatus));
                                lstParam.Add(new SQLParameter("@RDoctorID", RDoctorID));
                                lstParam.Add(new SQLParameter("@Recheck", l.Recheck));
                                lstParam.Add(new SQLParameter("@Action", "I"));
                                lstParam.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));

                                tqry.Add(new TransactionQuery { ProcedureName = strSql, SQLParameters = lstParam });
                        #endregion
                        }

                        ExecuteQuery.ExecuteNonQuery(tqry);
                        int _CentreID = 0;
                        Int32.TryParse(CentreID, out _CentreID);

                        int _DoctorID = 0;
                        Int32.TryParse(RDoctorID, out _DoctorID);

                        int _BookingID = 0;
                        Int32.TryParse(BillID, out _BookingID);

                        SendSMS(_BookingID, _CentreID, _DoctorID);

                        SendMail(_BookingID, _CentreID, _DoctorID);
                        return obj;

                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
                else
                {
                    obj.MessageName = "You are Not Authorized !!!";
                    obj.MessageID = 0;
                }
               
            }
           
            // Reached after a not-authorized branch, or with an empty MessageDetail when no
            // session key matched.
            return obj;
        }

        /// <summary>
        /// Returns the help entries for a result item. The item's TestItemID is found from its
        /// ItemID, and the help rows stored under that ID are mapped to ItemHelpDetail objects in
        /// query order. On an error the message is logged and the entries collected so far are
        /// returned, so a partial list is possible.
        /// </summary>
        [WebMethod]
        public static ItemHelpDetailList GetItemHelpDetail(int ID)
        {
            if (!UserSession.CheckSession())
                return null;

            ItemHelpDetailList obj = new ItemHelpDetailList();
            try
            {
                // The inner select maps the page's ItemID to TestItemID, and help rows are matched
                // on that value in their ItemID column.
                string s = "select * from LabMaster_TestItemHelp  with (nolock) where ItemID=(select TestItemID from LabMaster_TestItem where ItemID=" + ID.ToString() + ")";

                DataTable dtData = AlertMessage.FillDataTable(s);
                for (int i = 0; i < dtData.Rows.Count; i++)
                {
                    ItemHelpDetail objT = new ItemHelpDetail();
                    objT.HelpText = dtData.Rows[i]["HelpText"].ToString();
                    objT.HelpDetail = dtData.Rows[i]["HelpDetail"].ToString();
                    objT.Helphtml = dtData.Rows[i]["Helphtml"].ToString();
                    objT.HelpID = Convert.ToInt32(dtData.Rows[i]["HelpID"]);
                    objT.IsHelpFullLength = Convert.ToBoolean(dtData.Rows[i]["IsHelpFullLength"]);
                    objT.ItemID = Convert.ToInt32(dtData.Rows[i]["ItemID"]);
                    objT.TestID = Convert.ToInt32(dtData.Rows[i]["TestID"]);
                    obj.Add(objT);
                }
                return obj;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return obj;
            }
        }

        /// <summary>
        /// Stores a chosen help text and its HTML as the result of row Index in the cached
        /// structure, replacing any typed value. FillResult is not run, so no flag, format or alarm
        /// check is applied. Any failure, including a missing structure or a bad index, returns ""
        /// instead of "Done".
        /// </summary>
        [WebMethod]
        public static string SaveHelpDetail(int Index, string Help, string HelpHtml)
        {


            try
            {
                PathologyDetailList Content = (PathologyDetailList)HttpContext.Current.Session["TestStructure"];
                Content[Index].DefaultResult = Help;
                Content[Index].DefaultResultHtml = HelpHtml;
                HttpContext.Current.Session["TestStructure"] = Content;

                return "Done";
            }
            catch (Exception)
            {

                return "";
            }
        }

        /// <summary>
        /// Returns a result item's template HTML only when the item's stored default Result is
        /// "{I}"; any other item gives "". A failed session check returns null, and query errors
        /// are rethrown.
        /// </summary>
        [WebMethod]
        public static string GetInsertDetail(int ID)
        {
            try
            {
                if (!UserSession.CheckSession())
                    return null;
                // Both lookups use the same TestItemID subquery, and the HTML is read even when it
                // will not be returned.
                string result = AlertMessage.Get_details("select Result from LabMaster_Testitem with (nolock) where  TestItemID=(select TestItemID from LabMaster_TestItem with (nolock) where ItemID=" + ID.ToString() + ")");
                string resulthtml = AlertMessage.Get_details("select Resulthtml from LabMaster_Testitem with (nolock) where  TestItemID=(select TestItemID from LabMaster_TestItem with (nolock) where ItemID=" + ID.ToString() + ")");
                if (result == "{I}") return resulthtml;
                return "";
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Returns the Resulthtml of the item with the highest ItemID under the given test ID. A
        /// failed session check returns null, and query errors are rethrown.
        /// </summary>
        [WebMethod]
        public static string GetCommentDetail(int ID)
        {
            try
            {
                if (!UserSession.CheckSession())
                    return null;
                string result = AlertMessage.Get_details("select Resulthtml from LabMaster_Testitem  with (nolock) where TestID=" + ID.ToString() + " and ItemID=(select MAX(ItemID) from LabMaster_Testitem with (nolock) where TestID=" + ID.ToString() + ")");
                return result;
            }
            catch (Exception)
            {

                throw;
            }
        }

        [WebMethod]
        public static string DeleteResultDetail()
        {
            try
            {
                LabourtaryDetail obj = new LabourtaryDetail();
                if (HttpContext.Current.Session["OrderID"] != null)
                {

                    Int32 OrderID = Convert.ToInt32(HttpContext.Current.Session["OrderID"]);
                    Int32 ItemID = Convert.ToInt32(HttpContext.Current.Session["ItemID"]);

                    if (!UserSession.CheckSession())
                        return null;



                    string Result = "";
                    string IsRstatus = AlertMessage.Get_details("select Count(*) from Labourtary_PathologyReporting where OrderID='" + OrderID.ToString() + "' and ResultStatus in ('B','I','C')");
                    bool IsValue = false;
                    var list = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "AVRD" && o.Active == true);
                    foreach (var l in list)
                        IsValue = l.Active;

                    if (IsValue)
                    {
                        AlertMessage.Insert("Delete From Labourtary_PathologyReporting where OrderId=" + OrderID.ToString(), out Result);
                    }
                    else
                    {
                        // "0" means no row in those statuses, so the delete is refused unless AVRD
                        // allowed it above.
                        if (IsRstatus != "0")
                            AlertMessage.Insert("Delete From Labourtary_PathologyReporting where OrderId=" + OrderID.ToString(), out Result);
                        else
                            return "You Are Not Authorized To Perform Action !!!";
                    }

                    return Result;
                }
                else if (HttpContext.Current.Session["BillID"] != null  && HttpContext.Current.Session["GroupID"] == null)
                {
                    // This branch ignores SampleID, so with a sample in session the whole bill's
                    // reporting rows are the target.
                    Int32 BillID = Convert.ToInt32(HttpContext.Current.Session["BillID"]);

                    if (!UserSession.CheckSession())
                        return null;



                    string Result = "";
                    string IsRstatus = AlertMessage.Get_details("select Count(*) from Labourtary_PathologyReporting where BillID='" + BillID.ToString() + "' and ResultStatus in ('B','I','C')");
                    bool IsValue = false;
                    var list = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "AVRD" && o.Active == true);
                    foreach (var l in list)
                        IsValue = l.Active;

                    if (IsValue)
                    {
                        AlertMessage.Insert("Delete From Labourtary_PathologyReporting where BillID=" + BillID.ToString(), out Result);
                    }
                    else
                    {
                        if (IsRstatus != "0")
                            AlertMessage.Insert("Delete From Labourtary_PathologyReporting where BillID=" + BillID.ToString(), out Result);
                        else
                            return "You Are Not Authorized To Perform Action !!!";
                    }



                    return Result;
                }
                else if (HttpContext.Current.Session["BillID"] != null && HttpContext.Current.Session["GroupID"] != null)
                {
                    Int32 GroupID = Convert.ToInt32(HttpContext.Current.Session["GroupID"]);
                    Int32 BillID = Convert.ToInt32(HttpContext.Current.Session["BillID"]);

                    if (!UserSession.CheckSession())
                        return null;



                    string Result = "";
                    string IsRstatus = AlertMessage.Get_details("select Count(*) from Labourtary_PathologyReporting where BillID='" + BillID.ToString() + "' and ResultStatus in ('B','I','C')");
                    bool IsValue = false;
                    var list = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "AVRD" && o.Active == true);
                    foreach (var l in list)
                        IsValue = l.Active;

                    if (IsValue)
                    {
                        // The group filter goes through Bill_OrderDetail, so only reporting rows
                        // whose OrderID belongs to that GroupID are removed.
                        AlertMessage.Insert("Delete From Labourtary_PathologyReporting where BillID=" + BillID.ToString() + "  and OrderID in (select OrderID from Bill_OrderDetail where GroupID='" + GroupID.ToString() + "')", out Result);
                    }
                    else
                    {
                        if (IsRstatus != "0")
                            AlertMessage.Insert("Delete From Labourtary_PathologyReporting where BillID=" + BillID.ToString() + "  and OrderID in (select OrderID from Bill_OrderDetail where GroupID='" + GroupID.ToString() + "')", out Result);
                        else
                            return "You Are Not Authorized To Perform Action !!!";
                    }

                    return Result;
                }
                return "1";
            }
            catch (Exception)
            {

                return "";
            }

        }

        /// <summary>
        /// Fetches instrument results whose SampleNo belongs to a sample collected for the current
        /// order, or for the current bill when no OrderID is set. It passes them to
        /// FillResultFromInerfacingData. With neither key the table stays empty, and the merge
        /// returns at once.
        /// </summary>
        private static void FillResultFromMachineInterfacing()
        {
            try
            {
                System.Data.DataTable dtData = new System.Data.DataTable();
                if (HttpContext.Current.Session["OrderID"] != null)
                {
                    Int32 ID = Convert.ToInt32(HttpContext.Current.Session["OrderID"]);
                    dtData = AlertMessage.FillDataTable("select * from Machine_MachineInterfacingResult with (nolock) Where SampleNo in (select SampleNo from Labourtary_SampleCollection with (nolock) where OrderID='" + ID.ToString() + "')");
                }
                else if (HttpContext.Current.Session["BillID"] != null)
                {
                    Int32 ID = Convert.ToInt32(HttpContext.Current.Session["BillID"]);
                    dtData = AlertMessage.FillDataTable("select * from Machine_MachineInterfacingResult with (nolock) Where SampleNo in (select SampleNo from Labourtary_SampleCollection with (nolock) where BillID='" + ID.ToString() + "')");
                }

                FillResultFromInerfacingData(dtData);
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Copies instrument results into the cached structure and recalculates them. Each machine
        /// row is matched to every structure row whose INTCode equals its TestCode; a match sets
        /// DefaultResult and MachineData to the machine value and appends the row's TestID to a
        /// comma list. Then FillResult runs on each row of those tests that has MachineData,
        /// applying formulas, flags, formats and alarms as if the value had been typed.
        /// </summary>
        private static object FillResultFromInerfacingData(DataTable dtINT)
        {
            string strTestID = "";
            string strTest = "";
            // An empty machine table returns at once and leaves the structure as loaded; its one
            // caller ignores the message.
            if (dtINT.Rows.Count <= 0)
                return "No Result Found!";

            if (((PathologyDetailList)HttpContext.Current.Session["TestStructure"]) == null)
                return null;

            PathologyDetailList objData = (PathologyDetailList)HttpContext.Current.Session["TestStructure"];

            for (int j = 0; j < dtINT.Rows.Count; j++)
            {
                for (int k = 0; k < objData.Count; k++)
                {
                    // When several machine rows share a TestCode, the last one read wins, because
                    // each match overwrites both fields.
                    if (dtINT.Rows[j]["TestCode"].ToString() == objData[k].INTCode)
                    {

                        objData[k].DefaultResult = dtINT.Rows[j]["Result"].ToString();
                        objData[k].MachineData = dtINT.Rows[j]["Result"].ToString();

                        // A TestID is appended only when it differs from the last one appended.
                        // For example, consecutive matches of test 5 add it once, but matches in
                        // the order 5, 7, 5 give "5,7,5", and test 5's rows are recalculated
                        // twice.
                        if (strTest != objData[k].TestID.ToString())
                        {
                            strTestID = strTestID.Trim() == "" ? objData[k].TestID.ToString() : strTestID + "," + objData[k].TestID.ToString();
                            strTest = objData[k].TestID.ToString();
                        }
                    }
                }
            }
            if (strTestID.Length > 0)
            {
                string[] srTID = strTestID.Split(new char[] { ',' });
                // Within each test, rows are visited in list order. A formula row therefore sees
                // the recalculated values of earlier rows and the raw machine values of later
                // ones.
                for (int i = srTID.GetLowerBound(0); i <= srTID.GetUpperBound(0); i++)
                {
                    Int32 TestID;

                    Int32.TryParse(srTID[i].ToString().ToString(), out TestID);
                    for (int k = 0; k < objData.Count; k++)
                    {
                        int TestID1 = objData[k].TestID;

                        // FillResult's message or list is discarded, so range and formula messages
                        // for machine values are not returned here; only the row fields it sets
                        // remain.
                        if (TestID == TestID1 && objData[k].MachineData != null)
                            FillResult(k, objData[k].DefaultResult);
                    }
                }
            }
            // Returns the session list, the same object that was changed above.
            return ((PathologyDetailList)HttpContext.Current.Session["TestStructure"]);
        }

        /// <summary>
        /// Supplies drop-down items chosen by the control name in BindFor, compared
        /// case-sensitively. Reporting doctors come from a view filtered by the session GroupID and
        /// get a "Choose" entry with ID 0 at the top. The named head lists and the result-status
        /// list come from View_HeadDetail by Code, with a "Not Fill" entry of ID 0 and code "B"
        /// first. Unknown names, a failed session check or an error return null, and errors are
        /// logged.
        /// </summary>
        [WebMethod]
        public static object BindComboBox(string BindFor, string Code)
        {
            if (!UserSession.CheckSession())
                return null;

            try
            {
                if (BindFor == "ddlreportingdoctor")
                {
                    // Convert.ToInt32 of a missing session value gives 0, so without a GroupID the
                    // view is filtered on group 0.
                    Int32 GroupID = Convert.ToInt32(HttpContext.Current.Session["GroupID"]);
                    ConsutantDetailList _obj = new ConsutantDetailList();

                    string strSql = "select * from View_ReportingDoctorDetail with (nolock) where GroupID='" + GroupID.ToString() + "'";

                    DataTable dtData = AlertMessage.FillDataTable(strSql);

                    for (int i = 0; i < dtData.Rows.Count; i++)
                    {
                        ConsutantDetail objT = new ConsutantDetail();
                        // The display text is the doctor code, a space and a bar, then the name;
                        // code D01 with name Name gives "D01 |Name".
                        objT.DoctorName = dtData.Rows[i]["DoctorCode"].ToString() + " |" + dtData.Rows[i]["DoctorName"].ToString();
                        objT.DoctorID = Convert.ToInt32(dtData.Rows[i]["DoctorID"]);
                        _obj.Add(objT);
                    }

                    ConsutantDetail objTT = new ConsutantDetail();
                    objTT.DoctorName = "Choose";
                    objTT.DoctorID = 0;

                    // Insert at 0 puts the prompt entry ahead of the query rows.
                    _obj.Insert(0, objTT);


                    return _obj;
                }
                else if (BindFor == "ddlguardiantitle" || BindFor == "ddlguardianrelation" || BindFor == "ddlidtype" || BindFor == "ddlcaste" || BindFor == "ddlreligion" || BindFor == "ddlmartialstatus" || BindFor == "ddlbloodgroup" || BindFor == "ddloccupation" || BindFor == "ddlnationality" || BindFor == "ddlmlctype" || BindFor == "ddlkinrelation" || BindFor == "ddlpatientcategory")
                {
                    HeadDetailList _obj = new HeadDetailList();

                    // Single quotes in Code are doubled so that the value stays inside its SQL
                    // string literal.
                    string strSql = "select * from View_HeadDetail with (nolock) where HeadCode='" + (Code ?? "").Replace("'", "''") + "'";

                    DataTable dtData = AlertMessage.FillDataTable(strSql);

                    for (int i = 0; i < dtData.Rows.Count; i++)
                    {
                        HeadDetail objT = new HeadDetail();
                        objT.HeadDetailID = Convert.ToInt32(dtData.Rows[i]["HeadDetailID"]);
                        objT.HeadDetailName = dtData.Rows[i]["HeadDetailName"].ToString();
                        objT.HeadDetailCode = dtData.Rows[i]["HeadDetailCode"].ToString();
                        _obj.Add(objT);
                    }

                    HeadDetail objTT = new HeadDetail();
                    objTT.HeadDetailID = 0;
                    objTT.HeadDetailName = "Not Fill";
                    objTT.HeadDetailCode = "B";

                    _obj.Insert(0, objTT);


                    return _obj;
                }
                else if (BindFor == "ddlresultstatus")
                {
                    HeadDetailList _obj = new HeadDetailList();
                    string strSql = "";
                    bool IsValue = false;
                    // Without an active URF setting, the status list leaves out head detail codes
                    // V and P; with it, every status for the code is offered.
                    var setting = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "URF" && o.Active == true);
                    foreach (var l in setting)
                        IsValue = l.Active;

                    if (!IsValue)
                    {
                        String DocID = AlertMessage.Get_details("select DoctorID from user_UserDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "' ");
                        // A user whose DoctorID is "0" is given a fixed substitute value before
                        // the count queries.
                        if (DocID == "0")
                            DocID = "9999999";
                        string TotalCond = "0";
                        string OrderID = "0";
                        if (HttpContext.Current.Session["OrderID"] != null)
                        {

                            OrderID = HttpContext.Current.Session["OrderID"].ToString();


                            TotalCond = AlertMessage.Get_details("select count(*) from Bill_OrderDetail with (nolock) where OrderID='" + OrderID + "' and CondDoctorID='" + DocID + "' or Cond1DoctorID='" + DocID + "' or Cond2DoctorID ='" + DocID + "' or Cond3DoctorID='" + DocID + "'");

                        }
                        else if (HttpContext.Current.Session["BillID"] != null)
                        {

                            OrderID = HttpContext.Current.Session["BillID"].ToString();

                            TotalCond = AlertMessage.Get_details("select count(*) from Bill_OrderDetail with (nolock) where BillID='" + OrderID + "' and CondDoctorID='" + DocID + "' or Cond1DoctorID='" + DocID + "' or Cond2DoctorID ='" + DocID + "' or Cond3DoctorID='" + DocID + "'");

                        }
                        strSql = "select * from View_HeadDetail with (nolock) where HeadCode='" + (Code ?? "").Replace("'", "''") + "' and HeadDetailCode not in ('V','P')";

                    }
                    else
                    {
                        strSql = "select * from View_HeadDetail with (nolock) where HeadCode='" + (Code ?? "").Replace("'", "''") + "'";
                    }

                    DataTable dtData = AlertMessage.FillDataTable(strSql);

                    for (int i = 0; i < dtData.Rows.Count; i++)
                    {
                        HeadDetail objT = new HeadDetail();
                        objT.HeadDetailID = Convert.ToInt32(dtData.Rows[i]["HeadDetailID"]);
                        objT.HeadDetailName = dtData.Rows[i]["HeadDetailName"].ToString();
                        objT.HeadDetailCode = dtData.Rows[i]["HeadDetailCode"].ToString();
                        _obj.Add(objT);
                    }

                    HeadDetail objTT = new HeadDetail();
                    objTT.HeadDetailID = 0;
                    objTT.HeadDetailName = "Not Fill";
                    objTT.HeadDetailCode = "B";

                    _obj.Insert(0, objTT);


                    return _obj;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Saves result SMS records for up to three recipients, each enabled by its own active
        /// setting: SSMSD for the doctor, SSMSP for the bill's patient and SSMSC for the centre.
        /// For each enabled recipient it looks up a mobile number, builds the text with
        /// GetSMSTemplate for that recipient type, and saves the record only when a number was
        /// found. It returns MessageID 1 afterwards, or MessageID 0 with the error logged if any
        /// step throws. A failed session check returns null.
        /// </summary>
        public static MessageDetail SendSMS(Int32 BookingID, Int32 CentreID, Int32 DoctorID)
        {
            MessageDetail obj = new MessageDetail();
            if (!UserSession.CheckSession())
                return null;
            try
            {
                string SMSNO = "";
                string SSID = "";
                bool IsValue = false;

                // IsValue becomes true if any SSMSD setting is active.
                var list = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SSMSD" && o.Active == true);
                foreach (var l in list)
                {
                    IsValue = l.Active;
                    SMSNO = l.SettingDetail;

                }
            

                if (IsValue)
                {
                    // The number comes from Doctor_DoctorDetail only for an active, non-deleted
                    // doctor; an empty number skips the save.
                    string Mobile = AlertMessage.Get_details("select SMSMobileNo from Doctor_DoctorDetail with (nolock)  where DoctorID='" + DoctorID.ToString() + "' and Active=1 and Deleted=0");

                    string msg = Common.GlobalMethods.GetSMSTemplate(BookingID, "Result", "SMS", "Doctor");
                    SSID = "";
                    SMSReportingDetail ObjSms = new SMSReportingDetail();
                    ObjSms.SSID = 0;
                    ObjSms.SMSStatus = false;
                    ObjSms.SuccessCount = 0;
                    ObjSms.FailCount = 0;
                    ObjSms.Message = msg;
                    ObjSms.Mobile = Mobile;
                    ObjSms.Message = msg;
                    ObjSms.Detail = msg;
                    ObjSms.LinkDetail = "";
                    ObjSms.IsAttatchment = true;
                    if (Mobile != "")
                    {
                        SoftwareEmail.SaveSMSDetail(ObjSms);
                    }
                }

                var listP = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SSMSP" && o.Active == true);
                // IsValue is reset before each setting is checked, so an enabled recipient does
                // not switch on the next one.
                IsValue = false;
                foreach (var l in listP)
                {
                    IsValue = l.Active;
                    SMSNO = l.SettingDetail;

                }

                if (IsValue)
                {
                    // The patient is found through the bill's RefID, and only an active,
                    // non-deleted patient record supplies a number.
                    string MobileP = AlertMessage.Get_details("select Mobile from Patient_PatientDetail with (nolock) where PatientID=(select RefID from Bill_BillDetail  where BilliD='" + BookingID.ToString() + "')  and Active=1 and Deleted=0");
                    string msg = Common.GlobalMethods.GetSMSTemplate(BookingID, "Result", "SMS", "Patient");

                    SMSReportingDetail ObjSm = new SMSReportingDetail();
                    ObjSm.SSID = 0;
                    ObjSm.SMSStatus = false;
                    ObjSm.SuccessCount = 0;
                    ObjSm.FailCount = 0;
                    ObjSm.Message = msg;
                    ObjSm.Mobile = MobileP;
                    ObjSm.Message = msg;
                    ObjSm.Detail = msg;
                    ObjSm.LinkDetail = "";
                    ObjSm.IsAttatchment = true;
                    if (MobileP != "")
                    {
                        SoftwareEmail.SaveSMSDetail(ObjSm);
                    }
                }


                var listC = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SSMSC" && o.Active == true);
                IsValue = false;
                foreach (var l in listC)
                {
                    IsValue = l.Active;
                    SMSNO = l.SettingDetail;

                }

                if (IsValue)
                {
                    // A CentreID of 0, from a failed parse or a bill without a centre, is looked
                    // up like any other ID.
                    string MobileC = AlertMessage.Get_details("select Mobile from Company_CentreDetail with (nolock) where CentreID='" + CentreID.ToString() + "' and Active=1 and Deleted=0");
                    string msg = Common.GlobalMethods.GetSMSTemplate(BookingID, "Result", "SMS", "Centre");
                    SSID = "";
                    SMSReportingDetail ObjS = new SMSReportingDetail();
                    ObjS.SSID = 0;
                    ObjS.SMSStatus = false;
                    ObjS.SuccessCount = 0;
                    ObjS.FailCount = 0;
                    ObjS.Message = msg;
                    ObjS.Mobile = MobileC;
                    ObjS.Message = msg;
                    ObjS.Detail = msg;
                    ObjS.LinkDetail = "";
                    ObjS.IsAttatchment = true;
                    if (MobileC != "")
                    {
                        SoftwareEmail.SaveSMSDetail(ObjS);
                    }
                }

              


                // Success is reported even when no setting was active and nothing was saved.
                obj.MessageID = 1;
                obj.MessageName = "Send SMS";

                return obj;
            }
            catch (Exception ex)
            {
                // An exception in any lookup or save ends the method, so recipients later in the
                // order get nothing.
                obj.MessageID = 0;
                obj.MessageName = "Software Error";
                GlobalMethods.WriteError("CR-DCBID-Error : " + ex.Message);
                return obj;
            }
        }

        /// <summary>
        /// Follows the same three-step pattern as SendSMS, using the settings SMAILD, SMAILP and
        /// SMAILC and email addresses instead of mobile numbers. The template text becomes both
        /// Subject and Detail, and Message is "PFA". Each enabled recipient's EmailSendDetail is
        /// saved whether or not an address was found. A failed session check returns null, and
        /// errors are logged and give MessageID 0.
        /// </summary>
        public static MessageDetail SendMail(Int32 BookingID, Int32 CentreID, Int32 DoctorID)
        {
            MessageDetail obj = new MessageDetail();
            if (!UserSession.CheckSession())
                return null;
            try
            {
                string Email = "";
                string ESID = "";
                bool IsValue = false;

                var list = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SMAILD" && o.Active == true);
                foreach (var l in list)
                {
                    IsValue = l.Active;
                    Email = l.SettingDetail;

                }


                if (IsValue)
                {
                    // The doctor's address comes from Doctor_DoctorDetail and is found only for an
                    // active, non-deleted doctor.
                    string Mobile = AlertMessage.Get_details("select EmailID from Doctor_DoctorDetail with (nolock)  where DoctorID='" + DoctorID.ToString() + "' and Active=1 and Deleted=0");
                    string msg = Common.GlobalMethods.GetSMSTemplate(BookingID, "Result", "Email", "Doctor");
                    ESID = "";
                    EmailSendDetail Obj = new EmailSendDetail();
                    Obj.ESID = 0;
                    Obj.EmailStatus = false;
                    Obj.EmailSuccessCount =0;
                    Obj.EmailFailCount = 0;
                    Obj.Message = "PFA";
                    Obj.EmailID = Mobile;
                    Obj.Subject = msg;
                    Obj.Detail = msg;
                    Obj.Attatchment = "";
                    Obj.Active = true;
                    SoftwareEmail.SaveEmailDetail(Obj);
                }

                var listP = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SMAILP" && o.Active == true);
                // IsValue is reset so that the patient step depends only on SMAILP.
                IsValue = false;
                foreach (var l in listP)
                {
                    IsValue = l.Active;
                    Email = l.SettingDetail;

                }

                if (IsValue)
                {
                    // The patient is reached through the bill's RefID, as in SendSMS.
                    string MobileP = AlertMessage.Get_details("select EmailID from Patient_PatientDetail with (nolock) where PatientID=(select RefID from Bill_BillDetail  where BilliD='" + BookingID.ToString() + "')  and Active=1 and Deleted=0");
                    string msg = Common.GlobalMethods.GetSMSTemplate(BookingID, "Result", "Email", "Patient");

                    ESID = "";
                    EmailSendDetail Objw = new EmailSendDetail();
                    Objw.ESID = 0;
                    Objw.EmailStatus = false;
                    Objw.EmailSuccessCount = 0;
                    Objw.EmailFailCount = 0;
                    Objw.Message = "PFA";
                    Objw.EmailID = MobileP;
                    Objw.Subject = msg;
                    Objw.Detail = msg;
                    Objw.Attatchment = "";
                    Objw.Active = true;
                    SoftwareEmail.SaveEmailDetail(Objw);
                }

                var listC = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SMAILC" && o.Active == true);
                IsValue = false;
                foreach (var l in listC)
                {
                    IsValue = l.Active;
                    Email = l.SettingDetail;

                }

                if (IsValue)
                {
                    string MobileC = AlertMessage.Get_details("select EmailID from Company_CentreDetail with (nolock) where CentreID='" + CentreID.ToString() + "' and Active=1 and Deleted=0");
                    string msg = Common.GlobalMethods.GetSMSTemplate(BookingID, "Result", "Email",  "Centre");
                    ESID = "";
                    EmailSendDetail Objs = new EmailSendDetail();
                    Objs.ESID = 0;
                    Objs.EmailStatus = false;
                    Objs.EmailSuccessCount = 0;
                    Objs.EmailFailCount = 0;
                    Objs.Message = "PFA";
                    Objs.EmailID = MobileC;
                    Objs.Subject = msg;
                    Objs.Detail = msg;
                    Objs.Attatchment = "";
                    Objs.Active = true;
                    SoftwareEmail.SaveEmailDetail(Objs);
                }




                // As in SendSMS, success is reported even when no email setting is active.
                obj.MessageID = 1;
                obj.MessageName = "Send mail";

                return obj;
            }
            catch (Exception ex)
            {
                obj.MessageID = 0;
                obj.MessageName = "Software Error";
                GlobalMethods.WriteError("CR-DCBID-Error : " + ex.Message);
                return obj;
            }
        }

        [WebMethod]
        public static object FillRecheck(int index, string recheck)
        {

            PathologyDetailList PathologyData = (PathologyDetailList)HttpContext.Current.Session["TestStructure"];
            PathologyData[index].Recheck = recheck;
            HttpContext.Current.Session["TestStructure"] = PathologyData;


            return PathologyData;
        }

        /// <summary>
        /// Returns the help entries of one test and item as "HelpDetail~HelpID" strings, with the
        /// detail text before the '~' and the ID after it.
        /// </summary>
        [WebMethod]
        public static string[] SearchHelp(string HelpDetail, int ItemID, int TestID)
        {
            string rslt = "";
            List<string> list = new List<string>();
            DataTable dt = new DataTable();
            // top 1 takes the TestItemID from the first matching row when several rows share the
            // ItemID.
            dt = AlertMessage.FillDataTable("select * from LabMaster_TestItemHelp where TestID=" + TestID.ToString() + " and ItemID=(select top 1 TestItemID from LabMaster_Testitem where ItemID=" + ItemID.ToString() + ")");
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // A help row with detail "Reactive" and HelpID 12 becomes "Reactive~12".
                    list.Add(string.Format("{0}~{1}", dt.Rows[i]["HelpDetail"].ToString(), dt.Rows[i]["HelpID"].ToString()));

                }
            }

            return list.ToArray();
        }

        #endregion

    }
}
