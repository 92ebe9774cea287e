/*
 * Builds the text summary for the charter trip screen from the current session: direction name,
 * authorization code, driver name and vehicle. The work is done under the base-class lock.
 */
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Triip
{
    class ResumoFretamentoService : BaseService, IResumoFretamentoService
    {
        private readonly ISessionService _sessionService;

        public ResumoFretamentoService(ISessionService sessionService)
        {
            _sessionService = sessionService;
        }

        public ResumoFretamentoWrapper Get()
        {
            lock (__lockObj)
            {
                using (var realm = GetRealmInstance())
                {
                    // Motorista and Veiculo must already be set in the session, or reading their
                    // members throws a NullReferenceException.
                    var motorista = _sessionService.Motorista;
                    var veiculo = _sessionService.Veiculo;

                    // For example, vehicle identifier 1020 with plate ABC1234 becomes "1020 -
                    // ABC1234".
                    return new ResumoFretamentoWrapper
                    {
                        Tipo = ((SentidoLinha)_sessionService.SentidoLinha.Value).ToString(),
                        CodigoAutorizacao = _sessionService.CodigoAutorizacao,
                        Motorista = motorista.Nome,
                        Veiculo = $"{veiculo.Identificador} - {veiculo.Placa}"
                    };
                }
            }
        }
    }
}
