/*
 * Serves a pathology result-entry page through static page methods that share one list of result
 * rows kept in Session["TestStructure"] between calls. Page_Load records the bill and API user
 * from the query string, and GetStructure loads the rows for an order, a bill, or a bill and
 * sample, stores them in the session, then overlays machine interfacing results by calling
 * FillResult on each matched row. FillResult evaluates a row's formula against the other rows of
 * its test, flags the value against the normal range, formats it and checks the alarm range.
 * SaveResult turns the same session list into one batch of delete and insert procedure calls run
 * together. GetStructure must run before FillResult, SaveHelpDetail or SaveResult, because they
 * all read the list it stores.
 */
using System;
using System.Web.UI;
using System.Data;
using DatabaseHelper = Database.DatabaseHelper;
using Database.Common;
using System.Globalization;
using System.Web.Services;
using VeltaVex;
using AppCode.BO;
using System.Linq;
using Security.BusinessLogic.UserAccess;

namespace LabMS.ApiFiles.Labourtary
{
    public partial class PathologyReportingResult : System.Web.UI.Page
    {
        /// <summary>
        /// Copies the bill and API user into session only when both query-string values are
        /// present; if either is missing, whatever the session already holds stays unchanged. This
        /// method never sets OrderID, so later methods take their order branch only if the session
        /// already carries one.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString["userid"] != null && Request.QueryString["billid"] != null)
            {
                Session["BillID"] = Request.QueryString["billid"].ToString();
                Session["ApiUserID"] = Request.QueryString["userid"].ToString();
            }
        }
        #region Get Structure
        /// <summary>
        /// Returns patient header fields for the current session, trying the order key first with
        /// action 'O' and then the bill key with action 'B'. Every row read overwrites the same
        /// object, so if the procedure returns several rows the last one wins. With no matching
        /// session key an empty LabourtaryDetail is returned.
        /// </summary>
        [WebMethod]
        public static LabourtaryDetail GetPatientDetail()
        {
            var detail = new LabourtaryDetail();

            if (System.Web.HttpContext.Current.Session["OrderID"] != null)
            {
                int OrderId = Convert.ToInt32(System.Web.HttpContext.Current.Session["OrderID"]);
                int ItemId = Convert.ToInt32(System.Web.HttpContext.Current.Session["ItemID"]);

                ParameterList param = new ParameterList();
                try
                {
                    string sql = "Pro_Labourtary_GetPathologyPatientDetail";
                    param.Add(new SQLParameter("@ID", OrderId));
                    param.Add(new SQLParameter("@Action", 'O'));
                    // Any exception from the reader or from the conversions below is rethrown
                    // unchanged to the page-method caller.
                    DataTableReader DtTR = DatabaseHelper.ExecuteQuery.ExecuteReader(sql, param);
                    while (DtTR.Read())
                    {
                        // Convert.ToInt32 throws on a null column value, so OrderID must always be
                        // present in the returned row.
                        detail.OrderID = Convert.ToInt32(DtTR["OrderID"]);
                        detail.SampleNo = DtTR["SampleNo"].ToString();
                        detail.PatientName = DtTR["PatientName"].ToString();
                        detail.BillNo = DtTR["BillNo"].ToString();
                        detail.UHID = DtTR["UHID"].ToString();
                        detail.Mobile = DtTR["Mobile"].ToString();
                        detail.EmailID = DtTR["EmailID"].ToString();
                        detail.DoctorName = DtTR["DoctorName"].ToString();
                    }
                    return detail;
                }
                catch (Exception)
                {
                    throw;
                }
            }
            if (System.Web.HttpContext.Current.Session["BilliD"] != null)
            {
                ParameterList param = new ParameterList();
                try
                {

                    string sql = "Pro_Labourtary_GetPathologyPatientDetail";
                    param.Add(new SQLParameter("@ID", Convert.ToInt32(System.Web.HttpContext.Current.Session["BillID"])));
                    param.Add(new SQLParameter("@Action", 'B'));
                    DataTableReader DtTR = DatabaseHelper.ExecuteQuery.ExecuteReader(sql, param);
                    while (DtTR.Read())
                    {
                        // This branch fills BillID instead of OrderID, so callers see different
                        // populated identifiers depending on which branch ran.
                        detail.BillID = Convert.ToInt32(DtTR["BillID"]);
                        detail.SampleNo = DtTR["SampleNo"].ToString();
                        detail.PatientName = DtTR["PatientName"].ToString();
                        detail.BillNo = DtTR["BillNo"].ToString();
                        detail.UHID = DtTR["UHID"].ToString();
                        detail.Mobile = DtTR["Mobile"].ToString();
                        detail.EmailID = DtTR["EmailID"].ToString();
                        detail.DoctorName = DtTR["DoctorName"].ToString();
                    }
                    return detail;
                }
                catch (Exception)
                {
                    throw;
                }
            }
            return detail;
        }
        /// <summary>
        /// Loads the result rows for the current session in one of three modes, in priority order:
        /// by OrderID (with the session ItemID as the test), by BillID when no SampleID is set, or
        /// by BillID plus SampleID. All three branches map columns in exactly the same way, store
        /// the list in session and then apply machine results. With none of these keys set, an
        /// empty list is returned and the session is left untouched.
        /// </summary>
        [WebMethod]
        public static PathologyDetailList GetStructure()
        {
            PathologyDetailList pathologyDetailList = new PathologyDetailList();

            if (System.Web.HttpContext.Current.Session["OrderID"] != null)
            {
                int OrderId = Convert.ToInt32(System.Web.HttpContext.Current.Session["OrderID"]);
                int ItemId = Convert.ToInt32(System.Web.HttpContext.Current.Session["ItemID"]);

                ParameterList param = new ParameterList();
                try
                {
                    string sql = "Pro_Labourtary_GetTestResultByOrderID";
                    param.Add(new SQLParameter("@OrderID", OrderId));
                    param.Add(new SQLParameter("@TestID", ItemId));
                    // The session ItemID is passed as @TestID, so the order mode returns the rows
                    // of that one test for the order.
                    DataTableReader DtTR = DatabaseHelper.ExecuteQuery.ExecuteReader(sql, param);
                    while (DtTR.Read())
                    {
                        var pathologyDetail = new PathologyDetail();
                        pathologyDetail.OrderID = Convert.ToInt32(DtTR["OrderID"]);
                        pathologyDetail.ProfileID = Convert.ToInt32(DtTR["ProfileID"]);
                        pathologyDetail.TestID = Convert.ToInt32(DtTR["TestID"]);
                        pathologyDetail.ItemID = Convert.ToInt32(DtTR["ItemID"]);
                        pathologyDetail.TestName = DtTR["TestName"].ToString();
                        pathologyDetail.ISN = DtTR["ISN"].ToString();
                        pathologyDetail.ItemOrder = Convert.ToInt32(DtTR["ItemOrder"]);
                        pathologyDetail.ItemName = DtTR["ItemName"].ToString();
                        pathologyDetail.DefaultResult = DtTR["DefaultResult"].ToString();
                        pathologyDetail.FormatResult = DtTR["FormatResult"].ToString();
                        pathologyDetail.Formula = DtTR["Formula"].ToString();
                        // Each of these boolean and integer columns goes through Convert, which
                        // throws on a null value; the exception propagates through the rethrow
                        // below.
                        pathologyDetail.IsOk = Convert.ToBoolean(DtTR["IsOk"]);
                        pathologyDetail.IsFill = Convert.ToBoolean(DtTR["IsFill"]);
                        pathologyDetail.IsPrint = Convert.ToBoolean(DtTR["IsPrint"]);
                        pathologyDetail.IsHelp = Convert.ToBoolean(DtTR["IsHelp"]);
                        pathologyDetail.IsDescriptive = Convert.ToBoolean(DtTR["IsDescriptive"]);
                        pathologyDetail.IsFullLength = Convert.ToBoolean(DtTR["IsFullLength"]);
                        // The DefaultResultRtf column is stored in DefaultResultHtml; SaveResult
                        // later writes this field as @TestResulthtml for marker results.
                        pathologyDetail.DefaultResultHtml = DtTR["DefaultResultRtf"].ToString();
                        pathologyDetail.Unit = DtTR["Unit"].ToString();
                        pathologyDetail.NormalRange = DtTR["NormalRange"].ToString();
                        pathologyDetail.Flag = DtTR["Flag"].ToString();
                        pathologyDetail.ValidateDocID = Convert.ToInt32(DtTR["ValidateDocID"]);
                        pathologyDetail.AlarmRange = DtTR["AlarmRange"].ToString();
                        pathologyDetail.INTCode = DtTR["INTCode"].ToString();
                        pathologyDetailList.Add(pathologyDetail);
                    }
                    // The list must be in session before the next call, because
                    // FillResultFromMachineInterfacing and FillResult read it back from
                    // Session["TestStructure"] rather than taking it as an argument.
                    System.Web.HttpContext.Current.Session["TestStructure"] = pathologyDetailList;
                    // Machine values are written into the list stored in session, and the list is
                    // returned to the client afterwards.
                    FillResultFromMachineInterfacing();

                    return pathologyDetailList;
                }
                catch (Exception)
                {
                    throw;
                }
            }


            else if (System.Web.HttpContext.Current.Session["BillID"] != null && System.Web.HttpContext.Current.Session["SampleID"] == null)
            {
                // Bill mode without a sample: every result row on the bill is loaded.
                int BillId = Convert.ToInt32(System.Web.HttpContext.Current.Session["BillID"]);

                ParameterList param = new ParameterList();
                try
                {
                    string sql = "Pro_Labourtary_GetTestResultByBillID";
                    param.Add(new SQLParameter("@BillID", BillId));
                    DataTableReader DtTR = DatabaseHelper.ExecuteQuery.ExecuteReader(sql, param);
                    while (DtTR.Read())
                    {
                        var pathologyDetail = new PathologyDetail();
                        pathologyDetail.OrderID = Convert.ToInt32(DtTR["OrderID"]);
                        pathologyDetail.ProfileID = Convert.ToInt32(DtTR["ProfileID"]);
                        pathologyDetail.TestID = Convert.ToInt32(DtTR["TestID"]);
                        pathologyDetail.ItemID = Convert.ToInt32(DtTR["ItemID"]);
                        pathologyDetail.TestName = DtTR["TestName"].ToString();
                        pathologyDetail.ISN = DtTR["ISN"].ToString();
                        pathologyDetail.ItemOrder = Convert.ToInt32(DtTR["ItemOrder"]);
                        pathologyDetail.ItemName = DtTR["ItemName"].ToString();
                        pathologyDetail.DefaultResult = DtTR["DefaultResult"].ToString();
                        pathologyDetail.FormatResult = DtTR["FormatResult"].ToString();
                        pathologyDetail.Formula = DtTR["Formula"].ToString();
                        pathologyDetail.IsOk = Convert.ToBoolean(DtTR["IsOk"]);
                        pathologyDetail.IsFill = Convert.ToBoolean(DtTR["IsFill"]);
                        pathologyDetail.IsPrint = Convert.ToBoolean(DtTR["IsPrint"]);
                        pathologyDetail.IsHelp = Convert.ToBoolean(DtTR["IsHelp"]);
                        pathologyDetail.IsDescriptive = Convert.ToBoolean(DtTR["IsDescriptive"]);
                        pathologyDetail.IsFullLength = Convert.ToBoolean(DtTR["IsFullLength"]);
                        pathologyDetail.DefaultResultHtml = DtTR["DefaultResultRtf"].ToString();
                        pathologyDetail.Unit = DtTR["Unit"].ToString();
                        pathologyDetail.NormalRange = DtTR["NormalRange"].ToString();
                        pathologyDetail.Flag = DtTR["Flag"].ToString();
                        pathologyDetail.ValidateDocID = Convert.ToInt32(DtTR["ValidateDocID"]);
                        pathologyDetail.AlarmRange = DtTR["AlarmRange"].ToString();
                        pathologyDetail.INTCode = DtTR["INTCode"].ToString();
                        pathologyDetailList.Add(pathologyDetail);
                    }
                    System.Web.HttpContext.Current.Session["TestStructure"] = pathologyDetailList;
                    FillResultFromMachineInterfacing();

                    return pathologyDetailList;
                }
                catch (Exception)
                {
                    throw;
                }
            }
            else if (System.Web.HttpContext.Current.Session["BillID"] != null && System.Web.HttpContext.Current.Session["SampleID"] != null)
            {
                // Sample mode: both BillID and SampleID select the rows, and SaveResult later
                // deletes by each row's OrderID for this mode.
                int BillId = Convert.ToInt32(System.Web.HttpContext.Current.Session["BillID"]);
                int SampleId = Convert.ToInt32(System.Web.HttpContext.Current.Session["SampleID"]);
                ParameterList param = new ParameterList();
                try
                {
                    string sql = "Pro_Labourtary_GetTestResultBySampleWise";
                    param.Add(new SQLParameter("@BillID", BillId));
                    param.Add(new SQLParameter("@SampleID", SampleId));
                    DataTableReader DtTR = DatabaseHelper.ExecuteQuery.ExecuteReader(sql, param);
                    while (DtTR.Read())
                    {
                        var pathologyDetail = new PathologyDetail();
                        pathologyDetail.OrderID = Convert.ToInt32(DtTR["OrderID"]);
                        pathologyDetail.ProfileID = Convert.ToInt32(DtTR["ProfileID"]);
                        pathologyDetail.TestID = Convert.ToInt32(DtTR["TestID"]);
                        pathologyDetail.ItemID = Convert.ToInt32(DtTR["ItemID"]);
                        pathologyDetail.TestName = DtTR["TestName"].ToString();
                        pathologyDetail.ISN = DtTR["ISN"].ToString();
                        pathologyDetail.ItemOrder = Convert.ToInt32(DtTR["ItemOrder"]);
                        pathologyDetail.ItemName = DtTR["ItemName"].ToString();
                        pathologyDetail.DefaultResult = DtTR["DefaultResult"].ToString();
                        pathologyDetail.FormatResult = DtTR["FormatResult"].ToString();
                        pathologyDetail.Formula = DtTR["Formula"].ToString();
                        pathologyDetail.IsOk = Convert.ToBoolean(DtTR["IsOk"]);
                        pathologyDetail.IsFill = Convert.ToBoolean(DtTR["IsFill"]);
                        pathologyDetail.IsPrint = Convert.ToBoolean(DtTR["IsPrint"]);
                        pathologyDetail.IsHelp = Convert.ToBoolean(DtTR["IsHelp"]);
                        pathologyDetail.IsDescriptive = Convert.ToBoolean(DtTR["IsDescriptive"]);
                        pathologyDetail.IsFullLength = Convert.ToBoolean(DtTR["IsFullLength"]);
                        pathologyDetail.DefaultResultHtml = DtTR["DefaultResultRtf"].ToString();
                        pathologyDetail.Unit = DtTR["Unit"].ToString();
                        pathologyDetail.NormalRange = DtTR["NormalRange"].ToString();
                        pathologyDetail.Flag = DtTR["Flag"].ToString();
                        pathologyDetail.ValidateDocID = Convert.ToInt32(DtTR["ValidateDocID"]);
                        pathologyDetail.AlarmRange = DtTR["AlarmRange"].ToString();
                        pathologyDetail.INTCode = DtTR["INTCode"].ToString();
                        pathologyDetailList.Add(pathologyDetail);
                    }
                    System.Web.HttpContext.Current.Session["TestStructure"] = pathologyDetailList;
                    FillResultFromMachineInterfacing();

                    return pathologyDetailList;
                }
                catch (Exception)
                {
                    throw;
                }
            }
            // Reached only when neither OrderID nor BillID is in session.
            return pathologyDetailList;

        }
        #endregion Get Structure

        #region Alert Value
        #region  Fill Result
        /// <summary>
        /// Recalculates one row of the session list, where index is the row's position in that
        /// list, from the entered result. The return value is either a string (a missing-structure
        /// message or an alarm text) or the whole updated list, so the client has to handle both
        /// shapes. The steps run in a fixed order: formula evaluation, normal-range flag, numeric
        /// formatting, alarm check, then storing the result. Exceptions from formula conversions
        /// are not caught here and propagate to the caller.
        /// </summary>
        [WebMethod]
        public static object FillResult(int index, string result)
        {
            PathologyDetailList obobj = (PathologyDetailList)System.Web.HttpContext.Current.Session["TestStructure"];
            string strAlarm = "";
            if (obobj == null) return "Please Select Valid Result Structure!!!";
            // Both flags are set before any evaluation, so the row counts as filled and rechecked
            // even when the formula later clears the result.
            obobj[index].IsRecheck = true;
            obobj[index].IsFill = true;

            #region IF Formula Exist
            // Formulas may contain parentheses, an '=' comparison or a plain left-to-right
            // expression; a row with an empty Formula skips all of this and uses the entered text
            // as it is.
            if (obobj[index].Formula.ToString() != "")
            {
                string Formula = obobj[index].Formula.ToString();
                double FormulaValue = 0;

                string FTXT = Formula;
                bool IsValid = true;
                bool IsDone = false;


                // Each pass takes the first ')' and the nearest '(' before it, which is always an
                // innermost group. Once only one '(' remains, the whole remaining text is
                // flattened and evaluated with the running total as input. Example: "((A+B)/C)"
                // with A=3 and B=4 first evaluates "A+B" to 7, giving "(7/C)", and then evaluates
                // "7/C". A single pair such as "(A+B)*2" is never evaluated on its own: it becomes
                // "A+B*2", which is evaluated left to right.
                while (FTXT.Contains("("))
                {
                    // Split by '(' gives one more piece than the number of '(' characters, so this
                    // test is true when exactly one '(' is left.
                    if ((FTXT.Split('(').Length - 1) == 1)
                    {
                        IsValid = false;
                    }
                    int Index1 = FTXT.IndexOf(')');
                    int Index2 = FTXT.LastIndexOf('(', Index1);

                    string SubFormula = FTXT.Substring(Index2 + 1, Index1 - Index2 - 1);

                    if (IsValid)
                    {
                        double temp = Convert.ToDouble((GetFormulaResult(result, SubFormula, obobj, index).Replace("*", "")));
                        // Replace substitutes every occurrence of this exact group text, so
                        // identical groups elsewhere in the formula are resolved in the same pass.
                        FTXT = FTXT.Replace("(" + SubFormula + ")", temp.ToString());
                        FormulaValue += temp;
                    }
                    else
                    {
                        string FTXT1 = FTXT.Replace("(", "").Replace(")", "");
                        result = GetFormulaResult(FormulaValue.ToString(), FTXT1, obobj, index);
                        IsDone = true;
                        break;
                    }
                    IsValid = true;
                }
                // For "LHS=RHS" formulas the left side is evaluated and compared, ignoring case,
                // with the right side taken as literal text. A match clears the result. A mismatch
                // converts both sides with Convert.ToInt32 (which throws on non-integer text),
                // sets the result to "@" and stores the message as the pending alarm.
                if (!IsDone && FTXT.Contains("="))
                {
                    int indx = FTXT.IndexOf('=');
                    string Formula1 = FTXT.Substring(0, indx);
                    string formula1val = GetFormulaResult(result, Formula1, obobj, index);
                    string formula2val = FTXT.Replace(Formula1 + "=", "");
                    if (formula1val.ToString().ToUpper() == formula2val.ToString().ToUpper())
                        result = "";
                    else
                    {
                        string msg = Convert.ToInt32(formula1val.ToString()) <= Convert.ToInt32(formula2val.ToString()) ? "Your Input " + formula1val + " < 100" : "Your Input " + formula1val + " > 100";
                        result = "@";
                        strAlarm = msg;
                    }
                }
                else if (!IsDone)
                {
                    // A formula with neither parentheses nor '=' is evaluated in one left-to-right
                    // pass over the other rows' values.
                    result = GetFormulaResult(result, FTXT, obobj, index);
                }
            }
            #endregion

            // The flag is computed from the value before formatting, so the rounding below never
            // changes whether a result is marked L or H.
            obobj[index].Flag = CheckNormalRange(result, obobj[index].NormalRange);
            #region Format Equation
            decimal val;
            // Only numeric results are formatted, using the row's FormatResult as a custom numeric
            // format; an empty format becomes "0", which rounds to an integer. Example: "7.6" with
            // no format gives "8", and "12.5" with "0.00" gives "12.50". Parsing and formatting
            // both follow the current culture.
            if (result.Trim() != "" && Decimal.TryParse(result, out val))
            {
                string Formate = obobj[index].FormatResult;
                if (Formate == "") Formate = "0";
                double invalue;
                if (Double.TryParse(result, out invalue))
                    result = String.Format("{0:" + Formate + "}", invalue);

            }
            #endregion
            #region AlartMsg
            // The alarm range is trimmed and uppercased before the check, so "upto" ranges also
            // match. The two-character prefix returned by CheckAlarmRange chooses the message, and
            // the length test above the Substring(0, 2) calls keeps them from throwing on a
            // one-character string. Example: range "10-20" with result "25" returns "GR-20", which
            // produces the upper-range message quoting "10-20".
            if (obobj[index].AlarmRange.Trim() != "")
            {
                string strmsg = "";
                string NormalRange = CheckAlarmRange(result, obobj[index].AlarmRange.Trim().ToUpper());
                if (NormalRange.Trim().Length > 1)
                {
                    if (NormalRange.Substring(0, 2) == "L-")
                        strmsg = "Result exceeding your Lower Range " + NormalRange.Substring(2);
                    else if (NormalRange.Substring(0, 2) == "G-")
                        strmsg = "Result exceeding your Lower Range " + NormalRange.Substring(2);
                    else if (NormalRange.Substring(0, 2) == "LR")
                        strmsg = "Result exceeding your Lower Range " + obobj[index].AlarmRange.Trim();
                    else if (NormalRange.Substring(0, 2) == "GR")
                        strmsg = "Result exceeding your Upper Range " + obobj[index].AlarmRange.Trim();
                    else if (NormalRange.Substring(0, 2) == "U-")
                        strmsg = "Result exceeding your Upto Range " + NormalRange.Substring(2);

                }
                // Whenever an alarm range exists this assignment replaces any message from the '='
                // branch, even with an empty string.
                strAlarm = strmsg;
            }
            #endregion

            obobj[index].DefaultResult = result;
            obobj[index].IsOk = true;
            if (result.Trim() != "") obobj[index].IsFill = true;
            // Results equal to the markers {C}, {H} or {I} keep their IsFullLength value and any
            // other result clears it; SaveResult uses the same three markers to decide whether
            // HTML is written.
            if (obobj[index].DefaultResult == "{C}") obobj[index].IsFullLength = Convert.ToBoolean(obobj[index].IsFullLength);
            else if (obobj[index].DefaultResult == "{H}") obobj[index].IsFullLength = Convert.ToBoolean(obobj[index].IsFullLength);
            else if (obobj[index].DefaultResult == "{I}") obobj[index].IsFullLength = Convert.ToBoolean(obobj[index].IsFullLength);
            else obobj[index].IsFullLength = false;
            // Marks every row in the same profile as OK, or every row of the same test when
            // ProfileID is zero or negative.
            if (obobj[index].ProfileID > 0)
                obobj.Where(ll => ll.ProfileID == obobj[index].ProfileID).ToList<PathologyDetail>().ForEach(l => l.IsOk = true);
            else
                obobj.Where(ll => ll.TestID == obobj[index].TestID).ToList<PathologyDetail>().ForEach(l => l.IsOk = true);

            obobj[index].DefaultResult = result;
            // The list is also stored under BOTestResultItemList, in addition to TestStructure.
            System.Web.HttpContext.Current.Session["BOTestResultItemList"] = obobj;

            // A non-empty alarm is returned instead of the list, so the client gets only the
            // message in that case.
            if (strAlarm != "")
                return strAlarm;
            else
                return obobj;
        }
        #endregion Fill Result

        #region Calculate Value
        #region Calculate Value of Formula
        /// <summary>
        /// Evaluates Formula strictly from left to right with no operator precedence, resolving
        /// each operand through GetColvalue. Each operator applies the pending operator to the
        /// running total and the operand just read, then becomes the pending one; evaluation starts
        /// with "+" and a total of 0. Example: "A+B*2" with A=3 and B=4 gives 0+3=3, then 3+4=7,
        /// then 7*2=14. When the formula has no operator, is null or empty, or is a single
        /// character, txt is returned unchanged.
        /// </summary>
        private static string GetFormulaResult(string txt, string Formula, PathologyDetailList dt, int indx)
        {
            string formdecolvalue = "";
            string FormulaOpration = "+";
            PathologyDetailList rDt = dt;
            if (Formula != "" && rDt != null)
            {
                string FormulaW = Formula.ToString();

                double FormulaValue = 0;
                bool ToAppl = false;
                bool IsTestValApply = false;
                if (!string.IsNullOrEmpty(FormulaW))
                {
                    if (FormulaW.Length > 1)
                    {
                        formdecolvalue = "";
                        int LastJ = 0;
                        FormulaOpration = "+";
                        string strF = FormulaW;
                        // A leading '-' starts a negative literal that collects the digits that
                        // follow it, so "-5+A" treats -5 as its first operand instead of
                        // subtracting from zero.
                        bool IsNegative = false;
                        #region Operations with Values
                        for (int j = 0; j <= strF.Length - 1; j++)
                        {
                            int k = j + 1;
                            string Stroperator = strF.Substring(j, 1);
                            if (j == 0 && Stroperator.ToString() == "-")
                            {
                                formdecolvalue += Stroperator;
                                IsNegative = true;
                                continue;
                            }
                            else if (IsNegative)
                            {
                                decimal dvalues;
                                // Each character is tested alone, so only single digits extend the
                                // negative literal; the first non-digit ends it and is then
                                // handled by the switch below.
                                if (Decimal.TryParse(Stroperator.ToString(), out dvalues))
                                {
                                    formdecolvalue += Stroperator;
                                    continue;
                                }
                                else
                                {
                                    IsNegative = false;
                                }
                            }

                            switch (Stroperator)
                            {
                                case "+":
                                    LastJ = j + 1;
                                    string pa = "+";
                                    FormulaValue = Applyopration(GetColvalue(formdecolvalue, rDt, indx), FormulaOpration, FormulaValue);
                                    FormulaOpration = pa;
                                    IsTestValApply = true;
                                    break;
                                case "-":
                                    LastJ = j + 1;
                                    string po = "-";
                                    FormulaValue = Applyopration(GetColvalue(formdecolvalue, rDt, indx), FormulaOpration, FormulaValue);
                                    FormulaOpration = po;
                                    IsTestValApply = true;
                                    break;
                                case "*":
                                    LastJ = j + 1;
                                    string pu = "*";
                                    FormulaValue = Applyopration(GetColvalue(formdecolvalue, rDt, indx), FormulaOpration, FormulaValue);
                                    FormulaOpration = pu;
                                    IsTestValApply = true;
                                    break;
                                case "/":
                                    LastJ = j + 1;
                                    string pD = "/";
                                    FormulaValue = Applyopration(GetColvalue(formdecolvalue, rDt, indx), FormulaOpration, FormulaValue);
                                    FormulaOpration = pD;
                                    IsTestValApply = true;
                                    break;
                                case "^":
                                    LastJ = j + 1;
                                    string z = "^";
                                    FormulaValue = Applyopration(GetColvalue(formdecolvalue, rDt, indx), FormulaOpration, FormulaValue);
                                    FormulaOpration = z;
                                    IsTestValApply = true;
                                    break;
                                // Any non-operator character extends the current operand, which is
                                // rebuilt from the position after the last operator up to and
                                // including this character.
                                default:
                                    formdecolvalue = strF.Substring(LastJ, k - LastJ);
                                    break;
                            }
                        }
                        #endregion Operations with Values

                    }
                    // The last operand is applied after the loop, but only when at least one
                    // operator was seen.
                    if (!ToAppl & IsTestValApply)
                        txt = Applyopration(GetColvalue(formdecolvalue, rDt, indx), FormulaOpration, FormulaValue).ToString();
                }
            }
            return txt;
        }
        #endregion Calculate Value of Value

        #region Check Normal Range
        /// <summary>
        /// Returns the high/low flag for a result. A non-numeric result or an empty range gives "".
        /// Supported forms: "&gt;x" gives "L" below x, "&lt;x" gives "H" above x, "a-b" gives "L"
        /// or "H" outside a to b, and "UPTOx" gives "H" followed by the value above x (UPTO5 with 7
        /// gives "H7"). Other forms give "". Any conversion failure outside the inner catches falls
        /// to the outer catch, which returns "".
        /// </summary>
        private static string CheckNormalRange(string txt, string NormalRange)
        {
            try
            {
                double dval;
                if ((!Double.TryParse((txt.ToString()), out dval))) return "";
                string strNormal = NormalRange;
                if (strNormal.Trim() == "") return "";
                string strOper = strNormal.Substring(0, 1);
                if (strOper == ">" || strOper == "<")
                {
                    if (strOper == ">")
                    {
                        try
                        {
                            double dbNormal = Convert.ToDouble(strNormal.Replace(">", "").ToString());
                            txt = (Convert.ToDouble(txt.ToString()) < dbNormal) ? "L" : "";
                        }
                        catch
                        {
                            txt = "";
                        }

                    }
                    else if (strOper == "<")
                    {
                        try
                        {
                            double dbNormal = Convert.ToDouble(strNormal.Replace("<", "").ToString());
                            // If the bound cannot be converted, this empty catch leaves txt
                            // holding the original result, so the result itself is returned as the
                            // flag.
                            txt = (Convert.ToDouble(txt.ToString()) > dbNormal) ? "H" : "";
                        }
                        catch
                        {
                        }
                    }
                }
                else
                {
                    int p = strNormal.IndexOf("-");
                    double val;

                    if (Double.TryParse((txt.ToString()), out val))
                    {
                        // The dash must come after the first character, so a range starting with
                        // '-' is not treated as a span.
                        if (p > 0)
                        {

                            string[] Normal = strNormal.Split('-');
                            // With more or fewer than two parts (for example "1-2-3") txt is not
                            // reassigned, so the unflagged result is returned.
                            if (Normal.Length == 2)
                            {
                                if ((Convert.ToDouble(txt.ToString()) < Convert.ToDouble(Normal[0])) || (Convert.ToDouble(txt.ToString()) > Convert.ToDouble(Normal[1])))
                                {
                                    if (Convert.ToDouble(txt.ToString()) < Convert.ToDouble(Normal[0])) txt = "L";
                                    else if (Convert.ToDouble(txt.ToString()) > Convert.ToDouble(Normal[1])) txt = "H";
                                }
                                else
                                    txt = "";
                            }
                        }
                        else if (strNormal.IndexOf("UPTO") != -1)
                        {
                            double dst = Convert.ToDouble(strNormal.Replace("UPTO", "").ToString());
                            txt = (Convert.ToDouble(txt.ToString()) <= dst) ? "" : "H" + txt.ToString();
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
        #endregion Check Normal Range

        #region Check Alarm Range
        /// <summary>
        /// Returns an alarm code that carries its threshold: "L-x" below a "&gt;x" bound, "G-x"
        /// above a "&lt;x" bound, "LR-a" or "GR-b" outside "a-b", "U-x" above "UPTOx", or ""
        /// otherwise. FillResult reads the first two characters to choose a message. There is no
        /// outer catch, so a non-numeric bound in a span or UPTO range throws to FillResult.
        /// </summary>
        private static string CheckAlarmRange(string txt, string AlarmRange)
        {
            decimal val;
            if ((!Decimal.TryParse((txt.ToString()), out val))) return "";
            string strNormal = AlarmRange;
            if (strNormal.Trim() == "") return "";
            string strOper = strNormal.Substring(0, 1);
            if (strOper == ">" || strOper == "<")
            {
                if (strOper == ">")
                {
                    try
                    {
                        double dbNormal = Convert.ToDouble(strNormal.Replace(">", "").ToString());
                        txt = (Convert.ToDouble(txt.ToString()) < dbNormal) ? "L-" + dbNormal.ToString() : "";
                    }
                    catch
                    {
                        txt = "";
                    }

                }
                else if (strOper == "<")
                {
                    try
                    {
                        double dbNor = Convert.ToDouble(strNormal.Replace("<", "").ToString());
                        txt = (Convert.ToDouble(txt.ToString()) > dbNor) ? "G-" + dbNor.ToString() : "";
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                // Example: "10-20" with 25 gives "GR-20" and with 5 gives "LR-10"; values from 10
                // to 20 give "".
                if ((strNormal.IndexOf("-")) > 0)
                {
                    string[] Normal = strNormal.Split('-');
                    if (Normal.Length == 2)
                    {
                        if ((Convert.ToDouble(txt.ToString()) < Convert.ToDouble(Normal[0])) || (Convert.ToDouble(txt.ToString()) > Convert.ToDouble(Normal[1])))
                        {
                            if (Convert.ToDouble(txt.ToString()) < Convert.ToDouble(Normal[0])) txt = "LR-" + Convert.ToDouble(Normal[0]).ToString();
                            else if (Convert.ToDouble(txt.ToString()) > Convert.ToDouble(Normal[1])) txt = "GR-" + Convert.ToDouble(Normal[1]).ToString();
                        }
                        else
                            txt = "";
                    }
                }
                else if (strNormal.IndexOf("UPTO") != -1)
                {
                    double dst = Convert.ToDouble(strNormal.Replace("UPTO", "").ToString());
                    txt = (Convert.ToDouble(txt.ToString()) <= dst) ? "" : "U-" + dst.ToString();
                }
            }
            return txt;
        }
        #endregion Check Alarm Range
        #endregion Calculate Value

        #region Formula
        #region Get Value
        /// <summary>
        /// Resolves a formula operand. It looks among rows sharing the TestID of row indx for one
        /// whose Formula equals the token, ignoring case, and returns that row's DefaultResult with
        /// any leading '*' removed. With no such row, FirstOrDefault yields null and the resulting
        /// exception is swallowed. A numeric token is then returned as it is, and anything else
        /// becomes "". Example: token "hb" matching a row whose result is "*12" gives "12".
        /// </summary>
        private static string GetColvalue(string ColString, PathologyDetailList rDt, int indx)
        {
            string strvalue = "";
            try
            {
                strvalue = rDt.Where(k => k.TestID == rDt[indx].TestID).FirstOrDefault(r => r.Formula.ToUpper() == ColString.ToUpper()).DefaultResult.ToString();
            }
            catch { }
            double intvalue;
            // A matched row with an empty result also ends up here, so the token is treated as a
            // literal or as "".
            if (strvalue != "")
            {
                if (strvalue.Substring(0, 1) == "*")
                    strvalue = strvalue.Substring(1, strvalue.Length - 1);
                return strvalue;
            }
            else if (Double.TryParse(ColString, out intvalue))
                return ColString;
            else
                return "";
        }
        #endregion Get Value

        #region Apply Operations
        /// <summary>
        /// Applies one pending operator to the running total. A non-numeric operand counts as 0,
        /// and an unknown operator returns the operand itself. Division by zero follows double
        /// rules and yields infinity or NaN instead of throwing, for example 7 / 0 gives positive
        /// infinity.
        /// </summary>
        private static double Applyopration(string strcolvalue, string opration, double FormulaValue)
        {
            double result;
            if ((!Double.TryParse((strcolvalue), out result))) strcolvalue = "0";
            double dbx = Convert.ToDouble(strcolvalue);
            switch (opration)
            {
                case "+":
                    dbx = FormulaValue + dbx;
                    break;
                case "-":
                    dbx = FormulaValue - dbx;
                    break;
                case "*":
                    dbx = FormulaValue * dbx;
                    break;
                case "/":
                    dbx = FormulaValue / dbx;
                    break;
                case "^":
                    dbx = Math.Pow(FormulaValue, dbx);
                    break;
            }
            return dbx;
        }
        #endregion Apply Operations
        #endregion Formula

        #region Save Result      
        /// <summary>
        /// Saves the session list as one batch of procedure calls passed to a single
        /// ExecuteNonQuery. The batch holds an optional "V" step (skipped when IsValid is "0"),
        /// then the "D" step, then one "I" insert per row; deletes are always queued ahead of
        /// inserts. The mode follows the same session-key priority as GetStructure. Any exception,
        /// including a missing or empty list when obobj[0] is read, returns null, whereas success
        /// returns an empty MessageDetail.
        /// </summary>
        [WebMethod]
        public static MessageDetail SaveResult(string IsValid)
        {
            PathologyDetailList obobj = (PathologyDetailList)System.Web.HttpContext.Current.Session["TestStructure"];

            var detail = new MessageDetail();

            if (System.Web.HttpContext.Current.Session["OrderID"] != null)
            {
                var param = new ParameterList();
                var tqry = new TransactionQueryList();
                try
                {
                    // BillID is looked up from the first row's OrderID and passed as text to every
                    // insert.
                    string BillID = AlertMessage.Get_details("select BillID from Bill_OrderDetail where Orderid='" + obobj[0].OrderID.ToString() + "'");
                    if (IsValid != "0")
                    {
                        var paramV = new ParameterList();
                        paramV.Add(new SQLParameter("@ID", obobj[0].OrderID));
                        paramV.Add(new SQLParameter("@LoginID", System.Web.HttpContext.Current.Session["ApiUserID"]));
                        paramV.Add(new SQLParameter("@Action", "V"));
                        tqry.Add(new TransactionQuery { ProcedureName = "Pro_Labourtary_ResultDetailDelete", SQLParameters = paramV });

                    }

                    var paramD = new ParameterList();
                    paramD.Add(new SQLParameter("@ID", obobj[0].OrderID));
                    paramD.Add(new SQLParameter("@LoginID", System.Web.HttpContext.Current.Session["ApiUserID"]));
                    paramD.Add(new SQLParameter("@Action", "D"));
                    tqry.Add(new TransactionQuery { ProcedureName = "Pro_Labourtary_ResultDetailDelete", SQLParameters = paramD });

                    foreach (PathologyDetail pathology in obobj)
                    {
                        var param2 = new ParameterList();
                        String sql = "Pro_Labourtary_ResultDetail";
                        param2.Add(new SQLParameter("@TestResultID", 0));
                        param2.Add(new SQLParameter("@BillID", BillID));
                        param2.Add(new SQLParameter("@OrderID", pathology.OrderID));
                        // Formatting and parsing back keep only the date for ResultDate;
                        // ResultTime holds today's date with hours and minutes, so seconds are
                        // dropped.
                        param2.Add(new SQLParameter("@ResultDate", DateTime.ParseExact(DateTime.Now.ToString("dd/MM/yyyy"), "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                        param2.Add(new SQLParameter("@ResultTime", DateTime.ParseExact(DateTime.Now.ToString("HH:mm"), "HH:mm", CultureInfo.InvariantCulture)));
                        param2.Add(new SQLParameter("@ProfileID", pathology.ProfileID));
                        param2.Add(new SQLParameter("@TestID", pathology.TestID));
                        param2.Add(new SQLParameter("@ItemID", pathology.ItemID));
                        param2.Add(new SQLParameter("@TestResult", pathology.DefaultResult));
                        // HTML is stored only for the marker results, with carriage returns, line
                        // feeds, tabs and literal "\t\" sequences removed; other rows get an empty
                        // string.
                        if (pathology.DefaultResult == "{H}" || pathology.DefaultResult == "{I}" || pathology.DefaultResult == "{C}")
                            param2.Add(new SQLParameter("@TestResulthtml", pathology.DefaultResultHtml.Replace("\r", "")
                                .Replace("\n", "").Replace("\t", "").Replace("\\t\\", "").Trim()));
                        else
                            param2.Add(new SQLParameter("@TestResulthtml", ""));
                        param2.Add(new SQLParameter("@Flag", pathology.Flag));
                        param2.Add(new SQLParameter("@IsFullLength", pathology.IsFullLength));
                        param2.Add(new SQLParameter("@NormalRange", pathology.NormalRange));
                        // A row never matched by machine interfacing has null MachineData, which
                        // is sent as "".
                        param2.Add(new SQLParameter("@MachineData", pathology.MachineData == null ? "" : pathology.MachineData));
                        param2.Add(new SQLParameter("@IsOk", pathology.IsOk));
                        param2.Add(new SQLParameter("@IsFill", pathology.IsFill));
                        param2.Add(new SQLParameter("@Action", "I"));
                        param2.Add(new SQLParameter("@LoginID", System.Web.HttpContext.Current.Session["ApiUserID"]));
                        tqry.Add(new TransactionQuery { ProcedureName = sql, SQLParameters = param2 });
                    }
                    DatabaseHelper.ExecuteQuery.ExecuteNonQuery(tqry);
                    return detail;
                }

                catch (Exception)
                {
                    return null;
                }
            }
            else if (System.Web.HttpContext.Current.Session["BillID"] != null && System.Web.HttpContext.Current.Session["SampleID"] == null)
            {
                // Bill mode deletes once per bill, using the looked-up BillID with actions "BV"
                // and "BD" instead of per-order calls.
                var param = new ParameterList();
                var tqry = new TransactionQueryList();
                try
                {
                    string BillID = AlertMessage.Get_details("select BillID from Bill_OrderDetail where Orderid='" + obobj[0].OrderID.ToString() + "'");
                    if (IsValid != "0")
                    {
                        var paramV = new ParameterList();
                        paramV.Add(new SQLParameter("@ID", BillID));
                        paramV.Add(new SQLParameter("@LoginID", System.Web.HttpContext.Current.Session["ApiUserID"]));
                        paramV.Add(new SQLParameter("@Action", "BV"));
                        tqry.Add(new TransactionQuery { ProcedureName = "Pro_Labourtary_ResultDetailDelete", SQLParameters = paramV });

                    }

                    var paramD = new ParameterList();
                    paramD.Add(new SQLParameter("@ID", BillID));
                    paramD.Add(new SQLParameter("@LoginID", System.Web.HttpContext.Current.Session["ApiUserID"]));
                    paramD.Add(new SQLParameter("@Action", "BD"));
                    tqry.Add(new TransactionQuery { ProcedureName = "Pro_Labourtary_ResultDetailDelete", SQLParameters = paramD });

                    foreach (PathologyDetail pathology in obobj)
                    {
                        var param2 = new ParameterList();
                        String sql = "Pro_Labourtary_ResultDetail";
                        param2.Add(new SQLParameter("@TestResultID", 0));
                        param2.Add(new SQLParameter("@BillID", BillID));
                        param2.Add(new SQLParameter("@OrderID", pathology.OrderID));
                        param2.Add(new SQLParameter("@ResultDate", DateTime.ParseExact(DateTime.Now.ToString("dd/MM/yyyy"), "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                        param2.Add(new SQLParameter("@ResultTime", DateTime.ParseExact(DateTime.Now.ToString("HH:mm"), "HH:mm", CultureInfo.InvariantCulture)));
                        param2.Add(new SQLParameter("@ProfileID", pathology.ProfileID));
                        param2.Add(new SQLParameter("@TestID", pathology.TestID));
                        param2.Add(new SQLParameter("@ItemID", pathology.ItemID));
                        param2.Add(new SQLParameter("@TestResult", pathology.DefaultResult));
                        if (pathology.DefaultResult == "{H}" || pathology.DefaultResult == "{I}" || pathology.DefaultResult == "{C}")
                            param2.Add(new SQLParameter("@TestResulthtml", pathology.DefaultResultHtml.Replace("\r", "")
                                .Replace("\n", "").Replace("\t", "").Replace("\\t\\", "").Trim()));
                        else
                            param2.Add(new SQLParameter("@TestResulthtml", ""));
                        param2.Add(new SQLParameter("@Flag", pathology.Flag));
                        param2.Add(new SQLParameter("@IsFullLength", pathology.IsFullLength));
                        param2.Add(new SQLParameter("@NormalRange", pathology.NormalRange));
                        param2.Add(new SQLParameter("@MachineData", pathology.MachineData == null ? "" : pathology.MachineData));
                        param2.Add(new SQLParameter("@IsOk", pathology.IsOk));
                        param2.Add(new SQLParameter("@IsFill", pathology.IsFill));
                        param2.Add(new SQLParameter("@Action", "I"));
                        param2.Add(new SQLParameter("@LoginID", System.Web.HttpContext.Current.Session["ApiUserID"]));
                        tqry.Add(new TransactionQuery { ProcedureName = sql, SQLParameters = param2 });
                    }
                    DatabaseHelper.ExecuteQuery.ExecuteNonQuery(tqry);
                    return detail;
                }

                catch (Exception)
                {
                    return null;
                }
            }
            else if (System.Web.HttpContext.Current.Session["BillID"] != null && System.Web.HttpContext.Current.Session["SampleID"] != null)
            {
                // Sample mode queues "V" and "D" calls for each row's OrderID, so an order shared
                // by several rows gets repeated calls; all "V" calls come before all "D" calls,
                // and those come before the inserts.
                var param = new ParameterList();
                var tqry = new TransactionQueryList();
                try
                {
                    string BillID = AlertMessage.Get_details("select BillID from Bill_OrderDetail where Orderid='" + obobj[0].OrderID.ToString() + "'");
                    if (IsValid != "0")
                    {
                        foreach (PathologyDetail pathology1 in obobj)
                        {
                            var paramV = new ParameterList();
                            paramV.Add(new SQLParameter("@ID", pathology1.OrderID));
                            paramV.Add(new SQLParameter("@LoginID", System.Web.HttpContext.Current.Session["ApiUserID"]));
                            paramV.Add(new SQLParameter("@Action", "V"));
                            tqry.Add(new TransactionQuery { ProcedureName = "Pro_Labourtary_ResultDetailDelete", SQLParameters = paramV });
                        }
                    }


                    foreach (PathologyDetail pathology1 in obobj)
                    {
                        var paramD = new ParameterList();
                        paramD.Add(new SQLParameter("@ID", pathology1.OrderID));
                        paramD.Add(new SQLParameter("@LoginID", System.Web.HttpContext.Current.Session["ApiUserID"]));
                        paramD.Add(new SQLParameter("@Action", "D"));
                        tqry.Add(new TransactionQuery { ProcedureName = "Pro_Labourtary_ResultDetailDelete", SQLParameters = paramD });
                    }

                    foreach (PathologyDetail pathology in obobj)
                    {
                        var param2 = new ParameterList();
                        String sql = "Pro_Labourtary_ResultDetail";
                        param2.Add(new SQLParameter("@TestResultID", 0));
                        param2.Add(new SQLParameter("@BillID", BillID));
                        param2.Add(new SQLParameter("@OrderID", pathology.OrderID));
                        param2.Add(new SQLParameter("@ResultDate", DateTime.ParseExact(DateTime.Now.ToString("dd/MM/yyyy"), "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                        param2.Add(new SQLParameter("@ResultTime", DateTime.ParseExact(DateTime.Now.ToString("HH:mm"), "HH:mm", CultureInfo.InvariantCulture)));
                        param2.Add(new SQLParameter("@ProfileID", pathology.ProfileID));
                        param2.Add(new SQLParameter("@TestID", pathology.TestID));
                        param2.Add(new SQLParameter("@ItemID", pathology.ItemID));
                        param2.Add(new SQLParameter("@TestResult", pathology.DefaultResult));
                        if (pathology.DefaultResult == "{H}" || pathology.DefaultResult == "{I}" || pathology.DefaultResult == "{C}")
                            param2.Add(new SQLParameter("@TestResulthtml", pathology.DefaultResultHtml.Replace("\r", "")
                                .Replace("\n", "").Replace("\t", "").Replace("\\t\\", "").Trim()));
                        else
                            param2.Add(new SQLParameter("@TestResulthtml", ""));
                        param2.Add(new SQLParameter("@Flag", pathology.Flag));
                        param2.Add(new SQLParameter("@IsFullLength", pathology.IsFullLength));
                        param2.Add(new SQLParameter("@NormalRange", pathology.NormalRange));
                        param2.Add(new SQLParameter("@MachineData", pathology.MachineData == null ? "" : pathology.MachineData));
                        param2.Add(new SQLParameter("@IsOk", pathology.IsOk));
                        param2.Add(new SQLParameter("@IsFill", pathology.IsFill));
                        param2.Add(new SQLParameter("@Action", "I"));
                        param2.Add(new SQLParameter("@LoginID", System.Web.HttpContext.Current.Session["ApiUserID"]));
                        tqry.Add(new TransactionQuery { ProcedureName = sql, SQLParameters = param2 });
                    }
                    DatabaseHelper.ExecuteQuery.ExecuteNonQuery(tqry);
                    return detail;
                }

                catch (Exception)
                {
                    return null;
                }
            }
            // With no order or bill in session nothing is written and an empty MessageDetail is
            // returned.
            return detail;
        }
        #endregion Save Result
        #endregion Alert Value

        /// <summary>
        /// Returns the help entries for the test item linked to ItemID, or null when the session
        /// check fails. An exception partway through returns the rows collected so far, so the list
        /// may be partial or empty.
        /// </summary>
        [WebMethod]
        public static ItemHelpDetailList GetItemHelpDetail(int ID)
        {
            if (!UserSession.CheckSession()) return null;
            ItemHelpDetailList ItemHelplist = new ItemHelpDetailList();
            try
            {
                string strsql = "select * from LabMaster_TestItemHelp  where ItemID=(select TestItemID from LabMaster_TestItem where ItemID=" + ID.ToString() + ")";
                DataTable dtTbl = AlertMessage.FillDataTable(strsql);
                for (int j = 0; j < dtTbl.Rows.Count; j++)
                {
                    ItemHelpDetail _ItemHelpDetail = new ItemHelpDetail();
                    _ItemHelpDetail.HelpText = dtTbl.Rows[j]["HelpText"].ToString();
                    _ItemHelpDetail.HelpDetail = dtTbl.Rows[j]["HelpDetail"].ToString();
                    _ItemHelpDetail.Helphtml = dtTbl.Rows[j]["Helphtml"].ToString();
                    _ItemHelpDetail.HelpID = Convert.ToInt32(dtTbl.Rows[j]["HelpID"]);
                    _ItemHelpDetail.IsHelpFullLength = Convert.ToBoolean(dtTbl.Rows[j]["IsHelpFullLength"]);
                    _ItemHelpDetail.ItemID = Convert.ToInt32(dtTbl.Rows[j]["ItemID"]);
                    _ItemHelpDetail.TestID = Convert.ToInt32(dtTbl.Rows[j]["TestID"]);
                    ItemHelplist.Add(_ItemHelpDetail);

                }

                return ItemHelplist;
            }
            catch (Exception)
            {
                return ItemHelplist;
            }
        }

        #region Save Help Detail
        /// <summary>
        /// Overwrites the result and HTML of one session row directly, without formula, flag or
        /// alarm processing. A missing list or a bad index returns "" instead of "Done".
        /// </summary>
        [WebMethod]
        public static string SaveHelpDetail(int Index, string Help, string HelpHtml)
        {
            try
            {
                PathologyDetailList obobj = (PathologyDetailList)System.Web.HttpContext.Current.Session["TestStructure"];
                obobj[Index].DefaultResult = Help;
                obobj[Index].DefaultResultHtml = HelpHtml;
                return "Done";

            }
            catch (Exception)
            {
                return "";
            }
        }
        #endregion Save Help Detail
        #region Insert Detail
        /// <summary>
        /// Looks up the item's stored result and HTML and returns the HTML only when the result is
        /// the "{I}" marker; any other result gives "". A failed session check returns null.
        /// </summary>
        [WebMethod]
        public static string GetInsertDetail(int ID)
        {
            try
            {
                if (!UserSession.CheckSession()) return null;

                string Output = AlertMessage.Get_details("select Result from LabMaster_Testitem where  TestItemID=(select TestItemID from LabMaster_TestItem where ItemID=" + ID.ToString() + ")");
                string StrHtml = AlertMessage.Get_details("select Resulthtml from LabMaster_Testitem where  TestItemID=(select TestItemID from LabMaster_TestItem where ItemID=" + ID.ToString() + ")");

                if (Output == "{I}") return StrHtml;
                return "";
            }
            catch (Exception)
            {

                throw;
            }

        }
        /// <summary>
        /// Here ID is a test identifier; the HTML comes from that test's item with the highest
        /// TestItemID. A failed session check returns null, and query errors are rethrown.
        /// </summary>
        [WebMethod]
        public static string GetCommentDetail(int ID)
        {
            try
            {
                if (!UserSession.CheckSession()) return null;

                string Output = AlertMessage.Get_details("select Resulthtml from LabMaster_Testitem where  TestItemID=(select MAX(TestItemID) from LabMaster_Testitem where TestID=" + ID.ToString() + ")");


                return Output;
            }
            catch (Exception)
            {

                throw;
            }

        }
        /// <summary>
        /// Deletes reporting rows for the session order, or for the bill when there is no order,
        /// and returns the alert text from AlertMessage.Insert. It returns "1" when neither key is
        /// set, null when the session check fails and "" on any exception.
        /// </summary>
        [WebMethod]
        public static string DeleteResultDetail()
        {
            try
            {
                var detail = new LabourtaryDetail();
                if (System.Web.HttpContext.Current.Session["OrderID"] != null)
                {
                    int OrderId = Convert.ToInt32(System.Web.HttpContext.Current.Session["OrderID"]);
                    int ItemId = Convert.ToInt32(System.Web.HttpContext.Current.Session["ItemID"]);

                    if (!UserSession.CheckSession()) return null;
                    string strAlert = "";
                    AlertMessage.Insert("Delete From Labourtary_PathologyReporting where OrderId=" + OrderId.ToString(), out strAlert);
                    return strAlert;
                }
                else if (System.Web.HttpContext.Current.Session["BillID"] != null)
                {
                    int BillId = Convert.ToInt32(System.Web.HttpContext.Current.Session["BillID"]);

                    if (!UserSession.CheckSession()) return null;
                    string strAlert = "";
                    AlertMessage.Insert("Delete From Labourtary_PathologyReporting where BillID=" + BillId.ToString(), out strAlert);
                    return strAlert;
                }
                else return "1";

            }
            catch (Exception)
            {
                return "";
            }
        }
        #endregion
        /// <summary>
        /// Loads machine results for all samples of the session order or bill and hands them to
        /// FillResultFromInerfacingData. With neither key set, the table stays empty and the next
        /// call returns early. GetStructure calls this only after storing the list in session.
        /// </summary>
        private static void FillResultFromMachineInterfacing()
        {
            try
            {
                var Result = new DataTable();
                if (System.Web.HttpContext.Current.Session["OrderID"] != null)
                {
                    int OrderId = Convert.ToInt32(System.Web.HttpContext.Current.Session["OrderID"]);
                    Result = VeltaVex.AlertMessage.FillDataTable("select * from Machine_MachineInterfacingResult Where SampleNo in (select SampleNo from Labourtary_SampleCollection where OrderID='" + OrderId.ToString() + "')");

                }
                else if (System.Web.HttpContext.Current.Session["BillID"] != null)
                {
                    int BillId = Convert.ToInt32(System.Web.HttpContext.Current.Session["BillID"]);
                    Result = VeltaVex.AlertMessage.FillDataTable("select * from Machine_MachineInterfacingResult Where SampleNo in (select SampleNo from Labourtary_SampleCollection where BillID='" + BillId.ToString() + "')");
                }

                FillResultFromInerfacingData(Result);
            }
            catch (Exception)
            {
                throw;
            }

        }
        /// <summary>
        /// Copies machine results into the session rows whose INTCode equals the machine TestCode,
        /// setting both DefaultResult and MachineData; a later machine row with the same code
        /// overwrites an earlier one. It then reruns FillResult on every matched row of each
        /// affected test, and the alarm strings FillResult may return are ignored. It returns "No
        /// Result Found!" for an empty table, null without a session list, and otherwise the list.
        /// </summary>
        private static object FillResultFromInerfacingData(DataTable dtINT)
        {
            string strTestId = "";
            string OldTestID = "";
            if (dtINT.Rows.Count <= 0)
            {
                return "No Result Found!";
            }
            PathologyDetailList obobj1 = (PathologyDetailList)System.Web.HttpContext.Current.Session["TestStructure"];
            if (obobj1 == null) return null;

            for (int i = 0; i < dtINT.Rows.Count; i++)
            {

                for (int m = 0; m < obobj1.Count; m++)
                {
                    if (dtINT.Rows[i]["TestCode"].ToString() == obobj1[m].INTCode)
                    {
                        obobj1[m].DefaultResult = dtINT.Rows[i]["Result"].ToString();
                        obobj1[m].MachineData = dtINT.Rows[i]["Result"].ToString();
                        // Only a repeat of the immediately preceding TestID is skipped, so a test
                        // whose matches alternate with another test is listed, and reprocessed,
                        // more than once.
                        if (OldTestID != obobj1[m].TestID.ToString())
                        {
                            strTestId = strTestId.Trim() == "" ? obobj1[m].TestID.ToString() : strTestId + "," + obobj1[m].TestID.ToString();
                            OldTestID = obobj1[m].TestID.ToString();
                        }
                    }

                }
            }
            if (strTestId.Length > 0)
            {
                String[] TestId = strTestId.Split(',');
                // Example: matches on tests 5, 5 and then 7 give "5,7", so FillResult runs for the
                // matched rows of test 5 and then those of test 7.
                for (int k = TestId.GetLowerBound(0); k <= TestId.GetUpperBound(0); ++k)
                {

                    int TestID;
                    Int32.TryParse(TestId[k].ToString().ToString(), out TestID);
                    for (int l = 0; l < obobj1.Count; l++)
                    {
                        int temp = obobj1[l].TestID;
                        // Rows without machine data are left alone, so manually entered values in
                        // the same test are not recalculated here.
                        if (TestID == temp && obobj1[l].MachineData != null)
                            FillResult(l, obobj1[l].DefaultResult);
                    }
                }
            }
            return (PathologyDetailList)System.Web.HttpContext.Current.Session["TestStructure"];

        }
    }
}
