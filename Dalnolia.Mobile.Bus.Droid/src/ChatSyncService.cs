/*
 * Runs the resolved IMensagemSyncService through the base class. RestartServer re-arms the chat
 * alarm through AlarmChatSync.Init, 15 seconds out.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;
using Android.Util;
using Dalnolia.Mobile.Chat;
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Plugin;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Bus.Droid
{
    [Service]
    public class ChatSyncService : BaseSyncService<IMensagemSyncService>
    {
        protected override void RestartServer()
        {
            AlarmChatSync.Init(this);
        }
    }
}
