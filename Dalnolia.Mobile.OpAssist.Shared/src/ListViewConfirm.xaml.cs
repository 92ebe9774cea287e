/*
 * A StackLayout control that combines a search bar, a list, a confirm button and a footer showing
 * an update date and text. Each bindable property's change callback pushes its value into the
 * matching child control. Tapping an item toggles either a single selection or a capped
 * multi-selection. The confirm button shows while anything is selected, and the footer shows only
 * while the button is hidden. Editing the search text or confirming clears the list's
 * SelectedItem. The constructor subscribes the event handlers and the finalizer removes them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dalnolia.Mobile.OpAssist.Shared
{
    public partial class ListViewConfirm : StackLayout
    {
        /// <summary>
        /// The callback reads the new value back through the property getter and assigns it to the
        /// inner list's template.
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ListViewConfirm), null, propertyChanged: (BindableObject binding, object oldValue, object newValue) =>
        {
            var control = binding as ListViewConfirm;
            if (control != null)
            {
                control.listView.ItemTemplate = control.ItemTemplate;
            }
        });

        /// <summary>
        /// A null value is treated as false, so the search bar stays hidden unless the value is
        /// explicitly true.
        /// </summary>
        public static readonly BindableProperty SearchbarVisibleProperty = BindableProperty.Create(nameof(SearchbarVisible), typeof(bool?), typeof(ListViewConfirm), null, propertyChanged: (BindableObject binding, object oldValue, object newValue) =>
        {
            var control = binding as ListViewConfirm;
            if (control != null)
            {
                control.searchbar.IsVisible = control.SearchbarVisible ?? false;
            }
        });

        /// <summary>
        /// The callback runs only when the new value is a DateTimeOffset. Setting null leaves the
        /// footer's date and visibility unchanged. The footer is shown only while the confirm
        /// button is hidden.
        /// </summary>
        public static readonly BindableProperty DataAtualizacaoProperty = BindableProperty.Create(nameof(DataAtualizacao), typeof(DateTimeOffset?), typeof(ListViewConfirm), null, propertyChanged: (BindableObject binding, object oldValue, object newValue) =>
        {
            var control = binding as ListViewConfirm;
            if (control != null && newValue is DateTimeOffset)
            {
                var nullableNewValue = (DateTimeOffset?)newValue;
                control.footerData.Data = nullableNewValue;
                control.footerData.IsVisible = newValue != null && !control.btnConfirm.IsVisible;
            }
        });

        /// <summary>
        /// A null text becomes an empty string. The footer's visibility is recomputed from the
        /// button and the text alone, so an empty text hides the footer even if a date was set.
        /// </summary>
        public static readonly BindableProperty TextoAtualizacaoProperty = BindableProperty.Create(nameof(TextoAtualizacao), typeof(string), typeof(ListViewConfirm), null, propertyChanged: (BindableObject binding, object oldValue, object newValue) =>
        {
            var control = binding as ListViewConfirm;
            if (control != null)
            {
                control.footerData.LabelText = (newValue ?? "").ToString();
                control.footerData.IsVisible = !control.btnConfirm.IsVisible && !string.IsNullOrEmpty(control.footerData.LabelText);
            }
        });

        public static readonly BindableProperty ButtonStyleProperty = BindableProperty.Create(nameof(ButtonStyle), typeof(Style), typeof(ListViewConfirm), null, propertyChanged: (BindableObject binding, object oldValue, object newValue) =>
        {
            var control = binding as ListViewConfirm;
            if (control != null)
            {
                control.btnConfirm.Style = newValue as Style;
            }
        });

        /// <summary>
        /// Each non-null assignment attaches a new InfiniteScrollBehavior to the list. Earlier
        /// behaviors stay attached until the finalizer clears them.
        /// </summary>
        public static readonly BindableProperty InfiniteScrollCommandProperty = BindableProperty.Create(nameof(InfiniteScrollCommand), typeof(ICommand), typeof(ListViewConfirm), null, propertyChanged: (BindableObject binding, object oldValue, object newValue) =>
        {
            var control = binding as ListViewConfirm;
            if (control != null && newValue != null)
            {
                control.listView.Behaviors.Add(new InfiniteScrollBehavior
                {
                    LoadMoreCommand = (ICommand)newValue
                });
            }
        });

        /// <summary>
        /// A null command is ignored, so the footer keeps whatever command it had before.
        /// </summary>
        public static readonly BindableProperty AtualizarCommandProperty = BindableProperty.Create(nameof(AtualizarCommand), typeof(ICommand), typeof(ListViewConfirm), null, propertyChanged: (BindableObject binding, object oldValue, object newValue) =>
        {
            var control = binding as ListViewConfirm;
            if (control != null && newValue != null)
            {
                control.footerData.AtualizarCommand = (ICommand)newValue;
            }
        });

        /// <summary>
        /// This property has no change callback. Only the tap handler sets it, and bindings can
        /// observe it.
        /// </summary>
        public static readonly BindableProperty HasSelectedItemProperty = BindableProperty.Create(nameof(HasSelectedItem), typeof(bool), typeof(ListViewConfirm), default(bool));

        /// <summary>
        /// The last single-select item, kept so that a second tap on the same item deselects it.
        /// </summary>
        private object _selectedItem;

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public bool? SearchbarVisible
        {
            get { return (bool?)GetValue(SearchbarVisibleProperty); }
            set { SetValue(SearchbarVisibleProperty, value); }
        }

        /// <summary>
        /// A value of 0 means there is no limit on multi-selection.
        /// </summary>
        public int MaxSelectCount { get; set; }
        public bool MultiSelect { get; set; }
        public DateTimeOffset? DataAtualizacao
        {
            get { return (DateTimeOffset?)GetValue(DataAtualizacaoProperty); }
            set { SetValue(DataAtualizacaoProperty, value); }
        }

        public string TextoAtualizacao
        {
            get { return (string)GetValue(TextoAtualizacaoProperty); }
            set { SetValue(TextoAtualizacaoProperty, value); }
        }

        public Style ButtonStyle
        {
            get { return (Style)GetValue(ButtonStyleProperty); }
            set { SetValue(ButtonStyleProperty, value); }
        }

        public ICommand InfiniteScrollCommand
        {
            get { return (ICommand)GetValue(InfiniteScrollCommandProperty); }
            set { SetValue(InfiniteScrollCommandProperty, value); }
        }

        public ICommand AtualizarCommand
        {
            get { return (ICommand)GetValue(AtualizarCommandProperty); }
            set { SetValue(AtualizarCommandProperty, value); }
        }

        public bool HasSelectedItem
        {
            get { return (bool)GetValue(HasSelectedItemProperty); }
            set { SetValue(HasSelectedItemProperty, value); }
        }

        public ListViewConfirm()
        {
            InitializeComponent();

            searchbar.EntrySearch.PropertyChanged += Searchbar_PropertyChanged;

            listView.ItemTapped += ListView_ItemTapped;
            // Assigning false runs the SearchbarVisible callback, which hides the search bar.
            SearchbarVisible = false;
            btnConfirm.IsVisible = false;
            footerData.IsVisible = false;
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                Margin = new Thickness(64, 0);
                searchbar.Margin = new Thickness(0, 40, 0, 16);
            }
        }

        /// <summary>
        /// Updates the selection state after a tap, then recomputes the button's visibility, the
        /// footer's visibility and HasSelectedItem. In multi-select mode the items must be
        /// MultiSelectItem instances.
        /// </summary>
        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            bool multiSelectado = false;
            if (MultiSelect)
            {
                var item = e.Item as MultiSelectItem;
                var totalSelecionado = (listView.ItemsSource as IEnumerable<MultiSelectItem>).Count(w => w.Selecionado);
                // The count is the projected total after the tap. Example with MaxSelectCount 3
                // and 3 items already selected: tapping an unselected item gives 3+1=4>3, so
                // nothing changes. Tapping a selected item gives 3+0=3, so it is deselected.
                if ((totalSelecionado + (item.Selecionado ? 0 : 1)) <= MaxSelectCount || MaxSelectCount == 0)
                    (e.Item as MultiSelectItem).Selecionado = !(e.Item as MultiSelectItem).Selecionado;
                // Multi-select tracks selection through Selecionado, so the list's own highlight
                // and _selectedItem are cleared.
                listView.SelectedItem = null;
                _selectedItem = null;
                multiSelectado = (listView.ItemsSource as IEnumerable<MultiSelectItem>).Any(w => w.Selecionado);
            }
            else
            {
                // A second tap on the remembered item clears the list's selection, which makes
                // single-select toggle.
                if (_selectedItem == e.Item)
                    listView.SelectedItem = null;
                _selectedItem = listView.SelectedItem;
            }

            // The button shows for a single selection, or when the items source is a
            // MultiSelectItem sequence with at least one item selected.
            btnConfirm.IsVisible = listView.SelectedItem != null || (listView.ItemsSource as IEnumerable<MultiSelectItem>)?.Any(w => w.Selecionado) == true;
            // The footer appears only when there is no selection and either a date or a non-empty
            // text is set.
            footerData.IsVisible = !btnConfirm.IsVisible && (DataAtualizacao.HasValue || !string.IsNullOrEmpty(TextoAtualizacao));

            HasSelectedItem = multiSelectado || _selectedItem != null;
        }

        /// <summary>
        /// The finalizer unsubscribes both handlers and removes every attached list behavior,
        /// including any infinite-scroll behaviors.
        /// </summary>
        ~ListViewConfirm()
        {
            searchbar.EntrySearch.PropertyChanged -= Searchbar_PropertyChanged;
            listView.ItemTapped -= ListView_ItemTapped;
            listView.Behaviors.Clear();
        }

        void Searchbar_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the entry's Text property clear the list's selection.
            if (e.PropertyName == Entry.TextProperty.PropertyName)
            {
                listView.SelectedItem = null;
            }
        }

        /// <summary>
        /// Clears the list selection and hides the button. HasSelectedItem, _selectedItem and the
        /// footer's visibility are not recomputed here.
        /// </summary>
        void OnConfirm(object sender, EventArgs e)
        {
            listView.SelectedItem = null;
            btnConfirm.IsVisible = false;
        }
    }
}
