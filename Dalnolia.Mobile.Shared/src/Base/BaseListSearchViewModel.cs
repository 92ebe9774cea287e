/*
 * Keeps the full loaded list in _allItems and shows in Items only what OnFilterItems returns,
 * recomputing after each load and each change of TextFilter.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace Dalnolia.Mobile.Base
{
    public abstract class BaseListSearchViewModel<T> : BaseListViewModel<T>
    {
        /// <summary>
        /// Starts empty, so a filter set before the first load refills Items with nothing instead
        /// of failing on null.
        /// </summary>
        private IEnumerable<T> _allItems = Enumerable.Empty<T>();
        private string _textFilter = string.Empty;

        protected BaseListSearchViewModel(string title) : base(title)
        {
        }

        public virtual string SearchPlaceholder => string.Empty;

        public string TextFilter
        {
            get => _textFilter;
            set
            {
                // SetProperty returns false for unchanged text, so assigning the same filter again
                // does not refilter.
                if (SetProperty(ref _textFilter, value))
                    FilterItems();
            }
        }

        protected virtual IEnumerable<T> OnFilterItems(IEnumerable<T> list)
        {
            return list;
        }

        protected override Task SetDataLoadedAsync(IEnumerable<T> data)
        {
            // ToList enumerates the source once, so later filters do not re-run a deferred query.
            // Null data becomes an empty list.
            _allItems = data?.ToList() ?? new List<T>();
            FilterItems();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Fills Items with the rows OnFilterItems keeps; what the view model raises from OnFilterItems is raised again
        /// once Items hold those rows, so that properties read from Items are current.
        /// </summary>
        private void FilterItems()
        {
            var raised = new List<string>();
            PropertyChangedEventHandler record = (sender, e) => raised.Add(e.PropertyName);
            PropertyChanged += record;
            try
            {
                FillItems(OnFilterItems(_allItems));
            }
            finally
            {
                // Removed in finally so a throwing OnFilterItems does not leave the recorder
                // subscribed. In that case the collected names are not raised again.
                PropertyChanged -= record;
            }

            foreach (var name in raised.Distinct())
                RaisePropertyChanged(name);
        }
    }
}
