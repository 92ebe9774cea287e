/*
 * Answers questions about the applications configured for the operation held in the user session.
 * Each call opens its own Realm instance and finds the ConfiguracaoApp whose IdOperacao equals the
 * session's IdOperacao converted to a short. It then reads that record's Aplicacoes. Nothing is
 * cached between calls.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalnolia.Mobile.Configuracao
{
    public class ConfiguracaoAppService : BaseService, IConfiguracaoAppService
    {
        readonly IOpAssistUserSessionService _userSessionService;

        public ConfiguracaoAppService(IOpAssistUserSessionService userSessionService)
        {
            _userSessionService = userSessionService;
        }

        public IEnumerable<string> GetMnemonicos()
        {
            using (var realm = base.GetRealmInstance())
            {
                // IdOperacao must be a value Convert.ToInt16 accepts; otherwise the call throws
                // before any lookup.
                var codigoOperacao = Convert.ToInt16(_userSessionService.IdOperacao);

                var aplicacoes = realm.All<ConfiguracaoApp>()
                    .FirstOrDefault(w => w.IdOperacao == codigoOperacao)
                    .Aplicacoes
                    .AsEnumerable();

                // ToList copies the identifiers while the Realm is still open, because the
                // instance is disposed when the using block ends.
                return aplicacoes.Select(s => s.Identificador).ToList();
            }
        }

        public string GetValorViaObstruida(string identificador)
        {
            using (var realm = base.GetRealmInstance())
            {
                var codigoOperacao = Convert.ToInt16(_userSessionService.IdOperacao);

                // The value returned is the one from the application's first Configuracoes entry,
                // whatever its Key, so the result depends on stored order. An application with no
                // entries also yields null.
                var flagAplicacao = realm.All<ConfiguracaoApp>()
                    .FirstOrDefault(w => w.IdOperacao == codigoOperacao)
                    .Aplicacoes
                    .FirstOrDefault(w => w.Identificador == identificador);

                // Returns null when no application matches the identifier.
                return flagAplicacao?.Configuracoes.FirstOrDefault()?.Value;
            }
        }
    }
}
