/*
 * Contract for the session values IpPorta, Veiculo, Motorista and AccessToken, a
 * CarregarDadosServidor flag that DadosCarregados clears, a settable DadosTempoReal value and a
 * CleanData reset.
 */
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Resumo.Bus
{
    public interface ISessionService
    {
        string IpPorta { get; }
        VeiculoWrapper Veiculo { get; }
        MotoristaWrapper Motorista { get; }
        string AccessToken { get; }
        bool CarregarDadosServidor { get; }

        void DadosCarregados();

        DadosTempoReal DadosTempoReal { get; }
        void SetDadosTempoReal(DadosTempoReal value);

        void CleanData();
    }
}
