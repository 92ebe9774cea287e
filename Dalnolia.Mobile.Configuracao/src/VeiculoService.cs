/*
 * Returns one page of ten stored vehicles whose Identificador or Placa contains the filter,
 * converted to VeiculoWrapper.
 */
using Dalnolia.Mobile.Configuracao;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Services;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalnolia.Mobile.Configuracao
{
    public class VeiculoService : BaseService, IVeiculoService
    {
        public IEnumerable<VeiculoWrapper> Get(string filter, int page)
        {
            // A null filter becomes empty, which every value contains, so all vehicles match.
            // Upper-casing means matches rely on the stored values being upper case.
            filter = filter?.ToUpper() ?? string.Empty;
            using (var realm = GetRealmInstance())
            {
                // Page is 1-based, so page 3 skips 20 and returns items 21–30. ToList materializes
                // the results before the realm is disposed.
                return realm.All<Veiculo>().Where(w => w.Identificador.Contains(filter) || w.Placa.Contains(filter))
                                   .AsEnumerable().Skip((page - 1) * 10).Take(10).Select(s => s.GetVeiculo<VeiculoWrapper>())
                                   .ToList();
            }
        }
    }
}
