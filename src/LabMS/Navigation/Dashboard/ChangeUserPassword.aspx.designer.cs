namespace LabMS.Navigation.Dashboard
{
    public partial class ChangeUserPassword
    {
        protected global::System.Web.UI.WebControls.HiddenField hdftrackingId;

        protected global::System.Web.UI.WebControls.HiddenField hdfadd;

        protected global::System.Web.UI.WebControls.HiddenField hdfupdate;

        protected global::System.Web.UI.WebControls.HiddenField hdfprint;

        protected global::System.Web.UI.WebControls.HiddenField hdfdelete;
    }
}
