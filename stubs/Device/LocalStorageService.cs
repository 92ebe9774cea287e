// Stand-in for the phone's local storage (LocalStorageService in Dalnolia.Mobile.Plugin.LocalStorage.Droid, over Android SharedPreferences): the values
// are kept in localstorage.json in the data folder, so they survive a restart.
using System.Collections.Generic;
using System.IO;
using Dalnolia.Mobile.IoC;
using Newtonsoft.Json;

namespace Dalnolia.Mobile.Plugin.Host
{
    public class LocalStorageService : ILocalStorageService
    {
        private static readonly object Lock = new object();

        public static void Init()
        {
            IoCContainer.Instance.RegisterSingleton<ILocalStorageService, LocalStorageService>();
        }

        private static string FilePath => Path.Combine(DeviceSettings.DataDir, "localstorage.json");

        public string this[string key]
        {
            get
            {
                lock (Lock)
                    return Read().TryGetValue(key, out var value) ? value : null;
            }
            set
            {
                lock (Lock)
                {
                    var values = Read();
                    if (value is null)
                        values.Remove(key);
                    else
                        values[key] = value;
                    Directory.CreateDirectory(DeviceSettings.DataDir);
                    File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
                }
            }
        }

        private static Dictionary<string, string> Read()
        {
            return File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();
        }
    }
}
