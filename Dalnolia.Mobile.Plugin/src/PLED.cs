/*
 * LED command message addressed to the AVL, carrying color, command and a 16-bit time; its
 * ToString text is what AvlCommunication publishes.
 */
using System;
namespace Dalnolia.Mobile.Plugin
{
	public class PLED : Mensagem
	{
		public const EntidadeDestino Destino = EntidadeDestino.AVL;
		public const IdMensagem MsgId = IdMensagem.PLEDS;

		public PLED() : base(EntidadeDestino.AVL, IdMensagem.PLEDS)
		{
		}

		public CorPLED Cor { get; set; }
		public ComandoPLED Comando { get; set; }
		public UInt16 Tempo { get; set; }        

		public override String ToString()
		{
			return string.Format("[PLED Cor={0}, Comando={1}, Tempo={2}]", Cor, Comando, Tempo);
		}
	}
}
