namespace LabMS.Navigation.Payroll
{
    public partial class PayrollHead
    {
        protected global::System.Web.UI.WebControls.HiddenField hdfheaddetailid;
        protected global::System.Web.UI.WebControls.HiddenField hdfadd;
        protected global::System.Web.UI.WebControls.HiddenField hdfupdate;
        protected global::System.Web.UI.WebControls.HiddenField hdfprint;
        protected global::System.Web.UI.WebControls.HiddenField hdfdelete;
    }
}
