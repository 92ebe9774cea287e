/*
 * Declares two Refit HTTP clients that carry the same six log request types. IApiRestfull talks to
 * the app's own v2 mobile API: it reads scheduled line data and ticket sales, and for every log
 * type it offers a POST and a PUT on the same path that differ only in verb. IApiAnttRestfull
 * posts each log type once to a route named Inserir..., with the Authorization value passed on
 * each call. Callers choose which client and which verb to use; nothing here links the two.
 */
using Dalnolia.Mobile.Shared;
using Newtonsoft.Json;
using Refit;
using System;
using System.Threading.Tasks;
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Triip
{
    /// <summary>
    /// These class-level headers apply to every method below; the Authorization value written here
    /// is only the scheme word, with no token in it.
    /// </summary>
    [Headers("Content-Type: application/json", "Authorization: Bearer")]
    public interface IApiRestfull
    {
        /// <summary>
        /// Refit fills {codigoOperacao} from the parameter of the same name, so renaming either
        /// side alone breaks the route.
        /// </summary>
        [Get("/api/mobile/v2/linha/{codigoOperacao}")]
        Task<ApiDataResponse<LinhaResponse>> GetViagensProgramadasAsync(int codigoOperacao);

        [Post("/api/mobile/v2/log/inicioFimViagemRegular")]
        Task<ApiDataResponse> PostLogInicioFimViagemRegularReplicacao([Body] InicioFimViagemRegularRequest logInicioFimViagemRegular);

        [Put("/api/mobile/v2/log/inicioFimViagemRegular")]
        Task<ApiDataResponse> PutLogInicioFimViagemRegularReplicacao([Body] InicioFimViagemRegularRequest logInicioFimViagemRegular);

        [Post("/api/mobile/v2/log/inicioFimViagemFretado")]
        Task<ApiDataResponse> PostLogInicioFimViagemFretamentoReplicacao([Body] InicioFimViagemFretamentoRequest logInicioFimViagemFretamento);

        [Post("/api/mobile/v2/log/bilheteEmbarque")]
        Task<ApiDataResponse> PostLogViagemEmbarqueReplicacao([Body] ViagemEmbarqueRequest logViagemEmbarque);

        [Put("/api/mobile/v2/log/bilheteEmbarque")]
        Task<ApiDataResponse> PutLogViagemEmbarqueReplicacao([Body] ViagemEmbarqueRequest logViagemEmbarque);

        [Put("/api/mobile/v2/log/inicioFimViagemFretado")]
        Task<ApiDataResponse> PutLogInicioFimViagemFretamentoReplicacao([Body] InicioFimViagemFretamentoRequest logInicioFimViagemFretamento);

        [Post("/api/mobile/v2/log/jornadaTrabalhoMotorista")]
        Task<ApiDataResponse> PostLogJornadaTrabalhoMotoristaReplicacao([Body] JornadaTrabalhoMotoristaRequest logJornadaTrabalhoMotorista);

        [Put("/api/mobile/v2/log/jornadaTrabalhoMotorista")]
        Task<ApiDataResponse> PutLogJornadaTrabalhoMotoristaReplicacao([Body] JornadaTrabalhoMotoristaRequest logJornadaTrabalhoMotorista);

        [Post("/api/mobile/v2/log/detectorParada")]
        Task<ApiDataResponse> PostLogDetectorParadaReplicacao([Body] DetectorParadaRequest logDetectorParadaRequest);

        [Put("/api/mobile/v2/log/detectorParada")]
        Task<ApiDataResponse> PutLogDetectorParadaReplicacao([Body] DetectorParadaRequest logDetectorParadaRequest);

        [Post("/api/mobile/v2/log/velocidadeTempoLocalizacao")]
        Task<ApiDataResponse> PostLogVelocidadeTempoLocalizacaoReplicacao([Body] VelocidadeTempoLocalizacaoRequest logVelocidadeTempoLocalizacaoRequest);

        [Put("/api/mobile/v2/log/velocidadeTempoLocalizacao")]
        Task<ApiDataResponse> PutLogVelocidadeTempoLocalizacaoReplicacao([Body] VelocidadeTempoLocalizacaoRequest logVelocidadeTempoLocalizacaoRequest);

        /// <summary>
        /// This is the only method that reads a list of records rather than sending one; its three
        /// parameters are not in the route, so Refit sends them as query-string values under their
        /// parameter names.
        /// </summary>
        [Get("/api/mobile/v2/log/vendaPassagem")]
        Task<ApiDataResponse<BilheteResponse>> GetBilhetes(string identificadorLinha, DateTime? dataEmissao, DateTime dataViagem);
    }

    /// <summary>
    /// There are no class-level headers here: each call passes its own token, which goes into the
    /// Authorization header exactly as given, so any scheme prefix must already be in the string.
    /// </summary>
    public interface IApiAnttRestfull
    {
        /// <summary>
        /// The routes are relative, so the base address set when the client is created decides the
        /// host; replies come back as AnttResponse rather than ApiDataResponse.
        /// </summary>
        [Post("/InserirLogInicioFimViagemRegular")]
        Task<AnttResponse> PostLogInicioFimViagemRegular([Header("Authorization")] string token, [Body] InicioFimViagemRegularRequest logInicioFimViagemRegular);

        [Post("/InserirLogInicioFimViagemFretado")]
        Task<AnttResponse> PostLogInicioFimViagemFretamento([Header("Authorization")] string token, [Body] InicioFimViagemFretamentoRequest logInicioFimViagemFretamento);

        [Post("/InserirLogBilheteEmbarque")]
        Task<AnttResponse> PostLogViagemEmbarque([Header("Authorization")] string token, [Body] ViagemEmbarqueRequest logViagemEmbarque);

        [Post("/InserirLogDetectorParada")]
        Task<AnttResponse> PostLogDetectorParada([Header("Authorization")] string token, [Body] DetectorParadaRequest logDetectorParadaRequest);

        [Post("/InserirLogJornadaTrabalhoMotorista")]
        Task<AnttResponse> PostLogJornadaTrabalhoMotorista([Header("Authorization")] string token, [Body] JornadaTrabalhoMotoristaRequest logJornadaTrabalhoMotorista);

        [Post("/InserirLogVelocidadeTempoLocalizacao")]
        Task<AnttResponse> PostLogVelocidadeTempoLocalizacao([Header("Authorization")] string token, [Body] VelocidadeTempoLocalizacaoRequest logVelocidadeTempoLocalizacao);
    }
}
