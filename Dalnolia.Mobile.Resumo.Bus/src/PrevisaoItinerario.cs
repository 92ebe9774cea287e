/*
 * Realm-persisted object whose string Id gets a new Guid on each construction, linking to a
 * PercentualPrevisao object and storing codes, a percentage, an int Tempo and Hora as text.
 */
using System;
using Realms;

namespace Dalnolia.Mobile.Resumo.Bus
{
    public class PrevisaoItinerario : RealmObject
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();

        public PercentualPrevisao PercentualPrevisao { get; set; }

        public long Codigo { get; set; }

        public long CodigoLinhasFCVs { get; set; }

        public long CodigoEnlace { get; set; }

        public long CodigoDesvio { get; set; }

        public double DistanciaPercentual { get; set; }

        public int Tempo { get; set; }

        /// <summary>
        /// Hora is a string, so no time parsing or check happens here.
        /// </summary>
        public string Hora { get; set; }
    }
}
