/*
 * Contract for server setup steps: checking connectivity, registering the push token and the
 * device, linking the device to an operation, loading configurations, vehicles, drivers and
 * vinculacoes, and querying what was loaded. Callers await the Task-returning methods to observe
 * failures. PossuiChat, PossuiNavegador, EfetuarDownloadMacro and VincularDeviceAvl answer
 * synchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalnolia.Mobile.OpAssist.Shared;
using Newtonsoft.Json;
using Realms;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Configuracao
{
    public interface IConfiguracaoService
    {
        Task<IEnumerable<StatusServerResult>> CheckServerCommunicationAsync();

        Task RegisterTokenPushOnServer();

        Task RegisterDeviceOnServer();

        Task EfetuarVinculoDeviceAvl(int operacaoId);

        Task LoadConfiguracoesFromServer();
        Task LoadVeiculosFromServer();
        Task LoadMotoristasFromServer();
        Task LoadVinculacoesFromServer();

        Task<bool> HasConfiguracoesDisponiveis();

        Task<IEnumerable<ConfiguracaoAppWrapper>> GetConfiguracoesDisponiveis();

        Task<IEnumerable<KeyValueParameter<int, string>>> GetOperacaoCnpj();

        bool PossuiChat();

        bool PossuiNavegador();

        bool EfetuarDownloadMacro();

        bool VincularDeviceAvl(int operacaoId);
    }
}
