/*
 * Represents a stop-detector log entry for ANTT replication, carrying vehicle, driver, position
 * and event time, plus fields that record the ANTT response and any exception. Create fills
 * everything in one pass and normalizes the values as it goes: punctuation is stripped from CNPJ,
 * plate and CPF, the PDOP decimal comma becomes a dot, and the event time becomes a zone-less
 * timestamp string. IdLog is always set to the stop-detector value by Create. The constructor is
 * public, so an instance built without Create keeps default values in every private-setter field.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using System;
using System.Text.RegularExpressions;

namespace Dalnolia.Mobile.Triip
{
    public class DetectorParadaRequest : ILogAnttReplicacao
    {
        public string IdLogDispositivo { get; set; }
        public bool Atualizacao { get; set; }
        public int IdLog { get; private set; }
        public string CnpjEmpresaTransporte { get; private set; }
        public string NomeMotorista { get; set; }
        public int CodigoMotivoParada { get; private set; }
        public string PlacaVeiculo { get; private set; }
        public string Matricula { get; set; }
        public string CPFMotorista { get; private set; }
        public double Latitude { get; private set; }
        public double Longitude { get; private set; }
        public string Pdop { get; private set; }
        public string DataHoraEvento { get; private set; }
        public string Imei { get; private set; }
        public string GuidSessao { get; set; }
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
        /// Read-only, and taken from VersionApp.VersionName when the instance is constructed.
        /// </summary>
        public string VersaoApp { get; } = VersionApp.VersionName;

        public DetectorParadaRequest() { }
        /// <summary>
        /// The response fields default to 0 or empty strings, so a log created before any ANTT call
        /// still has non-null text. The cnpj, placa, cpfMotorista and pdop arguments must not be
        /// null, because each goes to Regex.Replace or string.Replace.
        /// </summary>
        public static DetectorParadaRequest Create(string id, int motivoParada, bool atualizacao, string cnpj, string placa, string cpfMotorista, string matricula, double latitude, double longitude, string pdop, DateTimeOffset dataHoraEvento, string imei, string guidSessao, string nomeMotorista, bool replicacaoHabilitada, string exceptionType, string exceptionMessage, int respostaCodigo = 0, string respostaMensagem = "", string respostaId = "", string respostaErros = "", DateTimeOffset? dataHoraEnvioAntt = null, string stackTrace = "")
        {
            var request = new DetectorParadaRequest();

            request.IdLogDispositivo = id;
            request.Atualizacao = atualizacao;
            request.IdLog = (int)IdLogAntt.DetectorParada;
            request.Matricula = matricula;
            // Removes dots, slashes and hyphens and keeps every other character, so "AB.CD/EF-GH"
            // becomes "ABCDEFGH".
            request.CnpjEmpresaTransporte = Regex.Replace(cnpj, @"[\.\/\-]", string.Empty);
            // Only hyphens are removed, so "ABC-1234" becomes "ABC1234", while spaces or dots
            // would remain.
            request.PlacaVeiculo = placa.Replace("-", string.Empty);
            // Strips dots and hyphens only; unlike the CNPJ, slashes are kept.
            request.CPFMotorista = Regex.Replace(cpfMotorista, @"[\.\-]", string.Empty);
            request.Latitude = latitude;
            request.Longitude = longitude;
            // Replaces a comma decimal separator with a dot, so "1,5" becomes "1.5"; a value with
            // no comma passes through unchanged.
            request.Pdop = pdop.Replace(",", ".");
            // The literal T sits between date and time, and no offset or zone suffix is written;
            // the clock time is the offset's own local time.
            request.DataHoraEvento = dataHoraEvento.ToString("yyyy-MM-ddTHH:mm:ss");
            request.Imei = imei;
            request.GuidSessao = guidSessao;
            request.CodigoMotivoParada = motivoParada;
            request.NomeMotorista = nomeMotorista;
            request.RespostaAnttCodigo = respostaCodigo;
            request.RespostaAnttId = respostaId;
            request.RespostaAnttMensagem = respostaMensagem;
            request.RespostaAnttErros = respostaErros;
            request.ReplicacaoHabilitada = replicacaoHabilitada;
            request.ExceptionType = exceptionType;
            request.ExceptionMessage = exceptionMessage;
            // When no value is given, the property keeps default(DateTimeOffset), the minimum
            // value at zero offset.
            if (dataHoraEnvioAntt.HasValue)
            {
                request.DataHoraEnvioAntt = dataHoraEnvioAntt.Value;
            }
            request.StackTrace = stackTrace;

            return request;
        }
    }
}
