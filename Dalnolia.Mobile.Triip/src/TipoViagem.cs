/*
 * Regular or extra trip; Regular is 0 and so is the default.
 */
namespace Dalnolia.Mobile.Triip
{
    public enum TipoViagem
    {
        Regular,
        Extra
    }
}
