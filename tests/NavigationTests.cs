/*
 * Drives the navigation service inside a headless Forms host. A test application maps two view
 * models to one page type and registers them, then the test pushes a page, opens and closes a
 * modal, goes back and clears the stack. After each step it checks the page on screen, its binding
 * context and the data each view model received. Every step runs inside FormsHost.InvokeAsync,
 * after FormsHost.Init.
 */
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.Services;
using Dalnolia.Mobile.Shared;
using Xamarin.Forms;
using Xunit;

namespace Dalnolia.Mobile.Tests
{
    using FormsHost = Dalnolia.Mobile.Headless.FormsHost;

    public class NavigationTests
    {
        /// <summary>
        /// Records which InitializeAsync overload navigation called: SemParametro is set when no
        /// data was passed, and Recebido holds the data otherwise.
        /// </summary>
        public class TelaViewModel : BaseViewModel
        {
            public TelaViewModel() : base("Tela") { }
            public object Recebido { get; private set; }
            public bool SemParametro { get; private set; }
            public override Task InitializeAsync() { SemParametro = true; return Task.CompletedTask; }
            public override Task InitializeAsync(object navigationData) { Recebido = navigationData; return Task.CompletedTask; }
        }

        /// <summary>
        /// A second view model type, so the same page type can be mapped twice and pushed above a
        /// TelaViewModel page.
        /// </summary>
        public class OutraViewModel : TelaViewModel { }

        public class TelaPage : ContentPage { }

        public class TestApp : DalnoliaSetupApplication
        {
            protected override void RegisterTypes()
            {
                NavigationService.ConfigureMap<TelaViewModel, TelaPage>();
                NavigationService.ConfigureMap<OutraViewModel, TelaPage>();
                IoCContainer.Instance.RegisterTypes(typeof(TelaViewModel), typeof(OutraViewModel));
            }
        }

        [Fact]
        public async Task MappedViewModelsGetTheirPagesOnTheStackAndInModals()
        {
            FormsHost.Init();
            await FormsHost.InvokeAsync(async () =>
            {
                Application.Current = new TestApp();
                var navigation = IoCContainer.Instance.Resolve<INavigationService>();

                await navigation.NavigateAndClearBackStackAsync<TelaViewModel>();
                var first = (TelaViewModel)FormsHost.CurrentPage.BindingContext;
                Assert.True(first.SemParametro);

                await navigation.NavigateToAsync<OutraViewModel>("parametro");
                var pushed = FormsHost.CurrentPage;
                Assert.IsType<TelaPage>(pushed);
                Assert.Equal("parametro", ((OutraViewModel)pushed.BindingContext).Recebido);
                // The pushed page sits above the first one, so the stack holds two pages.
                Assert.Equal(2, pushed.Navigation.NavigationStack.Count);

                await navigation.OpenModalAsync<TelaViewModel>(42);
                Assert.Equal(42, ((TelaViewModel)FormsHost.CurrentPage.BindingContext).Recebido);
                await navigation.CloseModalAsync();
                // Closing the modal brings back the very page that was pushed before it.
                Assert.Same(pushed, FormsHost.CurrentPage);

                await navigation.NavigateBackAsync();
                Assert.Same(first, FormsHost.CurrentPage.BindingContext);

                await navigation.NavigateToAsync<OutraViewModel>();
                await navigation.NavigateAndClearBackStackAsync(typeof(TelaViewModel), "limpo");
                // Clearing the back stack drops the two pages stacked before it and leaves only
                // the new one.
                Assert.Single(FormsHost.CurrentPage.Navigation.NavigationStack);
                Assert.Equal("limpo", ((TelaViewModel)FormsHost.CurrentPage.BindingContext).Recebido);
            });
        }
    }
}
