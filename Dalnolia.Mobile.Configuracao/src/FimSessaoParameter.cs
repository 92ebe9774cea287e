/*
 * Navigation parameter carrying one flag, EncerrarSessao, which is fixed at construction.
 */
namespace Dalnolia.Mobile.Configuracao
{
    public class FimSessaoParameter
    {
        public bool EncerrarSessao { get; }


        public FimSessaoParameter(
            bool encerrarSessao)
        {
            EncerrarSessao = encerrarSessao;
        }
    }
}
