namespace SelriNo
{
    public partial class Login
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.HiddenField hdfum;

        protected global::System.Web.UI.HtmlControls.HtmlImage logo;

        protected global::System.Web.UI.WebControls.HiddenField txtisoimage;

        protected global::System.Web.UI.WebControls.HiddenField finguredetail;

        protected global::System.Web.UI.WebControls.HiddenField lbldeviceinfo;

        protected global::System.Web.UI.WebControls.HiddenField logincount;

        protected global::System.Web.UI.WebControls.HiddenField fingureuser;

        protected global::System.Web.UI.WebControls.Label lblcompany;

        protected global::System.Web.UI.WebControls.Label lblworking;

        protected global::System.Web.UI.WebControls.TextBox txtuserid;

        protected global::System.Web.UI.WebControls.TextBox txtpass;

        protected global::System.Web.UI.WebControls.CheckBox chkRembme;

        protected global::System.Web.UI.WebControls.Button Btnlogin;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl linklabel;
    }
}
