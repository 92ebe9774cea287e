// Stand-in for the phone itself: the settings that describe this "device" (its ids, its network, the positions
// its GPS reports), read from device.json in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Dalnolia.Mobile.Plugin.Host
{
    public class DeviceSettings
    {
        /// <summary>The folder where the device keeps its data: DALNOLIA_DATA_DIR, else ./data.</summary>
        public static string DataDir =>
            Environment.GetEnvironmentVariable("DALNOLIA_DATA_DIR") ?? Path.Combine(Environment.CurrentDirectory, "data");

        public static DeviceSettings Current { get; set; } = Load();

        public string DeviceId { get; set; } = "358240051111110";

        public string TelephonyId { get; set; } = "358240051111110";

        public bool Connected { get; set; } = true;

        /// <summary>The fixes the GPS reports, one per interval, the last one repeated.</summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public List<LocationResult> Positions { get; set; } = new List<LocationResult>
        {
            new LocationResult { Lat = -23.5505, Lon = -46.6333, Speed = 0, LastKnownPDOP = 1.2 }
        };

        public static DeviceSettings Load()
        {
            var path = Path.Combine(DataDir, "device.json");
            var settings = File.Exists(path)
                ? JsonConvert.DeserializeObject<DeviceSettings>(File.ReadAllText(path))
                : new DeviceSettings();
            if (settings.Positions.Count == 0)
                settings.Positions = new DeviceSettings().Positions;
            return settings;
        }
    }
}
