/*
 * A device service contract with one read-only flag, IsConnected.
 */
namespace Dalnolia.Mobile.Plugin
{
    public interface IConnectivityService
    {
        bool IsConnected { get; }
    }
}
