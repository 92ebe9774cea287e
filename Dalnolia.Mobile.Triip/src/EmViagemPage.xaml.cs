/*
 * Code-behind for a page that runs the view model's chat command when the fabChat view is tapped,
 * and fills stackLinhas with one label per item's Linha once the view model reports DataLoaded as
 * true.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.Triip
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EmViagemPage : BaseContentPage
	{
		EmViagemViewModel ViewModel => BindingContext as EmViagemViewModel;

		public EmViagemPage() : base(false)
		{
			InitializeComponent();

			FabButtonClick();
		}

		void FabButtonClick()
		{
			var tapGestureRecognizer = new TapGestureRecognizer();

			tapGestureRecognizer.Tapped += (sender, e) =>
			{
				if (!fabChat.IsEnabled)
					return;

				// Disabling the view, then re-enabling it after 3 seconds, means taps within that
				// window are dropped, so the command runs at most once per 3 seconds.
				fabChat.IsEnabled = false;

				Device.StartTimer(TimeSpan.FromSeconds(3), () =>
				{
					try
                    {
                        fabChat.IsEnabled = true;
					}
					catch { }

                    // Returning false stops the timer, so it fires only once.
                    return false;
                });

				ViewModel.ChatClickCommand.Execute(null);
            };

			fabChat.GestureRecognizers.Add(tapGestureRecognizer);
        }

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			ViewModel.PropertyChanged += ViewModel_PropertyChanged;
		}

		void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(ViewModel.DataLoaded) && ViewModel.DataLoaded)
			{
				// Unsubscribing first means the labels are built only on the first DataLoaded
				// true, not again on later notifications.
				ViewModel.PropertyChanged -= ViewModel_PropertyChanged;

				foreach (var item in ViewModel.Items)
				{
					var lblLinha = new Label { Text = item.Linha };
					stackLinhas.Children.Add(lblLinha);
				}
			}
		}
	}
}
