namespace LabMS.ApiFiles.Radiology
{
    public partial class RadiologyWorkloadApi
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
