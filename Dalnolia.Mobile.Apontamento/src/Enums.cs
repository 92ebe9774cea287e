/*
 * Declares the module's enums in three styles. TipoElemento and TipoDado attach upper-case
 * DescriptionAttribute text, which gives each member a string form separate from its C# name. The
 * status enums use default numbering from zero, while the three Flag enums assign explicit numbers
 * starting at 9.
 */
using System.ComponentModel;

namespace Dalnolia.Mobile.Apontamento
{
    public enum TipoElemento
    {
        /// <summary>
        /// The Description text is reached only through reflection, and renaming a member does not
        /// change it.
        /// </summary>
        [Description("FUNCAO")]
        Funcao,
		[Description("CAMPO")]
		Campo,
		[Description("VALORVALIDO")]
		ValorValido
    }

    public enum TipoDado
    {
        [Description("STRING")]
        String,
		[Description("INTEGER")]
		Integer
    }
    
    public enum StatusApontamento
    {
        /// <summary>
        /// No explicit values are given, so New is 0, AwaitingSync is 1 and Synced is 2. Reordering
        /// the members changes these numbers.
        /// </summary>
        New,
        AwaitingSync,
        Synced
    }

    public enum StatusExecucaoArvoreMacro
    {
        Incompleta,
        Finalizada,
        Corrompida        
    }

    public enum StatusArvoreMacro
    {
        Nova,
        EmExecucao
    }

    public enum StatusColeta
    {
        Deslocando,
        Coletando
    }    
    
    public enum FlagCampo
    {
        /// <summary>
        /// The numbers run from 9 to 31 without gaps. Casting any other int still compiles but
        /// yields an unnamed value.
        /// </summary>
        CampoChave = 9,
        AutoIncremento = 10,
        DigVerificador = 11,
        LeituraAD = 12,
        ApontamentoPorParada = 13,
        CampoRequerValidacao = 14,
        CampoRequerConfirmacao = 15,
        CampoAtividade = 16,
        CampoRetorno = 17,
        ParcialPorMotorista = 18,
        CampoCliente = 19,
        TabelaNivel1 = 20,
        TabelaNivel2 = 21,
        TabelaNivel3 = 22,
        Peso = 23,
        Coletor = 24,
        TrocaMotorista = 25,
        SetorColeta = 26,
        CampoDescarga = 27,
        TicketPesagem = 28,
        Aterro = 29,
        InicioDescarga = 30,
        FimDescarga = 31
    }

    public enum FlagValorValido
    {
        Logout = 9,
        RequisitarAtividade = 10,
        FinalizarSetor = 11,
        IniciarColeta = 12,
        FinalizarColeta = 13,
        InicioRefeicao = 14,
        FimRefeicao = 15,
        SosInicio = 16,
        SosFim = 17,
        /// <summary>
        /// The numbers 18 and 21 are skipped, so Enum.IsDefined returns false for them.
        /// </summary>
        Acionamento = 19,
        Desacionamento = 20,
        Descarga = 22,
        ParadaInicio = 23,
        ParadaFim = 24
    }

    public enum FlagFuncao
    {
        IniciarFuncao = 11,
        CargaDados = 12
    }    
}
