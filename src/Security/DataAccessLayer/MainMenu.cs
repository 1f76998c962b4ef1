/*
 * Builds a user's menu: a cached MainMenuList is returned as is; otherwise two procedures return
 * the top-level entries and the sub-entries, a DataRelation links them on FormID and ParentFormID,
 * and each top-level row becomes a MainMenu with a FormList of its child forms.
 */
using System;
using System.Data;
using Common;
using Security.BusinessObjects;
using Security.DataCaching;
using Database.DatabaseHelper;


namespace Security.DataAccessLayer
{
    public class MainMenu
    {
        private Security.DataCaching.MainMenu oDCMainMenu = new Security.DataCaching.MainMenu();

        #region GetMainMenuDetails
        public MainMenuList GetMainMenuDetails(int userID)
        {
            try
            {
                MainMenuList listMainMenu = oDCMainMenu.GetMainMenuDetails(userID);
                if (listMainMenu == null)
                {
                    DataSet ds = new DataSet();
                    ds.Tables.Add(ExecuteQuery.ExecuteDataTable("EXEC usp_SECURITY_GetMainMenuList " + userID.ToString()));
                    ds.Tables.Add(ExecuteQuery.ExecuteDataTable("EXEC usp_SECURITY_GetSubMenuList " + userID.ToString()));
                    // The tables are found by the names Table1 and Table2, so this depends on the
                    // order they were added above; the relation's default constraints make
                    // duplicate FormIDs in the first table, or child rows whose ParentFormID
                    // matches none, throw here.
                    ds.Relations.Add("ChildTable", ds.Tables["Table1"].Columns["FormID"], ds.Tables["Table2"].Columns["ParentFormID"]);

                    listMainMenu = new MainMenuList();
                    foreach (DataRow oDataRowMenu in ds.Tables["Table1"].Rows)
                    {
                        FormList oFormList = new FormList();
                        foreach (DataRow oDataRow in oDataRowMenu.GetChildRows("ChildTable"))
                        {
                            // A DBNull FormLocation becomes an empty string, while FormName and
                            // FormID are cast directly, so FormID must come back as an Int16 or
                            // the unboxing cast throws.
                            oFormList.Add(new Form((string)oDataRow["FormName"], oDataRow["FormLocation"] == System.DBNull.Value ? "" : (string)oDataRow["FormLocation"], (Int16)oDataRow["FormID"] ));
                        }
                        listMainMenu.Add(new Security.BusinessObjects.MainMenu((string)oDataRowMenu["FormName"], oDataRowMenu["FormLocation"] == System.DBNull.Value ? "" : (string)oDataRowMenu["FormLocation"], oFormList));
                    }
                }
                return listMainMenu;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
