using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Triip
{
    /// <summary>
    /// The Monitriip log sync (ANTT and the company's copy), run by the platform's schedule.
    /// </summary>
    public interface IMonitriipSyncService : ISyncService
    {
    }
}
