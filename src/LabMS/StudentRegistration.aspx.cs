/*
 * Backs the public student landing page. On first load it reads the single company record, stores
 * it in GlobalProperties.CompanyDetail, and fills the company name, software name, footer text and
 * logo from it. SaveStudent writes a new student and that student's class record as two
 * stored-procedure calls in one TransactionQueryList, linking the second call to the key produced
 * by the first, and returns the new student ID or 0. saveimg downloads an image URL to a local
 * file. The login button redirects to StudentLogin.aspx, and the nested GoogleProfile type only
 * declares a data shape.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using QRCoder;
using System.Data;
using Security.BusinessObjects;

namespace LabMS
{
    public class StudentRegistration : System.Web.UI.Page
    {
        /// <summary>
        /// Server controls declared by the page markup; GetCompanyDetail writes to lblcompany,
        /// lblworking, linklabel and logo.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.HtmlControls.HtmlImage logo;
        protected System.Web.UI.WebControls.Label lblcompany;
        protected System.Web.UI.WebControls.Label lblworking;
        protected System.Web.UI.WebControls.Button btnstudentregistration;
        protected System.Web.UI.WebControls.Button btnstudentlogin;
        protected System.Web.UI.WebControls.Panel errorpanel;
        protected System.Web.UI.WebControls.Label lblerrormsg;
        protected System.Web.UI.WebControls.Panel successpanel;
        protected System.Web.UI.WebControls.Label lblsuccess;
        protected System.Web.UI.HtmlControls.HtmlGenericControl linklabel;

        /// <summary>
        /// Plain data shape with five string properties; every value, Verified_Email included, is
        /// held as a string.
        /// </summary>
        public class GoogleProfile
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public string Picture { get; set; }
            public string Email { get; set; }
            public string Verified_Email { get; set; }
        }
        /// <summary>
        /// Errors here are logged rather than shown. GetCompanyDetail has its own catch, so its
        /// failures never reach this handler.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                Random r = new Random();
                if (!IsPostBack)
                {
                    // Runs only on the first request, not on postbacks.
                    GetCompanyDetail();

                }
            }
            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
            }
        }
        /// <summary>
        /// Downloads imageUrl and writes the bytes to saveLocation; FileMode.Create replaces any
        /// existing file. Network and file errors are not caught here and reach the caller.
        /// </summary>
        public void saveimg(string imageUrl, string saveLocation)
        {

            byte[] b;
            var request = (HttpWebRequest)WebRequest.Create(imageUrl);
            var response = request.GetResponse();
            var stream = response.GetResponseStream();
            using (var br = new BinaryReader(stream))
            {
                // Reads at most 500000 bytes. A shorter response gives fewer bytes, and anything
                // past the limit is never written.
                b = br.ReadBytes(500000);
                br.Close();
            }

            stream.Close();
            response.Close();
            // The file is created only after the whole download has been read, so a failed
            // download leaves no new file behind.
            FileStream fs = new FileStream(saveLocation, FileMode.Create);
            BinaryWriter bw = new BinaryWriter(fs);
            try
            {
                bw.Write(b);
            }
            finally
            {
                fs.Close();
                bw.Close();
            }
        }
        /// <summary>
        /// Reads one row with top 1 and no ORDER BY, so when there are several company rows, the
        /// database decides which one is used.
        /// </summary>
        private void GetCompanyDetail()
        {
            try
            {
                DataTable dt = VeltaVex.AlertMessage.FillDataTable("select top 1 * from Company_CompanyDetail with (nolock)");
                Company obj_company = new Company();
                // With no rows, the Company object keeps whatever its constructor sets and is
                // still stored, so the labels, footer and logo take those values instead of
                // raising an error.
                if (dt.Rows.Count > 0)
                {
                    obj_company.CompanyID = Convert.ToInt32(dt.Rows[0]["CompanyID"]);
                    obj_company.LicenseNo = dt.Rows[0]["LicenseNo"].ToString();
                    obj_company.CompanyCode = dt.Rows[0]["CompanyCode"].ToString();
                    obj_company.CompanyName = dt.Rows[0]["CompanyName"].ToString();
                    obj_company.OwnerName = dt.Rows[0]["OwnerName"].ToString();
                    obj_company.Degree = dt.Rows[0]["Degree"].ToString();
                    obj_company.Phone = dt.Rows[0]["Phone"].ToString();
                    obj_company.Mobile = dt.Rows[0]["Mobile"].ToString();
                    obj_company.EmergencyMobile = dt.Rows[0]["EmergencyMobile"].ToString();
                    obj_company.Address = dt.Rows[0]["Address"].ToString();
                    obj_company.CountryID = Convert.ToInt32(dt.Rows[0]["CountryID"]);
                    obj_company.StateID = Convert.ToInt32(dt.Rows[0]["StateID"]);
                    obj_company.CityID = Convert.ToInt32(dt.Rows[0]["CityID"]);
                    obj_company.EmailID = dt.Rows[0]["EmailID"].ToString();
                    obj_company.Website = dt.Rows[0]["Website"].ToString();
                    obj_company.TagLine = dt.Rows[0]["TagLine"].ToString();
                    obj_company.RegType = dt.Rows[0]["RegType"].ToString();
                    obj_company.Authentication = dt.Rows[0]["Authentication"].ToString();
                    obj_company.SoftwareName = dt.Rows[0]["SoftwareName"].ToString();
                    obj_company.CompanyLogo = dt.Rows[0]["CompanyLogo"].ToString();
                }
                // Publishes the company to GlobalProperties before filling the controls, which
                // then read it back from there.
                Common.GlobalProperties.CompanyDetail = obj_company;
                lblcompany.Text = Common.GlobalProperties.CompanyDetail.CompanyName;
                lblworking.Text = Common.GlobalProperties.CompanyDetail.SoftwareName;
                // The footer shows the current year and the following one, then the software name
                // and a link to the company website.
                linklabel.InnerHtml = " <p style='font-size: 10px;'>Copyright &copy; " + DateTime.Now.Year.ToString() + "-" + (DateTime.Now.Year + 1).ToString() + " " + Common.GlobalProperties.CompanyDetail.SoftwareName + " Version 19.20.0. Developed and Designed by <a href=" + Common.GlobalProperties.CompanyDetail.Website + " target='_blank' style='color: #0093FF; font-weight: 800'> " + Common.GlobalProperties.CompanyDetail.CompanyName + "</a>";
                logo.Src = obj_company.CompanyLogo;
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing column or a database that cannot be reached,
                // replaces the company name with this notice; the exception is not logged.
                lblcompany.Text = "Please Connect Proper Database";
            }
        }
        /// <summary>
        /// Returns the new StudentID, or 0 when any step throws; in that case the error message is
        /// logged. Both stored-procedure calls go into one TransactionQueryList and are handed to
        /// ExecuteNonQuery together.
        /// </summary>
        public int SaveStudent(AppCode.BO.StudentInfo obj)
        {

            Database.Common.TransactionQueryList trans = new Database.Common.TransactionQueryList();
            try
            {

                Database.Common.TransactionQuery query = new Database.Common.TransactionQuery();
                // @StudentID starts at 0 and is listed as the primary key of this first query; the
                // new ID is read back from this parameter after execution.
                query.ProcedureName = "Pro_Onlineexam_StudentRegistration";
                query.SQLParameters.Add(new Database.Common.SQLParameter("@StudentID", 0));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@UHID", obj.UHID));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@Title", obj.Title));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@StudentCode", obj.StudentCode));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@StudentFName", obj.StudentFName));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@StudentLName", obj.StudentLName));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@FatherTitle", obj.FatherTitle));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@FatherName", obj.FatherName));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@MotherTitle", obj.MotherTitle));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@MotherName", obj.MotherName));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@Mobile", obj.Mobile));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@EmailID", obj.EmailID));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@IDTypeID", obj.IDTypeID));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@IDTypeNo", obj.IDTypeNo));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@CasteID", obj.CasteID));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@ReligionID", obj.ReligionID));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@GenderID", obj.GenderID));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@BloodGroupID", obj.BloodGroupID));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@OccupationID", obj.OccupationID));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@Address", obj.Address));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@PinCode", obj.PinCode));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@StateID", obj.StateID));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@CityID", obj.CityID));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@AreaID", obj.AreaID));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@NationalityID", obj.NationalityID));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@Remark", obj.Remark));
                // Round-trips today's date through text to drop the time of day, which gives today
                // at midnight.
                query.SQLParameters.Add(new Database.Common.SQLParameter("@RegistrationDate", DateTime.ParseExact(DateTime.Now.ToString("dd/MM/yyyy"), "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                // Parsing a time-only string gives today's date with the current time cut to whole
                // seconds.
                query.SQLParameters.Add(new Database.Common.SQLParameter("@RegistrationTime", DateTime.ParseExact(DateTime.Now.ToString("HH:mm:ss"), "HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@StudentPhoto", obj.StudentPhoto));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@StudentSignature", obj.StudentSignature));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@Username", obj.Username));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@Password", obj.Password));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@AgeYear", obj.AgeYear));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@AgeMonth", obj.AgeMonth));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@AgeDay", obj.AgeDay));
                // DOB has to be exactly day/month/four-digit year, with the day first. An empty
                // value falls back to today's date, and any other format throws, which makes the
                // method return 0.
                query.SQLParameters.Add(new Database.Common.SQLParameter("@DOB", string.IsNullOrEmpty(obj.DOB) ? DateTime.Now.Date : DateTime.ParseExact(obj.DOB, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@Active", obj.Active));
                query.SQLParameters.Add(new Database.Common.SQLParameter("@LoginID", 0));
                // Action "I" and LoginID 0 are passed the same way to both procedures.
                query.SQLParameters.Add(new Database.Common.SQLParameter("@Action", "I"));
                query.PrimaryKeyList.Add(new Database.Common.Key("@StudentID"));
                trans.Add(query);

                // student is always 0, so PrimaryKeyQueryIndex below points the detail query at
                // trans[0], the student insert.
                int student = 0;
                Database.Common.TransactionQuery details = new Database.Common.TransactionQuery();
                details.ProcedureName = "Pro_Onlineexam_StudentRecordDetail";
                details.SQLParameters.Add(new Database.Common.SQLParameter("@StudentRecordID", 0));
                details.SQLParameters.Add(new Database.Common.SQLParameter("@StudentID", 0));
                // Maps this query's @StudentID to the @StudentID of the key query, which ties the
                // class record to the student inserted first.
                details.ForeignKeyList.Add(new Database.Common.ForeignKey("@StudentID", "@StudentID"));
                details.SQLParameters.Add(new Database.Common.SQLParameter("@ClassID", obj.ClassID));
                details.SQLParameters.Add(new Database.Common.SQLParameter("@SectionID", obj.SectionID));
                details.SQLParameters.Add(new Database.Common.SQLParameter("@PromotionTypeID", obj.PromotionTypeID));
                details.SQLParameters.Add(new Database.Common.SQLParameter("@PromotionType", obj.PromotionType));
                details.SQLParameters.Add(new Database.Common.SQLParameter("@StudentClassID", obj.StudentClassID));
                details.SQLParameters.Add(new Database.Common.SQLParameter("@OtherSourceID", obj.OtherSourceID));
                details.SQLParameters.Add(new Database.Common.SQLParameter("@Other", obj.Other));
                details.SQLParameters.Add(new Database.Common.SQLParameter("@Active", obj.Active));
                details.SQLParameters.Add(new Database.Common.SQLParameter("@LoginID", 0));
                details.SQLParameters.Add(new Database.Common.SQLParameter("@Action", "I"));
                details.PrimaryKeyQueryIndex = student;
                trans.Add(details);

                Database.DatabaseHelper.ExecuteQuery.ExecuteNonQuery(trans);
                // Reads @StudentID from trans[0], the student insert, after the transaction has
                // run.
                return Convert.ToInt32(trans[0].SQLParameters.GetParameterByName("@StudentID").ParameterValue);

            }

            catch (Exception ex)
            {
                Common.GlobalMethods.WriteError(ex.Message);
                return 0;
            }
        }
        protected void btnstudentlogin_Click(object sender, EventArgs e)
        {
            // Redirects to the student login page, resolved relative to this page's folder.
            Response.Redirect("StudentLogin.aspx");
        }
        protected void btnstudentregistration_Click(object sender, EventArgs e)
        {
        }
    }
}
