/*
 * Carries the ticket code handed to the confirmation view model during navigation.
 */
namespace Dalnolia.Mobile.Triip
{
    public class ConfirmarBilheteParameter
    {
        public string CodigoBilhete { get; }
        public ConfirmarBilheteParameter(string codigoBilhete)
        {
            CodigoBilhete = codigoBilhete;
        }
    }
}
