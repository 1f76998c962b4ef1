namespace SelriNo.Navigation.RegistrationDetail
{
    public partial class PatientRegistration
    {
        protected global::System.Web.UI.WebControls.HiddenField hdfadd;

        protected global::System.Web.UI.WebControls.HiddenField hdfupdate;

        protected global::System.Web.UI.WebControls.HiddenField hdfprint;

        protected global::System.Web.UI.WebControls.HiddenField hdfdelete;
    }
}
