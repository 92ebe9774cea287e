/*
 * Holds one DataHora with a latitude and longitude pair, with no validation.
 */
using System;

namespace Dalnolia.Mobile.Resumo.Bus
{
    public class FakeGpsResponse
    {
        public DateTime DataHora { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
