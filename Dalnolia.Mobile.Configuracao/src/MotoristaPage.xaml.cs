/*
 * Code-behind for the driver page. On desktop the update-date footer gets a 64-unit horizontal
 * margin, and ScrollOnFocus pairs the matrícula field with the validate button and the CPF field
 * with the confirm button.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Configuracao
{
    public partial class MotoristaPage : ContentPage
    {
        public MotoristaPage()
        {
            InitializeComponent();

            if (Device.Idiom == TargetIdiom.Desktop)
            {
                footerDataAtualizacao.Margin = new Thickness(64, 0);
            }

            this.ScrollOnFocus(scroll, matricula, validar);
            this.ScrollOnFocus(scroll, cpf, btnConfirm);
        }
    }
}
