/*
 * Lists the log kinds with fixed numeric ids, holds the date and time format strings, and declares
 * the save call for each kind of log raised by trip, stop, driver and ticket events.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using System.Threading.Tasks;

namespace Dalnolia.Mobile.Triip
{
    /// <summary>
    /// Each member has an explicit value set out of declaration order, so a cast always gives that
    /// fixed number, for example (int)IdLogAntt.BilheteEmbarque is 9, and reordering the members
    /// changes nothing.
    /// </summary>
    public enum IdLogAntt
    {
        JornadaTrabalhoMotorista = 5,
        InicioFimViagemRegular = 7,
        BilheteEmbarque = 9,
        InicioFimViagemFretamento = 8,
        DetectorParada = 6,
        VelocidadeTempoLocalizacao = 4
    }

	public static class LogAnttConstants
	{
		public const string FormatoData = "yyyyMMdd";

		public const string FormatoHora = "HHmmss";

		/// <summary>
		/// T is not a format specifier, so it is copied as a literal; HH is 24-hour, and no offset
		/// or fraction of a second is written.
		/// </summary>
		public const string FormatoDataHora = "yyyy-MM-ddTHH:mm:ss";
	}

	public interface ILogAnttService
    {
        Task SaveLogInicioFimViagemRegularAsync(TipoRegistroViagem tipoRegistroViagem, VeiculoWrapper veiculo, params ViagemEmExecucao[] viagensEmExeucao);

        Task SavePartialLogInicioFimViagemRegularAsync(TipoRegistroViagem tipoRegistroViagem, VeiculoWrapper veiculo, params ViagemEmExecucao[] viagensEmExeucao);

        Task SaveLogInicioFimViagemFretamentoAsync(TipoRegistroViagem tipoRegistroViagem, VeiculoWrapper veiculo);

        Task SaveLogDetectorParada(CodigoMotivoParada motivoParada);

        Task SaveLogJornadaTrabalhoMotoristaAsync(TipoRegistroEvento tipoRegistroEvento, MotoristaWrapper motorista);

        Task SaveLogBilheteEmbarqueAsync(string[] bilhetesId, TipoBilhete tipoBilhete, AnttTipoEntrada tipoEntrada);

        void AtivarLogBilhetes();
    }
}
