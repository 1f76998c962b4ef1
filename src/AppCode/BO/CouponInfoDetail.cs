/*
 * Holds one coupon row, plus a plain List type for it. DiscountPer is a string, so it must be
 * parsed before it can be used in a calculation.
 */
using System.Collections.Generic;

namespace AppCode.BO
{
    public class CouponInfoDetail
    {
        public int CouponID { get; set; }
        public string CouponCode { get; set; }
        public int AuthorityID { get; set; }
        public string Authority { get; set; }
        public string DiscountPer { get; set; }
        /// <summary>
        /// IsUsed, UsedBy and UserAt are independent; setting one sets neither of the others.
        /// </summary>
        public bool IsUsed { get; set; }
        public bool Active { get; set; }
        public int RefID { get; set; }
        public int UsedBy { get; set; }
        public string UserAt { get; set; }
    }


    public class CouponInfoDetailList : List<CouponInfoDetail>
    {
        public CouponInfoDetailList()
        {
        }
    }
}
