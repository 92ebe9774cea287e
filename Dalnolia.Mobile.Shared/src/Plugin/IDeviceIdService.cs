/*
 * A device service contract with three read-only identifier strings: DeviceId, TelephonyId and
 * HashId.
 */
namespace Dalnolia.Mobile.Plugin
{
    public interface IDeviceIdService
    {
        string DeviceId { get; }

        string TelephonyId { get; }

        string HashId { get; }
    }
}
