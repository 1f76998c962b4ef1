namespace LabMS.ApiFiles
{
    public partial class PatientInfoDetail
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
