/*
 * Stores one trip start or end record as a Realm object, holding driver, vehicle, line, GPS
 * position and event time, along with flags and response fields for synchronisation and
 * replication.
 */
namespace Dalnolia.Mobile.Triip
{
    using System;
    using Realms;

	/// <summary>
	/// Keeps every member from being stripped by the linker, since Realm reaches these properties
	/// through reflection.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class LogInicioFimViagemRegular : RealmObject, ILogAntt, ILogAnttReplicacao
	{
		[PrimaryKey]
		public string IdLogDispositivo { get; set; } = Guid.NewGuid().ToString();

		public bool SincronizadoAntt { get; set; }

		public string NomeMotorista { get; set; }
		
		public bool Atualizacao { get; set; }

		public bool SincronizadoReplicacao { get; set; }
		public string IdentificacaoLinha { get; set; }
		public string CodigoServico { get; set; }

		public string CPFMotorista { get; set; }
        public string MatriculaMotorista { get; set; }

		public string PlacaVeiculo { get; set; }
		public string IdentificadorVeiculo { get; set; }
		public string CnpjServico { get; set; }

		public string CodigoTipoViagem { get; set; }
		public DateTimeOffset DataHoraProgramado { get; set; }

		public int TipoRegistroViagem { get; set; }
		public int SentidoLinha { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public double Pdop { get; set; } 
		/// <summary>
		/// Defaults to UTC creation time of the object, not the time it is stored or sent.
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
		/// Stays at the DateTimeOffset default until assigned.
		/// </summary>
		public DateTimeOffset DataHoraEnvioAntt { get; set; }


		public string GuidViagem { get; set; }
		public bool ReplicacaoHabilitada { get; set; }
		public string ExceptionType { get; set; }
		public string ExceptionMessage { get; set; }
	}
}
