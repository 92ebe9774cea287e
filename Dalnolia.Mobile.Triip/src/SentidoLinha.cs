/*
 * Volta is 0, so an unset SentidoLinha field defaults to Volta.
 */
namespace Dalnolia.Mobile.Triip
{
    public enum SentidoLinha
    {
        Volta,
        Ida
    }
}
