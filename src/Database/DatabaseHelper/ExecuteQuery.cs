/*
 * Runs database calls against the connection string from AppConfiguration, as raw SQL text or as
 * stored procedures described by a ParameterList. Read methods fill a DataSet or DataTable through
 * a SqlDataAdapter, so results are fully buffered and no connection stays open after a call
 * returns. ExecuteNonQuery copies output values back into the caller's SQLParameter objects, and
 * its list overload runs several procedures in one transaction, feeding keys produced by earlier
 * procedures into later ones.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Common;
using Database.Common;


namespace Database.DatabaseHelper
{
    public class ExecuteQuery
    {
        /// <summary>The one connection (OBROTECLAB); pages pass it as ExecuteNonQuery's Size, so it stays 0.</summary>
        public static class DataBaseType
        {
            public const int ApplicationConnection = 0;
        }

        /// <summary>
        /// Copies each SQLParameter into a SqlParameter with the same name, value and direction.
        /// Size is set only on non-input parameters and only when it is nonzero; SqlClient needs an
        /// explicit size for variable-length output types such as strings. A C# null value is not
        /// sent as SQL NULL; DBNull.Value is needed for that.
        /// </summary>
        private static SqlCommand BuildSqlCommand(SqlConnection conn, SqlTransaction transaction, CommandType cmdType, string procedureName, ParameterList SQLParam, int Size=0)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = cmdType;
            cmd.Connection = conn;
            cmd.Transaction = transaction;
            cmd.CommandText = procedureName;
            string Params = "";
            string Values = "";

            foreach (SQLParameter param in SQLParam)
            {
                cmd.Parameters.Add(new SqlParameter(param.ParameterName, param.ParameterValue));
                cmd.Parameters[cmd.Parameters.Count - 1].Direction = param.ParameterDirection;
                if (Size != 0 && param.ParameterDirection != ParameterDirection.Input)
                    cmd.Parameters[cmd.Parameters.Count - 1].Size = Size;

                Params += param.ParameterName;
                Values = Values + "'" + param.ParameterValue + "',";
            }
            return cmd;
        }

        /// <summary>
        /// Runs after execution and writes each non-input value back by name; with duplicate names,
        /// the first match gets the value.
        /// </summary>
        private static void StoreParameterOutputValues(SqlCommand cmd, ParameterList SQLParam)
        {
            foreach (SqlParameter parameter in cmd.Parameters)
            {
                if (parameter.Direction != ParameterDirection.Input)
                    SQLParam.GetParameterByName(parameter.ParameterName).ParameterValue = parameter.Value;
            }
        }

        /// <summary>
        /// Closing the connection here does not stop the adapter: Fill opens a closed connection
        /// itself and closes it again when it finishes.
        /// </summary>
        public static SqlDataAdapter ExecuteDataAdapter(string SQL)
        {
            try
            {
                SqlConnection conn = new SqlConnection(AppConfiguration.ConnectionString());
                conn.Open();
                SqlDataAdapter drp = new SqlDataAdapter(SQL, conn);
                conn.Close();
                return drp;
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Output values stay on the SelectCommand; ExecuteDataSet and ExecuteDataTable, which use
        /// this overload, do not copy them back into SQLParam.
        /// </summary>
        public static SqlDataAdapter ExecuteDataAdapter(string procedureName, ParameterList SQLParam)
        {
            try
            {
                SqlConnection conn = new SqlConnection(AppConfiguration.ConnectionString());
                conn.Open();

                SqlDataAdapter drp = new SqlDataAdapter();
                
                drp.SelectCommand = BuildSqlCommand(conn, null, CommandType.StoredProcedure, procedureName, SQLParam);
                
                conn.Close();
                return drp;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns a reader over in-memory tables, so reading needs no open connection, and
        /// NextResult moves to later result sets.
        /// </summary>
        public static DataTableReader  ExecuteReader(string SQL)
        {
            try
            {
                return ExecuteDataSet(SQL).CreateDataReader();
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public static DataTableReader ExecuteReader(string procedureName, ParameterList SQLParam)
        {
            try
            {
                return ExecuteDataSet(procedureName, SQLParam).CreateDataReader();
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// The using block disposes the connection even when Fill throws.
        /// </summary>
        public static DataSet ExecuteDataSet(string SQL)
        {
            DataSet ds = new DataSet();

            try
            {
                using (SqlConnection conn = new SqlConnection(AppConfiguration.ConnectionString()))
                {
                    conn.Open();
               
                    SqlDataAdapter adp = new SqlDataAdapter(SQL, conn);
                    adp.Fill(ds);
                    conn.Close();
                    return ds;
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public static DataSet ExecuteDataSet(string procedureName, ParameterList SQLParam)
        {
            DataSet ds = new DataSet();
            try
            {
                ExecuteDataAdapter(procedureName, SQLParam).Fill(ds);
                return ds;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Filling a DataTable keeps only the first result set.
        /// </summary>
        public static DataTable ExecuteDataTable(string SQL)
        {
            DataTable dt = new DataTable();

            try
            {
                ExecuteDataAdapter(SQL).Fill(dt);
                return dt;
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public static DataTable ExecuteDataTable(string procedureName, ParameterList SQLParam)
        {
            DataTable dt = new DataTable();
            try
            {
                ExecuteDataAdapter(procedureName, SQLParam).Fill(dt);
                return dt;
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Callers read generated values from the same SQLParameter objects they passed in; Size
        /// applies to every output parameter alike.
        /// </summary>
        public static void ExecuteNonQuery(string procedureName, ParameterList SQLParam,int Size=0)
        {
            // Starting from an empty connection keeps conn non-null in finally even if reading the
            // connection string throws.
            SqlConnection conn = new SqlConnection();

            try
            {
               
                using (conn = new SqlConnection(AppConfiguration.ConnectionString()))
                {
                    conn.Open();
                    using (SqlCommand cmd = BuildSqlCommand(conn, null, CommandType.StoredProcedure, procedureName, SQLParam, Size))
                    {
                        cmd.ExecuteNonQuery();
                        StoreParameterOutputValues(cmd, SQLParam);
                    }
                    conn.Close();
                }
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
                if (conn.State != ConnectionState.Closed)
                    conn.Close();
            }
        }

        /// <summary>
        /// Runs the queries in list order on one connection and one transaction, so either all of
        /// them commit or all are rolled back and the exception is rethrown. Before each query, its
        /// primary-key parameters become InputOutput so that values set by the procedure come back,
        /// and its foreign-key parameters are filled from the query at PrimaryKeyQueryIndex. That
        /// index must point to an earlier query, because that query's keys are current only after
        /// it has run.
        /// </summary>
        public static void ExecuteNonQuery(TransactionQueryList transactionQueryList)
        {
            SqlConnection conn = new SqlConnection(AppConfiguration.ConnectionString());

            try
            {
                conn.Open();
                SqlTransaction Transaction = conn.BeginTransaction();

                try
                {
                    for (int i = 0; i < transactionQueryList.Count; i++)
                    {
                        TransactionQuery transactionQuery = transactionQueryList[i];

                        if (transactionQuery.PrimaryKeyList.Count > 0)
                        {
                            for (int j = 0; j < transactionQuery.PrimaryKeyList.Count; j++)
                            {
                                for (int k = 0; k < transactionQuery.SQLParameters.Count; k++)
                                {
                                    if (transactionQuery.PrimaryKeyList[j].KeyName == transactionQuery.SQLParameters[k].ParameterName)
                                    {
                                        // This direction change stays on the caller's SQLParameter
                                        // objects after the method returns.
                                        transactionQuery.SQLParameters[k].ParameterDirection = ParameterDirection.InputOutput;
                                        break;
                                    }
                                }
                            }
                        }

                        // Example: query 0 has @ID as its primary key; query 1 has
                        // PrimaryKeyQueryIndex 0 and a foreign key with SourceKey @HeaderID and
                        // TargetKey @ID. After query 0 sets @ID to 42, query 1's @HeaderID
                        // receives 42 here.
                        if (transactionQuery.PrimaryKeyQueryIndex != -1 && transactionQuery.ForeignKeyList.Count > 0)
                        {
                            ForeignKeyList foreignKeys = transactionQuery.ForeignKeyList;

                            for (int j = 0; j < foreignKeys.Count; j++)
                            {
                                for (int k = 0; k < transactionQuery.SQLParameters.Count; k++)
                                {
                                    
                                    if (foreignKeys[j].SourceKey == transactionQuery.SQLParameters[k].ParameterName)
                                    {
                                        for (int z = 0; z < transactionQueryList[transactionQuery.PrimaryKeyQueryIndex].SQLParameters.Count; z++)
                                        {
                                            if (foreignKeys[j].TargetKey == transactionQueryList[transactionQuery.PrimaryKeyQueryIndex].SQLParameters[z].ParameterName)
                                            {
                                                transactionQuery.SQLParameters[k].ParameterValue = transactionQueryList[transactionQuery.PrimaryKeyQueryIndex].SQLParameters[z].ParameterValue;
                                                break;
                                            }
                                        }
                                        // Only the first parameter that matches each SourceKey is
                                        // filled; if no TargetKey matches, the value passed in is
                                        // kept.
                                        break;
                                    }
                                }
                            }
                        }

                        // No Size is passed here, so output parameters get no explicit size.
                        SqlCommand cmd = BuildSqlCommand(conn, Transaction, CommandType.StoredProcedure, transactionQuery.ProcedureName, transactionQuery.SQLParameters);
                        cmd.ExecuteNonQuery();

                        StoreParameterOutputValues(cmd, transactionQuery.SQLParameters);
                    }

                    Transaction.Commit();
                    conn.Close();
                }

                catch (Exception e)
                {
                    GlobalMethods.WriteError(e.Message);
                    // Rollback undoes every query already run from this list; the outer catch then
                    // logs the error a second time.
                    Transaction.Rollback();
                    throw;
                }
            }

            catch (Exception e)
            {
                GlobalMethods.WriteError(e.Message);
                throw;
            }

            finally
            {
                // Closes the connection on every path, including failures that happen before the
                // transaction starts.
                if (conn.State != ConnectionState.Closed)
                    conn.Close();
            }
        }
    }
}
