/*
 * Builds the boarding-trip request that carries the vehicle, driver, GPS position and boarding
 * ticket list, and normalizes the device values along the way. The private constructor leaves
 * Create as the only way to get an instance. Create fixes the log type to the ticket-boarding id,
 * strips punctuation from the CNPJ, plate and CPF and formats the event time as text. Unlike the
 * speed-time-location request, PDOP arrives as a double and is copied unchanged, and the two sync
 * flags are carried here but never set by Create.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Triip
{
    public class ViagemEmbarqueRequest : ILogAnttReplicacao
    {
        public string IdLogDispositivo { get; set; }

        public bool Atualizacao { get; set; }

        public int IdLog { get; private set; }

        public string PlacaVeiculo { get; private set; }

        public string CnpjEmpresaTransporte { get; private set; }

        public double Latitude { get; private set; }

        public double Longitude { get; private set; }

        public double Pdop { get; private set; }

        public string DataHoraEvento { get; private set; }

        public string NomeMotorista { get; set; }

        public string Imei { get; private set; }

        public string MatriculaMotorista { get; private set; }

        public string CPFMotorista { get; private set; }

        /// <summary>
        /// Holds the same list object passed to Create, not a copy, so later changes to that list
        /// show up here.
        /// </summary>
        public IList<BilheteEmbarqueRequest> Bilhetes { get; private set; }


        /// <summary>
        /// Not set by Create, so both sync flags start false.
        /// </summary>
        public bool SincronizadoAntt { get; set; }

        public bool SincronizadoReplicacao { get; set; }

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
        /// Private so instances come only from Create.
        /// </summary>
        private ViagemEmbarqueRequest() { }

        /// <summary>
        /// Read from VersionApp.VersionName when the instance is constructed.
        /// </summary>
        public string VersaoApp { get; } = VersionApp.VersionName;

        /// <summary>
        /// A null cnpj, placa or cpfMotorista throws because they are normalized without checks,
        /// while a null bilhete is stored as it is. The optional response arguments default to code
        /// 0 and empty strings.
        /// </summary>
        public static ViagemEmbarqueRequest Create(string id,
                                                   bool atualizacao,
                                                   string placa,
                                                   string cnpj,
                                                   string cpfMotorista,
                                                   string matriculaMotorista,
                                                   double latitude,
                                                   double longitude,
                                                   double pdop,
                                                   List<BilheteEmbarqueRequest> bilhete,
                                                   DateTimeOffset dataHoraEvento,
                                                   string imei,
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
            return new ViagemEmbarqueRequest()
            {
                IdLogDispositivo = id,
                IdLog = (int)IdLogAntt.BilheteEmbarque,
                Atualizacao = atualizacao,
                Bilhetes = bilhete,
                NomeMotorista = nomeMotorista,
                CnpjEmpresaTransporte = Regex.Replace(cnpj, @"[\.\/\-]", string.Empty),
                PlacaVeiculo = placa.Replace("-", string.Empty),
                CPFMotorista = Regex.Replace(cpfMotorista, @"[\.\-]", string.Empty),
                MatriculaMotorista = matriculaMotorista,
                Latitude = latitude,
                Longitude = longitude,
                Pdop = pdop,
                DataHoraEvento = dataHoraEvento.ToString("yyyy-MM-ddTHH:mm:ss"),
                Imei = imei,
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
