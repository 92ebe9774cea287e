/*
 * String constants for linking with the navigator app: its package scheme, the text of the prompt
 * shown when that app is missing, a receiver name, and two intent-filter action strings.
 */
namespace Dalnolia.Mobile.OpAssist.Shared
{
    public class ThirdPartyAppSchemes
    {
		public const string NavegadorPackageScheme = "com.grupoinlog.mobile.navegador.coleta";
		/// <summary>
		/// This title, the message and the option text form one dialog, offering to open the store
		/// when the navigator is not installed.
		/// </summary>
		public const string AppNotInstalledDialogTitle = "Aplicação não instalada";
		public const string NavegadorNotInstalledDialogMessage = "A aplicação do navegador não está instalada, deseja visitar a loja?";
        public const string OpenStoreDialogOption = "Abrir loja";
        public const string NavegadorEventReceiver = "navegador_event_receiver";
        /// <summary>
        /// These action strings come in a pair: one for events, one for responses.
        /// </summary>
        public const string NavegadorIntentFilter = "com.grupoinlog.opassist.coleta.MACRO_EVENT";
        public const string NavegadorResponseIntentFilter = "com.grupoinlog.navegador.MACRO_EVENT_RESPONSE";
    }
}
