/*
 * Builds a driver work-shift event record with normalized formats, and carries the ANTT response
 * and exception details for that event. Create is the only shown path that sets the private-setter
 * properties: it strips punctuation from identifiers, turns comma decimals into dots and writes
 * the event time as text.
 */
using System;
using System.Text.RegularExpressions;
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Triip
{
    public class JornadaTrabalhoMotoristaRequest : ILogAnttReplicacao
    {
        public string IdLogDispositivo { get; set; }

        public bool Atualizacao { get; set; }

        public int IdLog { get; private set; }

        public string NomeMotorista { get; set; }

        public string CnpjEmpresaTransporte { get; private set; }

        public string PlacaVeiculo { get; private set; }

        public string CodigoServico { get; private set; }

        public string CPFMotorista { get; private set; }

        public int TipoRegistroEvento { get; private set; }

        public string Latitude { get; private set; }

        public string Longitude { get; private set; }

        public string Pdop { get; private set; }

        public string DataHoraEvento { get; private set; }

        public string Imei { get; private set; }

        public string GuidSessao { get; set; }

        /// <summary>
        /// Read-only; fixed from VersionApp.VersionName when the instance is built, so it never
        /// comes from Create's arguments.
        /// </summary>
        public string VersaoApp { get; } = VersionApp.VersionName;

        public int RespostaAnttCodigo { get; set; }

        public string RespostaAnttMensagem { get; set; }

        public string RespostaAnttId { get; set; }

        public string RespostaAnttErros { get; set; }

        public string StackTrace { get; set; }

        public DateTimeOffset DataHoraEnvioAntt { get; set; }

        public bool ReplicacaoHabilitada { get; set; }
        
        public string ExceptionType { get; set; }
        
        public string ExceptionMessage { get; set; }

        /// <summary>
        /// Leaves every property at its default. Only Create fills the private-setter fields.
        /// </summary>
        public JornadaTrabalhoMotoristaRequest()
        {

        }

        public static JornadaTrabalhoMotoristaRequest Create(string id, bool atualizacao, string cnpj, string placa, string codigoServico, string cpfMotorista, 
            int tipoRegistroEvento, string latitude, string longitude, string pdop, DateTimeOffset dataHoraEvento, string imei, string guidSessao, 
            string nomeMotorista, bool replicacaoHabilitada, string exceptionType, string exceptionMessage, int respostaCodigo=0, string respostaMensagem = "", 
            string respostaId = "", string respostaErros = "", DateTimeOffset? dataHoraEnvioAntt = default, string stackTrace="")
        {
            var request = new JornadaTrabalhoMotoristaRequest();

            request.IdLogDispositivo = id;
            request.Atualizacao = atualizacao;
            // Always set to the JornadaTrabalhoMotorista enum value, whatever is passed in.
            request.IdLog = (int)IdLogAntt.JornadaTrabalhoMotorista;
            // Removes dots, slashes and hyphens. For example, "12.345/6-7" becomes "1234567".
            // cnpj, placa, cpfMotorista, latitude, longitude and pdop must not be null, or these
            // calls throw.
            request.CnpjEmpresaTransporte = Regex.Replace(cnpj, @"[\.\/\-]", string.Empty);
            // Only hyphens are removed, so "ABC-1234" becomes "ABC1234".
            request.PlacaVeiculo = placa.Replace("-", string.Empty);
            request.CodigoServico = codigoServico;
            // Removes dots and hyphens only. Slashes, unlike in the cnpj, are kept.
            request.CPFMotorista = Regex.Replace(cpfMotorista, @"[\.\-]", string.Empty);
            request.TipoRegistroEvento = tipoRegistroEvento;
            // A comma decimal separator becomes a dot, so "-23,55" becomes "-23.55". Latitude,
            // longitude and pdop are handled the same way.
            request.Latitude = latitude.Replace(",", ".").ToString();
            request.Longitude = longitude.Replace(",", ".").ToString();
            request.Pdop = pdop.Replace(",", ".");
            // The format has no offset, so the clock time of dataHoraEvento is kept and its offset
            // is dropped.
            request.DataHoraEvento = dataHoraEvento.ToString("yyyy-MM-ddTHH:mm:ss");
            request.Imei = imei;
            request.GuidSessao = guidSessao;
            request.NomeMotorista = nomeMotorista;
            request.RespostaAnttCodigo = respostaCodigo;
            request.RespostaAnttId = respostaId;
            request.RespostaAnttMensagem = respostaMensagem;
            request.RespostaAnttErros = respostaErros;
            request.ReplicacaoHabilitada = replicacaoHabilitada;
            request.ExceptionType = exceptionType;
            request.ExceptionMessage = exceptionMessage;

            // When no send time is given, DataHoraEnvioAntt stays default(DateTimeOffset), which
            // is DateTimeOffset.MinValue.
            if (dataHoraEnvioAntt.HasValue)
            {
                request.DataHoraEnvioAntt = dataHoraEnvioAntt.Value;
            }

            request.StackTrace = stackTrace;

            return request;
        }
    }
}
