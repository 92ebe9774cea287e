/*
 * Schedules the chat sync. Init arms a one-shot wake-up alarm 15 seconds ahead. When it fires, the
 * inherited OnReceive starts ChatSyncService, whose RestartServer calls Init again to keep the
 * cycle going.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using AndroidX.Core.App;
using Android.Util;
using Dalnolia.Mobile.Bus.Droid;
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Plugin;
using Xamarin.Forms;
using File = System.IO.File;

namespace Dalnolia.Mobile.Bus.Droid
{
    [BroadcastReceiverAttribute(Enabled = true)]
    public class AlarmChatSync : BaseAlarmSyncReceiver<ChatSyncService, Chat.IMensagemSyncService>
    {
        public static void Init(Context context)
        {
            // The second argument is in seconds. Because the alarm is one-shot, 15 is the gap
            // between runs, not a repeat interval.
            BaseAlarmSyncReceiver<ChatSyncService, Chat.IMensagemSyncService>.Init(context, 15, typeof(AlarmChatSync));
        }
    }
}
