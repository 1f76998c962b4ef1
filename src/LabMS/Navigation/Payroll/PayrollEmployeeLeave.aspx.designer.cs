namespace LabMS.Navigation.Payroll
{
    public partial class PayrollEmployeeLeave
    {
        protected global::System.Web.UI.WebControls.HiddenField hdfwdid;

        protected global::System.Web.UI.WebControls.HiddenField hdfadd;

        protected global::System.Web.UI.WebControls.HiddenField hdfupdate;

        protected global::System.Web.UI.WebControls.HiddenField hdfprint;

        protected global::System.Web.UI.WebControls.HiddenField hdfdelete;
    }
}
