/*
 * Navigation parameter whose Fechar flag sets what MotoristaViewModel does on confirm.
 */
namespace Dalnolia.Mobile.Configuracao
{
    public class MotoristaParameter
    {
        public bool Fechar { get; }

        public MotoristaParameter(
            bool fechar)
        {
            Fechar = fechar;
        }
    }
}
