namespace ObsaTra.Models
{
    /// <summary>
    /// The licence server's reply. title names the outcome; it contains "Error" when the call
    /// failed, and LicenseInfo is then null.
    /// </summary>
    public class Response<T>
    {
        public string title { get; set; }
        public LicenseInfo LicenseInfo { get; set; }
    }
}
