/*
 * Mutable GPS fix with position, speed, direction and precision; Receive copies the latitude and
 * longitude from the one held by StatusAvlV2.
 */
using System;
namespace Dalnolia.Mobile.Plugin
{
	public class PosicaoGPS
	{
		public Single Latitude { get; set; }
		public Single Longitude { get; set; }
		public Int32 Velocidade { get; set; }
		public Single Direcao { get; set; }
		public Int32 Precisao { get; set; }

		public override string ToString()
		{
			return string.Format("[PosicaoGPS: Latitude={0}, Longitude={1}, Velocidade={2}, Direcao={3}, Precisao={4}]", Latitude, Longitude, Velocidade, Direcao, Precisao);
		}
	}
}
