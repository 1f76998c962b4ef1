namespace SelriNo
{
    public partial class Default
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.HtmlControls.HtmlImage logo;

        protected global::System.Web.UI.WebControls.Label lblcompany;

        protected global::System.Web.UI.WebControls.Label lblworking;

        protected global::System.Web.UI.WebControls.Button btnuserlogin;

        protected global::System.Web.UI.WebControls.Button btnpatientlogin;

        protected global::System.Web.UI.WebControls.Button btnstudentlogin;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl linklabel;
    }
}
