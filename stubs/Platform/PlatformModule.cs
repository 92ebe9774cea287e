// Stand-in for Dalnolia.Mobile.Bus.Droid's PlatformSpecificModules: registers this machine's platform services, as MainActivity does
// on Android.
using Autofac;
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Platform.Host
{
    public class PlatformModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);
            builder.RegisterType<PermissionsService>().As<IPermissionsService>();
            builder.RegisterType<VersionAppService>().As<IVersionAppService>();
            builder.RegisterType<UserInteractionService>().As<IUserInteractionService>().SingleInstance();
            builder.RegisterType<RequestSyncService>().As<IRequestSyncService>().SingleInstance();
            builder.RegisterType<BroadcastSenderService>().As<IBroadcastSenderService>().SingleInstance();
            builder.RegisterType<ThirdPartyAppService>().As<IThirdPartyAppService>().SingleInstance();
        }
    }
}
