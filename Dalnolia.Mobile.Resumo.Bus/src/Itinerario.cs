/*
 * Persisted Realm point on an Enlace's route, with coordinates, distance, percentage of distance
 * and a Sequencia ordering value. It also implements IGeoLocation.
 */
using Realms;
using System;

namespace Dalnolia.Mobile.Resumo.Bus
{
    [Preserve(true, false)]
    public class Itinerario : RealmObject, IGeoLocation
    {
        [Preserve]
        public string Id { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// The Enlace reference and CodigoEnlace are stored separately. Nothing here keeps them
        /// consistent, so a change to one must be copied to the other.
        /// </summary>
        [Preserve]
        public Enlace Enlace { get; set; }

        [Preserve]
        public long Codigo { get; set; }

        [Preserve]
        public long CodigoEnlace { get; set; }

        [Preserve]
        public double Latitude { get; set; }

        [Preserve]
        public double Longitude { get; set; }

        [Preserve]
        public int Distancia { get; set; }

        [Preserve]
        public double DistanciaPercentual { get; set; }

        [Preserve]
        public int Sequencia { get; set; }

        [Preserve]
        public bool CalculaTempo { get; set; }

        /// <summary>
        /// Realm needs a public parameterless constructor to create instances.
        /// </summary>
        public Itinerario()
        {
        }
    }
}
