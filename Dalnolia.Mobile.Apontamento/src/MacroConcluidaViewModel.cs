/*
 * Backs the screen shown once a macro has ended, exposing whether it ended corrupted and whether
 * an update has arrived. The corrupted flag comes from the navigation parameter in
 * InitializeAsync, while the updated flag is set by a one-time messaging subscription made in the
 * constructor. NovaMacroCommand starts over on ApontamentoViewModel with a cleared back stack.
 */
using Dalnolia.Mobile.Base;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalnolia.Mobile.Services;
using Xamarin.Forms;
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Apontamento
{
    public class MacroConcluidaViewModel : BaseViewModel
    {
        #region Private Fields

        private readonly INavigationService _navigationService;

        private bool _macroCorrompida;
        private bool _macroAtualizada;


        #endregion

        #region Properties
        public ICommand NovaMacroCommand { get; }

        public bool MacroCorrompida
        {
            get => _macroCorrompida;
            private set => SetProperty(ref _macroCorrompida, value);
        }

        public bool MacroAtualizada
        {
            get => _macroAtualizada;
            private set => SetProperty(ref _macroAtualizada, value);
        }

        #endregion


        #region Ctor

        public MacroConcluidaViewModel(INavigationService navigationService)
           : base(Resource.ApontamentosTitle)
        {
            _navigationService = navigationService;

            NovaMacroCommand = new Command(async () => await ExecuteNovaMacroCommand());

            MessagingCenter.Subscribe<IStatusMacro>(this, "macro_atualizada", (sender) =>
            {
                // Unsubscribing inside the handler means only the first macro_atualizada message
                // from an IStatusMacro sender sets MacroAtualizada. Later messages are ignored
                // unless a new instance subscribes again.
                MessagingCenter.Unsubscribe<IStatusMacro>(this, "macro_atualizada");
                MacroAtualizada = true;
            });
        }
        #endregion

        #region Public Methods

        public override async Task InitializeAsync(object navigationData)
        {
            // navigationData must be a MacroFinalizadaParameter. With null or any other type, the
            // as-cast yields null and reading IsMacroCorrompida throws.
            MacroCorrompida = (navigationData as MacroFinalizadaParameter).IsMacroCorrompida;
            await base.InitializeAsync(navigationData);
        }

        #endregion

        #region Private Methods

        private async Task ExecuteNovaMacroCommand()
        {
            await _navigationService.NavigateAndClearBackStackAsync<ApontamentoViewModel>();
        }
        #endregion

    }
}
