// Stands in for Plugin.Battery.Abstractions (IBattery, BatteryStatus).
namespace Plugin.Battery.Abstractions
{
    public enum BatteryStatus
    {
        Charging,
        Discharging,
        Full,
        NotCharging,
        Unknown
    }

    public interface IBattery
    {
        BatteryStatus Status { get; }
    }
}
