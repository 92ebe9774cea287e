/*
 * Realm-stored record, keyed by Id, that links an operation and a macro position to a list of
 * ElementoArvore objects. The list has only a getter because Realm manages it.
 */
using Realms;
using System.Collections.Generic;

namespace Dalnolia.Mobile.Apontamento
{
    [Preserve(AllMembers = true, Conditional = false)]
    public class ValorValidoDinamico : RealmObject, IValorValidoDinamico
    {
        [PrimaryKey]
        public string Id { get; set; }

        public int IdOperacao { get; set; }

        public string PosicaoMacro { get; set; }

        public IList<ElementoArvore> ValoresValidosDinamicos { get; }

        public ValorValidoDinamico()
        {
        }
    }
}
