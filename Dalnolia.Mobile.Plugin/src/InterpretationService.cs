/*
 * Adapts IAVLDecoder to byte arrays: Deserialize wraps the input in a MemoryStream for
 * Decodificar, and Serialize collects the output of Codificar from a fresh MemoryStream. Both run
 * under one shared lock, so only one call uses the decoder at a time.
 */
using Dalnolia.Entidades.AVL.Contratos;
using System.IO;

namespace Dalnolia.Mobile.Plugin
{
	public class InterpretationService : IInterpretationService
	{
		private readonly IAVLDecoder _avlDecoder = null;
		private readonly object _locker = new object();

		public InterpretationService(IAVLDecoder avlDecoder)
		{
			_avlDecoder = avlDecoder;
		}

		public Pacote Deserialize(byte[] data)
		{
			lock (_locker)
			{
				using (var stream = new MemoryStream(data))
				{
					return _avlDecoder.Decodificar(stream);
				}
			}
		}

		public byte[] Serialize(Mensagem message, IdModulo origin, IdModulo destiny)
		{
			lock (_locker)
			{
				using (var stream = new MemoryStream())
				{
					_avlDecoder.Codificar(stream, message, origin, destiny);
					return stream.ToArray();
				}
			}
		}
	}
}
