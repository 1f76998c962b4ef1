/*
 * Holds the user-facing validation and status texts as static string fields on a class that cannot
 * be instantiated, so pages read them directly as ErrorMessage members.
 */
using System.Web;
using System.Xml.Schema;

namespace Common
{
    public class ErrorMessage
    {
        private ErrorMessage() { }

        public static readonly string INVALID_VCNUMBER = "Invalid VC #.";
        public static readonly string INVALID_STBNUMBER = "Invalid STB #.";
        /// <summary>
        /// Unlike the readonly fields above, this field and most of those below can be reassigned
        /// by any code, and the new text then holds for every later reader in the process until the
        /// application restarts.
        /// </summary>
        public static string INVALID_MOBILENUMBER = "Invalid Mobile No.";
        public static string INVALID_PINCODE = "Invalid Pincode.";
        public static readonly string INVALID_VCNUMBER_ALREADY_EXIST = "VC # Already exists on subscriber loacation.";
        public static readonly string INVALID_STBNUMBER_ALREADY_EXIST = "STB # Already exists on subscriber loacation.";
        public static string MISSING_SMSID = "SMSID is missing.";
        public static string MISSING_ROLENAME = "Role Name is missing.";
        public static string MISSING_PINCODE = "Pincode is missing.";
        public static string MISSING_DISTRIBUTOR = "Distributor Name is missing.";
        public static string MISSING_ADDRESS = "Address is missing.";
        public static string MISSING_REMARK = "Remark is missing.";
        public static string MISSING_DATE = "Date is missing.";
        public static string MISSING_TIME = "Time is missing.";
        public static string MISSING_AMOUNT = "Amount is missing.";
        public static string MISSING_DISPOSITION = "Disposition is missing.";
        public static string MISSING_MOBILENUMBER = "Mobile number is missing.";
        public static string MISSING_PAYTERM = "Select Payterm.";
        public static string MISSING_PACKAGE = "Select Package.";
        public static string MISSING_RATING = "Select Rating.";
        public static string MISSING_DEMO = "Select Demo.";
        public static string MISSING_CITY = "City is missing.";
        public static string MISSING_STATE = "State is missing.";

        /// <summary>
        /// These last three are status texts rather than errors: one for an empty lookup and two
        /// shown after a save or an update succeeds.
        /// </summary>
        public static string MISSING_DETAIL = "No record found .";
        public static string SUCCESS_SAVEINFO = "Record saved successfully .";
        public static string SUCCESS_UPDATEINFO = "Record updated saved successfully .";
    }
}
