/*
 * Describes the HTTP API as a Refit interface, which Refit implements at runtime by turning each
 * method into a request on the route in its attribute. Every call takes the Authorization token as
 * a header argument. The interface-level header declares JSON for every request.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Refit;

namespace Dalnolia.Mobile.Apontamento
{
    [Headers("Content-Type: application/json")]
    public interface IApiRestfull
    {
        [Get("/mobile/macro/api/v1/Arvore/")]
        Task<IEnumerable<ArvoreMacroResult>> GetArvoreMacroAsync([Header("Authorization")] string token,
            [Header("X-App-Type")] string appType);

        /// <summary>
        /// The {operacao} placeholder is filled from the int parameter of the same name.
        /// </summary>
        [Get("/mobile/macro/api/v1/Arvore/{operacao}")]
        Task<ArvoreMacroResult> GetArvoreMacroOperacaoAsync(int operacao, [Header("Authorization")] string token,
            [Header("X-App-Type")] string appType);

        [Post("/mobile/macro/api/v1/Apontamento")]
        Task PostApontamentoAsync([Header("Authorization")] string token, [Header("X-App-Type")] string appType, 
            [Body] ApontamentoRequest apontamento);

        /// <summary>
        /// This parameter has no [Body] attribute, unlike the Apontamento post, and relies on Refit
        /// treating an unattributed complex parameter of a POST as the body.
        /// </summary>
        [Post("/mobile/macro/api/v1/Baixa/EnvioBaixa")]
        Task PostApontamentosBaixaAsync([Header("Authorization")] string token,
            [Header("X-App-Type")] string appType, BaixaApontamentosRequest baixaApontamentosRequest);

        /// <summary>
        /// This is the only call without an X-App-Type header, and it returns a deserialized
        /// ConsultaMacroResult.
        /// </summary>
        [Post("/mobile/macro/api/v1/Consulta")]
        Task<ConsultaMacroResult> PostConsultaApontamentoAsync([Header("Authorization")] string token,
            [Body] ApontamentoRequest apontamento);
    }
}
