// Stands in for the Android Forms platform's page renderers: pages are platform-enabled and get Appearing/Disappearing as they are shown.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Headless
{
    /// <summary>
    /// Follows the application's main page, modal stack and the current page of each container. After each
    /// change (handled on the UI thread, after the work that made it, as the renderers do) the pages that left
    /// the screen get SendDisappearing and those that came on it get SendAppearing; every page in the
    /// application is marked IsPlatformEnabled, which lets Page.DisplayAlert and the like reach the host.
    /// </summary>
    internal static class PageTracker
    {
        private static readonly ConditionalWeakTable<Page, object> Watched = new ConditionalWeakTable<Page, object>();
        private static Application _app;
        private static List<Page> _shown = new List<Page>();
        private static int _scheduled;

        public static void Attach(Application app)
        {
            if (ReferenceEquals(_app, app))
                return;
            _app = app;
            _shown = new List<Page>();
            app.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Schedule(s);
            };
            app.ModalPushed += (s, e) => Schedule(s);
            app.ModalPopped += (s, e) => Schedule(s);
            Schedule(app);
        }

        /// <summary>The page on screen: the top modal, else the main page, down through each container's current page.</summary>
        public static Page CurrentPage(Application app)
        {
            var chain = Chain(app);
            return chain.Count == 0 ? null : chain[chain.Count - 1];
        }

        private static void Schedule(object sender)
        {
            if (!ReferenceEquals(sender, _app))
                return;
            if (Interlocked.Exchange(ref _scheduled, 1) == 0)
                FormsHost.Dispatcher.Post(Refresh);
        }

        private static void Refresh()
        {
            Volatile.Write(ref _scheduled, 0);
            var app = _app;
            if (app == null)
                return;

            foreach (var page in Roots(app).SelectMany(Pages))
            {
                page.IsPlatformEnabled = true;
                if (!Watched.TryGetValue(page, out _))
                {
                    Watched.Add(page, null);
                    page.PropertyChanged += (s, e) =>
                    {
                        if (e.PropertyName == "CurrentPage" || e.PropertyName == nameof(FlyoutPage.Detail))
                            Schedule(_app);
                    };
                }
            }

            var shown = Chain(app);
            var old = _shown;
            _shown = shown;
            for (var i = old.Count - 1; i >= 0; i--)
            {
                if (!shown.Contains(old[i]))
                    old[i].SendDisappearing();
            }
            foreach (var page in shown)
            {
                if (!old.Contains(page))
                    page.SendAppearing();
            }
        }

        private static IEnumerable<Page> Roots(Application app)
        {
            if (app.MainPage != null)
                yield return app.MainPage;
            foreach (var modal in app.NavigationProxy.ModalStack)
                yield return modal;
        }

        private static IEnumerable<Page> Pages(Page page)
        {
            yield return page;
            foreach (var child in page.LogicalChildren.OfType<Page>())
            {
                foreach (var p in Pages(child))
                    yield return p;
            }
        }

        private static List<Page> Chain(Application app)
        {
            var chain = new List<Page>();
            var page = app?.NavigationProxy.ModalStack.LastOrDefault() ?? app?.MainPage;
            while (page != null && !chain.Contains(page))
            {
                chain.Add(page);
                page = page is IPageContainer<Page> container ? container.CurrentPage
                    : page is FlyoutPage flyout ? flyout.Detail
                    : null;
            }
            return chain;
        }
    }
}
