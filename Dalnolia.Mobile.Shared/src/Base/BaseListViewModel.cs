/*
 * List view model: the loaded sequence is copied into the single Items collection. Items is
 * cleared and refilled rather than replaced, so bindings to it stay attached.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Base
{
    public abstract class BaseListViewModel<T> : BaseDataViewModel<IEnumerable<T>>
    {
        protected BaseListViewModel(string title) : base(title)
        {
            // The async lambda awaits ExecuteItemClickCommand, so Execute returns before that work
            // ends and never hands back its exception.
            ItemClickCommand = new Command<T>(async item => await ExecuteItemClickCommand(item));
        }

        public ObservableCollection<T> Items { get; } = new ObservableCollection<T>();

        public ICommand ItemClickCommand { get; }

        protected virtual Task ExecuteItemClickCommand(T item)
        {
            return Task.CompletedTask;
        }

        protected override Task SetDataLoadedAsync(IEnumerable<T> data)
        {
            FillItems(data);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Null data leaves Items empty, and each Add raises its own CollectionChanged event.
        /// </summary>
        protected void FillItems(IEnumerable<T> data)
        {
            Items.Clear();
            if (data == null)
                return;

            foreach (var item in data)
                Items.Add(item);
        }
    }
}
