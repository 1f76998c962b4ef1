/*
 * Generates a login code image for the signed-in user and resolves the stored key back to that
 * user's full profile. Page_Load gives the user a fresh QRCodeLogin key on first load. Barcode
 * turns Link plus the encoded key into a barcode or QR image returned as a data URI. GetUserByID
 * loads the user row only while QRActive is 1, then clears that flag. The QRCodeLogin column is
 * the state these steps share, so each method acts on whatever key the most recent first load
 * stored.
 */
using AppCode.BO;
using Common;
using Database.Common;
using Database.DatabaseHelper;
using log4net;
using QRCoder;
using Security.BusinessLogic.UserAccess;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;

namespace LabMS.Navigation.About
{
    public partial class BarcodeLoginTest : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                string msg = "";
                // NEWID() produces a new GUID on each run, so every non-postback visit replaces
                // the key that earlier images were built from; postbacks keep the current key.
                VeltaVex.AlertMessage.Insert("update User_UserDetail set QRCOdeLogin=NEWID() where UserID='" + GlobalProperties.UserLogin.UserID + "'", out msg);
            }
        }

        [WebMethod]
        public static string Barcode(int Number,string type, string Link)
        {
            try
            {
                string Key = VeltaVex.AlertMessage.Get_details("select QRCodeLogin from User_UserDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'");
                // The encoded key is appended to Link as-is with no separator, so any delimiter
                // the key needs must already end Link.
                Key = Link+Security.Encryption.Encode(Key);
                byte[] byteArray;

                // Only the exact value "B" selects a barcode; any other type, including lowercase
                // b or null, produces a QR code.
                if (type == "B")
                  byteArray=  Common.GlobalMethods.CreateBarcode(Key);
                else
                   byteArray = Common.GlobalMethods.CreateQRCode(Key);

               string base64String = Convert.ToBase64String(byteArray);

                // The image bytes become a data URI labelled as PNG, ready to be used directly as
                // an img source.
                return "data:image/png;base64," + base64String; 
            }
            catch (Exception ex)
            { 
                // Any failure yields an empty string instead of an image URI, and the exception is
                // not logged.
                return ""; }
        }

        [WebMethod]
        public static UserInfo GetUserByID()
        {
            // Without a valid session the caller gets null rather than an empty profile object.
            if (!UserSession.CheckSession()) return null;
            UserInfo objParameter = new UserInfo();
            try
            {
                string QR = VeltaVex.AlertMessage.Get_details("select QRCodeLogin from User_UserDetail with (nolock) where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'");
                // Matching on both the key and QRActive=1 means a profile is returned only while
                // the flag is still on.
                string Qry = "select * from View_UserGridDetail with (nolock) where QRCodeLogin='" + QR + "' and QRActive=1";
                DataTable dtbl = VeltaVex.AlertMessage.FillDataTable(Qry);
                string msg = "";
                // The flag is cleared after the select, whether or not a row matched, so a second
                // call with the same key returns an empty UserInfo. Running this update before the
                // select would make the select never match.
                VeltaVex.AlertMessage.Insert("update User_UserDetail set QRActive=0 where UserID='" + GlobalProperties.UserLogin.UserID.ToString() + "'", out msg);

                // If several rows match, each overwrites the same object and the last one wins;
                // with no rows the object keeps its default values.
                for (int i = 0; i < dtbl.Rows.Count; i++)
                {
                    objParameter.UserID = Convert.ToInt32(dtbl.Rows[i]["UserID"]);
                    objParameter.RoleID = Convert.ToInt32(dtbl.Rows[i]["RoleID"]);
                    objParameter.FullName = dtbl.Rows[i]["FullName"].ToString();
                    objParameter.Title = dtbl.Rows[i]["Title"].ToString();
                    objParameter.Gender = dtbl.Rows[i]["Gender"].ToString();
                    objParameter.StateID = Convert.ToInt32(dtbl.Rows[i]["StateID"]);
                    objParameter.CityID = Convert.ToInt32(dtbl.Rows[i]["CityID"]);
                    objParameter.AreaID = Convert.ToInt32(dtbl.Rows[i]["AreaID"]);
                    objParameter.BloodGroup = dtbl.Rows[i]["BloodGroup"].ToString();
                    objParameter.Education = dtbl.Rows[i]["Education"].ToString();
                    objParameter.Religion = dtbl.Rows[i]["Religion"].ToString();
                    objParameter.MaritialStatus = dtbl.Rows[i]["MaritialStatus"].ToString();
                    objParameter.Spouse = dtbl.Rows[i]["Spouse"].ToString();
                    // Convert.ToDateTime throws on a DBNull column and sends control to the catch
                    // block with only the fields assigned so far. The same holds for every other
                    // date and Convert.ToInt32 conversion in this loop.
                    objParameter.Anniversary = Convert.ToDateTime(dtbl.Rows[i]["Anniversary"]).ToString("dd/MM/yyyy");
                    objParameter.FatherName = dtbl.Rows[i]["FatherName"].ToString();
                    objParameter.MotherName = dtbl.Rows[i]["MotherName"].ToString();
                    objParameter.PAN = dtbl.Rows[i]["PAN"].ToString();
                    objParameter.Address = dtbl.Rows[i]["Address"].ToString();
                    objParameter.VoterID = dtbl.Rows[i]["VoterID"].ToString();
                    objParameter.Nationality = dtbl.Rows[i]["Nationality"].ToString();
                    objParameter.PinCode = dtbl.Rows[i]["PinCode"].ToString();
                    objParameter.Passport = dtbl.Rows[i]["Passport"].ToString();
                    objParameter.PassportExpiry = Convert.ToDateTime(dtbl.Rows[i]["PassportExpiry"]).ToString("dd/MM/yyyy");
                    objParameter.Visa = dtbl.Rows[i]["Visa"].ToString();
                    objParameter.VisaType = dtbl.Rows[i]["VisaType"].ToString();
                    objParameter.VisaExpiry = Convert.ToDateTime(dtbl.Rows[i]["VisaExpiry"]).ToString("dd/MM/yyyy");
                    objParameter.DL = dtbl.Rows[i]["DL"].ToString();
                    objParameter.DLExpiry = Convert.ToDateTime(dtbl.Rows[i]["DLExpiry"]).ToString("dd/MM/yyyy");
                    objParameter.ContactPerson = dtbl.Rows[i]["ContactPerson"].ToString();
                    objParameter.ContactMobile = dtbl.Rows[i]["ContactMobile"].ToString();
                    objParameter.Disablity = dtbl.Rows[i]["Disablity"].ToString();
                    objParameter.WorkerType = dtbl.Rows[i]["WorkerType"].ToString();
                    objParameter.LoginValidTill = dtbl.Rows[i]["LoginValidTill"].ToString();
                    objParameter.PFLeavingDate = Convert.ToDateTime(dtbl.Rows[i]["PFLeavingDate"]).ToString("dd/MM/yyyy");
                    objParameter.PFReason = dtbl.Rows[i]["PFReason"].ToString();
                    objParameter.UANNo = dtbl.Rows[i]["UANNo"].ToString();
                    objParameter.VPFNO = dtbl.Rows[i]["VPFNO"].ToString();
                    objParameter.VPFLeavingDate = Convert.ToDateTime(dtbl.Rows[i]["VPFLeavingDate"]).ToString("dd/MM/yyyy");
                    objParameter.VPFReason = dtbl.Rows[i]["VPFReason"].ToString();
                    objParameter.Applicable = dtbl.Rows[i]["Applicable"].ToString();
                    objParameter.DateOfLeaving = Convert.ToDateTime(dtbl.Rows[i]["DateOfLeavig"]).ToString("dd/MM/yyyy");
                    objParameter.LeavingReason = dtbl.Rows[i]["LeavingReason"].ToString();
                    objParameter.CLOpening = dtbl.Rows[i]["CLOpening"].ToString();
                    objParameter.Grade = dtbl.Rows[i]["Grade"].ToString();
                    objParameter.OfficialEmailID = dtbl.Rows[i]["OfficialEmailID"].ToString();
                    objParameter.ESIDNo = dtbl.Rows[i]["ESIDNo"].ToString();
                    objParameter.ESICLeavingDate = Convert.ToDateTime(dtbl.Rows[i]["ESICLeavingDate"]).ToString("dd/MM/yyyy");
                    objParameter.ESICReason = dtbl.Rows[i]["ESICReason"].ToString();
                    objParameter.Remark = dtbl.Rows[i]["Remark"].ToString();
                    objParameter.NoticePeriod = dtbl.Rows[i]["NoticePeriod"].ToString();
                    objParameter.UserName = dtbl.Rows[i]["UserName"].ToString();
                    objParameter.LoginName = dtbl.Rows[i]["LoginName"].ToString();
                    // The password is always blanked instead of read from the row, so it is never
                    // part of the returned profile.
                    objParameter.Password = string.Empty;
                    objParameter.Mobile = dtbl.Rows[i]["Mobile"].ToString();
                    objParameter.EmailID = dtbl.Rows[i]["EmailID"].ToString();
                    objParameter.UserType = Convert.ToInt32(dtbl.Rows[i]["UserType"]);
                    objParameter.DoctorID = Convert.ToInt32(dtbl.Rows[i]["DoctorID"]);
                    objParameter.CompanyID = Convert.ToInt32(dtbl.Rows[i]["CompanyID"]);
                    objParameter.DesignationID = Convert.ToInt32(dtbl.Rows[i]["DesignationID"]);
                    objParameter.StoreID = dtbl.Rows[i]["StoreID"].ToString();
                    objParameter.BillingCounterID = Convert.ToInt32(dtbl.Rows[i]["BillingCounterID"]);
                    objParameter.PharmacyCounterID = Convert.ToInt32(dtbl.Rows[i]["PharmacyCounterID"]);
                    objParameter.DepartmentID = Convert.ToInt32(dtbl.Rows[i]["DepartmentID"]);
                    objParameter.Photo = dtbl.Rows[i]["Photo"].ToString();
                    objParameter.CentreID = Convert.ToInt32(dtbl.Rows[i]["CentreID"]);
                    objParameter.DOB = Convert.ToDateTime(dtbl.Rows[i]["DOB"]).ToString("dd/MM/yyyy");
                    objParameter.Signature = dtbl.Rows[i]["Signature"].ToString();
                    objParameter.AllowSignature = Convert.ToBoolean(dtbl.Rows[i]["AllowSignature"]);
                    objParameter.Active = Convert.ToBoolean(dtbl.Rows[i]["Active"]);
                    // DBNull.ToString() is empty, so a null or empty DOJ falls back to 01/01/1990,
                    // which reads the same day-first or month-first. A non-empty value is parsed
                    // with the current culture and reformatted as dd/MM/yyyy.
                    objParameter.DOJ = Convert.ToDateTime(dtbl.Rows[i]["DOJ"].ToString() == "" ? "01/01/1990" : dtbl.Rows[i]["DOJ"].ToString()).ToString("dd/MM/yyyy");
                }
                return objParameter;
            }
            catch (Exception objEx)
            {
                // Only the message is logged; the caller receives the object with whatever fields
                // were set before the exception.
                GlobalMethods.WriteError(objEx.Message);
                return objParameter;
            }
        }

    }
}
