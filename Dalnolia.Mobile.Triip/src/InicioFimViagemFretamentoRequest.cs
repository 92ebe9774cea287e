/*
 * Builds a charter-trip start or end record ready for sending. The static Create method is the
 * only way to get an instance, because the constructor is private, and it copies its arguments in
 * and normalises them. Document numbers and the plate lose their punctuation, decimal commas in
 * the coordinates and PDOP become dots, and the event time becomes fixed-format text. Most
 * properties can be set only inside the class, while the response, session, replication and error
 * fields stay publicly settable.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using System;
using System.Text.RegularExpressions;

namespace Dalnolia.Mobile.Triip
{
    public class InicioFimViagemFretamentoRequest : ILogAnttReplicacao
    {
        public string IdLogDispositivo { get; set; }
        public bool Atualizacao { get; set; }
        public int IdLog { get; private set; }
        public string CnpjEmpresaTransporte { get; private set; }
        public string NomeMotorista { get; set; }
        public string AutorizacaoViagem { get; private set; }
        public string PlacaVeiculo { get; private set; }
        public string MatriculaMotorista { get; private set; }
        public string CPFMotorista { get; private set; }
        public int TipoRegistroViagem { get; private set; }
        public int SentidoLinha { get; private set; }
        public string Latitude { get; private set; }
        public string Longitude { get; private set; }
        public string Pdop { get; private set; }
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
        /// Read from VersionApp.VersionName when the instance is constructed, not when it is later
        /// serialised.
        /// </summary>
        public string VersaoApp { get; } = VersionApp.VersionName;

        /// <summary>
        /// Private so that every instance passes through Create and its normalisation.
        /// </summary>
        private InicioFimViagemFretamentoRequest()
        { }

        /// <summary>
        /// IdLog is fixed to the charter start/end value, whatever is passed. The optional trailing
        /// arguments default to response code 0 and empty strings, which describe a record that has
        /// not been answered yet. cnpj, placa, cpfMotorista, latitude, longitude and pdop must not
        /// be null, because Regex.Replace or string.Replace is called on each of them.
        /// </summary>
        public static InicioFimViagemFretamentoRequest Create(string id,
            bool atualizacao,
            string cnpj,
            string placa,
            string cpfMotorista,
            string matriculaMotorista,
            int tipoRegistro,
            int sentido,
            string latitude,
            string longitude,
            string pdop,
            string imei,
            string codigoAutorizacao,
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
            DateTimeOffset? dataHoraEnvioAntt = default(DateTimeOffset?),
            string stackTrace = "")
        {
            var model = new InicioFimViagemFretamentoRequest();

            model.IdLogDispositivo = id;
            model.Atualizacao = atualizacao;
            model.IdLog = (int)IdLogAntt.InicioFimViagemFretamento;
            // Removes dots, slashes and hyphens, so "11.222.333/0001-44" becomes "11222333000144".
            // Other characters, such as spaces, are kept.
            model.CnpjEmpresaTransporte = Regex.Replace(cnpj, @"[\.\/\-]", string.Empty);
            model.PlacaVeiculo = placa.Replace("-", string.Empty);
            // Removes only dots and hyphens, so "123.456.789-09" becomes "12345678909".
            model.CPFMotorista = Regex.Replace(cpfMotorista, @"[\.\-]", string.Empty);
            model.MatriculaMotorista = matriculaMotorista;
            model.TipoRegistroViagem = tipoRegistro;
            model.SentidoLinha = sentido;
            model.AutorizacaoViagem = codigoAutorizacao;
            // Turns a decimal comma into a dot, so "-23,5505" becomes "-23.5505". The trailing
            // ToString returns the same string.
            model.Latitude = latitude.Replace(",", ".").ToString();
            model.Longitude = longitude.Replace(",", ".").ToString();
            model.Pdop = pdop.Replace(",", ".");
            // Writes the clock time held in the DateTimeOffset without its offset, so a value at
            // 14:05:09 in any zone gives text ending in "T14:05:09". HH is the 24-hour clock.
            model.DataHoraEvento = dataHoraEvento.ToString("yyyy-MM-ddTHH:mm:ss");
            model.Imei = imei;
            model.NomeMotorista = nomeMotorista;
            model.GuidSessao = guidSessao;
            model.RespostaAnttCodigo = respostaCodigo;
            model.RespostaAnttId = respostaId;
            model.RespostaAnttMensagem = respostaMensagem;
            model.RespostaAnttErros = respostaErros;
            model.ReplicacaoHabilitada = replicacaoHabilitada;
            model.ExceptionType = exceptionType;
            model.ExceptionMessage = exceptionMessage;

            // When no send time is given, the property keeps default(DateTimeOffset).
            if (dataHoraEnvioAntt.HasValue)
                model.DataHoraEnvioAntt = dataHoraEnvioAntt.Value;

            model.StackTrace = stackTrace;

            return model;
        }
    }
}
