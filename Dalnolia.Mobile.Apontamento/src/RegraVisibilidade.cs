/*
 * Stores one visibility rule in Realm under a string Id, attached to its Visibilidade through a
 * forward link.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;

namespace Dalnolia.Mobile.Apontamento
{
    [Preserve( AllMembers = true)]
    public class RegraVisibilidade : RealmObject, IRegraVisibilidade, IBaseModel
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string PosicaoVisivel { get; set; }

        public bool Invisivel { get; set; } 

        public string TipoElementoRegra { get; set; }

        public Visibilidade Visibilidade { get; set; }
    }
}
