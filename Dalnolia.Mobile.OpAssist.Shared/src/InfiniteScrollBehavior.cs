/*
 * Subscribes to the ListView's ItemAppearing event. When the item coming into view is the last one
 * in ItemsSource, it runs LoadMoreCommand if the command can run. Attaching and detaching pair the
 * subscription, so a detached list stops triggering it.
 */
using System.Collections;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dalnolia.Mobile.OpAssist.Shared
{
    /// <summary>
    /// Runs LoadMoreCommand when the list shows its last item.
    /// </summary>
    public class InfiniteScrollBehavior : Behavior<ListView>
    {
        public ICommand LoadMoreCommand { get; set; }

        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.ItemAppearing += OnItemAppearing;
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            bindable.ItemAppearing -= OnItemAppearing;
            base.OnDetachingFrom(bindable);
        }

        private void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var items = (sender as ListView)?.ItemsSource;
            // A null ItemsSource returns at once. On an empty source LastOrDefault gives null,
            // which does not match the appearing item.
            if (items == null || e.Item != items.Cast<object>().LastOrDefault())
                return;

            // Both CanExecute and Execute get null. A missing command, or one that refuses, is
            // skipped.
            if (LoadMoreCommand?.CanExecute(null) == true)
                LoadMoreCommand.Execute(null);
        }
    }
}
