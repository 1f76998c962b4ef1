namespace SelriNo.Navigation.SoftwareInfo
{
    public partial class AreaInfoDetail
    {
        protected global::System.Web.UI.WebControls.HiddenField hdfareaid;
        protected global::System.Web.UI.WebControls.HiddenField hdfadd;
        protected global::System.Web.UI.WebControls.HiddenField hdfupdate;
        protected global::System.Web.UI.WebControls.HiddenField hdfprint;
        protected global::System.Web.UI.WebControls.HiddenField hdfdelete;
    }
}
