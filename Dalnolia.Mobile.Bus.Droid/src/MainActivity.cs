/*
 * Hosts the Forms application and wires platform pieces at startup: platform services, the App
 * with Android-specific Autofac registrations, ZXing, and the two sync alarms. Speed readings
 * arrive from location updates and from USB messages that carry the AVL GPS speed. Both sources
 * feed OpenCloseBloqueioAsync on the main thread. That method keeps timestamps of the last slow
 * and last fast reading. It opens the Bloqueio modal and dims the screen after sustained speed,
 * and closes it and restores brightness after speed stays low.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;
using Android.Runtime;
using Dalnolia.Mobile.Bus;
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.Plugin;
using Xamarin.Forms;
using ZXing.Net.Mobile.Android;
using ZXing.Net.Mobile.Forms.Android;
using Dalnolia.Mobile.Plugin.Droid;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Services;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using Android.App;

namespace Dalnolia.Mobile.Bus.Droid
{
    [Activity(Label = "@string/app_name", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = false,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, LaunchMode = LaunchMode.SingleTask)]
    [IntentFilter(new[] { "android.hardware.usb.action.USB_ACCESSORY_ATTACHED" })]
    [MetaData("android.hardware.usb.action.USB_ACCESSORY_ATTACHED", Resource = "@xml/accessory_filter")]
    public class MainActivity :  FormsAppCompatActivity, IUsbReceiver, ILocationChange
    {
        // Threshold in the units of the incoming speed: above it counts as moving, at or below it
        // counts as stopped.
        private readonly int scanSpeed = 20;
        // The lock and unlock durations are in seconds and are compared with strict greater-than.
        private readonly int secondLock = 5;
        private readonly int secondUnlock = 2;
        // True while the modal is open, so each open or close happens once per crossing.
        private bool bloqueioAberto = false;
        private DateTime? lastUpdateLock = null;
        private DateTime? lastUpdateUnlock = null;

        public delegate void PermissionsDelegate(bool allowed);
        public event PermissionsDelegate OnPermissionsServiceResult;

        protected override void OnCreate(Bundle bundle)
        {
            TabLayoutResource = Resource.Layout.tabbar;
            ToolbarResource = Resource.Layout.toolbar;
            base.OnCreate(bundle);
            AppCompatDelegate.CompatVectorFromResourcesEnabled = true;
            this.SupportActionBar.SetDisplayShowTitleEnabled(false);
            // This runs before LoadApplication, so these platform services are initialized before
            // the App is constructed.
            InitializeLastChance();

            Xamarin.Forms.Forms.Init(this, bundle);
            LoadApplication(new App(new PlatformSpecificModules()));
            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            // Each alarm is one-shot and replaces any pending one, so creating the activity again
            // re-arms rather than duplicates the chat (15 s) and Monitriip (1 h) alarms.
            AlarmChatSync.Init(this);
            AlarmMonitriipSync.Init(this);

            // A "usb_receiver" message re-runs the speed check with the AVL GPS speed; the string
            // payload is ignored.
            MessagingCenter.Subscribe<IUsbReceiver, string>(this, "usb_receiver", OnUsbReceived);
        }

        protected override void OnStart()
        {
            base.OnStart();
            IoCContainer.Instance.Resolve<ILocationService>().RequestLocationChanged(this);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The AVL unit attached as a USB accessory brings this activity up; its link opens here.
            AvlUsbAccessory.Open(this);
        }

        public void InitializeLastChance()
        {
            Dalnolia.Mobile.Plugin.Droid.LocationService.Init();
            Dalnolia.Mobile.Plugin.Droid.ConnectivityService.Init();
            Dalnolia.Mobile.Plugin.Droid.DeviceIdService.Init();
            Dalnolia.Mobile.Plugin.Droid.LocalStorageService.Init();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // A null array counts as denied. An empty array counts as granted, since All over no
            // items is true.
            var result = grantResults?.All(a => a == Permission.Granted) ?? false;
            OnPermissionsServiceResult?.Invoke(result);
            PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public void OnLocationChanged(LocationResult location)
        {
            // Posted to the main thread because the check reads and writes the window and drives
            // navigation.
            Device.BeginInvokeOnMainThread(async () => await OpenCloseBloqueioAsync(location.Speed));
        }

        /// <summary>
        /// Se não estiver em Monitrip e estiver em movimento por mais de 5 segundos, abre o bloqueio.
        /// Quando está parado e ficou fechado mais de 2 segundos, fecha o bloqueio.
        /// Roda a cada mudança de velocidade, ou seja, não está em um timer. Então depende da velocidade.
        /// </summary>
        private async Task OpenCloseBloqueioAsync(int speed)
        {
            // Refreshed on every slow reading, so timerLock is how long speed has stayed above
            // scanSpeed. Example: after a reading of 10 at t=0, a reading of 30 at t=6 s gives a
            // timerLock of 6 s, above 5, which opens the modal. The first call sets both
            // timestamps.
            if (!lastUpdateLock.HasValue || speed <= scanSpeed)
            {
                lastUpdateLock = DateTime.Now;
            }

            // This mirrors the lock timestamp: it is refreshed on every fast reading, so
            // timerUnlock is how long speed has stayed at or below scanSpeed.
            if (!lastUpdateUnlock.HasValue || speed > scanSpeed)
            {
                lastUpdateUnlock = DateTime.Now;
            }

            var timerLock = DateTime.Now - lastUpdateLock.Value;
            var timerUnlock = DateTime.Now - lastUpdateUnlock.Value;
            var navigationService = IoCContainer.Instance.Resolve<INavigationService>();

            // The current window attributes are copied, edited and assigned back at the end;
            // changes reach the window only through that assignment.
            var windowAttributes = new WindowManagerLayoutParams();
            var activity = MainApplication.CurrentContext as Activity;
            windowAttributes.CopyFrom(activity.Window.Attributes);

            // ScreenBrightness 0 is the darkest window brightness. The speed tests in the two
            // branches exclude each other, so at most one runs per call.
            if (speed > scanSpeed && !bloqueioAberto && timerLock.TotalSeconds > secondLock && !App.isMonitrip)
            {
                bloqueioAberto = true;
                windowAttributes.ScreenBrightness = 0;
                await navigationService.OpenModalAsync<BloqueioViewModel>();
            }

            // ScreenBrightness 1 is full window brightness.
            if (speed <= scanSpeed && bloqueioAberto && timerUnlock.TotalSeconds > secondUnlock)
            {
                bloqueioAberto = false;
                windowAttributes.ScreenBrightness = 1;
                await navigationService.CloseModalAsync();
            }

            // Assigned even when neither branch ran, which re-applies the unchanged copy.
            activity.Window.Attributes = windowAttributes;
        }

        private void OnUsbReceived(IUsbReceiver sender, string arg)
        {
            // Same check as OnLocationChanged, but the speed comes from the AVL info service
            // instead of a location fix.
            Device.BeginInvokeOnMainThread(async () => await OpenCloseBloqueioAsync(IoCContainer.Instance.Resolve<IAvlInfoService>().VelocidadeGPS));
        }
    }

    /// <summary>
    /// Autofac module handed to App that registers the Android implementations of the shared
    /// service interfaces.
    /// </summary>
    public class PlatformSpecificModules : Autofac.Module
    {
        protected override void Load(Autofac.ContainerBuilder builder)
        {
            base.Load(builder);
            builder.RegisterType<PermissionsService>().As<IPermissionsService>();
            builder.RegisterType<VersionAppService>().As<IVersionAppService>();
            builder.RegisterType<BroadcastSenderService>().As<IBroadcastSenderService>();
            builder.RegisterType<ThirdPartyAppService>().As<IThirdPartyAppService>();
            // These two services are single instances; the others get a new object per resolve.
            builder.RegisterType<UserInteractionService>().As<IUserInteractionService>().SingleInstance();
            builder.RegisterType<RequestSyncService>().As<IRequestSyncService>().SingleInstance();
        }
    }
}
