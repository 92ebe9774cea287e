/*
 * Holds a single flag, ViagemInciada, fixed when the object is constructed.
 */
namespace Dalnolia.Mobile.Triip
{
    public class IniciarViagemParameters
    {
        public bool ViagemInciada { get; }

        public IniciarViagemParameters(bool viagemIniciada)
        {
            ViagemInciada = viagemIniciada;
        }
    }
}
