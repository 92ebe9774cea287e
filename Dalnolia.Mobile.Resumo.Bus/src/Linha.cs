/*
 * Persisted Realm bus line with a numeric code, a description and an identifier string.
 */
using Realms;
using System;
using System.Net.Http;
using Xamarin.Forms;
using System.Linq;

namespace Dalnolia.Mobile.Resumo.Bus
{
    [Preserve(true, false)]
    public class Linha : RealmObject
    {
        [Preserve]
        public string Id { get; set; } = Guid.NewGuid().ToString();

        [Preserve]
        public long Codigo { get; set; }

        [Preserve]
        public string Descricao { get; set; }

        [Preserve]
        public string Identificador { get; set; }

        /// <summary>
        /// Realm computes this from the Enlace objects whose Linha points here, so it has no
        /// setter.
        /// </summary>
        [Backlink(nameof(Enlace.Linha))]
        [Preserve]
        public IQueryable<Enlace> Enlaces { get; }
    }
}
