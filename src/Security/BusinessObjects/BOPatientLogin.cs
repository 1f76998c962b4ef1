namespace Security.BusinessObjects
{
    /// <summary>
    /// Patient login kept in Session["PatientLogin"].
    /// </summary>
    public class BOPatientLogin
    {
    }
}
