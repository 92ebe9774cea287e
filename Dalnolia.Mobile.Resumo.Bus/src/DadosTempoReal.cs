/*
 * Plain settable data object for one vehicle's real-time trip state, whose only logic is a
 * computed flag over a counter.
 */
using System;

namespace Dalnolia.Mobile.Resumo.Bus
{
    public class DadosTempoReal
    {
        public long CodigoFcv { get; set; }
        public long CodigoTerminal { get; set; }
        public DateTime DataHoraPrevisaoChegada { get; set; }
        public bool InconformidadePrevisaoChegada { get; set; }
        public double DistanciaPercentual { get; set; }
        public double MediaLinha { get; set; }
        public double ConsumoAtual { get; set; }
        public int PontosProximosFimEnlace { get; set; }
        /// <summary>
        /// Read-only: true once PontosProximosFimEnlace reaches 3 or more, so it changes only
        /// through that counter.
        /// </summary>
        public bool TrocarEnlace
        {
            get
            {
                return PontosProximosFimEnlace >= 3;
            }
        }
        public bool Atualizado { get; set; }
        public int IndiceListaItinerarios { get; set; }
        public int IndiceListaDesvio { get; set; }
        /// <summary>
        /// Nullable, so no status at all is distinct from any numeric status.
        /// </summary>
        public int? UltimoStatus { get; set; }
    }
}
