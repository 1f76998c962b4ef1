namespace LabMS.Navigation.Onlineexamination
{
    public partial class ExamPaperInstruction
    {
        protected global::System.Web.UI.WebControls.HiddenField hdfpapersetid;
    }
}
