/*
 * Fim is 0, so a default value means Fim rather than Inicio.
 */
namespace Dalnolia.Mobile.Triip
{
    public enum TipoRegistroEvento
    {
        Fim,
        Inicio,
        JornadaEmAndamento
    }
}
