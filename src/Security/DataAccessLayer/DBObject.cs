/*
 * Reads and updates database objects through stored procedures called via ExecuteQuery. Both read
 * methods send the process, course, subject and chapter IDs of a sample DBObject, walk the
 * returned rows and build a DBObjectList with ID, name, file path and creation text; the download
 * variant also sends the login ID and builds each path from the caller's folder. The update method
 * calls one procedure per list element.
 */
using System;
using System.Data;
using Security.BusinessObjects;
using Security.DataCaching;
using Database.DatabaseHelper;
using Database.Common;
using Common;


namespace Security.DataAccessLayer
{
    public class DBObject
    {
        # region GetDBObjectList
        /// <summary>
        /// Returns an empty list when no rows match; the result objects carry only ObjectID, Name,
        /// FilePath and CreatedOn, so their other IDs stay 0.
        /// </summary>
        public DBObjectList GetDBObjectList(Security.BusinessObjects.DBObject oBODBObject)
        {
            DBObjectList listOfDBObject = new DBObjectList();
            ParameterList SQLParams = new ParameterList();
            try
            {
                string sqlQuery = "usp_SECURITY_GetObjectListForApproval";
            
                SQLParams.Add(new SQLParameter("@ProcessID", oBODBObject.ProcessID));
                SQLParams.Add(new SQLParameter("@CourseID", oBODBObject.CourseID));
                SQLParams.Add(new SQLParameter("@SubjectID", oBODBObject.SubjectID));
                SQLParams.Add(new SQLParameter("@ChapterID", oBODBObject.ChapterID));
                // Rows are read in the order the procedure returns them, and the list keeps that
                // order.
                DataTableReader oDataTableReader = ExecuteQuery.ExecuteReader(sqlQuery, SQLParams);
                while (oDataTableReader.Read())
                {
                    // Convert.ToInt32 throws on a DBNull ObjectID, while ToString turns a DBNull
                    // in the text columns into an empty string.
                    listOfDBObject.Add(new Security.BusinessObjects.DBObject() { 
                    ObjectID = Convert.ToInt32(oDataTableReader["ObjectID"])
                    , Name = oDataTableReader["Name"].ToString()
                    , FilePath=oDataTableReader["FilePath"].ToString()
                    , CreatedOn=oDataTableReader["CreatedOn"].ToString()});
                }
                return listOfDBObject;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public DBObjectList GetDBObjectListForDownLoad(Security.BusinessObjects.DBObject oBODBObject)
        {
            DBObjectList listOfDBObject = new DBObjectList();
            ParameterList SQLParams = new ParameterList();
            try
            {
                string sqlQuery = "usp_SECURITY_GetObjectListForDownLoad";

                SQLParams.Add(new SQLParameter("@ProcessID", oBODBObject.ProcessID));
                SQLParams.Add(new SQLParameter("@CourseID", oBODBObject.CourseID));
                SQLParams.Add(new SQLParameter("@SubjectID", oBODBObject.SubjectID));
                SQLParams.Add(new SQLParameter("@ChapterID", oBODBObject.ChapterID));
                SQLParams.Add(new SQLParameter("@LoginID", oBODBObject.LoginID));
                DataTableReader oDataTableReader = ExecuteQuery.ExecuteReader(sqlQuery, SQLParams);
                while (oDataTableReader.Read())
                {
                    // FilePath is the caller's FilePath joined directly to the row's Name with no
                    // separator: a FilePath of files/ and a Name of a.pdf give files/a.pdf, so the
                    // caller must supply any trailing slash.
                    listOfDBObject.Add(new Security.BusinessObjects.DBObject() { 
                    ObjectID = Convert.ToInt32(oDataTableReader["ObjectID"])
                    , Name = oDataTableReader["Name"].ToString()
                    , FilePath= oBODBObject.FilePath + oDataTableReader["Name"].ToString()
                    , CreatedOn=oDataTableReader["CreatedOn"].ToString()});
                }
                return listOfDBObject;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        # region UpdateDBObject
        /// <summary>
        /// Each object is updated by its own procedure call with ProcessID, ObjectID and LoginID;
        /// an exception stops the loop, and objects already processed keep whatever their calls
        /// did.
        /// </summary>
        public void UpdateDBObject(DBObjectList oBODBObjectList)
        {
            try
            {
                string sqlQuery = "usp_Security_UpdateObject";
                for (int i = 0; i < oBODBObjectList.Count; i++)
                {
                    // A new ParameterList per object keeps one call's parameters out of the next.
                    ParameterList SQLParams = new ParameterList();
                    SQLParams.Add(new SQLParameter("@ProcessID", oBODBObjectList[i].ProcessID));
                    SQLParams.Add(new SQLParameter("@ObjectID", oBODBObjectList[i].ObjectID));
                    SQLParams.Add(new SQLParameter("@LoginID", oBODBObjectList[i].LoginID));
                    ExecuteQuery.ExecuteNonQuery(sqlQuery, SQLParams, 0);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
