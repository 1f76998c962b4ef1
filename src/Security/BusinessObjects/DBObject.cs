/*
 * Carries the selection and result fields for database-object queries: process, course, subject
 * and chapter IDs pick the objects, and name, file path and creation text describe each one
 * returned.
 */
using System;

namespace Security.BusinessObjects
{
    public class DBObject
    {
        public int ObjectID { get; set; }
        public int ProcessID { get; set; }
        public int CourseID { get; set; }
        public int SubjectID { get; set; }
        public int ChapterID { get; set; }
        public string Name { get; set; }
        public string FilePath { get; set; }
        public short IsApproved { get; set; }
        public string CreatedOn { get; set; }
        private DateTime _fromDate;
        public DateTime FromDate
        {
            get { return _fromDate; }
            set { _fromDate = value; }
        }

        private DateTime _toDate;
        /// <summary>
        /// Example: a ToDate set to 10:15 on some day reads back as 23:59:59.998 of that same day,
        /// so a range ending on it covers the whole day; DateTime.MinValue, the unset value, reads
        /// back unchanged.
        /// </summary>
        public DateTime ToDate
        {
            get
            {
                if (_toDate == DateTime.MinValue)
                    return _toDate;
                else
                    return new DateTime(_toDate.Year, _toDate.Month, _toDate.Day, 23, 59, 59, 998);
            }
            set { _toDate = value; }
        }
        public int LoginID { get; set; }
    }
}
