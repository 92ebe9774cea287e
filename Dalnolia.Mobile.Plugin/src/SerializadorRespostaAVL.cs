/*
 * Encodes the AVL reply as destination, id and a TipoRespostaAVL value. Reading insists on the
 * server destination and the Resposta id before the response is read, because Decoder rewinds and
 * leaves both fields in front of the body.
 */
using System.IO;

namespace Dalnolia.Mobile.Plugin
{
	public class SerializadorRespostaAVL : SerializadorBase<RespostaAVL>
	{
        private readonly ISerializersFactory _factory;

		public SerializadorRespostaAVL(ISerializersFactory factory)
		{
            _factory = factory;
		}

		public override RespostaAVL Deserialize(Stream stream)
		{
            var byteSerializer = _factory.CreateDeserializer<byte>();
            var destinoEntidade = _factory.CreateDeserializer<EntidadeDestino>();
            var respostaSerializer = _factory.CreateDeserializer<TipoRespostaAVL>();

            var entidadeDestino = destinoEntidade.Deserialize(stream);

            // The destination is read again here, after Decoder's peek, and any value other than
            // Servidor is rejected.
            if (entidadeDestino != EntidadeDestino.Servidor)
                throw new DeserializeException(string.Format("Destino inválido. Esperava {0:X2} recebeu {1:X2}", (int)EntidadeDestino.Servidor, (int)entidadeDestino));

            var id = byteSerializer.Deserialize(stream);

            if (id != (byte)IdMensagem.Resposta)
                throw new DeserializeException(string.Format("Id inválido. Esperava {0:X2} recebeu {1:X2}", (byte)IdMensagem.Resposta, id));

            // Only the response field is read; destination and id are not stored in the result.
            return new RespostaAVL
            {
				Resposta = respostaSerializer.Deserialize(stream),
			};
		}

		public override void Serialize(Stream stream, RespostaAVL valor)
		{
            var byteSerializer = _factory.CreateSerializer<byte>();
            var destinoEntidade = _factory.CreateSerializer<EntidadeDestino>();
            var respostaSerializer = _factory.CreateSerializer<TipoRespostaAVL>();

            // Writes the same three fields that Deserialize expects, in the same order.
            destinoEntidade.Serialize(stream, valor.Entidade);
            byteSerializer.Serialize(stream, (byte)valor.Id);
            respostaSerializer.Serialize(stream, valor.Resposta);
        }

	}
}
