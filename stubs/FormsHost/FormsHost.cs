// Stands in for Xamarin.Forms.Forms.Init of the Android platform: sets up Forms to run headless on this machine.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Dalnolia.Mobile.Headless
{
    /// <summary>
    /// The Forms host. Init() sets Device.PlatformServices (UI thread, timers, named sizes, RuntimePlatform
    /// "Android"), Device.Info, the Phone idiom and the system resources, and answers the pages' dialogs.
    /// Every Application created afterwards is followed: its pages are platform-enabled and receive
    /// Appearing/Disappearing on the UI thread as they come on and leave the screen.
    /// </summary>
    public static class FormsHost
    {
        private static readonly object Gate = new object();
        private static readonly object Subscriber = new object();
        private static UiDispatcher _dispatcher;

        /// <summary>Every dialog opened so far, in order (answered or still open).</summary>
        public static ConcurrentQueue<AlertInfo> Alerts { get; } = new ConcurrentQueue<AlertInfo>();

        /// <summary>Exceptions that escaped work on the UI thread (on the phone they would end the app).</summary>
        public static ConcurrentQueue<Exception> Errors { get; } = new ConcurrentQueue<Exception>();

        /// <summary>
        /// Answers each dialog as it opens (see AlertInfo.Answer for the values). Null leaves dialogs open
        /// until someone calls AlertInfo.Answer.
        /// </summary>
        public static Func<AlertInfo, object> AlertHandler { get; set; } = DefaultAnswer;

        /// <summary>The page on screen: the top modal, else the main page, down through NavigationPage/TabbedPage current pages.</summary>
        public static Page CurrentPage => PageTracker.CurrentPage(Application.Current);

        internal static UiDispatcher Dispatcher
        {
            get
            {
                Init();
                return _dispatcher;
            }
        }

        public static void Init()
        {
            lock (Gate)
            {
                if (_dispatcher != null)
                    return;

                var ui = new UiDispatcher();
                _dispatcher = ui;
                Device.PlatformServices = new HostPlatformServices(ui);
                Device.Info = new HostDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, HostSystemResourcesProvider>();

                MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, a) =>
                    Open(new AlertInfo(AlertKind.Alert, page, a.Title, a.Message, a.Accept, a.Cancel, null,
                        new[] { a.Accept, a.Cancel }.Where(b => b != null).ToList(), null, null, r => a.SetResult((bool)r))));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, a) =>
                    Open(new AlertInfo(AlertKind.ActionSheet, page, a.Title, null, null, a.Cancel, a.Destruction,
                        (a.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { a.Destruction, a.Cancel }).Where(b => b != null).ToList(),
                        null, null, r => a.SetResult((string)r))));
                MessagingCenter.Subscribe<Page, PromptArguments>(Subscriber, Page.PromptSignalName, (page, a) =>
                    Open(new AlertInfo(AlertKind.Prompt, page, a.Title, a.Message, a.Accept, a.Cancel, null,
                        new[] { a.Accept, a.Cancel }.Where(b => b != null).ToList(), a.Placeholder, a.InitialValue,
                        r => a.SetResult((string)r))));
            }
        }

        /// <summary>The default answers: accept for an alert (its only button when it has one), the first button of an action sheet, cancel (null) for a prompt.</summary>
        public static object DefaultAnswer(AlertInfo alert)
        {
            switch (alert.Kind)
            {
                case AlertKind.Alert: return alert.Accept != null;
                case AlertKind.ActionSheet: return alert.Buttons.FirstOrDefault();
                default: return null;
            }
        }

        public static Task InvokeAsync(Action action) =>
            InvokeAsync<object>(() =>
            {
                action();
                return Task.FromResult<object>(null);
            });

        public static Task InvokeAsync(Func<Task> work) =>
            InvokeAsync<object>(async () =>
            {
                await work();
                return null;
            });

        /// <summary>Runs the work on the UI thread (at once when already there) and completes with its result.</summary>
        public static Task<T> InvokeAsync<T>(Func<Task<T>> work)
        {
            var ui = Dispatcher;
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);

            async void Run()
            {
                try
                {
                    tcs.SetResult(await work());
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }
            }

            if (ui.IsUiThread)
                Run();
            else
                ui.Post(Run);
            return tcs.Task;
        }

        /// <summary>
        /// Completes once the UI thread has stayed idle for about 30 ms: nothing posted, nothing running, and
        /// no async void method begun on it (a command, an event handler, OnStart) still awaiting, unless a
        /// dialog is open and waits for its answer. Timers waiting to fire do not count. Throws
        /// TimeoutException after timeoutMs.
        /// </summary>
        public static async Task IdleAsync(int timeoutMs = 5000)
        {
            var ui = Dispatcher;
            var clock = Stopwatch.StartNew();
            var quiet = 0;
            while (true)
            {
                var idle = ui.IsIdle && (ui.Operations == 0 || Alerts.Any(a => !a.IsAnswered));
                quiet = idle ? quiet + 1 : 0;
                if (quiet >= 3)
                    return;
                if (clock.ElapsedMilliseconds > timeoutMs)
                    throw new TimeoutException($"The UI thread was still busy after {timeoutMs} ms ({ui.Operations} async operations running).");
                await Task.Delay(10).ConfigureAwait(false);
            }
        }

        internal static void ReportError(Exception e)
        {
            Errors.Enqueue(e);
            Console.Error.WriteLine($"[forms] unhandled exception on the UI thread: {e}");
        }

        private static void Open(AlertInfo alert)
        {
            Alerts.Enqueue(alert);
            var handler = AlertHandler;
            if (handler == null)
                return;
            try
            {
                alert.Answer(handler(alert));
            }
            catch (Exception e)
            {
                ReportError(e);
            }
        }
    }
}
