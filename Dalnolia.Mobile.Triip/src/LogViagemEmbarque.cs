/*
 * Describes one boarding-trip log record stored in a Realm database. It holds the vehicle, driver,
 * service and GPS position, the boarding tickets attached to the record, and fields that keep the
 * ANTT and replication sync flags, the ANTT response and any exception details. Each new instance
 * gets a fresh device id and an event time taken when it is created, so only the remaining fields
 * need filling before the object is added to a realm.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;

namespace Dalnolia.Mobile.Triip
{
    public class LogViagemEmbarque : RealmObject, ILogAntt, ILogAnttReplicacao
    {

        //criado pois na visão do mobile, o id ainda não existe para o entendimento
        //do operador synchronization
        [Realms.PrimaryKey]
        [Preserve]
        public string IdLogDispositivo { get; set; } = Guid.NewGuid().ToString();

        [Preserve]
        public string PlacaVeiculo { get; set; }

        [Preserve]
        public bool Atualizacao { get; set; }

        [Preserve]
        public string CnpjServico { get; set; }

        [Preserve]
        public string CpfMotorista { get; set; }

        [Preserve]
        public string Matricula { get; set; }

        [Preserve]
        public string NomeMotorista { get; set; }

        /// <summary>
        /// Defaults to "1" when the caller never sets it.
        /// </summary>
        [Preserve]
        public string CodigoServico { get; set; } = "1";

        [Preserve]
        public double Latitude { get; set; }

        [Preserve]
        public double Longitude { get; set; }

        [Preserve]
        public double Pdop { get; set; }

        /// <summary>
        /// Captured in UTC when the object is constructed, not when it is saved to the realm.
        /// </summary>
        [Preserve]
        public DateTimeOffset DataHoraEvento { get; set; } = DateTimeOffset.UtcNow;

        [Preserve]
        public string Imei { get; set; }

        [Preserve]
        public bool CanSync { get; set; }

        /// <summary>
        /// Getter-only because Realm manages to-many lists itself, so tickets are added to this
        /// list rather than the list being replaced.
        /// </summary>
        [Preserve]
        public IList<LogBilheteEmbarque> Bilhetes { get; }

        #region Campos específicos de log da antt

        /// <summary>
        /// There are two separate flags, so the ANTT sync state and the replication sync state of a
        /// record are tracked independently.
        /// </summary>
        [Preserve]
        public bool SincronizadoAntt { get; set; }

        [Preserve]
        public bool SincronizadoReplicacao { get; set; }

        [Preserve]
        public string GuidSessao { get; set; }

        [Preserve]
        public int RespostaAnttCodigo { get; set; }

        [Preserve]
        public string RespostaAnttMensagem { get; set; }

        [Preserve]
        public string RespostaAnttId { get; set; }

        [Preserve]
        public string RespostaAnttErros { get; set; }

        [Preserve]
        public string StackTrace { get; set; }

        [Preserve]
        public DateTimeOffset DataHoraEnvioAntt { get; set; }

        [Preserve]
        public bool ReplicacaoHabilitada { get; set; }

        [Preserve]
        public string ExceptionType { get; set; }

        [Preserve]
        public string ExceptionMessage { get; set; }

        #endregion

    }
}
