/*
 * Contract with one awaitable call, OpenAppNavegador, which takes a package name.
 */
using System.Threading.Tasks;

namespace Dalnolia.Mobile.OpAssist.Shared
{
    public interface IThirdPartyAppService
    {
        Task OpenAppNavegador(string packageName);
    }
}
