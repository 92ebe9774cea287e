/*
 * Tracks the activity in front so services running outside any activity can reach a Context. The
 * lifecycle callbacks registered at start-up set the static CurrentContext whenever an activity is
 * created, started or resumed; the pause, stop, save and destroy callbacks leave it as it is, so
 * it keeps the last such activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Dalnolia.Mobile.Bus.Droid
{
    [Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// The activity on screen, for the services that show something or ask the user.
        /// </summary>
        public static Context CurrentContext { get; private set; }

        /// <summary>
        /// The (IntPtr, JniHandleOwnership) constructor lets the Android runtime create the managed
        /// application object.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            // Registering at process start means the first activity's callbacks are already seen.
            RegisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            CurrentContext = activity;
        }

        public void OnActivityStarted(Activity activity)
        {
            CurrentContext = activity;
        }

        public void OnActivityResumed(Activity activity)
        {
            CurrentContext = activity;
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityStopped(Activity activity)
        {
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityDestroyed(Activity activity)
        {
        }
    }
}
