/*
 * Builds a regular-line trip start or end record ready for sending, through a static Create
 * method; the constructor is private. Create copies its arguments in and normalises the CNPJ, CPF,
 * plate, coordinates and PDOP in the same way as the charter record. It also splits the scheduled
 * trip moment into separate date and time texts and carries the line, service and trip-type codes
 * and the trip GUID. Response, session, replication and error fields stay publicly settable, and
 * CnpjEmpresaTransporte is publicly settable here as well.
 */
using System;
using System.Text.RegularExpressions;
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Triip
{
    public class InicioFimViagemRegularRequest : ILogAnttReplicacao
    {
        public string IdLogDispositivo { get; set; }
        public bool Atualizacao { get; set; }
        public int IdLog { get; private set; }
        /// <summary>
        /// Public setter, so the CNPJ can be replaced after Create has stripped its punctuation; a
        /// later value is stored as given.
        /// </summary>
        public string CnpjEmpresaTransporte { get; set; }
        public string PlacaVeiculo { get; private set; }
        public string NomeMotorista { get; set; }
        public string IdentificacaoLinha { get; private set; }
        public string CodigoTipoViagem { get; private set; }
        public string CodigoServico { get; private set; }
        public string MatriculaMotorista { get; private set; }
        public string CPFMotorista { get; private set; }
        public string DataProgramadaViagem { get; private set; }
        public string HoraProgramadaViagem { get; private set; }
        public int TipoRegistroViagem { get; private set; }
        public int CodigoSentidoLinha { get; private set; }
        public string Latitude { get; private set; }
        public string Longitude { get; private set; }
        public string Pdop { get; private set; }
        public string DataHoraEvento { get; private set; }
        public string Imei { get; private set; }
        public string GuidSessao { get; set; }
        public int RespostaAnttCodigo { get; set; }
        public string RespostaAnttMensagem { get; set; }
        public string RespostaAnttId { get; set; }
        public string RespostaAnttErros { get; set; }
        public string StackTrace { get; set; }
        public string GuidViagem { get; set; }
        public DateTimeOffset DataHoraEnvioAntt { get; set; }
        public bool ReplicacaoHabilitada { get; set; }
        public string ExceptionType { get; set; }
        public string ExceptionMessage { get; set; }
        /// <summary>
        /// Taken from VersionApp.VersionName when the instance is constructed.
        /// </summary>
        public string VersaoApp { get; } = VersionApp.VersionName;

        /// <summary>
        /// Private so that instances come only from Create.
        /// </summary>
        private InicioFimViagemRegularRequest()
        { }

        /// <summary>
        /// IdLog is always set to the regular start/end value. The response arguments default to
        /// code 0 and empty strings for a record that has not been answered yet. cnpj, placa,
        /// cpfMotorista, latitude, longitude and pdop must not be null, because replace calls run
        /// on them. identificadorLinha, codigoServico and tipoViagem are copied without change.
        /// </summary>
        public static InicioFimViagemRegularRequest Create(string id,
            bool atualizacao,
            string cnpj,
            string codigoServico,
            string placa,
            string identificadorLinha,
            string cpfMotorista,
            string matriculaMotorista,
            string tipoViagem,
            DateTimeOffset dataHoraViagem,
            int tipoRegistro,
            int sentido,
            string latitude,
            string longitude,
            string pdop,
            string imei,
            DateTimeOffset dataHoraEvento,
            string guidSessao,
            string guidViagem,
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
            var model = new InicioFimViagemRegularRequest();

            model.IdLogDispositivo = id;
            model.Atualizacao = atualizacao;
            model.IdLog = (int)IdLogAntt.InicioFimViagemRegular;
            // Strips dots, slashes and hyphens, so "11.222.333/0001-44" becomes "11222333000144".
            model.CnpjEmpresaTransporte = Regex.Replace(cnpj, @"[\.\/\-]", string.Empty);
            model.CodigoServico = codigoServico;
            model.PlacaVeiculo = placa.Replace("-", string.Empty);
            model.IdentificacaoLinha = identificadorLinha;
            // Strips dots and hyphens, so "123.456.789-09" becomes "12345678909".
            model.CPFMotorista = Regex.Replace(cpfMotorista, @"[\.\-]", string.Empty);
            model.MatriculaMotorista = matriculaMotorista;
            model.CodigoTipoViagem = tipoViagem;
            // The scheduled moment becomes two fields: a date as eight digits (yyyyMMdd), and on
            // the next line the time as six digits, so 14:05:09 gives "140509". The offset is not
            // included in either.
            model.DataProgramadaViagem = dataHoraViagem.ToString("yyyyMMdd");
            model.HoraProgramadaViagem = dataHoraViagem.ToString("HHmmss");
            model.TipoRegistroViagem = tipoRegistro;
            model.CodigoSentidoLinha = sentido;
            // A decimal comma becomes a dot, so "-46,6333" becomes "-46.6333". ToString on a
            // string returns it unchanged.
            model.Latitude = latitude.Replace(",", ".").ToString();
            model.Longitude = longitude.Replace(",", ".").ToString();
            model.Pdop = pdop.Replace(",", ".");
            // Unlike the scheduled date and time, the event time keeps separators, ending for
            // example in "T14:05:09".
            model.DataHoraEvento = dataHoraEvento.ToString("yyyy-MM-ddTHH:mm:ss");
            model.Imei = imei;
            model.NomeMotorista = nomeMotorista;
            model.GuidViagem = guidViagem;
            model.GuidSessao = guidSessao;
            model.RespostaAnttCodigo = respostaCodigo;
            model.RespostaAnttId = respostaId;
            model.RespostaAnttMensagem = respostaMensagem;
            model.RespostaAnttErros = respostaErros;
            model.ReplicacaoHabilitada = replicacaoHabilitada;
            model.ExceptionType = exceptionType;
            model.ExceptionMessage = exceptionMessage;

            // With no send time, the property keeps default(DateTimeOffset).
            if (dataHoraEnvioAntt.HasValue)
                model.DataHoraEnvioAntt = dataHoraEnvioAntt.Value;

            model.StackTrace = stackTrace;

            return model;
        }
    }
}
