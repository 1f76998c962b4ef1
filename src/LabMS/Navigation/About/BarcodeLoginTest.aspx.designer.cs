namespace LabMS.Navigation.About
{
    public partial class BarcodeLoginTest
    {
        protected global::System.Web.UI.WebControls.HiddenField hdfvalidate;
    }
}
