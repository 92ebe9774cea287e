using System.Collections.Generic;
using Dalnolia.Mobile.LocalStorage;
using Realms;
using Dalnolia.Mobile.Chat;
using Dalnolia.Mobile.Connectivity;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Extension;

namespace Dalnolia.Mobile.Configuracao
{
    /// <summary>
    /// Reads stored application settings: the mnemonic list and a value looked up by identifier.
    /// </summary>
    public interface IConfiguracaoAppService
    {
        IEnumerable<string> GetMnemonicos();

        string GetValorViaObstruida(string identificador);
    }
}
