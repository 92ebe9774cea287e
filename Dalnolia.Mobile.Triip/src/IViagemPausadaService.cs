/*
 * Returns the data of the paused trip.
 */
namespace Dalnolia.Mobile.Triip
{
    public interface IViagemPausadaService
    {
        ViagemPausadaWrapper Get();
    }
}
