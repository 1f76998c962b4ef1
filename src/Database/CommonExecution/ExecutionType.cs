namespace Database.CommonExecution
{
    /// <summary>How a command runs; pages pass it as ExecuteNonQuery's Size, so it stays 0.</summary>
    public enum ExecutionType
    {
        Stored_Procedure = 0
    }
}
