/*
 * Persisted Realm record for a vehicle's line, table and journey identifiers, its activation,
 * start and end timestamps, and its planned versus realized trip counts. The Preserve attributes
 * keep the properties from being stripped by the linker, so Realm and reflection still find them.
 * Terminal and PercentualPrevisao records point to it through their own FCV property.
 */
using Realms;
using System;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Resumo.Bus
{
    [Preserve(true, false)]
    public class FCV : RealmObject
    {
        /// <summary>
        /// Each new instance starts with a fresh GUID string. It is not marked as a primary key, so
        /// Realm does not enforce uniqueness.
        /// </summary>
        [Preserve]
        public string Id { get; set; } = Guid.NewGuid().ToString();

        [Preserve]
        public string IdVeiculo { get; set; }

        [Preserve]
        public long Codigo { get; set; }

        [Preserve]
        public string IdentificadorLinha { get; set; }

        [Preserve]
        public string IdentificadorTabela { get; set; }

        [Preserve]
        public string IdentificadorJornada { get; set; }

        [Preserve]
        public DateTimeOffset DataExecucao { get; set; }

        [Preserve]
        public DateTimeOffset DataHoraAtivacao { get; set; }

        [Preserve]
        public double Viagens { get; set; }

        [Preserve]
        public string TipoVeiculo { get; set; }

        [Preserve]
        public DateTimeOffset DataHoraInicio { get; set; }

        [Preserve]
        public long CodigoLinha { get; set; }

        [Preserve]
        public DateTimeOffset DataHoraFimRealizado { get; set; }

        [Preserve]
        public DateTimeOffset DataHoraFimPrevisto { get; set; }

        [Preserve]
        public double ViagensPrevistasReal { get; set; }

        [Preserve]
        public double ViagensRealizadas { get; set; }

        /// <summary>
        /// This read-only backlink is filled by Realm with every Terminal whose FCV references this
        /// object. To change it, set Terminal.FCV.
        /// </summary>
        [Backlink(nameof(global::Dalnolia.Mobile.Resumo.Bus.Terminal.FCV))]
        [Preserve]
        public IQueryable<Terminal> Terminais { get; }

        /// <summary>
        /// Realm fills this with each PercentualPrevisao whose FCV points here.
        /// </summary>
        [Backlink(nameof(global::Dalnolia.Mobile.Resumo.Bus.PercentualPrevisao.FCV))]
        [Preserve]
        public IQueryable<PercentualPrevisao> PercPrevisoes { get; }
    }
}
