/*
 * Declares four public enums in the Common namespace, each member with an explicitly assigned
 * integer value and no other logic.
 */
using System.Web;
using System.Security.Cryptography;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Claims;
using System.Security;
using System.Web.UI.HtmlControls;
using System.Security.Principal;

namespace Common
{
    #region "Enums"
    public enum ModuleType
    {
        BaseProcess = 1,
        CRM = 2
    }
    /// <summary>
    /// Numbering skips 11, 13 and 14, so each member's integer comes only from its initializer and
    /// not from its position.
    /// </summary>
    public enum ParameterType
    {
        StartDate = 1,
        EndDate = 2,
        ProcessID = 3,
        CenterID = 4,
        Filter = 5,
        AsOnDate = 6,
        ServiceHierarchyID = 7,
        LoginType = 8,
        SalesHierarchyID = 9,
        OrderType = 10,
        State = 12,
        FilterOnText = 15
    }
    public enum FormDataMode
    {
        AddNew = 1,
        Modify = 2,
        Cancelled = 3
    };

    public enum MessageType
    {
        /// <summary>
        /// Because Normal is 0, an unassigned MessageType field defaults to Normal.
        /// </summary>
        Normal = 0,
        Critical = 1,
        Success = 2,
        Failure = 3
    }

    #endregion
}
