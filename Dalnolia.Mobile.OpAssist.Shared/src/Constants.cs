namespace Dalnolia.Mobile.OpAssist.Shared
{
    public static class Constants
    {
        // StatusApontamento: being filled in, ready to send, accepted by the server.
        public const int APONTAMENTO_PENDENTE = 0;
        public const int APONTAMENTO_ATUAL = 1;
        public const int APONTAMENTO_ENVIADO = 2;

        // StatusArvoreMacro: downloaded and not yet started, in execution.
        public const int MACRO_PENDENTE = 0;
        public const int MACRO_ATUAL = 1;

        // Flags of a valid value.
        public const int INICIO_COLETA = 12;
        public const int FIM_COLETA = 13;

        // Flags of a field.
        public const int MACRO_MATRICULA = 18;
        public const int DESCARGA_PESO = 23;
        public const int MACRO_COLETORES = 24;
        public const int MACRO_TROCA_MOTORISTA = 25;
        public const int MACRO_SETOR = 26;
        public const int MACRO_DESCARGA = 27;
        public const int DESCARGA_TICKET = 28;
        public const int DESCARGA_ATERRO = 29;
        public const int DESCARGA_FIM_TICKET = 31;

        // Events of the navigation app.
        public const string INICIO_COLETA_EVENT = NavegadorEvents.INICIO_COLETA;
        public const string FIM_COLETA_EVENT = NavegadorEvents.FIM_COLETA;
    }
}
