// Stands in for Plugin.Battery.CrossBattery: the battery of the device, read from DALNOLIA_BATTERY_STATUS (else Charging).
using System;
using Plugin.Battery.Abstractions;

namespace Plugin.Battery
{
    public static class CrossBattery
    {
        public static IBattery Current { get; set; } = new BatteryImplementation();
    }

    /// <summary>
    /// The host's battery. Status is the value set, else the environment variable DALNOLIA_BATTERY_STATUS
    /// (a BatteryStatus name, read at each call), else Charging (a bus unit on the vehicle's power).
    /// </summary>
    public class BatteryImplementation : IBattery
    {
        private BatteryStatus? _status;

        public BatteryStatus Status
        {
            get
            {
                if (_status.HasValue)
                    return _status.Value;
                var text = Environment.GetEnvironmentVariable("DALNOLIA_BATTERY_STATUS");
                return Enum.TryParse(text, true, out BatteryStatus status) && Enum.IsDefined(typeof(BatteryStatus), status) ? status : BatteryStatus.Charging;
            }
            set => _status = value;
        }
    }
}
