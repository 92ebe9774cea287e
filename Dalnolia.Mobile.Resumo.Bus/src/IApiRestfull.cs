/*
 * Declares the Resumo API endpoints, which Refit turns into an HTTP client at runtime. Every call
 * sends the interface-level JSON content type and takes the access token as the Authorization
 * header value. The vehicle identifier fills the {veiculo} path segment.
 */
using Refit;
using System.Threading.Tasks;

namespace Dalnolia.Mobile.Resumo.Bus
{
    [Headers("Content-Type: application/json")]
    public interface IApiRestfull
    {
        /// <summary>
        /// The fcvsAtuais argument goes inside literal square brackets in the query string, so the
        /// caller passes only the list contents.
        /// </summary>
        [Get("/api/Resumo/v1/fcv/veiculos/{veiculo}?fcvsAtuais=[{fcvsAtuais}]")]
        Task<FCVPlanejamentoResponse> GetPlanejamento(
            [Header("Authorization")] string token,
            string veiculo,
            string fcvsAtuais);

        [Get("/api/Resumo/v1/fcv/historico/{veiculo}/temporeal")]
        Task<FakeGpsResponse> GetFakeGps(
            [Header("Authorization")] string token,
            string veiculo);

        [Get("/api/Resumo/v1/fcv/veiculos/{veiculo}/previsaochegada")]
        Task<PrevisaoChegadaResponse> GetPrevisaoChegada(
            [Header("Authorization")] string token,
            string veiculo);

        [Get("/api/Resumo/v1/fcv/veiculos/{veiculo}/{matricula}/mediaskm")]
        Task<MediasKMResponse> GetMediasKM(
            [Header("Authorization")] string token,
            string veiculo,
            string matricula);

        [Get("/api/Resumo/v1/fcv/veiculos/{veiculo}/trocafcvenlace")]
        Task<TrocaFCVEnlaceResponse> GetTrocaFCVEnlace(
            [Header("Authorization")] string token,
            string veiculo);
    }
}
