using Dalnolia.Mobile.Location;
using Dalnolia.Mobile.LocalStorage;
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;
using Dalnolia.Mobile.Extension;
using Dalnolia.Mobile.Connectivity;
using System.Threading.Tasks;

namespace Dalnolia.Mobile.Configuracao
{
    /// <summary>
    /// Opens and closes the user session on the server.
    /// </summary>
    public interface IUserServerSessionService
    {
        Task CreateUserSession();

        Task FinishUserSession();
    }
}
