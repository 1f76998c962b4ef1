namespace Security.BusinessObjects
{
    /// <summary>
    /// Company profile kept in Session["CompanyDetail"]; the same profile as AppCode.BO.CompanyInfoDetail.
    /// </summary>
    public class Company : AppCode.BO.CompanyInfoDetail
    {
    }
}
