using QualaRix.Client;
using QualaRix.Configuration;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using VideoOS.Platform.AccessControl.Plugin;
using Xunit;

namespace QualaRix.Tests
{
    /// <summary>
    /// Starts the built server stand-in once for the test run, on free ports of its own, and stops
    /// it at the end.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        private readonly Process _server;

        public string ApiUrl { get; }
        public string EventsUrl { get; }
        public string DataUrl { get; }

        public ServerFixture()
        {
            ApiUrl = $"http://localhost:{FreePort()}/pwapi/v2/";
            EventsUrl = $"http://localhost:{FreePort()}/pwevents/";
            DataUrl = $"http://localhost:{FreePort()}/PWDataService/";

            var testDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
            // The test output folder sits in a folder named after the build configuration, so that
            // name picks the server build of the same configuration.
            var configuration = Directory.GetParent(testDir).Name;
            // Five levels up from the test output folder is the folder that holds stubs; the
            // server must already be built for the same configuration and net10.0.
            var serverDll = Path.GetFullPath(Path.Combine(testDir, "../../../../../stubs/ProWatchServer/bin", configuration, "net10.0/ProWatchServer.dll"));
            _server = Process.Start(new ProcessStartInfo("dotnet", $"\"{serverDll}\" {ApiUrl} {EventsUrl} {DataUrl}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });

            string line;
            // Reads stdout until a line containing listening appears. A null line means the stream
            // closed first, so the process ended without starting.
            while ((line = _server.StandardOutput.ReadLine()) != null && !line.Contains("listening")) { }
            if (line == null)
            {
                throw new InvalidOperationException("The server stand-in did not start: " + serverDll);
            }
            // The rest of stdout is drained in the background and not awaited, so a full output
            // pipe cannot block the server while tests run.
            _server.StandardOutput.ReadToEndAsync();
        }

        private static int FreePort()
        {
            // Binding port 0 lets the system choose a free port. The listener is stopped at once,
            // so the port is free again before the server binds it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Only the user, the password and the three URLs are set; the workstation and the
        /// time-override settings are left as SystemProperties makes them.
        /// </summary>
        internal SystemProperties CreateProperties(string user = "user", string password = "pass")
        {
            var properties = new SystemProperties();
            properties.UpdateProperties(
            [
                new ACProperty("ACUser", user),
                new ACProperty("ACPassword", password),
                new ACProperty("ACProWatchApiUrl", ApiUrl),
                new ACProperty("ACProWatchEventsUrl", EventsUrl),
                new ACProperty("ACProWatchDataUrl", DataUrl),
            ]);
            return properties;
        }

        internal ProWatchClient CreateClient(string user = "user", string password = "pass") => new ProWatchClient(CreateProperties(user, password));

        /// <summary>
        /// Posts to a stand-in endpoint that plays the door hardware or the server's operator.
        /// </summary>
        public async Task<string> PostAsync(string path, string json)
        {
            using var http = new HttpClient();
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("user:pass")));
            using var response = await http.PostAsync(ApiUrl + path, new StringContent(json, Encoding.UTF8, "application/json"));
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// The handler completes the task with the first event raised; TrySetResult ignores later
        /// ones, and the handler is never removed. For plain EventHandler events, callers wrap the
        /// handler in new EventHandler.
        /// </summary>
        public static Task<T> Next<T>(Action<EventHandler<T>> subscribe)
        {
            var received = new TaskCompletionSource<T>();
            subscribe((sender, e) => received.TrySetResult(e));
            return received.Task;
        }

        internal async Task<ProWatchClient> ConnectAsync()
        {
            var client = CreateClient();
            // Listens for Connected before calling Connect, so a client returned here has raised
            // Connected as well as finished Connect.
            var connected = Next<EventArgs>(h => client.Connected += new EventHandler(h));
            await client.Connect();
            await connected.Within();
            return client;
        }

        /// <summary>
        /// Plays the door hardware reporting an event, and gives the event's id.
        /// </summary>
        public async Task<string> PostEventAsync(int eventCode, string hardwareId)
        {
            var json = await PostAsync("simulate/events", $$"""{"EventCode":{{eventCode}},"HardwareID":"{{hardwareId}}"}""");
            return JsonDocument.Parse(json).RootElement.GetProperty("EventID").GetString();
        }

        public void Dispose()
        {
            // Kill ends the server process, which does not stop by itself.
            _server.Kill();
            _server.Dispose();
        }
    }

    /// <summary>
    /// Every test class marked with the Server collection shares this one fixture, and xUnit does
    /// not run tests of one collection in parallel, so the server's data changes one test at a
    /// time.
    /// </summary>
    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }

    internal static class TaskExtensions
    {
        /// <summary>
        /// Waits for what the server sends back, and fails the test when it doesn't come.
        /// </summary>
        public static async Task<T> Within<T>(this Task<T> task, int seconds = 10)
        {
            // If the delay finishes first, the test fails with a timeout. Otherwise the task is
            // awaited again, so an exception it holds is thrown as it is.
            if (await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(seconds))) != task)
            {
                throw new TimeoutException("Nothing came back from the server stand-in.");
            }
            return await task;
        }
    }
}
