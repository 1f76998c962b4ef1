namespace LabMS.Navigation.DigitalCard
{
    public partial class DigitalCardRefund
    {
        protected global::System.Web.UI.WebControls.HiddenField hdfpatientid;

        protected global::System.Web.UI.WebControls.HiddenField hdfreceiptid;

        protected global::System.Web.UI.WebControls.HiddenField hdfrecordid;

        protected global::System.Web.UI.WebControls.HiddenField hdfdigitalid;

        protected global::System.Web.UI.WebControls.HiddenField hdfadd;

        protected global::System.Web.UI.WebControls.HiddenField hdfupdate;

        protected global::System.Web.UI.WebControls.HiddenField hdfprint;

        protected global::System.Web.UI.WebControls.HiddenField hdfdelete;

        protected global::LabMS.CommonDetail.Payment Payment;
    }
}
