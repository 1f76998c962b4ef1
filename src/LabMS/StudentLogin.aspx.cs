/*
 * Runs the student login page. On the first request it requires company details in the session,
 * fills in saved credentials from a cookie and shows company branding. On login it finds a
 * matching active, non-deleted student and loads that student's profile into
 * Common.GlobalProperties.StudentLogin through GetStudentInfoDetail. It then redirects to
 * ExamPaperSelection.aspx. Failures are reported through MsgBox on the page's AlertMessage
 * instance.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Net;
using System.Linq.Expressions;
using System.Web.SessionState;
using System.Data.SqlClient;
using Common;
using VeltaVex;
using System.Data;
using static VeltaVex.AlertMessage;
using System.Security.Principal;
using System.Web.Hosting;
using System.Drawing.Printing;
using System.Web.Configuration;
namespace LabMS
{
    public partial class StudentLogin : System.Web.UI.Page
    {
        /// <summary>
        /// Created with each page instance and used for every MsgBox call in the click handler.
        /// </summary>
        AlertMessage obj = new AlertMessage();
        protected void Page_Load(object sender, EventArgs e)
        {
            // A missing CompanyDetail entry sends the user to Default.aspx; the one-argument
            // Response.Redirect ends the response, so the rest of the handler does not run.
            if (Session["CompanyDetail"] == null)
            {
                Response.Redirect("Default.aspx");
            }
            if (!IsPostBack)
            {

                HttpCookie szID = Request.Cookies["selrinopatient"];
                string Computer = Dns.GetHostName();
                // The cookie is optional. When it exists, PatientUsername and PatientPassword must
                // both be set, because a missing value is null and ToString on it throws. Each
                // value goes through Decrypt before it fills its text box.
                if (szID != null)
                {
                    txtuserid.Text = Decrypt(szID["PatientUsername"].ToString());
                    txtpass.Text = Decrypt(szID["PatientPassword"].ToString());
                }
                getInformationDetail();
            }
        }
        /// <summary>
        /// Copies the name, software name, website and logo from
        /// Common.GlobalProperties.CompanyDetail, a different source from the session entry that
        /// Page_Load checks.
        /// </summary>
        public void getInformationDetail()
        {
            lblcompany.Text = Common.GlobalProperties.CompanyDetail.CompanyName;
            lblworking.Text = Common.GlobalProperties.CompanyDetail.SoftwareName;
            // The year range runs from the current year to the next, so in year N the line reads
            // N-(N+1).
            linklabel.InnerHtml = " <p style='font-size: 10px;'>Copyright &copy; " + DateTime.Now.Year.ToString() + "-" + (DateTime.Now.Year + 1).ToString() + " " + Common.GlobalProperties.CompanyDetail.SoftwareName + " Version 19.20.0. Developed and Designed by <a href=" + Common.GlobalProperties.CompanyDetail.Website + " target='_blank' style='color: #0093FF; font-weight: 800'> " + Common.GlobalProperties.CompanyDetail.CompanyName + "</a>";
            logo.Src = Common.GlobalProperties.CompanyDetail.CompanyLogo;
        }
        protected void Btnlogin_Click(object sender, EventArgs e)
        {
            try
            {
                // Matches on the trimmed user ID and password. Each single quote is doubled so it
                // stays inside its SQL string literal, e.g. ab'c becomes ab''c.
                string sqlCMD = "select top 1 * from OnlineExam_StudentDetail  with (nolock) where Username='" + txtuserid.Text.Trim().Replace("'", "''") + "' and Password='" + txtpass.Text.Trim().Replace("'", "''") + "' and Active=1 and Deleted=0";
                DataTable DT = FillDataTable(sqlCMD);
                if (DT.Rows.Count > 0)
                {
                    // With "top 1" at most one row comes back, so the loop body runs once and
                    // reads row 0.
                    for (int i = 0; i < DT.Rows.Count; i++)
                    {
                        // GetStudentInfoDetail also stores the profile in
                        // Common.GlobalProperties.StudentLogin. If it fails, it logs the error and
                        // returns without storing, but the redirect still follows.
                        AppCode.BO.StudentInfo objInfo = GetStudentInfoDetail(Convert.ToInt32(DT.Rows[0]["StudentID"]));
                        int Centre = Common.GlobalProperties.StudentLogin.StudentID;
                        // Passing false keeps the response open and lets the method continue; the
                        // zero-row check below then fails, so no message is shown.
                        Response.Redirect("~/Navigation/Onlineexamination/ExamPaperSelection.aspx", false);
                    }
                }
                // A wrong user ID and a wrong password both lead here and get the same message.
                if (DT.Rows.Count == 0)
                {
                    obj.MsgBox("Invaild User ID!!", this);
                    return;
                }
            }
            catch (Exception)
            {
                // Any exception, including a database failure, shows this one message and is not
                // logged here.
                obj.MsgBox("Error Invaild PatientPassword!!", this);
            }
        }
        /// <summary>
        /// Reads the student's row from the login view, copies it into a new StudentInfo, and
        /// publishes that object to Common.GlobalProperties.StudentLogin before returning it.
        /// </summary>
        public AppCode.BO.StudentInfo GetStudentInfoDetail(int StudentID)
        {
            // The object is created outside the try so the catch can return whatever was filled
            // before the failure.
            AppCode.BO.StudentInfo objInfo = new AppCode.BO.StudentInfo();
            try
            {
                String sqlCMD = "select * from View_OnlineExam_StudentLoginDetail with (nolock) where StudentID=" + StudentID + "";
                DataTable dt = FillDataTable(sqlCMD);

                // Each row overwrites the same object, so with several rows the last one wins.
                // With no rows, the object keeps its defaults (StudentID 0) and is still
                // published.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    objInfo.StudentID = Convert.ToInt32(dt.Rows[i]["StudentID"]);
                    objInfo.UHID = Convert.ToString(dt.Rows[i]["UHID"]);
                    // Convert.ToInt32 and Convert.ToBoolean throw on a DBNull column, which jumps
                    // to the catch; Convert.ToString turns DBNull into an empty string.
                    objInfo.Title = Convert.ToInt32(dt.Rows[i]["Title"]);
                    objInfo.StudentCode = Convert.ToString(dt.Rows[i]["StudentCode"]);
                    objInfo.StudentFName = Convert.ToString(dt.Rows[i]["StudentFName"]);
                    objInfo.StudentLName = Convert.ToString(dt.Rows[i]["StudentLName"]);
                    objInfo.FatherTitle = Convert.ToInt32(dt.Rows[i]["FatherTitle"]);
                    objInfo.FatherName = Convert.ToString(dt.Rows[i]["FatherName"]);
                    objInfo.MotherTitle = Convert.ToInt32(dt.Rows[i]["MotherTitle"]);
                    objInfo.MotherName = Convert.ToString(dt.Rows[i]["MotherName"]);
                    objInfo.Mobile = Convert.ToString(dt.Rows[i]["Mobile"]);
                    objInfo.EmailID = Convert.ToString(dt.Rows[i]["EmailID"]);
                    objInfo.IDTypeID = Convert.ToInt32(dt.Rows[i]["IDTypeID"]);
                    objInfo.IDTypeNo = Convert.ToString(dt.Rows[i]["IDTypeNo"]);
                    objInfo.CasteID = Convert.ToInt32(dt.Rows[i]["CasteID"]);
                    objInfo.ReligionID = Convert.ToInt32(dt.Rows[i]["ReligionID"]);
                    objInfo.GenderID = Convert.ToString(dt.Rows[i]["GenderID"]);
                    objInfo.BloodGroupID = Convert.ToInt32(dt.Rows[i]["BloodGroupID"]);
                    objInfo.OccupationID = Convert.ToInt32(dt.Rows[i]["OccupationID"]);
                    objInfo.Address = Convert.ToString(dt.Rows[i]["Address"]);
                    objInfo.PinCode = Convert.ToString(dt.Rows[i]["PinCode"]);
                    objInfo.StateID = Convert.ToInt32(dt.Rows[i]["StateID"]);
                    objInfo.CityID = Convert.ToInt32(dt.Rows[i]["CityID"]);
                    objInfo.AreaID = Convert.ToInt32(dt.Rows[i]["AreaID"]);
                    objInfo.NationalityID = Convert.ToInt32(dt.Rows[i]["NationalityID"]);
                    objInfo.Remark = Convert.ToString(dt.Rows[i]["Remark"]);
                    objInfo.RegistrationDate = Convert.ToString(dt.Rows[i]["RegistrationDate"]);
                    objInfo.RegistrationTime = Convert.ToString(dt.Rows[i]["RegistrationTime"]);
                    objInfo.StudentPhoto = Convert.ToString(dt.Rows[i]["StudentPhoto"]);
                    objInfo.StudentSignature = Convert.ToString(dt.Rows[i]["StudentSignature"]);
                    objInfo.Username = Convert.ToString(dt.Rows[i]["Username"]);
                    objInfo.Password = Convert.ToString(dt.Rows[i]["Password"]);

                    objInfo.AgeYear = Convert.ToInt32(dt.Rows[i]["AgeYear"]);
                    objInfo.AgeMonth = Convert.ToInt32(dt.Rows[i]["AgeMonth"]);
                    objInfo.AgeDay = Convert.ToInt32(dt.Rows[i]["AgeDay"]);

                    objInfo.ClassID = Convert.ToInt32(dt.Rows[i]["ClassID"]);
                    objInfo.SectionID = Convert.ToInt32(dt.Rows[i]["SectionID"]);

                    objInfo.DOB = Convert.ToString((dt.Rows[i]["DOB"]));
                    objInfo.Active = Convert.ToBoolean(dt.Rows[i]["Active"]);
                }

                // The object is published only after every row has converted, so a conversion
                // error leaves the previous StudentLogin value in place.
                Common.GlobalProperties.StudentLogin = objInfo;
                return objInfo;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the caller gets the partly filled
                // object with no sign that it is incomplete.
                Common.GlobalMethods.WriteError(ex.Message);
                return objInfo;
            }
        }
    }
}
