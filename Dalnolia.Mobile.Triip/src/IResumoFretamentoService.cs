/*
 * Builds the summary shown for a charter trip.
 */
namespace Dalnolia.Mobile.Triip
{
    public interface IResumoFretamentoService
    {
        ResumoFretamentoWrapper Get();
    }
}
