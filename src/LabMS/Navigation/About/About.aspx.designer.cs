namespace LabMS.Navigation.About
{
    public partial class About
    {
        protected global::System.Web.UI.WebControls.HiddenField hdfabout;
        protected global::System.Web.UI.WebControls.HiddenField hdfadd;
        protected global::System.Web.UI.WebControls.HiddenField hdfupdate;
        protected global::System.Web.UI.WebControls.HiddenField hdfprint;
        protected global::System.Web.UI.WebControls.HiddenField hdfdelete;
        protected global::System.Web.UI.WebControls.Label lblcompany;
        protected global::System.Web.UI.WebControls.Label lblworking;
        protected global::System.Web.UI.WebControls.Label lblmobile;
        protected global::System.Web.UI.WebControls.Label lblemail;
    }
}
