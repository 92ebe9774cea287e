using Android.App;
using Android.Content;
using Android.Net;
using Dalnolia.Mobile.IoC;

namespace Dalnolia.Mobile.Plugin.Droid
{
    public class ConnectivityService : IConnectivityService
    {
        /// <summary>
        ///     Call this method from the Android project that belongs to the connectivity
        /// </summary>
        public static void Init()
        {
            // Registered as a singleton, so every resolve shares one instance; the property reads
            // live state on each access anyway.
            IoCContainer.Instance.RegisterSingleton<IConnectivityService, ConnectivityService>();
        }

        /// <summary>
        ///     Indicates if the current device has a connection to a cellular or wifi connection.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                ConnectivityManager manager = (ConnectivityManager) Application.Context.GetSystemService(Context.ConnectivityService);
                NetworkInfo info = manager.ActiveNetworkInfo;

                // ActiveNetworkInfo is null when no network is active, so the null check must come
                // first; a connecting network also counts as connected.
                bool isConnected = info != null && info.IsConnectedOrConnecting;

                return isConnected;
            }
        }
    }
}
