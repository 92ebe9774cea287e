/*
 * Searchable ticket list that works in boarding or disembarking mode. InitializeAsync(object)
 * reads the mode from ListaBilhetesParameters, then opens a loading indicator before the base
 * load. The base load pulls tickets from the service through GetDataAsync, and OnDataLoadedAsync
 * closes the indicator. An item click boards or disembarks every selected ticket, records their
 * ids, broadcasts a MessagingCenter message and navigates back. When a non-empty filter matches
 * nothing, manual entry is offered using the filter text.
 */
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.Extensions;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Triip
{
    /// <summary>
    /// Navigation payload that picks whether the list boards or disembarks passengers.
    /// </summary>
    public class ListaBilhetesParameters
    {
        public TipoBilhete TipoBilhete { get; }

        public ListaBilhetesParameters(TipoBilhete tipoBilhete)
        {
            TipoBilhete = tipoBilhete;
        }
    }

    public class ListaBilhetesViewModel : BaseListSearchViewModel<BilheteWrapper>, IEmbarqueDesembarque
    {
        /// <summary>
        /// Ids processed by the last item click; null until the first click.
        /// </summary>
        public string[] Bilhetes { get; private set; }

        public bool InserirManualmente
        {
            get { return _inserirManualmente; }
            set { SetProperty(ref _inserirManualmente, value); }
        }

        private bool _inserirManualmente;

        /// <summary>
        /// True only once loading finished with no items. It has no backing field, so change
        /// notification is raised by hand after filtering and after loading.
        /// </summary>
        public bool SemBilhetes => DataLoaded && !Items.Any();

        public TipoBilhete TipoBilhete { get; private set; }

        private readonly IBilheteService _bilheteService;
        private readonly INavigationService _navigationService;
        private readonly IUserInteractionService _userInteractionService;

        public override string SearchPlaceholder => Resource.PlaceHolderBilhetes;

        public AnttTipoEntrada TipoEntrada { get; private set; }

        public ICommand InserirManualmenteCommand { get; }
        
        public ListaBilhetesViewModel(IBilheteService bilheteService, INavigationService navigationService, IUserInteractionService userInteractionService)
            : base(Resource.BilhetesTitle)
        {
            _bilheteService = bilheteService;
            _navigationService = navigationService;
            _userInteractionService = userInteractionService;

            InserirManualmenteCommand = new Command(async () => await ExecuteInserirManualmenteCommand());
        }

        private async Task ExecuteInserirManualmenteCommand()
        {
            await _navigationService.NavigateToAsync<InserirBilheteViewModel>(new InserirBilheteParameters(TextFilter));
        }
        
        public override async Task InitializeAsync(object navigationData)
        {
            // The as cast yields null for any other payload, and the next line then throws a
            // NullReferenceException, so callers must pass ListaBilhetesParameters.
            var parameter = navigationData as ListaBilhetesParameters;

            TipoBilhete = parameter.TipoBilhete;
            RaisePropertyChanged(nameof(TipoBilhete));

            // Only disembark mode replaces the title; boarding keeps the title given to the base
            // constructor.
            if (TipoBilhete == TipoBilhete.Desembarque)
            {
                Title = Resource.EmbarcadosTitle;
            }

            await InitializeAsync();
        }

        public override async Task InitializeAsync()
        {
            // This indicator is closed in OnDataLoadedAsync, so those two steps have to stay
            // paired.
            await _userInteractionService.OpenLoadingAsync(Resource.CarregandoDados);
            await base.InitializeAsync();
        }

        protected override async Task ExecuteItemClickCommand(BilheteWrapper item)
        {
            // The clicked item is not used itself; the ids come from every item marked
            // Selecionado, and the array can be empty.
            var ids = Items.Where(w => w.Selecionado).Select(s => s.Id).ToArray();

            // Any other TipoBilhete value skips the service call but still records the ids and
            // sends the message.
            switch (TipoBilhete)
            {
                case TipoBilhete.Embarque:
                    _bilheteService.EmbarcarPassageiro(ids);
                    break;
                case TipoBilhete.Desembarque:
                    _bilheteService.DesembarcarPassageiro(ids);
                    break;
            }

            TipoEntrada = AnttTipoEntrada.SelecaoLista;

            Bilhetes = ids;

            // The message is sent after TipoEntrada and Bilhetes are set, so a listener receiving
            // this view model sees the current values.
            MessagingCenter.Send<IEmbarqueDesembarque>(this, "embarque_desembarque_passageiro");
            await _navigationService.NavigateBackAsync();
        }

        protected override IEnumerable<BilheteWrapper> OnFilterItems(IEnumerable<BilheteWrapper> list)
        {
            // An item matches when Codigo or Nome matches TextFilter through IgnoreCase, and a
            // null field counts as no match. The results are sorted by Nome.
            var returnList = list.Where(w => (w.Codigo?.IgnoreCase(TextFilter) ?? false) || (w.Nome?.IgnoreCase(TextFilter) ?? false)).OrderBy(o => o?.Nome);

            // Manual entry is offered only when the filter is non-empty and nothing matches;
            // clearing the filter turns it off again.
            InserirManualmente = !returnList.Any() && !string.IsNullOrEmpty(TextFilter);

            RaisePropertyChanged(nameof(SemBilhetes));

            return returnList;
        }

        protected override async Task<IEnumerable<BilheteWrapper>> GetDataAsync()
        {
            // The service call runs synchronously, and the async method just returns its result.
            return _bilheteService.GetBilhetes(TipoBilhete);
        }

        protected override async Task OnDataLoadedAsync()
        {
            await base.OnDataLoadedAsync();

            RaisePropertyChanged(nameof(SemBilhetes));
            await _userInteractionService.CloseLoadingAsync();
        }
    }
}
