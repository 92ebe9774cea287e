using System.Threading.Tasks;
using Android.Content;
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Bus.Droid
{
    /// <summary>
    /// Opens another installed app by its package name; nothing happens when it is not installed.
    /// </summary>
    public class ThirdPartyAppService : IThirdPartyAppService
    {
        public Task OpenAppNavegador(string packageName)
        {
            var context = MainApplication.CurrentContext;
            var intent = context.PackageManager.GetLaunchIntentForPackage(packageName);
            if (intent != null)
            {
                intent.AddFlags(ActivityFlags.NewTask);
                context.StartActivity(intent);
            }
            return Task.CompletedTask;
        }
    }
}
