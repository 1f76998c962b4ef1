namespace LabMS.Navigation.Billing
{
    public partial class VoucherReturnDetail
    {
        protected global::System.Web.UI.WebControls.HiddenField hdfvoucherid;
        protected global::System.Web.UI.WebControls.HiddenField hdfadd;
        protected global::System.Web.UI.WebControls.HiddenField hdfupdate;
        protected global::System.Web.UI.WebControls.HiddenField hdfprint;
        protected global::System.Web.UI.WebControls.HiddenField hdfdelete;
        protected global::LabMS.CommonDetail.Payment Payment;
    }
}
