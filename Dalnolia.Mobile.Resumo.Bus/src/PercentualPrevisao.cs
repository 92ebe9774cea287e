/*
 * A Realm-persisted record linking an FCV and an Enlace with their numeric codes, line, table and
 * journey ids, and origin and destination times kept as text, and exposing the PrevisaoItinerario
 * objects that point back to it.
 */
using System;
using System.Linq;
using Dalnolia.Mobile.Resumo.Bus;
using Realms;

namespace Dalnolia.Mobile.Resumo.Bus
{
    public class PercentualPrevisao : RealmObject
    {
        /// <summary>
        /// Each new instance gets a fresh GUID string unless another Id is assigned.
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public FCV FCV { get; set; }
        public Enlace Enlace { get; set; }
        public long Codigo { get; set; }
        public long CodigoLinhasTabelas { get; set; }
        public string IdLinha { get; set; }
        public string IdTabela { get; set; }
        public string IdJornada { get; set; }
        public long CodigoEnlace { get; set; }
        public long EnlaceOrigemGrupo { get; set; }
        public long EnlaceDestinoGrupo { get; set; }
        public string EnlaceIdentificador { get; set; }
        public string TermOrigemHoraSaidaPrev { get; set; }
        public string TermDestinoHoraChegadaPrev { get; set; }
        public int TempoUltimoUtilizado { get; set; }

        /// <summary>
        /// Realm fills this, not code: it yields every PrevisaoItinerario whose PercentualPrevisao
        /// property refers to this object, so it has no setter.
        /// </summary>
        [Backlink("PercentualPrevisao")]
        public IQueryable<PrevisaoItinerario> Previsoes { get; }
    }
}
