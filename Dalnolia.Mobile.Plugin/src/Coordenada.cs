/*
 * Immutable pair of Single latitude and longitude values; the default struct value is 0, 0.
 */
using System;
namespace Dalnolia.Mobile.Plugin
{
    public struct Coordenada
	{
		public Single Latitude { get; }		
		public Single Longitude { get; }

		public Coordenada(Single latitude, Single longitude)
		{
			this.Latitude = latitude;
			this.Longitude = longitude;
		}

		public override string ToString()
		{
			return string.Format("[Coordenadas: Latitude={0}, Longitude={1}]", Latitude, Longitude);
		}
	}
}
