namespace LabMS.Navigation.CentreInformation
{
    public partial class CentreInformation
    {
        protected global::System.Web.UI.WebControls.HiddenField hdfadd;
        protected global::System.Web.UI.WebControls.HiddenField hdfupdate;
        protected global::System.Web.UI.WebControls.HiddenField hdfprint;
        protected global::System.Web.UI.WebControls.HiddenField hdfdelete;
    }
}
