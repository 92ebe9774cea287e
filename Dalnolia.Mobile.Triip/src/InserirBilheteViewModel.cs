/*
 * Lets the user enter a ticket number and board it. InitializeAsync seeds NumeroBilhete with the
 * digits of an incoming InserirBilheteParameters, and GetDataAsync supplies a list of wrappers to
 * choose from. ConfirmClickCommand then sends the number, with the chosen or default service, to
 * the ticket service. On success the result is published through MessagingCenter with this view
 * model as the IEmbarqueDesembarque sender, and navigation goes back twice.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.Services;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Triip
{
    public class InserirBilheteViewModel : BaseListViewModel<InserirBilheteWrapper>, IEmbarqueDesembarque
    {

        private readonly INavigationService _navigationService;
        private readonly IBilheteService _bilheteService;
        private readonly ISessionService _sessionService;
        private readonly IDialogService _dialogService;

        #region BidingProperties

        private string _numeroBilhete;

        public string NumeroBilhete
        {
            get { return _numeroBilhete; }
            set { SetProperty(ref _numeroBilhete, value); }
        }

        #endregion

        public ICommand ConfirmClickCommand { get; }

        public string[] Bilhetes { get; private set; }

        public TipoBilhete TipoBilhete => TipoBilhete.Embarque;

        public AnttTipoEntrada TipoEntrada => AnttTipoEntrada.InsercaoManual;

        #region Constructor

        public InserirBilheteViewModel(INavigationService navigationService, IBilheteService bilheteService, ISessionService sessionService, IDialogService dialogService) : base(Resource.InserirBilheteTitle)
        {
            _navigationService = navigationService;
            _bilheteService = bilheteService;
            _sessionService = sessionService;
            _dialogService = dialogService;

            // The command parameter is the tapped wrapper; when it is null, the session's first
            // service code is used instead.
            ConfirmClickCommand = new Command<InserirBilheteWrapper>(async (item) => await ExecuteConfirmClickCommand(item));
        }

        #endregion

        private async Task ExecuteConfirmClickCommand(InserirBilheteWrapper item)
        {
            // Item1 holds the accepted ticket and Item2 the refusal message; FirstOrDefault gives
            // null when the session has no service codes.
            var bilhete = _bilheteService.EmbarcarPassagemBilhete(NumeroBilhete, item?.Servico ?? _sessionService.ServicosCodigo.FirstOrDefault());
            // A refused ticket (already boarded, invalid data) is shown and the screen stays.
            if (bilhete.Item1 == null)
            {
                await _dialogService.AlertAsync(Resource.DefaultAlertTitle, bilhete.Item2, Resource.DefaultGoBack);
                return;
            }
            // Set before sending, so any subscriber handed this instance as sender already sees
            // the new ticket.
            Bilhetes = new[] { bilhete.Item1 };

            MessagingCenter.Send<IEmbarqueDesembarque>(this, "embarque_desembarque_passageiro");
            await _navigationService.NavigateBackAsync();
            await _navigationService.NavigateBackAsync();
        }

        public override async Task InitializeAsync(object navigationData)
        {
            var parameters = navigationData as InserirBilheteParameters;
            // Keeps digits only, so "12-345 6" becomes "123456"; with no parameters the number is
            // empty.
            NumeroBilhete = Regex.Replace(parameters?.Bilhete ?? string.Empty, "[^\\d]", string.Empty);

            await base.InitializeAsync();
        }


        protected override async Task<IEnumerable<InserirBilheteWrapper>> GetDataAsync()
        {
            var itens = _bilheteService.GetInserirBilhete();
            // One option or none returns null instead of a list, leaving nothing to choose from.
            if (itens.Count() > 1)
            {
                return itens;
            }
            return null;
        }
    }
}
