namespace LabMS.Navigation.SchoolMaster
{
    public partial class SchoolClassSubjectDetail
    {
        protected global::System.Web.UI.WebControls.HiddenField hdfclasssubjectid;

        protected global::System.Web.UI.WebControls.HiddenField hdfadd;

        protected global::System.Web.UI.WebControls.HiddenField hdfupdate;

        protected global::System.Web.UI.WebControls.HiddenField hdfprint;

        protected global::System.Web.UI.WebControls.HiddenField hdfdelete;
    }
}
