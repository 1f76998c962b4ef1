namespace LabMS.Masterpage
{
    public partial class PatientMainMaster
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder head;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl softwarename;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor spanLoginName;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor spanLoginUHID;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor spanLoginmobile;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor spanLoginemailid;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolder1;
    }
}
