/*
 * Realm-persisted boarding record whose only stored field is a link to a Bilhete object.
 */
using Dalnolia.Mobile.Base;
using Realms;
using Realms.Schema;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Shared;
using Realms.Weaving;

namespace Dalnolia.Mobile.Triip
{
    public class Embarque : RealmObject
    {
        [PreserveAttribute]
        public Bilhete Bilhete { get; set; }
    }
}
