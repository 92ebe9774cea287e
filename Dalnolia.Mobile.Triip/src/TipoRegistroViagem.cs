/*
 * Trip start and end records, plain or with transshipment; Fim is 0.
 */
namespace Dalnolia.Mobile.Triip
{
    public enum TipoRegistroViagem
    {
        Fim,
        Inicio,
        FimTransbordo,
        InicioTransbordo
    }
}
