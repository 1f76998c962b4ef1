namespace SelriNo.Navigation.SoftwareInfo
{
    public partial class UserRegistration
    {
        protected global::System.Web.UI.WebControls.HiddenField hdfuserid;

        protected global::System.Web.UI.WebControls.HiddenField hdfadd;

        protected global::System.Web.UI.WebControls.HiddenField hdfupdate;

        protected global::System.Web.UI.WebControls.HiddenField hdfprint;

        protected global::System.Web.UI.WebControls.HiddenField hdfdelete;
    }
}
