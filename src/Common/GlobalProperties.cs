/*
 * Gives pages typed static access to per-user state held in the ASP.NET session: the logged-in
 * user, student, patient, company, settings and a date range. Each property reads or writes
 * HttpContext.Current.Session under a fixed key, so it works only inside a request that has
 * session state. Getters cast straight from the session: an unset key yields null for the object
 * types, and a stored value of another type throws InvalidCastException.
 */
using System;
using System.Web;
using Security.BusinessObjects;
using AppCode.BO;

namespace Common
{
    public static class GlobalProperties
    {
        /// <summary>
        /// validate login or not
        /// </summary>
        /// <returns>true or false</returns>
        public static bool SessionView()
        {
            bool session = false;
            // Login is judged only by whether the UserLogin key holds a value; the contents are
            // not checked.
            if (HttpContext.Current.Session["UserLogin"] == null)
                return session = false;
            else
                return session = true;
        }

        /// <summary>
        /// Setting this to null makes SessionView return false, since the key then holds null.
        /// </summary>
        public static Security.BusinessObjects.UserLogin UserLogin
        {
            get
            {
                return (UserLogin)HttpContext.Current.Session["UserLogin"];
            }
            set
            {
                HttpContext.Current.Session["UserLogin"] = value;
            }
        }

        public static StudentInfo StudentLogin
        {
            get
            {
                return (StudentInfo)HttpContext.Current.Session["StudentInfo"];
            }
            set
            {
                HttpContext.Current.Session["StudentInfo"] = value;
            }
        }




        public static Security.BusinessObjects.BOPatientLogin PatientLogin
        {
            get
            {
                return (BOPatientLogin)HttpContext.Current.Session["PatientLogin"];
            }
            set
            {
                HttpContext.Current.Session["PatientLogin"] = value;
            }
        }





        public static AppCode.BO.PatientDetail PatientDetail
        {
            get
            {
                return (PatientDetail)HttpContext.Current.Session["PatientDetail"];
            }
            set
            {
                HttpContext.Current.Session["PatientDetail"] = value;
            }
        }

        /// <summary>
        /// NRFDate and NRTDate are plain static properties, not session-backed, so one value is
        /// shared by every user and request in the application domain and is lost when the domain
        /// recycles.
        /// </summary>
        public static DateTime NRFDate { get; set; }

        public static DateTime NRTDate { get; set; }

        public static DateTime FromDate
        {
            get
            {
                // DateTime cannot be null, so an unset key returns default(DateTime), i.e.
                // DateTime.MinValue, instead of failing on the unboxing cast.
                return HttpContext.Current.Session["FromDate"] == null ? default(DateTime) : (DateTime)HttpContext.Current.Session["FromDate"];
            }
            set
            {
                HttpContext.Current.Session["FromDate"] = value;
            }
        }

        public static DateTime ToDate
        {
            get
            {
                return HttpContext.Current.Session["ToDate"] == null ? default(DateTime) : (DateTime)HttpContext.Current.Session["ToDate"];
            }
            set
            {
                HttpContext.Current.Session["ToDate"] = value;
            }
        }


        public static Security.BusinessObjects.Company CompanyDetail
        {
            get
            {
                return (Company)HttpContext.Current.Session["CompanyDetail"];
            }
            set
            {
                HttpContext.Current.Session["CompanyDetail"] = value;
            }
        }


        public static SettingInfoList SettingDetail
        {
            get
            {
                return (SettingInfoList)HttpContext.Current.Session["SettingDetail"];
            }
            set
            {
                HttpContext.Current.Session["SettingDetail"] = value;
            }
        }
    }
}
