/*
 * Android navigation renderer that makes every push and pop animate and gives pages without a
 * navigation bar custom slide and fade transitions. Push and pop go to the base renderer with
 * animated forced to true, and SetupPageTransition picks the fragment animations.
 */
using Android.Content;
using AndroidX.Fragment.App;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Bus.Droid
{
    public class TransitionNavigationPageRenderer : Xamarin.Forms.Platform.Android.AppCompat.NavigationPageRenderer
    {
        public TransitionNavigationPageRenderer(Android.Content.Context context) : base(context)
        {
        }
        protected override Task<bool> OnPopViewAsync(Xamarin.Forms.Page page, bool animated)
        {
            // The caller's animated flag is ignored, so pops always animate.
            return base.OnPopViewAsync(page, true);
        }

        protected override Task<bool> OnPushAsync(Xamarin.Forms.Page view, bool animated)
        {
            return base.OnPushAsync(view, true);
        }

        protected override void SetupPageTransition(FragmentTransaction transaction, bool isPush)
        {
            // Pages that show a navigation bar keep the base transition unchanged.
            if (Xamarin.Forms.NavigationPage.GetHasNavigationBar(this.Element.CurrentPage))
            {
                return;
            }

            if (isPush)
            {
                // Arguments are enter, exit, popEnter, popExit: on push the new page slides in and
                // the old slides out.
                transaction.SetCustomAnimations(Resource.Animation.slide_in, Resource.Animation.slide_out, Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
            }
            else
            {
                // The slide pair moves to the pop slots, so a pop slides and a push fades.
                transaction.SetCustomAnimations(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out, Resource.Animation.slide_in, Resource.Animation.slide_out);
            }
        }
    }
}
