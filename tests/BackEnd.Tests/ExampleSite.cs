/*
 * Starts the example web site through its own start script on a free loopback port, and shares it
 * and one HttpClient with every test class marked with the "ExampleSite" collection. The
 * constructor finds the folder that holds BackEnd.slnx, picks a port, runs bash start.sh with PORT
 * set, and polls Default.aspx until it answers 200. Dispose sends SIGTERM to the script and waits
 * for it. Get and Text block on the async calls, so tests stay synchronous.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace BackEnd.Tests
{
    // 002_PxUploader/example served by its own start script, on a free port, for the tests of one collection
    public sealed class ExampleSite : IDisposable
    {
        public readonly string Root;
        /// <summary>
        /// Redirects are not followed and cookies are not kept, so tests see 302 responses and
        /// Set-Cookie headers themselves, and each request carries only what the test adds.
        /// </summary>
        public readonly HttpClient Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false });
        private readonly Process process;

        public ExampleSite()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "BackEnd.slnx")))
                dir = Path.GetDirectoryName(dir);
            Root = Path.Combine(dir, "002_PxUploader", "example");

            // Port 0 makes the system pick a free port; the listener is stopped again so the site
            // can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Client.BaseAddress = new Uri("http://127.0.0.1:" + port + "/");

            ProcessStartInfo info = new ProcessStartInfo("bash", "start.sh") { WorkingDirectory = Root, UseShellExecute = false };
            info.EnvironmentVariables["PORT"] = port.ToString();
            process = Process.Start(info);
            Stopwatch watch = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    // While nothing listens yet, the failed request surfaces from Result as an
                    // AggregateException, which is swallowed so polling goes on.
                    if (Client.GetAsync("Default.aspx").Result.StatusCode == HttpStatusCode.OK)
                        return;
                }
                catch (AggregateException)
                {
                }
                // Gives up if the script has exited or three minutes have passed, polling every
                // half second until then.
                if (process.HasExited || watch.Elapsed > TimeSpan.FromMinutes(3))
                    throw new InvalidOperationException("the example site did not start");
                Thread.Sleep(500);
            }
        }

        public HttpResponseMessage Get(string url)
        {
            return Client.GetAsync(url).Result;
        }

        public string Text(HttpResponseMessage response)
        {
            return response.Content.ReadAsStringAsync().Result;
        }

        public void Dispose()
        {
            // SIGTERM goes to the script's own process id, then the test waits up to 30 seconds
            // for it to end.
            Process.Start("kill", "-TERM " + process.Id).WaitForExit();
            process.WaitForExit(30000);
        }
    }

    /// <summary>
    /// xUnit makes one ExampleSite for all classes in this collection and disposes it after the
    /// last of them.
    /// </summary>
    [CollectionDefinition("ExampleSite")]
    public class ExampleSiteCollection : ICollectionFixture<ExampleSite>
    {
    }
}
