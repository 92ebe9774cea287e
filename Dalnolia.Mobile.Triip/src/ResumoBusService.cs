/*
 * Builds a ready-to-display summary of the trip being set up, combining session state with one
 * Programacao record read from a Realm database. Get holds the shared __lockObj lock for the whole
 * read, and the realm instance it opens is disposed when the method returns. The route, line and
 * destination come from the stored record. Driver, vehicle, trip type and the trip's local date
 * and time come from the session.
 */
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Triip
{
    public class ResumoBusService : BaseService, IResumoBusService
    {
        private readonly ISessionService _sessionService;

        public ResumoBusService(ISessionService sessionService)
        {
            _sessionService = sessionService;
        }

        public ResumoBusWrapper Get()
        {
            lock (__lockObj)
            {
                using (var realm = GetRealmInstance())
                {
                    // Only the first code in ProgramacoesEmEdicaoCodigo is used to look up the
                    // record.
                    var programacao = realm.Find<Programacao>(_sessionService.ProgramacoesEmEdicaoCodigo[0]);

                    var dtViagem = _sessionService.DataHoraViagem;
                    // Converted to local time before formatting, so the shown date and hour match
                    // the device's time zone rather than the stored value.
                    var dtViagemFmt = dtViagem.ToLocalTime();
                    var strDtViagemFmt = dtViagemFmt.ToString("dd/MM/yyyy");

                    var strHrViagemFmt = dtViagemFmt.ToString("HH:mm");

                    var strVeiculoFmt = $"{_sessionService.Veiculo.Identificador} - {_sessionService.Veiculo.Placa}";

                    var tipoViagem = TipoViagemWrapper.GetTipoViagem(_sessionService.TipoViagem);

                    var resumoBusWrapper = new ResumoBusWrapper
                    {
                        DataViagem = strDtViagemFmt,
                        Destino = programacao.Sentido == (int)SentidoLinha.Ida ? programacao.Servico.Linha.Destino : programacao.Servico.Linha.Origem,
                        HorarioViagem = strHrViagemFmt,
                        Linha = programacao.Servico.Linha.Descricao,
                        Motorista = _sessionService.Motorista.Nome,
                        Tipo = tipoViagem,
                        Veiculo = strVeiculoFmt
                    };

                    return resumoBusWrapper;

                }
            }
        }
    }
}
