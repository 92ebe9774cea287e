using System.Threading.Tasks;

namespace Dalnolia.Mobile.OpAssist.Shared
{
    public interface IPermissionsService
    {
        /// <summary>
        /// Requests what is missing and tells whether every permission the app needs is granted.
        /// </summary>
        Task<bool> AllPermissionsGranted();
    }
}
