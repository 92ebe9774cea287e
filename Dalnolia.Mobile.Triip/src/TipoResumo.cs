/*
 * Summary mode: start, continue or finish; Comecar is the default value.
 */
namespace Dalnolia.Mobile.Triip
{
    public enum TipoResumo
    {
        Comecar,
        Continuar,
        Finalizar
    }
}
