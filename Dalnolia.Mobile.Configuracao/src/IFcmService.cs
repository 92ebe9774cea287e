/*
 * Contract with two void token operations, ResetToken and SaveToken.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;

namespace Dalnolia.Mobile.Configuracao
{
    public interface IFcmService
    {
        void ResetToken();

        void SaveToken();
    }
}
