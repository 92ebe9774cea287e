using System;

namespace Dalnolia.Mobile.Plugin
{
    /// <summary>
    /// Telemetry record sent from the unit to the server; the decoder maps destination Servidor
    /// with id Telemetria to this type, so the constants and the base constructor arguments must
    /// stay in step.
    /// </summary>
    public class Telemetria : Mensagem
    {
        /// <summary>
        /// Compile-time copy of the destination passed to the base constructor, usable where an
        /// instance is not available.
        /// </summary>
        public const EntidadeDestino Destino = EntidadeDestino.Servidor;
        public const IdMensagem MsgId = IdMensagem.Telemetria;

        /// <summary>
        /// Fixes the destination and message id so every instance routes as telemetry without the
        /// caller setting them.
        /// </summary>
        public Telemetria() : base(EntidadeDestino.Servidor, IdMensagem.Telemetria)
        {
        }

        public Byte Versao { get; set; }
        /// <summary>
        /// Representa o momento em que esta mensagem se inicia (com precisão de um minuto).
        /// Quando os dados que compõem esta mensagem se referem a um evento, este campo apontará
        /// para o momento em que o evento se inicia (com precisão de
        /// 1 minuto)
        /// </summary>
        public DateTime DataHora { get; set; }

        /// <summary>
        /// Coordenada em que o evento se iniciou (com precisão de 10m).
        /// Quando os dados que compõem esta mensagem se referem a um evento,
        /// este campo apontará para a coordenada em que o evento se iniciou
        /// </summary>
        public Coordenada? Coordenada { get; set; }

        /// <summary>
        /// Tipo de telemetria trafegada na mensagem
        /// </summary>
        public TipoTelemetria TipoTelemetria { get; set; }

        /// <summary>
        /// Número de metros desde o último dia em que o veículo ligou.
        /// Valor máximo de 1.099.511 Kilômetros
        /// </summary>
        public UInt32 Hodometro { get; set; }

        /// <summary>
        /// Tempo em que o veículo trafegou dentro do intervalo calculado para
        /// consumo mínimo de combustível.
        /// <remarks>valor em segundos</remarks>
        /// </summary>
        public UInt16 TempoDentroFaixaVerde { get; set; }

        /// <summary>
        /// Tempo de funcionamento do motor do veículo.
        /// <remarks>Valor em segundos</remarks>
        /// </summary>
        public UInt16 TempoFaixaVerde { get; set; }
        /// <summary>
        /// Counters typed as Byte wrap past 255 and UInt16 times in seconds wrap past 65535;
        /// callers must not expect larger totals.
        /// </summary>
        public Byte QtdPartidasMotor { get; set; }
        public UInt16 TempoHorimetroMotor { get; set; }
		/// <summary>
		/// Tempo que o veículo ficou em movimento.
		/// <remarks>Valor em segundos</remarks>
		/// </summary>
        public UInt16 TempoMovimento { get; set; }
        public Byte QtdExcessosGiroMaximo { get; set; }
        public Byte QtdExcessoVelocidadeSemChuva { get; set; }
        public UInt16 TempoExcessoVelocidadeSemChuva { get; set; }
        public Byte QtdExcessoVelocidadeComChuva { get; set; }
        public UInt16 TempoExcessoVelocidadeComChuva { get; set; }
        public UInt16 TempoExcessoGiroMaximo { get; set; }
        public Byte QtdAceleracoes { get; set; }
        public Byte QtdFrenagens { get; set; }
        public Byte QtdBanguela { get; set; }
        public Byte VelocidadeMaxima { get; set; }
        /// <summary>
        /// The five engine-speed bands and six road-speed bands are separate fields, so adding a
        /// band changes the property set and the text produced by ToString.
        /// </summary>
        public UInt16 TempoFaixaDeGiro1 { get; set; }
        public UInt16 TempoFaixaDeGiro2 { get; set; }
        public UInt16 TempoFaixaDeGiro3 { get; set; }
        public UInt16 TempoFaixaDeGiro4 { get; set; }
        public UInt16 TempoFaixaDeGiro5 { get; set; }
        public UInt16 TempoFaixaVelocidade1 { get; set; }
        public UInt16 TempoFaixaVelocidade2 { get; set; }
        public UInt16 TempoFaixaVelocidade3 { get; set; }
        public UInt16 TempoFaixaVelocidade4 { get; set; }
        public UInt16 TempoFaixaVelocidade5 { get; set; }
        public UInt16 TempoFaixaVelocidade6 { get; set; }
        public byte QtdExcessoGiroParado { get; set; }
        public UInt16 TempoExcessoGiroParado { get; set; }
        public byte QtdExcessosGiroComSensor { get; set; }
        public UInt16 TempoExcessoGiroComSensor { get; set; }

        public Byte QtdAcionamentoFreioEstacionamento { get; set; }
        public Byte QtdAcionamentoFreioPe { get; set; }
        public Byte QtdAcionamentoSensor1 { get; set; }
        public Byte QtdAcionamentoSensor2 { get; set; }
        public Byte QtdAcionamentoSensor3 { get; set; }
        public UInt16 TempoSensor1 { get; set; }
        public UInt16 TempoSensor2 { get; set; }
        public UInt16 TempoSensor3 { get; set; }
        /// <summary>
        /// Properties from here on that are nullable stay null when a record does not carry them,
        /// so null means absent, not zero.
        /// </summary>
        public UInt16 IdSequencial { get; set; }
        public Byte? Tipo { get; set; }
        public String Motorista { get; set; }
        public Byte? QtdVezesParadoMotorLigado { get; set; }
        public UInt16? TempoParadoMotorLigado { get; set; }
        public Byte? QtdUsoIncorretoEmbreagem { get; set; }
        public UInt16? TempoUsoIncorretoEmbreagem { get; set; }
        public Horimetro? HorimetroAbsoluto { get; set; }
        public UInt32? ConsumoAbsoluto { get; set; }
        public Byte? QtdAtaquesPedalAcelerador { get; set; }

        /// <summary>
        /// Placeholder indexes run 0 to 51 and must match the argument order below; inserting a
        /// field means renumbering every later index.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "[Telemetria Versao={0}, DataHora={1}, Coordenada={2}, TipoTelemetria={3}, Hodometro={4}, TempoDentroFaixaVerde={5}," +
                "\tTempoFaixaVerde={6}, QtdPartidasMotor={7}, TempoHorimetroMotor={8}," +
                "\tTempoMovimento={9}, QtdExcessosGiroMaximo={10}, QtdExcessoVelocidadeSemChuva={11}, TempoExcessoVelocidadeSemChuva={12}, QtdExcessoVelocidadeComChuva={13}," +
                "\tTempoExcessoVelocidadeComChuva={14}, TempoExcessoGiroMaximo={15}, QtdAceleracoes={16}, QtdFrenagens={17}, QtdBanguela={18}, VelocidadeMaxima={19}, TempoFaixaDeGiro1={20}, TempoFaixaDeGiro2={21}, TempoFaixaDeGiro3={22}, TempoFaixaDeGiro4={23}, TempoFaixaDeGiro5={24}, TempoFaixaVelocidade1={25}, TempoFaixaVelocidade2={26}, TempoFaixaVelocidade3={27}, TempoFaixaVelocidade4={28}, TempoFaixaVelocidade5={29}, TempoFaixaVelocidade6={30}, QtdExcessoGiroParado={31}, TempoExcessoGiroParado={32}, QtdExcessosGiroComSensor={33}, TempoExcessoGiroComSensor={34}, QtdAcionamentoFreioEstacionamento={35}, QtdAcionamentoFreioPe={36}, QtdAcionamentoSensor1={37}, QtdAcionamentoSensor2={38}, QtdAcionamentoSensor3={39}, TempoSensor1={40}, TempoSensor2={41}, TempoSensor3={42}, IdSequencial={43}, Tipo={44}, Motorista={45}, QtdVezesParadoMotorLigado={46}, TempoParadoMotorLigado={47}, QtdUsoIncorretoEmbreagemTempoUsoIncorretoEmbreagem={48}, ConsumoAbsoluto={49}, QtdAtaquesPedalAcelerador={50}, HorimetroAbsoluto={51}]",
                Versao, DataHora, Coordenada, TipoTelemetria, Hodometro, TempoDentroFaixaVerde,
                TempoFaixaVerde, QtdPartidasMotor, TempoHorimetroMotor,
                TempoMovimento, QtdExcessosGiroMaximo, QtdExcessoVelocidadeSemChuva, TempoExcessoVelocidadeSemChuva, QtdExcessoVelocidadeComChuva,
                TempoExcessoVelocidadeComChuva, TempoExcessoGiroMaximo, QtdAceleracoes, QtdFrenagens, QtdBanguela, VelocidadeMaxima, TempoFaixaDeGiro1, TempoFaixaDeGiro2, TempoFaixaDeGiro3, TempoFaixaDeGiro4, TempoFaixaDeGiro5, TempoFaixaVelocidade1, TempoFaixaVelocidade2, TempoFaixaVelocidade3, TempoFaixaVelocidade4, TempoFaixaVelocidade5, TempoFaixaVelocidade6, QtdExcessoGiroParado, TempoExcessoGiroParado, QtdExcessosGiroComSensor, TempoExcessoGiroComSensor, QtdAcionamentoFreioEstacionamento, QtdAcionamentoFreioPe, QtdAcionamentoSensor1, QtdAcionamentoSensor2, QtdAcionamentoSensor3, TempoSensor1, TempoSensor2, TempoSensor3, IdSequencial, Tipo, Motorista, QtdVezesParadoMotorLigado, TempoParadoMotorLigado, QtdUsoIncorretoEmbreagem, TempoUsoIncorretoEmbreagem, ConsumoAbsoluto, QtdAtaquesPedalAcelerador, HorimetroAbsoluto);
        }
    }
}
