/*
 * Holds the alarm and start logic shared by the sync receivers. A subclass's static Init calls
 * SetAlarm, which arms one RTC wake-up alarm that broadcasts back to the subclass type. OnReceive
 * then starts TBaseSyncService with a restart extra, so the service can re-arm the alarm through
 * its RestartServer override. The generic constraints pair each receiver with a service that runs
 * the matching ISyncService.
 */
using System;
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
    public abstract class BaseAlarmSyncReceiver<TBaseSyncService, TInterface> : BroadcastReceiver
        where TBaseSyncService : BaseSyncService<TInterface>
        where TInterface : ISyncService
    {
        /// <summary>
        /// The log tag is built from the runtime type, e.g. "SyncService-AlarmChatSync".
        /// </summary>
        private string TAG => $"SyncService-{GetType().Name}";

        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                Log.Debug(TAG, "Iniciou Execução");
                Intent serviceIntent = new Intent(context, typeof(TBaseSyncService));
                // BaseSyncService reads this extra after each run and calls RestartServer only
                // when it is true.
                serviceIntent.PutExtra("restart", true);
                context.StartService(serviceIntent);
        }
            catch (Exception e)
            {
                Log.Debug(TAG, $"Error: {e.StackTrace}");
            }
        }

        protected static void Init(Context context, int seconds, Type type)
        {
            SetAlarm(context, seconds, type);
        }

        internal static void SetAlarm(Context context, int seconds, Type type)
        {
            var alarmIntent = new Intent(context, type);
            // The same target type and request code 0 give an equal pending intent on every call,
            // so re-arming replaces the earlier alarm instead of stacking a second one.
            var pendingIntent = PendingIntent.GetBroadcast(context, 0, alarmIntent, 0);

            var manager = (AlarmManager)context.GetSystemService(Context.AlarmService);
            var cal = Java.Util.Calendar.Instance;
            cal.Add(Java.Util.CalendarField.Second, seconds);
            // RtcWakeup wakes the device at that wall-clock time. Set fires once, so the next run
            // depends on the service calling Init again.
            manager.Set(AlarmType.RtcWakeup, cal.TimeInMillis, pendingIntent);
        }
    }
}
