/*
 * String constants naming events; only the text values, not the field names, are what gets
 * matched, so editing a value changes the event it identifies.
 */
namespace Dalnolia.Mobile.OpAssist.Shared
{
	public class NavegadorEvents
    {
		public const string INICIO_COLETA = "inicio_coleta";
        public const string FIM_COLETA = "fim_coleta";
        public const string INITIAL_SETUP = "initial_setup";
        public const string FIM_SESSAO_ASSISTENTE = "fim_sessao_assistente";
    }
}
