/*
 * The contract for view-model-first navigation. Each call names a BaseViewModel type and an
 * optional parameter, used to push a page, replace the whole stack, go back, or open or close a
 * modal.
 */
using System;
using System.Threading.Tasks;
using Dalnolia.Mobile.Base;

namespace Dalnolia.Mobile.Services
{
    public interface INavigationService
    {
        Task NavigateToAsync<TViewModel>(object parameter = null) where TViewModel : BaseViewModel;

        Task NavigateAndClearBackStackAsync<TViewModel>(object parameter = null) where TViewModel : BaseViewModel;

        Task NavigateAndClearBackStackAsync(Type viewModelType, object parameter = null);

        Task NavigateBackAsync();

        Task OpenModalAsync<TViewModel>(object parameter = null) where TViewModel : BaseViewModel;

        Task CloseModalAsync();
    }
}
