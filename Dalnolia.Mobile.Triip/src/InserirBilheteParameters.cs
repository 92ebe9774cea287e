/*
 * Carries a raw ticket number into InserirBilheteViewModel.InitializeAsync as navigation data.
 */
namespace Dalnolia.Mobile.Triip
{
    public class InserirBilheteParameters
    {
        public string Bilhete { get; }

        public InserirBilheteParameters(string bilhete)
        {
            Bilhete = bilhete;
        }
    }
}
