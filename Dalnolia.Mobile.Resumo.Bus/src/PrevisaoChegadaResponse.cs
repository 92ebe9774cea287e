/*
 * Carries one predicted arrival DateTime, a bool flag and a double DistanciaPercentual.
 */
using System;

namespace Dalnolia.Mobile.Resumo.Bus
{
    public class PrevisaoChegadaResponse
    {
        public DateTime DataHoraPrevisaoChegada { get; set; }
        public bool InconformidadePrevisaoChegada { get; set; }
        public double DistanciaPercentual { get; set; }
    }
}
