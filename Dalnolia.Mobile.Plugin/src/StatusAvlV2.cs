/*
 * Second-version vehicle status report from the AVL. It carries many of StatusAvl's readings plus
 * PDOP, door state, fuel use, load weight, a silenced flag, a fleet id and the tablet's IP and
 * port. On every arrival Receive copies serial, fleet id, address, consumption, odometer, hour
 * meter, position, driver, plate and GPS speed into IAvlInfoService, then raises OnDataReceived.
 */
using System;

namespace Dalnolia.Mobile.Plugin
{
	public class StatusAvlV2 : Mensagem
	{
		public const EntidadeDestino Destino = EntidadeDestino.Servidor;
		public const IdMensagem MsgId = IdMensagem.Status;

		public StatusAvlV2() : base(EntidadeDestino.Servidor, IdMensagem.Status)
		{

		}

		/// <summary>
		/// Receive subtracts this from DateTime.Now to set DeltaTempo, but only when DeltaTempo is
		/// null.
		/// </summary>
		public DateTime DataHora { get; set; }
		public VersaoSistemaHodometro VersaoHodometro { get; set; }
		/// <summary>
		/// Must not be null when Receive runs, since Receive reads Posicao.Latitude and
		/// Posicao.Longitude directly.
		/// </summary>
		public PosicaoGPS Posicao { get; set; }
		public UInt32 SinalGSM { get; set; }
		public UInt32 SatelitesVisiveis { get; set; }
		public EstadoAVL Status { get; set; }
		public UInt16 RPM { get; set; }
		public UInt32 Hodometro { get; set; }
		public Horimetro Horimetro { get; set; }
		public Double PDOP { get; set; }
		public Byte Versao { get; set; }
		public EstadoFalha3V2 Falha3 { get; set; }
		public EstadoPorta Porta { get; set; }
		public Int32 PulsosTacografo { get; set; }
		public UInt16 CRC { get; set; }
		public String SerialAVL { get; set; }
		public String PlacaVeiculo { get; set; }
		public Int32 VelocidadeGPS { get; set; }
		public Int32 Servidor { get; set; }
		public UInt32 NumeroPulsosNormal { get; set; }
		public UInt32 NumeroPulsosReduzido { get; set; }
		public Reduzida Reduzida { get; set; }
		public Sensores Sensores { get; set; }
		/// <summary>
		/// Becomes MotoristaAvl, which RegisterUser compares against before queuing a login.
		/// </summary>
		public String Motorista { get; set; }
		public UInt32 Consumo { get; set; }
		public UInt32 HodometroTacoGPS { get; set; }
		public Boolean Silenciado { get; set; }
		public PesoVeiculo Peso { get; set; }
		public EnderecoIP IPTablet { get; set; }
		public UInt16 PortaTablet { get; set; }
		public String IdentificadorFrota { get; set; }
		
		public override string ToString()
		{
            return string.Format("[StatusAvlV2: DataHora={0}, VersaoHodometro={1}, Posicao={2}, SinalGSM={3}, SatelitesVisiveis={4}, Status={5}, RPM={6}, Hodometro={7}, Horimetro={8}, PDOP={9}, Versao={10}, Falha3={11}, Porta={12}, PulsosTacografo={13}, CRC={14}, SerialAVL={15}, PlacaVeiculo={16}, VelocidadeGPS={17}, Servidor={18}, NumeroPulsosNormal={19}, NumeroPulsosReduzido={20}, Reduzida={21}, Sensores={22}, Motorista={23}, Consumo={24}, HodometroTacoGPS={25}, Silenciado={26}, Peso={27}, IPTablet={28}, PortaTablet={29}, IdentificadorFrota={30}]", DataHora, VersaoHodometro, Posicao, SinalGSM, SatelitesVisiveis, Status, RPM, Hodometro, Horimetro, PDOP, Versao, Falha3, Porta, PulsosTacografo, CRC, SerialAVL, PlacaVeiculo, VelocidadeGPS, Servidor, NumeroPulsosNormal, NumeroPulsosReduzido, Reduzida, Sensores, Motorista, Consumo, HodometroTacoGPS, Silenciado, Peso, IPTablet, PortaTablet, IdentificadorFrota);
		}
	}
}
