// Stand-in for the phone's identifiers (DeviceIdService in Dalnolia.Mobile.Plugin.DeviceId.Droid): the ids come from the device settings, and the
// hash is computed as that service computes it (the first 8 bytes of the id's SHA-1, in lowercase hex).
using System.Security.Cryptography;
using System.Text;
using Dalnolia.Mobile.IoC;

namespace Dalnolia.Mobile.Plugin.Host
{
    public class DeviceIdService : IDeviceIdService
    {
        public static void Init()
        {
            IoCContainer.Instance.RegisterSingleton<IDeviceIdService, DeviceIdService>();
        }

        public string DeviceId => DeviceSettings.Current.DeviceId;

        public string TelephonyId => DeviceSettings.Current.TelephonyId;

        public string HashId
        {
            get
            {
                using (var sha = SHA1.Create())
                {
                    var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(DeviceId));
                    var hex = new StringBuilder();
                    for (var i = 0; i < 8; i++)
                        hex.Append(hash[i].ToString("x2"));
                    return hex.ToString();
                }
            }
        }
    }
}
