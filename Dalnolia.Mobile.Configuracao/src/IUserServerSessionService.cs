/*
 * Contract with two awaitable operations that create and finish a user session on the server.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;
using System.Threading.Tasks;

namespace Dalnolia.Mobile.Configuracao
{
    public interface IUserServerSessionService
    {
        Task CreateUserSession();

        Task FinishUserSession();
    }
}
