namespace LabMS.Navigation.SoftwareInfo
{
    public partial class OccasionDetail
    {
        protected global::System.Web.UI.WebControls.HiddenField hdfcid;

        protected global::System.Web.UI.WebControls.HiddenField hdfadd;

        protected global::System.Web.UI.WebControls.HiddenField hdfupdate;

        protected global::System.Web.UI.WebControls.HiddenField hdfprint;

        protected global::System.Web.UI.WebControls.HiddenField hdfdelete;
    }
}
