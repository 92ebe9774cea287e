/*
 * Holds a packet header with source and destination module and total size. The constructor fixes
 * the start byte to 0x74, and only the class itself can change it.
 */
using System;
namespace Dalnolia.Mobile.Plugin
{
	public class CabecalhoPacote
	{
		public const Byte InicioDefault = 0x74;
		public const Int32 Tamanho = 5;

		public CabecalhoPacote()
		{
			this.Inicio = InicioDefault;
		}

		public Byte Inicio { get; private set; }
		public IdModulo Origem { get; set; }
		public IdModulo Destino { get; set; }
		public UInt16 TamanhoTotal { get; set; }

		public override string ToString()
		{
			return string.Format("[CabecalhoPacote: Inicio={0}, Origem={1}, Destino={2}, TamanhoTotal={3}]", Inicio, Origem, Destino, TamanhoTotal);
		}
	}
}
