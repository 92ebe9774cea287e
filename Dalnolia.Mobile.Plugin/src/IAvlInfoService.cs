/*
 * Settable snapshot of AVL identity, position, meter readings, driver and connection state;
 * AvlInfoService implements it with plain auto-properties.
 */
using System;

namespace Dalnolia.Mobile.Plugin
{
	public interface IAvlInfoService
	{
		string SerialAVL { get; set; }
		string IdentificadorFrota { get; set; }
		string IpPorta { get; set; }
		double Latitude { get; set; }
		double Longitude { get; set; }
		uint Hodometro { get; set; }
		Horimetro Horimetro { get; set; }
		uint ConsumoAbsoluto { get; set; }
		string MotoristaAvl { get; set; }
		bool IsConnected { get; set; }
		TimeSpan? DeltaTempo { get; set; }
		string Placa { get; set; }
		int VelocidadeGPS { get; set; }
	}
}
