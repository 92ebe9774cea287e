using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Dalnolia.Mobile.Base
{
    public abstract class BaseListSearchViewModel<T> : BaseListViewModel<T>
    {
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
                if (SetProperty(ref _textFilter, value))
                    FillItems(OnFilterItems(_allItems));
            }
        }

        protected virtual IEnumerable<T> OnFilterItems(IEnumerable<T> list)
        {
            return list;
        }

        protected override Task SetDataLoadedAsync(IEnumerable<T> data)
        {
            _allItems = data?.ToList() ?? new List<T>();
            FillItems(OnFilterItems(_allItems));
            return Task.CompletedTask;
        }
    }
}
