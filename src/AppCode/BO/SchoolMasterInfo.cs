/*
 * Carries exam data between layers as flat objects: one class holds every field an exam screen
 * might need, and a typed list holds many of them. All members are plain auto-properties with no
 * logic, so a field left unset keeps its default of zero, null or false.
 */
using System.Collections.Generic;

namespace AppCode.BO
{
    #region Exam Master
    /// <summary>
    /// One row of exam data, grouped by the region comments: the exam duration as separate hour,
    /// minute and second counts, the student and set assignment, a question with up to five option
    /// texts and its answer, and codes and names for class, section, subject and paper set.
    /// </summary>
    public class SchoolMasterDetailInfo
    {
        #region Define Variables

        //Start Examination Hour Detail
        public int ExamHour { get; set; }
        public int ExamMinutes { get; set; }
        public int ExamSecond { get; set; }
        //End Examination Hour Detail
        //Start Student Examination Time outs
        public int StudentID { get; set; }
        public int SetAssignID { get; set; }
        //End Student Examination Time outs
        //Start Question Options Starts
        public int ClassSubjectID { get; set; }
        public int ClassID { get; set; }
        public int ClassSectionID { get; set; }
        public int SubjectID { get; set; }
        public int PaperSetID { get; set; }
        public int PaperSetBy { get; set; }
        public int SNO { get; set; }
        public int QuestionID { get; set; }
        public string Question { get; set; }
        public string Option1 { get; set; }
        public string Option2 { get; set; }
        public string Option3 { get; set; }
        public string Option4 { get; set; }
        public string Option5 { get; set; }
        public string Answer { get; set; }
        public string StartDetail { get; set; }
        public string ExamFinish { get; set; }
        //End Question Options Starts
        //Start Class Column Keys
        public string ClassCode { get; set; }
        public string StudentName { get; set; }
        public string ClassName { get; set; }
        public string SectionCode { get; set; }
        public string SectionName { get; set; }
        public string SubjectCode { get; set; }
        public string SubjectName { get; set; }
        public string PaperSetCode { get; set; }
        public string PaperSetName { get; set; }
        public string PaperTiming { get; set; }
        public string PaperStartTiming { get; set; }
        public bool ExamDetail { get; set; }
        public bool Active { get; set; }
        #endregion
    }

    public class SchoolMasterDetailInfoList : List<SchoolMasterDetailInfo>
    { }
    #endregion
}
