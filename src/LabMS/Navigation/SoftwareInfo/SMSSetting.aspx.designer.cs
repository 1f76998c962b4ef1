namespace LabMS.Navigation.SoftwareInfo
{
    public partial class SMSSetting
    {
        protected global::System.Web.UI.WebControls.HiddenField hdfsmssettingid;

        protected global::System.Web.UI.WebControls.HiddenField hdfadd;

        protected global::System.Web.UI.WebControls.HiddenField hdfupdate;

        protected global::System.Web.UI.WebControls.HiddenField hdfprint;

        protected global::System.Web.UI.WebControls.HiddenField hdfdelete;
    }
}
