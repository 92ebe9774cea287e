namespace Dalnolia.Mobile.OpAssist.Shared
{
    /// <summary>
    /// Where and how the trip logs are sent to the regulator.
    /// </summary>
    public interface IConfiguracaoAntt
    {
        bool CanExecuteSync { get; }

        string UrlAntt { get; }

        string TokenAntt { get; }
    }
}
