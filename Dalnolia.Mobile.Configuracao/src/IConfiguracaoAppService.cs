/*
 * Contract returning a sequence of strings from GetMnemonicos and, through GetValorViaObstruida,
 * one string looked up by identificador.
 */
using System.Collections.Generic;
using Realms;
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Configuracao
{
    public interface IConfiguracaoAppService
    {
        IEnumerable<string> GetMnemonicos();

        string GetValorViaObstruida(string identificador);
    }
}
