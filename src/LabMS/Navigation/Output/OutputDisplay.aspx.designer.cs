namespace LabMS.Navigation.Output
{
    public partial class OutputDisplay
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::CrystalDecisions.Web.CrystalReportViewer CrystalReportViewer1;

        protected global::System.Web.UI.WebControls.Panel pnlError;

        protected global::System.Web.UI.WebControls.Label lblErrorMessage;
    }
}
