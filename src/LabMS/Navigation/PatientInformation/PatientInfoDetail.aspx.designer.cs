namespace LabMS.Navigation.PatientInformation
{
    public partial class PatientInfoDetail
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl EditHeadTitle;
        protected global::System.Web.UI.WebControls.HiddenField hdfadd;
        protected global::System.Web.UI.WebControls.HiddenField hdfpatientid;
        protected global::System.Web.UI.WebControls.HiddenField hdfupdate;
        protected global::System.Web.UI.WebControls.HiddenField hdfprint;
        protected global::System.Web.UI.WebControls.HiddenField hdfdelete;
    }
}
