/*
 * Routing effect resolved to the platform effect registered as "Xamarin.LabelLineEffect".
 */
using Xamarin.Forms;

namespace Dalnolia.Mobile.Resumo.Bus
{
    public class LabelLineEffect : RoutingEffect
    {
        public LabelLineEffect() : base("Xamarin.LabelLineEffect")
        {
        }
    }
}
