/*
 * Realm-stored visibility block, keyed by Id, holding its position, four boolean flags and a link
 * to its ArvoreMacro.
 */
using Realms;
using System.Linq;

namespace Dalnolia.Mobile.Apontamento
{

    [Preserve(AllMembers = true, Conditional = false)]
    public class Visibilidade : RealmObject, IVisibilidade
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string PosicaoVisibilidade { get; set; }

        public bool NovaVisibilidade { get; set; }

        public bool SalvarVisibilidadeAtual { get; set; }

        public bool RestaurarVisibilidadeAnterior { get; set; }

        public bool VisibilidadeComplementar { get; set; }

        /// <summary>
        /// This property is not stored. Realm computes it from every RegraVisibilidade whose
        /// Visibilidade link points to this object, so a rule is added by setting that link.
        /// </summary>
        [Backlink(nameof(RegraVisibilidade.Visibilidade))]
        public IQueryable<RegraVisibilidade> RegrasVisibilidade { get; }

        public ArvoreMacro ArvoreMacro { get; set; }

        public Visibilidade()
        {
        }
    }
}
