/*
 * Drives the activity's toolbar from each Forms page. It finds the toolbar's title text and home
 * icon at construction, copies the view model's Title into the title, and shows or hides the home
 * icon according to the page's StyleId. The toolbar views belong to the activity, so Init
 * re-applies a page's state on attach, on Appearing and on StyleId changes. View-model Title
 * changes update the text directly, and all handlers are removed on detach.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.OpAssist.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Dalnolia.Mobile.Bus.Droid
{
    public class OpAssistPageRenderer : PageRenderer
    {
        private readonly ImageView _homeIcon;
        private readonly TextView _title;
        private Android.App.Activity _activity => Context as Android.App.Activity;
        /// <summary>
        /// Resolved from the container again on every access.
        /// </summary>
        private IHomeSharedService _homeSharedService => IoCContainer.Instance.Resolve<IHomeSharedService>();
        private BaseViewModel ViewModel => Element.BindingContext as BaseViewModel;
        /// <summary>
        /// Cached view-model title, shown by Init and refreshed when the view model raises a Title
        /// change.
        /// </summary>
        private string title;

        public OpAssistPageRenderer(Context context) : base(context)
        {
            // Looked up in the activity's layout, so Context must be that activity and the toolbar
            // must already be inflated.
            _homeIcon = _activity.FindViewById<ImageView>(Resource.Id.toolbar_home_image);
            _title = _activity.FindViewById<TextView>(Resource.Id.toolbar_title);

            // On tablets the title is bold at text size 30 and the home icon is 80 pixels wide
            // with no padding.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                _title.SetTypeface(null, TypefaceStyle.Bold);
                _title.TextSize = 30;
                _homeIcon.LayoutParameters.Width = 80;
                _homeIcon.SetPadding(0, 0, 0, 0);
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);

            // The icon is hidden until Init decides, on attach or appearing. Using ViewModel
            // requires the BindingContext to be a BaseViewModel.
            if (Element == null || e.NewElement == null) return;

            title = ViewModel.Title;
            _homeIcon.Visibility = ViewStates.Gone;
            Element.Appearing += OnAppearing;
            ViewModel.PropertyChanged += OnPropertyChanged;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == "StyleId")
            {
                Init();
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Title")
            {
                title = ViewModel.Title;
                _title.Text = title;
            }
        }

        private void OnAppearing(object sender, EventArgs e)
        {
            Init();
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            Init();
        }

        private void Init()
        {
            _title.Text = title;
            // "ShowHomeIcon" gives a clickable icon, "ShowHomeIconUnclickable" shows it with no
            // handler, and any other StyleId hides it.
            if (Element.StyleId == "ShowHomeIcon" || Element.StyleId == "ShowHomeIconUnclickable")
            {
                _homeIcon.Visibility = ViewStates.Visible;
                // Removing before adding keeps at most one Home_Click subscription however often
                // Init runs.
                _homeIcon.Click -= Home_Click;

                if (Element.StyleId == "ShowHomeIcon")
                {
                    _homeIcon.Click += Home_Click;
                }
            }
            else
            {
                _homeIcon.Visibility = ViewStates.Gone;
                _homeIcon.Click -= Home_Click;
            }
        }

        protected override void OnDetachedFromWindow()
        {
            _homeIcon.Click -= Home_Click;
            Element.Appearing -= OnAppearing;
            ViewModel.PropertyChanged -= OnPropertyChanged;
            base.OnDetachedFromWindow();
        }

        private async void Home_Click(object sender, EventArgs e)
        {
            await _homeSharedService.OpenHomeOpAssistAsync();
            // After a tap the handler is removed, so further taps do nothing until Init runs
            // again.
            _homeIcon.Click -= Home_Click;
        }
    }
}
