/*
 * Maps view model types to page types and shows them. ShowAsync looks up the page type, resolves
 * the view model from IoCContainer and builds the page with that view model as its BindingContext.
 * It then passes the page to a show step supplied by the caller and only after that calls
 * InitializeAsync. The map is static and must be filled through ConfigureMap before any
 * navigation; the push, root-replacing and modal methods differ only in their show step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.IoC;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Services
{
    /// <summary>
    ///     View-model-first navigation: each view model is mapped to its page, the view model is resolved from
    ///     the container, set as the page's BindingContext, shown, and then initialised.
    /// </summary>
    public class NavigationService : INavigationService
    {
        /// <summary>
        /// Every instance shares this map, and the indexer overwrites, so a later ConfigureMap for
        /// the same view model replaces the earlier page type.
        /// </summary>
        private static readonly Dictionary<Type, Type> Mappings = new Dictionary<Type, Type>();

        public static void ConfigureMap<TViewModel, TView>() where TViewModel : BaseViewModel where TView : Page
        {
            Mappings[typeof(TViewModel)] = typeof(TView);
        }

        public Task NavigateToAsync<TViewModel>(object parameter = null) where TViewModel : BaseViewModel
        {
            return ShowAsync(typeof(TViewModel), parameter, async page =>
            {
                // The page is pushed onto the top modal's NavigationPage when a modal is open, and
                // otherwise onto the main one. When neither is a NavigationPage, the page becomes
                // the root of a new NavigationPage that replaces MainPage.
                if (CurrentNavigationPage is NavigationPage navigationPage)
                    await navigationPage.PushAsync(page);
                else
                    Application.Current.MainPage = new NavigationPage(page);
            });
        }

        public Task NavigateAndClearBackStackAsync<TViewModel>(object parameter = null) where TViewModel : BaseViewModel
        {
            return NavigateAndClearBackStackAsync(typeof(TViewModel), parameter);
        }

        public Task NavigateAndClearBackStackAsync(Type viewModelType, object parameter = null)
        {
            return ShowAsync(viewModelType, parameter, page =>
            {
                // Assigning a new MainPage drops the whole back stack, and the assignment is
                // synchronous, so the task is already complete.
                Application.Current.MainPage = new NavigationPage(page);
                return Task.CompletedTask;
            });
        }

        public async Task NavigateBackAsync()
        {
            // The pop happens only when more than one page is on the stack; on the root page this
            // does nothing.
            if (CurrentNavigationPage is NavigationPage navigationPage && navigationPage.Navigation.NavigationStack.Count > 1)
                await navigationPage.PopAsync();
        }

        public Task OpenModalAsync<TViewModel>(object parameter = null) where TViewModel : BaseViewModel
        {
            // The modal is wrapped in its own NavigationPage, which CurrentNavigationPage then
            // finds on the modal stack, so later NavigateToAsync pushes land inside the modal.
            return ShowAsync(typeof(TViewModel), parameter,
                page => Application.Current.MainPage.Navigation.PushModalAsync(new NavigationPage(page)));
        }

        public async Task CloseModalAsync()
        {
            var navigation = Application.Current.MainPage.Navigation;
            // With no modal open, the call does nothing.
            if (navigation.ModalStack.Count > 0)
                await navigation.PopModalAsync();
        }

        /// <summary>
        /// The top modal is used when it is a NavigationPage; any other top modal casts to null,
        /// and MainPage is used instead.
        /// </summary>
        private static NavigationPage CurrentNavigationPage =>
            Application.Current.MainPage?.Navigation.ModalStack.LastOrDefault() as NavigationPage
            ?? Application.Current.MainPage as NavigationPage;

        private static async Task ShowAsync(Type viewModelType, object parameter, Func<Page, Task> show)
        {
            // An unmapped view model throws before anything is resolved or shown.
            if (!Mappings.TryGetValue(viewModelType, out var pageType))
                throw new KeyNotFoundException($"No page is mapped to {viewModelType.Name}");

            // The view model's lifetime follows its registration in IoCContainer, and the cast
            // requires the resolved type to derive from BaseViewModel.
            var viewModel = (BaseViewModel)IoCContainer.Instance.Resolve(viewModelType);
            // The mapped page type needs a public parameterless constructor.
            var page = (Page)Activator.CreateInstance(pageType);
            page.BindingContext = viewModel;

            // Initialisation runs only after the page is on screen, so the view model's loading
            // happens with its page already visible.
            await show(page);

            // A null parameter selects the parameterless overload, so a view model is never
            // initialised with an explicit null.
            if (parameter != null)
                await viewModel.InitializeAsync(parameter);
            else
                await viewModel.InitializeAsync();
        }
    }
}
