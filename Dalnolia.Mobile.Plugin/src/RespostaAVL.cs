/*
 * Reply message from the AVL; in Receive it completes the request at the head of the queue.
 */
namespace Dalnolia.Mobile.Plugin
{
	public class RespostaAVL : Mensagem
	{
		public const EntidadeDestino Destino = EntidadeDestino.Servidor;
		public const IdMensagem MsgId = IdMensagem.Resposta;

		public RespostaAVL() : base(EntidadeDestino.Servidor, IdMensagem.Resposta)
		{
		}

		public TipoRespostaAVL Resposta { get; set; }

		public override string ToString()
		{
			return string.Format("[RespostaAVL Resposta{0}]", Resposta);
		}
	}
}
