// Stand-in for the phone's connectivity (ConnectivityService in Dalnolia.Mobile.Plugin.Connectivity.Droid): connected as the device settings say.
using Dalnolia.Mobile.IoC;

namespace Dalnolia.Mobile.Plugin.Host
{
    public class ConnectivityService : IConnectivityService
    {
        public static void Init()
        {
            IoCContainer.Instance.RegisterSingleton<IConnectivityService, ConnectivityService>();
        }

        public bool IsConnected => DeviceSettings.Current.Connected;
    }
}
