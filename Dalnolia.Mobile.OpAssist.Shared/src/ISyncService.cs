using System.Threading.Tasks;

namespace Dalnolia.Mobile.OpAssist.Shared
{
    /// <summary>
    /// A background synchronisation the platform runs on its schedule.
    /// </summary>
    public interface ISyncService
    {
        Task ExecuteAsync();
    }
}
