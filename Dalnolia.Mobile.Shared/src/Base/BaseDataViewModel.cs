/*
 * Loads data on InitializeAsync and on each RefreshDataAsync. GetDataAsync fetches the data,
 * SetDataLoadedAsync places it, DataLoaded is then set and raised, and OnDataLoadedAsync runs
 * last.
 */
using System.Threading.Tasks;

namespace Dalnolia.Mobile.Base
{
    public abstract class BaseDataViewModel<TData> : BaseViewModel
    {
        protected BaseDataViewModel(string title) : base(title)
        {
        }

        public override Task InitializeAsync()
        {
            return RefreshDataAsync();
        }

        protected abstract Task<TData> GetDataAsync();

        protected virtual Task SetDataLoadedAsync(TData data)
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnDataLoadedAsync()
        {
            return Task.CompletedTask;
        }

        protected virtual async Task RefreshDataAsync()
        {
            IsBusy = true;
            try
            {
                var data = await GetDataAsync();
                await SetDataLoadedAsync(data);
                DataLoaded = true;
                RaisePropertyChanged(nameof(DataLoaded));
            }
            finally
            {
                // IsBusy is cleared in finally, so a failing GetDataAsync or SetDataLoadedAsync
                // does not leave the view busy. The exception still propagates, skipping
                // DataLoaded and OnDataLoadedAsync.
                IsBusy = false;
            }

            // Runs only after a successful load, once IsBusy is already false.
            await OnDataLoadedAsync();
        }
    }
}
