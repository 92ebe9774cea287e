using Dalnolia.Mobile.IoC;

namespace Dalnolia.Mobile.OpAssist.Shared
{
    public static class VersionApp
    {
        /// <summary>
        /// Read from the platform's IVersionAppService each time.
        /// </summary>
        public static string VersionName => IoCContainer.Instance.Resolve<IVersionAppService>().VersionName;
    }
}
