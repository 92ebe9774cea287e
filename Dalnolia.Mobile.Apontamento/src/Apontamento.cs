/*
 * Defines the Realm-stored record that implements IApontamento and is keyed by Id. Its field
 * values live in separate CampoApontamento objects, which are reached through a backlink rather
 * than stored on this object.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;
using System;
using System.Linq;

namespace Dalnolia.Mobile.Apontamento
{
    public class Apontamento : RealmObject , IApontamento
    {
        /// <summary>
        /// Id is the Realm primary key, so Realm will not store two objects with the same Id.
        /// Preserve keeps the members from being stripped by the linker.
        /// </summary>
        [PrimaryKey, Preserve]
        public string Id { get; set; }

        [Preserve]
        public string CabecalhoPacote { get; set; }

        [Preserve]
        public int IdPacote { get; set; }

        [Preserve]
        public double? Latitude { get; set; }

        [Preserve]
        public double? Longitude { get; set; }

        [Preserve]
        public long? Hodometro { get; set; }

        [Preserve]
        public long? Horimetro { get; set; }

        /// <summary>
        /// Stored as a DateTimeOffset, while ApontamentoRequest carries DataHora as a string, so
        /// moving a value between the two needs a conversion.
        /// </summary>
        [Preserve]
        public DateTimeOffset DataHora { get; set; }

        [Preserve]
        public string NumeroSerieAVL { get; set; }

        [Preserve]
        public string NumeroSerieMobile { get; set; }

        [Preserve]
        public string VersaoArvore { get; set; }

        [Preserve]
        public int Crc { get; set; }

        [Preserve]
        public string CodigoCliente { get; set; }

        [Preserve]
        public string Sessao { get; set; }

        [Preserve]
        public int? ConsumoAbsoluto { get; set; }

        [Preserve]
        public string IdFuncao { get; set; }

        [Preserve]
        public string IdCampo { get; set; }

        /// <summary>
        /// Realm fills this from every CampoApontamento whose Apontamento property points at this
        /// object. It has no setter, so the list changes only by editing those objects. On an
        /// instance not yet added to a Realm it stays null.
        /// </summary>
        [Preserve, Backlink(nameof(CampoApontamento.Apontamento))]
        public IQueryable<CampoApontamento> CamposApontamento { get; } = null;

        [Preserve]
        public int StatusApontamento { get; set; }

        [Preserve]
        public long DataLong { get; set; }
    }
}
