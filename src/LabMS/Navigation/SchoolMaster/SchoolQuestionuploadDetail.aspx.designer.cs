namespace LabMS.Navigation.SchoolMaster
{
    public partial class SchoolQuestionuploadDetail
    {
        protected global::System.Web.UI.WebControls.HiddenField hdfpapersetid;

        protected global::System.Web.UI.WebControls.HiddenField hdfadd;

        protected global::System.Web.UI.WebControls.HiddenField hdfupdate;

        protected global::System.Web.UI.WebControls.HiddenField hdfprint;

        protected global::System.Web.UI.WebControls.HiddenField hdfdelete;
    }
}
