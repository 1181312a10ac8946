using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ObsaTra.Models;

namespace ObsaTra
{
    public static class LicenseClient
    {
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// Posts the body as JSON to server + path and maps the reply onto a Response. A failed
        /// call or a reply that is not a success gives a title with "Error" and the reason, and
        /// no LicenseInfo. ErrorState becomes 0 only for a registered licence.
        /// </summary>
        public static async Task<Response<object>> PostRequest(object body, string path, string server)
        {
            Response<object> resp;
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                using (var reply = await Client.PostAsync(server + path, content).ConfigureAwait(false))
                {
                    string text = await reply.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (reply.IsSuccessStatusCode)
                    {
                        resp = JsonConvert.DeserializeObject<Response<object>>(text) ?? new Response<object>();
                    }
                    else
                    {
                        resp = new Response<object> { title = "Error : " + (int)reply.StatusCode + " " + reply.ReasonPhrase };
                    }
                }
            }
            catch (Exception ex)
            {
                resp = new Response<object> { title = "Error : " + ex.Message };
            }
            resp.title = resp.title ?? "";
            AppsVariables.ErrorState = resp.LicenseInfo != null && resp.LicenseInfo.Registered ? 0 : 1;
            return resp;
        }
    }
}
