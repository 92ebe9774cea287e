/*
 * Persists one speed, distance and GPS position reading, with driver, vehicle and ignition data,
 * as a Realm object whose public auto-properties each become stored fields. Two independent
 * boolean flags hold separate synchronization states, and the trailing fields hold response and
 * exception details that stay at default values until assigned.
 */
using System;
using Realms;

namespace Dalnolia.Mobile.Triip
{
    public class LogVelocidadeTempoLocalizacao : RealmObject, ILogAntt, ILogAnttReplicacao
    {
        /// <summary>
        /// Defaults to a fresh GUID string per instance, so every record gets a distinct key unless
        /// one is assigned explicitly.
        /// </summary>
        [PrimaryKey]
        public string IdLogDispositivo { get; set; } = Guid.NewGuid().ToString();

        public int VelocidadeAtual { get; set; }

        public int DistanciaPercorrida { get; set; }

        public bool Atualizacao { get; set; }

        public string NomeMotorista { get; set; }

        public bool SincronizadoAntt { get; set; }

        public bool SincronizadoReplicacao { get; set; }

        public int SituacaoIgnicaoMotor { get; set; }

        public string CPFMotorista { get; set; }

        public string MatriculaMotorista { get; set; }

        public string PlacaVeiculo { get; set; }

        public string CnpjServico { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Pdop { get; set; }

        /// <summary>
        /// Captured in UTC when the object is constructed, not when it is written to Realm.
        /// </summary>
        public DateTimeOffset DataHoraEvento { get; set; } = DateTimeOffset.UtcNow;

        public string Imei { get; set; }

        public string GuidSessao { get; set; }

        public int RespostaAnttCodigo { get; set; }
        public string RespostaAnttMensagem { get; set; }
        public string RespostaAnttId { get; set; }
        public string RespostaAnttErros { get; set; }
        public string StackTrace { get; set; }
        /// <summary>
        /// Until set, this holds default(DateTimeOffset), year 1 at zero offset, not a null.
        /// </summary>
        public DateTimeOffset DataHoraEnvioAntt { get; set; }
        public bool ReplicacaoHabilitada { get; set; }
        public string ExceptionType { get; set; }
        public string ExceptionMessage { get; set; }
    }
}
