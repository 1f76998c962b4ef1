namespace LabMS.Navigation.LabourtaryWorking
{
    public partial class PathologyWorkloadByPatient
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl EditHeadTitle;

        protected global::System.Web.UI.WebControls.HiddenField hdfadd;

        protected global::System.Web.UI.WebControls.HiddenField hdforderid;

        protected global::System.Web.UI.WebControls.HiddenField hdfid;

        protected global::System.Web.UI.WebControls.HiddenField hdfupdate;

        protected global::System.Web.UI.WebControls.HiddenField hdfprint;

        protected global::System.Web.UI.WebControls.HiddenField hdfdelete;
    }
}
