namespace Security
{
    /// <summary>
    /// One hard disk as read by HardDisk_Authentication.
    /// </summary>
    public class HardDrive
    {
        public string Model { get; set; }
        public string Type { get; set; }
        public string SerialNo { get; set; }
    }
}
