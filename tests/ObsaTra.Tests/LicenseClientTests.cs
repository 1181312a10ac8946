/*
 * Tests LicenseClient.PostRequest in two cases. In the first, a licence server is started on a
 * free loopback address and the client must get a titled, non-error response with an unregistered
 * licence. In the second, nothing listens on that address, and the client must get an error title
 * and no licence.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace ObsaTra.Tests
{
    public class LicenseClientTests
    {
        private static string FreeLoopbackUrl()
        {
            // Port 0 lets the system choose a free port. The probe is stopped at once, so the port
            // is left for the server, or left unanswered.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return "http://127.0.0.1:" + port + "/";
        }

        [Fact]
        public async Task RefusalOfLicenceServerMapsOntoResponse()
        {
            string server = FreeLoopbackUrl();
            LicenseServer.Program.Start(server);
            // ErrorState is static and shared, so it is reset here. The later check for 1 then
            // reflects only this call.
            AppsVariables.ErrorState = 0;

            var resp = await LicenseClient.PostRequest(new { Email = "user@wordcounter.example" }, AppsVariables.ApiBase + "verify", server);

            Assert.False(string.IsNullOrEmpty(resp.title));
            Assert.DoesNotContain("Error", resp.title);
            Assert.NotNull(resp.LicenseInfo);
            Assert.False(resp.LicenseInfo.Registered);
            Assert.Equal(1, AppsVariables.ErrorState);
        }

        [Fact]
        public async Task FailedCallGivesErrorTitleAndNoLicence()
        {
            // No listener is started on this port, so the call fails.
            var resp = await LicenseClient.PostRequest(new { Email = "user@wordcounter.example" }, AppsVariables.ApiBase + "verify", FreeLoopbackUrl());

            Assert.Contains("Error", resp.title);
            Assert.Null(resp.LicenseInfo);
        }
    }
}
