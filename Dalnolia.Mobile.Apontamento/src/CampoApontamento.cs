/*
 * Stores one field value of an Apontamento in Realm, keyed by a string Id.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;

namespace Dalnolia.Mobile.Apontamento
{
    [Preserve(AllMembers = true)]
    public class CampoApontamento : RealmObject, ICampoApontamento, IBaseModel
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string IdCampo { get; set; }

        public string ValorCampo { get; set; }

        public string IdValorValido { get; set; }

        public int Status { get; set; } 

        /// <summary>
        /// Link to the owning Apontamento, which Realm stores as an object reference.
        /// </summary>
        public Apontamento Apontamento { get; set; }
    }
}
