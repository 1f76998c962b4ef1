namespace LabMS.Navigation.Labourtary
{
    public partial class InvestigationPackage
    {
        protected global::System.Web.UI.WebControls.HiddenField hdftestid;
        protected global::System.Web.UI.WebControls.HiddenField hdfadd;
        protected global::System.Web.UI.WebControls.HiddenField hdfupdate;
        protected global::System.Web.UI.WebControls.HiddenField hdfprint;
        protected global::System.Web.UI.WebControls.HiddenField hdfdelete;
    }
}
