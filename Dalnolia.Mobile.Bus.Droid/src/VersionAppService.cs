using Android.App;
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Bus.Droid
{
    public class VersionAppService : IVersionAppService
    {
        /// <summary>
        /// The versionName of the installed package.
        /// </summary>
        public string VersionName => Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionName;
    }
}
