using Android.Content;
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Bus.Droid
{
    /// <summary>
    /// Tells the navigation app of the collection's start and end and of the session's end, as Android broadcasts.
    /// </summary>
    public class BroadcastSenderService : IBroadcastSenderService
    {
        public void SendInicioColetaBroadcast() => Send(NavegadorEvents.INICIO_COLETA);

        public void SendFimColetaBroadcast() => Send(NavegadorEvents.FIM_COLETA);

        public void SendFimSessaoAssistente() => Send(NavegadorEvents.FIM_SESSAO_ASSISTENTE);

        private static void Send(string action) => MainApplication.CurrentContext.SendBroadcast(new Intent(action));
    }
}
