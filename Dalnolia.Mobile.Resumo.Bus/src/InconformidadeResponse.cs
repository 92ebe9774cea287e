/*
 * Settable record tying a Descricao, a Hora and a coordinate pair to a Codigo and a CodigoFCV
 * value.
 */
using System;

namespace Dalnolia.Mobile.Resumo.Bus
{
    public class InconformidadeResponse
    {
        public long CodigoFCV { get; set; }
        public long Codigo { get; set; }
        public string Descricao { get; set; }
        public DateTime Hora { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
