/*
 * Holds the latest AVL identity, position, meter readings, driver and connection state in plain
 * settable properties, with no validation, defaults or change notification.
 */
using System;

namespace Dalnolia.Mobile.Plugin
{
	public class AvlInfoService : IAvlInfoService
	{
		public string SerialAVL { get; set; }
		public string IdentificadorFrota { get; set; }
		public string IpPorta { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public uint Hodometro { get; set; }
		public Horimetro Horimetro { get; set; }
		public uint ConsumoAbsoluto { get; set; }
		public string MotoristaAvl { get; set; }
		public bool IsConnected { get; set; }
		public TimeSpan? DeltaTempo { get; set; }
		public string Placa { get; set; }
		public int VelocidadeGPS { get; set; }
	}
}
