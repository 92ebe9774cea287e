/*
 * Clears the stored last view model type when a user session ends, by writing null under a fixed
 * key in the injected local storage; AtualizacoesViewModel calls it while shutting down a session.
 */
using Dalnolia.Mobile.Plugin;

namespace Dalnolia.Mobile.Configuracao
{
    internal class AtualizacoesService : IAtualizacoesService
    {
        public const string LastViewModelType = "global_last_viewmodel_type";

        private readonly ILocalStorageService _localStorageService;

        public AtualizacoesService(ILocalStorageService localStorageService)
        {
            _localStorageService = localStorageService;
        }

        public void SessionEnded()
        {
            _localStorageService[LastViewModelType] = null;
        }
    }
}
