/*
 * Returns programming codes for the given service codes and direction.
 */
namespace Dalnolia.Mobile.Triip
{
    public interface IHoraExtraService
    {
        string[] GetProgramacoes(string[] servicosCodigo, int sentido);
    }
}
