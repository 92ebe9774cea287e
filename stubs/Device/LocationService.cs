// Stand-in for the phone's GPS (LocationService in Dalnolia.Mobile.Plugin.Droid): plays the positions of the device settings, one per
// interval after InitLocationManager, to the one listener, with the distance from the start point.
using System;
using Dalnolia.Mobile.IoC;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Plugin.Host
{
    public class LocationService : ILocationService
    {
        private ILocationChange _locationChange;
        private int _current;
        private double? _startLat, _startLon;

        public static void Init()
        {
            IoCContainer.Instance.RegisterSingleton<ILocationService, LocationService>();
        }

        public void InitLocationManager(TimeSpan intervalUpdate)
        {
            Device.StartTimer(intervalUpdate, () =>
            {
                if (_current < DeviceSettings.Current.Positions.Count - 1)
                    _current++;
                _locationChange?.OnLocationChanged(GetLastKnownLocationResult());
                return true;
            });
        }

        public LocationResult GetLastKnownLocationResult()
        {
            var positions = DeviceSettings.Current.Positions;
            var fix = positions[Math.Min(_current, positions.Count - 1)];
            return new LocationResult
            {
                LastKnownPDOP = fix.LastKnownPDOP,
                Lat = fix.Lat,
                Lon = fix.Lon,
                Speed = fix.Speed,
                DistanceFromStartPoint = _startLat.HasValue ? (int)Math.Round(Distance(_startLat.Value, _startLon.Value, fix.Lat, fix.Lon)) : 0,
                DateTimeLocation = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
            };
        }

        public void SetStartPoint(double lat, double lon)
        {
            _startLat = lat;
            _startLon = lon;
        }

        public void RequestLocationChanged(ILocationChange locationChange) => _locationChange = locationChange;

        private static double Distance(double lat1, double lon1, double lat2, double lon2)
        {
            const double earthRadius = 6371000;
            double Rad(double degrees) => degrees * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2) +
                    Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lon2 - lon1) / 2), 2);
            return earthRadius * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }
    }
}
