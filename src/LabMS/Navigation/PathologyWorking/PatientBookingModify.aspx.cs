/*
 * Backs a page for editing an existing pathology booking. Page_Load checks the login and copies
 * the page's save, update, delete and print rights into hidden fields; client script then calls
 * the static web methods. The list of ordered tests is kept in session under "TestList". Page_Load
 * clears it, GetBookingDetail fills it from a stored bill, SaveInvestigation, DeleteRow and
 * DiscountInvestigation change it, and SaveBooking writes it back. SaveBooking uses
 * UpdateBookingDetail to send the bill, order rows, receipt, company cut and voucher as one list
 * of stored-procedure calls, then runs the account, coupon, sample-collection, SMS and mail steps.
 * Test prices come from rate-list lookups that choose between TPA, doctor and centre lists.
 */
using AppCode.BO;
using System;
using System.Data;
using System.Web.UI;
using AppCode;
using System.Collections.Generic;
using System.Linq;
using VeltaVex;
using System.Web.UI.WebControls;
using System.Web;
using Database;
using DatabaseHelper = Database.DatabaseHelper;
using Database.Common;
using System.Web.Services;
using System.Globalization;

namespace LabMS.Navigation.PathologyWorking
{
    public partial class PatientBookingModify : Page
    {
        #region Function

        /// <summary>
        /// Runs on each request to the page, postbacks included. A missing login session sends the
        /// user to the start page before anything else happens. Response.Redirect with only a URL
        /// ends the response, so the try block is not reached in that case.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Common.GlobalProperties.SessionView())
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx"));

            // Every failure in this block has the same outcome: the access-denied redirect below.
            // That covers a missing or undecodable Navigation value, a number outside the Int16
            // range, and a user with no permission row.
            try
            {

                // The Navigation value arrives encoded in the query string and is turned back into
                // an id by Security.Encryption.Decode. If the key is absent, ToString on null
                // throws. Convert.ToInt16 throws for text that is not a 16-bit integer.
                int NavigationId = System.Convert.ToInt16(Security.Encryption.Decode(Request.QueryString["Navigation"].ToString()));

                // Each page load discards any test list left in the session, so rows from a
                // booking edited earlier in the same session cannot leak into this one. The list
                // is filled again only when GetBookingDetail is called; until then the editing web
                // methods start from an empty list.
                HttpContext.Current.Session["TestList"] = null;
                // Kept in session because PrintPathologyBill, a static web method with no page
                // instance, reads it back to find the print procedure and build the output URL.
                HttpContext.Current.Session["NavigationID"] = NavigationId;

                // Rows of View_NavigationPermission for this navigation entry; SetPermissionDetail
                // reads only the first row.
                DataTable navigationAuthority;

                // UserType 0 looks permissions up by the user's role, any other type by the user's
                // own id. The same page can therefore be granted per role or per individual user.
                if (Common.GlobalProperties.UserLogin.UserType == 0)
                    navigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where NavigationID=" + NavigationId + " and RoleID=" + Common.GlobalProperties.UserLogin.RoleID.ToString() + "");
                else
                    navigationAuthority = AlertMessage.FillDataTable("select * from View_NavigationPermission with (nolock) where  NavigationID=" + NavigationId + " and UserID=" + Common.GlobalProperties.UserLogin.UserID.ToString() + "");

                // If the query returns no rows, SetPermissionDetail throws and the catch below
                // denies access. A user without a permission row cannot open the page.
                SetPermissionDetail(navigationAuthority);

            }
            catch (Exception ex)
            {
                // Any failure above lands here. The exception is not logged in this method, though
                // SetPermissionDetail logs its own message before rethrowing.
                Response.Redirect(this.ResolveClientUrl("~/Default.aspx#AccessDenied"));
            }
        }

        /// <summary>
        /// Copies the save, update, delete and print flags from the first permission row into
        /// hidden fields, which are rendered into the page for its client side to read. An empty
        /// table makes Rows[0] throw IndexOutOfRangeException. The message is logged and the
        /// exception rethrown so that Page_Load denies access.
        /// </summary>
        public void SetPermissionDetail(DataTable navigationAuthority)
        {
            try
            {
                hdfadd.Value = navigationAuthority.Rows[0]["P_Save"].ToString();
                hdfupdate.Value = navigationAuthority.Rows[0]["P_Update"].ToString();
                hdfdelete.Value = navigationAuthority.Rows[0]["P_Delete"].ToString();
                hdfprint.Value = navigationAuthority.Rows[0]["P_Print"].ToString();

            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Autocomplete source for the patient box. Returns at most 10 strings of the form
        /// PatientName-PatientID, for example "A K-1042", taken only from centres where the user
        /// has an active (Status=1) permission. Type "0" limits the match to patients registered
        /// today; any other value searches all dates. No matching rows gives an empty array.
        /// </summary>
        [WebMethod]
        public static string[] SearchPatient(string PatientDetail, string Type)
        {
            string res = "";
            List<string> Pdetail = new List<string>();
            DataTable dt = new DataTable();
            // Single quotes are doubled so a name containing an apostrophe stays inside the quoted
            // LIKE pattern.
            PatientDetail = EscapeSql(PatientDetail);
            
            if (Type == "0")
            {
                // Today's date is formatted as dd/MM/yyyy, parsed back with the same pattern and
                // written as yyyyMMdd. The query therefore compares against a culture-independent
                // literal, and the round trip keeps the same calendar day.
                dt = AlertMessage.FillDataTable("select top 10 * from View_SearchPatientDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and PatientName like'%" + PatientDetail + "%' and RegistrationDate='" + System.DateTime.ParseExact(DateTime.Now.ToString("dd/MM/yyyy"), "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "'");
            }

            else
            {
                dt = AlertMessage.FillDataTable("select top 10 * from View_SearchPatientDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and PatientName like'%" + PatientDetail + "%'");
            }
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // The patient id follows a hyphen. A name that itself contains hyphens makes
                    // the string carry more than one.
                    Pdetail.Add(string.Format("{0}-{1}", dt.Rows[i]["PatientName"].ToString(), dt.Rows[i]["PatientID"].ToString()));
                }
            }
            return Pdetail.ToArray();
        }

        /// <summary>
        /// Loads one patient by id for the booking form; returns null when the login session is no
        /// longer valid. Each row of the view overwrites every field, so with several rows the last
        /// one wins and with none the caller gets a freshly constructed object. A DBNull in any
        /// column read with Convert.ToInt32 or Convert.ToBoolean throws; the catch logs it and
        /// returns the object as filled up to that point.
        /// </summary>
        [WebMethod]
        public static PatientDetail GetPatientByID(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            PatientDetail objpatientDetail = new PatientDetail();

            try
            {
                // ID is an int, so its text holds only digits and an optional minus sign.
                string query = "select * from View_AllPatientDetail with (nolock) where PatientID=" + ID.ToString();
                DataTable dt = AlertMessage.FillDataTable(query);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    objpatientDetail.RecordID = Convert.ToInt32(dt.Rows[i]["RecordID"]);
                    objpatientDetail.PatientID = Convert.ToInt32(dt.Rows[i]["PatientID"]);
                    objpatientDetail.PatientCategoryID = Convert.ToInt32(dt.Rows[i]["PatientCategoryID"]);
                    objpatientDetail.CentreID = Convert.ToInt32(dt.Rows[i]["CentreID"]);
                    objpatientDetail.TPASponserID = Convert.ToInt32(dt.Rows[i]["TPASponsorID"]);
                    objpatientDetail.DoctorID = Convert.ToInt32(dt.Rows[i]["DoctorID"]);
                    objpatientDetail.UHID = dt.Rows[i]["UHID"].ToString();
                    objpatientDetail.Title = Convert.ToInt32(dt.Rows[i]["Title"]);
                    objpatientDetail.PatientName = dt.Rows[i]["PatientName"].ToString();
                    objpatientDetail.GTitle = Convert.ToInt32(dt.Rows[i]["GTitle"]);
                    objpatientDetail.GuardianName = dt.Rows[i]["GuardianName"].ToString();
                    objpatientDetail.GuardianRelationID = Convert.ToInt32(dt.Rows[i]["GuardianRelationID"]);
                    objpatientDetail.Mobile = dt.Rows[i]["Mobile"].ToString();
                    objpatientDetail.EmailID = dt.Rows[i]["EmailID"].ToString();
                    objpatientDetail.IDTypeID = Convert.ToInt32(dt.Rows[i]["IDTypeID"]);
                    objpatientDetail.IDTypeNo = dt.Rows[i]["IDTypeNo"].ToString();
                    objpatientDetail.CasteID = Convert.ToInt32(dt.Rows[i]["CasteID"]);
                    objpatientDetail.ReligionID = Convert.ToInt32(dt.Rows[i]["ReligionID"]);
                    objpatientDetail.GenderID = dt.Rows[i]["GenderID"].ToString();
                    objpatientDetail.AgeYear = Convert.ToInt32(dt.Rows[i]["AgeYear"]);
                    objpatientDetail.AgeMonth = Convert.ToInt32(dt.Rows[i]["AgeMonth"]);
                    objpatientDetail.AgeDay = Convert.ToInt32(dt.Rows[i]["AgeDay"]);
                    objpatientDetail.DOB = dt.Rows[i]["DOB"].ToString();
                    objpatientDetail.BloodGroupID = Convert.ToInt32(dt.Rows[i]["BloodGroupID"]);
                    objpatientDetail.OccupationID = Convert.ToInt32(dt.Rows[i]["OccupationID"]);
                    objpatientDetail.Address = dt.Rows[i]["Address"].ToString();
                    objpatientDetail.PinCode = dt.Rows[i]["PinCode"].ToString();
                    objpatientDetail.StateID = Convert.ToInt32(dt.Rows[i]["StateID"]);
                    objpatientDetail.CityID = Convert.ToInt32(dt.Rows[i]["CityID"]);
                    objpatientDetail.AreaID = Convert.ToInt32(dt.Rows[i]["AreaID"]);
                    objpatientDetail.NationalityID = Convert.ToInt32(dt.Rows[i]["NationalityID"]);
                    objpatientDetail.Remark = dt.Rows[i]["Remark"].ToString();
                    objpatientDetail.EPersonName = dt.Rows[i]["CareName"].ToString();
                    objpatientDetail.EMobileNo = dt.Rows[i]["CareMobile"].ToString();
                    objpatientDetail.DoctorName = dt.Rows[i]["DoctorName"].ToString();
                    // Stored as dd/MM/yyyy text, the pattern SavePatient and UpdatePatient use
                    // with ParseExact, so a value sent back unchanged parses again.
                    objpatientDetail.RegistrationDate = Convert.ToDateTime(dt.Rows[i]["RegistrationDate"]).ToString("dd/MM/yyyy");
                    objpatientDetail.RegistrationTime = dt.Rows[i]["RegistrationTime"].ToString();
                    objpatientDetail.PatientPhoto = dt.Rows[i]["PatientPhoto"].ToString();
                    objpatientDetail.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                }
                return objpatientDetail;

            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return objpatientDetail;
            }
        }

        /// <summary>
        /// Autocomplete source for tests: up to 50 strings of the form Investigation*TestID, for
        /// example "Haemoglobin*17", matched as a substring against Investigationsearch. The
        /// asterisk separates the display text from the test id, which SaveInvestigation later
        /// receives as its ID argument.
        /// </summary>
        [WebMethod]
        public static string[] SearchInvestigation(string InvestigationDetail, string PID, string Gender)
        {
            string res = "";
            List<string> PInvestigationDetail = new List<string>();
            DataTable dt = new DataTable();
            // Escaped before it is placed in quotes in the gender lookup below.
            PID = EscapeSql(PID);
            InvestigationDetail = EscapeSql(InvestigationDetail);
            string PenderId = AlertMessage.Get_details("select GenderID from Patient_PatientDetail with (nolock) where PatientID='" + PID + "'");

            if (PID != "0")
                dt = AlertMessage.FillDataTable("select top 50 * from View_SearchInvestigationDetail with (nolock) where Investigationsearch like'%" + InvestigationDetail + "%'");
            else
                dt = AlertMessage.FillDataTable("select top 50 * from View_SearchInvestigationDetail with (nolock) where Investigationsearch like'%" + InvestigationDetail + "%'");

            if (dt.Rows.Count > 0)
            {
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    // One entry per matching row, in the order the view returns them; no rows
                    // gives an empty array.
                    PInvestigationDetail.Add(string.Format("{0}*{1}", dt.Rows[j]["Investigation"].ToString(), dt.Rows[j]["TestID"].ToString()));
                }
            }
            return PInvestigationDetail.ToArray();
        }

        /// <summary>
        /// Works out the normal (patient-facing) rate for one test. It reads the IsRateList flag of
        /// the TPA sponsor, the doctor and the centre, and uses the first one that is on: TPA
        /// (rate-list Type 2 keyed by TPAID), then doctor (Type 1 keyed by DID), then centre (Type
        /// 0 keyed by CID). If none is on, or no active rate row matches, the result is "0".
        /// Example: TPA flag off and doctor flag on selects the NormalRate row with Type=1,
        /// TypeID=DID, ItemID=ID and PatientTypeID=PCID.
        /// </summary>
        public static string GetPatientTestRate(string ID, string CID, string DID, string PCID, string TPAID)
        {
            
            try
            {
                string Centrestatus = "0";
                string TPAStatus = "0";
                string Doctorstatus = "0";
                string RateValue = "0";

                TPAStatus = AlertMessage.Get_details("select isnull(IsRateList,0) from TPAMaster_TPADetail with (nolock) where TPASponsorID='" + TPAID + "' and Active=1 and Deleted=0");
                // An inactive, deleted or unknown sponsor produces no row. Its empty text is
                // mapped to "False", so it is treated like a sponsor with the flag off. The centre
                // and doctor lookups below do the same.
                TPAStatus = TPAStatus == "" ? "False" : TPAStatus;
                
                Centrestatus = AlertMessage.Get_details("select isnull(IsRateList,0) from Company_CentreDetail with (nolock) where CentreID='" + CID + "' and Active=1 and Deleted=0");
                Centrestatus = Centrestatus == "" ? "False" : Centrestatus;
                
                Doctorstatus = AlertMessage.Get_details("select  isnull(IsRateList,0) from Doctor_DoctorDetail with (nolock) where DoctorID='" + DID + "' and Active=1 and Deleted=0");
                Doctorstatus = Doctorstatus == "" ? "False" : Doctorstatus;
                
                // The comparisons test against the text "False", so a flag read back in any other
                // form, such as "True" or a number, counts as on.
                if (TPAStatus != "False")
                    RateValue = AlertMessage.Get_details("select NormalRate from Rate_MasterRateList with (nolock) where PatientTypeID='" + PCID + "' and  Type=2 and TypeID='" + TPAID + "' and ItemID='" + ID + "' and Active=1 and Deleted=0");
                else if (Doctorstatus != "False")
                    RateValue = AlertMessage.Get_details("select NormalRate from Rate_MasterRateList with (nolock) where PatientTypeID='" + PCID + "' and  Type=1 and TypeID='" + DID + "' and ItemID='" + ID + "' and Active=1 and Deleted=0");
                else if (Centrestatus != "False")
                    RateValue = AlertMessage.Get_details("select NormalRate from Rate_MasterRateList with (nolock) where PatientTypeID='" + PCID + "' and  Type=0 and TypeID='" + CID + "' and ItemID='" + ID + "' and Active=1 and Deleted=0");
                else
                    RateValue = "0";

                // When the chosen list has no rate row the result is empty text, which callers
                // could not convert, so "0" is returned instead.
                if (RateValue == "")
                    return "0";
                return RateValue;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                // Exceptions are logged and rethrown, so SaveInvestigation's own catch also logs
                // them before the web method fails.
                throw;
            }
        }

        /// <summary>
        /// Returns the centre's private rate for a test from the Type 0 rate list for centre CID
        /// and patient category PCID. SaveInvestigation uses it when the centre's account type is
        /// 1. Only the centre flag decides whether the rate is looked up.
        /// </summary>
        public static string GetCentreTestRate(string ID, string CID, string DID, string PCID)
        {
           
            try
            {
                string Centrestatus = "0";
                string Doctorstatus = "0";
                string RateValue = "0";
                Centrestatus = AlertMessage.Get_details("select isnull(IsRateList,0) from Company_CentreDetail with (nolock) where CentreID='" + CID + "' and Active=1 and Deleted=0");
                Doctorstatus = AlertMessage.Get_details("select  isnull(IsRateList,0) from Doctor_DoctorDetail with (nolock) where DoctorID='" + CID + "' and Active=1 and Deleted=0");

                // Unlike GetPatientTestRate, empty text from an inactive or unknown centre is not
                // mapped to "False", so the rate query still runs. If it finds nothing, the empty
                // result becomes "0" below.
                if (Centrestatus != "False")
                    RateValue = AlertMessage.Get_details("select PrivateRate from Rate_MasterRateList with (nolock) where PatientTypeID='" + PCID + "' and  Type=0 and TypeID='" + CID + "' and ItemID='" + ID + "' and Active=1 and Deleted=0");
                else
                    RateValue = "0";

                if (RateValue == "")
                    return "0";
                return RateValue;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                throw;

            }
        }

        /// <summary>
        /// Returns the doctor's private rate from the Type 1 rate list keyed by DID;
        /// SaveInvestigation uses it when the doctor's account post type is 1. Only the doctor's
        /// IsRateList flag decides. Empty text for an inactive or unknown doctor still lets the
        /// rate query run, and a missing rate gives "0".
        /// </summary>
        public static string GetDoctorTestRate(string ID, string CID, string DID, string PCID)
        {           
            try
            {
                string Centrestatus = "0";
                string Doctorstatus = "0";
                string RateValue = "0";
                Centrestatus = AlertMessage.Get_details("select isnull(IsRateList,0) from Company_CentreDetail with (nolock) where CentreID='" + CID + "' and Active=1 and Deleted=0");
                Doctorstatus = AlertMessage.Get_details("select  isnull(IsRateList,0) from Doctor_DoctorDetail with (nolock) where DoctorID='" + DID + "' and Active=1 and Deleted=0");
                if (Doctorstatus != "False")
                    RateValue = AlertMessage.Get_details("select PrivateRate from Rate_MasterRateList with (nolock) where PatientTypeID='" + PCID + "' and  Type=1 and TypeID='" + DID + "' and ItemID='" + ID + "' and Active=1 and Deleted=0");
                else
                    RateValue = "0";

                if (RateValue == "")
                    return "0";
                return RateValue;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns the private rate from the Type 2 (TPA) rate list for sponsor TPAID. The deciding
        /// flag is the sponsor's IsRateList, held here in a variable named Centrestatus. A missing
        /// rate row gives "0".
        /// </summary>
        public static string GetTPASponserTestRate(string ID, string CID, string DID, string PCID, string TPAID)
        {
            
            try
            {
                string Centrestatus = "0";
                string TPAStatus = "0";
                string RateValue = "0";
                
                Centrestatus = AlertMessage.Get_details("select isnull(IsRateList,0) from TPAMaster_TPADetail with (nolock) where TPASponsorID='" + TPAID + "' and Active=1 and Deleted=0");
                
                if (Centrestatus != "False")
                    RateValue = AlertMessage.Get_details("select PrivateRate from Rate_MasterRateList with (nolock) where PatientTypeID='" + PCID + "' and  Type=2 and TypeID='" + TPAID + "' and ItemID='" + ID + "' and Active=1 and Deleted=0");
                else
                    RateValue = "0";

                if (RateValue == "")
                    return "0";
                return RateValue;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Spreads one discount amount evenly over every row of the session test list and records
        /// who authorised it. Example: Discount "300" over three rows gives 100 per row; a row with
        /// net amount 500 gets 100 / 500 × 100 = 20 per cent. Profile component rows are created
        /// with a net amount of 0, so they get an equal share of the amount but 0 per cent. Net
        /// amounts are not reduced here. A non-numeric Discount throws FormatException, which is
        /// logged and rethrown.
        /// </summary>
        [WebMethod]
        public static object DiscountInvestigation(string Discount, int AuthID)
        {
            try
            {
                LabOrderDetailList objbookingOrder = (LabOrderDetailList)HttpContext.Current.Session["TestList"] ?? new LabOrderDetailList();

                // With an empty list nothing is divided, so there is no division by a count of
                // zero. The empty list is still stored and returned.
                if (objbookingOrder.Count > 0)
                {
                    // Decimal division keeps fractions with no rounding: 100 over 3 rows gives
                    // 33.333… per row.
                    decimal sum = Convert.ToDecimal(Discount) / objbookingOrder.Count;
                    for (int i = 0; i < objbookingOrder.Count; i++)
                    {
                        objbookingOrder[i].ItemDiscountAmt = (System.Convert.ToDecimal(sum));
                        // A zero net amount gives 0 per cent instead of dividing by zero.
                        objbookingOrder[i].ItemDiscountPer = objbookingOrder[i].ItemNetAmount == 0 ? 0 : (sum / objbookingOrder[i].ItemNetAmount * 100);
                        objbookingOrder[i].ItemDiscountAuthID = AuthID;
                    }
                }

                // Written back so the next web method, SaveBooking in particular, sees the
                // discounts.
                HttpContext.Current.Session["TestList"] = objbookingOrder;
                return objbookingOrder;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }

        }

        /// <summary>
        /// Adds one test or profile to the session test list and returns the whole list for the
        /// page to redraw. If the test id is already in the list, it returns null and changes
        /// nothing. It reads the test master row and works out the patient rate, the centre's share
        /// and the doctor's share. It then appends either one plain test row, or a profile header
        /// followed by one row per component test. A missing test, centre or doctor row makes a
        /// Rows[0] access throw; the error is logged and rethrown.
        /// </summary>
        [WebMethod]
        public static object SaveInvestigation(string ID, string Quantity, string PID, string CID, string DID, string PCID, string TPAID, Boolean Urgent)
        {
            try
            {
                // Convert.ToInt32 throws for non-numeric ID, which the catch logs and rethrows.
                // The check matches on ItemID, so a test already present as a profile component
                // counts as present. When the login session has lapsed, CheckTestIDExist returns
                // false and the add goes ahead.
                if (CheckTestIDExist(Convert.ToInt32(ID)))
                    return null;

                CID = EscapeSql(CID);
                DID = EscapeSql(DID);
                PCID = EscapeSql(PCID);
                TPAID = EscapeSql(TPAID);

                LabOrderDetailList objbookingOrder = (LabOrderDetailList)HttpContext.Current.Session["TestList"] ?? new LabOrderDetailList();

                // Inserting at maxONum + 1 appends after the last row. The index is advanced
                // inside the profile loop, so components follow the header in query order.
                int maxONum = objbookingOrder.Count - 1;

                //check profile
                DataTable dtTest = AlertMessage.FillDataTable("select * from LabMaster_Test with (nolock) where Active=1 and Deleted=0 and TestID=" + ID + "");

                string TPARatevalue = GetTPASponserTestRate(ID, CID, DID, PCID, TPAID);
                // The patient rate becomes the row's ItemRate. It is also the base for the
                // percentage-based centre and doctor shares below.
                string PatientRatevalue = GetPatientTestRate(ID, CID, DID, PCID, TPAID);

                string CentreRatevalue = "0";
                // The centre must exist and be active, or Rows[0] throws. Its IsAcPost flag
                // decides whether a centre share is worked out at all; when it is off, CentreRate
                // stays "0".
                DataTable dtCenter = AlertMessage.FillDataTable("select * from Company_CentreDetail  with (nolock)  where Active=1 and Deleted=0 and CentreID='" + CID + "'");
                if (Convert.ToBoolean(dtCenter.Rows[0]["IsAcPost"]))
                {
                    // AcType "1" takes the centre share from the centre's private rate list. Any
                    // other type applies AcValue as a percentage of the patient rate: a rate of
                    // 500 with AcValue 20 gives 500 × 20 / 100 = 100.
                    if (dtCenter.Rows[0]["AcType"].ToString() == "1")
                        CentreRatevalue = GetCentreTestRate(ID, CID, DID, PCID);
                    else
                    {
                        // Computed as a double and kept as text until it is converted to decimal
                        // for CentreRate.
                        CentreRatevalue = (Convert.ToDouble(PatientRatevalue) * Convert.ToDouble(dtCenter.Rows[0]["AcValue"]) / 100).ToString();
                    }
                }

                string DoctorRatevalue = "0";
                // Same pattern for the referring doctor: the doctor row must exist and be active,
                // and AccountPost decides whether any doctor share applies.
                DataTable dtDoctor = AlertMessage.FillDataTable("select top 1 * from Doctor_DoctorDetail with (nolock)  where Active=1 and Deleted=0 and DoctorID='" + DID + "'");
                if (Convert.ToBoolean(dtDoctor.Rows[0]["AccountPost"]))
                {
                    // AccountPostType "1" takes the doctor's private rate list. Otherwise the
                    // share comes from a compliment row matching this doctor and the test's group.
                    if (dtDoctor.Rows[0]["AccountPostType"].ToString() == "1")
                        DoctorRatevalue = GetDoctorTestRate(ID, CID, DID, PCID);
                    else
                    {
                        // GroupID comes from the test master row read above, so compliments are
                        // set per test group rather than per test.
                        DataTable dtCompliment = AlertMessage.FillDataTable("select top 1 * from Compliment_ComplimentDetail with (nolock)  where Type='Doctor' and TypeID='" + DID + "' and GroupID='" + dtTest.Rows[0]["GroupID"].ToString() + "' and IsDeleted=0 and IsActive=1");
                        // No compliment row gives 0. A percentage compliment applies to the
                        // patient rate: rate 400 with ComplimentPercentage 10 gives 40. Otherwise
                        // ComplimentRate is used as a fixed amount whatever the rate.
                        if (dtCompliment.Rows.Count == 0)
                            DoctorRatevalue = "0";
                        else if (Convert.ToBoolean(dtCompliment.Rows[0]["IsPercentage"]))
                            DoctorRatevalue = (Convert.ToDouble(PatientRatevalue) * Convert.ToDouble(dtCompliment.Rows[0]["ComplimentPercentage"]) / 100).ToString();
                        else
                            DoctorRatevalue = dtCompliment.Rows[0]["ComplimentRate"].ToString();
                    }
                }

                // A plain test produces a single row that carries its own price. Within this
                // branch the ProfileInfo label comes out as "Test".
                if (!Convert.ToBoolean(dtTest.Rows[0]["IsProfile"]))
                {
                    LabOrderDetail objtest = new LabOrderDetail();
                    objtest.TestCode = (dtTest.Rows[0]["TestCode"].ToString());
                    objtest.TestName = (dtTest.Rows[0]["TestName"].ToString());

                    if (!Convert.ToBoolean(dtTest.Rows[0]["IsProfile"]))
                        objtest.ProfileInfo = "Test";
                    else
                        objtest.ProfileInfo = "Profile";

                    // IsProfile false with ProfileID 0 marks a standalone test, which DeleteRow
                    // may remove on its own.
                    objtest.IsProfile = false;
                    objtest.ProfileID = (0);
                    objtest.IsUrgent = (Urgent);
                    objtest.ItemID = (Convert.ToInt32(ID));
                    // The delivery date defaults to today as dd/MM/yyyy, the pattern
                    // UpdateBookingDetail parses with ParseExact.
                    objtest.DeliveryDate = System.DateTime.Now.ToString("dd/MM/yyyy");
                    objtest.PrescDoctorID = (Convert.ToInt32(DID));
                    objtest.CondDoctorID = (0);
                    // An empty patient rate is read as 0.
                    objtest.ItemRate = (Convert.ToDecimal(PatientRatevalue == "" ? "0" : PatientRatevalue));
                    objtest.ItemQty = (Convert.ToInt32(Quantity));
                    // Quantity times rate: 2 × 350 = 700. The net amount is set to the same
                    // product because discount and tax start at zero; DiscountInvestigation later
                    // fills in only the discount fields.
                    objtest.ItemTotalAmount = (objtest.ItemQty * (objtest.ItemRate));
                    objtest.ItemDiscountPer = (0);
                    objtest.ItemDiscountAmt = (0);
                    objtest.ItemDiscountAuthID = (0);
                    objtest.ItemTaxAmount = (0);
                    // Centre and doctor shares are stored per row so that UpdateBookingDetail and
                    // CheckCreditAmount can total them for the whole booking.
                    objtest.CentreRate = (Convert.ToDecimal(CentreRatevalue == "" ? "0" : CentreRatevalue));
                    objtest.DoctorRate = (Convert.ToDecimal(DoctorRatevalue == "" ? "0" : DoctorRatevalue));
                    objtest.CGST = (0);
                    objtest.SGST = (0);
                    objtest.IGST = (0);
                    objtest.IGSTAmt = (0);
                    objtest.CGSTAmt = (0);
                    objtest.SGSTAmt = (0);
                    objtest.ItemNetAmount = (objtest.ItemQty * objtest.ItemRate);
                    objtest.Remark = (""); 
                    objtest.Active = (true);
                    objtest.LISActive = (false);
                    objbookingOrder.Insert(maxONum + 1, objtest);
                }
                // A profile first gets a header row that carries the full profile price and the
                // centre and doctor shares.
                if (Convert.ToBoolean(dtTest.Rows[0]["IsProfile"]))
                {
                    LabOrderDetail objtest = new LabOrderDetail();
                    objtest.TestCode = (dtTest.Rows[0]["TestCode"].ToString());
                    objtest.TestName = (dtTest.Rows[0]["TestName"].ToString());

                    if (!Convert.ToBoolean(dtTest.Rows[0]["IsProfile"]))
                        objtest.ProfileInfo = "Test";
                    else
                        objtest.ProfileInfo = "Profile";

                    // IsProfile true together with ProfileID 0 marks this row as a profile header.
                    // DeleteRow relies on that pair to remove the header along with all its
                    // components.
                    objtest.IsProfile = (true);
                    objtest.ProfileID = (0);
                    objtest.IsUrgent = (Urgent);
                    objtest.ItemID = (Convert.ToInt32(ID));
                    objtest.DeliveryDate = System.DateTime.Now.ToString("dd/MM/yyyy");
                    objtest.PrescDoctorID = (Convert.ToInt32(DID));
                    objtest.CondDoctorID = (0);
                    objtest.ItemRate = (Convert.ToDecimal(PatientRatevalue == "" ? "0" : PatientRatevalue));
                    objtest.ItemQty = (Convert.ToInt32(Quantity));
                    objtest.ItemTotalAmount = (objtest.ItemQty * objtest.ItemRate);
                    objtest.ItemDiscountPer = (0);
                    objtest.ItemDiscountAmt = (0);
                    objtest.ItemDiscountAuthID = (0);
                    objtest.ItemTaxAmount = (0);
                    objtest.CentreRate = (Convert.ToDecimal(CentreRatevalue == "" ? "0" : CentreRatevalue));
                    objtest.DoctorRate = (Convert.ToDecimal(DoctorRatevalue == "" ? "0" : DoctorRatevalue));
                    objtest.CGST = (0);
                    objtest.SGST = (0);
                    objtest.IGST = (0);
                    objtest.IGSTAmt = (0);
                    objtest.CGSTAmt = (0);
                    objtest.SGSTAmt = (0);
                    objtest.ItemNetAmount = (objtest.ItemQty * objtest.ItemRate);
                    objtest.Remark = ("");                   
                    objtest.Active = (true);
                    objtest.LISActive = (false);
                    objbookingOrder.Insert(maxONum + 1, objtest);
                }

                // Then one row is added per component test from View_ProfileBooking. Example:
                // profile 90 with components 11 and 12 leaves the list ending in 90 (header), 11
                // and 12, both carrying ProfileID 90.
                if (Convert.ToBoolean(dtTest.Rows[0]["IsProfile"]))
                {
                    DataTable dtprofilebk = AlertMessage.FillDataTable("select * from View_ProfileBooking with (nolock) where ProfileTestID=" + ID + "");

                    for (int i = 0; i < dtprofilebk.Rows.Count; i++)
                    {
                        LabOrderDetail objtest = new LabOrderDetail();
                        objtest.TestCode = (dtprofilebk.Rows[i]["TestCode"].ToString());
                        objtest.TestName = (dtprofilebk.Rows[i]["TestName"].ToString());

                        if (!Convert.ToBoolean(dtTest.Rows[0]["IsProfile"]))
                            objtest.ProfileInfo = "Test";
                        else
                            objtest.ProfileInfo = "Profile";

                        objtest.IsProfile = (true);
                        // ProfileID links the component to its header's ItemID. removeothertest
                        // uses it to drop components, and DeleteRow refuses to delete a row with a
                        // non-zero ProfileID on its own.
                        objtest.ProfileID = (Convert.ToInt32(ID));
                        objtest.IsUrgent = (Urgent);
                        objtest.ItemID = (Convert.ToInt32(dtprofilebk.Rows[i]["TestID"].ToString()));
                        objtest.DeliveryDate = System.DateTime.Now.ToString("dd/MM/yyyy");
                        objtest.PrescDoctorID = (Convert.ToInt32(DID));
                        objtest.CondDoctorID = (0);
                        // Components carry zero rate, zero shares and so zero totals, so the
                        // profile is charged once, through its header.
                        objtest.ItemRate = (Convert.ToDecimal("0"));
                        // Components take the same quantity as the header.
                        objtest.ItemQty = (Convert.ToInt32(Quantity));
                        objtest.ItemTotalAmount = (objtest.ItemQty * objtest.ItemRate);
                        objtest.ItemDiscountPer = (0);
                        objtest.ItemDiscountAmt = (0);
                        objtest.ItemDiscountAuthID = (0);
                        objtest.ItemTaxAmount = (0);
                        objtest.CentreRate = (Convert.ToDecimal("0"));
                        objtest.DoctorRate = (Convert.ToDecimal("0"));
                        objtest.CGST = (0);
                        objtest.SGST = (0);
                        objtest.IGST = (0);
                        objtest.IGSTAmt = (0);
                        objtest.CGSTAmt = (0);
                        objtest.SGSTAmt = (0);
                        objtest.ItemNetAmount = (objtest.ItemQty * objtest.ItemRate);
                        objtest.Remark = (""); 
                        objtest.Active = (true);
                        objtest.LISActive = (false);
                        objbookingOrder.Insert(maxONum + 1, objtest);
                        // Moves the insertion point so the next component lands after this one.
                        maxONum++;
                    }
                }

                // Storing the list back in session is what keeps the addition between web method
                // calls.
                HttpContext.Current.Session["TestList"] = objbookingOrder;
                return objbookingOrder;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Supplies the items for the page's drop-down lists, chosen by the client control name in
        /// BindFor. Each branch puts a placeholder with id 0 first. Code is a head code for the
        /// head-list controls and a centre id for the doctor and client lists; the other branches
        /// ignore it. An unrecognised BindFor, an expired session or any error returns null.
        /// </summary>
        [WebMethod]
        public static object BindComboBox(string BindFor, string Code)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            try
            {
                Code = EscapeSql(Code);

                // These nine controls share one source, View_HeadDetail, and differ only in the
                // head code the caller sends.
                if (BindFor == "ddlextraby" || BindFor == "ddltitle" || BindFor == "ddldiscountby" || BindFor == "ddlcardmachine" || BindFor == "ddlpaymode" || BindFor == "ddlewallettype" || BindFor == "ddlchequebank" || BindFor == "ddlcardbank" || BindFor == "ddlpatientcategory")
                {
                    HeadDetailList HeadDetailLists = new HeadDetailList();

                    string str = "select * from View_HeadDetail with (nolock) where HeadCode='" + Code + "'";
                    DataTable dt1 = AlertMessage.FillDataTable(str);

                    for (int k = 0; k < dt1.Rows.Count; k++)
                    {
                        HeadDetail objHeadDetail = new HeadDetail();
                        objHeadDetail.HeadDetailID = Convert.ToInt32(dt1.Rows[k]["HeadDetailID"]);
                        objHeadDetail.HeadDetailName = (dt1.Rows[k]["HeadDetailName"].ToString());
                        HeadDetailLists.Add(objHeadDetail);
                    }

                    // The placeholder with id 0 goes to the top, so the client can treat 0 as
                    // "nothing chosen".
                    HeadDetail HeadDetailList = new HeadDetail();
                    HeadDetailList.HeadDetailID = 0;
                    HeadDetailList.HeadDetailName = "Choose";
                    HeadDetailLists.Insert(0, HeadDetailList);
                    return HeadDetailLists;                  
                }
                else if (BindFor == "ddlsampleBoy")
                {
                    UserInfoList UserInfoLists = new UserInfoList();

                    // Sample collectors come from a view, limited to rows whose DoctorID is not 0.
                    string str = "select * from View_SampleBoyDetail with (nolock) where DoctorID<>0";
                    DataTable dt1 = AlertMessage.FillDataTable(str);

                    for (int k = 0; k < dt1.Rows.Count; k++)
                    {
                        UserInfo objUserInfo = new UserInfo();
                        objUserInfo.UserName = (dt1.Rows[k]["UserName"].ToString());
                        objUserInfo.UserID = Convert.ToInt32(dt1.Rows[k]["UserID"]);
                        UserInfoLists.Add(objUserInfo);
                    }

                    UserInfo UserInfoList = new UserInfo();
                    UserInfoList.UserName = "choose";
                    UserInfoList.UserID = 0;
                    UserInfoLists.Insert(0, UserInfoList);
                    return UserInfoLists;                    
                }
                else if (BindFor == "ddlcreditor")
                {
                    UserInfoList UserInfoLists = new UserInfoList();

                    // Creditors are all active, non-deleted users.
                    string str = "select * from User_UserDetail with (nolock) where Active='1' and Deleted=0";
                    DataTable dt1 = AlertMessage.FillDataTable(str);

                    for (int k = 0; k < dt1.Rows.Count; k++)
                    {
                        UserInfo objUserInfo = new UserInfo();
                        objUserInfo.UserName = (dt1.Rows[k]["UserName"].ToString());
                        objUserInfo.UserID = Convert.ToInt32(dt1.Rows[k]["UserID"]);
                        UserInfoLists.Add(objUserInfo);
                    }

                    UserInfo UserInfoList = new UserInfo();
                    UserInfoList.UserName = "choose";
                    UserInfoList.UserID = 0;
                    UserInfoLists.Insert(0, UserInfoList);
                   
                    return UserInfoLists;                   
                }
                else if (BindFor == "ddldoctor")
                {
                    ConsutantDetailList ConsutantDetailListList = new ConsutantDetailList();

                    // Lists the non-reporting doctors of the given centre, plus those with
                    // CentreID 0, which appear for every centre.
                    string str = "select * from Doctor_DoctorDetail with (nolock) where IsReporting=0 and (CentreID='" + Code + "' or CentreID=0) and Active='1' and Deleted=0";
                    DataTable dt1 = AlertMessage.FillDataTable(str);

                    for (int k = 0; k < dt1.Rows.Count; k++)
                    {
                        ConsutantDetail objConsutantDetail = new ConsutantDetail();
                        // Shown as "DoctorCode |DoctorName" so doctors with the same name can be
                        // told apart by code.
                        objConsutantDetail.DoctorName = (dt1.Rows[k]["DoctorCode"].ToString() + " |" + dt1.Rows[k]["DoctorName"].ToString());
                        objConsutantDetail.DoctorID = Convert.ToInt32(dt1.Rows[k]["DoctorID"]);
                        ConsutantDetailListList.Add(objConsutantDetail);

                    }

                    ConsutantDetail ConsutantDetailList = new ConsutantDetail();
                    ConsutantDetailList.DoctorName = "Choose";
                    ConsutantDetailList.DoctorID = 0;
                    ConsutantDetailListList.Insert(0, ConsutantDetailList);
                   
                    return ConsutantDetailListList;                  
                }
                else if (BindFor == "ddlcentre")
                {
                    CentreInfoDetailList CentreInfoDetailLists = new CentreInfoDetailList();

                    // Offers only centres where the user holds an active permission, the same
                    // filter SearchPatient and GetBookingPatientDetail use.
                    string str = "select * from Company_CentreDetail with (nolock) where CentreID in (select CentreID from Company_CentrePermissionDetail where UserID='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "' and Status=1) and  Active=1 and Deleted=0";
                    DataTable dt1 = AlertMessage.FillDataTable(str);

                    for (int k = 0; k < dt1.Rows.Count; k++)
                    {
                        CentreInfoDetail objCentreInfoDetail = new CentreInfoDetail();
                        objCentreInfoDetail.CentreID = Convert.ToInt32(dt1.Rows[k]["CentreID"]);
                        objCentreInfoDetail.CentreName = dt1.Rows[k]["CentreName"].ToString();
                        CentreInfoDetailLists.Add(objCentreInfoDetail);
                    }
                    CentreInfoDetail CentreInfoDetailList = new CentreInfoDetail();
                    CentreInfoDetailList.CentreID = 0;
                    CentreInfoDetailList.CentreName = "choose";
                    CentreInfoDetailLists.Insert(0, CentreInfoDetailList);
                 
                    return CentreInfoDetailLists;                   
                }
                else if (BindFor == "ddltpasponser")
                {
                    TPADetailSponserList TPADetailSponserLists = new TPADetailSponserList();
                    string str = "select * from TPAMaster_TPADetail with (nolock) where Active='1' and Deleted=0";
                    DataTable dt1 = AlertMessage.FillDataTable(str);

                    for (int k = 0; k < dt1.Rows.Count; k++)
                    {
                        TPADetailSponser objTPADetailSponser = new TPADetailSponser();
                        objTPADetailSponser.SponsorName = dt1.Rows[k]["SponsorName"].ToString();
                        objTPADetailSponser.TPASponsorID = Convert.ToInt32(dt1.Rows[k]["TPASponsorID"]);
                        TPADetailSponserLists.Add(objTPADetailSponser);
                    }

                    TPADetailSponser TPADetailSponserList = new TPADetailSponser();
                    TPADetailSponserList.TPASponsorID = 0;
                    TPADetailSponserList.SponsorName = "choose";
                    TPADetailSponserLists.Insert(0, TPADetailSponserList);
                   
                    return TPADetailSponserLists;                   
                }
                else if (BindFor == "ddlclient")
                {
                    ClientInfoDetailList ClientInfoDetailLists = new ClientInfoDetailList();

                    // Clients belong to one centre, given in Code.
                    string str = "select * from Company_ClientDetail with (nolock) where CentreID='" + Code + "' and IsActive='1' and IsDeleted=0";
                    DataTable dt1 = AlertMessage.FillDataTable(str);

                    for (int k = 0; k < dt1.Rows.Count; k++)
                    {
                        ClientInfoDetail objClientInfoDetail = new ClientInfoDetail();
                        objClientInfoDetail.ClientName = dt1.Rows[k]["ClientName"].ToString();
                        objClientInfoDetail.ClientID = Convert.ToInt32(dt1.Rows[k]["ClientID"]);
                        ClientInfoDetailLists.Add(objClientInfoDetail);
                    }

                    ClientInfoDetail ClientInfoDetailList = new ClientInfoDetail();
                    ClientInfoDetailList.ClientName = "Choose";
                    ClientInfoDetailList.ClientID = 0;
                    ClientInfoDetailLists.Insert(0, ClientInfoDetailList);
                    
                    return ClientInfoDetailLists;                   
                }
                return null;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Removes one row from the session test list by its position; an empty list returns "0". A
        /// profile header (IsProfile true, ProfileID 0) is removed together with all rows whose
        /// ProfileID equals its ItemID. A standalone test is removed alone. A profile component is
        /// refused with a message and the session is left as it was. An index outside the list
        /// throws from the list indexer, outside any try block. Example: rows A, P90, C11, C12,
        /// with C11 and C12 under profile 90; deleting index 1 leaves only A.
        /// </summary>
        [WebMethod]
        public static object DeleteRow(int RowIndex)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            LabOrderDetailList objbookingOrder = (LabOrderDetailList)HttpContext.Current.Session["TestList"] ?? new LabOrderDetailList();

            if (objbookingOrder.Count < 1)
                return "0";
            else
            {
                if (objbookingOrder[RowIndex].IsProfile == true && objbookingOrder[RowIndex].ProfileID == 0)
                {
                    // The profile id is read before RemoveAt, because after removal the index
                    // points at the next row.
                    int pid = objbookingOrder[RowIndex].ItemID;
                    objbookingOrder.RemoveAt(RowIndex);
                    // Called after the header is gone, so the scan finds only its components.
                    objbookingOrder = removeothertest(pid, objbookingOrder);
                }
                else if (objbookingOrder[RowIndex].IsProfile == false && objbookingOrder[RowIndex].ProfileID == 0)
                    objbookingOrder.RemoveAt(RowIndex);
                else
                    return "Profile Not Allow To Delete";

            }
            // Written back so the next call, and SaveBooking, see the removal.
            HttpContext.Current.Session["TestList"] = objbookingOrder;
            return objbookingOrder;
        }

        /// <summary>
        /// Removes every row whose ProfileID equals the given profile id and returns the list.
        /// ObjList is set to objlist, so the caller's list is changed in place and the same
        /// instance is returned; the newly created list is discarded at once. On an error the list
        /// is returned as it stands.
        /// </summary>
        public static LabOrderDetailList removeothertest(int ProfileID, LabOrderDetailList objlist)
        {
            try
            {
                LabOrderDetailList ObjList = new LabOrderDetailList();

                ObjList = objlist;
                int i = 0;
                // The index advances only when a row is kept, because RemoveAt shifts the next row
                // into the current slot. Example: rows with ProfileIDs 90, 90 and 0, removing
                // profile 90. i stays 0 while two rows are removed, then the 0 row is kept, i
                // becomes 1 and the loop ends.
                while (i < objlist.Count)
                {
                    if (objlist[i].ProfileID == ProfileID)
                        ObjList.RemoveAt(i);
                    else
                        i++;
                }
                return ObjList;
            }
            catch (Exception)
            {
                return objlist;
            }
        }

        /// <summary>
        /// True when any row of the session test list already has this ItemID, profile components
        /// included. Returns false when the login session has lapsed, and false for an empty or
        /// absent list.
        /// </summary>
        [WebMethod]
        public static bool CheckTestIDExist(int TestID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return false;

            bool res = false;
            LabOrderDetailList objbookingOrder = (LabOrderDetailList)HttpContext.Current.Session["TestList"] ?? new LabOrderDetailList();
            res = objbookingOrder.Any(w => w.ItemID == TestID);
            return res;
        }

        /// <summary>
        /// Saves the edited booking. It checks the login session and the page right: P_Save for
        /// BillID 0, P_Update otherwise. It builds a booking object from the client's bill and
        /// receipt data plus the session test list, and writes it through UpdateBookingDetail. On
        /// success MessageID is 2 and the follow-up steps run: company account entry, coupon use,
        /// optional automatic sample collection, then SMS and mail. A missing right returns an
        /// empty result; a failed update or any exception gives MessageID 0.
        /// </summary>
        [WebMethod]
        public static object SaveBooking(PatientDetail pobj, PatientRecordDetail objr, LabOrderBooking bobj, LabOrderReceipt robj, string CouponCode)
        {
            MessageDetail res = new MessageDetail();
           
            try
            {
                if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                    return null;
                if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/PathologyWorking/PatientBookingModify.aspx", bobj.BillID == 0 ? "P_Save" : "P_Update"))
                    return res;

                LabOrderBookingDetail obj = new LabOrderBookingDetail();
                // The saved rows are the ones held in session, not rows sent by the client; only
                // the bill header and receipt come from the request.
                LabOrderDetailList objbookingOrder = (LabOrderDetailList)HttpContext.Current.Session["TestList"] ?? new LabOrderDetailList();
                obj.objbookingOrder = objbookingOrder;
                // TestList joins the test codes of all rows, components included, with commas:
                // codes CBC and LFT give "CBC,LFT". The trims remove commas left at either end by
                // empty codes: "" and "CBC" give ",CBC", which becomes "CBC".
                bobj.TestList = (String.Join(",", objbookingOrder.Select(c => c.TestCode).ToList()).TrimEnd(',').TrimStart(','));
                obj.objbooking = bobj;
                obj.objReceipt = robj;

                // The patient's DoctorID is stored on the bill as the referring doctor.
                // UpdateBookingDetail returns the bill id as text, or "0" on failure.
                res.MessageName = UpdateBookingDetail(obj,pobj.DoctorID);
                if (res.MessageName == "0")
                {
                    res.MessageID = 0;
                    return res;
                }


                // Set only after the update has succeeded.
                res.MessageID = 2;
               
                // The bill already exists, so its id is known before saving and is reused for
                // every follow-up step.
                var BID = bobj.BillID;
               
                
             
                // Runs as a separate database call after UpdateBookingDetail has executed its
                // queries, so it does not affect the saved bill. SaveBooking reports success
                // whatever this call returns.
                AddCompanyAccount(obj.objReceipt.PayableAmount, Convert.ToInt32(BID));

                // An empty coupon code skips this step. Otherwise the coupon is marked used and
                // tied to this bill and the current user; CheckCouponCode is the method that
                // validates a code beforehand.
                if (CouponCode != "")
                {
                    string st = "";
                    var str = "update Coupon_CouponDetail set IsUsed=1, RefID='" + BID + "' ,UsedBy=" + Common.GlobalProperties.UserLogin.UserID.ToString() + " where CouponCode='" + EscapeSql(CouponCode) + "'";
                    AlertMessage.Insert(str, out st);
                 
                }

                Boolean isautocolsample = false;

                // The AMSC setting turns on automatic sample collection. The filter already
                // requires Active, so the flag ends true exactly when at least one such setting
                // exists.
                IEnumerable<SettingInfo> Filtersetting = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "AMSC" && o.Active);
                foreach (var item in Filtersetting)
                    isautocolsample = item.Active;

                 // MessageName holds the bill id text returned by UpdateBookingDetail, so it
                 // converts back to the bill id.
                 if (isautocolsample)
                    AutomaticSampleCollect(Convert.ToInt32(res.MessageName));
              
                #region sms
              
                // Notifications use the patient's centre and doctor from the request. SendSMS and
                // SendMail each catch their own errors, so a failing notification does not turn
                // the result into a failure.
                SendSMS(Convert.ToInt32(BID), pobj.CentreID,pobj.DoctorID);
                #endregion sms

                #region mail
                SendMail(Convert.ToInt32(BID), pobj.CentreID, pobj.DoctorID);              
                #endregion mail
                return res;
            }
            catch (Exception ex)
            {
                res.MessageID = 0;
                
                Common.GlobalMethods.WriteError(ex.Message);
               
                return res;
            }
        }

        /// <summary>
        /// Builds an ordered list of stored-procedure calls for one booking and passes it to a
        /// single ExecuteNonQuery. The list holds the bill header, one call per order row, an
        /// order-update call, the receipt, the company cut and the debit voucher. Order rows with
        /// OrderID 0 are inserted, others updated. Returns the bill id as text, or "0" after
        /// logging any exception. A date that fails ParseExact throws while the list is still being
        /// built, so in that case nothing is executed.
        /// </summary>
        private static string UpdateBookingDetail(LabOrderBookingDetail obj, int DoctorID)
        {
            try
            {
                Database.Common.TransactionQueryList tqry = new Database.Common.TransactionQueryList();

                int pt = 0;

                //Bill_BillDetail
                TransactionQuery bqry = new TransactionQuery();
                bqry.ProcedureName = "Pro_Bill_BillDetail";
                bqry.SQLParameters.Add(new SQLParameter("@BillID", obj.objbooking.BillID));
                bqry.SQLParameters.Add(new SQLParameter("@RefID", obj.objbooking.RefID));                
                bqry.SQLParameters.Add(new SQLParameter("@BillType", obj.objbooking.BillType));
                bqry.SQLParameters.Add(new SQLParameter("@CreditorID", obj.objbooking.CreditorID));
                bqry.SQLParameters.Add(new SQLParameter("@BillNo", obj.objbooking.BillNo));
                bqry.SQLParameters.Add(new SQLParameter("@TestList", obj.objbooking.TestList));
                // Client dates must match dd/MM/yyyy exactly: two-digit day and month, four-digit
                // year. Any other shape throws.
                bqry.SQLParameters.Add(new SQLParameter("@BillOpenDate", System.DateTime.ParseExact(obj.objbooking.BillOpenDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                bqry.SQLParameters.Add(new SQLParameter("@BillAmount", obj.objbooking.BillAmount));
                bqry.SQLParameters.Add(new SQLParameter("@DiscountAmount", obj.objbooking.DiscountAmount));
                bqry.SQLParameters.Add(new SQLParameter("@TaxAmount", obj.objbooking.TaxAmount));
                bqry.SQLParameters.Add(new SQLParameter("@NetAmount", obj.objbooking.NetAmount));
                bqry.SQLParameters.Add(new SQLParameter("@BillStatus", obj.objbooking.BillStatus));
                bqry.SQLParameters.Add(new SQLParameter("@DischargeNo", obj.objbooking.DischargeNo));
                // The centre and doctor amounts total the per-row shares set by SaveInvestigation:
                // centre rates 100, 60 and 0 give 160. The centre total is reused below as the
                // voucher amount.
                decimal CentreRateSum = obj.objbookingOrder.Sum(item => item.CentreRate);
                decimal DoctorRateSum = obj.objbookingOrder.Sum(item => item.DoctorRate);
                bqry.SQLParameters.Add(new SQLParameter("@CentreAmount", CentreRateSum));
                bqry.SQLParameters.Add(new SQLParameter("@DoctorAmount", DoctorRateSum));
                bqry.SQLParameters.Add(new SQLParameter("@CentreID", obj.objbooking.CentreID));
                bqry.SQLParameters.Add(new SQLParameter("@RefDoctorID", DoctorID));
                bqry.SQLParameters.Add(new SQLParameter("@DiscountBy", obj.objbooking.DiscountBy));
                bqry.SQLParameters.Add(new SQLParameter("@ExtraBy", obj.objbooking.ExtraBy));
                bqry.SQLParameters.Add(new SQLParameter("@ClientID", obj.objbooking.ClientID));               
                bqry.SQLParameters.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                bqry.SQLParameters.Add(new SQLParameter("@Action", "U"));
                tqry.Add(bqry);

                //Bill_OrderDetail
                for (int i = 0; i < obj.objbookingOrder.Count; i++)
                {
                    // Rows with no item id are not written.
                    if (obj.objbookingOrder[i].ItemID > 0)
                    {
                        TransactionQuery oqry = new TransactionQuery();
                        oqry.ProcedureName = "Pro_Bill_OrderDetail";

                        oqry.SQLParameters.Add(new SQLParameter("@OrderID", obj.objbookingOrder[i].OrderID));
                        oqry.SQLParameters.Add(new SQLParameter("@BillID", obj.objbooking.BillID));
                        // An existing row keeps the OrderNo loaded by GetBookingObject. Rows built
                        // by SaveInvestigation never set OrderNo and send whatever default value
                        // the row holds.
                        oqry.SQLParameters.Add(new SQLParameter("@OrderNo", obj.objbookingOrder[i].OrderNo));
                        oqry.SQLParameters.Add(new SQLParameter("@CentreID", obj.objbooking.CentreID));
                        oqry.SQLParameters.Add(new SQLParameter("@IsProfile", obj.objbookingOrder[i].IsProfile));
                        oqry.SQLParameters.Add(new SQLParameter("@ProfileID", obj.objbookingOrder[i].ProfileID));
                        oqry.SQLParameters.Add(new SQLParameter("@IsUrgent", obj.objbookingOrder[i].IsUrgent));
                        oqry.SQLParameters.Add(new SQLParameter("@ItemID", obj.objbookingOrder[i].ItemID));
                        oqry.SQLParameters.Add(new SQLParameter("@DeliveryDate", System.DateTime.ParseExact(obj.objbookingOrder[i].DeliveryDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                        oqry.SQLParameters.Add(new SQLParameter("@PrescDoctorID", obj.objbookingOrder[i].PrescDoctorID));
                        oqry.SQLParameters.Add(new SQLParameter("@CondDoctorID", obj.objbookingOrder[i].CondDoctorID));
                        oqry.SQLParameters.Add(new SQLParameter("@ItemRate", obj.objbookingOrder[i].ItemRate));
                        oqry.SQLParameters.Add(new SQLParameter("@ItemQty", obj.objbookingOrder[i].ItemQty));
                        oqry.SQLParameters.Add(new SQLParameter("@ItemTotalAmount", obj.objbookingOrder[i].ItemTotalAmount));
                        oqry.SQLParameters.Add(new SQLParameter("@ItemDiscountPer", obj.objbookingOrder[i].ItemDiscountPer));
                        oqry.SQLParameters.Add(new SQLParameter("@ItemDiscountAmt", obj.objbookingOrder[i].ItemDiscountAmt));
                        oqry.SQLParameters.Add(new SQLParameter("@ItemDiscountAuthID", obj.objbookingOrder[i].ItemDiscountAuthID));
                        oqry.SQLParameters.Add(new SQLParameter("@ItemTaxAmount", obj.objbookingOrder[i].ItemTaxAmount));
                        oqry.SQLParameters.Add(new SQLParameter("@CGST", obj.objbookingOrder[i].CGST));
                        oqry.SQLParameters.Add(new SQLParameter("@SGST", obj.objbookingOrder[i].SGST));
                        oqry.SQLParameters.Add(new SQLParameter("@IGST", obj.objbookingOrder[i].IGST));
                        oqry.SQLParameters.Add(new SQLParameter("@IGSTAmt", obj.objbookingOrder[i].IGSTAmt));
                        oqry.SQLParameters.Add(new SQLParameter("@CGSTAmt", obj.objbookingOrder[i].CGSTAmt));
                        oqry.SQLParameters.Add(new SQLParameter("@SGSTAmt", obj.objbookingOrder[i].SGSTAmt));
                        oqry.SQLParameters.Add(new SQLParameter("@ItemNetAmount", obj.objbookingOrder[i].ItemNetAmount));
                        oqry.SQLParameters.Add(new SQLParameter("@Remark", obj.objbookingOrder[i].Remark));                       
                        oqry.SQLParameters.Add(new SQLParameter("@Active", obj.objbookingOrder[i].Active));                       
                        oqry.SQLParameters.Add(new SQLParameter("@LISActive", obj.objbookingOrder[i].LISActive));
                        oqry.SQLParameters.Add(new SQLParameter("@CentreRate", obj.objbookingOrder[i].CentreRate));
                        oqry.SQLParameters.Add(new SQLParameter("@DoctorRate", obj.objbookingOrder[i].DoctorRate));
                        oqry.SQLParameters.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));

                        // Rows built by SaveInvestigation never set OrderID, so they are sent as
                        // inserts when that default is 0. Rows loaded by GetBookingObject carry
                        // their stored id and are sent as updates.
                        if (obj.objbookingOrder[i].OrderID == 0)
                            oqry.SQLParameters.Add(new SQLParameter("@Action", "I"));
                        else
                            oqry.SQLParameters.Add(new SQLParameter("@Action", "U"));
                        tqry.Add(oqry);


                    }
                }

                //Bill_OrderUpdateDetail
                TransactionQuery ouqry = new TransactionQuery();
                // Added after every order call, so in list order it runs once all order rows are
                // written. It is keyed only by bill and login.
                ouqry.ProcedureName = "Pro_Bill_OrderUpdateDetail";
                ouqry.SQLParameters.Add(new SQLParameter("@BillID", obj.objbooking.BillID));
                ouqry.SQLParameters.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));              
                tqry.Add(ouqry);

                //Bill_ReceiptDetail
                TransactionQuery rqry = new TransactionQuery();
                rqry.ProcedureName = "Pro_Bill_ReceiptDetail";

                // The receipt is updated in place, by the ReceiptID the client sends.
                rqry.SQLParameters.Add(new SQLParameter("@ReceiptID", obj.objReceipt.ReceiptID));
                rqry.SQLParameters.Add(new SQLParameter("@BillID", obj.objbooking.BillID));
                rqry.SQLParameters.Add(new SQLParameter("@PayableAmount", obj.objReceipt.PayableAmount));
                rqry.SQLParameters.Add(new SQLParameter("@PaidAmount", obj.objReceipt.PaidAmount));
                rqry.SQLParameters.Add(new SQLParameter("@Paymode", obj.objReceipt.Paymode));
                rqry.SQLParameters.Add(new SQLParameter("@ReceiptType", obj.objReceipt.ReceiptType));
                rqry.SQLParameters.Add(new SQLParameter("@ReceiptNo", obj.objReceipt.ReceiptNo));
                // All four dates (receipt, card, cheque, e-wallet) are parsed whatever the pay
                // mode. The client must send a valid dd/MM/yyyy string for each, even for modes
                // that were not used.
                rqry.SQLParameters.Add(new SQLParameter("@ReceiptDate", System.DateTime.ParseExact(obj.objReceipt.ReceiptDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                rqry.SQLParameters.Add(new SQLParameter("@SlipNo", obj.objReceipt.SlipNo));
                rqry.SQLParameters.Add(new SQLParameter("@IsCash", obj.objReceipt.IsCash));
                rqry.SQLParameters.Add(new SQLParameter("@IsCard", obj.objReceipt.IsCard));
                rqry.SQLParameters.Add(new SQLParameter("@IsCheque", obj.objReceipt.IsCheque));
                rqry.SQLParameters.Add(new SQLParameter("@IsEwallet", obj.objReceipt.IsEwallet));
                rqry.SQLParameters.Add(new SQLParameter("@CashAmount", obj.objReceipt.CashAmount));
                rqry.SQLParameters.Add(new SQLParameter("@CardAmount", obj.objReceipt.CardAmount));
                rqry.SQLParameters.Add(new SQLParameter("@CardNumber", obj.objReceipt.CardNumber));
                rqry.SQLParameters.Add(new SQLParameter("@CardHolderName", obj.objReceipt.CardHolderName));
                rqry.SQLParameters.Add(new SQLParameter("@CardTransactionNo", obj.objReceipt.CardTransactionNo));
                rqry.SQLParameters.Add(new SQLParameter("@CardDate", System.DateTime.ParseExact(obj.objReceipt.CardDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                rqry.SQLParameters.Add(new SQLParameter("@CardBankID", obj.objReceipt.CardBankID));
                rqry.SQLParameters.Add(new SQLParameter("@MachineID", obj.objReceipt.MachineID));
                rqry.SQLParameters.Add(new SQLParameter("@ChequeAmount", obj.objReceipt.ChequeAmount));
                rqry.SQLParameters.Add(new SQLParameter("@ChequeNumber", obj.objReceipt.ChequeNumber));
                rqry.SQLParameters.Add(new SQLParameter("@ChequeHolderName", obj.objReceipt.ChequeHolderName));
                rqry.SQLParameters.Add(new SQLParameter("@ChequeBankID", obj.objReceipt.ChequeBankID));
                rqry.SQLParameters.Add(new SQLParameter("@ChequeDate", System.DateTime.ParseExact(obj.objReceipt.ChequeDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                rqry.SQLParameters.Add(new SQLParameter("@EwalletAmount", obj.objReceipt.EwalletAmount));
                rqry.SQLParameters.Add(new SQLParameter("@EwalletTypeID", obj.objReceipt.EwalletTypeID));
                rqry.SQLParameters.Add(new SQLParameter("@EwalletTransactionNo", obj.objReceipt.EwalletTransactionNo));
                rqry.SQLParameters.Add(new SQLParameter("@EwalletDate", System.DateTime.ParseExact(obj.objReceipt.EwalletDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                rqry.SQLParameters.Add(new SQLParameter("@Remark", obj.objReceipt.Remark));
                rqry.SQLParameters.Add(new SQLParameter("@AuthID", 0));
                rqry.SQLParameters.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                rqry.SQLParameters.Add(new SQLParameter("@Action", "U"));
                rqry.PrimaryKeyList.Add(new Key("@ReceiptID"));
                tqry.Add(rqry);


                // Pro_Software_CompanyCutDetail

                TransactionQuery acqry = new TransactionQuery();
                // A company-cut row with action "U" for this bill. AccountAmt is PayableAmount
                // times SoftwareCut divided by 100, with SoftwareCut taken from the logged-in
                // user's settings.
                acqry.ProcedureName = "Pro_Software_CompanyCutDetail";
                acqry.SQLParameters.Add(new SQLParameter("@CAccountID", 0));
                acqry.SQLParameters.Add(new SQLParameter("@BookingID", obj.objbooking.BillID));
                acqry.SQLParameters.Add(new SQLParameter("@BookingAmount", obj.objReceipt.PayableAmount));
                acqry.SQLParameters.Add(new SQLParameter("@AccountPer", Common.GlobalProperties.UserLogin.SoftwareCut));
              
                decimal acamount = Convert.ToDecimal(obj.objReceipt.PayableAmount) * (Common.GlobalProperties.UserLogin.SoftwareCut / 100);
                acqry.SQLParameters.Add(new SQLParameter("@AccountAmt", acamount));
                acqry.SQLParameters.Add(new SQLParameter("@Active",1));
              
                acqry.SQLParameters.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                acqry.SQLParameters.Add(new SQLParameter("@Action", "U"));              
                tqry.Add(acqry);
              

                //Pro_Bill_VoucherDetail
                TransactionQuery vqry = new TransactionQuery();
                // A debit voucher for the bill with action "UB". Its payable and paid amounts are
                // the centre share total, not the patient payment. The per-mode amounts are sent
                // as 0, while the card, cheque and e-wallet reference fields are copied from the
                // receipt.
                vqry.ProcedureName = "Pro_Bill_VoucherDetail";
                vqry.SQLParameters.Add(new SQLParameter("@VoucherID", 0));
                vqry.SQLParameters.Add(new SQLParameter("@Type", "Debit"));
                vqry.SQLParameters.Add(new SQLParameter("@RefID", obj.objbooking.BillID));

                vqry.SQLParameters.Add(new SQLParameter("@CentreID", obj.objbooking.CentreID));
                vqry.SQLParameters.Add(new SQLParameter("@RefCentreID", 0));
                vqry.SQLParameters.Add(new SQLParameter("@VoucherDate", System.DateTime.ParseExact(obj.objReceipt.ReceiptDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                // The current time is cut to hours and minutes and parsed back. With no date in
                // the pattern, ParseExact fills in today's date.
                vqry.SQLParameters.Add(new SQLParameter("@VoucherTime", System.DateTime.ParseExact(System.DateTime.Now.ToString("HH:mm"), "HH:mm", CultureInfo.InvariantCulture)));
                vqry.SQLParameters.Add(new SQLParameter("@VoucherTypeID", 0));
                vqry.SQLParameters.Add(new SQLParameter("@ApprovedBy", 0));
                vqry.SQLParameters.Add(new SQLParameter("@VoucherNo", ""));
                vqry.SQLParameters.Add(new SQLParameter("@Narration", "Booking Update"));
                vqry.SQLParameters.Add(new SQLParameter("@PayableAmount", CentreRateSum));
                vqry.SQLParameters.Add(new SQLParameter("@PaidAmount", CentreRateSum));
                vqry.SQLParameters.Add(new SQLParameter("@Paymode", obj.objReceipt.Paymode));
                vqry.SQLParameters.Add(new SQLParameter("@IsCash", 0));
                vqry.SQLParameters.Add(new SQLParameter("@IsCard", 0));
                vqry.SQLParameters.Add(new SQLParameter("@IsCheque", 0));
                vqry.SQLParameters.Add(new SQLParameter("@IsEwallet", 0));
                vqry.SQLParameters.Add(new SQLParameter("@CashAmount", 0));
                vqry.SQLParameters.Add(new SQLParameter("@CardAmount", 0));
                vqry.SQLParameters.Add(new SQLParameter("@CardNumber", obj.objReceipt.CardNumber));
                vqry.SQLParameters.Add(new SQLParameter("@CardHolderName", obj.objReceipt.CardHolderName));
                vqry.SQLParameters.Add(new SQLParameter("@CardTransactionNo", obj.objReceipt.CardTransactionNo));
                vqry.SQLParameters.Add(new SQLParameter("@CardDate", System.DateTime.ParseExact(obj.objReceipt.CardDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                vqry.SQLParameters.Add(new SQLParameter("@CardBankID", obj.objReceipt.CardBankID));
                vqry.SQLParameters.Add(new SQLParameter("@MachineID", obj.objReceipt.MachineID));
                vqry.SQLParameters.Add(new SQLParameter("@ChequeAmount", 0));
                vqry.SQLParameters.Add(new SQLParameter("@ChequeNumber", obj.objReceipt.ChequeNumber));
                vqry.SQLParameters.Add(new SQLParameter("@ChequeHolderName", obj.objReceipt.ChequeHolderName));
                vqry.SQLParameters.Add(new SQLParameter("@ChequeBankID", obj.objReceipt.ChequeBankID));
                vqry.SQLParameters.Add(new SQLParameter("@ChequeDate", System.DateTime.ParseExact(obj.objReceipt.ChequeDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                vqry.SQLParameters.Add(new SQLParameter("@EwalletAmount", 0));
                vqry.SQLParameters.Add(new SQLParameter("@EwalletTypeID", obj.objReceipt.EwalletTypeID));
                vqry.SQLParameters.Add(new SQLParameter("@EwalletTransactionNo", obj.objReceipt.EwalletTransactionNo));
                vqry.SQLParameters.Add(new SQLParameter("@EwalletDate", System.DateTime.ParseExact(obj.objReceipt.EwalletDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                vqry.SQLParameters.Add(new SQLParameter("@Active", 1));
                vqry.SQLParameters.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                vqry.SQLParameters.Add(new SQLParameter("@Action", "UB"));
                tqry.Add(vqry);

                // Every query built above is handed over here, in the order it was added.
                DatabaseHelper.ExecuteQuery.ExecuteNonQuery(tqry);
                // The result is the incoming BillID, not a value read back from the procedures.
                int newid=obj.objbooking.BillID;
                string result = newid.ToString();
                return result;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                string result = "0";
                return result;
            }
        }

        /// <summary>
        /// Inserts a new patient with a visit record, bill, order rows, receipt and voucher through
        /// one query list, and returns the new bill id, or 0 after logging any exception. Later
        /// queries take keys produced by earlier ones. ForeignKeyList pairs a parameter of this
        /// query with a parameter name, and PrimaryKeyQueryIndex gives the list position the value
        /// comes from. tqid tracks those positions: 0 is the patient query, 1 the record query, 2
        /// the bill query.
        /// </summary>
        public static int SavePatient(PatientDetail pobj, LabOrderBookingDetail obj)
        {
            Database.Common.TransactionQueryList tqry = new Database.Common.TransactionQueryList();

            try
            {
                //Patient_PatientDetail
                TransactionQuery pqry = new TransactionQuery();
                pqry.ProcedureName = "Pro_Patient_PatientDetail";
                pqry.SQLParameters.Add(new SQLParameter("@PatientID", 0));
                pqry.SQLParameters.Add(new SQLParameter("@UHID", pobj.UHID));
                pqry.SQLParameters.Add(new SQLParameter("@Title", pobj.Title));
                pqry.SQLParameters.Add(new SQLParameter("@PatientName", pobj.PatientName));
                pqry.SQLParameters.Add(new SQLParameter("@GTitle", pobj.GTitle));
                pqry.SQLParameters.Add(new SQLParameter("@GuardianName", pobj.GuardianName));
                pqry.SQLParameters.Add(new SQLParameter("@GuardianRelationID", pobj.GuardianRelationID));
                pqry.SQLParameters.Add(new SQLParameter("@Mobile", pobj.Mobile));
                pqry.SQLParameters.Add(new SQLParameter("@EmailID", pobj.EmailID));
                pqry.SQLParameters.Add(new SQLParameter("@IDTypeID", pobj.IDTypeID));
                pqry.SQLParameters.Add(new SQLParameter("@IDTypeNo", pobj.IDTypeNo));
                pqry.SQLParameters.Add(new SQLParameter("@CasteID", pobj.CasteID));
                pqry.SQLParameters.Add(new SQLParameter("@ReligionID", pobj.ReligionID));
                pqry.SQLParameters.Add(new SQLParameter("@GenderID", pobj.GenderID));
                pqry.SQLParameters.Add(new SQLParameter("@BloodGroupID", pobj.BloodGroupID));
                pqry.SQLParameters.Add(new SQLParameter("@OccupationID", pobj.OccupationID));
                pqry.SQLParameters.Add(new SQLParameter("@Address", pobj.Address));
                pqry.SQLParameters.Add(new SQLParameter("@PinCode", pobj.PinCode));
                pqry.SQLParameters.Add(new SQLParameter("@StateID", pobj.StateID));
                pqry.SQLParameters.Add(new SQLParameter("@CityID", pobj.CityID));
                pqry.SQLParameters.Add(new SQLParameter("@AreaID", pobj.AreaID));
                pqry.SQLParameters.Add(new SQLParameter("@NationalityID", pobj.NationalityID));
                pqry.SQLParameters.Add(new SQLParameter("@Remark", pobj.Remark));
                // The registration date must be dd/MM/yyyy. The time is the current time cut to
                // seconds, with today's date filled in by ParseExact.
                pqry.SQLParameters.Add(new SQLParameter("@RegistrationDate", System.DateTime.ParseExact(pobj.RegistrationDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                pqry.SQLParameters.Add(new SQLParameter("@RegistrationTime", System.DateTime.ParseExact(System.DateTime.Now.ToString("HH:mm:ss"), "HH:mm:ss", CultureInfo.InvariantCulture)));
                pqry.SQLParameters.Add(new SQLParameter("@Active", (pobj.Active)));
                pqry.SQLParameters.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                pqry.SQLParameters.Add(new SQLParameter("@Action", "I"));
                pqry.PrimaryKeyList.Add(new Key("@PatientID"));
                tqry.Add(pqry);
                int tqid = 0;


                //Patient_PatientRecordDetail
                TransactionQuery prqry = new TransactionQuery();
                prqry.ProcedureName = "Pro_Patient_PatientRecordDetail";
                prqry.SQLParameters.Add(new SQLParameter("@RecordID", 0));
                prqry.SQLParameters.Add(new SQLParameter("@CentreID", pobj.CentreID));
                prqry.SQLParameters.Add(new SQLParameter("@MartialStatusID", pobj.MartialStatusID));
                prqry.SQLParameters.Add(new SQLParameter("@EPersonName", pobj.EPersonName));
                prqry.SQLParameters.Add(new SQLParameter("@EMobileNo", pobj.EMobileNo));
                prqry.SQLParameters.Add(new SQLParameter("@DoctorID", pobj.DoctorID));
                prqry.SQLParameters.Add(new SQLParameter("@DoctorName", pobj.DoctorName));
                prqry.SQLParameters.Add(new SQLParameter("@PID",0));
                // The record's @PID starts at 0 and is paired with @PatientID, so it takes the
                // patient id from the query at the position set below.
                prqry.ForeignKeyList.Add(new ForeignKey("@PID", "@PatientID"));

                prqry.SQLParameters.Add(new SQLParameter("@Type", pobj.Patientdetail.Type));
                // Optional text fields of the visit record are sent as empty strings instead of
                // null.
                prqry.SQLParameters.Add(new SQLParameter("@VisitNo", (pobj.Patientdetail.VisitNo==null?"": pobj.Patientdetail.VisitNo)));
                prqry.SQLParameters.Add(new SQLParameter("@IsMLC", pobj.Patientdetail.IsMLC));
                prqry.SQLParameters.Add(new SQLParameter("@MLCID", pobj.Patientdetail.MLCID));
                prqry.SQLParameters.Add(new SQLParameter("@MLCType", (pobj.Patientdetail.MLCType == null ? "" : pobj.Patientdetail.MLCType)));
                prqry.SQLParameters.Add(new SQLParameter("@MCLAccidentPlace", (pobj.Patientdetail.MCLAccidentPlace == null ? "" : pobj.Patientdetail.MCLAccidentPlace)));
                prqry.SQLParameters.Add(new SQLParameter("@MLCPoliceStation", (pobj.Patientdetail.MLCPoliceStation == null ? "" : pobj.Patientdetail.MLCPoliceStation)));
                prqry.SQLParameters.Add(new SQLParameter("@MLCRemarks", (pobj.Patientdetail.MLCRemarks == null ? "" : pobj.Patientdetail.MLCRemarks)));
                prqry.SQLParameters.Add(new SQLParameter("@MLCCertificateStatus", (pobj.Patientdetail.MLCCertificateStatus == null ? "" : pobj.Patientdetail.MLCCertificateStatus)));
                prqry.SQLParameters.Add(new SQLParameter("@AgeYear", pobj.Patientdetail.AgeYear));
                prqry.SQLParameters.Add(new SQLParameter("@AgeMonth", pobj.Patientdetail.AgeMonth));
                prqry.SQLParameters.Add(new SQLParameter("@AgeDay", pobj.Patientdetail.AgeDay));
                // Unlike the text fields, every date in the record, discharge dates included, goes
                // through ParseExact and must be a valid dd/MM/yyyy string.
                prqry.SQLParameters.Add(new SQLParameter("@DOB", System.DateTime.ParseExact(pobj.Patientdetail.DOB, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                prqry.SQLParameters.Add(new SQLParameter("@Mobile", (pobj.Patientdetail.Mobile == null ? "" : pobj.Patientdetail.Mobile)));
                prqry.SQLParameters.Add(new SQLParameter("@KinRelationID", pobj.Patientdetail.KinRelationID));
                prqry.SQLParameters.Add(new SQLParameter("@KinName", (pobj.Patientdetail.KinName == null ? "" : pobj.Patientdetail.KinName)));
                prqry.SQLParameters.Add(new SQLParameter("@KinMobile", (pobj.Patientdetail.KinMobile == null ? "" : pobj.Patientdetail.KinMobile)));
                prqry.SQLParameters.Add(new SQLParameter("@KinAddress", (pobj.Patientdetail.KinAddress == null ? "" : pobj.Patientdetail.KinAddress)));
                prqry.SQLParameters.Add(new SQLParameter("@PatientCategoryID", pobj.Patientdetail.PatientCategoryID));
                prqry.SQLParameters.Add(new SQLParameter("@IsVIP", pobj.Patientdetail.IsVIP));
                prqry.SQLParameters.Add(new SQLParameter("@IsPoor", pobj.Patientdetail.IsPoor));
                prqry.SQLParameters.Add(new SQLParameter("@GuardianRelationID", pobj.Patientdetail.GuardianRelationID));
                prqry.SQLParameters.Add(new SQLParameter("@GuardianName", (pobj.Patientdetail.GuardianName == null ? "" : pobj.Patientdetail.GuardianName)));
                prqry.SQLParameters.Add(new SQLParameter("@GuardianMobile", (pobj.Patientdetail.GuardianMobile == null ? "" : pobj.Patientdetail.GuardianMobile)));
                prqry.SQLParameters.Add(new SQLParameter("@TPASponsorID", pobj.Patientdetail.TPASponsorID));
                prqry.SQLParameters.Add(new SQLParameter("@ConsultationDate", System.DateTime.ParseExact(pobj.Patientdetail.ConsultationDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                prqry.SQLParameters.Add(new SQLParameter("@Remark", (pobj.Patientdetail.Remark == null ? "" : pobj.Patientdetail.Remark)));
                prqry.SQLParameters.Add(new SQLParameter("@DutyDoctorID", pobj.Patientdetail.DutyDoctorID));
                prqry.SQLParameters.Add(new SQLParameter("@ReferredDoctorID", pobj.Patientdetail.ReferredDoctorID));
                prqry.SQLParameters.Add(new SQLParameter("@Active", pobj.Patientdetail.Active));
                prqry.SQLParameters.Add(new SQLParameter("@InitiateDischargeDate", System.DateTime.ParseExact(pobj.Patientdetail.InitiateDischargeDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                prqry.SQLParameters.Add(new SQLParameter("@InitiateDischargeDoctorID", pobj.Patientdetail.InitiateDischargeDoctorID));
                prqry.SQLParameters.Add(new SQLParameter("@InitiateDischargeUserID", pobj.Patientdetail.InitiateDischargeUserID));
                prqry.SQLParameters.Add(new SQLParameter("@InitiateDischargeRemarks", (pobj.Patientdetail.InitiateDischargeRemarks == null ? "" : pobj.Patientdetail.InitiateDischargeRemarks)));
                prqry.SQLParameters.Add(new SQLParameter("@FinalizebedDischargeDate", System.DateTime.ParseExact(pobj.Patientdetail.FinalizebedDischargeDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                prqry.SQLParameters.Add(new SQLParameter("@FinalizebedDischargeUserID", pobj.Patientdetail.FinalizebedDischargeUserID));
                prqry.SQLParameters.Add(new SQLParameter("@FinalizebedDischargeRemarks", (pobj.Patientdetail.FinalizebedDischargeRemarks == null ? "" : pobj.Patientdetail.FinalizebedDischargeRemarks)));
                prqry.SQLParameters.Add(new SQLParameter("@PhysicalDischType", pobj.Patientdetail.PhysicalDischType));
                prqry.SQLParameters.Add(new SQLParameter("@PhysicalDischargeDate", System.DateTime.ParseExact(pobj.Patientdetail.PhysicalDischargeDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                prqry.SQLParameters.Add(new SQLParameter("@PhysicalDischargeDoctorID", pobj.Patientdetail.PhysicalDischargeDoctorID));
                prqry.SQLParameters.Add(new SQLParameter("@PhysicalDischargeUserID", pobj.Patientdetail.PhysicalDischargeUserID));
                prqry.SQLParameters.Add(new SQLParameter("@PhysicalDischargeRemarks", (pobj.Patientdetail.PhysicalDischargeRemarks == null ? "" : pobj.Patientdetail.PhysicalDischargeRemarks)));
                prqry.SQLParameters.Add(new SQLParameter("@AdmitBedID", pobj.Patientdetail.AdmitBedID));
                prqry.SQLParameters.Add(new SQLParameter("@CurrentBedID", pobj.Patientdetail.CurrentBedID));
                prqry.SQLParameters.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                prqry.SQLParameters.Add(new SQLParameter("@Action", "I"));
                prqry.PrimaryKeyList.Add(new Key("@RecordID"));
                // tqid is still 0 here, pointing at the patient query; it moves to 1 once the
                // record query is added.
                prqry.PrimaryKeyQueryIndex = tqid;
                tqry.Add(prqry);
                tqid = 1;

               
                //Bill_BillDetail
                TransactionQuery bqry = new TransactionQuery();
                bqry.ProcedureName = "Pro_Bill_BillDetail";
                bqry.SQLParameters.Add(new SQLParameter("@BillID", 0));
                bqry.PrimaryKeyList.Add(new Key("@BillID"));
                bqry.SQLParameters.Add(new SQLParameter("@RefID", 0));
                // The bill's @RefID is paired with @PID, and its index is 1, the record query.
                bqry.ForeignKeyList.Add(new ForeignKey("@RefID", "@PID"));
                bqry.PrimaryKeyQueryIndex = tqid;

                bqry.SQLParameters.Add(new SQLParameter("@BillType", obj.objbooking.BillType));
                bqry.SQLParameters.Add(new SQLParameter("@CreditorID", obj.objbooking.CreditorID));
                bqry.SQLParameters.Add(new SQLParameter("@BillNo", obj.objbooking.BillNo));
                bqry.SQLParameters.Add(new SQLParameter("@TestList", obj.objbooking.TestList));
                bqry.SQLParameters.Add(new SQLParameter("@BillOpenDate", System.DateTime.ParseExact(obj.objbooking.BillOpenDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                bqry.SQLParameters.Add(new SQLParameter("@BillAmount", obj.objbooking.BillAmount));
                bqry.SQLParameters.Add(new SQLParameter("@DiscountAmount", obj.objbooking.DiscountAmount));
                bqry.SQLParameters.Add(new SQLParameter("@TaxAmount", obj.objbooking.TaxAmount));
                bqry.SQLParameters.Add(new SQLParameter("@NetAmount", obj.objbooking.NetAmount));
                bqry.SQLParameters.Add(new SQLParameter("@BillStatus", obj.objbooking.BillStatus));
                bqry.SQLParameters.Add(new SQLParameter("@DischargeNo", obj.objbooking.DischargeNo));
                decimal CentreRateSum = obj.objbookingOrder.Sum(item => item.CentreRate);
                decimal DoctorRateSum = obj.objbookingOrder.Sum(item => item.DoctorRate);
                bqry.SQLParameters.Add(new SQLParameter("@CentreAmount", CentreRateSum));
                bqry.SQLParameters.Add(new SQLParameter("@DoctorAmount", DoctorRateSum));
                bqry.SQLParameters.Add(new SQLParameter("@CentreID", obj.objbooking.CentreID));
                bqry.SQLParameters.Add(new SQLParameter("@RefDoctorID", pobj.DoctorID));
                bqry.SQLParameters.Add(new SQLParameter("@ClientID", obj.objbooking.ClientID));               
                bqry.SQLParameters.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                bqry.SQLParameters.Add(new SQLParameter("@Action", "I"));               
                tqry.Add(bqry);
                // From here on, the order rows, receipt and voucher point at position 2, the bill
                // query, for their @BillID or @RefID.
                tqid = 2;

                //Bill_OrderDetail
                for (int i = 0; i < obj.objbookingOrder.Count; i++)
                {
                    if (obj.objbookingOrder[i].ItemID > 0)
                    {
                        TransactionQuery oqry = new TransactionQuery();
                        oqry.ProcedureName = "Pro_Bill_OrderDetail";
                        oqry.SQLParameters.Add(new SQLParameter("@OrderID",  obj.objbookingOrder[i].OrderID));
                        oqry.SQLParameters.Add(new SQLParameter("@BillID", 0));
                        oqry.ForeignKeyList.Add(new ForeignKey("@BillID", "@BillID"));
                        oqry.PrimaryKeyQueryIndex = tqid;
                       
                        // Order numbers follow list position: three rows give 1, 2 and 3. A row
                        // skipped for ItemID 0 leaves a gap in the numbering.
                        oqry.SQLParameters.Add(new SQLParameter("@OrderNo",i+1));
                        oqry.SQLParameters.Add(new SQLParameter("@IsUrgent", obj.objbookingOrder[i].IsUrgent));
                        oqry.SQLParameters.Add(new SQLParameter("@ItemID", obj.objbookingOrder[i].ItemID));
                        oqry.SQLParameters.Add(new SQLParameter("@DeliveryDate", System.DateTime.ParseExact(obj.objbookingOrder[i].DeliveryDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                        oqry.SQLParameters.Add(new SQLParameter("@PrescDoctorID", obj.objbookingOrder[i].PrescDoctorID));
                        oqry.SQLParameters.Add(new SQLParameter("@CondDoctorID", obj.objbookingOrder[i].CondDoctorID));
                        oqry.SQLParameters.Add(new SQLParameter("@ItemRate", obj.objbookingOrder[i].ItemRate));
                        oqry.SQLParameters.Add(new SQLParameter("@ItemQty", obj.objbookingOrder[i].ItemQty));
                        oqry.SQLParameters.Add(new SQLParameter("@ItemTotalAmount", obj.objbookingOrder[i].ItemTotalAmount));
                        oqry.SQLParameters.Add(new SQLParameter("@ItemDiscountPer", obj.objbookingOrder[i].ItemDiscountPer));
                        oqry.SQLParameters.Add(new SQLParameter("@ItemDiscountAmt", obj.objbookingOrder[i].ItemDiscountAmt));
                        oqry.SQLParameters.Add(new SQLParameter("@ItemDiscountAuthID", obj.objbookingOrder[i].ItemDiscountAuthID));
                        oqry.SQLParameters.Add(new SQLParameter("@ItemTaxAmount", obj.objbookingOrder[i].ItemTaxAmount));
                        oqry.SQLParameters.Add(new SQLParameter("@CGST", obj.objbookingOrder[i].CGST));
                        oqry.SQLParameters.Add(new SQLParameter("@SGST", obj.objbookingOrder[i].SGST));
                        oqry.SQLParameters.Add(new SQLParameter("@IGST", obj.objbookingOrder[i].IGST));
                        oqry.SQLParameters.Add(new SQLParameter("@IGSTAmt", obj.objbookingOrder[i].IGSTAmt));
                        oqry.SQLParameters.Add(new SQLParameter("@CGSTAmt", obj.objbookingOrder[i].CGSTAmt));
                        oqry.SQLParameters.Add(new SQLParameter("@SGSTAmt", obj.objbookingOrder[i].SGSTAmt));
                        oqry.SQLParameters.Add(new SQLParameter("@ItemNetAmount", obj.objbookingOrder[i].ItemNetAmount));
                        oqry.SQLParameters.Add(new SQLParameter("@Remark", obj.objbookingOrder[i].Remark));
                        oqry.SQLParameters.Add(new SQLParameter("@Active", obj.objbookingOrder[i].Active));
                        oqry.SQLParameters.Add(new SQLParameter("@LISActive", obj.objbookingOrder[i].LISActive));
                        oqry.SQLParameters.Add(new SQLParameter("@CentreRate", obj.objbookingOrder[i].CentreRate));
                        oqry.SQLParameters.Add(new SQLParameter("@DoctorRate", obj.objbookingOrder[i].DoctorRate));
                        oqry.SQLParameters.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                        oqry.SQLParameters.Add(new SQLParameter("@Action", "I"));                     
                        tqry.Add(oqry);
                    }
                }

                //Bill_ReceiptDetail
                TransactionQuery rqry = new TransactionQuery();
                rqry.ProcedureName = "Pro_Bill_ReceiptDetail";

                rqry.SQLParameters.Add(new SQLParameter("@ReceiptID", obj.objReceipt.ReceiptID));
                rqry.SQLParameters.Add(new SQLParameter("@BillID", 0));
                rqry.ForeignKeyList.Add(new ForeignKey("@BillID", "@BillID"));
                rqry.PrimaryKeyQueryIndex = tqid;

                rqry.SQLParameters.Add(new SQLParameter("@PayableAmount", obj.objReceipt.PayableAmount));
                rqry.SQLParameters.Add(new SQLParameter("@PaidAmount", obj.objReceipt.PaidAmount));
                rqry.SQLParameters.Add(new SQLParameter("@Paymode", obj.objReceipt.Paymode));
                rqry.SQLParameters.Add(new SQLParameter("@ReceiptType", obj.objReceipt.ReceiptType));
                rqry.SQLParameters.Add(new SQLParameter("@ReceiptNo", obj.objReceipt.ReceiptNo));
                rqry.SQLParameters.Add(new SQLParameter("@ReceiptDate", System.DateTime.ParseExact(obj.objReceipt.ReceiptDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                rqry.SQLParameters.Add(new SQLParameter("@SlipNo", obj.objReceipt.SlipNo));
                rqry.SQLParameters.Add(new SQLParameter("@IsCash", obj.objReceipt.IsCash));
                rqry.SQLParameters.Add(new SQLParameter("@IsCard", obj.objReceipt.IsCard));
                rqry.SQLParameters.Add(new SQLParameter("@IsCheque", obj.objReceipt.IsCheque));
                rqry.SQLParameters.Add(new SQLParameter("@IsEwallet", obj.objReceipt.IsEwallet));
                rqry.SQLParameters.Add(new SQLParameter("@CashAmount", obj.objReceipt.CashAmount));
                rqry.SQLParameters.Add(new SQLParameter("@CardAmount", obj.objReceipt.CardAmount));
                rqry.SQLParameters.Add(new SQLParameter("@CardNumber", obj.objReceipt.CardNumber));
                rqry.SQLParameters.Add(new SQLParameter("@CardHolderName", obj.objReceipt.CardHolderName));
                rqry.SQLParameters.Add(new SQLParameter("@CardTransactionNo", obj.objReceipt.CardTransactionNo));
                rqry.SQLParameters.Add(new SQLParameter("@CardDate", System.DateTime.ParseExact(obj.objReceipt.CardDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                rqry.SQLParameters.Add(new SQLParameter("@CardBankID", obj.objReceipt.CardBankID));
                rqry.SQLParameters.Add(new SQLParameter("@MachineID", obj.objReceipt.MachineID));
                rqry.SQLParameters.Add(new SQLParameter("@ChequeAmount", obj.objReceipt.ChequeAmount));
                rqry.SQLParameters.Add(new SQLParameter("@ChequeNumber", obj.objReceipt.ChequeNumber));
                rqry.SQLParameters.Add(new SQLParameter("@ChequeHolderName", obj.objReceipt.ChequeHolderName));
                rqry.SQLParameters.Add(new SQLParameter("@ChequeBankID", obj.objReceipt.ChequeBankID));
                rqry.SQLParameters.Add(new SQLParameter("@ChequeDate", System.DateTime.ParseExact(obj.objReceipt.ChequeDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                rqry.SQLParameters.Add(new SQLParameter("@EwalletAmount", obj.objReceipt.EwalletAmount));
                rqry.SQLParameters.Add(new SQLParameter("@EwalletTypeID", obj.objReceipt.EwalletTypeID));
                rqry.SQLParameters.Add(new SQLParameter("@EwalletTransactionNo", obj.objReceipt.EwalletTransactionNo));
                rqry.SQLParameters.Add(new SQLParameter("@EwalletDate", System.DateTime.ParseExact(obj.objReceipt.EwalletDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                // The receipt remark comes from the patient's remark, not from the receipt object.
                rqry.SQLParameters.Add(new SQLParameter("@Remark", pobj.Remark));
                rqry.SQLParameters.Add(new SQLParameter("@AuthID", 0));
                rqry.SQLParameters.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                rqry.SQLParameters.Add(new SQLParameter("@Action", "I"));
                rqry.PrimaryKeyList.Add(new Key("@ReceiptID"));
                tqry.Add(rqry);

                //Pro_Bill_VoucherDetail
                TransactionQuery vqry = new TransactionQuery();
                vqry.ProcedureName = "Pro_Bill_VoucherDetail";
                vqry.SQLParameters.Add(new SQLParameter("@VoucherID", 0));
                vqry.SQLParameters.Add(new SQLParameter("@Type", "Debit"));
                vqry.SQLParameters.Add(new SQLParameter("@RefID", 0));
                vqry.ForeignKeyList.Add(new ForeignKey("@RefID", "@BillID"));
                vqry.PrimaryKeyQueryIndex = tqid;

                vqry.SQLParameters.Add(new SQLParameter("@CentreID", pobj.CentreID));
                vqry.SQLParameters.Add(new SQLParameter("@RefCentreID", 0));
                vqry.SQLParameters.Add(new SQLParameter("@VoucherDate", System.DateTime.ParseExact(obj.objReceipt.ReceiptDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                vqry.SQLParameters.Add(new SQLParameter("@VoucherTime", System.DateTime.ParseExact(System.DateTime.Now.ToString("HH:mm"), "HH:mm", CultureInfo.InvariantCulture)));
                vqry.SQLParameters.Add(new SQLParameter("@VoucherTypeID", 0));
                vqry.SQLParameters.Add(new SQLParameter("@ApprovedBy", 0));
                vqry.SQLParameters.Add(new SQLParameter("@VoucherNo", ""));
                vqry.SQLParameters.Add(new SQLParameter("@Narration", "Booking"));
                vqry.SQLParameters.Add(new SQLParameter("@PayableAmount", CentreRateSum));
                vqry.SQLParameters.Add(new SQLParameter("@PaidAmount", CentreRateSum));
                vqry.SQLParameters.Add(new SQLParameter("@Paymode", obj.objReceipt.Paymode));
                vqry.SQLParameters.Add(new SQLParameter("@IsCash", 0));
                vqry.SQLParameters.Add(new SQLParameter("@IsCard", 0));
                vqry.SQLParameters.Add(new SQLParameter("@IsCheque", 0));
                vqry.SQLParameters.Add(new SQLParameter("@IsEwallet", 0));
                vqry.SQLParameters.Add(new SQLParameter("@CashAmount", 0));
                vqry.SQLParameters.Add(new SQLParameter("@CardAmount", 0));
                vqry.SQLParameters.Add(new SQLParameter("@CardNumber", obj.objReceipt.CardNumber));
                vqry.SQLParameters.Add(new SQLParameter("@CardHolderName", obj.objReceipt.CardHolderName));
                vqry.SQLParameters.Add(new SQLParameter("@CardTransactionNo", obj.objReceipt.CardTransactionNo));
                vqry.SQLParameters.Add(new SQLParameter("@CardDate", System.DateTime.ParseExact(obj.objReceipt.CardDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                vqry.SQLParameters.Add(new SQLParameter("@CardBankID", obj.objReceipt.CardBankID));
                vqry.SQLParameters.Add(new SQLParameter("@MachineID", obj.objReceipt.MachineID));
                vqry.SQLParameters.Add(new SQLParameter("@ChequeAmount", 0));
                vqry.SQLParameters.Add(new SQLParameter("@ChequeNumber", obj.objReceipt.ChequeNumber));
                vqry.SQLParameters.Add(new SQLParameter("@ChequeHolderName", obj.objReceipt.ChequeHolderName));
                vqry.SQLParameters.Add(new SQLParameter("@ChequeBankID", obj.objReceipt.ChequeBankID));
                vqry.SQLParameters.Add(new SQLParameter("@ChequeDate", System.DateTime.ParseExact(obj.objReceipt.ChequeDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                vqry.SQLParameters.Add(new SQLParameter("@EwalletAmount", 0));
                vqry.SQLParameters.Add(new SQLParameter("@EwalletTypeID", obj.objReceipt.EwalletTypeID));
                vqry.SQLParameters.Add(new SQLParameter("@EwalletTransactionNo", obj.objReceipt.EwalletTransactionNo));
                vqry.SQLParameters.Add(new SQLParameter("@EwalletDate", System.DateTime.ParseExact(obj.objReceipt.EwalletDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                vqry.SQLParameters.Add(new SQLParameter("@Active", 1));
                vqry.SQLParameters.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                vqry.SQLParameters.Add(new SQLParameter("@Action", "I"));
                vqry.PrimaryKeyList.Add(new Key("@VoucherID"));
                tqry.Add(vqry);

                // Executing the list fills in the keys that the later queries depend on.
                DatabaseHelper.ExecuteQuery.ExecuteNonQuery(tqry);

                // Reads @BillID back from the query at position 2. Adding or reordering queries
                // ahead of the bill query would make this index point at the wrong query.
                int newid =Convert.ToInt32(tqry[2].SQLParameters.GetParameterByName("@BillID").ParameterValue);

                return newid;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return 0;
            }
        }

        public static int UpdatePatient(PatientDetail obj)
        {
            Database.Common.TransactionQueryList tqry = new Database.Common.TransactionQueryList();

            try
            {
                //PatientDetail
                TransactionQuery pqry = new TransactionQuery();
                pqry.ProcedureName = "Pro_Patient_PatientDetail";
                pqry.SQLParameters.Add(new SQLParameter("@PatientID", obj.PatientID));
                pqry.SQLParameters.Add(new SQLParameter("@UHID", obj.UHID));
                pqry.SQLParameters.Add(new SQLParameter("@Title", obj.Title));
                pqry.SQLParameters.Add(new SQLParameter("@PatientName", obj.PatientName));
                pqry.SQLParameters.Add(new SQLParameter("@GTitle", obj.GTitle));
                pqry.SQLParameters.Add(new SQLParameter("@GuardianName", obj.GuardianName));
                pqry.SQLParameters.Add(new SQLParameter("@GuardianRelationID", obj.GuardianRelationID));
                pqry.SQLParameters.Add(new SQLParameter("@Mobile", obj.Mobile));
                pqry.SQLParameters.Add(new SQLParameter("@EmailID", obj.EmailID));
                pqry.SQLParameters.Add(new SQLParameter("@IDTypeID", obj.IDTypeID));
                pqry.SQLParameters.Add(new SQLParameter("@IDTypeNo", obj.IDTypeNo));
                pqry.SQLParameters.Add(new SQLParameter("@CasteID", obj.CasteID));
                pqry.SQLParameters.Add(new SQLParameter("@ReligionID", obj.ReligionID));
                pqry.SQLParameters.Add(new SQLParameter("@GenderID", obj.GenderID));
                pqry.SQLParameters.Add(new SQLParameter("@BloodGroupID", obj.BloodGroupID));
                pqry.SQLParameters.Add(new SQLParameter("@OccupationID", obj.OccupationID));
                pqry.SQLParameters.Add(new SQLParameter("@Address", obj.Address));
                pqry.SQLParameters.Add(new SQLParameter("@PinCode", obj.PinCode));
                pqry.SQLParameters.Add(new SQLParameter("@StateID", obj.StateID));
                pqry.SQLParameters.Add(new SQLParameter("@CityID", obj.CityID));
                pqry.SQLParameters.Add(new SQLParameter("@AreaID", obj.AreaID));
                pqry.SQLParameters.Add(new SQLParameter("@NationalityID", obj.NationalityID));
                pqry.SQLParameters.Add(new SQLParameter("@Remark", obj.Remark));
                pqry.SQLParameters.Add(new SQLParameter("@RegistrationDate", System.DateTime.ParseExact(obj.RegistrationDate, "dd/MM/yyyy", CultureInfo.InvariantCulture)));
                pqry.SQLParameters.Add(new SQLParameter("@RegistrationTime", System.DateTime.ParseExact(System.DateTime.Now.ToString("HH:mm:ss"), "HH:mm:ss", CultureInfo.InvariantCulture)));
                pqry.SQLParameters.Add(new SQLParameter("@PatientPhoto", obj.PatientPhoto));
                pqry.SQLParameters.Add(new SQLParameter("@Active", (obj.Active)));
                pqry.SQLParameters.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                pqry.SQLParameters.Add(new SQLParameter("@Action", "U")); 
                tqry.Add(pqry);

                int tqid = 0;


                //PatientRecordDetail
                TransactionQuery prqry = new TransactionQuery();
                prqry.ProcedureName = "Pro_Patient_PatientRecordDetail";
                prqry.SQLParameters.Add(new SQLParameter("@RecordID", obj.Patientdetail.RecordID));
                prqry.SQLParameters.Add(new SQLParameter("@CentreID", obj.CentreID));
                prqry.SQLParameters.Add(new SQLParameter("@MartialStatusID", obj.MartialStatusID));
                prqry.SQLParameters.Add(new SQLParameter("@EPersonName", obj.EPersonName));
                prqry.SQLParameters.Add(new SQLParameter("@EMobileNo", obj.EMobileNo));
                prqry.SQLParameters.Add(new SQLParameter("@DoctorID", obj.DoctorID));
                prqry.SQLParameters.Add(new SQLParameter("@DoctorName", obj.DoctorName));
                // The visit record is tied to the patient directly by PatientID; no key chaining
                // is needed because both rows already exist.
                prqry.SQLParameters.Add(new SQLParameter("@PID", obj.PatientID));
                prqry.SQLParameters.Add(new SQLParameter("@Type", obj.Patientdetail.Type));
                prqry.SQLParameters.Add(new SQLParameter("@VisitNo", (obj.Patientdetail.VisitNo==null?"": obj.Patientdetail.VisitNo)));
                prqry.SQLParameters.Add(new SQLParameter("@IsMLC", obj.Patientdetail.IsMLC));
                prqry.SQLParameters.Add(new SQLParameter("@MLCID", obj.Patientdetail.MLCID));
                prqry.SQLParameters.Add(new SQLParameter("@MLCType", (obj.Patientdetail.MLCType == null ? "" : obj.Patientdetail.MLCType)));
                prqry.SQLParameters.Add(new SQLParameter("@MCLAccidentPlace", (obj.Patientdetail.MCLAccidentPlace == null ? "" : obj.Patientdetail.MCLAccidentPlace)));
                prqry.SQLParameters.Add(new SQLParameter("@MLCPoliceStation", (obj.Patientdetail.MLCPoliceStation == null ? "" : obj.Patientdetail.MLCPoliceStation)));
                prqry.SQLParameters.Add(new SQLParameter("@MLCRemarks", (obj.Patientdetail.MLCRemarks == null ? "" : obj.Patientdetail.MLCRemarks)));
                prqry.SQLParameters.Add(new SQLParameter("@MLCCertificateStatus", (obj.Patientdetail.MLCCertificateStatus == null ? "" : obj.Patientdetail.MLCCertificateStatus)));
                prqry.SQLParameters.Add(new SQLParameter("@AgeYear", obj.Patientdetail.AgeYear));
                prqry.SQLParameters.Add(new SQLParameter("@AgeMonth", obj.Patientdetail.AgeMonth));
                prqry.SQLParameters.Add(new SQLParameter("@AgeDay", obj.Patientdetail.AgeDay));
                // Here dates are passed as text, with null replaced by an empty string, instead of
                // being parsed as in SavePatient.
                prqry.SQLParameters.Add(new SQLParameter("@DOB", (obj.Patientdetail.DOB == null ? "" : obj.Patientdetail.DOB)));
                prqry.SQLParameters.Add(new SQLParameter("@Mobile", (obj.Patientdetail.Mobile == null ? "" : obj.Patientdetail.Mobile)));
                prqry.SQLParameters.Add(new SQLParameter("@KinRelationID", obj.Patientdetail.KinRelationID));
                prqry.SQLParameters.Add(new SQLParameter("@KinName", (obj.Patientdetail.KinName == null ? "" : obj.Patientdetail.KinName)));
                prqry.SQLParameters.Add(new SQLParameter("@KinMobile", (obj.Patientdetail.KinMobile == null ? "" : obj.Patientdetail.KinMobile)));
                prqry.SQLParameters.Add(new SQLParameter("@KinAddress", (obj.Patientdetail.KinAddress == null ? "" : obj.Patientdetail.KinAddress)));
                prqry.SQLParameters.Add(new SQLParameter("@PatientCategoryID", obj.Patientdetail.PatientCategoryID));
                prqry.SQLParameters.Add(new SQLParameter("@IsVIP", obj.Patientdetail.IsVIP));
                prqry.SQLParameters.Add(new SQLParameter("@IsPoor", obj.Patientdetail.IsPoor));
                prqry.SQLParameters.Add(new SQLParameter("@GuardianRelationID", obj.Patientdetail.GuardianRelationID));
                prqry.SQLParameters.Add(new SQLParameter("@GuardianName", (obj.Patientdetail.GuardianName == null ? "" : obj.Patientdetail.GuardianName)));
                prqry.SQLParameters.Add(new SQLParameter("@GuardianMobile", (obj.Patientdetail.GuardianMobile == null ? "" : obj.Patientdetail.GuardianMobile)));
                prqry.SQLParameters.Add(new SQLParameter("@TPASponsorID", obj.Patientdetail.TPASponsorID));
                prqry.SQLParameters.Add(new SQLParameter("@ConsultationDate", (obj.Patientdetail.ConsultationDate == null ? "" : obj.Patientdetail.ConsultationDate)));
                prqry.SQLParameters.Add(new SQLParameter("@Remark", (obj.Patientdetail.Remark == null ? "" : obj.Patientdetail.Remark)));
                prqry.SQLParameters.Add(new SQLParameter("@DutyDoctorID", obj.Patientdetail.DutyDoctorID));
                prqry.SQLParameters.Add(new SQLParameter("@ReferredDoctorID", obj.Patientdetail.ReferredDoctorID));
                prqry.SQLParameters.Add(new SQLParameter("@Active", obj.Patientdetail.Active));
                prqry.SQLParameters.Add(new SQLParameter("@InitiateDischargeDate", obj.Patientdetail.InitiateDischargeDate == null ? "" : obj.Patientdetail.InitiateDischargeDate));
                prqry.SQLParameters.Add(new SQLParameter("@InitiateDischargeDoctorID", obj.Patientdetail.InitiateDischargeDoctorID));
                prqry.SQLParameters.Add(new SQLParameter("@InitiateDischargeUserID", obj.Patientdetail.InitiateDischargeUserID));
                prqry.SQLParameters.Add(new SQLParameter("@InitiateDischargeRemarks", (obj.Patientdetail.InitiateDischargeRemarks == null ? "" : obj.Patientdetail.InitiateDischargeRemarks)));
                prqry.SQLParameters.Add(new SQLParameter("@FinalizebedDischargeDate", obj.Patientdetail.FinalizebedDischargeDate == null ? "" : obj.Patientdetail.FinalizebedDischargeDate));
                prqry.SQLParameters.Add(new SQLParameter("@FinalizebedDischargeUserID", obj.Patientdetail.FinalizebedDischargeUserID));
                prqry.SQLParameters.Add(new SQLParameter("@FinalizebedDischargeRemarks", (obj.Patientdetail.FinalizebedDischargeRemarks == null ? "" : obj.Patientdetail.FinalizebedDischargeRemarks)));
                prqry.SQLParameters.Add(new SQLParameter("@PhysicalDischType", obj.Patientdetail.PhysicalDischType));
                prqry.SQLParameters.Add(new SQLParameter("@PhysicalDischargeDate", obj.Patientdetail.PhysicalDischargeDate == null ? "" : obj.Patientdetail.PhysicalDischargeDate));
                prqry.SQLParameters.Add(new SQLParameter("@PhysicalDischargeDoctorID", obj.Patientdetail.PhysicalDischargeDoctorID));
                prqry.SQLParameters.Add(new SQLParameter("@PhysicalDischargeUserID", obj.Patientdetail.PhysicalDischargeUserID));
                prqry.SQLParameters.Add(new SQLParameter("@PhysicalDischargeRemarks", (obj.Patientdetail.PhysicalDischargeRemarks == null ? "" : obj.Patientdetail.PhysicalDischargeRemarks)));
                prqry.SQLParameters.Add(new SQLParameter("@AdmitBedID", obj.Patientdetail.AdmitBedID));
                prqry.SQLParameters.Add(new SQLParameter("@CurrentBedID", obj.Patientdetail.CurrentBedID));
                prqry.SQLParameters.Add(new SQLParameter("@Action", "U")); 
                prqry.PrimaryKeyQueryIndex = tqid;
                tqry.Add(prqry);

                DatabaseHelper.ExecuteQuery.ExecuteNonQuery(tqry);

                return Convert.ToInt32(tqry[0].SQLParameters.GetParameterByName("@PID").ParameterValue);
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Returns Option1 and Option2 of a head-list entry joined by an asterisk, such as "a*b".
        /// Each option is read by its own query, and isnull turns a null column into empty text.
        /// </summary>
        [WebMethod]
        public static string GetGenderDetail(int ID)
        {
            try
            {
                string result = "";
                result = AlertMessage.Get_details("select isnull(Option1,'') from Master_HeadListdetail with (nolock) where HeadDetailID=" + ID.ToString() + " ");
                result = result + "*" + AlertMessage.Get_details("select isnull(Option2,'') from Master_HeadListdetail with (nolock) where HeadDetailID=" + ID.ToString() + " ");

                return result;

            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Checks whether the centre's account can cover the centre share of the current session
        /// test list. An empty MessageName lets the booking go ahead; otherwise it holds a message
        /// with the balance and the amount. RecID above 0 takes the centre from that patient
        /// record; otherwise CentreID is used. Prepaid accounts compare BalanceAmount, postpaid
        /// accounts compare CreditLimit plus BalanceAmount, and any other account type passes.
        /// Errors are logged and rethrown.
        /// </summary>
        [WebMethod]
        public static object CheckCreditAmount(int CentreID, int RecID)
        {
            MessageDetail res = new MessageDetail();
            try
            {
                res.MessageName = "";


                LabOrderDetailList obj = (LabOrderDetailList)HttpContext.Current.Session["TestList"] ?? new LabOrderDetailList();

                // Rows with centre rates 150 and 100 give 250.
                decimal CentreRateSum = obj.Sum(item => item.CentreRate);


                if (RecID > 0)
                {
                    //get cid
                    string Branch = AlertMessage.Get_details("select CentreID from Patient_PatientRecord with (nolock) where Deleted=0 and Active=1 and RecordID=" + RecID.ToString());

                    //get account status
                    string AccountStatus = AlertMessage.Get_details("select AccountType  from Company_CentreAccountDetail with (nolock) where CentreID=" + Branch);
                    ///check is avilable
                    if (AccountStatus == "Prepaid")
                    {
                        string BalanceAmt = AlertMessage.Get_details("select BalanceAmount from Company_CentreAccountDetail with (nolock) where CentreID=" + Branch);

                        // A balance equal to the amount passes; only a strictly smaller balance
                        // blocks the booking.
                        if (System.Convert.ToDecimal(BalanceAmt) < CentreRateSum)
                        {
                            res.MessageName = "Your Balance Rs. " + BalanceAmt.ToString() + " Booking Amount Rs. " + CentreRateSum.ToString() + " is Not Available";
                            return res;
                        }
                    }

                    else if (AccountStatus == "Postpaid")
                    {
                        // A credit limit of 5000 and a balance of −4800 leave 200 available; a
                        // centre total of 250 then produces the message.
                        string BalanceAmt = AlertMessage.Get_details("select isnull(isnull(CreditLimit,0)+isnull(BalanceAmount,0),0)  from Company_CentreAccountDetail with (nolock) where CentreID=" + Branch);

                        if (System.Convert.ToDecimal(BalanceAmt) < CentreRateSum)
                        {
                            res.MessageName = "Your Balance Rs. " + BalanceAmt.ToString() + " Booking Amount Rs. " + CentreRateSum.ToString() + " is Not Available";
                            return res;
                        }                        
                    }
                    else
                        return res;

                }
                else
                {
                    //get account status
                    string AccountStatus = AlertMessage.Get_details("select AccountType  from Company_CentreAccountDetail with (nolock) where CentreID=" + CentreID.ToString());
                    ///check is avilable
                    if (AccountStatus == "Prepaid")
                    {
                        string BalanceAmt = AlertMessage.Get_details("select isnull(BalanceAmount,0) from Company_CentreAccountDetail with (nolock) where CentreID=" + CentreID.ToString());
                        if (System.Convert.ToDecimal(BalanceAmt) < CentreRateSum)
                        {
                            res.MessageName = "Your Balance Rs. " + BalanceAmt.ToString() + " Booking Amount Rs. " + CentreRateSum.ToString() + " is Not Available";
                            return res;
                        }
                    }
                    else if (AccountStatus == "Postpaid")
                    {
                        string BalanceAmt = AlertMessage.Get_details("select isnull(isnull(CreditLimit,0)+isnull(BalanceAmount,0),0)  from Company_CentreAccountDetail with (nolock) where CentreID=" + CentreID.ToString());
                        if (System.Convert.ToDecimal(BalanceAmt) < CentreRateSum)
                        {
                            res.MessageName = "Your Balance Rs. " + BalanceAmt.ToString() + " Booking Amount Rs. " + CentreRateSum.ToString() + " is Not Available";
                            return res;
                        }
                    }
                    else
                        return res;

                }
                return res;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns the current amount on the digital card whose RefID matches, or "0" when no
        /// non-deleted card is found.
        /// </summary>
        [WebMethod]
        public static string GetDigitalCardBalance(int ID)
        {
            try
            {
                string res = AlertMessage.Get_details("select isnull(CurrentAmount,0) from DigitalCard_CardDetail with (nolock) where deleted=0 and RefID=" + ID.ToString());
                res = res == "" ? "0" : res;
                return res;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Validates a coupon. For an active, undeleted, unused code it returns
        /// "AuthorityID*DiscountPer", such as "7*10"; otherwise an empty string. The code is
        /// counted first, then the two values are fetched by separate queries. SaveBooking marks
        /// the coupon as used later.
        /// </summary>
        [WebMethod]
        public static string CheckCouponCode(string Code)
        {
            try
            {
                string result = "";
                Code = EscapeSql(Code);
                int Count = Convert.ToInt32(AlertMessage.Get_details("select count(AuthorityID) from Coupon_CouponDetail with (nolock) where Deleted=0 and Active=1 and IsUsed=0 and CouponCode='" + Code + "'"));
                if (Count > 0)
                {
                    result = AlertMessage.Get_details("select AuthorityID from Coupon_CouponDetail with (nolock) where Deleted=0 and Active=1 and IsUsed=0 and CouponCode='" + Code + "'");
                    result = result + "*" + AlertMessage.Get_details("select DiscountPer from Coupon_CouponDetail with (nolock) where Deleted=0 and Active=1 and IsUsed=0 and CouponCode='" + Code + "'");
                }
                return result;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Lists up to 50 bookings, newest bill id first, from centres the user may access, between
        /// two dd/MM/yyyy dates and matching PatientFilter as a substring. A badly formatted date
        /// throws inside the try; the error is logged and the empty list returned. An expired
        /// session returns null.
        /// </summary>
        [WebMethod]
        public static LabOrderBookingList GetBookingPatientDetail(string FromDate, string ToDate, string PatientFilter)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            LabOrderBookingList objbrlist = new LabOrderBookingList();

            try
            {
                PatientFilter = EscapeSql(PatientFilter);

                // ToDate is moved one day on and compared with "<", so the whole last day is
                // included: with both dates on the same day the range covers exactly that day.
                // Both bounds are written as yyyyMMdd.
                string query = "select top 50 * from View_AllBookingDetail where CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "'  and Status=1) and BookingDate >= '" + System.DateTime.ParseExact(FromDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and BookingDate < '" + System.DateTime.ParseExact(ToDate, "dd/MM/yyyy", CultureInfo.InvariantCulture).AddDays(1).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "' and patientbookingfilter like '%" + PatientFilter + "%' order by billid desc";
                DataTable dt = AlertMessage.FillDataTable(query);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    LabOrderBooking objbrdetail = new LabOrderBooking();
                    objbrdetail.BillID = Convert.ToInt32(dt.Rows[i]["BillID"]);
                    objbrdetail.BillNo = dt.Rows[i]["BillNo"].ToString();
                    objbrdetail.Status = dt.Rows[i]["Status"].ToString();
                    objbrdetail.Statusclear = dt.Rows[i]["Statusclear"].ToString();
                    objbrdetail.UHID = dt.Rows[i]["UHID"].ToString();
                    objbrdetail.PatientName = dt.Rows[i]["PatientName"].ToString();
                    objbrdetail.Mobile = dt.Rows[i]["Mobile"].ToString();
                    objbrdetail.EmailID = dt.Rows[i]["EmailID"].ToString();
                    // Dates are sent back as dd/MM/yyyy text.
                    objbrdetail.BillOpenDate = Convert.ToDateTime(dt.Rows[i]["BookingDate"]).ToString("dd/MM/yyyy");
                    objbrdetail.NetAmount = dt.Rows[i]["NetAmount"].ToString();
                    objbrdetail.TotalPaidAmount = dt.Rows[i]["TotalPaid"].ToString();
                    objbrdetail.Code = dt.Rows[i]["Code"].ToString();
                    objbrdetail.CentreName = dt.Rows[i]["CentreName"].ToString();
                    objbrlist.Add(objbrdetail);
                }
                return objbrlist;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return objbrlist;
            }
        }

        /// <summary>
        /// Prepares printing of a bill and returns the URL of the output page. It stores the print
        /// procedure name for the page's navigation id, and the bill id, in session. The query
        /// string carries encoded copies of the navigation id, bill id and procedure name. An id of
        /// 0 or less returns "Error"; exceptions are logged and their message text returned. The
        /// navigation id must already be in session, where Page_Load puts it.
        /// </summary>
        [WebMethod]
        public static string PrintPathologyBill(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            try
            {
                if (ID > 0)
                {

                    HttpContext.Current.Session["DataInformation"] = null;
                    // The procedure is looked up from the NavigationID stored by Page_Load. If
                    // none is stored, the later ToString on null throws and its message is
                    // returned.
                    HttpContext.Current.Session["Procedure"] = AlertMessage.Get_details("select ProcedureName from Menu_MenuProcedure with (nolock) where NavigationID='" + HttpContext.Current.Session["NavigationID"] + "'");
                    HttpContext.Current.Session["ID"] = ID;

                    // Resolved through the current handler cast to Control, so it relies on the
                    // request being served by a page.
                    return ((Control)HttpContext.Current.Handler).ResolveUrl("~/Navigation/Output/OutputDisplay.aspx?@NavigationID=" + Security.Encryption.Encode(HttpContext.Current.Session["NavigationID"].ToString()) + "&@ID=" + Security.Encryption.Encode(ID.ToString()) + "&ProcedureName=" + Security.Encryption.Encode(HttpContext.Current.Session["Procedure"].ToString()));
                }
                return "Error";
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return ex.Message;
            }
        }

        /// <summary>
        /// Clears the session test list so the next booking starts empty; returns an empty string.
        /// </summary>
        [WebMethod]
        public static string EmptyBookingTestList()
        {
            try
            {
                HttpContext.Current.Session["TestList"] = null;
                return "";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Cancels a booking by marking it deleted. The caller needs the P_Delete right, and the
        /// bill must belong to a centre where the user has an active permission; otherwise an empty
        /// result is returned. A bill with any row in Labourtary_PathologyReporting is refused with
        /// MessageID 0. Otherwise the bill, its orders, receipts and vouchers are flagged Deleted
        /// with modification time and user, and MessageID 1 is returned. Failures give MessageID 0
        /// and "Software Error".
        /// </summary>
        [WebMethod]
        public static MessageDetail DeleteBooking(int ID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            MessageDetail result = new MessageDetail();
            // Rights and ownership are checked with a parameterised count; "0" means the bill does
            // not exist or is not in an allowed centre.
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/PathologyWorking/PatientBookingModify.aspx", "P_Delete")
                || AlertMessage.Get_details("select count(*) from Bill_BillDetail with (nolock) where BillID=@ID and CentreID in (select CentreID from Company_CentrePermissionDetail with (nolock) where UserID=@UserID and Status=1)", new System.Data.SqlClient.SqlParameter("@ID", ID), new System.Data.SqlClient.SqlParameter("@UserID", Common.GlobalProperties.UserLogin.UserID)) == "0")
                return result;

            try
            {
                string st = "";

                string query = "select * from Labourtary_PathologyReporting with (nolock) where BillID=" + ID.ToString();
                DataTable dt = AlertMessage.FillDataTable(query);

                // The four updates run as separate statements, one per table. If one throws, the
                // updates already run stay in place and the catch reports a software error.
                if (dt.Rows.Count>0)
                {
                    result.MessageID = 0;
                    result.MessageName = "Result Fill Selected Booking ! Delete Not Possible ";
                }
                else
                {
                    //update BillDetail
                    AlertMessage.Insert("update Bill_BillDetail set Deleted=1,MAT=getdate(),MBY='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "',Remark='Cancel By User' where BillID=" + ID.ToString(), out st);
                    //update OrderDetail
                    AlertMessage.Insert("update Bill_OrderDetail set Deleted=1,MAT=getdate(),MBY='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "' where BillID=" + ID.ToString(), out st);
                    //update ReceiptDetail
                    AlertMessage.Insert("update Bill_ReceiptDetail set Deleted=1,MAT=getdate(),MBY='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "' where BillID=" + ID.ToString(), out st);
                    //update VoucherDetail
                    AlertMessage.Insert("update Bill_VoucherDetail set Deleted=1,MAT=getdate(),MBY='" + Common.GlobalProperties.UserLogin.UserID.ToString() + "' where RefID=" + ID.ToString(), out st);
                    result.MessageID = 1;
                    result.MessageName = "Work Done";
                }

                return result;
            }
            catch (Exception ex)
            {
                result.MessageID = 0;
                result.MessageName = "Software Error";
                Common.GlobalMethods.WriteError("CR-DCBID-Error : " + ex.Message);
                return result;
            }
        }

        public static object AddCompanyAccount(decimal BookingAmount,int BID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            MessageDetail result = new MessageDetail();

            try
            {
                Database.Common.ParameterList objParam = new Database.Common.ParameterList();
                string spName = "Pro_Software_CompanyCutDetail";
                objParam.Add(new SQLParameter("@CAccountID", 0));
                objParam[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;
                objParam.Add(new SQLParameter("@BookingID", BID));
                objParam.Add(new SQLParameter("@BookingAmount", BookingAmount));
                objParam.Add(new SQLParameter("@AccountPer", Common.GlobalProperties.UserLogin.SoftwareCut));
                decimal acamount = BookingAmount * (Common.GlobalProperties.UserLogin.SoftwareCut / 100);
                objParam.Add(new SQLParameter("@AccountAmt", acamount));
                objParam.Add(new SQLParameter("@Active", true));
                objParam.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                objParam.Add(new SQLParameter("@Action", "I"));
                DatabaseHelper.ExecuteQuery.ExecuteNonQuery(spName, objParam, 0);

                result.MessageID = Convert.ToInt32(objParam[0].ParameterValue);
                result.MessageName = "Save Done";

                return result;
            }
            catch (Exception ex)
            {
                result.MessageID = 0;
                result.MessageName = "Software Error";
                Common.GlobalMethods.WriteError("CR-DCBID-Error : " + ex.Message);
                return result;
            }
        }

        [WebMethod]
        public static MessageDetail SaveDoctor(ConsutantDetail obj)
        {
            MessageDetail res = new MessageDetail();

            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;
            if (!Security.BusinessLogic.UserAccess.UserSession.HasRight("Navigation/PathologyWorking/PatientBookingModify.aspx", obj.DoctorID == 0 ? "P_Save" : "P_Update"))
            {
                res.MessageName = "";
                return res;
            }

            try
            {


                Database.Common.ParameterList objParam = new Database.Common.ParameterList();
                string spName = "Pro_Master_ConsultantDetail";
                objParam.Add(new SQLParameter("@DoctorID", obj.DoctorID));
                objParam[0].ParameterDirection = System.Data.ParameterDirection.InputOutput;

                objParam.Add(new SQLParameter("@DoctorCode", obj.DoctorCode));
                objParam.Add(new SQLParameter("@DoctorName", obj.DoctorName));
                objParam.Add(new SQLParameter("@DepartmentID", obj.DepartmentID));
                objParam.Add(new SQLParameter("@DoctorTypeID", obj.DoctorTypeID));
                objParam.Add(new SQLParameter("@CentreID", obj.CentreID));
                objParam.Add(new SQLParameter("@Qualification", obj.Qualification));
                objParam.Add(new SQLParameter("@SpecializationID", obj.SpecializationID));
                objParam.Add(new SQLParameter("@ClinicPhone", obj.ClinicPhone));
                objParam.Add(new SQLParameter("@Mobile", obj.Mobile));
                objParam.Add(new SQLParameter("@ResidensePhone", obj.ResidensePhone));
                objParam.Add(new SQLParameter("@LicenseNo", obj.LicenseNo));
                objParam.Add(new SQLParameter("@Address", obj.Address));
                objParam.Add(new SQLParameter("@EmailID", obj.EmailID));

                objParam.Add(new SQLParameter("@IsOTDoctor", obj.IsOTDoctor));
                objParam.Add(new SQLParameter("@IsOPD", obj.IsOPD));
                objParam.Add(new SQLParameter("@IsIPD", obj.IsIPD));

                objParam.Add(new SQLParameter("@ValidityDays", obj.ValidityDays));
                objParam.Add(new SQLParameter("@NoVisit", obj.NoVisit));
                objParam.Add(new SQLParameter("@OPDRoomId", obj.OPDRoomId));
                objParam.Add(new SQLParameter("@OPDLimit", obj.OPDLimit));
                objParam.Add(new SQLParameter("@IPDShowOnBill", obj.IPDShowOnBill));
                objParam.Add(new SQLParameter("@Photo", obj.Photo));
                objParam.Add(new SQLParameter("@IsAllowSign", obj.IsAllowSign));
                objParam.Add(new SQLParameter("@SignPhoto", obj.SignPhoto));   
                objParam.Add(new SQLParameter("@SMSMobileNo", obj.SMSMobileNo));                  
                objParam.Add(new SQLParameter("@Active", obj.Active));
                objParam.Add(new SQLParameter("@StateID", obj.StateID));
                objParam.Add(new SQLParameter("@CityID", obj.CityID));
                objParam.Add(new SQLParameter("@AreaID", obj.AreaID));
                objParam.Add(new SQLParameter("@IsRateList", obj.IsRateList));
                objParam.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));
                objParam.Add(new SQLParameter("@AccountPost", obj.AccountPost));
                objParam.Add(new SQLParameter("@AccountPostType", obj.AccountPostType));

                // The action follows the incoming id, the same rule the right check uses.
                if (obj.DoctorID == 0)
                    objParam.Add(new SQLParameter("@Action", "I"));
                else
                    objParam.Add(new SQLParameter("@Action", "U"));

                DatabaseHelper.ExecuteQuery.ExecuteNonQuery(spName, objParam, 0);
                res.MessageID = Convert.ToInt32(objParam[0].ParameterValue);
                if (obj.DoctorID == 0)
                    res.MessageName = "Save Done";
                else
                    res.MessageName = "Modify Done";

                return res;
            }
            catch (Exception ex)
            {
                res.MessageName = "";
                Common.GlobalMethods.WriteError(ex.Message);
                return res;
            }
        }

        /// <summary>
        /// Queues booking-modification SMS messages for up to three recipients, each switched on by
        /// its own setting: SSMSD for the referring doctor, SSMSP for the patient on the bill,
        /// SSMSC for the centre. For each enabled recipient the mobile number is looked up and
        /// GetSMSTemplate builds the text from "BookingModify" and the recipient kind. The message
        /// is saved for sending only when a number was found. The result says "Send SMS" whether or
        /// not anything was queued.
        /// </summary>
        public static MessageDetail SendSMS(int BookingID,int CentreID, int DoctorID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            MessageDetail res = new MessageDetail();
            try
            {
                string headername = "";
                string str = "";
                Boolean Active = false;

                // The filter already requires Active, so Active ends true exactly when an enabled
                // SSMSD setting exists.
                IEnumerable<SettingInfo> Filtersetting = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SSMSD" && o.Active == true);
                foreach (var item in Filtersetting)
                {
                    Active = item.Active;
                    headername = item.SettingDetail;
                }

                if (Active)
                {
                    string Mobile = AlertMessage.Get_details("select SMSMobileNo from Doctor_DoctorDetail with (nolock)  where DoctorID='" + DoctorID.ToString() + "' and Active=1 and Deleted=0");
                    string message = Common.GlobalMethods.GetSMSTemplate(Convert.ToInt32(BookingID), "BookingModify", "SMS", "Doctor");
                    str = "";
                    SMSReportingDetail obj = new SMSReportingDetail();
                    obj.SSID = 0;
                    obj.SMSStatus = false;
                    obj.SuccessCount = 0;
                    obj.FailCount = 0;
                    obj.Message = message;
                    obj.Mobile = Mobile;
                    obj.Message = message;
                    obj.Detail = message;
                    obj.LinkDetail = "";
                    obj.IsAttatchment = true;
                    if (Mobile != "")
                        Security.SoftwareEmail.SaveSMSDetail(obj);
                }

                // Reset so the patient check depends only on its own setting.
                Active = false;
                IEnumerable<SettingInfo> Filtersetting1 = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SSMSP" && o.Active == true);
                foreach (var item in Filtersetting1)
                {
                    Active = item.Active;
                    headername = item.SettingDetail;
                }

                if (Active)
                {
                    // The patient is found through the bill's RefID.
                    string Mobile = AlertMessage.Get_details("select Mobile from Patient_PatientDetail with (nolock) where PatientID=(select RefID from Bill_BillDetail  where BilliD='" + BookingID.ToString() + "')  and Active=1 and Deleted=0");
                    string message = Common.GlobalMethods.GetSMSTemplate(Convert.ToInt32(BookingID), "BookingModify", "SMS", "Patient");
                    str = "";
                    SMSReportingDetail obj = new SMSReportingDetail();
                    obj.SSID = 0;
                    obj.SMSStatus = false;
                    obj.SuccessCount = 0;
                    obj.FailCount = 0;
                    obj.Message = message;
                    obj.Mobile = Mobile;
                    obj.Message = message;
                    obj.Detail = message;
                    obj.LinkDetail = "";
                    obj.IsAttatchment = true;
                    if (Mobile != "")
                        Security.SoftwareEmail.SaveSMSDetail(obj);
                }

                Active = false;
                IEnumerable<SettingInfo> Filtersetting2 = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SSMSC" && o.Active == true);
                foreach (var item in Filtersetting2)
                {
                    Active = item.Active;
                    headername = item.SettingDetail;
                }

                if (Active)
                {
                    string Mobile = AlertMessage.Get_details("select Mobile from Company_CentreDetail with (nolock) where CentreID='" + CentreID.ToString() + "' and Active=1 and Deleted=0");
                    string message = Common.GlobalMethods.GetSMSTemplate(Convert.ToInt32(BookingID), "BookingModify", "SMS", "Centre");
                    str = "";
                    SMSReportingDetail obj = new SMSReportingDetail();
                    obj.SSID = 0;
                    obj.SMSStatus = false;
                    obj.SuccessCount = 0;
                    obj.FailCount = 0;
                    obj.Message = message;
                    obj.Mobile = Mobile;
                    obj.Message = message;
                    obj.Detail = message;
                    obj.LinkDetail = "";
                    obj.IsAttatchment = true;
                    if (Mobile != "")
                        Security.SoftwareEmail.SaveSMSDetail(obj);
                }
                

                res.MessageID = 1;
                res.MessageName = "Send SMS";

                return res;

            }
            catch (Exception ex)
            {
                res.MessageID = 0;
                res.MessageName = "Software Error";
                Common.GlobalMethods.WriteError("CR-DCBID-Error : " + ex.Message);
                return res;
            }
        }

        /// <summary>
        /// Queues booking-modification e-mails the same way SendSMS queues texts, using settings
        /// SMAILD (doctor), SMAILP (patient) and SMAILC (centre). The template text becomes both
        /// subject and detail, and the message body is "PFA". The result says "Send mail" unless an
        /// exception occurs.
        /// </summary>
        public static MessageDetail SendMail(int BookingID, int CentreID, int DoctorID)
        {
            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            MessageDetail res = new MessageDetail();
            try
            {
                string headername = "";
                string str = "";
                Boolean Active = false;

                IEnumerable<SettingInfo> Filtersetting = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SMAILD" && o.Active == true);
                foreach (var item in Filtersetting)
                {
                    Active = item.Active;
                    headername = item.SettingDetail;
                }

                if (Active)
                {
                    string EmailID = AlertMessage.Get_details("select EmailID from Doctor_DoctorDetail with (nolock)  where DoctorID='" + DoctorID.ToString() + "' and Active=1 and Deleted=0");
                    string message = Common.GlobalMethods.GetSMSTemplate(Convert.ToInt32(BookingID), "BookingModify", "Email", "Doctor");
                    str = "";
                    EmailSendDetail obj = new EmailSendDetail();
                    obj.ESID = 0;
                    obj.EmailStatus = false;
                    obj.EmailSuccessCount = 0;
                    obj.EmailFailCount = 0;
                    obj.Message = "PFA";
                    obj.EmailID = EmailID;
                    obj.Subject = message;
                    obj.Detail = message;
                    obj.Attatchment = "";
                    obj.Active = true;
                    Security.SoftwareEmail.SaveEmailDetail(obj);
                }

                // Reset before the patient setting is checked.
                Active = false;
                IEnumerable<SettingInfo> Filtersetting1 = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SMAILP" && o.Active == true);
                foreach (var item in Filtersetting1)
                {
                    Active = item.Active;
                    headername = item.SettingDetail;
                }

                if (Active)
                {
                    string EmailID = AlertMessage.Get_details("select EmailID from Patient_PatientDetail with (nolock) where PatientID=(select RefID from Bill_BillDetail  where BilliD='" + BookingID.ToString() + "')  and Active=1 and Deleted=0");
                    string message = Common.GlobalMethods.GetSMSTemplate(Convert.ToInt32(BookingID), "BookingModify", "Email", "Patient");
                    str = "";
                    EmailSendDetail obj = new EmailSendDetail();
                    obj.ESID = 0;
                    obj.EmailStatus = false;
                    obj.EmailSuccessCount = 0;
                    obj.EmailFailCount = 0;
                    obj.Message = "PFA";
                    obj.EmailID = EmailID;
                    obj.Subject = message;
                    obj.Detail = message;
                    obj.Attatchment = "";
                    obj.Active = true;
                    Security.SoftwareEmail.SaveEmailDetail(obj);
                }

                Active = false;
                IEnumerable<SettingInfo> Filtersetting2 = Common.GlobalProperties.SettingDetail.Where(o => o.SettingCode == "SMAILC" && o.Active == true);
                foreach (var item in Filtersetting2)
                {
                    Active = item.Active;
                    headername = item.SettingDetail;
                }

                if (Active)
                {
                    string EmailID = AlertMessage.Get_details("select EmailID from Company_CentreDetail with (nolock) where CentreID='" + CentreID.ToString() + "' and Active=1 and Deleted=0");
                    string message = Common.GlobalMethods.GetSMSTemplate(Convert.ToInt32(BookingID), "BookingModify", "Email", "Centre");
                    str = "";
                    EmailSendDetail obj = new EmailSendDetail();
                    obj.ESID = 0;
                    obj.EmailStatus = false;
                    obj.EmailSuccessCount = 0;
                    obj.EmailFailCount = 0;
                    obj.Message = "PFA";
                    obj.EmailID = EmailID;
                    obj.Subject = message;
                    obj.Detail = message;
                    obj.Attatchment = "";
                    obj.Active = true;
                    Security.SoftwareEmail.SaveEmailDetail(obj);
                }


                res.MessageID = 1;
                res.MessageName = "Send mail";

                return res;

            }
            catch (Exception ex)
            {
                res.MessageID = 0;
                res.MessageName = "Software Error";
                Common.GlobalMethods.WriteError("CR-DCBID-Error : " + ex.Message);
                return res;
            }
        }

        /// <summary>
        /// Asks the database function udf_GetCentreNo for the centre's registration number, passing
        /// today's date as yyyyMMdd. Errors are logged and "Error Found" is returned.
        /// </summary>
        [WebMethod]
        public static string GetCentreRegistrationNo(int ID)
        {
            try
            {
                string res = "";
                res = AlertMessage.Get_details("select dbo.udf_GetCentreNo(" + ID.ToString() + ",'" + System.DateTime.ParseExact(DateTime.Now.ToString("dd/MM/yyyy"), "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "')");
                return res;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return "Error Found";
            }
        }

        /// <summary>
        /// Loads a booking for editing through GetBookingObject, which also replaces the session
        /// test list. Returns null when the session has expired or the load fails.
        /// </summary>
        [WebMethod]
        public static object GetBookingDetail(int BillID)
        {

            if (!Security.BusinessLogic.UserAccess.UserSession.CheckSession())
                return null;

            try
            {
                LabOrderBookingDetail objbr = new LabOrderBookingDetail();
                objbr = GetBookingObject(BillID);
                return objbr;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Loads a bill through sp_Booking_getBookingDetail, which returns four result tables read
        /// by position: 0 the bill, 1 its order rows, 2 the receipt, 3 the patient. The order rows
        /// replace the session test list, which is how editing a booking begins; SaveInvestigation,
        /// DeleteRow and SaveBooking then work on that list. Exceptions are rethrown.
        /// </summary>
        public static LabOrderBookingDetail GetBookingObject(int BillID)
        {
            LabOrderBookingDetail objbr = new LabOrderBookingDetail();
            Database.Common.ParameterList objParam = new Database.Common.ParameterList();

            try
            {
                string spName = "sp_Booking_getBookingDetail";
                objParam.Add(new SQLParameter("@BillID", BillID));

                DataSet ds = DatabaseHelper.ExecuteQuery.ExecuteDataSet(spName, objParam);

                if (ds.Tables[0].Rows.Count > 0)
                {
                    // The order list is created here, together with the bill header.
                    objbr.objbooking = new LabOrderBooking();
                    objbr.objbooking.BillID = Convert.ToInt32(ds.Tables[0].Rows[0]["BillID"]);
                    objbr.objbooking.RefID = Convert.ToInt32(ds.Tables[0].Rows[0]["RefID"]);

                    objbr.objbooking.BillType = ds.Tables[0].Rows[0]["BillType"].ToString();
                    objbr.objbooking.CreditorID = Convert.ToInt32(ds.Tables[0].Rows[0]["CreditorID"]);
                    objbr.objbooking.BillNo = ds.Tables[0].Rows[0]["BillNo"].ToString();
                    objbr.objbooking.TestList = ds.Tables[0].Rows[0]["TestList"].ToString();
                    objbr.objbooking.BillOpenDate = Convert.ToDateTime(ds.Tables[0].Rows[0]["BillOpenDate"]).ToString("dd/MM/yyyy");
                    objbr.objbooking.BillAmount = ds.Tables[0].Rows[0]["BillAmount"].ToString();
                    objbr.objbooking.DiscountAmount = ds.Tables[0].Rows[0]["DiscountAmount"].ToString();
                    objbr.objbooking.TaxAmount = ds.Tables[0].Rows[0]["TaxAmount"].ToString();
                    objbr.objbooking.NetAmount = ds.Tables[0].Rows[0]["NetAmount"].ToString();
                    objbr.objbooking.BillStatus = ds.Tables[0].Rows[0]["BillStatus"].ToString();
                    objbr.objbooking.DischargeNo = ds.Tables[0].Rows[0]["DischargeNo"].ToString();
                    objbr.objbooking.CentreAmount = Convert.ToDecimal(ds.Tables[0].Rows[0]["CentreAmount"]);
                    objbr.objbooking.DoctorAmount = Convert.ToDecimal(ds.Tables[0].Rows[0]["DoctorAmount"]);
                    objbr.objbooking.CentreID = Convert.ToInt32(ds.Tables[0].Rows[0]["CentreID"]);
                    objbr.objbooking.RefDoctorID = Convert.ToInt32(ds.Tables[0].Rows[0]["RefDoctorID"]);
                    objbr.objbooking.ClientID = Convert.ToInt32(ds.Tables[0].Rows[0]["ClientID"]);
                    objbr.objbooking.ExtraBy = Convert.ToInt32(ds.Tables[0].Rows[0]["ExtraBy"]);
                    objbr.objbooking.DiscountBy = Convert.ToInt32(ds.Tables[0].Rows[0]["DiscountBy"]);
                    objbr.objbookingOrder = new LabOrderDetailList();
                }
                for (int i = 0; i < ds.Tables[1].Rows.Count; i++)
                {
                    LabOrderDetail objorder = new LabOrderDetail();
                    objorder.OrderID = Convert.ToInt32(ds.Tables[1].Rows[i]["OrderID"]);
                    objorder.BillID = Convert.ToInt32(ds.Tables[1].Rows[i]["BillID"]);
                    // OrderNo is kept both as text and as a number; UpdateBookingDetail sends the
                    // number back.
                    objorder.ONo = ds.Tables[1].Rows[i]["OrderNo"].ToString();
                    objorder.OrderNo = Convert.ToInt32(ds.Tables[1].Rows[i]["OrderNo"]);
                    objorder.IsUrgent = Convert.ToBoolean(ds.Tables[1].Rows[i]["IsUrgent"]);
                    objorder.ItemID = Convert.ToInt32(ds.Tables[1].Rows[i]["ItemID"]);
                    // One extra query per order row fetches the test code and name. A row whose
                    // test is not in LabMaster_Test makes Rows[0] throw.
                    DataTable dtInvest = AlertMessage.FillDataTable("select * from LabMaster_Test with (nolock) where TestID=" + objorder.ItemID.ToString() + "");
                    objorder.TestCode = dtInvest.Rows[0]["TestCode"].ToString();
                    objorder.TestName = dtInvest.Rows[0]["TestName"].ToString();
                    objorder.IsProfile = Convert.ToBoolean(ds.Tables[1].Rows[i]["IsProfile"]);
                    // Uses the same "Profile"/"Test" labels that SaveInvestigation sets.
                    objorder.ProfileInfo = objorder.IsProfile == true ? "Profile" : "Test";
                    objorder.ProfileID = Convert.ToInt32(ds.Tables[1].Rows[i]["ProfileID"]);
                    objorder.DeliveryDate = Convert.ToDateTime(ds.Tables[1].Rows[i]["DeliveryDate"]).ToString("dd/MM/yyyy");
                    objorder.PrescDoctorID = Convert.ToInt32(ds.Tables[1].Rows[i]["PrescDoctorID"]);
                    objorder.CondDoctorID = Convert.ToInt32(ds.Tables[1].Rows[i]["CondDoctorID"]);
                    objorder.ItemRate = Convert.ToDecimal(ds.Tables[1].Rows[i]["ItemRate"]);
                    objorder.ItemQty = Convert.ToDecimal(ds.Tables[1].Rows[i]["ItemQty"]);
                    objorder.ItemTotalAmount = Convert.ToDecimal(ds.Tables[1].Rows[i]["ItemTotalAmount"]);
                    objorder.ItemDiscountPer = Convert.ToDecimal(ds.Tables[1].Rows[i]["ItemDiscountPer"]);
                    objorder.ItemDiscountAmt = Convert.ToDecimal(ds.Tables[1].Rows[i]["ItemDiscountAmt"]);
                    objorder.ItemDiscountAuthID = Convert.ToInt32(ds.Tables[1].Rows[i]["ItemDiscountAuthID"]);
                    objorder.ItemTaxAmount = Convert.ToDecimal(ds.Tables[1].Rows[i]["ItemTaxAmount"]);
                    objorder.CGST = Convert.ToDecimal(ds.Tables[1].Rows[i]["CGST"]);
                    objorder.SGST = Convert.ToDecimal(ds.Tables[1].Rows[i]["SGST"]);
                    objorder.IGST = Convert.ToDecimal(ds.Tables[1].Rows[i]["IGST"]);
                    objorder.IGSTAmt = Convert.ToDecimal(ds.Tables[1].Rows[i]["IGSTAmt"]);
                    objorder.CGSTAmt = Convert.ToDecimal(ds.Tables[1].Rows[i]["CGSTAmt"]);
                    objorder.SGSTAmt = Convert.ToDecimal(ds.Tables[1].Rows[i]["SGSTAmt"]);
                    objorder.ItemNetAmount = Convert.ToDecimal(ds.Tables[1].Rows[i]["ItemNetAmount"]);
                    objorder.Remark = ds.Tables[1].Rows[i]["Remark"].ToString();
                    objorder.Active = Convert.ToBoolean(ds.Tables[1].Rows[i]["Active"]);
                    objorder.LISActive = Convert.ToBoolean(ds.Tables[1].Rows[i]["LISActive"]);
                    objorder.CentreRate = Convert.ToDecimal(ds.Tables[1].Rows[i]["CentreRate"]);
                    objorder.DoctorRate = Convert.ToDecimal(ds.Tables[1].Rows[i]["DoctorRate"]);
                    objbr.objbookingOrder.Add(objorder);
                }

                // Loaded rows keep their OrderID, so on save they are sent as updates while newly
                // added rows are sent as inserts.
                HttpContext.Current.Session["TestList"] = objbr.objbookingOrder;
                objbr.objReceipt = new LabOrderReceipt();
                LabOrderReceipt objreceipt = new LabOrderReceipt();

                if (ds.Tables[2].Rows.Count > 0)
                {
                    objreceipt.ReceiptID = Convert.ToInt32(ds.Tables[2].Rows[0]["ReceiptID"]);
                    objreceipt.BillID = Convert.ToInt32(ds.Tables[2].Rows[0]["BillID"]);
                    objreceipt.PayableAmount = Convert.ToDecimal(ds.Tables[2].Rows[0]["PayableAmount"]);
                    objreceipt.PaidAmount = Convert.ToDecimal(ds.Tables[2].Rows[0]["PaidAmount"]);
                    objreceipt.Paymode = Convert.ToInt32(ds.Tables[2].Rows[0]["Paymode"]);
                    objreceipt.ReceiptType = ds.Tables[2].Rows[0]["ReceiptType"].ToString();
                    objreceipt.ReceiptNo = ds.Tables[2].Rows[0]["ReceiptNo"].ToString();
                    objreceipt.ReceiptDate = Convert.ToDateTime(ds.Tables[2].Rows[0]["ReceiptDate"]).ToString("dd/MM/yyyy");
                    objreceipt.SlipNo = Convert.ToInt32(ds.Tables[2].Rows[0]["SlipNo"]);
                    objreceipt.IsCash = Convert.ToBoolean(ds.Tables[2].Rows[0]["IsCash"]);
                    objreceipt.IsCard = Convert.ToBoolean(ds.Tables[2].Rows[0]["IsCard"]);
                    objreceipt.IsCheque = Convert.ToBoolean(ds.Tables[2].Rows[0]["IsCheque"]);
                    objreceipt.IsEwallet = Convert.ToBoolean(ds.Tables[2].Rows[0]["IsEwallet"]);
                    // Convert.ToInt32 rounds decimal amounts to the nearest whole number, with
                    // halves going to the even number: 10.5 becomes 10 and 11.5 becomes 12.
                    objreceipt.CashAmount = Convert.ToInt32(ds.Tables[2].Rows[0]["CashAmount"]);
                    objreceipt.CardAmount = Convert.ToInt32(ds.Tables[2].Rows[0]["CardAmount"]);
                    objreceipt.CardNumber = ds.Tables[2].Rows[0]["CardNumber"].ToString();
                    objreceipt.CardHolderName = ds.Tables[2].Rows[0]["CardHolderName"].ToString();
                    objreceipt.CardTransactionNo = ds.Tables[2].Rows[0]["CardTransactionNo"].ToString();
                    // Dates go out as dd/MM/yyyy, the pattern UpdateBookingDetail parses, so
                    // values the client returns unchanged parse again.
                    objreceipt.CardDate = Convert.ToDateTime(ds.Tables[2].Rows[0]["CardDate"]).ToString("dd/MM/yyyy");
                    objreceipt.CardBankID = Convert.ToInt32(ds.Tables[2].Rows[0]["CardBankID"]);
                    objreceipt.MachineID = Convert.ToInt32(ds.Tables[2].Rows[0]["MachineID"]);
                    objreceipt.ChequeAmount = Convert.ToInt32(ds.Tables[2].Rows[0]["ChequeAmount"]);
                    objreceipt.ChequeNumber = ds.Tables[2].Rows[0]["ChequeNumber"].ToString();
                    objreceipt.ChequeHolderName = ds.Tables[2].Rows[0]["ChequeHolderName"].ToString();
                    objreceipt.ChequeBankID = Convert.ToInt32(ds.Tables[2].Rows[0]["ChequeBankID"]);
                    objreceipt.ChequeDate = Convert.ToDateTime(ds.Tables[2].Rows[0]["ChequeDate"]).ToString("dd/MM/yyyy");
                    objreceipt.EwalletAmount = Convert.ToInt32(ds.Tables[2].Rows[0]["EwalletAmount"]);
                    objreceipt.EwalletTypeID = Convert.ToInt32(ds.Tables[2].Rows[0]["EwalletTypeID"]);
                    objreceipt.EwalletTransactionNo = ds.Tables[2].Rows[0]["EwalletTransactionNo"].ToString();
                    objreceipt.EwalletDate = Convert.ToDateTime(ds.Tables[2].Rows[0]["EwalletDate"]).ToString("dd/MM/yyyy");
                    objreceipt.Remark = ds.Tables[2].Rows[0]["Remark"].ToString();
                    objreceipt.AuthID = Convert.ToInt32(ds.Tables[2].Rows[0]["AuthID"]);
                }
                objbr.objReceipt = objreceipt;

                //getpatientdetail

                objbr.objPatient = new PatientDetail();
                PatientDetail objpatientDetail = new PatientDetail();
                if (ds.Tables[3].Rows.Count > 0)
                {
                    objpatientDetail.RecordID = Convert.ToInt32(ds.Tables[3].Rows[0]["RecordID"]);
                    objpatientDetail.PatientID = Convert.ToInt32(ds.Tables[3].Rows[0]["PatientID"]);
                    objpatientDetail.PatientCategoryID = Convert.ToInt32(ds.Tables[3].Rows[0]["PatientCategoryID"]);
                    objpatientDetail.CentreID = Convert.ToInt32(ds.Tables[3].Rows[0]["CentreID"]);
                    objpatientDetail.TPASponserID = Convert.ToInt32(ds.Tables[3].Rows[0]["TPASponsorID"]);
                    objpatientDetail.DoctorID = Convert.ToInt32(ds.Tables[3].Rows[0]["DoctorID"]);
                    objpatientDetail.UHID = ds.Tables[3].Rows[0]["UHID"].ToString();
                    objpatientDetail.Title = Convert.ToInt32(ds.Tables[3].Rows[0]["Title"]);
                    objpatientDetail.PatientName = ds.Tables[3].Rows[0]["PatientName"].ToString();
                    objpatientDetail.GTitle = Convert.ToInt32(ds.Tables[3].Rows[0]["GTitle"]);
                    objpatientDetail.GuardianName = ds.Tables[3].Rows[0]["GuardianName"].ToString();
                    objpatientDetail.GuardianRelationID = Convert.ToInt32(ds.Tables[3].Rows[0]["GuardianRelationID"]);
                    objpatientDetail.Mobile = ds.Tables[3].Rows[0]["Mobile"].ToString();
                    objpatientDetail.EmailID = ds.Tables[3].Rows[0]["EmailID"].ToString();
                    objpatientDetail.IDTypeID = Convert.ToInt32(ds.Tables[3].Rows[0]["IDTypeID"]);
                    objpatientDetail.IDTypeNo = ds.Tables[3].Rows[0]["IDTypeNo"].ToString();
                    objpatientDetail.CasteID = Convert.ToInt32(ds.Tables[3].Rows[0]["CasteID"]);
                    objpatientDetail.ReligionID = Convert.ToInt32(ds.Tables[3].Rows[0]["ReligionID"]);
                    objpatientDetail.GenderID = ds.Tables[3].Rows[0]["GenderID"].ToString();
                    objpatientDetail.AgeYear = Convert.ToInt32(ds.Tables[3].Rows[0]["AgeYear"]);
                    objpatientDetail.AgeMonth = Convert.ToInt32(ds.Tables[3].Rows[0]["AgeMonth"]);
                    objpatientDetail.AgeDay = Convert.ToInt32(ds.Tables[3].Rows[0]["AgeDay"]);
                    objpatientDetail.DOB = Convert.ToDateTime(ds.Tables[3].Rows[0]["DOB"]).ToString("dd/MM/yyyy");
                    objpatientDetail.BloodGroupID = Convert.ToInt32(ds.Tables[3].Rows[0]["BloodGroupID"]);
                    objpatientDetail.OccupationID = Convert.ToInt32(ds.Tables[3].Rows[0]["OccupationID"]);
                    objpatientDetail.Address = ds.Tables[3].Rows[0]["Address"].ToString();
                    objpatientDetail.PinCode = ds.Tables[3].Rows[0]["PinCode"].ToString();
                    objpatientDetail.StateID = Convert.ToInt32(ds.Tables[3].Rows[0]["StateID"]);
                    objpatientDetail.CityID = Convert.ToInt32(ds.Tables[3].Rows[0]["CityID"]);
                    objpatientDetail.AreaID = Convert.ToInt32(ds.Tables[3].Rows[0]["AreaID"]);
                    objpatientDetail.NationalityID = Convert.ToInt32(ds.Tables[3].Rows[0]["NationalityID"]);
                    objpatientDetail.Remark = ds.Tables[3].Rows[0]["Remark"].ToString();
                    objpatientDetail.EPersonName = ds.Tables[3].Rows[0]["CareName"].ToString();
                    objpatientDetail.EMobileNo = ds.Tables[3].Rows[0]["CareMobile"].ToString();
                    objpatientDetail.DoctorName = ds.Tables[3].Rows[0]["DoctorName"].ToString();
                    objpatientDetail.RegistrationDate = Convert.ToDateTime(ds.Tables[3].Rows[0]["RegistrationDate"]).ToString("dd/MM/yyyy");
                    // RegistrationTime is sent as HH:mm:ss.
                    objpatientDetail.RegistrationTime = Convert.ToDateTime(ds.Tables[3].Rows[0]["RegistrationTime"]).ToString("HH:mm:ss");
                    objpatientDetail.PatientPhoto = ds.Tables[3].Rows[0]["PatientPhoto"].ToString();
                    objpatientDetail.Active = Convert.ToBoolean(ds.Tables[3].Rows[0]["Active"]);
                }
                objbr.objPatient = objpatientDetail;

                return objbr;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the number of non-deleted receipts for a bill as text, or "Error Found" after
        /// logging an error.
        /// </summary>
        [WebMethod]
        public static string Getslipdetail(int BillID)
        {
            try
            {

                string s = "";
                s = AlertMessage.Get_details("select count(*) from Bill_ReceiptDetail where BillID='" + BillID.ToString() + "' and Deleted=0 ");

                return s;

            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return "Error Found";
            }
        }

        /// <summary>
        /// Returns Option1 of a head-list entry, or "0" when it is empty or on error.
        /// </summary>
        [WebMethod]
        public static string getFixedvalue(int FID, string Type)
        {
            try
            {
                string str = AlertMessage.Get_details("select Option1 from Master_HeadListdetail where HeadDetailID=" + FID.ToString() + " ");
                if (str == "") return "0";
                return str;
            }
            catch (Exception ex)
            {
               
                Common.GlobalMethods.WriteError(ex.ToString());
                return "0";
            }
        }

        /// <summary>
        /// Runs Pro_Labourtary_AutoSampleCollect for a bill; returns 1 on success and 0 after
        /// logging an error. SaveBooking calls it only when the AMSC setting is enabled.
        /// </summary>
        public static int AutomaticSampleCollect(int BillID)
        {
            try
            {
                string s = "";

                Database.Common.ParameterList objParam = new Database.Common.ParameterList();
                string spName = "Pro_Labourtary_AutoSampleCollect";
                objParam.Add(new SQLParameter("@BillID", BillID));
                objParam.Add(new SQLParameter("@Action", "I"));
                objParam.Add(new SQLParameter("@LoginID", Common.GlobalProperties.UserLogin.UserID));

                DatabaseHelper.ExecuteQuery.ExecuteNonQuery(spName, objParam, 0);

                return 1;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return 0;
            }

        }

        /// <summary>
        /// True when at least one patient already has this mobile number; false when none does, or
        /// on error.
        /// </summary>
        [WebMethod]
        public static bool CheckMobile(string Mobile)
        {
            try
            {
                string s = "";
                string query = "select count(*) from Patient_PatientDetail where Mobile='" + EscapeSql(Mobile) + "'";
                s = AlertMessage.Get_details(query);
                if (s == "0")
                    return false;
                else
                    return true;
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Doubles every single quote so the text can sit inside a quoted SQL literal: it's becomes
        /// it''s. Null is returned unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            if (value == null)
                return null;
            return value.Replace("'", "''");
        }

        #endregion
    }
}
