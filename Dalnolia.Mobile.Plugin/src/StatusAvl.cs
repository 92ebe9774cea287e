/*
 * Vehicle status report from the AVL with time, GPS position, odometer, hour meter, fault states,
 * pulse counts, plate, serial and driver. It shares the Status message id with StatusAvlV2, so the
 * id alone does not tell the two apart. CommunicationService.Receive has no branch for this type,
 * so receiving one only sets the connection flag and copies nothing into IAvlInfoService.
 */
using System;

namespace Dalnolia.Mobile.Plugin
{
    public class StatusAvl : Mensagem
    {
        public const EntidadeDestino Destino = EntidadeDestino.Servidor;
        public const IdMensagem MsgId = IdMensagem.Status;

        public StatusAvl() : base(EntidadeDestino.Servidor, IdMensagem.Status)
        {

        }

        public DateTime DataHora { get; set; }
        public VersaoSistemaHodometro VersaoHodometro { get; set; }
        /// <summary>
        /// Posicao is a reference and may be null; ToString then prints nothing for it.
        /// </summary>
        public PosicaoGPS Posicao { get; set; }
        public UInt32 SinalGSM { get; set; }
        public UInt32 SatelitesVisiveis { get; set; }
        public EstadoAVL Status { get; set; }
        public UInt16 RPM { get; set; }
        public UInt32 Hodometro { get; set; }
        public Horimetro Horimetro { get; set; }
        public EstadoFalha1 Falha1 { get; set; }
        public EstadoFalha2 Falha2 { get; set; }
        public EstadoFalha3 Falha3 { get; set; }
        public Int32 CortesGPS { get; set; }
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
        public String Motorista { get; set; }
        public ConfigBits ConfigBits { get; set; }
        public BootBlockSize BootSize { get; set; }

        public override string ToString()
        {
            // Starts with base.ToString, which Mensagem does not override, so the text begins with
            // the full type name followed by the listed fields.
            return base.ToString() + string.Format("/ StatusAvl: DataHora={0}, VersaoHodometro={1}, Posicao={2}, SinalGSM={3}, SatelitesVisiveis={4}, Status={5}, RPM={6}, Hodometro={7}, Horimetro={8}, Falha1={9}, Falha2={10}, Falha3={11}, CortesGPS={12}, PulsosTacografo={13}, CRC={14}, SerialAVL={15}, PlacaVeiculo={16}, VelocidadeGPS={17}, Servidor={18}, NumeroPulsosNormal={19}, NumeroPulsosReduzido={20}, Reduzida={21}, Sensores={22}, Motorista={23}, ConfigBits={24}, BootSize={25}]", DataHora, VersaoHodometro, Posicao, SinalGSM, SatelitesVisiveis, Status, RPM, Hodometro, Horimetro, Falha1, Falha2, Falha3, CortesGPS, PulsosTacografo, CRC, SerialAVL, PlacaVeiculo, VelocidadeGPS, Servidor, NumeroPulsosNormal, NumeroPulsosReduzido, Reduzida, Sensores, Motorista, ConfigBits, BootSize);
        }
    }
}
