/*
 * Shows a footer label with the last update time and runs a refresh command when the view is
 * tapped. Setting Data rewrites the label text, while LabelText writes the same label directly
 * until the next Data change. Assigning AtualizarCommand attaches a tap handler. That handler uses
 * the shared _isEnabled flag to ignore further taps for three seconds after each run.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.OpAssist.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FooterDataUltimaAtualizacao : ContentView
    {
        /// <summary>
        /// The callback clears the label first, so a null value leaves it empty. A non-null value
        /// is converted to local time and shown as day/month and 24-hour hour:minute.
        /// </summary>
        public static readonly BindableProperty DataProperty = BindableProperty.Create(
                                            nameof(Data), typeof(DateTimeOffset?),
                                            typeof(FooterDataUltimaAtualizacao),
                                            propertyChanged: (binding, oldValue, newValue) =>
                                            {
                                                var control = binding as FooterDataUltimaAtualizacao;
                                                if (control != null)
                                                {
                                                    control.lblDescricao.Text = string.Empty;
                                                    if (newValue is DateTimeOffset date)
                                                    {
                                                        control.lblDescricao.Text = $"Atualizado em {date.ToLocalTime().ToString("dd/MM")}, às {date.ToLocalTime().ToString("HH:mm")}";
                                                    }
                                                }
                                            }, defaultValue: default(DateTimeOffset?));

        /// <summary>
        /// Each change of this property goes through OnItemTappedChanged, which wires the tap
        /// gesture.
        /// </summary>
        public static readonly BindableProperty AtualizarCommandProperty = BindableProperty.Create(
                            propertyName: nameof(AtualizarCommand),
                            returnType: typeof(System.Windows.Input.ICommand),
                            declaringType: typeof(FooterDataUltimaAtualizacao),
                            propertyChanged: OnItemTappedChanged);

        public DateTimeOffset? Data
        {
            get { return (DateTimeOffset?)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        /// <summary>
        /// Writes the label without touching Data, so any later Data change replaces this text.
        /// </summary>
        public string LabelText
        {
            get { return lblDescricao.Text; }
            set
            {
                lblDescricao.Text = value;
            }
        }

        public System.Windows.Input.ICommand AtualizarCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(AtualizarCommandProperty); }
            set { SetValue(AtualizarCommandProperty, value); }
        }

        /// <summary>
        /// Tap throttle flag: the tap handler clears it and the timer sets it again.
        /// </summary>
        private bool _isEnabled = true;
        public FooterDataUltimaAtualizacao()
        {
            InitializeComponent();
        }

        private static void OnItemTappedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as FooterDataUltimaAtualizacao;
            if (control != null)
            {
                var tapGestureRecognizer = new TapGestureRecognizer();
                // The handler reads AtualizarCommand when the tap happens, not newValue, so it
                // runs whichever command is current.
                tapGestureRecognizer.Tapped += (sender, e) =>
                {
                    if (!control._isEnabled)
                    {
                        return;
                    }

                    // The flag is cleared before Execute, so taps during the next three seconds
                    // return early. A null command is skipped by the null-conditional call.
                    control._isEnabled = false;
                    control?.AtualizarCommand?.Execute(null);
                    // Returning false makes the timer fire once, re-enabling taps after three
                    // seconds.
                    Device.StartTimer(TimeSpan.FromSeconds(3), () =>
                    {
                        try
                        {
                            control._isEnabled = true;
                        }
                        catch { }
                        return false;
                    });
                };
                control.GestureRecognizers.Add(tapGestureRecognizer);
            }
        }
    }
}
