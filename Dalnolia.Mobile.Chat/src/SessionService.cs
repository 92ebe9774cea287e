/*
 * Keeps the chat alert and message codes in memory and in local storage. Both are read from
 * storage once, in the constructor. Each setter writes storage and then the cached field, so later
 * reads come from memory and match what was stored.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Plugin;

namespace Dalnolia.Mobile.Chat
{
    public class SessionService : ISessionService
    {
        private readonly ILocalStorageService _localStorageService;
        private readonly IOpAssistUserSessionService _userSessionService;

        public const string AlertaCodigoKey = "chat_alerta_codigo_key";
        public const string MensagemCodigoKey = "chat_mensagem_codigo_key";

        public SessionService(ILocalStorageService localStorageService, IOpAssistUserSessionService userSessionService)
        {
            _localStorageService = localStorageService;
            _userSessionService = userSessionService;
            LoadData();
        }

        private void LoadData()
        {
            _mensagemCodigo = _localStorageService[MensagemCodigoKey];
            _alertaCodigo = _localStorageService[AlertaCodigoKey];
        }

        private string _alertaCodigo;
        public string AlertaCodigo => _alertaCodigo;

        private string _mensagemCodigo;
        public string MensagemCodigo => _mensagemCodigo;

        /// <summary>
        /// Read through the user session on each access, not cached.
        /// </summary>
        public MotoristaWrapper Motorista => _userSessionService.Motorista;

        public void SetAlertaCodigo(string codigo)
        {
            Set(ref _alertaCodigo, AlertaCodigoKey, codigo);
        }

        public void SetMensagemCodigo(string codigo)
        {
            Set(ref _mensagemCodigo, MensagemCodigoKey, codigo);
        }

        /// <summary>
        /// Storage is written before the field, so if the write throws, the cached value keeps its
        /// old value.
        /// </summary>
        private void Set(ref string var, string key, string value)
        {
            _localStorageService[key] = value;
            var = value;
        }
    }
}
