/*
 * Reads a Pacote from a stream and writes an addressed Mensagem to one.
 */
using System.IO;

namespace Dalnolia.Mobile.Plugin
{
	public interface IAVLDecoder
	{
		Pacote Decodificar(Stream stream);
		void Codificar(Stream stream, Mensagem mensagem, IdModulo origem, IdModulo destino);
	}
}
