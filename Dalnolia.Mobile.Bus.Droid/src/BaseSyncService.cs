/*
 * Base class for the sync services that the alarm receivers start. On each start command, if the
 * device is connected, it moves the service to the foreground once with an ongoing notification.
 * It then resolves TInterface from the IoC container and waits until its ExecuteAsync finishes.
 * Errors are only logged. Afterwards, if the intent carries restart=true, the subclass's
 * RestartServer re-arms its alarm, whether the sync ran, was skipped or failed.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;
using Android.Util;
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Plugin;

namespace Dalnolia.Mobile.Bus.Droid
{
    public abstract class BaseSyncService<TInterface> : Service where TInterface : ISyncService
    {
        private const string ChannelId = "opassist_notification_channel";
        private bool _notificationShown;
        /// <summary>
        /// Captured once per instance and logged on each run, so runs of the same instance show the
        /// same value.
        /// </summary>
        private readonly long Ticks = DateTime.Now.Ticks;
        private string TAG => $"SyncService-{GetType().Name}";

        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public override void OnCreate()
        {
            // Notification channels exist from API 26. The channel is created only if it is
            // missing, and the foreground notification reuses it.
            if ((int)Build.VERSION.SdkInt >= 26)
            {
                NotificationManager manager = (NotificationManager)GetSystemService(Android.Content.Context.NotificationService);
                var notificationChannel = manager.GetNotificationChannel(ChannelId);
                if (notificationChannel == null)
                {
                    var name = GetString(Resource.String.notification_channel_name);
                    var channel = new NotificationChannel(ChannelId, name, NotificationImportance.Default);
                    manager.CreateNotificationChannel(channel);
            }
        }
        }

        [return: GeneratedEnum]
        public override StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
        {
            try
            {
                // When offline, nothing runs and no notification is shown, but the finally block
                // still reschedules.
                if (IoCContainer.Instance.Resolve<IConnectivityService>().IsConnected)
                {
                    // The flag limits StartForeground to the first connected start of this
                    // instance.
                    if (!_notificationShown)
                    {
                        RegisterForegroundService();
                    }

                    Log.Debug(TAG, $"Executando Service - {Ticks}");

                    // OnStartCommand waits on the task synchronously, so it returns only after
                    // ExecuteAsync completes. GetResult rethrows any failure, which the catch
                    // below logs.
                    System.Threading.Tasks.Task.Run(async () =>
                    {
                        await IoCContainer.Instance.Resolve<TInterface>().ExecuteAsync();
                    }).GetAwaiter().GetResult();
                }
            }
            catch (Exception e)
            {
                Log.Debug(TAG, e.StackTrace);
            }
            finally
            {
                // A null intent, as on a sticky restart, or a missing extra skips rescheduling.
                if (intent != null && intent.HasExtra("restart") && intent?.GetBooleanExtra("restart", true) == true)
                {
                    RestartServer();
                }
            }

            // Sticky asks the system to recreate the service if it is killed; the redelivered
            // intent is then null.
            return StartCommandResult.Sticky;
        }

        protected abstract void RestartServer();

        private void RegisterForegroundService()
        {
            var builder = new NotificationCompat.Builder(this)
                .SetContentTitle(GetString(Resource.String.notification_channel_name))
                .SetContentText(GetString(Resource.String.notification_channel_text))
                .SetSmallIcon(Resource.Drawable.arrow_refresh_symbol_black)
                .SetVisibility(1)
                .SetOnlyAlertOnce(true)
                .SetOngoing(true)
                .SetPriority((int)NotificationPriority.High)
                .SetCategory((Build.VERSION.SdkInt < BuildVersionCodes.O) ? NotificationCompat.CategoryService : "service");
            if ((int)Build.VERSION.SdkInt >= 26)
            {
                builder.SetChannelId(ChannelId);
            }
            // 10000 is the id of the ongoing foreground notification.
            StartForeground(10000, builder.Build());
            _notificationShown = true;
        }
    }
}
