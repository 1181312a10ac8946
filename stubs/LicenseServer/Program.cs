// Stand-in for the licence server that ApiServer and ApiFallServer name. It registers nothing: to
// every POST it answers 200 with an unregistered licence and a title that says it refuses.
// Start: dotnet run --project stubs/LicenseServer [http://localhost:5080/]
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace LicenseServer
{
    public static class Program
    {
        private const string Refusal = "{\"title\":\"Licence refused: this server registers no licence.\",\"LicenseInfo\":{\"Registered\":false,\"LicenseStatus\":\"Unregistered\"}}";

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://localhost:5080/";
            Start(prefix);
            Console.WriteLine("Licence-server stand-in listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Listens on prefix (which ends in "/") and answers on a background thread.
        /// </summary>
        public static void Start(string prefix)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() => Serve(listener)) { IsBackground = true }.Start();
        }

        private static void Serve(HttpListener listener)
        {
            while (true)
            {
                var context = listener.GetContext();
                var response = context.Response;
                if (context.Request.HttpMethod == "POST")
                {
                    byte[] body = Encoding.UTF8.GetBytes(Refusal);
                    response.ContentType = "application/json";
                    response.OutputStream.Write(body, 0, body.Length);
                }
                else
                {
                    response.StatusCode = 405;
                }
                response.Close();
            }
        }
    }
}
