/*
 * Single-item view model: the loaded data becomes Item, which raises PropertyChanged only when the
 * new value differs from the current one.
 */
using System.Threading.Tasks;

namespace Dalnolia.Mobile.Base
{
    public abstract class BaseItemViewModel<T> : BaseDataViewModel<T>
    {
        private T _item;

        protected BaseItemViewModel(string title) : base(title)
        {
        }

        public T Item
        {
            get => _item;
            protected set => SetProperty(ref _item, value);
        }

        protected override Task SetDataLoadedAsync(T data)
        {
            Item = data;
            return Task.CompletedTask;
        }
    }
}
