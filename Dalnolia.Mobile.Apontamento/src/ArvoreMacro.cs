/*
 * Stores one macro tree in Realm under a string primary key, and reaches its elements and
 * visibility entries through inverse links.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;
using System.Linq;

namespace Dalnolia.Mobile.Apontamento
{
    [Preserve(AllMembers = true)]
    public class ArvoreMacro : RealmObject, IArvoreMacro, IBaseModel
    {
        [PrimaryKey]
        public string Id { get; set; }

        public int CodigoOperacao { get; set; }

        public string Versao { get; set; } 

        public int Crc { get; set; } 

        /// <summary>
        /// Realm fills this from each ElementoArvore whose ArvoreMacro field points here, so an
        /// element is attached by setting that field.
        /// </summary>
        [Backlink(nameof(ElementoArvore.ArvoreMacro))]
        public IQueryable<ElementoArvore> ElementosArvore { get; }

        [Backlink(nameof(Visibilidade.ArvoreMacro))]
        public IQueryable<Visibilidade> Visibilidades { get; }

        public int StatusArvoreMacro { get; set; } 

        public int StatusExecucaoArvoreMacro { get; set; } 

    }
}
