namespace Dalnolia.Mobile.Configuracao
{
    /// <summary>
    /// Sender of the "IDownloadConfigService" message: the initial download screen.
    /// </summary>
    public interface IDownloadConfigService
    {
    }
}
