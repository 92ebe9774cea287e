// Stands in for the Xamarin.Forms Android platform services (AndroidPlatformServices, the ticker, device info, system resources).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Dalnolia.Mobile.Headless
{
    internal sealed class HostPlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();
        private static readonly HashSet<Timer> Timers = new HashSet<Timer>();
        private readonly UiDispatcher _ui;

        public HostPlatformServices(UiDispatcher ui)
        {
            _ui = ui;
        }

        public bool IsInvokeRequired => !_ui.IsUiThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light here; Android reports the theme from the system's night mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _ui.Post(action);

        public Ticker CreateTicker() => new HostTicker(_ui);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                var sb = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        // Android sizes (sp) for the named font sizes.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Header: return 96;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            Http.GetStreamAsync(uri);

        /// <summary>
        /// Throws here, where the Android platform returns the application's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() =>
            throw new NotSupportedException("No isolated storage on the headless host.");

        /// <summary>
        /// Only logs the URI; on Android it starts an activity to open it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.Error.WriteLine($"[forms] open uri {uri}");

        public void QuitApplication() => Console.Error.WriteLine("[forms] quit requested");

        /// <summary>
        /// Gives 100x20 for every view and constraint, where Android measures the view's native
        /// renderer.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(100, 20));

        // Like Handler.PostDelayed: the callback runs on the UI thread after the interval and is re-armed
        // only after it returned true.
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            if (interval < TimeSpan.Zero)
                interval = TimeSpan.Zero;

            Timer timer = null;
            timer = new Timer(_ => _ui.Post(() =>
            {
                var again = false;
                try
                {
                    again = callback();
                }
                finally
                {
                    if (again)
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else
                    {
                        lock (Timers) Timers.Remove(timer);
                        timer.Dispose();
                    }
                }
            }), null, Timeout.Infinite, Timeout.Infinite);
            lock (Timers) Timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }
    }

    /// <summary>Drives Forms animations from the UI thread about every 16 ms, as Android's choreographer does.</summary>
    internal sealed class HostTicker : Ticker
    {
        private readonly UiDispatcher _ui;
        private Timer _timer;
        private int _signalQueued;

        public HostTicker(UiDispatcher ui)
        {
            _ui = ui;
        }

        protected override void EnableTimer()
        {
            _timer?.Dispose();
            _timer = new Timer(_ =>
            {
                if (Interlocked.Exchange(ref _signalQueued, 1) == 0)
                    _ui.Post(() =>
                    {
                        Volatile.Write(ref _signalQueued, 0);
                        SendSignals();
                    });
            }, null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    /// <summary>A phone of 1080x1920 pixels at density 3 (360x640 dp), held upright.</summary>
    internal sealed class HostDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// Size, density and orientation are fixed here; Android reads them from the display and
        /// updates the orientation on rotation.
        /// </summary>
        public HostDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    /// <summary>
    /// The platform's system resources (the Device.Styles keys). Every Application asks for them in its
    /// constructor, which is where the host, like LoadApplication on Android, takes the new application in hand.
    /// </summary>
    internal sealed class HostSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            if (Application.Current != null)
                PageTracker.Attach(Application.Current);

            var resources = new ResourceDictionary();
            resources.Add(Device.Styles.TitleStyleKey, LabelStyle(NamedSize.Title));
            resources.Add(Device.Styles.SubtitleStyleKey, LabelStyle(NamedSize.Subtitle));
            resources.Add(Device.Styles.BodyStyleKey, LabelStyle(NamedSize.Body));
            resources.Add(Device.Styles.CaptionStyleKey, LabelStyle(NamedSize.Caption));
            resources.Add(Device.Styles.ListItemTextStyleKey, LabelStyle(NamedSize.Medium));
            resources.Add(Device.Styles.ListItemDetailTextStyleKey, LabelStyle(NamedSize.Small));
            return resources;
        }

        private static Style LabelStyle(NamedSize size) => new Style(typeof(Label))
        {
            Setters = { new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) } }
        };
    }
}
