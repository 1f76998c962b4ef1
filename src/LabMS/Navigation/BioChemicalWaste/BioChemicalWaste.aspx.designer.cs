namespace LabMS.Navigation.BioChemicalWaste
{
    public partial class BioChemicalWaste
    {
        protected global::System.Web.UI.WebControls.HiddenField hdfwasteid;
        protected global::System.Web.UI.WebControls.HiddenField hdfadd;
        protected global::System.Web.UI.WebControls.HiddenField hdfupdate;
        protected global::System.Web.UI.WebControls.HiddenField hdfprint;
        protected global::System.Web.UI.WebControls.HiddenField hdfdelete;
    }
}
