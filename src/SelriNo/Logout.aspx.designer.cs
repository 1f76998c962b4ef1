namespace SelriNo
{
    public partial class Logout
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.HtmlControls.HtmlImage logo;

        protected global::System.Web.UI.WebControls.CheckBox chkRembme;

        protected global::System.Web.UI.WebControls.Button btnGoto;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl linklabel;
    }
}
