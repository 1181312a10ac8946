namespace ObsaTra.Models
{
    /// <summary>
    /// The body posted to the licence server. LicenseKey is sent only by registration.
    /// </summary>
    public class Json
    {
        public string Password { get; set; }
        public int AppId { get; set; }
        public string AppCode { get; set; }
        public string AppName { get; set; }
        public string MachineId { get; set; }
        public int AppRelease { get; set; }
        public string Email { get; set; }
        public string LicenseKey { get; set; }
    }
}
