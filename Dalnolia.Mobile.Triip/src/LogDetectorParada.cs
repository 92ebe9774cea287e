using Realms;
using System;

namespace Dalnolia.Mobile.Triip
{
    /// <summary>
    /// Stop record stored in Realm and sent separately to the ANTT service and the replication
    /// service, so SincronizadoAntt and SincronizadoReplicacao are separate flags; both start
    /// false, which leaves every new record pending for both services. Each new instance gets a
    /// fresh GUID string as its primary key, so two constructed records never collide unless the
    /// key is assigned explicitly. DataHoraEvento is stamped with UTC time at construction, not
    /// when the record is saved or sent, while DataHoraEnvioAntt keeps the default DateTimeOffset
    /// value until it is set. Every persisted property carries [Preserve] so the Xamarin linker
    /// does not strip setters that only Realm reaches through reflection. The class implements
    /// IReflectableType and answers GetTypeInfo with Realm's TypeInfoHelper, so data binding reads
    /// the members through Realm rather than plain reflection.
    /// </summary>
    public class LogDetectorParada : RealmObject, ILogAntt, ILogAnttReplicacao, System.Reflection.IReflectableType
    {
        /// <summary>
        /// Identificador do log do IMEI
        /// </summary>
        [PrimaryKey, Preserve]
        public string IdLogDispositivo { get; set; } = Guid.NewGuid().ToString();
        /// <summary>
        /// CNPJ do Contratante do Transportador de carga
        /// </summary>
        [Preserve]
        public string CnpjServico { get; set; }
        /// <summary>
        /// CPF do Motorista
        /// </summary>
        [Preserve]
        public string CPFMotorista { get; set; }
        /// <summary>
        /// Matrícula do Motorista
        /// </summary>
        [Preserve]
        public string MatriculaMotorista { get; set; }
        /// <summary>
        /// Código do Motivo da Parada
        /// </summary>
        [Preserve]
        public int CodigoMotivoParada { get; set; }
        /// <summary>
        /// Placa do Cavalo
        /// </summary>
        [Preserve]
        public string PlacaVeiculo { get; set; }
        /// <summary>
        /// Nome do Motorista
        /// </summary>
        [Preserve]
        public string NomeMotorista { get; set; }
        /// <summary>
        /// Atualização da Parada
        /// </summary>
        [Preserve]
        public bool Atualizacao { get; set; }
        /// <summary>
        /// Marca como sincronizado contra o serviço do ANTT
        /// </summary>
        [Preserve]
        public bool SincronizadoAntt { get; set; }
        /// <summary>
        /// Marca como sincronizado contra o serviço de Replicação
        /// </summary>
        [Preserve]
        public bool SincronizadoReplicacao { get; set; }
        /// <summary>
        /// Latitude em graus
        /// </summary>
        [Preserve]
        public double Latitude { get; set; }
        /// <summary>
        /// Longitude em graus
        /// </summary>
        [Preserve]
        public double Longitude { get; set; }
        /// <summary>
        /// qualidade do costeio do gps
        /// </summary>
        [Preserve]
        public double Pdop { get; set; }
        /// <summary>
        /// Data e hora do Envio
        /// </summary>
        [Preserve]
        public DateTimeOffset DataHoraEvento { get; set; } = DateTimeOffset.UtcNow;
        /// <summary>
        /// Código do celular
        /// </summary>
        [Preserve]
        public string Imei { get; set; }
        /// <summary>
        /// Guid da sessão de logins
        /// </summary>
        [Preserve]
        public string GuidSessao { get; set; }
        /// <summary>
        /// Código da Resposta do ANTT
        /// </summary>
        [Preserve]
        public int RespostaAnttCodigo { get; set; }
        /// <summary>
        /// Mensagem da Resposta do ANTT
        /// </summary>
        [Preserve]
        public string RespostaAnttMensagem { get; set; }
        /// <summary>
        /// Id da Resposta do ANTT
        /// </summary>
        [Preserve]
        public string RespostaAnttId { get; set; }
        /// <summary>
        /// Erros da Resposta do ANTT
        /// </summary>
        [Preserve]
        public string RespostaAnttErros { get; set; }
        /// <summary>
        /// Pilha de chamada
        /// </summary>
        [Preserve]
        public string StackTrace { get; set; }
        /// <summary>
        /// Data e hora do envio na origem do logEvento
        /// </summary>
        [Preserve]
        public DateTimeOffset DataHoraEnvioAntt { get; set; }
        /// <summary>
        /// Serviço de replicação habilitado
        /// </summary>
        [Preserve]
        public bool ReplicacaoHabilitada { get; set; }

        //Sobreescreve método default do Realm.DataBinding que exige o PrimaryKey
        public System.Reflection.TypeInfo GetTypeInfo() => Realms.TypeInfoHelper.GetInfo<LogDetectorParada>();
        /// <summary>
        /// Exceção em detalhes
        /// </summary>
        [Preserve]
        public string ExceptionType { get; set; }
        /// <summary>
        /// Mensagem da Exceção
        /// </summary>
        [Preserve]
        public string ExceptionMessage { get; set; }
    }
}
