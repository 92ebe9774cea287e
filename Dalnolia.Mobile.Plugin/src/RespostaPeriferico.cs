/*
 * Represents a peripheral's reply to the server, which takes one of three preset shared instances:
 * success, failure or no response.
 */
namespace Dalnolia.Mobile.Plugin
{
	public class RespostaPeriferico : Mensagem
	{
		public static RespostaPeriferico Sucesso = new RespostaPeriferico(EntidadeDestino.Servidor, IdMensagem.RespostaSucesso);
		public static RespostaPeriferico Falha = new RespostaPeriferico(EntidadeDestino.Servidor, IdMensagem.RespostaSemSucesso);
		public static RespostaPeriferico NaoRespondeu = new RespostaPeriferico(EntidadeDestino.Servidor, IdMensagem.NaoRespondeu);

		/// <summary>
		/// The constructor is private, so no code outside this class can create other instances.
		/// </summary>
		private RespostaPeriferico(EntidadeDestino destino, IdMensagem id) : base(destino, id) {}

		/// <summary>
		/// Hides the inherited Destino with a constant that matches the destination every instance
		/// passes to the base constructor.
		/// </summary>
		public new const EntidadeDestino Destino = EntidadeDestino.Servidor;

		public override string ToString() => $"[RespostaPeriferico {Id}]";
	}
}
