/*
 * Attached property that, when set on a ListView, subscribes to its ItemTapped event and runs the
 * attached command with the tapped item.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Behaviors
{
    /// <summary>
    ///     Runs a command with the tapped item of a ListView.
    /// </summary>
    public static class AttachedItemTappedBehavior
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(AttachedItemTappedBehavior), null,
                propertyChanged: OnCommandChanged);

        public static ICommand GetCommand(BindableObject view) => (ICommand)view.GetValue(CommandProperty);

        public static void SetCommand(BindableObject view, ICommand value) => view.SetValue(CommandProperty, value);

        private static void OnCommandChanged(BindableObject view, object oldValue, object newValue)
        {
            // On any view other than a ListView, the value is stored but no event is wired.
            if (!(view is ListView listView))
                return;

            // Always unsubscribing first keeps at most one handler when the command is replaced,
            // and a null command leaves none.
            listView.ItemTapped -= OnItemTapped;
            if (newValue != null)
                listView.ItemTapped += OnItemTapped;
        }

        private static void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var listView = (ListView)sender;
            var command = GetCommand(listView);
            // CanExecute gets the same item that Execute will, so the command can refuse
            // individual items.
            if (command != null && command.CanExecute(e.Item))
                command.Execute(e.Item);
            // Cleared after every tap, whether the command ran or not, so the row does not stay
            // selected.
            listView.SelectedItem = null;
        }
    }
}
