namespace LabMS.Navigation.PrintReport
{
    public partial class Reporting
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Button Button1;
    }
}
