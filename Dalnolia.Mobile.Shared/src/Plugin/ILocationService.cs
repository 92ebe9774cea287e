/*
 * The contract for the platform location service and its callback. The caller starts updates with
 * an interval, may set a start point, and registers an ILocationChange that then receives each
 * LocationResult. A LocationResult carries the position, the speed, the distance from the start
 * point and a timestamp.
 */
using System;

namespace Dalnolia.Mobile.Plugin
{
    public interface ILocationService
    {
        void InitLocationManager(TimeSpan intervalUpdate);

        LocationResult GetLastKnownLocationResult();

        void SetStartPoint(double lat, double lon);

        void RequestLocationChanged(ILocationChange locationChange);
    }

    public interface ILocationChange
    {
        void OnLocationChanged(LocationResult location);
    }

    public class LocationResult
    {
        public double LastKnownPDOP { get; set; }

        public double Lat { get; set; }

        public double Lon { get; set; }

        /// <summary>Speed in km/h.</summary>
        public int Speed { get; set; }

        /// <summary>Metres from the start point.</summary>
        public int DistanceFromStartPoint { get; set; }

        /// <summary>Milliseconds since the Unix epoch.</summary>
        public long DateTimeLocation { get; set; }
    }
}
