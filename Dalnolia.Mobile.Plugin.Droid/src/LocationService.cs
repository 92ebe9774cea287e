/*
 * Turns Android location fixes into LocationResult values that carry a distance from a stored
 * start point, speed and the latest dilution-of-precision reading. InitLocationManager must run
 * first: it sets _locationManager, subscribes to continuous updates and NMEA sentences, and starts
 * a repeating single-update request. Each fix that reaches OnLocationChanged is converted by
 * GetLocationResult and passed to the one listener set through RequestLocationChanged.
 * GetLastKnownLocationResult instead polls cached fixes on demand, and both paths stamp the PDOP
 * last parsed by OnNmeaReceived.
 */
using System;
using System.Globalization;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Dalnolia.Mobile.IoC;
using Xamarin.Forms;
using Activity = Android.App.Activity;
using Android.Content;
using Location = Android.Locations.Location;

namespace Dalnolia.Mobile.Plugin.Droid
{
    public class LocationService : Java.Lang.Object, ILocationService, ILocationListener, GpsStatus.INmeaListener
    {
        private ILocationChange _locationChange;
        private Location _startPointLocation;
        /// <summary>
        /// Stays 99.99 until a GSA sentence with a parseable PDOP arrives.
        /// </summary>
        private double _lastKnownPDOP = 99.99;

        LocationManager _locationManager;

        Activity Activity => Forms.Context as Activity;

        public static void Init()
        {
            IoCContainer.Instance.RegisterSingleton<ILocationService, LocationService>();
        }

        public void InitLocationManager(TimeSpan intervalUpdate)
        {
            _locationManager = (LocationManager) Activity.ApplicationContext.GetSystemService(Context.LocationService);
            var criteria = new Criteria
            {
                Accuracy = Accuracy.Coarse,
                PowerRequirement = Power.High
            };
            // Prefers an enabled provider and falls back to any provider matching the criteria;
            // with neither, only the timer below requests fixes.
            var provider = _locationManager.GetBestProvider(criteria, true) ?? _locationManager.GetBestProvider(criteria, false);
            if (provider != null)
            {
                _locationManager.RequestLocationUpdates(provider, 0, 0, this);
            }
            _locationManager.AddNmeaListener(this);

            // Returning true keeps the timer repeating every intervalUpdate, and each tick posts a
            // single-fix request to the main thread.
            Xamarin.Forms.Device.StartTimer(intervalUpdate, () =>
            {
                Device.BeginInvokeOnMainThread(
                    () => { _locationManager.RequestSingleUpdate(criteria, this, null); });
                return true;
            });
        }

        public void OnNmeaReceived(long timestamp, string nmea)
        {
            // Only GSA sentences are read; in NMEA 0183 their field 15 holds PDOP. A value that
            // fails to parse keeps the previous reading.
            if (nmea?.StartsWith("$GPGSA", StringComparison.Ordinal) == true)
            {
                if(double.TryParse(nmea.Split(',')[15], NumberStyles.Float, CultureInfo.InvariantCulture, out var pdop_parsed))
                {
                    _lastKnownPDOP = pdop_parsed;
                }
            }
        }
        public LocationResult GetLastKnownLocationResult()
        {
            var providers = _locationManager.GetProviders(true);
            Location bestLocation = null;
            foreach (var provider in providers)
            {
                Location l;
                try
                {
                    l = _locationManager.GetLastKnownLocation(provider);
                }
                catch
                {
                    l = null;
                }

                if (l == null) continue;
                // Android's Accuracy is a radius in meters, so the smallest value is the tightest
                // fix.
                if (bestLocation == null || l.Accuracy < bestLocation.Accuracy)
                {
                    bestLocation = l;
                }
            }

            // Provider errors count as having no fix.
            return GetLocationResult(bestLocation);
        }

        private LocationResult GetLocationResult(Location bestLocation)
        {
            var distanceFromStartPoint = 0;
            if (_startPointLocation != null)
            {
                // DistanceTo returns meters, rounded to whole meters.
                distanceFromStartPoint = (int)Math.Round(_startPointLocation.DistanceTo(bestLocation));
            }
            return new LocationResult
            {
                LastKnownPDOP = _lastKnownPDOP,
                Lat = bestLocation.Latitude,
                Lon = bestLocation.Longitude,
                Speed = (int)Math.Round(bestLocation.Speed * 3.6),
                DistanceFromStartPoint = distanceFromStartPoint,
                DateTimeLocation = bestLocation.Time
            };
        }

        public void OnLocationChanged(Location location)
        {
            // With no listener registered, the fix is dropped.
            _locationChange?.OnLocationChanged(GetLocationResult(location)); 
        }

        public void OnProviderDisabled(string provider)
        {
        }

        public void OnProviderEnabled(string provider)
        {
        }

        public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
        {
        }

        /// <summary>
        /// Only latitude and longitude are set, and distance measurement needs only those.
        /// </summary>
        public void SetStartPoint(double lat, double lon) => _startPointLocation = new Location("myLocation") {Latitude = lat, Longitude = lon};

        /// <summary>
        /// Keeps a single listener, so a new one replaces the last.
        /// </summary>
        public void RequestLocationChanged(ILocationChange locationChange) => _locationChange = locationChange;
    }
}
