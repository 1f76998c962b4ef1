using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelriNo
{
    public partial class Default : System.Web.UI.Page
    {
        #region Page Event's

        protected void Page_Load(object sender, EventArgs e)
        {

            // Only the first GET loads the company; button postbacks just redirect without reading
            // the database again.
            if (!IsPostBack)
            {
                GetCompanyDetail();
            }


        }
        #endregion

        #region Css Style
        private void GetCompanyDetail()
        {
            try
            {
                // Only the first row is read. With no rows, the Company object keeps its default
                // values and is still stored below.
                DataTable dt = VeltaVex.AlertMessage.FillDataTable("select top 1 * from Company_CompanyDetail with (nolock)");
                Security.BusinessObjects.Company cm = new Security.BusinessObjects.Company();
                if (dt.Rows.Count > 0)
                {
                    // Convert.ToInt32 throws on DBNull, so a null CompanyID, CountryID, StateID or
                    // CityID ends in the catch message below.
                    cm.CompanyID = Convert.ToInt32(dt.Rows[0]["CompanyID"]);
                    cm.LicenseNo = dt.Rows[0]["LicenseNo"].ToString();
                    cm.CompanyCode = dt.Rows[0]["CompanyCode"].ToString();
                    cm.CompanyName = dt.Rows[0]["CompanyName"].ToString();
                    cm.OwnerName = dt.Rows[0]["OwnerName"].ToString();
                    cm.Degree = dt.Rows[0]["Degree"].ToString();
                    cm.Phone = dt.Rows[0]["Phone"].ToString();
                    cm.Mobile = dt.Rows[0]["Mobile"].ToString();
                    cm.EmergencyMobile = dt.Rows[0]["EmergencyMobile"].ToString();
                    cm.Address = dt.Rows[0]["Address"].ToString();
                    cm.CountryID = Convert.ToInt32(dt.Rows[0]["CountryID"]);
                    cm.StateID = Convert.ToInt32(dt.Rows[0]["StateID"]);
                    cm.CityID = Convert.ToInt32(dt.Rows[0]["CityID"]);
                    cm.EmailID = dt.Rows[0]["EmailID"].ToString();
                    cm.Website = dt.Rows[0]["Website"].ToString();
                    cm.TagLine = dt.Rows[0]["TagLine"].ToString();
                    cm.RegType = dt.Rows[0]["RegType"].ToString();
                    cm.Authentication = dt.Rows[0]["Authentication"].ToString();
                    cm.SoftwareName = dt.Rows[0]["SoftwareName"].ToString();
                    cm.CompanyLogo = dt.Rows[0]["CompanyLogo"].ToString();
                }
                // The object is stored before the controls are filled, so it is already set even
                // if building the footer or logo fails.
                Common.GlobalProperties.CompanyDetail = cm;
                lblcompany.Text = Common.GlobalProperties.CompanyDetail.CompanyName;
                lblworking.Text = Common.GlobalProperties.CompanyDetail.SoftwareName;
                linklabel.InnerHtml = " <p style='font-size: 14px;'>Copyright &copy; " + DateTime.Now.Year.ToString() + "-" + (DateTime.Now.Year + 1).ToString() + " " + Common.GlobalProperties.CompanyDetail.SoftwareName + " Version 19.20.0. Developed and Designed by <a href=" + Common.GlobalProperties.CompanyDetail.Website + " target='_blank' style='color: #ff0047; font-weight: bold'> " + Common.GlobalProperties.CompanyDetail.CompanyName + "</a>";
                // The part of the file name before its first dot is used as the folder, e.g.
                // "logo.png" becomes "logo/logo.png".
                logo.Src = cm.CompanyLogo.Split('.')[0] + "/" + cm.CompanyLogo;

             
            }
            catch (Exception)
            {

                // Any failure, from the query to the logo path, shows only this text. Controls not
                // yet set keep their markup values.
                lblcompany.Text = "Please Connect Proper Database";
            }

        }
        #endregion

        #region Button Event
        /// <summary>
        /// Each button handler only redirects: to staff login, patient login or student
        /// registration.
        /// </summary>
        protected void btnuserlogin_Click(object sender, EventArgs e)
        {
            Response.Redirect("Login.aspx");
        }

        protected void btnpatientlogin_Click(object sender, EventArgs e)
        {
            Response.Redirect("PatientLogin.aspx");
        }

        protected void btnstudentlogin_Click(object sender, EventArgs e)
        {
            Response.Redirect("StudentRegistration.aspx");
        }
        #endregion
    }
}
