/*
 * Flat settable record with no logic carrying one FCV's string identifiers, several DateTime
 * stamps, trip counts stored as doubles, a TabelaResponse of Terminais and
 * PercentualPrevisaoResponse entries.
 */
using System;
using System.Collections.Generic;

namespace Dalnolia.Mobile.Resumo.Bus
{
    public class FCVResponse
    {
        public string IdVeiculo { get; set; }
        public long Codigo { get; set; }
        public string IdentificadorLinha { get; set; }
        public string IdentificadorTabela { get; set; }
        public string IdentificadorJornada { get; set; }
        /// <summary>
        /// DateTime is a value type, so any stamp left unset reads as DateTime.MinValue rather than
        /// null.
        /// </summary>
        public DateTime DataExecucao { get; set; }
        public DateTime DataHoraAtivacao { get; set; }
        /// <summary>
        /// Trip counts are doubles, so fractional values are representable.
        /// </summary>
        public double Viagens { get; set; }
        public string TipoVeiculo { get; set; }
        public DateTime DataHoraInicio { get; set; }
        /// <summary>
        /// CodigoLinha is a numeric code held alongside the string IdentificadorLinha.
        /// </summary>
        public long CodigoLinha { get; set; }
        public DateTime DataHoraFimRealizado { get; set; }
        public DateTime DataHoraFimPrevisto { get; set; }
        public double ViagensPrevistasReal { get; set; }
        public double ViagensRealizadas { get; set; }
        public TabelaResponse Terminais { get; set; }
        public List<PercentualPrevisaoResponse> PercPrevisoes { get; set; }
    }
}
