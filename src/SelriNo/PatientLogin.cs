/*
 * Signs patients in against View_patientLoginDetail and sends them to the patient workload page.
 * Page_Load requires CompanyDetail in session. On the first request it fills the user ID and
 * password from the decrypted remember-me cookie, calls Btnlogin_Click directly to sign in at
 * once, and then shows the company branding. Btnlogin_Click maps the matching row into a
 * PatientDetail stored in GlobalProperties.PatientDetail, and SavePatientPasswordCookie writes the
 * cookie again when the remember box is ticked.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Net.Mail;
using System.Data.SqlClient;
using System.Net;
namespace SelriNo
{
    public class PatientLogin : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlForm form1;
        protected HtmlImage logo;
        protected HiddenField txtisoimage;
        protected HiddenField finguredetail;
        protected HiddenField lbldeviceinfo;
        protected HiddenField logincount;
        protected HiddenField fingureuser;
        protected Label lblcompany;
        protected Label lblworking;
        protected TextBox txtuserid;
        protected TextBox txtpass;
        protected CheckBox chkRembme;
        protected Button Btnlogin;
        protected HtmlGenericControl linklabel;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The one-argument Redirect ends the response here, so nothing below runs when
            // CompanyDetail is missing from session.
            if (HttpContext.Current.Session["CompanyDetail"] == null)
                Response.Redirect("Default.aspx");
            if (!IsPostBack)
            {
                HttpCookie ck = HttpContext.Current.Request.Cookies["selrinopatient"];
                String Hostname = System.Net.Dns.GetHostName();
                if (ck != null)
                {
                    txtuserid.Text = VeltaVex.AlertMessage.Decrypt(ck["PatientUsername"].ToString());
                    txtpass.Text = VeltaVex.AlertMessage.Decrypt(ck["PatientPassword"].ToString());
                    // Passing nulls is enough because the handler reads only the text boxes; a
                    // stored cookie therefore signs the patient in on the first request without a
                    // click.
                    Btnlogin_Click(null, null);
                }
                getInformationDetail();
            }
        }
        /// <summary>
        /// Used for MsgBox. Inside the row loop of Btnlogin_Click, a local PatientDetail also named
        /// obj hides this field, so only the MsgBox calls outside that loop reach it.
        /// </summary>
        VeltaVex.AlertMessage obj = new VeltaVex.AlertMessage();
        public void getInformationDetail()
        {
            lblcompany.Text = Common.GlobalProperties.CompanyDetail.CompanyName;
            lblworking.Text = Common.GlobalProperties.CompanyDetail.SoftwareName;
            linklabel.InnerHtml = " <p style='font-size: 10px;'>Copyright &copy; " + DateTime.Now.Year.ToString() + "-" + (DateTime.Now.Year + 1).ToString() + " " + Common.GlobalProperties.CompanyDetail.SoftwareName + " Version 19.20.0. Developed and Designed by <a href=" + Common.GlobalProperties.CompanyDetail.Website + " target='_blank' style='color: #0093FF; font-weight: 800'> " + Common.GlobalProperties.CompanyDetail.CompanyName + "</a>";
            // The logo path uses the text before the first '.' as a folder, followed by the full
            // file name: "logo.png" gives "logo/logo.png".
            logo.Src = Common.GlobalProperties.CompanyDetail.CompanyLogo.Split('.')[0] + "/" + Common.GlobalProperties.CompanyDetail.CompanyLogo;
        }
        #region Button Event
        protected void Btnlogin_Click(object sender, EventArgs e)
        {
            try
            {
                DataTable dt = new DataTable();
                // Username and Password are bound as parameters, and both text boxes are trimmed
                // before matching.
                string strSql = "select top 1 * from View_patientLoginDetail with (nolock)  where Username=@Username and Password=@Password";
                using (SqlConnection sqlCon = new SqlConnection(Common.AppConfiguration.ConnectionString()))
                {
                    SqlCommand cmd = new SqlCommand(strSql, sqlCon);
                    cmd.Parameters.Add(new SqlParameter("@Username", txtuserid.Text.Trim()));
                    cmd.Parameters.Add(new SqlParameter("@Password", txtpass.Text.Trim()));
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    da.Fill(dt);
                }
                int i = 0;
                if (dt.Rows.Count > 0)
                {
                    // top 1 returns at most one row, so this loop runs once on a match.
                    for(int k=0;k<dt.Rows.Count;k++)
                    {
                        AppCode.BO.PatientDetail obj = new AppCode.BO.PatientDetail();
                         HttpContext.Current.Session["patienthome"] = null;
                        obj.PatientID = Convert.ToInt32(dt.Rows[k]["PatientID"]);
                        obj.UHID = dt.Rows[k]["UHID"].ToString();
                        obj.Title = Convert.ToInt32(dt.Rows[k]["Title"]);
                        obj.PatientName = dt.Rows[k]["PatientName"].ToString();
                        obj.GTitle = Convert.ToInt32(dt.Rows[k]["GTitle"]);
                        obj.GuardianName = dt.Rows[k]["GuardianName"].ToString();
                        obj.GuardianRelationID = Convert.ToInt32(dt.Rows[k]["GuardianRelationID"]);
                        obj.Mobile = dt.Rows[k]["Mobile"].ToString();
                        obj.EmailID = dt.Rows[k]["EmailID"].ToString();
                        obj.IDTypeID = Convert.ToInt32(dt.Rows[k]["IDTypeID"]);
                        obj.IDTypeNo = dt.Rows[k]["IDTypeNo"].ToString();
                        obj.CasteID = Convert.ToInt32(dt.Rows[k]["CasteID"]);
                        obj.ReligionID = Convert.ToInt32(dt.Rows[k]["ReligionID"]);
                        obj.GenderID = dt.Rows[k]["GenderID"].ToString();
                        obj.BloodGroupID = Convert.ToInt32(dt.Rows[k]["BloodGroupID"]);
                        obj.OccupationID = Convert.ToInt32(dt.Rows[k]["OccupationID"]);
                        obj.Address = dt.Rows[k]["Address"].ToString();
                        obj.PinCode = dt.Rows[k]["PinCode"].ToString();
                        obj.StateID = Convert.ToInt32(dt.Rows[k]["StateID"]);
                        obj.CityID = Convert.ToInt32(dt.Rows[k]["CityID"]);
                        obj.AreaID = Convert.ToInt32(dt.Rows[k]["AreaID"]);
                        obj.NationalityID = Convert.ToInt32(dt.Rows[k]["NationalityID"]);
                        obj.Remark = dt.Rows[k]["Remark"].ToString();
                        obj.RegistrationDate = dt.Rows[k]["RegistrationDate"].ToString();
                        obj.RegistrationTime = dt.Rows[k]["RegistrationTime"].ToString();
                        obj.PatientPhoto = dt.Rows[k]["PatientPhoto"].ToString(); 
                        obj.Active = Convert.ToBoolean(dt.Rows[k]["Active"]);

                        // The mapped patient becomes the current PatientDetail before the
                        // redirect.
                        Common.GlobalProperties.PatientDetail = obj;
                       
                        // Passing false lets execution continue after the redirect is set up, so
                        // SavePatientPasswordCookie still runs and its cookie goes out with the
                        // redirect response.
                        Response.Redirect("~/PatientNavigation/PatientWorkloadGroupWise.aspx", false);
                        SavePatientPasswordCookie();
                    }

                }
                // No matching row means a wrong user ID or a wrong password; both give the same
                // "Invaild User ID!!" message.
                if (dt.Rows.Count == 0)
                {
                    obj.MsgBox("Invaild User ID!!", this);
                    return;
                }
                if (i > 0)
                {
                    HttpCookie Cookies = Request.Cookies["selrinopatient"];
                    if (Cookies != null)
                    {
                        Cookies.Expires = DateTime.Now.AddDays(-1);
                        Response.SetCookie(Cookies);
                    }
                    obj.MsgBox("Invaild PatientPassword!!", this);
                    return;
                }
            }
            catch (Exception)
            {
                // Any error, including a null or non-numeric column while mapping, shows a
                // password error message.
                obj.MsgBox("Error Invaild PatientPassword!!", this);
            }
        }
        #endregion
        /// <summary>
        /// Writes the cookie only when the remember box is ticked, with both values passed through
        /// VeltaVex.AlertMessage.Encrypt and a 30-day expiry; Page_Load reads the same two keys
        /// back.
        /// </summary>
        void SavePatientPasswordCookie()
        {
            if (chkRembme.Checked == true)
            {
                HttpCookie ck = new HttpCookie("selrinopatient");
                ck.Values["PatientUsername"] = VeltaVex.AlertMessage.Encrypt(txtuserid.Text);
                ck.Values["PatientPassword"] = VeltaVex.AlertMessage.Encrypt(txtpass.Text);
                ck.Expires = DateTime.Now.AddDays(30);
                Response.SetCookie(ck);
            }
        }
        /// <summary>
        /// Returns a warning when ve is between 1 and 3 days after vs, inclusive, and an empty
        /// string otherwise. Days may be fractional, so 36 hours apart gives "expired in 1.5 days".
        /// </summary>
        private String magdate(string vs, string ve)
        {
            DateTime orderconfirmationdate = Convert.ToDateTime(ve);
            DateTime shippingconfirmationdate = Convert.ToDateTime(vs);
            TimeSpan result = orderconfirmationdate.Subtract(shippingconfirmationdate);
            double days = result.TotalDays;
            string res = "";
            if (days >= 1 && days <= 3)
            {
                res = "Your Account will be expired in " + days.ToString() + " days. Please Contact Administrator.!!";
            }
            return res.Trim();
        }
    }
}
