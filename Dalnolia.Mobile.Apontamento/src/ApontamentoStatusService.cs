/*
 * Keeps apontamento and macro execution state in memory and mirrors every change into a key-value
 * local storage. The constructor reads all keys once through LoadData. After that, each getter
 * returns its cached field, and each Set method updates the field and its storage key together.
 * Strings are stored raw, while bools and objects go through Newtonsoft JSON, so a key must be
 * read with the GetValue overload that matches the SetValue that wrote it. SessionEnded resets the
 * session-level keys and then reloads the whole cache from storage.
 */
using Dalnolia.Mobile.Plugin;
using Newtonsoft.Json;

namespace Dalnolia.Mobile.Apontamento
{
    public class ApontamentoStatusService : IApontamentoStatusService
    {
        private readonly ILocalStorageService _localStorageService;
        private string _contadorControle;
        private string _controleAtual;
        private string _dataControle;
        private string _contadorApontamentos;
        private bool _isMacroFinalizada;
        private bool _isMacroCorrompida;
        /// <summary>
        /// Null means no macro is running; IsMacroEmAndamento is derived from this field.
        /// </summary>
        private StatusExecucaoMacroWrapper _statusExecucaoMacro;

        private ParametroBaixaApontamento _baixaApontamento;
        private string _lastApontamentoEvento;
        private StatusColeta _statusColeta;

        public ApontamentoStatusService(ILocalStorageService localStorageService)
        {
            _localStorageService = localStorageService;
            LoadData();
        }

        /// <summary>
        /// Each key here must match the key its setter writes. Typed values read as default (false
        /// or null) when the stored text is null or empty.
        /// </summary>
        private void LoadData()
        {
            _contadorControle = GetValue("contador_controle");
            _controleAtual = GetValue("controle_atual");
            _dataControle = GetValue("data_controle");
            _contadorApontamentos = GetValue("contador_apontamento");
            _isMacroFinalizada = GetValue<bool>("is_macro_finalizada");
            _statusExecucaoMacro = GetValue<StatusExecucaoMacroWrapper>("status_execucao_macro");
            _isMacroCorrompida = GetValue<bool>("is_macro_corrompida");
            _baixaApontamento = GetValue<ParametroBaixaApontamento>("pedido_baixa_apontamentos");
            _lastApontamentoEvento = GetValue("last_apontamento_evento");
            _statusColeta = GetValue<StatusColeta>("status_coleta");
        }

        public string ContadorControle => _contadorControle;
        public string ControleAtual => _controleAtual;
        public string DataControle => _dataControle;
        public string ContadorApontamentos => _contadorApontamentos;
        public bool IsMacroFinalizada => _isMacroFinalizada;
        public bool IsMacroCorrompida => _isMacroCorrompida;
        public StatusExecucaoMacroWrapper MacroEmExecucao => _statusExecucaoMacro;
        public ParametroBaixaApontamento BaixaApontamento => _baixaApontamento;
        public bool IsMacroEmAndamento => MacroEmExecucao != null;
        public string LastApontamentoEvento => _lastApontamentoEvento;
        public StatusColeta StatusColeta => _statusColeta;

        public void SetContadorControle(string value)
        {
            SetValue(ref _contadorControle, "contador_controle", value);
        }

        public void SetControleAtual(string value)
        {
            SetValue(ref _controleAtual, "controle_atual", value);
        }

        public void SetDataControle(string value)
        {
            SetValue(ref _dataControle, "data_controle", value);
        }

        public void SetContadorApontamentos(string value)
        {
            SetValue(ref _contadorApontamentos, "contador_apontamento", value);
        }

        public void SetIsMacroFinalizada(bool value)
        {
            SetValue<bool>(ref _isMacroFinalizada, "is_macro_finalizada", value);
        }

        public void SetIsMacroCorrompida(bool value)
        {
            SetValue<bool>(ref _isMacroCorrompida, "is_macro_corrompida", value);
        }

        public void SetStatusExecucaoMacro(StatusExecucaoMacroWrapper value)
        {
            SetValue<StatusExecucaoMacroWrapper>(ref _statusExecucaoMacro, "status_execucao_macro", value);
        }

        public void SetPedidoBaixaApontamentos(ParametroBaixaApontamento value)
        {
            SetValue<ParametroBaixaApontamento>(ref _baixaApontamento, "pedido_baixa_apontamentos", value);
        }
        public void SetLastApontamentoEvento(string value)
        {
            SetValue(ref _lastApontamentoEvento, "last_apontamento_evento", value);
        }

        public void SetStatusColeta(StatusColeta value)
        {
            SetValue<StatusColeta>(ref _statusColeta, "status_coleta", value);
        }

        /// <summary>
        /// Stores the string unchanged, so a null value is passed to storage as null rather than as
        /// JSON text.
        /// </summary>
        private void SetValue(ref string property, string key, string value)
        {
            property = value;
            _localStorageService[key] = value;
        }

        private string GetValue(string key)
        {
            return _localStorageService[key];
        }

        /// <summary>
        /// Serializes even a null reference to the JSON text null, which GetValue&lt;T&gt; later
        /// turns back into null for reference types.
        /// </summary>
        private void SetValue<T>(ref T property, string key, T value)
        {
            property = value;
            _localStorageService[key] = JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// Skips deserializing when the stored text is null or empty. Keys that hold no text
        /// therefore read as false for bools and null for objects.
        /// </summary>
        private T GetValue<T>(string key)
        {
            var json = _localStorageService[key];

            if (!string.IsNullOrEmpty(json))
                return JsonConvert.DeserializeObject<T>(json);

            return default(T);
        }

        public void SessionEnded()
        {
            // These two keys are cleared in storage directly rather than through the setters, so
            // their cached fields keep their old values until LoadData below rereads them.
            _localStorageService["status_execucao_macro"] = null;
            _localStorageService["last_apontamento_evento"] = null;
            SetStatusColeta(StatusColeta.Deslocando);
            SetIsMacroFinalizada(false);
            SetIsMacroCorrompida(false);
            // Rereads every key, so the macro status read back is null and IsMacroEmAndamento
            // becomes false; the fields set through the setters already match storage.
            LoadData();
        }
    }
}
