namespace Dalnolia.Mobile.Apontamento
{
    public static class Constants
    {
        // Apontamento.StatusApontamento (StatusApontamento)
        public const int APONTAMENTO_PENDENTE = (int)StatusApontamento.New;
        public const int APONTAMENTO_ATUAL = (int)StatusApontamento.AwaitingSync;
        public const int APONTAMENTO_ENVIADO = (int)StatusApontamento.Synced;

        // ArvoreMacro.StatusArvoreMacro (StatusArvoreMacro)
        public const int MACRO_PENDENTE = (int)StatusArvoreMacro.Nova;
        public const int MACRO_ATUAL = (int)StatusArvoreMacro.EmExecucao;

        // Events of the navigation app
        public const string INICIO_COLETA_EVENT = "inicio_coleta";
        public const string FIM_COLETA_EVENT = "fim_coleta";

        // Valid-value flags
        public const int INICIO_COLETA = (int)FlagValorValido.IniciarColeta;
        public const int FIM_COLETA = (int)FlagValorValido.FinalizarColeta;

        // Field flags filled in without the driver
        public const int MACRO_MATRICULA = (int)FlagCampo.ParcialPorMotorista;
        public const int MACRO_TROCA_MOTORISTA = (int)FlagCampo.TrocaMotorista;
        public const int MACRO_SETOR = (int)FlagCampo.SetorColeta;
        public const int MACRO_COLETORES = (int)FlagCampo.Coletor;
        public const int MACRO_DESCARGA = (int)FlagCampo.InicioDescarga;
        public const int DESCARGA_PESO = (int)FlagCampo.Peso;
        public const int DESCARGA_TICKET = (int)FlagCampo.TicketPesagem;
        public const int DESCARGA_ATERRO = (int)FlagCampo.Aterro;
        public const int DESCARGA_FIM_TICKET = (int)FlagCampo.FimDescarga;
    }
}
