/*
 * Base of every AVL message; it fixes the destination entity and message id once, in the
 * constructor.
 */
namespace Dalnolia.Mobile.Plugin
{
    public abstract class Mensagem
    {
        protected Mensagem(EntidadeDestino entidade, IdMensagem id)
        {
            this.Entidade = entidade;
            this.Id = id;
        }

        public EntidadeDestino Entidade { get; private set; }
        public IdMensagem Id { get; private set; }
    }
}
