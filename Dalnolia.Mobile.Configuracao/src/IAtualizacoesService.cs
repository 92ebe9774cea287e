
/*
 * Contract with a single void SessionEnded notification.
 */
namespace Dalnolia.Mobile.Configuracao
{
    public interface IAtualizacoesService
    {
        void SessionEnded();
    }
}
