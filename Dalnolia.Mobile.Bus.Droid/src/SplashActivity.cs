using Android.App;
using Android.OS;

namespace Dalnolia.Mobile.Bus.Droid
{
    /// <summary>
    /// The launcher entry: MainActivity is not the launcher, so this opens it and closes itself.
    /// </summary>
    [Activity(Label = "@string/app_name", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            StartActivity(typeof(MainActivity));
            Finish();
        }
    }
}
