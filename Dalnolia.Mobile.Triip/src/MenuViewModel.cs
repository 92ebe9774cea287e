/*
 * Shows the menu service's entries as a list. When one is tapped, its menu type is mapped to the
 * page model to open, and the code navigates back and then on to that page with the back stack
 * cleared. Application type and trip type are read from the session once, at construction, so the
 * Horário and Resumo choices follow the session as it was when the menu was built.
 */
namespace Dalnolia.Mobile.Triip
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Dalnolia.Mobile.Base;
    using Dalnolia.Mobile.OpAssist.Shared;
    using Dalnolia.Mobile.Services;

    public class MenuViewModel : BaseListViewModel<MenuWrapper>
    {
        private readonly INavigationService _navigationService;
        private readonly IMenuService _menuService;
        private string _tipoViagem;
        private TipoAplicacao _tipoAplicacao;

        public string Nome { get; }
        public string Matricula { get; }

        public MenuViewModel(
            INavigationService navigationService,
            ISessionService sessionService,
            IMenuService menuService)
            : base(Resource.MenuTitle)
        {
            _navigationService = navigationService;
            _menuService = menuService;
            _tipoAplicacao = sessionService.TipoAplicacao;
            _tipoViagem = sessionService.TipoViagem;
            Nome = sessionService?.Motorista?.Nome;
            Matricula = sessionService?.Motorista?.Matricula;
        }

        /// <summary>
        /// Returns the service's list as is; the method has no await, so it finishes synchronously.
        /// </summary>
        protected override async Task<IEnumerable<MenuWrapper>> GetDataAsync() =>
            _menuService.Get();

        protected override async Task ExecuteItemClickCommand(MenuWrapper item)
        {
            Type type = null;

            switch (item.MenuType)
            {
                case MenuType.CodigoAutorizacao:
                    type = typeof(CodigoAutorizacaoViewModel);
                    break;

                case MenuType.Linha:
                    type = typeof(LinhaViewModel);
                    break;

                case MenuType.Destino:
                    type = typeof(DestinoViewModel);
                    break;

                case MenuType.TipoViagem:
                    type = typeof(TipoViagemViewModel);
                    break;

                case MenuType.Horario:
                    // The stored trip type chooses between the scheduled and the extra timetable
                    // page.
                    if (TipoViagemWrapper.IsViagemRegular(_tipoViagem))
                        type = typeof(HorarioProgramadoViewModel);
                    else
                        type = typeof(HorarioExtraViewModel);
                    break;

                case MenuType.Resumo:
                    // Only Bus and Fretamento are mapped; any other application type leaves type
                    // null.
                    switch (_tipoAplicacao)
                    {
                        case TipoAplicacao.Bus:
                            type = typeof(ResumoBusViewModel);
                            break;

                        case TipoAplicacao.Fretamento:
                            type = typeof(ResumoFretamentoViewModel);
                            break;
                    }
                    break;
            }

            // Going back comes first, then the chosen page opens with the back stack cleared; each
            // await finishes before the next call starts.
            await _navigationService.NavigateBackAsync();
            await _navigationService.NavigateAndClearBackStackAsync(type, null);
        }
    }
}
