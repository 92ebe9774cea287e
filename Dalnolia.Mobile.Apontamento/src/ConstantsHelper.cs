/*
 * Groups compile-time string constants shared by the module: Portuguese status phrases, snake_case
 * identifiers, a few short codes, and a nested Messaging group of three more identifiers.
 */
namespace Dalnolia.Mobile.Apontamento
{
    public static class ConstantsHelper
    {
        public const string BaseApiUrl = "http://203.0.113.10:8092";

        /// <summary>
        /// These values are readable Portuguese phrases, unlike the snake_case identifiers further
        /// down.
        /// </summary>
        public const string EnviarApontamento = "Enviou Apontamento";
        public const string FalhouEnvioApontamento = "Falha no envio de Apontamento";
        public const string EnviouApontamentoConsulta = "Enviou Apontamento Consulta";
        public const string FalhouApontamentoConsulta = "Falha Apontamento Consulta";
        public const string CarregouMacroCorrompida = "Macro corrompida";
        public const string FinalizouMacroEvento = "Macro finalizada";
        public const string RecebeuPedidoBaixa = "Recebeu pedido de baixa";
        public const string EnviouApontamentosBaixa = "Enviou Apontamentos de Baixa";
        public const string FalhouEnvioApontamentosBaixa = "Falhou envio dos Apontamentos de Baixa";
        public const string AtualizouArvoreMacro = "Árvore Macro atualizada";
        /// <summary>
        /// Because these are const, callers compile each value into their own assembly, so changing
        /// one requires rebuilding every assembly that references it.
        /// </summary>
        public const string CabecalhoApontamento = "33";
        public const string ContadorControle = "contador_controle";
        public const string ControleAtual = "controle_atual";
        public const string DataControle = "data_controle";
        public const string ContadorApontamento = "contador_apontamento";
        public const string IsMacroFinalizada = "is_macro_finalizada";
        public const string StatusExecucaoMacro = "status_execucao_macro";
        public const string IsMacroEmAndamento = "is_macro_em_andamento";
        public const string IsMacroCorrompida = "is_macro_corrompida";
        public const string PedidoBaixaApontamentos = "pedido_baixa_apontamentos";
        public const string LastApontamentoEvento = "last_apontamento_evento";
        public const string StatusColeta = "status_coleta";
        public const string IdentificadorControleMobile = "MB";

        /// <summary>
        /// Nesting these names means they are referenced as ConstantsHelper.Messaging.X. That keeps
        /// them apart from the similarly worded top-level members such as CarregouMacroCorrompida
        /// and IsMacroCorrompida, whose values differ.
        /// </summary>
        public static class Messaging
        {
            public const string MacroAtualizada = "macro_atualizada";
            public const string MacroCorrompida = "macro_corrompida";
            public const string MacroFinalizada = "macro_finalizada";
        }
    }
}
