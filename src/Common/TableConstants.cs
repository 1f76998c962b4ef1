/*
 * Maps the role, form and report security tables to their database names through read-only static
 * properties, so queries refer to TableConstants members instead of literal names. The class
 * cannot be instantiated and holds no other state.
 */
using System.Xml.Schema;

namespace Common
{
    public class TableConstants
    {
        private TableConstants()
        {

        }
        /// <summary>
        /// These private backing names are never reassigned in this class, so each property returns
        /// the same text for the life of the process. Renaming a table in the database needs the
        /// matching string changed here.
        /// </summary>
        private static string _tableForms = "mForms";
        private static string _tableReports = "mReports";
        private static string _tableRoles = "mRole";
        private static string _tableRoleForms = "mRoleForms";
        private static string _tableRoleReports = "mRoleReports";
        private static string _tableUserRole = "mUserRole";
        private static string _tableUserForms = "mUserForms";
        private static string _tableUserReports = "mUserReports";
        private static string _tableReportParameters = "mReportParameters";

        public static string FORMS
        {
            get
            { return _tableForms; }
        }

        public static string REPORTS
        {
            get
            { return _tableReports; }
        }

        public static string ROLES
        {
            get
            { return _tableRoles; }
        }

        public static string ROLE_FORMS
        {
            get
            { return _tableRoleForms; }
        }

        public static string ROLE_REPORTS
        {
            get
            { return _tableRoleReports; }
        }

        public static string USER_ROLE
        {
            get
            { return _tableUserRole; }
        }

        public static string USER_FORMS
        {
            get
            { return _tableUserForms; }
        }

        public static string USER_REPORTS
        {
            get
            { return _tableUserReports; }
        }

        public static string REPORT_PARAMETERS
        {
            get
            { return _tableReportParameters; }
        }
    }
}
