using System;
using System.Security.Cryptography;
using System.Text;

namespace ObsaTra
{
    public static class HardwareInfo
    {
        /// <summary>
        /// A stable id of this machine and app code: the SHA-256 hex of the machine name, user
        /// name, OS version, processor count and app code.
        /// </summary>
        public static string GenerateUID(string appCode)
        {
            string seed = string.Join("|", Environment.MachineName, Environment.UserName, Environment.OSVersion.VersionString, Environment.ProcessorCount, appCode);
            using (var sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(seed));
                return BitConverter.ToString(hash).Replace("-", "");
            }
        }
    }
}
