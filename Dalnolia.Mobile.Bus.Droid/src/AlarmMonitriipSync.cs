/*
 * Arms a one-shot wake-up alarm an hour (3600 seconds) ahead. When it fires, the inherited
 * OnReceive starts MonitriipSyncService with the restart extra set to true.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using AndroidX.Core.App;
using Android.Util;
using Dalnolia.Mobile.Bus.Droid;
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Plugin;
using Xamarin.Forms;
using File = System.IO.File;

namespace Dalnolia.Mobile.Bus.Droid
{
    [BroadcastReceiverAttribute(Enabled = true)]
    public class AlarmMonitriipSync : BaseAlarmSyncReceiver<MonitriipSyncService, Triip.IMonitriipSyncService>
    {
        public static void Init(Context context)
        {
            // Each call replaces the pending alarm for this receiver rather than adding another
            // one.
            BaseAlarmSyncReceiver<MonitriipSyncService, Triip.IMonitriipSyncService>.Init(context, 3600, typeof(AlarmMonitriipSync));
        }
    }
}
