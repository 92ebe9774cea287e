/*
 * A Realm-persisted point of a Desvio, with coordinates exposed through IGeoLocation, an order,
 * distance figures and a time-calculation flag.
 */
using Realms;
using System;

namespace Dalnolia.Mobile.Resumo.Bus
{
    public class PontoDesvio : RealmObject, IGeoLocation
    {       
        /// <summary>
        /// A new GUID string is assigned per instance.
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public Desvio Desvio { get; set; }
        public long Codigo { get; set; }
        public long CodigoDesvio { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int Distancia { get; set; }
        public double DistanciaPercentual { get; set; }
        public int Sequencia { get; set; }
        public bool CalculaTempo { get; set; }
    }
}
