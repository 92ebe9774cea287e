/*
 * Base of the view models: Title and IsBusy notify bindings when they change, DataLoaded is set by
 * subclasses, and both InitializeAsync overloads finish at once unless overridden.
 */
using System.Threading.Tasks;

namespace Dalnolia.Mobile.Base
{
    public abstract class BaseViewModel : BindingObject
    {
        private string _title;
        private bool _isBusy;

        protected BaseViewModel(string title)
        {
            _title = title;
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public bool DataLoaded { get; protected set; }

        public virtual Task InitializeAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Ignores navigationData and calls the parameterless overload, so a subclass that
        /// overrides only that one still runs when called with data.
        /// </summary>
        public virtual Task InitializeAsync(object navigationData)
        {
            return InitializeAsync();
        }
    }
}
