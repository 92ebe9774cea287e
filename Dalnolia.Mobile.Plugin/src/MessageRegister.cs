/*
 * Pairs a Mensagem with a result callback under a fresh Guid assigned at construction.
 */
using System;

namespace Dalnolia.Mobile.Plugin
{
	public class MessageRegister
	{
		public Guid Id { get; }
		public Mensagem Mensagem { get; set; }
		public Action<Pacote, Exception> Resultado { get; set; }

		public MessageRegister()
		{
			this.Id = Guid.NewGuid();
		}
	}
}
