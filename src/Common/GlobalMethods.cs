/*
 * Shared static helpers for pages: barcode and QR image generation, file logging, thin wrappers
 * that run stored procedures or raw SQL through ExecuteQuery, JSON conversion of tables, and
 * server clock formatting. GetColumnValue, GetResult and the two template getters share one
 * pattern: they fill a ParameterList, call ExecuteQuery.ExecuteReader, which buffers the whole
 * result in memory, and keep the first column of the last row, returning an empty string when no
 * row comes back. WriteError swallows its own exceptions, so the connection and transaction code
 * can call it without a failed log write replacing the original error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using WebSecuriity.Bar;
using System.Web.UI.WebControls;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Database.DatabaseHelper;
using System.Data;
using System.Web.Script.Serialization;
using Database.Common;
using System.Data.SqlClient;
using System.Web.Services;
using System.Web.Script.Services;
using static Common.GlobalProperties;
using QRCoder;
using System.Globalization;

namespace Common
{
    public class GlobalMethods
    {
        //Create Barcode
        public static byte [] CreateBarcode(string barcodestring)
        {
            try
            {
                // The bitmap and the stream are both disposed before the bytes leave, which is
                // possible because ToArray returns a copy of the stream's buffer.
                MyBarcode barcode = new MyBarcode();
                using (Bitmap b = barcode.Create(1000, 100, 15, barcodestring))
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        b.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                        byte[] dataArr = ms.ToArray();
                        return dataArr;
                    }
                }
                
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Encodes the text at error-correction level Q and returns it as PNG bytes; GetGraphic(20)
        /// draws each module as a 20-pixel square, so the image grows with the amount of text.
        /// </summary>
        public static byte[] CreateQRCode(string QRcodestring)
        {
            try
            {
                QRCodeGenerator qrEmbedCode = new QRCodeGenerator();
                QRCode qrOb = new QRCode(qrEmbedCode.CreateQrCode(QRcodestring, QRCodeGenerator.ECCLevel.Q));
                var qrImage = new System.Web.UI.WebControls.Image();
                qrImage.Height = 1000;
                qrImage.Width = 1000;
                using (Bitmap b = qrOb.GetGraphic(20))
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        b.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                        byte[] dataArr = ms.ToArray();
                        return dataArr;
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Appends a timestamp, the request URL and the message to a per-day text file under
        /// ~/Error/. When that folder is missing, the call only creates the folder and the message
        /// is not written, so entries start with the next call. Any exception, including a null
        /// HttpContext.Current outside a request, is caught and dropped.
        /// </summary>
        public static void WriteError(string errorMessage)
        {
            try
            {
                string path = "~/Error/";
                if (Directory.Exists(HttpContext.Current.Server.MapPath(path)))
                {
                    // The name uses a day_month_two-digit-year pattern with no time part, so each
                    // day starts a new file.
                    string pathString = "~/Error/" + DateTime.Today.ToString("dd_MM_yy") + ".txt";

                    if (!File.Exists(HttpContext.Current.Server.MapPath(pathString)))
                    {
                        File.Create(HttpContext.Current.Server.MapPath(pathString)).Close();
                    }

                    using (StreamWriter w = File.AppendText(HttpContext.Current.Server.MapPath(pathString)))
                    {
                        w.WriteLine("Log Entry : ");
                        // Invariant culture keeps the timestamp layout the same whatever the
                        // server's regional settings are.
                        w.WriteLine("{0}", DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        string err = "Path Error : " + HttpContext.Current.Request.Url.ToString() + ". HIS Denied:" + errorMessage;
                        w.WriteLine(err);
                        w.WriteLine("__________________________");
                        w.Flush();
                        w.Close();
                    }
                }
                else
                {
                    DirectoryInfo di = Directory.CreateDirectory(HttpContext.Current.Server.MapPath(path));
                }
            }
            catch (Exception e)
            {
              
            }

           
        }

        /// <summary>
        /// Passes the table, column and filter text to Pro_GetValue and returns the first column of
        /// the last row, or an empty string when no row comes back.
        /// </summary>
        public static string GetColumnValue(string TableName, string ColumnName, string WhereClause)
        {
            ParameterList sqlParams = new ParameterList();
            try
            {
                string value = "";
                string SQL = "Pro_GetValue";

                sqlParams.Add(new SQLParameter("@TableName", TableName));
                sqlParams.Add(new SQLParameter("@ColumnName", ColumnName));
                sqlParams.Add(new SQLParameter("@WhereClause", WhereClause));

                DataTableReader dr = ExecuteQuery.ExecuteReader(SQL, sqlParams);

                while (dr.Read())
                {
                    value = dr[0].ToString();
                }
                return value;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs a raw SQL string and returns its first result table. A failure is rethrown as a
        /// plain Exception that carries only the original message, so callers cannot catch
        /// SqlException here.
        /// </summary>
        public static System.Data.DataTable GetDataTableByQuery(string qry)
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            try
            {
                return ExecuteQuery.ExecuteDataTable(qry);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public static System.Data.DataTable GetResultDataTable(string TableName, string ColumnName, string ColumnValue, string sp_Name, string WhereClause)
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            ParameterList sqlParams = new ParameterList();
            try
            {
                string SQL = sp_Name;
                sqlParams.Add(new SQLParameter("@TableName", TableName));
                sqlParams.Add(new SQLParameter("@ColumnName", ColumnName));
                sqlParams.Add(new SQLParameter("@ColumnValue", ColumnValue));
                sqlParams.Add(new SQLParameter("@whr", WhereClause));
                return ExecuteQuery.ExecuteDataTable(SQL, sqlParams);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }


        /// <summary>
        /// Turns each row into a column-name-to-value map and serializes the list as a JSON array.
        /// Every value goes through ToString, so numbers and dates become culture-formatted strings
        /// and DBNull becomes empty: a row with Id 5 and a null Name gives {"Id":"5","Name":""}. An
        /// empty table gives [].
        /// </summary>
        public static string DatatableToJSON(DataTable table)
        {
            var JSONString = new JavaScriptSerializer();
            System.Collections.Generic.List<System.Collections.Generic.Dictionary<String, object>> parentRow = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<String, object>>();
            System.Collections.Generic.Dictionary<String, object> childRow;
            foreach (DataRow row in table.Rows)
            {
                childRow = new System.Collections.Generic.Dictionary<String, object>();
                foreach (DataColumn col in table.Columns)
                {
                    childRow.Add(col.ColumnName, row[col].ToString());
                }
                parentRow.Add(childRow);
            }
            return JSONString.Serialize(parentRow);
        }

        /// <summary>
        /// In a custom format '/' is the culture's date separator, so under a culture that uses '-'
        /// this returns dd-MM-yyyy. On failure the exception message is returned in place of a
        /// date.
        /// </summary>
        public static string GetServerDate()
        {
            try
            {
                DateTime sayHello = DateTime.Now;
                return sayHello.ToString("dd/MM/yyyy");
            }
            catch (Exception f)
            {
                return f.Message;
            }
        }

        /// <summary>
        /// ':' is likewise the culture's time separator; HH gives a 24-hour clock, e.g. 14:05.
        /// </summary>
        public static string GetServerTime()
        {
            return System.DateTime.Now.ToString("HH:mm");

        }

        /// <summary>
        /// The date and the time come from two separate reads of the clock, joined by one space.
        /// </summary>
        public static string GetServerDateTime()
        {
            string DateTime = System.DateTime.Now.Date.ToString("dd/MM/yyyy") + " " + System.DateTime.Now.ToString("HH:mm");
            return DateTime;
        }

        /// <summary>
        /// Sends one named parameter to the given procedure and returns the first column of the
        /// last row, or an empty string.
        /// </summary>
        public static string GetResult(string sp_Name, string paramName, string paramValue)
        {
            ParameterList sqlParams = new ParameterList();
            try
            {
                string value = "";
                string SQL = sp_Name;

                sqlParams.Add(new SQLParameter(paramName, paramValue));

                DataTableReader dr = ExecuteQuery.ExecuteReader(SQL, sqlParams);
                while (dr.Read())
                {
                    value = dr[0].ToString();
                }

                return value;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Looks up message text for a bill, navigation source, message type and recipient,
        /// returning the last row's first column or an empty string.
        /// </summary>
        public static string GetSMSTemplate(int BillID,string FromNavigation ,string MessageType , string ToMessage)
        {
            ParameterList sqlParams = new ParameterList();
            try
            {
                string value = "";
                string SQL = "Pro_SMS_GetSMS";

                sqlParams.Add(new SQLParameter("@BillID",BillID ));
                sqlParams.Add(new SQLParameter("@FromNavigation", FromNavigation));
                sqlParams.Add(new SQLParameter("@MessageType", MessageType));
                sqlParams.Add(new SQLParameter("@ToMessage", ToMessage));

                DataTableReader dr = ExecuteQuery.ExecuteReader(SQL, sqlParams);
                while (dr.Read())
                {
                    value = dr[0].ToString();
                }

                return value;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Same as GetSMSTemplate with the same four parameters, but calls Pro_Email_GetEmail.
        /// </summary>
        public static string GetEmailTemplate(int BillID, string FromNavigation, string MessageType, string ToMessage)
        {
            ParameterList sqlParams = new ParameterList();
            try
            {
                string value = "";
                string SQL = "Pro_Email_GetEmail";

                sqlParams.Add(new SQLParameter("@BillID", BillID));
                sqlParams.Add(new SQLParameter("@FromNavigation", FromNavigation));
                sqlParams.Add(new SQLParameter("@MessageType", MessageType));
                sqlParams.Add(new SQLParameter("@ToMessage", ToMessage));

                DataTableReader dr = ExecuteQuery.ExecuteReader(SQL, sqlParams);
                while (dr.Read())
                {
                    value = dr[0].ToString();
                }

                return value;
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
