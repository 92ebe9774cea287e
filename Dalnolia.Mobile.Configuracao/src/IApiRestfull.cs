/*
 * Refit contract for the server's REST endpoints. Refit generates an implementation in which each
 * method sends one HTTP request to its relative path and deserializes the JSON response into the
 * declared result type. Most methods take the Authorization and X-App-Type header values as
 * parameters, so callers supply them on every call. The two navegador endpoints take only the
 * cnpj.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Refit;

namespace Dalnolia.Mobile.Configuracao
{
    /// <summary>
    /// Applies to every method, so each request is sent with a JSON content type.
    /// </summary>
    [Headers("Content-Type: application/json")]
    public interface IApiRestfull
    {
        [Get("/mobile/opassist/api/v1/Ping")]
        Task<IEnumerable<StatusServerResult>> TestServerAsync([Header("Authorization")]string token, [Header("X-App-Type")] string appType);

        /// <summary>
        /// Methods returning a plain Task read no response body, and Refit throws ApiException when
        /// the status is not a success code.
        /// </summary>
        [Post("/mobile/opassist/api/v1/RegistroGoogle")]
        Task RegisterTokenPushAsync([Header("Authorization")]string token, [Header("X-App-Type")] string appType, [Body]TokenPushRequest tokenPush);

        [Post("/mobile/opassist/api/v1/CadastroDispositivo")]
        Task RegisterDeviceAsync([Header("Authorization")]string token, [Header("X-App-Type")] string appType, [Body]DeviceRegisterRequest deviceRequest);
        
        [Get("/mobile/opassist/api/v1/Configuracao")]
        Task<IEnumerable<ConfiguracaoAppResult>> GetConfiguracaoAppAsync([Header("Authorization")]string token, [Header("X-App-Type")] string appType);

        /// <summary>
        /// Refit matches the cnpj argument to the {cnpj} placeholder by name and puts its value
        /// into the path.
        /// </summary>
        [Get("/mobile/opassist/api/v1/Veiculo/{cnpj}")]
        Task<IEnumerable<VeiculoResult>> GetVeiculosAsync([Header("Authorization")] string token, [Header("X-App-Type")] string appType, string cnpj);

        [Get("/mobile/opassist/api/v1/Motorista/{cnpj}")]
        Task<IEnumerable<MotoristaResult>> GetMotoristasAsync([Header("Authorization")] string token, [Header("X-App-Type")] string appType, string cnpj);

        [Post("/mobile/opassist/api/v1/Registro")]
        Task VincularDeviceAvlAsync([Header("Authorization")] string token, [Header("X-App-Type")] string appType);

        [Post("/mobile/opassist/api/v1/Sessao")]
        Task<UserSessionResponse> CreateUserSessionAsync([Header("Authorization")] string token, [Header("X-App-Type")] string appType, [Body]UserSessionRequest userSessionRequest);

        [Post("/mobile/opassist/api/v1/FimSessao")]
        Task<UserSessionResponse> CloseUserSessionAsync([Header("Authorization")] string token, [Header("X-App-Type")] string appType, [Body]UserSessionRequest userSessionRequest);

        [Get("/navegador/api/Vinculacao/{cnpj}")]
        Task<IEnumerable<VinculacaoResult>> GetVinculacoesAsync(string cnpj);

        [Get("/navegador/api/Vinculacao/{cnpj}/Contingencias")]
        Task<IEnumerable<ContingenciaResult>> GetContingenciaAsync(string cnpj);
    }
}
