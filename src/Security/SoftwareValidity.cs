using System;
using System.Management;
using System.Web;
using System.Linq;

namespace Security
{
    /// <summary>
    /// This class validate the full software expire on the particular date
    /// presently it is set to 31/12/2020, if the date get changed , then entire software will be restricted to login or working
    /// software will be expire across the system/server.
    /// It will submit us the vallid days left ,valid for authentication and generate the valid key for authentication.
    /// 
    /// Also validate the particular software working or not by the encrypted key.
    /// 
    /// </summary>
    public static class SoftwareValidity
    {
        /// <summary>
        /// This function validate the software expire date , if date get over then software get expire.
        /// it return false after crossing the valid date.
        /// </summary>
        /// <returns></returns>
        public static bool SoftwareValidateDate()
        {

            try
            {

                // ParseExact with the invariant culture parses the fixed end date the same way on
                // any server locale.
                DateTime todate = DateTime.ParseExact("31/12/2020", "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                DateTime fromdate = System.DateTime.Today;
                // Returns false only once today is after the end date; the end date itself is
                // still valid. Today is the server's local date.
                int d = DateTime.Compare(todate, fromdate);
                if (d < 0) // before
                    return false;
                else if (d == 0) //  same
                    return true;
                else // after
                    return true;

            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// This function will generates the valid availability days for using the software
        /// maximum availabbel days from the date assigned i.e. setdate and enddate is 31/12/2020
        /// </summary>
        /// <returns></returns>
        public static string SoftwareValidateDays()
        {

            try
            {

                DateTime todate = DateTime.ParseExact("31/12/2020", "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                DateTime fromdate = System.DateTime.Today;


                // Both dates are at midnight, so the difference is a whole number of days. It is
                // "10" ten days before the end and "-1" the day after.
                Double d = (todate - fromdate).TotalDays;
                return d.ToString();

            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// This function is used to Generates the authentication key GetSystemAuthentication
        /// and GetHardDiskAuthentication based upon the registration type
        /// </summary>
        /// <param name="Regtype"></param>
        /// <returns></returns>
        public static string GetLicenceKey(string Regtype)
        {
            try
            {
                string encodedKey = "";
                // "1" uses the domain and system-directory key and "2" the disk key. Anything
                // else, null included, uses one fixed encoded value. This branch must stay the
                // same as the one in VerifyLicence.
                if (Regtype == "1")
                    encodedKey = HardDisk_Authentication.GetSystemAuthentication();
                else if (Regtype == "2")
                    encodedKey = HardDisk_Authentication.GetHardDiskAuthentication();
                else
                    encodedKey = Encryption.Encode("LICENCE_KEY_PLACEHOLDER");

                return encodedKey;
            }
            catch (Exception ex) { return ""; }
        }

        /// <summary>
        /// This function will validate by comparing the encrypted valid key and system key 
        /// exist on the database.
        /// </summary>
        /// <returns></returns>
        public static bool VerifyLicence()
        {

            try
            {

                string encodedKey = "";
                // Reads the stored key and registration type with two separate queries.
                string dbkey = VeltaVex.AlertMessage.Get_details("select top 1 Authentication from Company_CompanyDetail");
              
                string regtype = VeltaVex.AlertMessage.Get_details("select top 1 Regtype from Company_CompanyDetail");
             
                if (regtype == "1")
                    encodedKey = HardDisk_Authentication.GetSystemAuthentication();
                else if (regtype == "2")
                    encodedKey = HardDisk_Authentication.GetHardDiskAuthentication();
                else
                    encodedKey = Encryption.Encode("LICENCE_KEY_PLACEHOLDER");

                // This exact comparison works only because Encode is deterministic. A key
                // generated on another machine or domain will not match.
                if (dbkey != encodedKey)
                    return false;
                return true;

            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.ToString() + " Software Authentication");
                // Any error, database or WMI, is logged and counts as an invalid licence.
                return false;
            }

        }

    }
}
