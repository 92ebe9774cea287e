/*
 * Splits a log record's fields in two. ILogAnttReplicacao holds the device log id, session guid,
 * driver name, update flag, the remote reply's code, message, id and errors, the send time, and
 * exception details. ILogAntt adds a separate sync flag for each of the two destinations.
 */
using System;

namespace Dalnolia.Mobile.Triip
{
    public interface ILogAntt : ILogAnttReplicacao
    {
		bool SincronizadoAntt { get; set; }
		bool SincronizadoReplicacao { get; set; }
    }

    public interface ILogAnttReplicacao
    {
        string IdLogDispositivo { get; set; }

		bool Atualizacao { get; set; }

        string GuidSessao { get; set; }

        string NomeMotorista { get; set; }

        int RespostaAnttCodigo { get; set; }

        string RespostaAnttMensagem { get; set; }

        string RespostaAnttId { get; set; }

        string RespostaAnttErros { get; set; }

        string StackTrace { get; set; }
        
        DateTimeOffset DataHoraEnvioAntt { get; set; }

		bool ReplicacaoHabilitada { get; set; }

		string ExceptionType { get; set; }

		string ExceptionMessage { get; set; }
	}
}
