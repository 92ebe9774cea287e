using Android.App;
using Dalnolia.Mobile.Triip;

namespace Dalnolia.Mobile.Bus.Droid
{
    [Service]
    public class MonitriipSyncService : BaseSyncService<IMonitriipSyncService>
    {
        /// <summary>
        /// Re-arms the one-hour Monitriip alarm after each run.
        /// </summary>
        protected override void RestartServer()
        {
            AlarmMonitriipSync.Init(this);
        }
    }
}
