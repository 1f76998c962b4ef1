/*
 * Holds one button permission row that ties a button ID and name to a navigation ID, with a report
 * name, a procedure name and an active flag, plus a typed list of such rows.
 */
namespace AppCode.BO
{
    using System.Collections.Generic;

    public class ButtonDetail
    {
        public int ID { get; set; }
        public int NavigationID { get; set; }
        public int ButtonID { get; set; }
        public string ButtonName { get; set; }
        public string ReportName { get; set; }
        public string ProcedureName { get; set; }
        public bool Active { get; set; }
    }
    public class ButtonDetailList : List<ButtonDetail>
    { }
}
