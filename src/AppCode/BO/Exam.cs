/*
 * Plain data holders for a live exam: each LiveExamDetail carries one question's text, five option
 * strings, the expected and user answers and status text, and LiveExamDetailList is a List of them
 * with no added members.
 */
using System;
using System.Collections.Generic;

namespace AppCode.BO
{
    public class LiveExamDetail
    {
        public int SNo { get; set; }
        public int QID { get; set; }
        public String Question { get; set; }
        public String Option1 { get; set; }
        public String Option2 { get; set; }
        public String Option3 { get; set; }
        public String Option4 { get; set; }
        public String Option5 { get; set; }
        public String Answer { get; set; }
        public String UserAnswer { get; set; }
        public String Status { get; set; }
        public String NoQuestion { get; set; }
    }

    public class LiveExamDetailList : List<LiveExamDetail> { }
}
