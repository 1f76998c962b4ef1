/*
 * Carries a message with its row ID, text, file path, approval and deletion flags, validity period
 * and the login that created it.
 */
using System;

namespace Security.BusinessObjects
{
    public class Messages
    {
        public int RowID { get; set; }
        public string Message { get; set; }
        public string FilePath { get; set; }
        public short IsApproved { get; set; }
        public bool IsDeleted { get; set; }
        public string CreatedOn { get; set; }
        private DateTime _ValidFrom;
        public DateTime ValidFrom
        {
            get { return _ValidFrom; }
            set { _ValidFrom = value; }
        }

        /// <summary>
        /// Example: a ValidTo of 10:15 on some day reads back as 23:59:59.998 of that same day, so
        /// a period ending on that date includes all of it.
        /// </summary>
        private DateTime _ValidTo;
        public DateTime ValidTo
        {
            get
            {
                // An unset date is returned unchanged; a set date becomes 23:59:59.998 that day,
                // built from its year, month and day.
                if (_ValidTo == DateTime.MinValue)
                    return _ValidTo;
                else
                    return new DateTime(_ValidTo.Year, _ValidTo.Month, _ValidTo.Day, 23, 59, 59, 998);
            }
            set { _ValidTo = value; }
        }
        /// <summary>
        /// LoginID is the one field besides Message that the data-access insert sends.
        /// </summary>
        public int LoginID { get; set; }
    }
}
