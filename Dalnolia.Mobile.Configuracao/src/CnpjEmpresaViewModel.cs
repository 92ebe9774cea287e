/*
 * Collects the company CNPJ, typed or scanned, and stores it once it passes the check-digit test
 * and the device is online, then moves to the initial configuration screen. Scanning works as on
 * the address screen: results arrive through MessagingCenter and confirmation is posted to the
 * main thread.
 */
#pragma warning disable CA1062 
#pragma warning disable CA1303 

using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Plugin;
using Dalnolia.Mobile.Services;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Configuracao
{
    public class CnpjEmpresaViewModel : ConfiguracaoBaseViewModel
    {

        private string _cnpj = string.Empty;
        public string Cnpj
        {
            get => _cnpj;
            set => SetProperty(ref _cnpj, value);
        }

        public ICommand LerQrCodeCommand { get; }

        public CnpjEmpresaViewModel(INavigationService navigationService,
                                    IConnectivityService connectivityService,
                                    IDialogService dialogService,
                                    ISessionService userSessionService) : base(navigationService, connectivityService, dialogService, userSessionService)
        {
            LerQrCodeCommand = new Command(async () => await ExecuteLerQrCodeCommand());

            MessagingCenter.Subscribe<ILerQrCodeComplete>(this, nameof(ILerQrCodeComplete), LerQrCodeComplete);
        }

        protected override async Task ExecuteConfirmClickCommand()
        {
            // The format check runs before the connectivity check, so an invalid number gets its
            // own alert even when offline.
            if (!IsValidCnpj())
            {
                await ShowAlert(ConfiguracaoResource.CnpjInvalid);
                return;
            }

            if (!_connectivityService.IsConnected)
            {
                await ShowAlert(ConfiguracaoResource.InternetConnectionError);
                return;
            }

            // Unsubscribing only after both checks pass keeps the screen listening for another
            // scan after a failed attempt.
            MessagingCenter.Unsubscribe<ILerQrCodeComplete>(this, nameof(ILerQrCodeComplete));

            _userSessionService.SetCnpjEmpresa(Cnpj);
            
            await _navigationService.NavigateAndClearBackStackAsync<ConfigInicialViewModel>();
        }

        private async Task ExecuteLerQrCodeCommand()
        {
            await _navigationService.OpenModalAsync<LerQrCodeViewModel>();
        }

        private void LerQrCodeComplete(ILerQrCodeComplete sender)
        {
            Cnpj = sender.Value;
            // A scanned value is confirmed at once, so an invalid code shows the alert without an
            // extra tap.
            Device.BeginInvokeOnMainThread(async () => { await ExecuteConfirmClickCommand(); });
        }

        /// <summary>
        /// Strips punctuation after trimming, so "11.222.333/0001-81" becomes "11222333000181"; any
        /// other character is kept and fails the digit test later.
        /// </summary>
        private string GetCnpj()
        {
            return Cnpj.Trim().Replace(".", "")
                .Replace("-", "")
                .Replace("/", "");
        }

        private bool IsValidCnpj()
        {
            int[] multiplicador1 = { 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };
            int[] multiplicador2 = { 6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };
            var cnpjAuxiliar = GetCnpj();
            // Exactly fourteen digits are required after cleanup; a letter or inner space left
            // over fails here.
            if (cnpjAuxiliar.Length != 14 || !cnpjAuxiliar.All(char.IsDigit))
            {
                return false;
            }

            var tempCnpj = cnpjAuxiliar.Substring(0, 12);
            var soma = 0;

            // First check digit: the first twelve digits are weighted and summed; for 112223330001
            // the sum is 102.
            for (var i = 0; i < 12; i++)
            {
                soma += int.Parse(tempCnpj[i].ToString()) * multiplicador1[i];
            }

            var resto = 0;
            resto = soma % 11;
            // Remainders 0 and 1 give digit 0 and others give 11 minus the remainder, so the digit
            // is always 0 to 9; 102 % 11 is 3, which gives 8.
            if (resto < 2)
            {
                resto = 0;
            }
            else
            {
                resto = 11 - resto;
            }

            var digito = resto.ToString();
            tempCnpj = tempCnpj + digito;
            soma = 0;
            // The second check digit weights the first twelve digits plus the computed one; for
            // 1122233300018 the sum is 120, the remainder 10 and the digit 1.
            for (var i = 0; i < 13; i++)
            {
                soma += int.Parse(tempCnpj[i].ToString()) * multiplicador2[i];
            }

            resto = soma % 11;
            if (resto < 2)
            {
                resto = 0;
            }
            else
            {
                resto = 11 - resto;
            }

            digito += resto.ToString();
            // Both computed digits are compared with the last two characters, so the example
            // passes only if it ends in "81".
            return cnpjAuxiliar.EndsWith(digito);
        }
    }
}
