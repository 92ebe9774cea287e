/*
 * Clears the tickets held for the current trip map.
 */
namespace Dalnolia.Mobile.Triip
{
    public interface IMapaViagemService
    {
        void LimparBilhetesViagem();
    }
}
