namespace LabMS.Navigation.PathologyWorking
{
    public partial class PatientBookingModify
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl EditHeadTitle;
        protected global::System.Web.UI.WebControls.HiddenField hdfadd;
        protected global::System.Web.UI.WebControls.HiddenField hdfdoctorid;
        protected global::System.Web.UI.WebControls.HiddenField hdftpasponserid;
        protected global::System.Web.UI.WebControls.HiddenField hdfcentreid;
        protected global::System.Web.UI.WebControls.HiddenField hdfcategoryid;
        protected global::System.Web.UI.WebControls.HiddenField hdfbillid;
        protected global::System.Web.UI.WebControls.HiddenField hdfupdate;
        protected global::System.Web.UI.WebControls.HiddenField hdfprint;
        protected global::System.Web.UI.WebControls.HiddenField hdfdelete;
        protected global::System.Web.UI.WebControls.HiddenField hdfpatientid;
        protected global::System.Web.UI.WebControls.HiddenField hdfreceiptid;
        protected global::System.Web.UI.WebControls.HiddenField hdfrecordid;
        protected global::LabMS.CommonDetail.Payment Payment;
    }
}
