/*
 * Holds one employee's payroll record and a List-based collection of such records. The IDs are
 * ints, while pay, date, bank and contact details are strings with no parsing or validation. Two
 * flags mark whether the record is active and whether a slip is generated. Both constructors are
 * empty, so every member starts at 0, null or false.
 */
using System.Collections.Generic;
using System.Web;
namespace AppCode.BO
{
    public class PayrollEmployee
    {
        public int UserID { get; set; }
        public int EmployeeID { get; set; }
        public int SlipID { get; set; }
        public string FullName { get; set; }
        public string RoleName { get; set; }
        public string Paydetail { get; set; }
        public string Gender { get; set; }
        public string Education { get; set; }
        public string Anniversary { get; set; }
        public string MotherName { get; set; }
        public string FatherName { get; set; }
        public string Address { get; set; }
        public string Pincode { get; set; }
        /// <summary>
        /// BasicSalary is text, so any arithmetic needs the caller to parse it, and it may be empty
        /// or null.
        /// </summary>
        public string BasicSalary { get; set; }
        public string PaymentMode { get; set; }
        public string BankName { get; set; }
        public string AccountNo { get; set; }
        public string DL { get; set; }
        public string Mobile { get; set; }
        public string EmailID { get; set; }
        public string DOJ { get; set; }
        public string DOB { get; set; }
        public bool Active { get; set; }
        public bool GenerateSlip { get; set; }
        public PayrollEmployee()
        {

        }
    }
    public class PayrollEmployeeList : List<PayrollEmployee>
    {
        public PayrollEmployeeList()
        {

        }
    }

}
