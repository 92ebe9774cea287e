/*
 * Immutable navigation argument carrying the group id and title that
 * MensagemViewModel.InitializeAsync reads.
 */
namespace Dalnolia.Mobile.Chat
{
    public class MensagemParameters
    {
        public MensagemParameters(string grupoId, string descricao)
        {
            GrupoId = grupoId;
            Descricao = descricao;
        }

        public string GrupoId { get; }

        public string Descricao { get; }
    }
}
