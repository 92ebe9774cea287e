using System.Net;
using System.Net.Sockets;
using Dalnolia.Mobile.Platform.Host;
using Dalnolia.Mobile.Plugin.Host;
using Dalnolia.Server;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dalnolia.Mobile.Tests
{
    using FormsHost = Dalnolia.Mobile.Headless.FormsHost;

    /// <summary>
    ///     A fresh world for each test: a new data folder (local storage and databases), the Forms host, the
    ///     device stand-ins, and a server stand-in of its own.
    /// </summary>
    public static class TestHost
    {
        private static WebApplication _server;

        /// <summary>The server stand-in's address as the user types it ("127.0.0.1:port").</summary>
        public static string ServerUrl { get; private set; }

        public static ServerState Server { get; private set; }

        public static PlatformModule Platform { get; } = new PlatformModule();

        public static async Task StartAsync()
        {
            var dataDir = Path.Combine(Path.GetTempPath(), "dalnolia-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataDir);
            Environment.SetEnvironmentVariable("DALNOLIA_DATA_DIR", dataDir);
            DeviceSettings.Current = new DeviceSettings();

            FormsHost.Init();
            FormsHost.AlertHandler = FormsHost.DefaultAnswer;
            while (FormsHost.Errors.TryDequeue(out _)) { }
            LocalStorageService.Init();
            ConnectivityService.Init();
            DeviceIdService.Init();
            LocationService.Init();

            if (_server != null)
                await _server.StopAsync();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            ServerUrl = $"127.0.0.1:{port}";
            _server = Program.Create($"http://{ServerUrl}", Path.Combine(AppContext.BaseDirectory, "data"));
            Server = (ServerState)_server.Services.GetService(typeof(ServerState));
            await _server.StartAsync();
        }
    }
}
