/*
 * Builds operation choices from the ConfiguracaoApp records in Realm and stores the chosen one in
 * the user session. Both query methods map a record to an OperacaoWrapper the same way. The Cnpj
 * comes from the first configuration with key CNE across all of the record's applications, or is
 * empty when there is none. Results are materialized with ToList before the Realm instance is
 * disposed.
 */
using System.Collections.Generic;
using System.Linq;
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;

namespace Dalnolia.Mobile.Configuracao
{
    public class OperacaoService : BaseService, IOperacaoService
    {
        private readonly IOpAssistUserSessionService _userSessionService;

        public OperacaoService(IOpAssistUserSessionService userSessionService)
        {
            _userSessionService = userSessionService;
        }

        public IEnumerable<OperacaoWrapper> Get()
        {
            using (var realm = GetRealmInstance())
            {
                // The first ToList loads every record before mapping, and the final ToList builds
                // all wrappers while the realm is still open.
                return realm.All<ConfiguracaoApp>().ToList()
                    .Select(s => new OperacaoWrapper
                    {
                        Descricao = s.Descricao,
                        Id = s.IdOperacao,
                        Cnpj = s.Aplicacoes?.AsEnumerable()?
                        .SelectMany(ap => ap.Configuracoes)?.AsEnumerable()?
                        .FirstOrDefault(f => f.Key == "CNE")?.Value ?? string.Empty
                    }).ToList();
            }
        }

        public IEnumerable<OperacaoWrapper> GetOperacoesVinculacao(IEnumerable<VinculacaoWrapper> vinculacoes)
        {

            using (var realm = GetRealmInstance())
            {
                List<ConfiguracaoApp> configuracoesVinculacao = new List<ConfiguracaoApp>();

                // Runs one query per vinculação. Those whose CodigoOperacao matches no record are
                // skipped, and repeated codes produce repeated operations in input order.
                foreach (var vinculacao in vinculacoes)
                {
                    var configuracao = realm.All<ConfiguracaoApp>().FirstOrDefault(c => c.IdOperacao == vinculacao.CodigoOperacao);

                    if (configuracao != null)
                    {
                        configuracoesVinculacao.Add(configuracao);
                    }
                }

                return configuracoesVinculacao
                    .Select(s => new OperacaoWrapper
                    {
                        Descricao = s.Descricao,
                        Id = s.IdOperacao,
                        Cnpj = s.Aplicacoes?.AsEnumerable()?
                        .SelectMany(ap => ap.Configuracoes)?.AsEnumerable()?
                        .FirstOrDefault(f => f.Key == "CNE")?.Value ?? string.Empty

                    }).ToList();
            }
        }


        public void SetCurrent(int id, string cnpj)
        {
            // The session keeps the operation id as text, so 12 becomes "12".
            _userSessionService.SetOperacao(id.ToString(), cnpj);
        }
    }
}
