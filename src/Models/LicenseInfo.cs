/*
 * The licence part of a server reply. LicenseClient sets ErrorState from its Registered flag, and
 * the registration dialog accepts a reply only when that flag is true.
 */
namespace ObsaTra.Models
{
    public class LicenseInfo
    {
        public string LicenseStatus { get; set; }
        public string AppVariant { get; set; }
        public string KeyId { get; set; }
        public string UpdateMsg { get; set; }
        public string CustomMsg { get; set; }
        public bool Registered { get; set; }
    }
}
