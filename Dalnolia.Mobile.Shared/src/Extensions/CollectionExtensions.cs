/*
 * Adds items one by one, so the collection raises one change event per item. A null sequence
 * throws when the loop starts.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dalnolia.Mobile.Extensions
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }
    }
}
