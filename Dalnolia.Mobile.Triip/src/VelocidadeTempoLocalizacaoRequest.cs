/*
 * Builds the request for a speed, time and location log and normalizes the raw values captured on
 * the device. The constructor is private, so Create is the only entry point. Create stamps the
 * fixed log type, strips punctuation from the CNPJ, plate and CPF, turns the PDOP decimal comma
 * into a dot and formats the event time as text. The response, session and exception fields stay
 * publicly settable, unlike the normalized fields, so they can be filled in after the request
 * exists.
 */
using System;
using System.Text.RegularExpressions;
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Triip
{
    public class VelocidadeTempoLocalizacaoRequest : ILogAnttReplicacao
    {
        public string IdLogDispositivo { get; set; }

        public bool Atualizacao { get; set; }

        public int IdLog { get; private set; }

        public string CnpjEmpresaTransporte { get; private set; }

        public long VelocidadeAtual { get; set; }

        public long DistanciaPercorrida { get; set; }

        public int SituacaoIgnicaoMotor { get; set; }

        /// <summary>
        /// Always reports 0, because there is no setter and Create takes no door state.
        /// </summary>
        public int SituacaoPortaVeiculo => 0;

        public string PlacaVeiculo { get; private set; }

        public string NomeMotorista { get; set; }

        public string MatriculaMotorista { get; private set; }

        public string CPFMotorista { get; private set; }

        public double Latitude { get; private set; }

        public double Longitude { get; private set; }

        /// <summary>
        /// Kept as a string so Create can swap a decimal comma for a dot.
        /// </summary>
        public string Pdop { get; private set; }

        /// <summary>
        /// Stored as preformatted text rather than as a DateTimeOffset; see Create for the format.
        /// </summary>
        public string DataHoraEvento { get; private set; }

        public string Imei { get; private set; }

        public int RespostaAnttCodigo { get; set; }

        public string RespostaAnttMensagem { get; set; }

        public string RespostaAnttId { get; set; }

        public string RespostaAnttErros { get; set; }

        public string GuidSessao { get; set; }

        public string StackTrace { get; set; }

        public DateTimeOffset DataHoraEnvioAntt { get; set; }

        public bool ReplicacaoHabilitada { get; set; }

        public string ExceptionType { get; set; }

        public string ExceptionMessage { get; set; }

        /// <summary>
        /// Private so every instance goes through Create and gets its normalized fields.
        /// </summary>
        private VelocidadeTempoLocalizacaoRequest() { }

        /// <summary>
        /// Read once from VersionApp.VersionName when the instance is constructed.
        /// </summary>
        public string VersaoApp { get; } = VersionApp.VersionName;

        /// <summary>
        /// A null cnpj, placa, cpfMotorista or pdop throws, since Regex.Replace and string.Replace
        /// are called on them without checks. The optional response arguments default to code 0 and
        /// empty strings.
        /// </summary>
        public static VelocidadeTempoLocalizacaoRequest Create(string id,
                                                               long velocidadeAtual,
                                                               long distanciaPercorrida,
                                                               int situacaoIgnicaoMotor,
                                                               bool atualizacao,
                                                               string cnpj,
                                                               string placa,
                                                               string cpfMotorista,
                                                               string matriculaMotorista,
                                                               double latitude,
                                                               double longitude,
                                                               string pdop,
                                                               string imei,
                                                               DateTimeOffset dataHoraEvento,
                                                               string guidSessao,
                                                               string nomeMotorista,
                                                               bool replicacaoHabilitada,
                                                               string exceptionType,
                                                               string exceptionMessage,
                                                               int respostaCodigo = 0,
                                                               string respostaMensagem = "",
                                                               string respostaId = "",
                                                               string respostaErros = "",
                                                               DateTimeOffset? dataHoraEnvioAntt = null,
                                                               string stackTrace = "")
        {
            return new VelocidadeTempoLocalizacaoRequest()
            {
                IdLogDispositivo = id,
                Atualizacao = atualizacao,
                IdLog = (int)IdLogAntt.VelocidadeTempoLocalizacao,
                CnpjEmpresaTransporte = Regex.Replace(cnpj, @"[\.\/\-]", string.Empty),
                PlacaVeiculo = placa.Replace("-", string.Empty),
                CPFMotorista = Regex.Replace(cpfMotorista, @"[\.\-]", string.Empty),
                MatriculaMotorista = matriculaMotorista,
                Latitude = latitude,
                Longitude = longitude,
                Pdop = pdop.Replace(",", "."),
                DataHoraEvento = dataHoraEvento.ToString("yyyy-MM-ddTHH:mm:ss"),
                Imei = imei,
                VelocidadeAtual = velocidadeAtual,
                DistanciaPercorrida = distanciaPercorrida,
                SituacaoIgnicaoMotor = situacaoIgnicaoMotor,
                NomeMotorista = nomeMotorista,
                GuidSessao = guidSessao,
                RespostaAnttCodigo = respostaCodigo,
                RespostaAnttId = respostaId,
                RespostaAnttMensagem = respostaMensagem,
                RespostaAnttErros = respostaErros,
                ReplicacaoHabilitada = replicacaoHabilitada,
                ExceptionType = exceptionType,
                ExceptionMessage = exceptionMessage,
                DataHoraEnvioAntt = dataHoraEnvioAntt ?? new DateTimeOffset(),
                StackTrace = stackTrace
            };
        }
    }
}
