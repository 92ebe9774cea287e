/*
 * Holds the assistant's session as text entries in ILocalStorageService under fixed global_ keys.
 * Plain values are stored as they stand; driver, vehicle and binding go in as JSON, the link flag
 * as bool text, and times as round-trip ISO 8601 text. Every getter reads storage again on each
 * access, so there is no cached copy, and every setter writes straight through. SetMotorista and
 * SetVeiculo move the stored value into the Anterior key before writing the new one, which keeps
 * one level of history.
 */
using System;
using System.Globalization;
using Dalnolia.Mobile.Plugin;
using Newtonsoft.Json;

namespace Dalnolia.Mobile.OpAssist.Shared
{
    /// <summary>
    /// Keeps every session value in the local storage, so the session survives a restart.
    /// </summary>
    public class OpAssistUserSessionService : IOpAssistUserSessionService
    {
        /// <summary>
        /// These key strings are what persists across restarts. Renaming one leaves values already
        /// stored under the old key unread.
        /// </summary>
        public const string AppTypeKey = "global_app_type";
        public const string IpPortaKey = "global_ip_porta";
        public const string SerialAvlKey = "global_serial_avl";
        public const string CnpjEmpresaKey = "global_cnpj_empresa";
        public const string IdOperacaoKey = "global_identificador_operacao";
        public const string CnpjOperacaoKey = "global_cnpj_operacao";
        public const string DeviceIdKey = "global_device_id";
        public const string DeviceVinculadoAvlKey = "global_device_vinculado_avl";
        public const string TokenPushKey = "global_token_push";
        public const string MotoristaKey = "global_motorista";
        public const string MotoristaAnteriorKey = "global_motorista_anterior";
        public const string VeiculoKey = "global_veiculo";
        public const string VeiculoAnteriorKey = "global_veiculo_anterior";
        public const string DataAtualizacaoMotoristaKey = "global_data_atualizacao_motorista";
        public const string DataAtualizacaoVeiculoKey = "global_data_atualizacao_veiculo";
        public const string HoraInicioSessaoKey = "global_hora_inicio_sessao";
        public const string HoraFimSessaoKey = "global_hora_fim_sessao";
        public const string KeySessaoKey = "global_key_sessao";
        public const string VinculacaoAtualKey = "global_vinculacao_atual";

        private readonly ILocalStorageService _localStorageService;

        public OpAssistUserSessionService(ILocalStorageService localStorageService)
        {
            _localStorageService = localStorageService;
        }

        /// <summary>
        /// The device is known to the server by its id, set before any request.
        /// </summary>
        public string AccessToken => DeviceId;

        public string AppType => _localStorageService[AppTypeKey];

        /// <summary>
        /// Only the AVL unit makes the session "Full", when it hands over the server address.
        /// </summary>
        public bool AvlConectado => AppType == "Full";

        public string IpPorta => _localStorageService[IpPortaKey];

        public string SerialAVL => _localStorageService[SerialAvlKey];

        public string CnpjEmpresa => _localStorageService[CnpjEmpresaKey];

        public string IdOperacao => _localStorageService[IdOperacaoKey];

        public string CnpjOperacao => _localStorageService[CnpjOperacaoKey];

        public string DeviceId => _localStorageService[DeviceIdKey];

        /// <summary>
        /// Compares with bool.TrueString, "True", the text that SetDeviceVinculadoAVL writes. A
        /// missing key or any other text reads as false.
        /// </summary>
        public bool DeviceVinculadoAVL => _localStorageService[DeviceVinculadoAvlKey] == bool.TrueString;

        public string TokenPush => _localStorageService[TokenPushKey];

        /// <summary>
        /// The macro code of the current binding.
        /// </summary>
        public string CodigoSetorMacro => VinculacaoAtual?.CodigoMacro;

        /// <summary>
        /// Nothing here writes the returned object back. Save changes through SetMotorista, which
        /// also moves the current value into MotoristaAnterior.
        /// </summary>
        public MotoristaWrapper Motorista => _localStorageService[MotoristaKey].JsonToObject<MotoristaWrapper>();

        public MotoristaWrapper MotoristaAnterior => _localStorageService[MotoristaAnteriorKey].JsonToObject<MotoristaWrapper>();

        public VeiculoWrapper Veiculo => _localStorageService[VeiculoKey].JsonToObject<VeiculoWrapper>();

        public VeiculoWrapper VeiculoAnterior => _localStorageService[VeiculoAnteriorKey].JsonToObject<VeiculoWrapper>();

        public DateTimeOffset? DataAtualizacaoMotorista => GetData(DataAtualizacaoMotoristaKey);

        public DateTimeOffset? DataAtualizacaoVeiculo => GetData(DataAtualizacaoVeiculoKey);

        /// <summary>
        /// A missing time reads as default(DateTimeOffset), year 1 at offset zero, not as null, so
        /// compare against default to detect an unset time.
        /// </summary>
        public DateTimeOffset HoraInicioSessao => GetData(HoraInicioSessaoKey) ?? default(DateTimeOffset);

        public DateTimeOffset HoraFimSessao => GetData(HoraFimSessaoKey) ?? default(DateTimeOffset);

        public VinculacaoWrapper VinculacaoAtual => _localStorageService[VinculacaoAtualKey].JsonToObject<VinculacaoWrapper>();

        public void SetAppType(string appType) => _localStorageService[AppTypeKey] = appType;

        public void SetIpPorta(string ipPorta) => _localStorageService[IpPortaKey] = ipPorta;

        public void SetSerialAVL(string serialAvl) => _localStorageService[SerialAvlKey] = serialAvl;

        public void SetCnpjEmpresa(string cnpj) => _localStorageService[CnpjEmpresaKey] = cnpj;

        /// <summary>
        /// The id and CNPJ are written in one call, so both keys describe the same operation.
        /// </summary>
        public void SetOperacao(string idOperacao, string cnpj)
        {
            _localStorageService[IdOperacaoKey] = idOperacao;
            _localStorageService[CnpjOperacaoKey] = cnpj;
        }

        public void SetDeviceId(string deviceId) => _localStorageService[DeviceIdKey] = deviceId;

        public void SetDeviceVinculadoAVL(bool vinculado) => _localStorageService[DeviceVinculadoAvlKey] = vinculado.ToString();

        /// <summary>
        /// Order matters: the old JSON is copied to MotoristaAnteriorKey before MotoristaKey is
        /// overwritten. Passing null stores null as the current driver but still moves the old one.
        /// Setting the same driver twice makes MotoristaAnterior equal to it.
        /// </summary>
        public void SetMotorista(MotoristaWrapper motorista)
        {
            _localStorageService[MotoristaAnteriorKey] = _localStorageService[MotoristaKey];
            _localStorageService[MotoristaKey] = ToJson(motorista);
        }

        /// <summary>
        /// Same shift as SetMotorista, using VeiculoKey and VeiculoAnteriorKey.
        /// </summary>
        public void SetVeiculo(VeiculoWrapper veiculo)
        {
            _localStorageService[VeiculoAnteriorKey] = _localStorageService[VeiculoKey];
            _localStorageService[VeiculoKey] = ToJson(veiculo);
        }

        public void MotoristaAtualizado() => SetData(DataAtualizacaoMotoristaKey);

        public void VeiculoAtualizado() => SetData(DataAtualizacaoVeiculoKey);

        public void SetHoraInicioSessao() => SetData(HoraInicioSessaoKey);

        public void SetHoraFimSessao() => SetData(HoraFimSessaoKey);

        public void SetKeySessao(string keySessao) => _localStorageService[KeySessaoKey] = keySessao;

        public void SetVinculacaoAtual(VinculacaoWrapper vinculacao) => _localStorageService[VinculacaoAtualKey] = ToJson(vinculacao);

        /// <summary>
        /// Writes null, the same value that SetVinculacaoAtual(null) stores through ToJson.
        /// </summary>
        public void RemoveVinculacaoAtual() => _localStorageService[VinculacaoAtualKey] = null;

        /// <summary>
        /// Null is stored as null, not as the JSON text "null".
        /// </summary>
        private static string ToJson(object value) => value == null ? null : JsonConvert.SerializeObject(value);

        /// <summary>
        /// The "o" format keeps the local offset and seven fractional-second digits, and GetData
        /// parses it back with RoundtripKind to the same instant.
        /// </summary>
        private void SetData(string key) => _localStorageService[key] = DateTimeOffset.Now.ToString("o", CultureInfo.InvariantCulture);

        /// <summary>
        /// Empty or missing text reads as null. Any other text must parse as a date, or Parse
        /// throws FormatException to whoever read the property.
        /// </summary>
        private DateTimeOffset? GetData(string key)
        {
            var value = _localStorageService[key];
            if (string.IsNullOrEmpty(value))
                return null;

            return DateTimeOffset.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }
    }
}
