/*
 * Realm-persisted object for one terminal entry, linked to FCV, Linha and Enlace objects while
 * also holding their codes, descriptions and identifiers as plain fields. Each new instance gets a
 * fresh Guid string Id.
 */
using System;
using Realms;

namespace Dalnolia.Mobile.Resumo.Bus
{
    public class Terminal : RealmObject
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();
        
        public FCV FCV { get; set; }
        
        public Linha Linha { get; set; }
        
        public Enlace Enlace { get; set; }

        public long Codigo { get; set; }

        public long CodigoLinhasTabelas { get; set; }

        /// <summary>
        /// These four times use non-nullable DateTimeOffset, so an unset time reads as the type's
        /// default value rather than null.
        /// </summary>
        public DateTimeOffset HoraPrevistaChegada { get; set; }

        public DateTimeOffset HoraPrevistaSaida { get; set; }

        public DateTimeOffset HoraRealizadaChegada { get; set; }

        public DateTimeOffset HoraRealizadaSaida { get; set; }

        public string DescricaoTerminal { get; set; }

        public string IdentificadorTerminal { get; set; }

        /// <summary>
        /// Only the next terminal's identifier string is kept, not a link, so finding that terminal
        /// means matching it against IdentificadorTerminal values.
        /// </summary>
        public string IdentificadorProximoTerminal { get; set; }

        public long CodigoGrupoEntidade { get; set; }

        public string IdentificadorItinerario { get; set; }

        /// <summary>
        /// CodigoLinha is stored beside the Linha link, so the two can be set independently.
        /// </summary>
        public long CodigoLinha { get; set; }

        public string DescricaoLinha { get; set; }

        public string IdentificadorLinha { get; set; }
        
        public int Distancia { get; set; }

        public long CodigoEnlace { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}
