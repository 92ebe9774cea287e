/*
 * Builds the menu entries for the current session. It picks one of two fixed layouts by
 * application type and enables each entry once the session has reached the step before it. The
 * list is rebuilt on every call, so it follows the session's latest state.
 */
namespace Dalnolia.Mobile.Triip
{
    using System.Collections.Generic;

    public class MenuService : IMenuService
    {
        private readonly ISessionService _sessionService;

        public MenuService(ISessionService sessionService) => _sessionService = sessionService;

        public IEnumerable<MenuWrapper> Get()
        {
            // Any application type other than Bus gets the shorter list, not only Fretamento.
            if(_sessionService.TipoAplicacao != TipoAplicacao.Bus)
                return GetMenuFretamento();

            return GetMenuBus();
        }

        /// <summary>
        /// Enablement relies on SessionState's declared order: at SelecaoDestino, Linha, Destino
        /// and Tipo are enabled while Horário and Resumo stay disabled.
        /// </summary>
        private IEnumerable<MenuWrapper> GetMenuBus() =>
            new List<MenuWrapper>
            {
                MenuWrapper.Create(MenuType.Linha, "Linha", true),
                MenuWrapper.Create(MenuType.Destino, "Destino", _sessionService.SessionState >= SessionState.SelecaoLinha),
                MenuWrapper.Create(MenuType.TipoViagem, "Tipo", _sessionService.SessionState >= SessionState.SelecaoDestino),
                MenuWrapper.Create(MenuType.Horario, "Horário", _sessionService.SessionState >= SessionState.SelecaoTipoViagem),
                MenuWrapper.Create(MenuType.Resumo, "Resumo", _sessionService.SessionState >= SessionState.SelecaoHorario)
            };

        private IEnumerable<MenuWrapper> GetMenuFretamento() =>
            new List<MenuWrapper>
            {
                MenuWrapper.Create(MenuType.CodigoAutorizacao, "Linha", true),
                MenuWrapper.Create(MenuType.Destino, "Destino", _sessionService.SessionState >= SessionState.SelecaoLinha),
                MenuWrapper.Create(MenuType.Resumo, "Resumo", _sessionService.SessionState >= SessionState.SelecaoHorario)
            };
    }
}
