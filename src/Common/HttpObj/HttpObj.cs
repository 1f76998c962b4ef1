/*
 * Holds the fixed key strings that name ViewState and Session entries, in two nested static
 * classes whose read-only properties each return a private constant, so every caller uses one
 * spelling of each key.
 */
using Security;

namespace Common.HttpObj
{
  public class HttpObj
  {
    public static class ViewState
    {
      public static string IsOldFormsList
      {
        get
        {
          return _isOldFormsList;
        }
      }
      public static string IsOldReportsList
      {
        get
        {
          return _isOldReportsList;
        }
      }
      public static string RoleID
      {
        get
        {
          return _roleID;
        }
      }
      private const string _isOldFormsList = "IsOldFormsList";
      private const string _isOldReportsList = "IsOldReportsList";
      private const string _roleID = "RoleID";
    }

    public static class Session
    {
      public static string OldFormsList
      {
        get
        {
          return _oldFormsList;
        }
      }
      public static string OldReportsList
      {
        get
        {
          return _oldReportsList;
        }
      }
      /// <summary>
      /// Both Session keys hold the same strings as the matching ViewState keys, so each list has
      /// one name in either store.
      /// </summary>
      private const string _oldFormsList = "IsOldFormsList";
      private const string _oldReportsList = "IsOldReportsList";
    }
  }
}
