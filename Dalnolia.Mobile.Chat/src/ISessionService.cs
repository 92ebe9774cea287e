/*
 * Read-only session contract exposing a MotoristaWrapper plus AlertaCodigo and MensagemCodigo
 * strings.
 */
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Chat
{
    public interface ISessionService
    {
        MotoristaWrapper Motorista { get; }

        string AlertaCodigo { get; }

        string MensagemCodigo { get; }
    }
}
