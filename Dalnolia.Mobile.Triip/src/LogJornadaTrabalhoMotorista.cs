using Realms;
using System;

namespace Dalnolia.Mobile.Triip
{
    public class LogJornadaTrabalhoMotorista : RealmObject, ILogAntt, ILogAnttReplicacao
    {
		/// <summary>
		/// The key is generated on the device when the object is constructed, so each new instance
		/// gets a distinct id unless one is assigned before the object is added to the Realm.
		/// </summary>
		[PrimaryKey]
		public string IdLogDispositivo { get; set; } = Guid.NewGuid().ToString();

		public bool Atualizacao { get; set; } = false;

		/// <summary>
		/// Sending to the regulator and replicating to the manager are tracked separately, so one
		/// can succeed while the other is still pending.
		/// </summary>
		public bool SincronizadoAntt { get; set; } = false;

		public bool SincronizadoReplicacao { get; set; } = false;

		public string CPFMotorista { get; set; }

		public string CodigoServico { get; set; }

		public string CnpjServico { get; set; }

		public int TipoRegistroEvento { get; set; }

		public string NomeMotorista { get; set; }

		public double Latitude { get; set; }

		public double Longitude { get; set; }

		public double Pdop { get; set; }

		public DateTimeOffset DataHoraEvento { get; set; }

		public string Imei { get; set; }

		public string GuidSessao { get; set; }

		/// <summary>
		/// Zero means no reply code has been recorded yet.
		/// </summary>
		public int RespostaAnttCodigo { get; set; } = 0;

		public string RespostaAnttMensagem { get; set; }

		public string RespostaAnttId { get; set; }

		public string RespostaAnttErros { get; set; }

		public string StackTrace { get; set; }

		public DateTimeOffset DataHoraEnvioAntt { get; set; }

		/// <summary>
		/// Indica se o dispositivo estava com a opção de replicação habilitada para envio ao Gerenciador
		/// </summary>
		public bool ReplicacaoHabilitada { get; set; } = false;

		/// <summary>
		/// Tipo da exceção caso tenha ocorrido exceção
		/// </summary>
		public string ExceptionType { get; set; }

		/// <summary>
		/// Mensagem da exceção caso tenha ocorrido exceção
		/// </summary>
		public string ExceptionMessage { get; set; }
	}
}
