/*
 * Enumerations for the AVL protocol: message and module ids, PLED commands and colors, and device
 * status and fault codes. The [Flags] types are bit masks whose members combine with bitwise OR,
 * and several, such as EstadoAVL and Sensores, are read and written through SerializadorEnum<T> in
 * SerializersFactory.
 */
using Dalnolia.Entidades.AVL.Contratos;
using System;

namespace Dalnolia.Mobile.Plugin
{
	public enum Reduzida
	{
		NaoTrataReduzida = 0,
		NaoEstaReduzida = 1,
		EstaReduzida = 2,
		ErroFlagReduzida = 3
	}

	public enum ComandoPLED
	{
		Apaga = 0,
		Acende = 1,
		PistaLento = 2,
		PiscaRapido = 3
	}

	public enum CorPLED
	{
		/// <summary>
		/// No member has value 0, so default(CorPLED) is an unnamed value.
		/// </summary>
		Verde = 1,
		Vermelho = 2,
		Amarelo = 3,
		Azul = 4,
		Branco = 5,
		Reset = 6,
	}
	[Flags]
	public enum ConfigBits
	{
		Nenhum = 0,
		/// <summary>
		/// Named bits start at bit 2; bits 0 and 1 have no name.
		/// </summary>
		BootBlockNotCodeProtected = 1 << 2,
		CfgRegsNotWriteProtected = 1 << 3,
		BootBlockNotWriteProtected = 1 << 4,
		BootBlockNotReadProtected = 1 << 5,
		WDTEnabled = 1 << 6,
		BootFix = 1 << 7
	}

	public enum BootBlockSize
	{
		Nenhum = 0,
		Size1KWord = 1,
		Size2KWord = 2,
		Size4KWord = 3
	}

	public enum EstadoPorta
	{
		Fechada = 0,
		Aberta = 1,
		NaoConfigurado = 2
	}

	[Flags]
	public enum EstadoAVL
	{
		Nenhum = 0,
		Dialing = 1 << 0,
		Connecting = 1 << 1,
		Connected = 1 << 2,
		GravandoPL = 1 << 3,
		Ignit = 1 << 4,
		GPSOn = 1 << 5,
		HASTELE = 1 << 6,
		TCP = 1 << 7,
	}
	[Flags]
	public enum EstadoFalha1
	{
		Nenhum = 0,
		SinalGSMMenor9Dia = 1 << 0,
		SinalGPSResetadoMais5xDia = 1 << 1,
		ChipFalhouMais8xDia = 1 << 2,
		TacografoFalhouMais4xDia = 1 << 3,
		SemLeituraFEDiaComGiroIgnicao = 1 << 4,
		LeituraFPMenos3xComGiroIgnicao = 1 << 5,
		LeituraFPMais7xOuGiroSemIgnicao = 1 << 6,
		LeituraGiroFalhouMais4xDia = 1 << 7
	}

	[Flags]
	public enum EstadoFalha2
	{
		Nenhum = 0,
		BateriaFracaMais2xDia = 1 << 0,
		ResetMais3xDia = 1 << 1,
		CorteAntenaGPS = 1 << 2,
		IndicadorVeiculoUtilizado = 1 << 3
	}

	[Flags]
	public enum EstadoFalha3
	{
		Nenhum = 0,
		AntenaCortada = 1 << 0,
		FwTycoErrado = 1 << 1,
		GPSDesligado = 1 << 2,
		/// <summary>
		/// Bit 3 has no name here, so ColisãoI2C sits at bit 4 (value 16).
		/// </summary>
		ColisãoI2C = 1 << 4
	}

	/// <summary>
	/// Shares bits 0 to 2 with EstadoFalha3, but bit 4 has no name here and bits 6 and 7 carry
	/// history flags.
	/// </summary>
	[Flags]
	public enum EstadoFalha3V2
	{
		Nenhum = 0,
		AntenaCortada = 1 << 0,
		FwTycoErrado = 1 << 1,
		GPSDesligado = 1 << 2,
		FlagNula1 = 1 << 3,
		HistoricoIg = 1 << 6,
		Historico = 1 << 7,
	}
	public enum TipoRespostaAVL
	{
		AguardandoEnvio = 0,
		ServidorSucesso = 1,
		/// <summary>
		/// Value 2 has no name.
		/// </summary>
		Sucesso = 3,
		Falha = 4
	}
	public enum TipoTelemetria
	{
		Integral = 0,
		/// <summary>
		/// Implicitly 1, the next value after Integral.
		/// </summary>
		Parcial
	}

	public enum IdMensagem
	{
		Status = 10,
		Resposta = 96,
		Telemetria = 100,
		Alarme = 97,
		Periodico = 98,
		BaixaEstatistico = 101,
		/// <summary>
		/// BaixaHistorico and RespostaConsulta both equal 8, so a value of 8 cannot tell them
		/// apart, and ToString on it may give either name.
		/// </summary>
		BaixaHistorico = 8,
		InformaId = 1,
		Senha = 18505,
		ApontamentosMacro2 = 33,
		BaixaApontamentosMacro2 = 35,
		LoginColetor = 154,
		Calibracao = 66,
		Consulta = 34,
		RespostaConsulta = 8,
		GravacaoRegiao = 7,
		LeituraCG = 3,
		AlarmeNovo = 102,
		AlarmeNovo2 = 103,
		AlarmeCan2 = 104,
		AlarmeAPC = 105,
		TempoRealETabelasDinamicas = 9,
		RespostaSemSucesso = 90,
		RespostaSucesso = 91,
		NaoRespondeu = 93,
		Chat = 92,
		CAN = 150,
		CANScania = 151,
		CANMBenz = 152,
		CANJ1708 = 149,
		CANData = 148,
		CANValidData = 155,
		ValidarMacro = 32,
		OlhoVivo = 49,
		TesteInstalacao = 50,
		LoginRFID = 136,
		PLEDS = 135,
		LeituraCGCAN = 13,
		StatusColetorv1 = 26,
		BaixaHistoricov1 = 24
	}

	public enum IdModulo
	{
		AVL = 0,
		Servidor = 1,
		Jiga = 3,
		ColetorDados = 10,
		CAN = 12,
		RFID = 13,
		UBT = 27,
		Aplicativo = 28,
		/// <summary>
		/// 0xff is 255.
		/// </summary>
		Broadcast = 0xff
	}

	[Flags]
	public enum Sensores
	{
		Nenhum = 0,
		Sensor1 = 1 << 0,
		Sensor2 = 1 << 1,
		Sensor3 = 1 << 2,
		/// <summary>
		/// Declared out of order: bit 5 (32), while FreioPe and FreioEstacionario below take bits 3
		/// and 4.
		/// </summary>
		PLEDHabilitado = 1 << 5,
		FreioPe = 1 << 3,
		FreioEstacionario = 1 << 4,
		Chuva = 1 << 6,
		AvaliacaoChuva = 1 << 7
	}

	public enum EntidadeDestino
	{
		Nenhuma = 0,
		Servidor = 91,
		AVL = 107,
		Perifericos = 112
	}

	/// <summary>
	/// Not marked [Flags], though its values are bits 6 and 7 (64 and 128); their combination, 192,
	/// has no name.
	/// </summary>
	public enum VersaoSistemaHodometro
	{
		Nenhum = 0,
		NecessitaCalibracao = 1 << 6,
		Calibrado = 1 << 7
	}

	/// <summary>
	/// No access modifier, so it is internal to the assembly.
	/// </summary>
	enum StatusCommunication
	{
		Avaliable,
		AwaitingDelivery,
		AwaitingAnswer
	}
}
