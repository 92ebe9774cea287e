/*
 * Defines the application kind and the session contract. The session holds the choices made step
 * by step (line services, authorization code, direction, programming codes, trip date and type),
 * the current and previous driver and vehicle, the trips running, and the ticket refresh date for
 * each line. SessionState names the steps, setters record the choices, and read-only properties
 * expose them.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using System;
using System.Runtime.CompilerServices;

namespace Dalnolia.Mobile.Triip
{
    public enum TipoAplicacao
    {
        Bus,
        Fretamento
    }

    public interface ISessionService
    {
        bool IsViagemEmAndamento { get; }

        bool UsuarioUtilizouMonitriip { get; }

        bool ViagemTransbordo { get; }

        void ValidarViagemTransbordo();

        void ViagemTransbordoIniciada();

        string GuidSessao { get; }

        string GuidViagemEmEdicao { get; }

        string IpPorta { get; }

        TipoAplicacao TipoAplicacao { get; }

        void SetTipoAplicacao(TipoAplicacao tipoAplicacao);

        /// <summary>
        /// Sets the service codes and the Antt code in one call; they are read back through
        /// ServicosCodigo and CodigoAntt.
        /// </summary>
        void SetServicosCodigo(string[] codigo, string codigoAntt);

        string[] ServicosCodigo { get; }

        string CodigoAntt { get; }

        string CodigoAutorizacao { get; }

        void SetCodigoAutorizacao(string codigo);

        void SetSentidoLinhaBus(int codigo);

        void SetSentidoLinhaFretamento(int codigo);

        /// <summary>
        /// Nullable, so a session can report that no direction has been chosen yet.
        /// </summary>
        int? SentidoLinha { get; }

        void SetProgramacoesEmEdicaoCodigo(string[] codigo);

        string[] ProgramacoesEmEdicaoCodigo { get; }

        void SetDataHoraViagem(DateTimeOffset dataHoraViagem, string codigoTipoViagem);

        DateTimeOffset DataHoraViagem { get; }

        string TipoViagem { get; }

        DateTimeOffset HoraInicioSessao { get; }

        DateTimeOffset HoraFimSessao { get; }
        
        string CnpjOperacaoEmpresa { get; }

        MotoristaWrapper Motorista { get; }

        MotoristaWrapper MotoristaAnterior { get; }
        
        VeiculoWrapper Veiculo { get; }

        VeiculoWrapper VeiculoAnterior { get; }

        void FinalizarViagem();

        SessionState SessionState { get; }

        TipoResumo TipoResumo { get; }

        void SetTipoResumo(TipoResumo value);

        void SetDataBilheteAtualizado(string linha, DateTime data);

        LinhaAtualizacaoBilhete[] BilheteAtualizado { get; }

        DateTime? DataAtualizacaoLinha { get; }

        void LinhaAtualizada();

        ViagemEmExecucao[] ViagemEmExecucao { get;  }

        void IniciarViagem();

        void PararViagem(string guidViagem);
    }

    /// <summary>
    /// The values run in order from Linha as 0 to Resumo as 6; the aliases below add no new values.
    /// </summary>
    public enum SessionState
    {
        Linha,
        CodigoAutorizacao,
        Destino,
        TipoViagem,
        HorarioProgramado,
        HorarioExtra,
        Resumo,

        // The menu's names for "the step is done": each is the state the session reaches after it.
        SelecaoLinha = Destino,
        SelecaoDestino = TipoViagem,
        SelecaoTipoViagem = HorarioProgramado,
        /// <summary>
        /// SelecaoHorario maps to Resumo (6) and skips HorarioExtra (5); because aliases share
        /// values, ToString on such a value may return either name, so compare values, not names.
        /// </summary>
        SelecaoHorario = Resumo
    }
}
