namespace LabMS.Navigation.Labourtary
{
    public partial class InvestigationComment
    {
        protected global::System.Web.UI.WebControls.HiddenField hdfcommentid;

        protected global::System.Web.UI.WebControls.HiddenField hdfadd;

        protected global::System.Web.UI.WebControls.HiddenField hdfupdate;

        protected global::System.Web.UI.WebControls.HiddenField hdfprint;

        protected global::System.Web.UI.WebControls.HiddenField hdfdelete;
    }
}
