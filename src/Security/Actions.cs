namespace Security
{
    /// <summary>
    /// Action of a save; passed as ExecuteNonQuery's Size, so it must stay 0 (no cut of string parameters).
    /// </summary>
    public enum Actions
    {
        Insert = 0
    }
}
