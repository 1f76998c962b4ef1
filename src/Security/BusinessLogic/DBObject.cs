/*
 * Passes database-object requests straight through to the data-access DBObject held in
 * oDLDBObject, which is created together with each business-logic instance. The two read methods
 * return lists selected by the fields of a sample DBObject, and SaveDBObject sends a whole list
 * for update. Every catch block rethrows the exception unchanged, so failures reach the caller
 * with their original stack trace.
 */
using System;
using Security.BusinessObjects;
using Security.DataAccessLayer;
using Security.BusinessLogic;
using Common;

namespace Security.BusinessLogic
{
    public class DBObject
    {
        private Security.DataAccessLayer.DBObject oDLDBObject = new Security.DataAccessLayer.DBObject();

        public DBObjectList GetDBObjectList(Security.BusinessObjects.DBObject oBODBObject)
        {
            try
            {
                return oDLDBObject.GetDBObjectList(oBODBObject);

            }
            catch (Exception)
            {
                throw;
            }
        }

        public DBObjectList GetDBObjectListForDownLoad(Security.BusinessObjects.DBObject oBODBObject)
        {
            try
            {
                return oDLDBObject.GetDBObjectListForDownLoad(oBODBObject);

            }
            catch (Exception)
            {
                throw;
            }
        }

        #region SaveDBObject
        public void SaveDBObject(DBObjectList oBODBObjectList)
        {
            try
            {                
                    
                oDLDBObject.UpdateDBObject(oBODBObjectList);
                    
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
