/*
 * Static and instance helpers for ASP.NET Web Forms pages: they push alert and toast scripts to
 * the browser, bind SQL query results to list, grid and check-box controls, run ad-hoc SQL
 * commands and scalar lookups, check menu permissions, convert numbers to words or Roman numerals,
 * build QR-code data URIs, encrypt and decrypt strings, log audit rows and send SMS over HTTP.
 * Nearly every data method opens its own connection from AppConfiguration.ConnectionString(),
 * while Log uses the ERPCONN entry and InsertUpdate works on a connection and transaction the
 * caller owns. SqlConnectionOpen and SqlConnectionClose are the shared open/close pair used by the
 * command-style methods. The permission checks depend on Get_details returning an empty string on
 * failure, which they then turn into a denial. Most methods catch their own exceptions and return
 * an empty string, "0", "FALSE", null or an untouched control instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using Common;
using System.Reflection;
using System.Drawing.Imaging;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Cryptography;
using System.Text;
using System.Net;
using System.IO;

namespace VeltaVex
{
    public class AlertMessage
    {
        /// <summary>
        /// Shows a plain browser alert; the message is escaped with JavaScriptStringEncode so
        /// quotes and line breaks cannot end the JavaScript string early.
        /// </summary>
        public void MsgBox(string msg, Page refP)
        {
            Label lbl = new Label();

            string script1 = "window.alert('" + HttpUtility.JavaScriptStringEncode(msg) + "')";
            // The script is registered under this class's type and the key "UniqueKey", which
            // MessageShow also uses; ScriptManager treats a second block with the same type and
            // key as a duplicate, so only the first alert or toast registered in a request is
            // emitted.
            ScriptManager.RegisterClientScriptBlock(refP, this.GetType(), "UniqueKey", script1, true);
            refP.Controls.Add(lbl);
        }
        /// <summary>
        /// Builds a jQuery toast call whose options come from the Popup_PopupSetting row for the
        /// given popup type; the type must not be null because ToUpper is called on it, and upper()
        /// in the query makes the match case-insensitive.
        /// </summary>
        public void MessageShow(string msgs, string title, string type, Page refP)
        {
            Label lbl = new Label();
            SqlConnection con = new SqlConnection(AppConfiguration.ConnectionString());
            DataTable dt_popSetting = new DataTable();
            string options = "";
            string reset = "";
            string sql_popSetting = "SELECT*  FROM Popup_PopupSetting where upper(Popuptype)=@Popuptype";
            SqlDataAdapter sdad_popSetting = new SqlDataAdapter(sql_popSetting, con);
            sdad_popSetting.SelectCommand.Parameters.AddWithValue("@Popuptype", type.ToUpper());
            sdad_popSetting.Fill(dt_popSetting);
            // Only the first matching row is used; with no row, options stays empty and the toast
            // shows only heading and text, with the plugin's defaults.
            if (dt_popSetting.Rows.Count > 0)
            {
                // Position, icon and hideAfter are always written once a row exists, even when
                // empty; the other options are added only when their column has text.
                options = ",position:'" + dt_popSetting.Rows[0]["Position"].ToString() + "'";
                if (dt_popSetting.Rows[0]["LoaderBg"].ToString() != "") options += " ,loaderBg:'" + dt_popSetting.Rows[0]["LoaderBg"].ToString() + "'";
                options += " ,icon:'" + dt_popSetting.Rows[0]["Popupicon"].ToString() + "'";
                options += " ,hideAfter:'" + dt_popSetting.Rows[0]["HideAfter"].ToString() + "'";
                // Stack and AllowToastClose go in without quotes so they reach JavaScript as
                // literals, e.g. Stack "5" gives ",stack:5" and AllowToastClose "false" gives
                // "allowToastClose:false".
                if (dt_popSetting.Rows[0]["Stack"].ToString() != "") options += " ,stack:" + dt_popSetting.Rows[0]["Stack"].ToString();

                if (dt_popSetting.Rows[0]["AllowToastClose"].ToString() != "") options += " , allowToastClose:" + dt_popSetting.Rows[0]["AllowToastClose"].ToString();
                if (dt_popSetting.Rows[0]["ShowHideTransition"].ToString() != "") options += " ,showHideTransition:'" + dt_popSetting.Rows[0]["ShowHideTransition"].ToString() + "'";
                // Only the exact value "Y" adds a reset of all visible toasts before the new one
                // is shown.
                if (dt_popSetting.Rows[0]["Reset"].ToString() == "Y") reset = " $.toast().reset('all');";
            }
            // Wrapping the call in jQuery(function(){...}) defers it until the DOM is ready, since
            // the block is registered near the top of the form; title and message are escaped,
            // while option values come straight from the settings row.
            string script1 = "jQuery(function () {  " + reset + " jQuery.toast({heading:'" + HttpUtility.JavaScriptStringEncode(title) + "',text:'" + HttpUtility.JavaScriptStringEncode(msgs) + "' " + options + "});});";
            ScriptManager.RegisterClientScriptBlock(refP, this.GetType(), "UniqueKey", script1, true);
            refP.Controls.Add(lbl);
        }

        /// <summary>
        /// Returns true only when the trimmed text parses as a 32-bit integer: " 42 " and "-7"
        /// pass, while "12.5", "1,000" and "3000000000" (overflow) fail; null fails too, because
        /// Trim throws and the catch returns false.
        /// </summary>
        public static bool IsNumeric(string str)
        {
            try
            {

                str = str.Trim();

                int i = int.Parse(str);

                return true;

            }
            catch (Exception)
            {

                return false;
            }
        }
        /// <summary>
        /// Fills a drop-down from query q using column t as text and column v as value, then puts a
        /// "---Select---" item with value "0" at the top.
        /// </summary>
        public static void ddlbind(DropDownList id, string q, string t, string v)
        //id-means drodown list name q means Query,t means Text,v value
        {
            try
            {
                SqlConnection conn = new SqlConnection(AppConfiguration.ConnectionString());
                SqlDataAdapter Sqla = new SqlDataAdapter(q, conn);
                DataTable dt6 = new DataTable();
                // Fill opens and closes the closed connection itself, so no explicit open or close
                // is needed here.
                Sqla.Fill(dt6);
                id.Items.Clear();
                id.DataTextField = t;
                id.DataValueField = v;
                id.DataSource = dt6;
                id.DataBind();
                id.Items.Insert(0, new ListItem("---Select---", "0"));

            }
            catch (Exception)
            {
                // The placeholder is inserted even on failure; if Fill throws before Items.Clear
                // runs, the earlier items stay and another placeholder lands above them.
                id.Items.Insert(0, new ListItem("---Select---", "0"));
            }
        }

        /// <summary>
        /// Same binding as ddlbind, but for a ListBox: query q, text column t, value column v, a
        /// "0" placeholder at the top, and the placeholder still added on failure.
        /// </summary>
        public static void ListBoxFill(ListBox id, string q, string t, string v)
        {
            try
            {
                SqlConnection conn = new SqlConnection(AppConfiguration.ConnectionString());
                SqlDataAdapter Sqla = new SqlDataAdapter(q, conn);
                DataTable dt4 = new DataTable();
                Sqla.Fill(dt4);
                id.Items.Clear();
                id.DataTextField = t;
                id.DataValueField = v;
                id.DataSource = dt4;
                id.DataBind();
                id.Items.Insert(0, new ListItem("---Select---", "0"));

            }
            catch (Exception)
            {
                id.Items.Insert(0, new ListItem("---Select---", "0"));
            }
        }
        /// <summary>
        /// Merges equal adjacent cells in columns 0 to coloum-1 by turning vertical runs into one
        /// spanning cell; call it after DataBind, once Rows hold their rendered text.
        /// </summary>
        public void MergeRows(GridView gridView, int coloum)
        {
            // Walks from the second-to-last row upward so each span grows from the bottom row,
            // e.g. a column with A, A, A: at row 1 it gets RowSpan 2 and row 2 is hidden; at row 0
            // it gets 2+1 = 3 and row 1 is hidden, leaving one cell spanning three rows.
            for (int rowIndex = gridView.Rows.Count - 2; rowIndex >= 0; rowIndex--)
            {
                GridViewRow currentRow = gridView.Rows[rowIndex];
                GridViewRow previousRow = gridView.Rows[rowIndex + 1];

                for (int i = 0; i < coloum; i++)
                {
                    // Each column is compared on its own, so a column merges even when the column
                    // to its left does not; cells are compared by Text, so two cells with empty
                    // Text count as equal.
                    if (currentRow.Cells[i].Text == previousRow.Cells[i].Text)
                    {
                        // A cell that has never been merged has RowSpan 0 or 1, so the first merge
                        // sets 2; after that each merge adds one to the span passed up from below.
                        currentRow.Cells[i].RowSpan = previousRow.Cells[i].RowSpan < 2 ? 2 : previousRow.Cells[i].RowSpan + 1;
                        previousRow.Cells[i].Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Same bottom-up merge as the other overload, limited to columns from Startcoloum up to
        /// but not including EndColoumn, e.g. 2 and 5 merge columns 2, 3 and 4.
        /// </summary>
        public void MergeRows(GridView gridView, int Startcoloum, int EndColoumn)
        {
            for (int rowIndex = gridView.Rows.Count - 2; rowIndex >= 0; rowIndex--)
            {
                GridViewRow currentRow = gridView.Rows[rowIndex];
                GridViewRow previousRow = gridView.Rows[rowIndex + 1];

                for (int i = Startcoloum; i < EndColoumn; i++)
                {
                    if (currentRow.Cells[i].Text == previousRow.Cells[i].Text)
                    {
                        currentRow.Cells[i].RowSpan = previousRow.Cells[i].RowSpan < 2 ? 2 : previousRow.Cells[i].RowSpan + 1;
                        previousRow.Cells[i].Visible = false;
                    }
                }
            }
        }
        /// <summary>
        /// Runs a query and joins the first column of every row with "^", e.g. rows "u1", "u2",
        /// "u3" give "u1^u2^u3"; no rows or any error gives an empty string.
        /// </summary>
        public string Get_detailsAll(string sql)
        {
            SqlConnection con = new SqlConnection(AppConfiguration.ConnectionString());
            string userid = "";
            SqlDataAdapter da3 = new SqlDataAdapter();

            try
            {
                AlertMessage.SqlConnectionOpen(con);

                SqlCommand scom = new SqlCommand(sql, con);
                da3.SelectCommand = scom;
                DataSet ds = new DataSet();
                da3.Fill(ds);

                if (ds.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i <= ds.Tables[0].Rows.Count - 1; i++)
                    {
                        // The separator depends on whether the result is still empty, so leading
                        // empty values are absorbed: rows "" and "a" give "a", not "^a".
                        if (userid == "")
                        {
                            userid = ds.Tables[0].Rows[i].ItemArray[0].ToString();
                        }
                        else
                        {
                            userid = userid + "^" + ds.Tables[0].Rows[i].ItemArray[0].ToString();
                        }
                    }
                }
                // SqlConnectionClose also disposes the connection, so it is called on both the
                // success and the error path.
                AlertMessage.SqlConnectionClose(con);
            }
            catch
            {
                AlertMessage.SqlConnectionClose(con);
            }
            return userid;
        }
        /// <summary>
        /// Spells a whole number in upper-case words using the Indian grouping ARAB (10^9), CRORE
        /// (10^7), LAKH (10^5), THOUSAND and HUNDRED, recursing on each group's count.
        /// </summary>
        public static string ConvertNumbertoWords(int number)
        {
            if (number == 0)
                return "ZERO";

            // Negative numbers get a lower-case "minus " prefix; int.MinValue makes Math.Abs throw
            // OverflowException, which is not caught here.
            if (number < 0)
                return "minus " + ConvertNumbertoWords(Math.Abs(number));
            string words = "";

            // Each block peels off one group and keeps the remainder, e.g. 1234567: no crore, 12
            // LAKH leaves 34567, 34 THOUSAND leaves 567, 5 HUNDRED leaves 67.
            if ((number / 1000000000) > 0)
            {
                words += ConvertNumbertoWords(number / 1000000000) + " ARAB ";
                number %= 1000000000;
            }

            if ((number / 10000000) > 0)
            {
                words += ConvertNumbertoWords(number / 10000000) + " CRORE ";
                number %= 10000000;
            }

            if ((number / 100000) > 0)
            {
                words += ConvertNumbertoWords(number / 100000) + " LAKH ";
                number %= 100000;
            }

            if ((number / 1000) > 0)
            {
                words += ConvertNumbertoWords(number / 1000) + " THOUSAND ";
                number %= 1000;
            }

            if ((number / 100) > 0)
            {
                words += ConvertNumbertoWords(number / 100) + " HUNDRED ";
                number %= 100;
            }

            // The last two digits are added with "AND " only when a larger group came before, so
            // 1234567 ends as "TWELVE LAKH THIRTY FOUR THOUSAND FIVE HUNDRED AND SIXTY SEVEN",
            // while the recursive calls for 12 and 34 add no AND.
            if (number > 0)
            {
                if (words != "")
                    words += "AND ";

                string[] unitsMap = new string[] { "ZERO", "ONE", "TWO", "THREE", "FOUR", "FIVE", "SIX", "SEVEN", "EIGHT", "NINE", "TEN", "ELEVEN", "TWELVE", "THIRTEEN", "FOURTEEN", "FIFTEEN", "SIXTEEN", "SEVENTEEN", "EIGHTEEN", "NINETEEN" };
                string[] tensMap = new string[] { "ZERO", "TEN", "TWENTY", "THIRTY", "FORTY", "FIFTY", "SIXTY", "SEVENTY", "EIGHTY", "NINETY" };

                // Below 20 the name comes straight from unitsMap; otherwise the tens word is
                // joined to a non-zero unit, e.g. 67 gives "SIXTY SEVEN" and 40 gives "FORTY".
                if (number < 20)
                    words += unitsMap[number];
                else
                {
                    words += tensMap[number / 10];
                    if ((number % 10) > 0)
                        words += " " + unitsMap[number % 10];
                }
            }
            // When the last group is zero the result keeps a trailing space, e.g. 2000 gives "TWO
            // THOUSAND ".
            return words;
        }
        /// <summary>
        /// ListBox binding like ListBoxFill, except that a failure is swallowed without adding a
        /// placeholder, leaving the list as it was.
        /// </summary>
        public static void lboxbindlist(ListBox id, string q, string t, string v)
        //id-means list box name q means Query,t means Text,v value
        {
            try
            {
                SqlConnection conn = new SqlConnection(AppConfiguration.ConnectionString());
                SqlDataAdapter Sqla = new SqlDataAdapter(q, conn);
                DataTable dt5 = new DataTable();
                Sqla.Fill(dt5);
                id.Items.Clear();
                id.DataSource = dt5;
                id.DataTextField = t;
                id.DataValueField = v;
                id.DataBind();
                id.Items.Insert(0, new ListItem("---Select---", "0"));

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Runs a non-query command on its own connection; error is "1" on success and "Error:"
        /// followed by the exception message on failure, so callers compare against "1".
        /// </summary>
        public static void Insert(string q, out string error)
        //Insert Update Delete Operations | Error Code 1 means Successfull
        {

            SqlConnection conn = new SqlConnection(AppConfiguration.ConnectionString());
            try
            {
                AlertMessage.SqlConnectionOpen(conn);
                SqlCommand cmd = new SqlCommand(q, conn);
                cmd.ExecuteNonQuery();
                error = "1";
                AlertMessage.SqlConnectionClose(conn);
            }
            catch (Exception ex)
            {
                AlertMessage.SqlConnectionClose(conn);
                error = "Error:" + ex.Message.ToString();
            }
        }
        /// <summary>
        /// Runs the command and returns the first column of the first row as ID, such as a key
        /// selected after an insert; ID is "0" on failure.
        /// </summary>
        public static void Insert(string q, out string error, out string ID)
        //Insert Update Delete Operations | Error Code Query Return Id
        {
            SqlConnection conn = new SqlConnection(AppConfiguration.ConnectionString());
            try
            {
                AlertMessage.SqlConnectionOpen(conn);
                SqlCommand cmd = new SqlCommand(q, conn);
                // A command that returns no rows makes ExecuteScalar return null, so ToString
                // throws and the call ends on the error path with ID "0".
                ID = cmd.ExecuteScalar().ToString();
                error = "1";
                AlertMessage.SqlConnectionClose(conn);
            }
            catch (Exception ex)
            {
                ID = "0";
                AlertMessage.SqlConnectionClose(conn);
                error = "Error:" + ex.Message.ToString();
            }

        }

        /// <summary>
        /// Turns text into a PNG QR code with error-correction level Q, 20 pixels per module, and
        /// returns it as a base64 "data:image/png;base64," URI that can be used directly as an img
        /// src.
        /// </summary>
        public static string QRCode(string text)
        {
            string Url = text;
            QRCoder.QRCodeGenerator qrGenerator = new QRCoder.QRCodeGenerator();
            QRCoder.QRCode qrCode = new QRCoder.QRCode(qrGenerator.CreateQrCode(Url, QRCoder.QRCodeGenerator.ECCLevel.Q));
            Image imgBarCode = new Image();
            imgBarCode.Height = 30;
            imgBarCode.Width = 30;
            using (System.Drawing.Bitmap bitMap = qrCode.GetGraphic(20))
            {
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {
                    bitMap.Save(ms, ImageFormat.Png);
                    byte[] byteImage = ms.ToArray();
                    Url = "data:image/png;base64," + Convert.ToBase64String(byteImage);

                }
            }
            return Url;
        }
        /// <summary>
        /// Returns 1 when the query yields at least one row and 0 otherwise; a failing query also
        /// gives 0, so "no rows" and "error" look the same.
        /// </summary>
        public static int selectQ(string q)
        // Error Code Qeury Return 0 Or 1
        {
            int errorval = 0;
            SqlConnection conn = new SqlConnection(AppConfiguration.ConnectionString());
            try
            {
                DataTable dt6 = new DataTable();
                SqlDataAdapter Sqla = new SqlDataAdapter(q, conn);
                Sqla.Fill(dt6);
                if (dt6.Rows.Count > 0)
                    errorval = 1;
                else
                    errorval = 0;
            }
            catch (Exception)
            {

            }
            return errorval;
        }

        /// <summary>
        /// Runs a command inside the caller's connection and transaction; the caller must open the
        /// connection and commit or roll back, and this method never closes it.
        /// </summary>
        public static void InsertUpdate(string q, SqlConnection con, SqlTransaction sqltr, out string i, out string ID)
        {
            try
            {
                SqlCommand cmd = new SqlCommand(q, con, sqltr);
                // The scalar goes through Convert.ToInt64, so only numeric results pass: 42 gives
                // "42", no rows (null) gives "", and DBNull or text throws and is caught with ID
                // "".
                object OBJ = cmd.ExecuteScalar();
                if (OBJ != null)
                    ID = Convert.ToInt64(OBJ).ToString();
                else
                    ID = "";
                // Success is reported as "1"; on failure i holds the bare exception message,
                // without the "Error:" prefix used by Insert.
                i = "1";
            }

            catch (Exception exGetReceiptDate)
            {
                ID = "";
                i = exGetReceiptDate.Message.ToString();
            }
        }

        /// <summary>
        /// Same transactional scalar command as the string overload, but the ID is returned as a
        /// long.
        /// </summary>
        public static void InsertUpdate(string q, SqlConnection con, SqlTransaction sqltr, out string i, out long ID)
        {
            try
            {
                SqlCommand cmd = new SqlCommand(q, con, sqltr);
                object OBJ = cmd.ExecuteScalar();
                // Convert.ToInt64(null) returns 0, so a command that returns no rows still reports
                // success "1" with ID 0, while DBNull throws and takes the catch path.
                ID = Convert.ToInt64(OBJ);
                i = "1";
            }

            catch (Exception exGetReceiptDate)
            {
                ID = 0;
                i = exGetReceiptDate.Message.ToString();
            }
        }
        /// <summary>
        /// Binds a drop-down from query q but keeps only rows whose URL_Usertype is 'Admin' or
        /// 'User'; the query must return that column or the filter throws and the list is left as
        /// it was.
        /// </summary>
        public static void ddlbindUserid(DropDownList id, string q, string t, string v)
        {
            SqlConnection con = new SqlConnection(AppConfiguration.ConnectionString());
            DataSet ds = new DataSet();
            DataView dv = new DataView();
            try
            {
                SqlDataAdapter Sqla = new SqlDataAdapter(q, con);
                Sqla.Fill(ds);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // The filter is set on the table's DefaultView, so only the matching rows are
                    // bound; with no rows, an empty unattached DataView is bound instead.
                    dv = ds.Tables[0].DefaultView;
                    dv.RowFilter = "URL_Usertype='Admin' or URL_Usertype='User'";
                }
                id.Items.Clear();
                id.DataSource = dv;
                id.DataTextField = t;
                id.DataValueField = v;
                id.DataBind();
                id.Items.Insert(0, new ListItem("---Select---", "0"));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same binding, filtered to rows whose URL_createUid equals usrID.
        /// </summary>
        public static void ddlbindUserid(DropDownList id, string q, string t, string v, string usrID)
        {

            SqlConnection con = new SqlConnection(AppConfiguration.ConnectionString());
            DataSet ds = new DataSet();
            DataView dv = new DataView();
            try
            {
                SqlDataAdapter Sqla = new SqlDataAdapter(q, con);
                Sqla.Fill(ds);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    dv = ds.Tables[0].DefaultView;

                    // Single quotes are doubled because DataView filter expressions use that to
                    // escape a quote inside a string literal, e.g. O'Neil becomes 'O''Neil'.
                    dv.RowFilter = "URL_createUid='" + usrID.ToString().Replace("'", "''") + "'";
                }
                id.Items.Clear();
                id.DataSource = dv;
                id.DataTextField = t;
                id.DataValueField = v;
                id.DataBind();
                id.Items.Insert(0, new ListItem("---Select---", "0"));
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Returns the query's rows, or null after writing the exception message through
        /// GlobalMethods.WriteError, so callers must check for null.
        /// </summary>
        public static DataTable FillDataTable(string sql)
        {
            try
            {
                SqlConnection con = new SqlConnection(AppConfiguration.ConnectionString());
                DataTable dt = new DataTable();
                SqlDataAdapter da = new SqlDataAdapter(sql, con);
                da.Fill(dt);
                return dt;
            }
            catch (Exception ex)
            {
                GlobalMethods.WriteError("Error Code:New Error  ----" + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Fills a DataSet with one table per result set; unlike FillDataTable, exceptions reach
        /// the caller.
        /// </summary>
        public static DataSet FillDataSet(string sql)
        {
            SqlConnection con = new SqlConnection(AppConfiguration.ConnectionString());
            DataSet dt = new DataSet();

            SqlDataAdapter da = new SqlDataAdapter(sql, con);

            da.Fill(dt);
            return dt;
        }
        /// <summary>
        /// Opens the connection first; Fill then leaves it open, which is why it is closed
        /// afterwards. On error, whatever was loaded so far is returned, often an empty table.
        /// </summary>
        public static DataTable FillDataTableCon(string sql)
        {
            SqlConnection con = new SqlConnection(AppConfiguration.ConnectionString());
            DataTable dt = new DataTable();
            try
            {
                SqlConnectionOpen(con);
                SqlDataAdapter da = new SqlDataAdapter(sql, con);
                da.Fill(dt);
                SqlConnectionClose(con);
            }
            catch
            {
                SqlConnectionClose(con);
            }
            return dt;
        }
        /// <summary>
        /// DataSet form of FillDataTableCon, with the same explicit open and close and the same
        /// return on error.
        /// </summary>
        public static DataSet FillDataSetCon(string sql)
        {
            SqlConnection con = new SqlConnection(AppConfiguration.ConnectionString());
            DataSet dt = new DataSet();
            try
            {
                SqlConnectionOpen(con);

                SqlDataAdapter da = new SqlDataAdapter(sql, con);

                da.Fill(dt);
                SqlConnectionClose(con);
            }
            catch
            {
                SqlConnectionClose(con);
            }
            return dt;
        }

        /// <summary>
        /// Runs a command and returns its scalar through j as text; a null or DBNull result becomes
        /// "" through Convert.ToString, and any exception gives "FALSE", so a query that really
        /// returns "FALSE" cannot be told apart from a failure.
        /// </summary>
        public static void runSqlQueryStr(string SqlQry, out string j)
        //Insert Update Delete Operations
        {

            SqlConnection conn = new SqlConnection(AppConfiguration.ConnectionString());

            try
            {
                SqlCommand cmd = new SqlCommand(SqlQry, conn);
                AlertMessage.SqlConnectionOpen(conn);
                j = Convert.ToString(cmd.ExecuteScalar());
                AlertMessage.SqlConnectionClose(conn);
            }
            catch (Exception)
            {
                j = "FALSE";
                AlertMessage.SqlConnectionClose(conn);
            }

        }
        /// <summary>
        /// Opens a connection; any state other than Closed is closed first, so an already open
        /// connection is restarted.
        /// </summary>
        public static void SqlConnectionOpen(SqlConnection con)
        {

            if (con.State == ConnectionState.Closed)
            {
                con.Open();
            }
            else
            {
                // SqlConnection.Close rolls back a pending local transaction, so this must not be
                // called on a connection that carries an InsertUpdate transaction.
                con.Close();
                con.Open();
            }
        }
        /// <summary>
        /// Both branches do the same, so the connection always ends up closed and disposed whatever
        /// its state; open a new SqlConnection for further work.
        /// </summary>
        public static void SqlConnectionClose(SqlConnection con)
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
                con.Dispose();
            }
            else
            {
                con.Close();
                con.Dispose();
            }
        }
        /// <summary>
        /// Returns the query's scalar as text, or "" when there is no row, the value is DBNull (its
        /// ToString is empty), or the query fails.
        /// </summary>
        public static string Get_details(string sql)
        {
            string details = string.Empty;
            SqlConnection con = new SqlConnection(AppConfiguration.ConnectionString());
            try
            {
                SqlConnectionOpen(con);
                SqlDataAdapter da3 = new SqlDataAdapter(sql, con);

                // The scalar is fetched once for the null test and again for the value, so on
                // success the SQL runs twice.
                if (da3.SelectCommand.ExecuteScalar() != null)
                {
                    details = da3.SelectCommand.ExecuteScalar().ToString();
                }
                SqlConnectionClose(con);
                return details;
            }
            catch (Exception)
            {
                SqlConnectionClose(con);
                return details;
            }
        }

        /// <summary>
        /// Parameterised form of Get_details, used by the permission checks; each call needs new
        /// SqlParameter instances, because a parameter already added to another command's
        /// collection makes AddRange throw, which would show here as "".
        /// </summary>
        public static string Get_details(string sql, params SqlParameter[] parameters)
        {
            string details = string.Empty;
            SqlConnection con = new SqlConnection(AppConfiguration.ConnectionString());
            try
            {
                SqlConnectionOpen(con);
                SqlCommand cmd = new SqlCommand(sql, con);
                cmd.Parameters.AddRange(parameters);
                object result = cmd.ExecuteScalar();
                if (result != null)
                {
                    details = result.ToString();
                }
                SqlConnectionClose(con);
                return details;
            }
            catch (Exception)
            {
                SqlConnectionClose(con);
                return details;
            }
        }

        /// <summary>
        /// CheckBoxList binding: query q, text column t, value column v, and a "---Select---" item
        /// with value "0" on top; failures leave the list as it was.
        /// </summary>
        public static void chkboxbindlist(CheckBoxList id, string q, string t, string v)
        //id-means list box name q means Query,t means Text,v value
        {
            try
            {
                SqlConnection conn = new SqlConnection(AppConfiguration.ConnectionString());
                SqlDataAdapter Sqla = new SqlDataAdapter(q, conn);
                DataTable dt6 = new DataTable();
                Sqla.Fill(dt6);
                id.Items.Clear();
                id.DataSource = dt6;
                id.DataTextField = t;
                id.DataValueField = v;
                id.DataBind();
                id.Items.Insert(0, new ListItem("---Select---", "0"));

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Binds a grid to the rows of query st; on failure the grid keeps its previous data.
        /// </summary>
        public static void FillGridview(GridView id, string st)
        {
            try
            {
                SqlConnection con = new SqlConnection(AppConfiguration.ConnectionString());
                SqlDataAdapter da = new SqlDataAdapter(st, con);
                DataTable dt = new DataTable();
                da.Fill(dt);
                id.DataSource = dt;
                id.DataBind();

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Rebuilds the request path as "../FOLDER/PAGE" in upper case for the depths the code
        /// handles.
        /// </summary>
        public static string GetCurrentPageName()
        {
            string currentpage = "";
            string sPath = System.Web.HttpContext.Current.Request.Url.AbsolutePath;
            System.IO.FileInfo oInfo = new System.IO.FileInfo(sPath);
            // AbsolutePath begins with '/', so paths[0] is empty: "/App/Admin/Users.aspx" splits
            // into 4 parts and gives "../ADMIN/USERS.ASPX", and one more leading segment (5 parts)
            // uses items 3 and 4; any other depth returns "".
            string[] paths = sPath.Split('/');
            if (paths.Length == 5)
            {
                currentpage = "../" + paths[3].ToString() + "/" + paths[4].ToString();
            }
            if (paths.Length == 4)
            {
                currentpage = "../" + paths[2].ToString() + "/" + paths[3].ToString();
            }
            return currentpage.ToUpper();
        }
        /// <summary>
        /// Looks up the breadcrumb title of a menu entry by its UMS_title; "" when there is no
        /// match or the query fails.
        /// </summary>
        public static string BRTitle(string page1)
        {
            SqlConnection con = new SqlConnection(AppConfiguration.ConnectionString());
            string details = string.Empty;
            try
            {
                string sql_menu = "select UMS_BrTitle from USR_menuStructure where UMS_title=@Title";
                SqlDataAdapter da3 = new SqlDataAdapter(sql_menu, con);
                da3.SelectCommand.Parameters.AddWithValue("@Title", page1 ?? "");
                DataTable dt4 = new DataTable();
                da3.Fill(dt4);
                if (dt4.Rows.Count > 0)
                {
                    details = dt4.Rows[0]["UMS_BrTitle"].ToString();
                }
                return details;
            }
            catch (Exception)
            {
                return details;
            }
        }
        /// <summary>
        /// Decides whether a user may perform the action comm on the page whose menu href is page;
        /// a null or empty userid, or any exception, gives false.
        /// </summary>
        public static bool Authorisation(string comm, string userid, string DefRoleID, string Usertype, string page)
        {

            bool RolPermission = false;
            try
            {
                if (userid != null)
                {
                    if (!string.IsNullOrEmpty(userid))
                    {
                        // A user of type SUPER whose login row has default role "1" is allowed
                        // every action without a permission lookup; a null Usertype throws here
                        // and ends as false.
                        if (Usertype.ToUpper() == "SUPER" && Get_details("Select URL_DefaultAppliRoleID from USR_Login Where URL_Uid=@Uid", new SqlParameter("@Uid", userid)) == "1")
                        {

                            RolPermission = true;
                        }
                        else
                        {
                            // Counts permission rows for the role on the menu entry with this
                            // href; if several menu entries share the href, the subquery returns
                            // more than one value, SQL Server raises an error, and the result is
                            // false.
                            string srch = "select count(*) FROM USR_menuPermission where UMP_RoleID=@RoleID and UMP_menuid=(select UMS_id from USR_menuStructure where UMS_Href=@Href)";

                            // ACCESS adds no flag, and an unrecognised command also adds none, so
                            // both only need a permission row to exist; e.g. "delete" is
                            // upper-cased to DELETE and also requires UMP_DeleteOP=1.
                            if (comm.ToUpper() == "ACCESS")
                            {
                            }
                            else if (comm.ToUpper() == "INSERT")
                            {
                                srch = srch + " and UMP_InsertOP=1";
                            }
                            else if (comm.ToUpper() == "UPDATE")
                            {
                                srch = srch + " and UMP_updateOP=1";
                            }
                            else if (comm.ToUpper() == "DELETE")
                            {
                                srch = srch + " and UMP_DeleteOP=1";
                            }
                            else if (comm.ToUpper() == "VIEWREPORT")
                            {
                                srch = srch + " and UMP_ViewOP=1";
                            }
                            else if (comm.ToUpper() == "VIEWPRINT")
                            {
                                srch = srch + " and UMP_PrintOP=1";
                            }

                            // Get_details returns "" when the lookup fails, and
                            // Convert.ToInt32("") throws FormatException, which the catch below
                            // turns into false.
                            int pname = Convert.ToInt32(Get_details(srch, new SqlParameter("@RoleID", DefRoleID ?? ""), new SqlParameter("@Href", page ?? "")));
                            if (pname > 0)
                            {
                                RolPermission = true;
                            }
                            else
                            {
                                RolPermission = false;
                            }
                        }
                    }
                    else
                    {
                        RolPermission = false;
                    }
                }

            }
            catch (Exception)
            {
                RolPermission = false;
            }

            return RolPermission;
        }

        /// <summary>
        /// Checks permission for a single menu action item: the same SUPER/default-role-"1" bypass
        /// as Authorisation, otherwise at least one USR_MenuActionItemPermission row for the role
        /// and action must exist; failures give false.
        /// </summary>
        public static bool AuthorisationMenuActionItem(string MenuActionID, string RoleID, string userid, string Usertype)
        {
            bool RolPermission = false;
            try
            {
                if (Usertype.ToUpper() == "SUPER" && Get_details("Select URL_DefaultAppliRoleID from USR_Login Where URL_Uid=@Uid", new SqlParameter("@Uid", userid ?? "")) == "1")
                {
                    RolPermission = true;
                }
                else
                {
                    string srch = "select count(*) FROM USR_MenuActionItemPermission where UMAP_RoleID=@RoleID and UMAP_MenuActionID=@MenuActionID";
                    int pname = Convert.ToInt32(Get_details(srch, new SqlParameter("@RoleID", RoleID ?? ""), new SqlParameter("@MenuActionID", MenuActionID ?? "")));
                    if (pname > 0)
                    {
                        RolPermission = true;
                    }
                    else
                    {
                        RolPermission = false;
                    }
                }

            }
            catch (Exception)
            {
                RolPermission = false;
            }

            return RolPermission;
        }

        /// <summary>
        /// Answers one of three menu lookups chosen by a case-insensitive action: BRTITLE gives the
        /// upper-cased breadcrumb title for an href plus a fixed suffix, MENUH gives the parent ID
        /// for an href, and MENUHS gives the parent ID for a menu ID passed in PageURL.
        /// </summary>
        public static string PageAuthentication(string action, string PageURL)
        {
            SqlConnection con = new SqlConnection(AppConfiguration.ConnectionString());
            string details = string.Empty;
            try
            {
                DataTable dt = new DataTable();
                string sql_menu = string.Empty;

                if (action.ToUpper() == "BRTITLE")
                {
                    sql_menu = "select UMS_BrTitle from USR_menuStructure where UMS_href=@PageURL";
                    SqlDataAdapter da3 = new SqlDataAdapter(sql_menu, con);
                    da3.SelectCommand.Parameters.AddWithValue("@PageURL", PageURL ?? "");
                    da3.Fill(dt);
                    if (dt.Rows.Count > 0)
                    {
                        details = dt.Rows[0]["UMS_BrTitle"].ToString().ToUpper() + " -(-*-ERP NEW 2017-2018 ,ERP Version 3.0.-*-)";
                    }
                }
                // The checks are separate ifs, but an action can match at most one, so only one
                // query runs; an unknown action returns "".
                if (action.ToUpper() == "MENUH")
                {
                    sql_menu = "select UMS_ParentID from USR_menuStructure where UMS_href=@PageURL";
                    SqlDataAdapter da3 = new SqlDataAdapter(sql_menu, con);
                    da3.SelectCommand.Parameters.AddWithValue("@PageURL", PageURL ?? "");
                    da3.Fill(dt);
                    if (dt.Rows.Count > 0)
                    {
                        details = dt.Rows[0]["UMS_ParentID"].ToString();
                    }
                }

                if (action.ToUpper() == "MENUHS")
                {
                    sql_menu = "select UMS_ParentID from USR_menuStructure where UMS_ID=@PageURL";
                    SqlDataAdapter da3 = new SqlDataAdapter(sql_menu, con);
                    da3.SelectCommand.Parameters.AddWithValue("@PageURL", PageURL ?? "");
                    da3.Fill(dt);
                    if (dt.Rows.Count > 0)
                    {
                        details = dt.Rows[0]["UMS_ParentID"].ToString();
                    }
                }

                return details;
            }
            catch (Exception)
            {
                return details;
            }
        }

        /// <summary>
        /// Same title lookup as BRTITLE but against USR_STDERP_menuStructure.
        /// </summary>
        public static string BRTitleSTDERP(string page1)
        {
            SqlConnection con = new SqlConnection(AppConfiguration.ConnectionString());
            string details = string.Empty;
            try
            {
                string sql_menu = "select UMS_BrTitle from USR_STDERP_menuStructure where UMS_title=@Title";
                SqlDataAdapter da3 = new SqlDataAdapter(sql_menu, con);
                da3.SelectCommand.Parameters.AddWithValue("@Title", page1 ?? "");
                DataTable dt4 = new DataTable();
                da3.Fill(dt4);
                if (dt4.Rows.Count > 0)
                {
                    details = dt4.Rows[0]["UMS_BrTitle"].ToString();
                }
                return details;
            }
            catch (Exception)
            {
                return details;
            }
        }

        /// <summary>
        /// Same three lookups as PageAuthentication, read from USR_STDERP_menuStructure.
        /// </summary>
        public static string PageAuthenticationSTDERP(string action, string PageURL)
        {
            SqlConnection con = new SqlConnection(AppConfiguration.ConnectionString());
            string details = string.Empty;
            try
            {
                DataTable dt = new DataTable();
                string sql_menu = string.Empty;

                if (action.ToUpper() == "BRTITLE")
                {
                    sql_menu = "select UMS_BrTitle from USR_STDERP_menuStructure where UMS_href=@PageURL";
                    SqlDataAdapter da3 = new SqlDataAdapter(sql_menu, con);
                    da3.SelectCommand.Parameters.AddWithValue("@PageURL", PageURL ?? "");
                    da3.Fill(dt);
                    if (dt.Rows.Count > 0)
                    {
                        details = dt.Rows[0]["UMS_BrTitle"].ToString().ToUpper() + " -(-*-ERP NEW 2017-2018 ,ERP Version 3.0.-*-)";
                    }
                }
                if (action.ToUpper() == "MENUH")
                {
                    sql_menu = "select UMS_ParentID from USR_STDERP_menuStructure where UMS_href=@PageURL";
                    SqlDataAdapter da3 = new SqlDataAdapter(sql_menu, con);
                    da3.SelectCommand.Parameters.AddWithValue("@PageURL", PageURL ?? "");
                    da3.Fill(dt);
                    if (dt.Rows.Count > 0)
                    {
                        details = dt.Rows[0]["UMS_ParentID"].ToString();
                    }
                }

                if (action.ToUpper() == "MENUHS")
                {
                    sql_menu = "select UMS_ParentID from USR_STDERP_menuStructure where UMS_ID=@PageURL";
                    SqlDataAdapter da3 = new SqlDataAdapter(sql_menu, con);
                    da3.SelectCommand.Parameters.AddWithValue("@PageURL", PageURL ?? "");
                    da3.Fill(dt);
                    if (dt.Rows.Count > 0)
                    {
                        details = dt.Rows[0]["UMS_ParentID"].ToString();
                    }
                }

                return details;
            }
            catch (Exception)
            {
                return details;
            }
        }

        /// <summary>
        /// Returns the login's user name in upper case, or "" when the ID is unknown or the query
        /// fails.
        /// </summary>
        public static string PrintUserName(string userid)
        {
            SqlConnection con = new SqlConnection(AppConfiguration.ConnectionString());
            string details = string.Empty;
            try
            {
                DataTable dt = new DataTable();
                string sql_menu = "select URL_UserName from USR_Login where URL_Uid=@Uid";
                SqlDataAdapter da3 = new SqlDataAdapter(sql_menu, con);
                da3.SelectCommand.Parameters.AddWithValue("@Uid", userid ?? "");
                da3.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    details = dt.Rows[0]["URL_UserName"].ToString().ToUpper();
                }
                return details;
            }
            catch (Exception)
            {
                return details;
            }
        }

        /// <summary>
        /// Encrypts text with Rijndael and returns base64 of a 4-byte IV length, the IV, then the
        /// ciphertext; Decrypt reads this exact layout back.
        /// </summary>
        public static string Encrypt(string text)
        {
            string secret = "YOUR_ENCRYPTION_SECRET";
            // An empty or null text is rejected with ArgumentNullException, so a round trip never
            // yields an empty string.
            if (string.IsNullOrEmpty(text)) throw new ArgumentNullException("text");
            if (string.IsNullOrEmpty(secret)) throw new ArgumentNullException("secret");

            // The salt is taken from the secret, so the derived key is the same on every call;
            // Decrypt must use the same secret to get the same key.
            byte[] salt = UTF8Encoding.UTF8.GetBytes(secret);

            using (RijndaelManaged rijndael = new RijndaelManaged())
            {
                // PBKDF2 key derivation; RijndaelManaged defaults to a 256-bit key and 128-bit
                // block, so KeySize / 8 asks for 32 key bytes.
                Rfc2898DeriveBytes derived = new Rfc2898DeriveBytes(secret, salt);

                // 256-bit key  
                rijndael.Key = derived.GetBytes(rijndael.KeySize / 8);

                // RijndaelManaged makes a random IV for each new instance, so the same text
                // encrypts to different output each time, which is why the IV is stored with the
                // data.
                ICryptoTransform encryptor = rijndael.CreateEncryptor(rijndael.Key, rijndael.IV);
                using (System.IO.MemoryStream msEncrypt = new System.IO.MemoryStream())
                {
                    // BitConverter writes the length in machine byte order, e.g. a 16-byte IV
                    // gives a 4-byte prefix encoding 16 followed by the 16 IV bytes.
                    msEncrypt.Write(BitConverter.GetBytes(rijndael.IV.Length), 0, sizeof(int));
                    msEncrypt.Write(rijndael.IV, 0, rijndael.IV.Length);

                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (System.IO.StreamWriter swEncrypt = new System.IO.StreamWriter(csEncrypt))
                        {
                            //Write all data to the stream.  
                            swEncrypt.Write(text);
                        }
                    }
                    // ToArray runs after the writer and CryptoStream are disposed, which flushes
                    // the final padded block; MemoryStream.ToArray still works after the stream is
                    // closed.
                    return Convert.ToBase64String(msEncrypt.ToArray());
                }
            }

        }

        /// <summary>
        /// Reverses Encrypt: decodes base64, reads the length-prefixed IV, and decrypts the rest
        /// with the same derived key; bad base64 throws FormatException and a wrong key or damaged
        /// data usually throws CryptographicException.
        /// </summary>
        public static string Decrypt(string cipher)
        {
            string secret = "YOUR_ENCRYPTION_SECRET";
            if (string.IsNullOrEmpty(cipher)) throw new ArgumentNullException("cipher");
            if (string.IsNullOrEmpty(secret)) throw new ArgumentNullException("secret");

            byte[] salt = UTF8Encoding.UTF8.GetBytes(secret);

            using (RijndaelManaged rijndael = new RijndaelManaged())
            {
                Rfc2898DeriveBytes derived = new Rfc2898DeriveBytes(secret, salt);


                byte[] dataWithSaltBytes = Convert.FromBase64String(cipher);
                using (System.IO.MemoryStream msDecrypt = new System.IO.MemoryStream(dataWithSaltBytes))
                {
                    // 256-bit key  
                    rijndael.Key = derived.GetBytes(rijndael.KeySize / 8);
                    // Reading the IV moves the stream past the prefix, so the CryptoStream below
                    // starts exactly at the ciphertext.
                    rijndael.IV = ReadByteArray(msDecrypt);

                    ICryptoTransform decryptor = rijndael.CreateDecryptor(rijndael.Key, rijndael.IV);

                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (System.IO.StreamReader srDecrypt = new System.IO.StreamReader(csDecrypt))
                        {
                            return srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads a 4-byte length and then that many bytes, throwing SystemException if either read
        /// comes up short; a negative length makes the array allocation throw OverflowException.
        /// </summary>
        private static byte[] ReadByteArray(System.IO.Stream s)
        {
            byte[] rawLength = new byte[sizeof(int)];
            if (s.Read(rawLength, 0, rawLength.Length) != rawLength.Length)
            {
                throw new SystemException("Stream did not contain properly formatted byte array");
            }

            byte[] buffer = new byte[BitConverter.ToInt32(rawLength, 0)];
            if (s.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                throw new SystemException("Did not read byte array properly");
            }
            return buffer;
        }

        /// <summary>
        /// Maps a zero-based index to a Roman numeral: 0 gives "I", 3 gives "IV", 9 gives "X";
        /// anything outside 0 to 9 returns "".
        /// </summary>
        public static string ArrayRoomainNumber(int n)
        {
            string rn = string.Empty;
            try
            {
                string[] Romn = new string[10] { "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX", "X" };
                for (int i = 0; i < Romn.Length; i++)
                {
                    if (n == i)
                    {
                        rn = Romn[i].ToString();
                    }
                }
                return rn;
            }
            catch (Exception)
            {
                return rn;
            }
        }



        /// <summary>
        /// Writes an audit row stamped with the database server's getdate() inside its own
        /// transaction; errors are swallowed after rollback.
        /// </summary>
        public void Log(string varFunction, string varMessage, string UserID, string varModule)
        {
            string strSQL = "insert into LOG_AUDIT (LOG_USERID,LOG_DATE,LOG_MODULE,LOG_FUNCTION,LOG_RESULT) values (";
            strSQL += "@UserID,(convert(datetime,getdate(),121)),@Module,";
            strSQL += "@Function,@Message)";

            // This method reads the ERPCONN connection string from configuration instead of
            // AppConfiguration, and Open is outside the try, so a connection failure reaches the
            // caller.
            SqlConnection conn = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["ERPCONN"].ConnectionString);
            conn.Open();
            SqlTransaction sltr_y = conn.BeginTransaction();
            try
            {
                SqlCommand cs_y = new SqlCommand(strSQL, conn, sltr_y);
                cs_y.Parameters.AddWithValue("@UserID", UserID ?? "");
                // Null module, function or message values throw on ToString inside the try, so the
                // row is rolled back silently; only a null UserID is replaced with "".
                cs_y.Parameters.AddWithValue("@Module", varModule.ToString());
                cs_y.Parameters.AddWithValue("@Function", varFunction.ToString());
                cs_y.Parameters.AddWithValue("@Message", varMessage.ToString());
                cs_y.ExecuteNonQuery();
                sltr_y.Commit();
            }
            catch (Exception)
            {
                sltr_y.Rollback();
            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// Fills the caller's DataSet into the table named varTbl and returns the same instance; a
        /// table with that name that already exists gets the rows added to it, and exceptions reach
        /// the caller.
        /// </summary>
        public static DataSet FillDataSetTbl(string sql, string varTbl, DataSet ds)
        {
            SqlConnection con = new SqlConnection(AppConfiguration.ConnectionString());

            SqlDataAdapter da = new SqlDataAdapter(sql, con);

            da.Fill(ds, varTbl);
            return ds;
        }

        /// <summary>
        /// Sends an SMS through the first active SMS_API_Details row and returns the gateway's
        /// response body; "" when no row is active or the request fails.
        /// </summary>
        public static string smsfunctuion(string no, string mgs)
        {
            string responseString = "";
            DataTable dt_apiDetw = FillDataTable("SELECT *FROM SMS_API_Details WHERE SMS_Status=1");
            if (dt_apiDetw.Rows.Count > 0)
            {
                string username = dt_apiDetw.Rows[0]["SMS_UserID"].ToString();

                string mobileNo = no;
                string password = dt_apiDetw.Rows[0]["SMS_Password"].ToString();
                string senderId = dt_apiDetw.Rows[0]["SMS_senderId"].ToString();
                // Only the message is URL-encoded; user, password, number and sender ID are
                // appended as they are, and fl and gwid are fixed values.
                string message = HttpUtility.UrlEncode(mgs);

                StringBuilder postData = new StringBuilder();
                postData.AppendFormat("user={0}", username);
                postData.AppendFormat("&password={0}", password);
                postData.AppendFormat("&msisdn={0}", mobileNo);
                postData.AppendFormat("&msg={0}", message);
                postData.AppendFormat("&sid={0}", senderId);
                postData.AppendFormat("&fl={0}", "0");
                postData.AppendFormat("&gwid={0}", "2");
                try
                {
                    string url = dt_apiDetw.Rows[0]["SMS_sendSMSUri"].ToString();
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    // Turning off Expect: 100-continue sends the body at once instead of waiting
                    // for the server's interim reply.
                    request.ServicePoint.Expect100Continue = false;

                    System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
                    byte[] data = encoding.GetBytes(postData.ToString());

                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    request.ContentLength = data.Length;

                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                    StreamReader sr = new StreamReader(response.GetResponseStream());
                    responseString = sr.ReadToEnd();
                    sr.Close();
                    response.Close();
                }
                catch (SystemException)
                {
                    responseString = "";
                }
            }
            return responseString;
        }
    }
}
