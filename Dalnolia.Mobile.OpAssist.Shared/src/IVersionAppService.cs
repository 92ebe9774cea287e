namespace Dalnolia.Mobile.OpAssist.Shared
{
    /// <summary>
    /// The installed app's version, as the platform reports it.
    /// </summary>
    public interface IVersionAppService
    {
        string VersionName { get; }
    }
}
