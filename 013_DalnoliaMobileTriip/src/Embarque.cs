using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.LocalStorage.Shared;
using Realms;
using Realms.Schema;
using Dalnolia.Mobile.Location;
using Xamarin.Forms.Internals;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Connectivity;
using Dalnolia.Mobile.Shared;
using Realms.Weaving;

namespace Dalnolia.Mobile.Triip
{
    /// <summary>
    /// Records one boarding. Bilhete points to the ticket, and clearing a trip removes these before
    /// the tickets.
    /// </summary>
    public class Embarque : RealmObject
    {
        [PreserveAttribute]
        public Bilhete Bilhete { get; set; }
    }
}
